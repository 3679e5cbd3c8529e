/*
 * Scales a RectTransform's x and y by an animation curve relative to the scale it had at
 * construction, on unscaled time, and restores that scale when done or cancelled. The coroutine
 * starts in the constructor on the given runner, so creating the object plays it.
 */
using System.Collections;
using UnityEngine;

public class BumpAnimation : CancelablePromise.Invokable {
	[System.Serializable]
	public struct Config {
		public AnimationCurve ScaleCurve;
	}

	private MonoBehaviour runner;
	private RectTransform target;
	private Config config;

	private Vector3 baseScale;
	private IEnumerator routine;

	public BumpAnimation(MonoBehaviour runner, RectTransform target, Config config) {
		this.runner = runner;
		this.target = target;
		this.config = config;

		baseScale = target.transform.localScale;

		routine = Routine();
		runner.StartCoroutine(routine);
	}

	private IEnumerator Routine() {
		// The last key's time sets the length, so the curve needs at least one key.
		float duration = config.ScaleCurve.keys[config.ScaleCurve.length - 1].time;
		float timer = 0.0f;
		while(timer < duration) {
			var scale = config.ScaleCurve.Evaluate(timer);
			target.transform.localScale = new Vector3(
				baseScale.x * scale,
				baseScale.y * scale,
				baseScale.z
			);
			
			yield return null;
			timer += Time.unscaledDeltaTime;
		}
		target.transform.localScale = baseScale;

		RaiseDidEnd(false);
	}

	protected override void DidBeginCancelling() {
		base.DidBeginCancelling();

		runner.StopCoroutine(routine);
		target.transform.localScale = baseScale;

		RaiseDidEnd(true);
	}
}
