using UnityEngine;

/// <summary>
/// Offered once when a run's time is up: watching an ad adds time, declining lets the run end.
/// Play keeps the run waiting while the menu is begun.
/// </summary>
[RequireComponent(typeof(Menu))]
public class ContinueDialog : Singleton<ContinueDialog>, BasicButton.IClickHandler, IMenuListener {
	private Menu menu;

	[SerializeField] private BasicButton acceptButton;
	[SerializeField] private BasicButton declineButton;
	/// <summary>Seconds of play the ad buys.</summary>
	[SerializeField] private int extendTime = 30;

	private bool isAdPlaying;

	public Menu Menu {
		get { return menu; }
	}

	void IMenuListener.OnBegan() {}
	void IMenuListener.OnEnded() {}
	void IMenuListener.OnSuspended() {}
	void IMenuListener.OnResumed() {}

	void IMenuListener.OnBackClicked() {
		if (!isAdPlaying) {
			Singleton<MenuController>.Shared.Hide(this);
		}
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (isAdPlaying) {
			return true;
		}

		if (source == acceptButton) {
			isAdPlaying = true;
			Singleton<Ads>.Shared.Play(Ads.AdWatchReasons.ExtendTime).DidResolve(delegate(bool isSuccess) {
				isAdPlaying = false;
				// Time is added before the hide, so Play sees a running session and not a declined
				// continue.
				if (isSuccess) {
					Singleton<Play>.Shared.OnExtendedPlaySession(extendTime);
					Singleton<PlayMenu>.Shared.ShowAddTimeView(extendTime);
				}
				Singleton<MenuController>.Shared.Hide(this);
			});
			return true;
		} else if (source == declineButton) {
			Singleton<MenuController>.Shared.Hide(this);
			return true;
		}

		return false;
	}

	protected void Awake() {
		Register();
		menu = GetComponent<Menu>();
	}

	/// <summary>
	/// More time can be offered only when an ad can be played.
	/// </summary>
	public bool ShowIfReady() {
		if (!Singleton<Ads>.Shared.IsReadyToPlay) {
			return false;
		}

		Analytics.ReportAdPresented(Ads.AdWatchReasons.ExtendTime);
		Singleton<MenuController>.Shared.Show(this);
		return true;
	}
}
