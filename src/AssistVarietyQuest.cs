/// <summary>
/// Play progress is how many team members, checked by index up to TeamMemberCount, used at least
/// one assist; each member counts once however often used.
/// </summary>
public class AssistVarietyQuest : Quest {

	protected override int? GetProgressByPlay(PlayRecord playRecord, PlayResult playResult) {
		int progress = 0;

		for (int i = 0; i < playRecord.TeamMemberCount; i++) {
			if (playRecord.GetAssistsUsed(i) > 0) {
				progress++;
			}
		}

		return progress;
	}

	public override string GetDescription() {
		return string.Format("Use {0} different Helper Shopkins in a game", TargetAmount);
	}
}
