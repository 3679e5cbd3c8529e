/// <summary>
/// Indexes Boosts' records, so the order must match the records in the asset.
/// </summary>
public enum BoostNames {
	MoreScore,
	MoreCoins,
	MoreExperience,
	MoreTime,
	MoreHats,
	MoreAssists
}
