/*
 * Play progress is the coins the result awarded for the score, described with the target amount.
 */
using UnityEngine;

public class CoinQuest : Quest {

	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return playResult.CoinsGainedByScore;
	}

	public override string GetDescription() {
		return string.Format("Collect {0} coins", TargetAmount) + TimelineSuffix;
	}
}
