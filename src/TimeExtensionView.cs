/*
 * Shows a "+Ns" time-bonus bubble. Show sets the text and activates the object. OnEnable resets
 * the icon and scales the bubble and icon up from zero. HideSelf then flies the icon to the timer,
 * shrinks both, and deactivates the object about 2.5 s after it was enabled.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class TimeExtensionView : MonoBehaviour
{

	[SerializeField]
	private GameObject speechBubble;
	[SerializeField]
	private Transform timer;
	[SerializeField]
	private GameObject icon;
	[SerializeField]
	private TextMeshProUGUI textBox;

	private Vector3 initialIconPos;

	void Awake ()
	{
		// The icon's start position is stored because each run moves the icon to the timer, and
		// the next run must begin from here.
		this.initialIconPos = icon.transform.localPosition;
	}

	public void Show (int time)
	{
		this.textBox.text = "+" + time + "s";
		this.gameObject.SetActive (true);
	}

	void OnEnable ()
	{
		icon.transform.localPosition = initialIconPos;

		icon.transform.localScale = Vector3.zero;
		speechBubble.transform.localScale = Vector3.zero;

		iTween.ScaleTo (speechBubble, Vector3.one, 0.3f);
		iTween.ScaleTo (icon, Vector3.one, 0.3f);

		// Deactivating the object stops this coroutine, so each activation runs the whole sequence
		// again.
		StartCoroutine (HideSelf ());
	}

	private IEnumerator HideSelf ()
	{
		yield return new WaitForSeconds (1.2f);
		iTween.MoveTo (icon, timer.position, 0.8f);
		iTween.ScaleTo (speechBubble, Vector3.zero, 0.3f);
		yield return new WaitForSeconds (0.8f);
		iTween.ScaleTo (icon, Vector3.zero, 0.3f);
		yield return new WaitForSeconds (0.5f);
		this.gameObject.SetActive (false);
	}

}
