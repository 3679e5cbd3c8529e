using UnityEngine;

/**
 * A Daily Quest to increase the score in a single game of chefs to a certain amount.
 */
[CreateAssetMenu(fileName = "ScoreQuest", menuName = "Chef Club/Quest/Score Quest", order = 1100)]
public class ScoreQuest : Quest {

	/// <summary>
	/// Progress is the score of the single play.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return playRecord.Score;
	}

	public override string GetDescription() {
		return string.Format("Score {0} points", TargetAmount) + TimelineSuffix;
	}
}
