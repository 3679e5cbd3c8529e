using UnityEngine;


/**
 * A Daily Quest to make a chain of at least N shopkins.
 */
[CreateAssetMenu(fileName = "ChainQuest", menuName = "Chef Club/Quest/Chain Quest", order = 1100)]
public class ChainQuest : Quest {

	/** A chain of shopkins of at least this length counts towards this quest.
	    (so 6x chains will count when doing a 5x chain quest.) */
    [SerializeField]
	private int minimumLength;

	/// <summary>
	/// Adds up every chain from minimumLength to the longest chain. Example: minimumLength 5 with
	/// two 5-chains and one 7-chain gives 3. When minimumLength exceeds the longest chain, the
	/// result is 0.
	/// </summary>
	protected override int? GetProgressByPlay(PlayRecord playRecord, PlayResult playResult) {
		int progress = 0;

		for (int length = minimumLength; length <= playRecord.Chains.LongestChain; length++) {
			progress += playRecord.Chains.GetChainsWithLength(length);
		}

		return progress;
	}

	public override string GetDescription() {
		if (TargetAmount == 1) {
			return string.Format("Make a chain of {0} Shopkins or more", minimumLength) + TimelineSuffix;
		} else {
			return string.Format("Make {0} chains of {1} Shopkins or more", TargetAmount, minimumLength) + TimelineSuffix;
		}
	}
}
