/// <summary>
/// What a gain of account experience did: the levels, and one reward per level gained.
/// </summary>
public class AccountExperienceGainResult {
	public ExperienceGainResult Experience;
	public EconomyAmount[] LevelUpRewards;
	public bool UnlockedLevelBasedSlot;
}
