using UnityEngine;

public static class TransformExtensions {
	/// <summary>
	/// Sets the local x and y, keeping z.
	/// </summary>
	public static void SetLocalXY(this Transform transform, Vector2 xy) {
		transform.localPosition = new Vector3(xy.x, xy.y, transform.localPosition.z);
	}
}
