/// <summary>
/// What one change of progress did to a quest.
/// </summary>
public class QuestResult {
	public QuestRewardsResult Rewards;
}
