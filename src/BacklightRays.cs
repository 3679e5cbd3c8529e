/*
 * Spins a UI Image around its z axis at rotationRate degrees per unscaled second, and fades it in
 * or out through coroutines that a caller must run. Awake caches the starting colour, and both
 * fades scale that colour by a timer between 0 and 1. Unscaled time keeps the motion going while
 * Time.timeScale is 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class BacklightRays : MonoBehaviour
{
	private RectTransform rectTransform;
	private Image image;
	private Color originalColor;

	[SerializeField]
	private float rotationRate;

	[SerializeField]
	private float activationRate;

	protected void Awake ()
	{
		this.rectTransform = GetComponent<RectTransform> ();
		this.image = GetComponent<Image> ();
		this.originalColor = this.image.color;
	}

	protected void Update ()
	{
		var e = this.rectTransform.localEulerAngles;
		e.z += this.rotationRate * Time.unscaledDeltaTime;
		this.rectTransform.localEulerAngles = e;
	}

	public IEnumerator AnimateEnable ()
	{
		this.gameObject.SetActive (true);

		// The timer gains activationRate per second, so a fade lasts about 1/activationRate
		// seconds; a rate of 2 gives roughly 0.5 s. Multiplying the Color scales alpha as well as
		// RGB.
		for (float timer = 0f; timer < 1f; timer += this.activationRate * Time.unscaledDeltaTime) {
			this.image.color = this.originalColor * timer;
			yield return null;
		}

		// The loop exits on a timer value of 1 or more that was never applied, so the exact
		// original colour is set here.
		this.image.color = this.originalColor;
	}

	public IEnumerator AnimateDisable ()
	{
		for (float timer = 1f; timer > 0f; timer -= this.activationRate * Time.unscaledDeltaTime) {
			this.image.color = this.originalColor * timer;
			yield return null;
		}
		// Forces zero alpha before deactivating, because the loop stops on a positive timer value
		// it never applied.
		this.image.color = this.originalColor * 0;
		this.gameObject.SetActive (false);
	}
}
