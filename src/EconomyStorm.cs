/*
 * Asset that holds one particle-storm prefab per currency. CreateAndPlay picks the prefab and the
 * matching counter in the shared MenuController, then starts a storm from the source to that
 * counter. It returns the storm's promise, or null when nothing is played.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EconomyStorm", menuName = "DraleTia/Economy Storm", order = 1040)]
public class EconomyStorm : ScriptableObject
{
	[SerializeField] private ParticleStorm coinStormPrefab;
	[SerializeField] private ParticleStorm gemStormPrefab;
	[SerializeField] private ParticleStorm lifeStormPrefab;

	public CancelablePromise CreateAndPlay (EconomyAmount amount, Transform source, float duration = 0.5f) {
		// Case: Amount not valid
		if (amount.Count <= 0) {
			// Zero or negative counts play nothing, so callers must handle a null promise.
			return null;
		}

		// Case: Destination exists
		Transform destination;
		ParticleStorm prefab;
		// Coins
		switch (amount.Currency) {
		case Currencies.Coins:
			prefab = coinStormPrefab;
			destination = Singleton<MenuController>.Shared.CoinCounter.CenterPivot;
			break;
		case Currencies.Gems:
			prefab = gemStormPrefab;
			destination = Singleton<MenuController>.Shared.GemCounter.CenterPivot;
			break;
		case Currencies.Lives:
			prefab = lifeStormPrefab;
			// Lives fly to the counter's own transform rather than a center pivot.
			destination = Singleton<MenuController>.Shared.LifeCounter.transform;
			break;
		default:
			prefab = null;
			destination = null;
			break;
		}
		// By controller status
		if (prefab == null || destination == null) {
			return null;
		}

		// Create and play
		return prefab.CreateAndPlay(source, destination, duration, amount.Count);
	}
}
