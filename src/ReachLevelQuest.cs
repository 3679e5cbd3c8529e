/// <summary>
/// Play progress is the account level index after the game plus one, so index 4 reports level 5
/// against the target.
/// </summary>
public class ReachLevelQuest : Quest {

	/// <summary>
	/// Nothing calls this.
	/// </summary>
	protected override int GetInitialProgress() {
		return 1;
	}

	protected override int? GetProgressByPlay(PlayRecord playRecord, PlayResult playResult) {
		return playResult.After.AccountLevelIndex + 1;
	}

	public override string GetDescription() {
		return string.Format("Reach level {0}", TargetAmount);
	}
}
