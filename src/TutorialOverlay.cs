using TMPro;
using UnityEngine;

/// <summary>
/// Opens the current tutorial step's message once during play, until its close button is tapped.
/// </summary>
public class TutorialOverlay : Singleton<TutorialOverlay>, BasicButton.IClickHandler {
	[SerializeField] GameObject dialog;
	[SerializeField] TextMeshProUGUI messageText;
	[SerializeField] BasicButton closeButton;

	Tutorial.Step shownStep;

	/// <summary>
	/// The current step has a message not yet shown.
	/// </summary>
	bool IsMessageWaiting {
		get { return Tutorial.State != shownStep && !string.IsNullOrEmpty(Tutorial.State.Message); }
	}

	/// <summary>
	/// Also true while the step's message waits for Update to open it, so play waits from the
	/// step's start.
	/// </summary>
	public bool IsDialogOpen {
		get { return dialog.activeSelf || IsMessageWaiting; }
	}

	protected void Awake() {
		Register();
		dialog.SetActive(false);
	}

	protected void Update() {
		if (IsMessageWaiting && Singleton<Game>.Shared.State == Game.States.Playing) {
			shownStep = Tutorial.State;
			messageText.text = shownStep.Message;
			dialog.SetActive(true);
		}
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (source == closeButton) {
			dialog.SetActive(false);
			return true;
		}
		return false;
	}
}
