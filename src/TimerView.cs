/*
 * Displays the play countdown. ShowTime takes the remaining time and the total, then sets the
 * rounded-up number, the radial fill and an optional animator float. It also records when the
 * whole second last changed, which TimeSinceTick reports. Below criticalTime, the clock and the
 * number pulse every second with damped oscillations. Init hashes the "Time" parameter once at
 * load.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent (typeof(RectTransform))]
public class TimerView : MonoBehaviour
{
	[SerializeField]
	protected RectTransform clockRect;

	[SerializeField]
	private TextMeshProUGUI numberText;

	[SerializeField]
	protected Image radialOverlay;

	[SerializeField]
	private Animator animator;

	[SerializeField]
	private int criticalTime = 10;

	[SerializeField, Header ("Animation")]
	private float tBGDelay = 0.11f;

	[SerializeField]
	private float bgFalloff = 0.001f;

	[SerializeField]
	private float bgPulses = 8;

	[SerializeField]
	private float txtFalloff = 0.0005f;

	[SerializeField]
	private float txtPulses = 8;

	private float time;
	private float duration;
	private float tickTime;

	public static int TimeId {
		get;
		private set;
	}

	[RuntimeInitializeOnLoadMethod]
	private static void Init ()
	{
		TimeId = Animator.StringToHash ("Time");
	}

	public float TimeSinceTick {
		get {
			return Time.unscaledTime - this.tickTime;
		}
	}

	public float TimeUntilCritical {
		get {
			return this.time - this.criticalTime;
		}
	}

	public void ShowTime (float _time, float _duration)
	{
		// A tick is recorded whenever the whole-second part changes, for example going from 10.02
		// to 9.98.
		if (Mathf.FloorToInt (_time) != Mathf.FloorToInt (this.time)) {
			this.tickTime = Time.unscaledTime;
		}
		this.time = _time;
		this.duration = _duration;

		// Rounding up means 9.2 seconds left shows as "10".
		this.numberText.text = Mathf.CeilToInt (this.time).ToString ();
		this.radialOverlay.fillAmount = Mathf.Clamp01 (this.time / this.duration);

		if (this.animator != null) {
			this.animator.SetFloat (TimeId, this.time);
		}

		if (this.time < this.criticalTime) {
			// Since the remaining time counts down, this grows from 0 to 1 across each second; a
			// time of 9.7 gives 0.3.
			float local = Mathf.Ceil (time) - time;
			// The clock grows by up to 0.3 over the eased ramp of tBGDelay seconds, multiplied by
			// a damped cosine that starts after that delay.
			float scaleBG = 1 + 0.3f * Easing.PowerInOut (0, 1, 2, Mathf.InverseLerp (0, this.tBGDelay, local)) * BubbleC (Mathf.Max (local - this.tBGDelay, 0), this.bgPulses, this.bgFalloff);
			float scaleTXT = 1 + BubbleS (local, this.txtPulses, this.txtFalloff);

			this.clockRect.localScale = Vector3.one * scaleBG;
			this.numberText.transform.localScale = Vector3.one * (scaleTXT / scaleBG);
		} else {
			this.clockRect.localScale = Vector3.one;
			this.numberText.transform.localScale = Vector3.one;
		}
	}

	static float BubbleS (float time, float pulses, float falloff)
	{
		// With 8 pulses, the sine makes 4 full cycles per second. A falloff of 0.0005 leaves an
		// amplitude of 0.0005 at t = 1, so the pulse dies out within the second.
		return Mathf.Sin (time * Mathf.PI * pulses) * Mathf.Pow (falloff, time);
	}

	static float BubbleC (float time, float pulses, float falloff)
	{
		return Mathf.Cos (time * Mathf.PI * pulses) * Mathf.Pow (falloff, time);
	}
}
