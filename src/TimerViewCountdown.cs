/*
 * Runs the pre-play countdown on MenuController's coroutine host, so it does not depend on this
 * object's own coroutines. After the delay it shows each number from seconds down to 1 for one
 * second, with a pop and a tick sound. It then shows "GO!" for one second and hides the text. The
 * total time is delay + seconds + 1.
 */
using UnityEngine;
using TMPro;
using System.Collections;

[RequireComponent (typeof(RectTransform))]
public class TimerViewCountdown : TimerView
{
	[SerializeField]
	private TextMeshProUGUI countdownText;

	[SerializeField]
	private AudioClip countDownTickSound;
	[SerializeField]
	private AudioClip countDownGoSound;

	private IEnumerator coroutine;

	void Awake ()
	{
		
	}

	public void RunCountDown (int seconds, int delay)
	{		
		// The enumerator is kept so that StopCountdown can stop it on the same host.
		this.coroutine = this.RunCountDownIE (seconds, delay);
		Singleton<MenuController>.Shared.StartCoroutine (this.coroutine);
	}

	public void StopCountdown ()
	{
		if (this.coroutine != null) {
			Singleton<MenuController>.Shared.StopCoroutine (this.coroutine);
		}
		SoundPlayer.StopClip (this.countDownTickSound);
	}

	private IEnumerator RunCountDownIE (int seconds, int delay)
	{
		yield return new WaitForSeconds (delay);
		this.countdownText.enabled = true;
		this.countdownText.gameObject.transform.localScale = Vector3.zero;
		for (int i = seconds; i > 0; i--) {
			this.countdownText.text = i.ToString ();
			iTween.ScaleTo (this.countdownText.gameObject, Vector3.one, 0.1f);
			SoundPlayer.Play (this.countDownTickSound);
			// Each number lasts 0.9 s shown plus 0.1 s shrinking, so one second per step.
			yield return new WaitForSeconds (0.9f);
			iTween.ScaleTo (this.countdownText.gameObject, Vector3.zero, 0.1f);
			yield return new WaitForSeconds (0.1f);
		}
		iTween.ScaleTo (this.countdownText.gameObject, Vector3.one, 0.1f);
		this.countdownText.text = "GO!";
		SoundPlayer.Play (this.countDownGoSound);
		yield return new WaitForSeconds (0.9f);
		iTween.ScaleTo (this.countdownText.gameObject, Vector3.zero, 0.1f);
		yield return new WaitForSeconds (0.1f);
		// The text is disabled with its scale left at zero; the next run resets the scale and
		// enables it again.
		this.countdownText.enabled = false;
	}
}
