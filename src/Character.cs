/*
 * Holds the data for one collectible character as a ScriptableObject and loads its art on demand
 * from the shared "shopdex" asset bundle. The bundle group is opened before the first scene loads.
 * The doll prefab and portrait sprites are found by the asset's name plus a fixed suffix and are
 * cached after loading. Score per 100 grows linearly with the level index, at a rate set by the
 * character's rarity.
 */
using System;
using UnityEngine;

public class Character : ScriptableObject
{
    [Serializable]
    public struct Circle
    {
        public Vector2 Center;

        public float Radius;
    }

    [SerializeField]
    private CharacterAvailabilities availability;

    [SerializeField]
    private int characterNumberMajor;

    [SerializeField]
    private int characterNumberMinor;

	[SerializeField]
	private string designName;

	[SerializeField]
    private string displayName;

    [SerializeField]
    private string[] scanStrings;

    [SerializeField]
    private Character.Circle[] colliders;

    [SerializeField]
    private Rarity rarity;

    [SerializeField] 
    private Assist assist;

    [SerializeField] 
    private Material featureParticleMaterial;

    [SerializeField]
    private int baseLevelIndexMax;

    [SerializeField]
    private int baseScorePer100;

    private static AssetGroup shopdexAssetGroup;

    private Doll doll;

    private Sprite portraitSprite;

    private Sprite inflatedPortraitSprite;

    /// <summary>
    /// The identifier is the ScriptableObject asset name, so renaming the asset changes the doll
    /// and portrait names that are looked up.
    /// </summary>
    public string CharacterId
    {
        get
        {
            return base.name;
        }
    }

    public CharacterAvailabilities Availability
    {
        get
        {
            return this.availability;
        }
    }

    public int CharacterNumberMajor
    {
        get
        {
            return this.characterNumberMajor;
        }
    }

    public int CharacterNumberMinor
    {
        get
        {
            return this.characterNumberMinor;
        }
    }

	public string DesignName
	{
		get
		{
			return this.designName;
		}
	}

	public string DisplayName
    {
        get
        {
            return this.displayName;
        }
    }

    public string[] ScanStrings
    {
        get
        {
            return this.scanStrings;
        }
    }

    public Character.Circle[] Colliders
    {
        get
        {
            return this.colliders;
        }
    }

    public Rarity Rarity
    {
        get
        {
            return this.rarity;
        }
    }

    public Assist Assist
    {
        get
        {
            return this.assist;
        }
    }

    public Material FeatureParticleMaterial
    {
        get
        {
            return this.featureParticleMaterial;
        }
    }

    public int BaseLevelIndexMax
    {
        get
        {
            return this.baseLevelIndexMax;
        }
    }

    public int BaseScorePer100
    {
        get
        {
            return this.baseScorePer100;
        }
    }

    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void InitCharacterAssetGroup()
    {
        Character.shopdexAssetGroup = AssetGroup.CreateStreamed("shopdex");
    }
    public Doll LoadDoll()
    {
        if (this.doll == null)
        {
			// A character named X loads the prefab XDoll and returns its Doll component; the
			// result is cached after the first load.
			this.doll = Character.shopdexAssetGroup.LoadPrefab<Doll>(this.CharacterId + "Doll");
        }
        return this.doll;
    }


    /// <summary>
    /// Only the doll's textures are unloaded; the cached doll stays set, so LoadDoll returns the
    /// same object without reloading.
    /// </summary>
    public void UnloadDoll()
    {
        if (this.doll != null)
        {
            this.doll.UnloadTextures();
        }
    }
    private void LoadPortraitSprites()
    {
        // Reloads while either sprite is still missing, so a bundle entry holding only one of the
        // two sprites is searched again on every call.
        if (this.portraitSprite == null || this.inflatedPortraitSprite == null)
        {
            foreach (UnityEngine.Object asset in Character.shopdexAssetGroup.LoadAssets(this.CharacterId + "Portrait"))
            {
                Sprite sprite = asset as Sprite;
                if (sprite == null)
                {
                    continue;
                }
                // Sub-assets of XPortrait are sorted by name: a sprite ending in InflatedPortrait
                // becomes the inflated portrait and any other sprite the regular one, with the
                // last match winning.
                if (sprite.name.EndsWith("InflatedPortrait"))
                {
                    this.inflatedPortraitSprite = sprite;
                }
                else
                {
                    this.portraitSprite = sprite;
                }
            }
        }
    }

    public Sprite LoadRegularPortrait()
    {
        this.LoadPortraitSprites();
        return this.portraitSprite;
    }

    public Sprite LoadInflatedPortrait()
    {
        this.LoadPortraitSprites();
        return this.inflatedPortraitSprite;
    }

    /// <summary>
    /// Only the textures are unloaded; the sprite fields keep their references.
    /// </summary>
    public void UnloadPortraits()
    {
        if (this.portraitSprite != null)
        {
            Resources.UnloadAsset(this.portraitSprite.texture);
        }
        if (this.inflatedPortraitSprite != null)
        {
            Resources.UnloadAsset(this.inflatedPortraitSprite.texture);
        }
    }

    public bool MatchesScanString(string scanString)
    {
        // Uses exact, case-sensitive comparison against every stored scan string.
        for (int i = 0; i < this.scanStrings.Length; i++)
        {
            if (this.scanStrings[i] == scanString)
            {
                return true;
            }
        }
        return false;
    }

    public int GetScorePer100(int levelIndex)
    {
        // With baseScorePer100 of 100, a rarity factor of 20 and level index 3, the result is 160.
        return this.baseScorePer100 + this.rarity.ScorePer100LevelFactor * levelIndex;
    }
}
