using UnityEngine;

/// <summary>
/// Shown when the app leaves during a run: time stops while it shows; resume goes on with the run,
/// quit abandons it for the title.
/// </summary>
[RequireComponent(typeof(Menu))]
public class PauseDialog : Singleton<PauseDialog>, BasicButton.IClickHandler, IMenuListener {
	[SerializeField] private BasicButton resumeButton;
	[SerializeField] private BasicButton quitButton;

	void IMenuListener.OnBegan() {
		Time.timeScale = 0f;
	}

	void IMenuListener.OnEnded() {
		Time.timeScale = 1f;
	}

	void IMenuListener.OnSuspended() {}
	void IMenuListener.OnResumed() {}

	void IMenuListener.OnBackClicked() {
		Singleton<MenuController>.Shared.Hide(this);
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (source == resumeButton) {
			Singleton<MenuController>.Shared.Hide(this);
			return true;
		} else if (source == quitButton) {
			// Going home unwinds the menu stack, which ends this dialog and restarts time.
			Singleton<Game>.Shared.ReturnHome();
			return true;
		}

		return false;
	}

	protected void Awake() {
		Register();
	}
}
