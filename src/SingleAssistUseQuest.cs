using UnityEngine;

/**
 * A Daily Quest to use one Shopkin of any type multiple times.
 */
public class SingleAssistUseQuest : Quest {

	/// <summary>
	/// Progress is the highest use count of any one member, not the total.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		int progress = 0;
		for (int i = 0; i < playRecord.TeamMemberCount; i++) {
			progress = Mathf.Max(playRecord.GetAssistsUsed(i), progress);
		}
		return progress;
	}

	public override string GetDescription() {
		return string.Format("Use one Shopkin {0} times", TargetAmount) + TimelineSuffix;
	}
}
