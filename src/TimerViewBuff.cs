/*
 * Shows a buff countdown. RunTimer picks the icon, shows the rainbow with its Enter trigger for
 * the rainbow buff, and shows the clock. Update drains the radial fill from 1 to 0 over showTime
 * in scaled time, then hides the clock and fires Exit if the rainbow is visible. It reuses the
 * clockRect and radialOverlay fields of TimerView but never calls ShowTime.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(RectTransform))]
public class TimerViewBuff : TimerView
{
	[SerializeField]
	private Image timerIcon;

	[SerializeField]
	private Sprite rainbowIcon;
	[SerializeField]
	private Sprite glassIcon;

	[SerializeField]
	private GameObject rainbowImage;
	[SerializeField]
	private Animator rainbowAnimator;

	private float startTime;
	private float endTime;

    private float showTime;

	private bool running;

	public enum BuffIcon {
		rainbow, glass
	}

	void Awake ()
	{
		// Both the rainbow and the clock stay hidden until RunTimer is called.
		this.rainbowImage.SetActive (false);
		this.clockRect.gameObject.SetActive (false);
        this.rainbowImage.transform.localEulerAngles = new Vector3(0, 0, 120);
	}

	public void RunTimer (float showTime, BuffIcon icon)
	{
		this.startTime = Time.time;
		this.endTime = Time.time + showTime;
		this.showTime = showTime;
		if (icon == BuffIcon.rainbow) {
			this.rainbowImage.SetActive (true);
			this.rainbowAnimator.SetTrigger ("Enter");
			this.timerIcon.sprite = this.rainbowIcon;
		} else if (icon == BuffIcon.glass) {
			this.rainbowImage.SetActive (false);

			this.timerIcon.sprite = this.glassIcon;
		}

		this.running = true;
		this.clockRect.gameObject.SetActive (true);
	}

	void Update ()
	{
		if (!this.running)
			return;

		// With a showTime of 5 s and 2 s elapsed, this gives 1 - 0.4 = 0.6.
		float progress = Mathf.Clamp01 (1 - (Time.time - this.startTime) / (this.endTime - this.startTime));
		this.radialOverlay.fillAmount = progress;
		if (progress <= 0) {
			this.running = false;
			this.clockRect.gameObject.SetActive (false);

			// The rainbow object is left active here; only its Exit trigger is fired.
			if (this.rainbowImage.activeInHierarchy) {
				this.rainbowAnimator.SetTrigger ("Exit");
			}
		}
	}
}
