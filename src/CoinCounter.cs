using UnityEngine;

/// <summary>
/// The shared coin count; tapping it (its own button) opens the coin shop through MenuController.
/// </summary>
[RequireComponent(typeof(BasicButton))]
public class CoinCounter : NumericCounter {
	[SerializeField] Transform centerPivot;

	/// <summary>
	/// Where coin storms fly to.
	/// </summary>
	public Transform CenterPivot {
		get { return centerPivot; }
	}

	protected override int LiveValue {
		get { return Singleton<Player>.Shared.Coins; }
	}

	public void SetActivation(bool active, bool interactable) {
		gameObject.SetActive(active);
		GetComponent<BasicButton>().enabled = interactable;
	}
}
