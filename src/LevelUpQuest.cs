using System;
using UnityEngine;

/**
 * A Daily Quest to level up any shopkin.  Progress is the change in character levels between the PlayResultOperand before and after.
 */
public class LevelUpQuest : Quest {

	/// <summary>
	/// Sums the level gains of each team slot. It assumes After has at least as many slots as
	/// Before. Example: levels 2,3 becoming 3,5 gives 3.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord, PlayResult playResult) {
		int progress = 0;
		for (int i = 0; i < playResult.Before.TeamLevelIndices.Length; i++) {
			progress += playResult.After.TeamLevelIndices[i] - playResult.Before.TeamLevelIndices[i];
		}
		return progress;
	}

	public override string GetDescription() {
		return string.Format("Level up {0} Shopkins", TargetAmount) + TimelineSuffix;
	}
}
