using UnityEngine;

/**
 * A Daily Quest that just has the player play a game.
 */
[CreateAssetMenu(fileName = "PlayQuest", menuName = "Chef Club/Quest/Play Quest", order = 1100)]
public class PlayQuest : Quest {

	/// <summary>
	/// Each play gives exactly 1, so an incremental quest counts games played.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return 1;
	}

	public override string GetDescription() {
		if (TargetAmount == 1) {
			return "Play a game" + TimelineSuffix;
		} else {
			return string.Format("Play {0} games", TargetAmount) + TimelineSuffix;
		}
	}
}
