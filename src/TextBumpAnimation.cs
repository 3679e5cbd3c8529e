/*
 * Bumps a text in three timed phases on unscaled time: it grows toward config.Scale while tinting
 * to Colorization, hangs there, then returns to the scale and color captured at construction.
 * Construction starts the coroutine on the runner. Finishing reports RaiseDidEnd(false), while
 * cancelling stops the coroutine, restores the base look and reports RaiseDidEnd(true).
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextBumpAnimation : CancelablePromise.Invokable {
	[System.Serializable]
	public struct Config {
		public float EnterDuration;
		public Color Colorization;
		public float Scale;
		public float HangDuration;
		public float LeaveDuration;
	}

	private MonoBehaviour runner;
	private TextMeshProUGUI target;
	private Config config;

	private Vector3 baseScale;
	private Color baseColor;
	private IEnumerator routine;

	public TextBumpAnimation(MonoBehaviour runner, TextMeshProUGUI target, Config config) {
		this.runner = runner;
		this.target = target;
		this.config = config;

		baseScale = target.transform.localScale;
		baseColor = target.color;

		routine = Routine();
		runner.StartCoroutine(routine);
	}

	private IEnumerator Routine() {
		{
			var timer = 0.0f;
			while(timer < config.EnterDuration) {
				// With a base scale of 1, Scale 1.2 and EnterDuration 0.2, at timer 0.1 lerp is
				// 0.5 and the scale is 1.1.
				var lerp = Mathf.Clamp01(timer / config.EnterDuration);
				// config.Scale is an absolute scale, not a multiple of the base.
				target.transform.localScale = new Vector3(
					Mathf.Lerp(baseScale.x, config.Scale, lerp),
					Mathf.Lerp(baseScale.y, config.Scale, lerp),
					baseScale.z
				);
				target.color = Color.Lerp(
					baseColor,
					config.Colorization,
					lerp
				);
				yield return null;
				timer += Time.unscaledDeltaTime;
			}
		}

		// Snapping to the end values matters because the loop exits before lerp reaches 1, and a
		// zero EnterDuration skips the loop entirely.
		target.transform.localScale = new Vector3(config.Scale, config.Scale, baseScale.z);
		target.color = config.Colorization;

		{
			var timer = 0.0f;
			while(timer < config.HangDuration) {
				yield return null;
				timer += Time.unscaledDeltaTime;
			}
		}
		
		{
			var timer = 0.0f;
			while(timer < config.LeaveDuration) {
				var lerp = Mathf.Clamp01(timer / config.LeaveDuration);
				target.transform.localScale = new Vector3(
					Mathf.Lerp(config.Scale, baseScale.x, lerp),
					Mathf.Lerp(config.Scale, baseScale.y, lerp),
					baseScale.z
				);
				target.color = Color.Lerp(
					config.Colorization,
					baseColor,
					lerp
				);
				yield return null;
				timer += Time.unscaledDeltaTime;
			}
		}

		target.transform.localScale = baseScale;
		target.color = baseColor;

		RaiseDidEnd(false);
	}

	protected override void DidBeginCancelling() {
		base.DidBeginCancelling();

		runner.StopCoroutine(routine);
		target.transform.localScale = baseScale;
		target.color = baseColor;

		RaiseDidEnd(true);
	}
}
