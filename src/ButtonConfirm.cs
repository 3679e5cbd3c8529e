/*
 * Works as a two-press confirm button. The first click asks IButtonConfirmHandler targets whether
 * to progress. Calling ProgressToConfirm starts a cross-fade from the text label to the confirm
 * label over transitionDurationIn, and a second click while activated sends OnConfirmed and
 * resets. Without a second click, Update resets the button after autoCancelDelay seconds.
 */
using UnityEngine;
using TMPro;

public class ButtonConfirm
: BasicButton {
	public interface IButtonConfirmHandler {
		bool OnPotentiallyProgressToConfirm(ButtonConfirm source);
		bool OnConfirmed(ButtonConfirm source);
	}

	#region Inspector

	[SerializeField]
	private TextMeshProUGUI textLabel;

	[SerializeField]
	private TextMeshProUGUI confirmLabel;

	[SerializeField]
	private CanvasGroup decorations;

	private RectTransformInfo textLabelInfo;
	private RectTransformInfo confirmLabelInfo;
	private RectTransformInfo decorLabelInfo;

	[SerializeField]
	private float transitionDurationIn = 0.5f;

	[SerializeField]
	private float autoCancelDelay = 3.0f;

	#endregion

	/// <summary>
	/// -1 marks the not-activated state; Activated compares against it.
	/// </summary>
	private float activationTime = -1.0f;

	/// <summary>
	/// Only meaningful while Activated; otherwise it measures from the sentinel.
	/// </summary>
	public float TimeSinceActivation { get { return Time.time - activationTime; } }

	public bool Activated {
		get {
			return activationTime != -1.0f;
		}
	}

	protected override void Awake() {
		base.Awake();

		textLabelInfo = new RectTransformInfo(textLabel.rectTransform);
		confirmLabelInfo = new RectTransformInfo(confirmLabel.rectTransform);
		if(decorations != null) {
			decorLabelInfo = new RectTransformInfo(decorations.transform as RectTransform);
		}
		
		confirmLabel.gameObject.SetActive(false);
	}

	public void Update() {
		if(Activated) {
			var time = TimeSinceActivation;

			var lerp = Easing.StatefulPowerInOut(time, Time.deltaTime, transitionDurationIn, 2.0f);
			confirmLabelInfo.Apply(textLabel.rectTransform, lerp);
			confirmLabelInfo.Apply(confirmLabel.rectTransform, lerp);

			// InverseLerp clamps to 0..1, so after transitionDurationIn the alphas hold their end
			// values until the reset.
			textLabel.alpha = Easing.PowerIn(1.0f, 0.0f, 2.0f, Mathf.InverseLerp(0.0f, transitionDurationIn, time));
			confirmLabel.alpha = Easing.PowerOut(0.0f, 1.0f, 2.0f, Mathf.InverseLerp(0.0f, transitionDurationIn, time));
			if(decorations != null) {
				decorations.alpha = Easing.PowerOut(1.0f, 0.0f, 2.0f, Mathf.InverseLerp(0.0f, transitionDurationIn, time));
			}

			// With the defaults, the fade takes 0.5 s and the button reverts once 3 s have passed.
			if(time > autoCancelDelay) {
				SetButtonState(false);
			}
		}
	}

	private void SetButtonState(bool activated) {
		if(activated) {
			activationTime = Time.time;
			SetState(textLabel, true, textLabelInfo);
			SetState(confirmLabel, true, textLabelInfo);
			SetState(decorations, true, decorLabelInfo);
		}
		else {
			activationTime = -1.0f;
			SetState(textLabel, true, textLabelInfo);
			SetState(confirmLabel, false, confirmLabelInfo);
			SetState(decorations, true, decorLabelInfo);
		}
	}
	
	protected override void OnReleased(bool isCancel) {
		// Always passing true keeps the base class from raising IClickHandler clicks; this class
		// sends its own confirm events instead.
		base.OnReleased(true);

		if(!isCancel) {
			if(!Activated) {
				Hierarchy.HandleEvent<IButtonConfirmHandler>(
					this,
					(target) => target.OnPotentiallyProgressToConfirm(this)
				);
			}
			else {
				Hierarchy.HandleEvent<IButtonConfirmHandler>(
					this,
					(target) => target.OnConfirmed(this)
				);
				SetButtonState(false);
			}
		}
	}

	public void ProgressToConfirm() {
		SetButtonState(true);
	}

	/// <summary>
	/// Sets the alpha and active state of a text or canvas group, then applies the stored layout at
	/// full weight; a missing component is skipped.
	/// </summary>
	private void SetState(Component component, bool enabled, RectTransformInfo info) {
		if(component == null) {
			return;
		}

		var text = component as TextMeshProUGUI;
		if(text != null) {
			text.alpha = enabled ? 1 : 0;
		}

		var group = component as CanvasGroup;
		if(group != null) {
			group.alpha = enabled ? 1 : 0;
		}

		component.gameObject.SetActive(enabled);
		info.Apply(component.transform as RectTransform, 1.0f);
	}
}
