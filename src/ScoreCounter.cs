/*
 * Shows a score that ticks up toward the latest total, plus a floating "+n" text for each addition
 * that pops in, squishes, follows a path through the pivots and fades. ShowAddition stores an
 * Instance with the score delta. Each LateUpdate starts from the total and subtracts each
 * instance's eased remainder, so the shown number trails the total. An instance is removed once
 * both its tick and its text are done. Reset destroys the live texts and zeroes the total.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ScoreCounter : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI valueText;

	[SerializeField]
	private TextMeshProUGUI additionPrefab;

	[SerializeField]
	private Transform[] additionPivots;

	[SerializeField]
	private AnimationCurve additionCurve;

	[SerializeField]
	private float additionSquishAmount = 0.3f;

	[SerializeField]
	private float additionSquishRate = 60f;

	[SerializeField]
	private float additionSquishDuration = 0.6f;

	[SerializeField]
	private float tickerEasePower = 4;

	[SerializeField]
	private float tickerEaseRate = 10;

	private int total;

	private List<Instance> instances = new List<Instance> ();

	public void Reset ()
	{
		this.valueText.text = string.Format ("{0:#,###0}", 0);
		this.total = 0;
		for (int i = 0; i < this.instances.Count; i++) {
			if (this.instances [i].AdditionVisuals != null) {
				Destroy (this.instances [i].AdditionVisuals.gameObject);
			}
		}
		this.instances.Clear ();
	}

	public void ShowAddition (int addition, int total, float delay = 0)
	{
		// The ticked amount is the change from the previous total, not the addition parameter; the
		// parameter only sets the "+n" text.
		int delta = total - this.total;
		this.total = total;

		var additionVisuals = Instantiate (this.additionPrefab);
		additionVisuals.text = string.Format ("+{0}", addition);
		Hierarchy.ChangeParent (additionVisuals, this, false);
		additionVisuals.gameObject.SetActive (true);

		// The tick duration grows with the root of the delta. With a delta of 10000, power 4 and
		// rate 10 it is 10000^(1/4)/10 = 1 s; a delta of 16 gives 0.2 s.
		var instance = new Instance () {
			StartTime = Time.time + delay,
			TickDuration = Mathf.Pow (delta, 1 / tickerEasePower) / tickerEaseRate,
			Amount = delta,
			AdditionVisuals = additionVisuals,
		};

		this.instances.Add (instance);
	}

	private float SmoothInOut (float startTime, float duration)
	{
		// The first factor ramps from 0 to 1 over the first 0.2 s after the start. The second
		// falls to 0 over the last 0.5 s before startTime + duration. Both are clamped, so a
		// delayed instance that has not started yet weighs 0.
		return Mathf.InverseLerp (0f, 0.2f, Time.time - startTime) * Mathf.InverseLerp (0f, 0.5f, startTime + duration - Time.time);
	}

	public void LateUpdate ()
	{
		if (this.instances.Count == 0) {
			return;
		}

		float value = this.total;
		// The lifetime of a text is the time of the curve's last key.
		float duration = GetDuration (this.additionCurve);

		float totalSmoothIn = 0;
		float totalSmoothOut = 0;
		for (int i = 0; i < this.instances.Count; i++) {
			var instance = this.instances [i];
			totalSmoothIn += SmoothInOut (instance.StartTime, duration);
		}

		for (int i = 0; i < this.instances.Count; i++) {
			var instance = this.instances [i];
			// The first loop sums every instance, while this running sum covers only instances up
			// to the current one. Their difference is therefore the weight of newer instances,
			// which pushes older texts up and shrinks them.
			totalSmoothOut += SmoothInOut (instance.StartTime, duration);

			// Number
			float numberProgress = Mathf.Clamp01 ((Time.time - instance.StartTime) / instance.TickDuration);
			// Each instance takes off an eased amount between its Amount and 0 as its
			// numberProgress goes from 0 to 1.
			value -= Easing.PowerOut (instance.Amount, 0, tickerEasePower, numberProgress);

			// Text
			float progress = Time.time - instance.StartTime;
			float linearProgress = progress / duration;
			if (instance.AdditionVisuals != null) {
				float secondaryProgress = (totalSmoothIn - totalSmoothOut) / (totalSmoothIn + 1);

				// The curve is evaluated at elapsed seconds rather than at normalised progress.
				// Multiplied by the pivot count, it picks a point along the pivot path.
				float curveValue = this.additionCurve.Evaluate (progress);

				float popInValue = Easing.BackEase (0, 1, 1, Mathf.InverseLerp (0, 0.3f, linearProgress));
				float fadeValue = Easing.PowerIn (1, 0, 3, Mathf.InverseLerp (0.5f, 1, linearProgress));
				float scaleValue = popInValue * fadeValue * Easing.PowerIn (1, 0, 2, secondaryProgress);

				// A sine wobble with amplitude additionSquishAmount that fades linearly to 0 over
				// the first additionSquishDuration fraction of the text's life.
				float squishValue = Mathf.Lerp (this.additionSquishAmount * Mathf.Sin (linearProgress * this.additionSquishRate), 0, Mathf.InverseLerp (0, this.additionSquishDuration, linearProgress));
				// Using 2^s for width and its inverse for height keeps the area constant; s = 0.3
				// gives about 1.23 wide and 0.81 tall.
				float squishX = Mathf.Pow (2, squishValue);

				instance.AdditionVisuals.color = SetAlpha (instance.AdditionVisuals.color, fadeValue);
				instance.AdditionVisuals.transform.position = GetPathPosition (this.additionPivots, curveValue * this.additionPivots.Length) + new Vector3 (0, 2, 1) * Mathf.Pow (secondaryProgress, 1.4f);
				instance.AdditionVisuals.transform.localScale = new Vector3 (squishX, 1f / squishX, 1f) * scaleValue;

				if (linearProgress >= 1f) {
					// After this, Unity's equality check treats the destroyed text as null, so
					// later frames skip this block.
					Destroy (instance.AdditionVisuals.gameObject);
				}
			}

			if (numberProgress >= 1 && linearProgress >= 1) {
				// The post-decrement makes the next pass read the element that slid into this
				// slot.
				this.instances.RemoveAt (i--);
			}
		}

		// The format groups thousands, so 12345 shows as "12,345" and 0 shows as "0".
		this.valueText.text = string.Format ("{0:#,###0}", Mathf.Ceil (value));
	}

	private Color SetAlpha (Color color, float a)
	{
		return new Color (color.r, color.g, color.b, a);
	}

	private float GetDuration (AnimationCurve curve)
	{
		return curve.keys [curve.length - 1].time;
	}

	private Vector3 GetPathPosition (Transform[] pivots, float index)
	{
		// With four pivots, an index of 1.25 lies a quarter of the way from pivot 1 to pivot 2.
		// Indexes past the end clamp to the last pivot.
		int firstIndex = Mathf.Clamp (Mathf.FloorToInt (index), 0, pivots.Length - 1);
		int secondIndex = Mathf.Clamp (firstIndex + 1, 0, pivots.Length - 1);
		float progress = Mathf.Clamp01 (index - firstIndex);
		return Vector3.Lerp (pivots [firstIndex].transform.position, pivots [secondIndex].transform.position, progress);
	}

	private struct Instance
	{
		public float StartTime;
		public float TickDuration;
		public int Amount;
		public TextMeshProUGUI AdditionVisuals;
	}

}
