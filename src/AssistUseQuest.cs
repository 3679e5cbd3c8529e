/*
 * Reports play progress as the record's total count of assist uses, and describes the quest as one
 * helper use or a numbered count of uses, plus the timeline suffix.
 */
using UnityEngine;

/**
 * A Daily Quest to use any Assist Shopkin.
 */
[CreateAssetMenu(fileName = "AssistUseQuest", menuName = "Chef Club/Quest/Assist Use Quest", order = 1100)]
public class AssistUseQuest : Quest {

	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return playRecord.TotalAssistsUsed;
	}

	public override string GetDescription() {
		if (TargetAmount == 1) {
			return "Use a Helper Shopkin" + TimelineSuffix;
		} else {
			return string.Format("Use Helper Shopkins {0} times", TargetAmount) + TimelineSuffix;
		}
	}
}
