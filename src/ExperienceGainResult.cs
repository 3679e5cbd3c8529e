/// <summary>
/// What a gain of experience did to a level and its experience.
/// </summary>
public class ExperienceGainResult {
	/** Did the level or the stored experience change? */
	public bool DidChange;
	public int LevelsGained;
	/** The sum of ExperienceGainedPerLevel. */
	public int ExperienceGained;
	/**
	 * The experience added in each level passed through, one entry more than LevelsGained: the
	 * rest of the first level, each whole level between, and what is left in the last level.
	 */
	public int[] ExperienceGainedPerLevel;
	/** Is the level at its maximum after the gain? */
	public bool DidHitCap;
}
