/// <summary>
/// Scores a play 1 when the record shows time was extended and 0 otherwise; a zero leaves stored
/// progress unchanged.
/// </summary>
public class TimeExtendQuest : Quest {

	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return playRecord.DidExtendTime ? 1 : 0;
	}

	public override string GetDescription() {
		if (TargetAmount == 1) {
			return "Extend the length of a game";
		} else {
			return string.Format("Extend the length of {0} games", TargetAmount);
		}
	}
}
