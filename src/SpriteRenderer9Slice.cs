using UnityEngine;

/// <summary>
/// A nine-sliced sprite drawn over this RectTransform, whose offsets and scale are animated; it
/// says how growth splits between its edges.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class SpriteRenderer9Slice : MonoBehaviour {
	/// <summary>
	/// Per axis, the share of growth that goes to the min edge (the rest goes to the max edge).
	/// </summary>
	[SerializeField] Vector2 inflationWeights;

	public Vector2 GetInflationWeights() {
		return inflationWeights;
	}
}
