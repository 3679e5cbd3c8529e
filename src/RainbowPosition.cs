/*
 * On tall screens, Awake replaces the scale and shifts the local position by a serialized offset,
 * once.
 */
using UnityEngine;

public class RainbowPosition : MonoBehaviour
{
	[SerializeField]
	private Vector3 tallScale;

	[SerializeField]
	private Vector3 tallOffset;

	private void Awake ()
	{
		if (ScreenUtils.IsTall) {
			transform.localScale = tallScale;
			transform.localPosition += tallOffset;
		}
	}
}
