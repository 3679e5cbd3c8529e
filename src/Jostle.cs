/*
 * Every delayMin to delayMax seconds, wobbles this transform for duration seconds with a decaying
 * rotation and a scale pulse. The first wobble starts at once because jostleTime begins at zero.
 * OnDisable puts the transform back at rest.
 */
using UnityEngine;

public class Jostle : MonoBehaviour {

	private float jostleTime;

	[SerializeField]
	private float delayMin = 2.0f;
	[SerializeField]
	private float delayMax = 2.0f;

	[SerializeField]
	private float rotationMagnitude = 10.0f;

	[SerializeField]
	private float scaleMagnitude = 2.0f;

	[SerializeField]
	private float speed = 10.0f;

	[SerializeField]
	private float duration = 1.0f;

	public void Update() {
		if(Time.time > jostleTime) {
			float time = Time.time - jostleTime;

			var wave = Mathf.Sin(time * speed * Mathf.PI);

			transform.localRotation = Quaternion.AngleAxis(
				wave * rotationMagnitude * Mathf.InverseLerp(duration, 0.0f, time),
				Vector3.forward
			);

			float lerp = Mathf.InverseLerp(0.2f, duration, time);
			// lerp·(1−lerp)² peaks at about 0.148 when lerp is 1/3, so the exponent peaks near 1
			// and the scale near scaleMagnitude.
			transform.localScale = Vector3.one * Mathf.Pow(scaleMagnitude, lerp * (1.0f - lerp) * (1.0f - lerp) / 0.148f);
			if(time > duration) {
				jostleTime = Time.time + Random.Range(delayMin, delayMax);
			}
		}
	}

	protected void OnDisable() {
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
}
