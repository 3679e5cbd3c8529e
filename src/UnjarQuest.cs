/*
 * Advances on jar purchases rather than plays: a successful unjar yields 1 when no rarity is set
 * or the unlocked character matches it, otherwise 0. The description names the rarity only when
 * one is set.
 */
using UnityEngine;

/**
 * A Daily Quest to unlock Shopkins from jars, optionally of a certain rarity.
 */
public class UnjarQuest : Quest {

    [SerializeField]
	private Rarity rarity;

	protected override int? GetProgressByUnjar(Market.JarBuyResult unjarResult) {
		if (unjarResult.WasSuccessful) {
			if (rarity == null || unjarResult.Character.Rarity == rarity) {
				return 1;
			}
		}
		return 0;
	}

	public override string GetDescription() {
		if (rarity == null) {
			if (TargetAmount == 1) {
				return string.Format("Unlock a Shopkin");
			} else {
				return string.Format("Unlock {0} Shopkins", TargetAmount);
			}
		} else {
			if (TargetAmount == 1) {
				return string.Format("Unlock a {0} Shopkin", rarity.DisplayName);
			} else {
				return string.Format("Unlock {0} {1} Shopkins", TargetAmount, rarity.DisplayName);
			}
		}
	}
}
