/*
 * Sways y scale by (sin t + 0.5 sin 1.6t) times SwayAmount; at 0.01 it stays within 0.985 to
 * 1.015.
 */
using UnityEngine;

public class Bunting : MonoBehaviour {
	public float SwaySpeed = 1.0f;
	public float SwayAmount = 0.01f;

	public void Update() {
		float time = Time.time * SwaySpeed * Mathf.PI;
		transform.localScale = new Vector3(
			1.0f,
			1.0f + (Mathf.Sin(time) + Mathf.Sin(time * 1.6f) * 0.5f) * SwayAmount,
			1.0f
		);
	}
}
