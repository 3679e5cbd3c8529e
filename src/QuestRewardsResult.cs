/// <summary>
/// The quest's reward mail, and whether the reward was claimed by this change.
/// </summary>
public class QuestRewardsResult {
	public MailContent RewardMailContent;
	public bool RewardClaimed;
}
