using UnityEngine;

/**
 * A Daily Quest to play a game with a Helper Shopkin of at least a certain level.
 */
public class VeteranQuest : Quest {

	/// <summary>
	/// The highest one-based level on the team before the play. It is compared against TargetAmount
	/// as a level, not a count.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		int progress = 0;
		for (int i = 0; i < playResult.Before.TeamLevelIndices.Length; i++) {
			progress = Mathf.Max(playResult.Before.TeamLevelIndices[i] + 1, progress);
		}
		return progress;
	}

	public override string GetDescription() {
		return string.Format("Play a game with a level {0} Helper", TargetAmount);
	}
}
