using UnityEngine;

public static class ScreenUtils {
	/// <summary>
	/// True on screens taller than the 9:16 design.
	/// </summary>
	public static bool IsTall {
		get { return Screen.height / (float)Screen.width > 16f / 9f + 0.01f; }
	}
}
