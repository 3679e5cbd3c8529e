/*
 * Turns raw pointer down, exit and up events into press and click behaviour for one pointer at a
 * time. A press records the pointer id and shrinks the bump target. Exit, disable or a canvas
 * group turning non-interactive releases it as a cancel. An up from the same pointer releases it
 * as a click unless another handler already used the event. Clicks reach IClickHandler targets
 * through Hierarchy.HandleEvent.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BasicButton
: UIBehaviour
, IPointerDownHandler
, IPointerExitHandler
, IPointerUpHandler {
	public interface IClickHandler {
		bool OnClicked(BasicButton source);
	}

	public const float BumpScale = 0.925f;

	private RectTransform rectTransform;
	private CanvasGroup canvasGroup;

	[SerializeField]
	private RectTransform bumpTarget;
	[SerializeField]
	private bool preventBump;

	[SerializeField]
	private bool preventSound;

	/// <summary>
	/// Holds the id of the pointer that started the current press; null means no press is in
	/// progress.
	/// </summary>
	private int? pointerId = null;

	public RectTransform BumpTarget {
		get {
			return bumpTarget;
		}
		set {
			bumpTarget = value;
		}
	}

	public bool IsPressInProgress {
		get {
			return pointerId.HasValue;
		}
	}

	protected override void Awake() {
		base.Awake();

		rectTransform = GetComponent<RectTransform>();

		if(bumpTarget == null) {
			bumpTarget = rectTransform;
		}
	}

	protected override void OnCanvasGroupChanged() {
		base.OnCanvasGroupChanged();

		// The group is only looked up here, so until this runs the interactable check in
		// OnPointerDown is skipped.
		canvasGroup = GetComponentInParent<CanvasGroup>();

		if(canvasGroup != null && !canvasGroup.interactable && pointerId.HasValue) {
			pointerId = null;
			OnReleased(true);
		}
	}

	protected override void OnDisable() {
		base.OnDisable();

		if(pointerId.HasValue) {
			pointerId = null;
			OnReleased(true);
		}
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		if(canvasGroup != null && !canvasGroup.interactable) {
			return;
		}

		// A second finger pressing while another already holds the button is ignored.
		if(pointerId.HasValue) {
			return;
		}

		pointerId = eventData.pointerId;

		OnPressed();
	}

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData) {
		if(pointerId.HasValue == false || pointerId.Value != eventData.pointerId) {
			return;
		}

		pointerId = null;

		OnReleased(true);
	}

	void IPointerUpHandler.OnPointerUp(PointerEventData eventData) {
		if(pointerId.HasValue == false || pointerId.Value != eventData.pointerId) {
			return;
		}

		pointerId = null;

		bool canceled = false;
		// If something else already used this up event, the release counts as a cancel; otherwise
		// this button claims the event.
		if(!eventData.used) {
			eventData.Use();
		}
		else {
			canceled = true;
		}

		OnReleased(canceled);
	}

	protected virtual void OnPressed() {
		if(preventBump == false && bumpTarget != null) {
			bumpTarget.localScale = new Vector3(BumpScale, BumpScale, 1.0f);
		}

		PlayPressedSound();
	}

	/// <summary>
	/// Subclasses that call this get the bump reset and release sound; only a release that is not a
	/// cancel raises a click.
	/// </summary>
	protected virtual void OnReleased(bool isCancel) {
		if(preventBump == false && bumpTarget != null) {
			bumpTarget.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		}

		PlayReleasedSound(isCancel);

		if(!isCancel) {
			Hierarchy.HandleEvent<IClickHandler>(
				this,
				(target) => target.OnClicked(this)
			);
		}
	}

	protected virtual void PlayPressedSound() {
		if(preventSound == false) {
			SoundPlayer.Play(SoundPlayer.AudioClipNames.ButtonPress);
		}
	}

	protected virtual void PlayReleasedSound(bool isCancel) {
		if(preventSound == false) {
			SoundPlayer.Play(SoundPlayer.AudioClipNames.ButtonRelease);
		}
	}

	public void SetPreventBump(bool preventBump) {
		this.preventBump = preventBump;
	}

	public void SetPreventSound(bool preventSound) {
		this.preventSound = preventSound;
	}
}
