/*
 * Play progress is the record's count of bubbles popped; the description switches to singular
 * wording when the target is one and appends the timeline suffix either way.
 */
using UnityEngine;

/**
 * A Daily Quest to pop bubbles with your character.
 */
[CreateAssetMenuAttribute(fileName = "BubblePopQuest", menuName = "Chef Club/Quest/Bubble Pop Quest", order = 1100)]
public class BubblePopQuest : Quest {

	protected override int? GetProgressByPlay(PlayRecord playRecord, PlayResult playResult) {
		return playRecord.BubblesPopped;
	}

	public override string GetDescription() {
		if (TargetAmount == 1) {
			return "Pop a Chef Hat Bubble" + TimelineSuffix;
		} else {
			return string.Format("Pop {0} Chef Hat Bubbles", TargetAmount) + TimelineSuffix;
		}
	}
}
