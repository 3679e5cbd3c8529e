using UnityEngine;

/**
 * A Daily Quest to play with multiple Helper Shopkins of a certain rarity in one course.
 */
public class TeamRarityQuest : Quest {

    [SerializeField]
	private Rarity rarity;

	/// <summary>
	/// Counts team members of the given rarity in this play.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		int progress = 0;
		for (int i = 0; i < playRecord.TeamMemberCount; i++) {
			if (playRecord.GetTeamMember(i).Rarity == rarity) {
				progress++;
			}
		}
		return progress;
	}

	public override string GetDescription() {
		if (TargetAmount == 1) {
			// There is no TimelineSuffix here; the "in a game" text is built in.
			return "Use a " + rarity.DisplayName + " in a game";
		} else {
			return string.Format("Use a " + rarity.DisplayName + " in {0} games", TargetAmount);
		}
	}
}
