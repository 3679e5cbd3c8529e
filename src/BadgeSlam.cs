/*
 * Plays a one-shot slam-in: over zoomDuration of unscaled time the graphic fades in while scale
 * and rotation ease from their zoom values to rest, then particles burst on impact. Each Play
 * makes a new promise, and a running routine stops touching the transform once a newer Play or
 * OnDisable has replaced playPromise.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class BadgeSlam : MonoBehaviour {

	private Graphic graphic;

	[SerializeField]
	private float zoomScale;

	[SerializeField]
	private float zoomRotation;

	[SerializeField]
	private float zoomDuration;

	[SerializeField]
	private ParticleSystem impactParticles;
	[SerializeField]
	private int impactParticlesCount;

	private PlayPromise playPromise;

	protected void Awake() {
		graphic = GetComponent<Graphic>();
	}

	protected void OnDisable() {
		if(playPromise != null) {
			// Clearing the field also keeps a still-running routine from snapping the badge to
			// rest or emitting particles.
			playPromise.Cancel();
			playPromise = null;
		}
	}

	public CancelablePromise Play() {
		playPromise = new PlayPromise();
		StartCoroutine(PlayRoutine(playPromise));
		return playPromise;
	}

	protected IEnumerator PlayRoutine(CancelablePromise.Invokable promise) {
		float timer = 0.0f;
		// With a zoomDuration of zero the loop never runs and the badge jumps straight to rest.
		while(timer < zoomDuration && playPromise == promise && !promise.IsCancelling) {
			if(graphic != null) {
				graphic.color = new Color(1.0f, 1.0f, 1.0f, Mathf.Lerp(0.0f, 1.0f, timer / zoomDuration));
			}
			transform.localScale = Vector3.one * Mathf.Lerp(zoomScale, 1.0f, timer / zoomDuration);
			transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Lerp(zoomRotation, 0.0f, timer / zoomDuration));
			yield return null;
			timer += Time.unscaledDeltaTime;
		}

		if(playPromise == promise) {
			if(graphic != null) {
				graphic.color = Color.white;
			}
			transform.localScale = Vector3.one;
			transform.localEulerAngles = Vector3.zero;

			if(promise.IsCancelling == false) {
				impactParticles.Emit(impactParticlesCount);
			}
		}

		// Every run ends its own promise, whether it finished, was cancelled or was superseded,
		// and passes along whether it was cancelling.
		promise.RaiseDidEnd(promise.IsCancelling);
	}

	public void ResetPos(){
		transform.localScale = Vector3.one;
		transform.localEulerAngles = Vector3.zero;
		graphic.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	}

	private class PlayPromise : CancelablePromise.Invokable {
		protected override void DidBeginCancelling() {
			base.DidBeginCancelling();
		}
	}
}
