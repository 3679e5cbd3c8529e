/*
 * Enables the jostle animation and the notification when the player can afford at least one jar
 * buy option in coins or gems. Options priced in other currencies never count, and with no Market
 * both stay off. It reruns only on Start or when called.
 */
using UnityEngine;

public class BuyJarsJostler
: MonoBehaviour {
	#region Inspector

	[SerializeField]
	private Jostle jostle;

	[SerializeField]
	private GameObject notification;

	#endregion

	protected void Start() {
		UpdateBuyJarsJostle();
	}

	public void UpdateBuyJarsJostle() {
		var shouldJostle = false;

		var market = Market.Shared;
		if(market != null) {
			for(int i = 0; i < market.JarBuyOptions.Length; i++) {
				var jarOption = market.JarBuyOptions[i];

				if(jarOption.Cost.Currency == Currencies.Coins) {
					if(Player.Shared.Coins >= jarOption.Cost.Count) {
						shouldJostle = true;
					}
				}
				else if(jarOption.Cost.Currency == Currencies.Gems) {
					if(Player.Shared.Gems >= jarOption.Cost.Count) {
						shouldJostle = true;
					}
				}
			}
		}

		jostle.enabled = shouldJostle;

		if(notification != null) {
			notification.SetActive(shouldJostle);
		}
	}
}
