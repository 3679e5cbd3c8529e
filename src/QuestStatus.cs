/// <summary>
/// A snapshot of a quest's progress and whether its reward was claimed.
/// </summary>
public class QuestStatus {
	public int Progress;
	public bool RewardClaimed;
}
