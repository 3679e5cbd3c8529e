/*
 * Turns the foreground in whole steps rather than smoothly. Example: 8 segments, period 1, timer
 * 0.3 gives segment floor(2.4) = 2 and an angle of -90 degrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadSpinner : MonoBehaviour {

	[SerializeField] RectTransform foreground;
	[SerializeField] float period;
	[SerializeField] int segments;

	float timer;

	protected void OnEnable () {
		timer = 0;
	}

	protected void Update () {
		timer = (timer + Time.unscaledDeltaTime) % period;

		// The clamp keeps a rounding result at the period boundary from producing segment number
		// segments.
		int chosenSegment = Mathf.Clamp(Mathf.FloorToInt(timer / period * segments), 0, segments - 1);

		// Assign spinner
		foreground.transform.localEulerAngles = new Vector3(0, 0, -(float)chosenSegment * 360 / segments);
	}

}
