using UnityEngine;

/// <summary>
/// A rarity tier of characters: how it looks, what a duplicate pays and what raising the level
/// cap costs. Compared by reference.
/// </summary>
[CreateAssetMenu(fileName = "Rarity", menuName = "Chef Club/Rarity")]
public class Rarity : ScriptableObject {

	[SerializeField]
	private string displayName;

	[SerializeField]
	private Sprite badgeSprite;

	[SerializeField]
	private Color rarityColor;

	[SerializeField]
	private Material nameFontMaterial;

	[SerializeField]
	private int levelCapRaiseCoinCost;

	[SerializeField]
	private int levelCapRaiseAmount;

	[SerializeField]
	private int coinsGainedForDuplicate;

	[SerializeField]
	private int scorePer100LevelFactor;

	public string DisplayName { get { return displayName; } }
	public Sprite BadgeSprite { get { return badgeSprite; } }
	public Color RarityColor { get { return rarityColor; } }
	public Material NameFontMaterial { get { return nameFontMaterial; } }
	public int LevelCapRaiseCoinCost { get { return levelCapRaiseCoinCost; } }
	/** Levels added to the cap per raise. */
	public int LevelCapRaiseAmount { get { return levelCapRaiseAmount; } }
	/** Coins given instead when a jar gives a character already owned. */
	public int CoinsGainedForDuplicate { get { return coinsGainedForDuplicate; } }
	/** Score per 100 added for each level index. */
	public int ScorePer100LevelFactor { get { return scorePer100LevelFactor; } }
}
