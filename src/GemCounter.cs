using UnityEngine;

/// <summary>
/// The shared gem count; tapping it (its own button) opens the gem shop through MenuController.
/// </summary>
[RequireComponent(typeof(BasicButton))]
public class GemCounter : NumericCounter {
	[SerializeField] Transform centerPivot;

	/// <summary>
	/// Where gem storms fly to.
	/// </summary>
	public Transform CenterPivot {
		get { return centerPivot; }
	}

	protected override int LiveValue {
		get { return Singleton<Player>.Shared.Gems; }
	}

	public void SetActivation(bool active, bool interactable) {
		gameObject.SetActive(active);
		GetComponent<BasicButton>().enabled = interactable;
	}
}
