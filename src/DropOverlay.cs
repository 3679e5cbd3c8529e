using UnityEngine;

/// <summary>
/// A mark drawn over a chained or marked drop; it removes itself once the drop leaves the chain or is
/// put away.
/// </summary>
public class DropOverlay : MonoBehaviour {
	private Drop drop;

	/// <summary>
	/// The drop may still be out of the chain here, so the check waits for the next LateUpdate.
	/// </summary>
	public void Initialise(Drop drop) {
		this.drop = drop;
	}

	protected void LateUpdate() {
		if (drop == null || drop.ChainState == Doll.ChainStates.NoChain)
			Destroy(gameObject);
	}

	protected void OnDisable() {
		Destroy(gameObject);
	}
}
