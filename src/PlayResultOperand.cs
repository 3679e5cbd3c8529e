/// <summary>
/// A snapshot of the player's resources and progress, taken before and after a play.
/// </summary>
public class PlayResultOperand {
	public int Coins;
	public int Gems;
	public int AccountLevelIndex;
	public int AccountExperience;
	/** One entry per team member; 0 where a member has no record. */
	public int[] TeamLevelIndices;
	public int[] TeamExperiences;
	public QuestStatus DailyQuest;
	public QuestStatus MainlineQuest;
}
