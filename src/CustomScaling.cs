/*
 * In Awake, if the screen's tallness matches isForTall, adds the serialized deltas once to the
 * anchored position and size. Otherwise, if disableInAlternate is set, deactivates the object.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class CustomScaling : MonoBehaviour
{
	private RectTransform rectTransform;

	[SerializeField] private bool isForTall;
	[SerializeField] private bool disableInAlternate;
	[SerializeField] private Vector3 anchoredPositionDelta;
	[SerializeField] private Vector2 sizeDeltaDelta;
		
	// Use this for initialization
	protected void Awake () {
		rectTransform = GetComponent<RectTransform>();
		if(isForTall == ScreenUtils.IsTall) {
			rectTransform.anchoredPosition3D += anchoredPositionDelta;
			rectTransform.sizeDelta += sizeDeltaDelta;
		} else if (disableInAlternate) {
			gameObject.SetActive(false);
		}
	}
}
