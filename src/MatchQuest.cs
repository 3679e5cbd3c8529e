/**
 * A Daily Quest to match shopkins.
 */
public class MatchQuest : Quest {

	/// <summary>
	/// Play progress is the number of drops matched across all chains in the record.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return playRecord.Chains.DropsMatched;
	}

	public override string GetDescription() {
		return string.Format("Pop {0} Shopkins", TargetAmount) + TimelineSuffix;
	}
}
