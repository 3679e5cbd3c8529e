using UnityEngine;

/**
 * A Daily Quest to play a game with at least a certain number of Shopkins on the team.
 */
[CreateAssetMenu(fileName = "PlayWithTeamSizeQuest", menuName = "Chef Club/Quest/Play With Team Size Quest", order = 1100)]
public class PlayWithTeamSizeQuest : Quest {

    /// <summary>
    /// The team size is the length of Before.TeamExperiences.
    /// </summary>
    [SerializeField]
	private int minimumTeamSize;

	/// <summary>
	/// Gives 1 for a qualifying play and 0 otherwise. A zero is ignored by ProcessProgress, so it
	/// never resets progress.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord,PlayResult playResult) {
		return playResult.Before.TeamExperiences.Length >= minimumTeamSize ? 1 : 0;
	}

	public override string GetDescription() {
        string helpers;
		if(minimumTeamSize == 1) {
            helpers = "a helper Shopkin";
		} else {
            helpers = string.Format("{0} helper Shopkins", minimumTeamSize);
		}

		if(TargetAmount == 1) {
			return string.Format("Bring {0} with you", helpers) + TimelineSuffix;
		} else {
			return string.Format("Bring {0} with you for {1} games", helpers, TargetAmount) + TimelineSuffix;
		}
	}
}
