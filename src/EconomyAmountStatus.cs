/*
 * Shows an economy amount as a grouped number in whichever text fields are assigned. It sets the
 * icon sprite to match the amount's currency.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class EconomyAmountStatus : MonoBehaviour {

	/*
	 * Unity Interface
	 */

	// Types
	// None

	// Members
	[SerializeField] private TextMeshProUGUI number;
	[SerializeField] private Text alternateNumber;
	[SerializeField] private Image icon;

	[SerializeField] private Sprite lifeSprite;
	[SerializeField] private Sprite coinSprite;
	[SerializeField] private Sprite gemSprite;

	// Methods
	public void Change(EconomyAmount amount) {
		if (number != null) {
			// The format adds group separators: 1234567 becomes "1,234,567" and 0 becomes "0". The
			// separator character follows the current culture.
			number.text = string.Format("{0:#,###0}", amount.Count);
		}
		if (alternateNumber != null) {
			alternateNumber.text = string.Format("{0:#,###0}", amount.Count);
		}
		if(icon) {
			// A currency not listed here leaves the previous sprite in place.
			switch (amount.Currency) {
			case Currencies.Lives:
				icon.sprite = lifeSprite;
				break;
			case Currencies.Coins:
				icon.sprite = coinSprite;
				break;
			case Currencies.Gems:
				icon.sprite = gemSprite;
				break;
			}
		}
	}
}
