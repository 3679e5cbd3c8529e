/*
 * Hides the image whenever the slider sits at its minimum. It listens for value changes from Awake
 * on.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskedSlider : MonoBehaviour
{
	[SerializeField] Slider slider;
	[SerializeField] Image image;

	protected void Awake() {
		if (slider) {
			slider.onValueChanged.AddListener(UpdateMask);
		}
	}

	public void UpdateMask (float val) {
		if (image) {
			image.enabled = !Mathf.Approximately(val, slider.minValue);
		}
	}
}
