/*
 * Holds one character's saved progress: ownership, scan flag, level-cap raises, level index and
 * experience. Bind must run first; it sets the character and loads each value under a key built
 * from the character's id. The Make, Raise and Consume methods change the in-memory value, write
 * it through the given save and raise the matching event, so the caller flushes by disposing that
 * save.
 */
using UnityEngine;

public class CharacterRecord : ScriptableObject
{
	public event BecameOwnedDelegate BecameOwned;

	public event BecameScannedDelegate BecameScanned;

	public event RaisedLevelCapDelegate RaisedLevelCap;

	public event LevelOrExperienceChangedDelegate LevelOrExperienceChanged;

	public delegate void BecameOwnedDelegate();

	public delegate void BecameScannedDelegate();

	public delegate void RaisedLevelCapDelegate();

	public delegate void LevelOrExperienceChangedDelegate();

	/// <summary>
	/// GetKey fills in each key format; for a character id of 7, IsOwnedKeyFormat becomes
	/// "Character.7.IsOwned".
	/// </summary>
	public const string KeyFormatPrefix = "Character.{0}.";

	public const string IsOwnedKeyFormat = CharacterRecord.KeyFormatPrefix + "IsOwned";

	public const string IsScannedKeyFormat = CharacterRecord.KeyFormatPrefix + "IsScanned";

	public const string IsCodeUsedKeyFormat = CharacterRecord.KeyFormatPrefix + "IsCodeUsed";

	public const string LevelCapRaisesKeyFormat = CharacterRecord.KeyFormatPrefix + "LevelCapRaises";

	public const string LevelIndexKeyFormat = CharacterRecord.KeyFormatPrefix + "LevelIndex";

	public const string ExperienceKeyFormat = CharacterRecord.KeyFormatPrefix + "Experience";

	private Character character;

	private bool isOwned;

	private bool isScanned;

	private int levelCapRaises;

	private int levelIndex;

	private int experience;

	public Character Character
	{
		get
		{
			return this.character;
		}
	}

	public bool IsOwned
	{
		get
		{
			return this.isOwned;
		}
	}

	public bool IsScanned
	{
		get
		{
			return this.isScanned;
		}
	}

	public int LevelCapRaises
	{
		get
		{
			return this.levelCapRaises;
		}
	}

	/// <summary>
	/// The highest reachable level index is the base maximum plus all raises, so a base of 9 with 2
	/// raises gives 11.
	/// </summary>
	public int LevelIndexMax
	{
		get
		{
			return this.character.BaseLevelIndexMax + this.levelCapRaises;
		}
	}

	public int LevelIndex
	{
		get
		{
			return this.levelIndex;
		}
	}

	public int Experience
	{
		get
		{
			return this.experience;
		}
	}

	public void Bind(Character character, Persistence.ISave save)
	{
		this.character = character;
		this.isOwned = Persistence.GetBool(this.GetKey(CharacterRecord.IsOwnedKeyFormat), false);
		this.isScanned = Persistence.GetBool(this.GetKey(CharacterRecord.IsScannedKeyFormat), false);
		// Negative stored counts are clamped to zero.
		this.levelCapRaises = Mathf.Max(Persistence.GetInt(this.GetKey(CharacterRecord.LevelCapRaisesKeyFormat), 0), 0);
		this.levelIndex = Mathf.Max(Persistence.GetInt(this.GetKey(CharacterRecord.LevelIndexKeyFormat), 0), 0);
		this.experience = Mathf.Max(Persistence.GetInt(this.GetKey(CharacterRecord.ExperienceKeyFormat), 0), 0);
		// Passing zero experience runs the loaded level and experience through the same gain logic
		// against the current cap. If that reports a change, the corrected values are saved and
		// LevelOrExperienceChanged fires.
		this.ConsumeExperience(0, save);
	}

	private string GetKey(string keyFormat)
	{
		return string.Format(keyFormat, this.character.CharacterId);
	}

	/// <summary>
	/// Returns false and does nothing when the character is already owned, so repeat calls neither
	/// save nor raise BecameOwned again. A first ownership also has the player check recipe unlocks
	/// with the same save.
	/// </summary>
	public bool MakeOwned(Persistence.ISave save)
	{
		if (this.isOwned)
		{
			return false;
		}
		this.isOwned = true;
		save.SetBool(this.GetKey(CharacterRecord.IsOwnedKeyFormat), this.isOwned);
		Debug.LogFormat(this, "Took ownership of {0}", new object[]
		{
			this.character.name
		});
		if (this.BecameOwned != null)
		{
			this.BecameOwned();
		}
		Singleton<Player>.Shared.CheckForRecipeUnlocks(save);
		return true;
	}

	/// <summary>
	/// Follows the same one-time pattern as MakeOwned, but without the recipe check.
	/// </summary>
	public bool MakeScanned(Persistence.ISave save)
	{
		if (this.isScanned)
		{
			return false;
		}
		this.isScanned = true;
		save.SetBool(this.GetKey(CharacterRecord.IsScannedKeyFormat), this.isScanned);
		Debug.LogFormat(this, "Marked {0} as scanned", new object[]
		{
			this.character.name
		});
		if (this.BecameScanned != null)
		{
			this.BecameScanned();
		}
		return true;
	}

	/// <summary>
	/// Adds the amount without clamping and saves the running total; level and experience stay as
	/// they are until the next ConsumeExperience. The log shows a one-based level, so a base of 9
	/// with 2 raises is logged as 12.
	/// </summary>
	public void RaiseLevelCap(int amount, Persistence.ISave save)
	{
		this.levelCapRaises += amount;
		save.SetInt(this.GetKey(CharacterRecord.LevelCapRaisesKeyFormat), this.LevelCapRaises);
		Debug.LogFormat(this, "Raised level cap of {0} to {1}", new object[]
		{
			this.character.name,
			this.character.BaseLevelIndexMax + this.levelCapRaises + 1
		});
		if (this.RaisedLevelCap != null)
		{
			this.RaisedLevelCap();
		}
	}

	/// <summary>
	/// ExperienceUtils.GainExperience updates level and experience in place, capped at
	/// LevelIndexMax, with the player supplying the experience needed for each level. Both values
	/// are saved only when the result reports a change.
	/// </summary>
	public ExperienceGainResult ConsumeExperience(int experienceGained, Persistence.ISave save)
	{
		ExperienceGainResult experienceGainResult = ExperienceUtils.GainExperience(experienceGained, ref this.experience, ref this.levelIndex, this.LevelIndexMax, (int x) => Singleton<Player>.Shared.GetExperienceToLevelUpCharacter(x));
		if (experienceGainResult.DidChange)
		{
			save.SetInt(this.GetKey(CharacterRecord.LevelIndexKeyFormat), this.levelIndex);
			save.SetInt(this.GetKey(CharacterRecord.ExperienceKeyFormat), this.experience);
			if (this.LevelOrExperienceChanged != null)
			{
				this.LevelOrExperienceChanged();
			}
		}
		return experienceGainResult;
	}

	/// <summary>
	/// With no argument, the record's current level index is used.
	/// </summary>
	public int GetScorePer100(int? levelIndex = null)
	{
		return this.character.GetScorePer100((levelIndex == null) ? this.levelIndex : levelIndex.Value);
	}

	public string Description
	{
		get
		{
			// Recipe-only characters stay hidden behind a hint until owned; otherwise the text
			// shows the score at the current level.
			if (this.character.Availability == CharacterAvailabilities.RecipeOnly && !this.IsOwned)
			{
				return "Scan or unlock ingredient Shopkins to reveal!";
			}
			return string.Format("{0} points per pop.", Formatting.ScorePer100Format(this.GetScorePer100(this.levelIndex)));
		}
	}
}
