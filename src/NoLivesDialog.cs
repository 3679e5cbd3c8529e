using UnityEngine;
using TMPro;

/// <summary>
/// Offers lives for gems, or a life for a watched ad, and counts down to the next natural life.
/// Show's promise resolves once, when the dialog closes: true when lives were gained.
/// </summary>
[RequireComponent(typeof(Menu))]
public class NoLivesDialog : Singleton<NoLivesDialog>, BasicButton.IClickHandler, IMenuListener {
	private Menu menu;

	[SerializeField] private TextMeshProUGUI livesText;
	[SerializeField] private TextMeshProUGUI growthTimerText;
	/// <summary>Parallel to Market.LifeBuyOptions.</summary>
	[SerializeField] private BasicButton[] lifeOptionButtons;
	[SerializeField] private TextMeshProUGUI[] lifeOptionTexts;
	[SerializeField] private BasicButton adButton;

	private ResolvePromise.Invokable promise;

	void IMenuListener.OnBegan() {
		var player = Singleton<Player>.Shared;
		player.LivesChanged += OnLivesChanged;
		player.GrowthTimerTicked += OnGrowthTimerTicked;
		OnLivesChanged(player.Lives, Player.EconomyEvents.Init);
		OnGrowthTimerTicked(player.CalculateGrowthSecondsRemaining());

		for (int i = 0; i < lifeOptionTexts.Length; ++i) {
			var option = Singleton<Market>.Shared.LifeBuyOptions[i];
			lifeOptionTexts[i].text = option.LivesGained + " lives for " + option.GemCost + " gems";
		}

		// One ad life until lives are gained another way.
		bool isAdOffered = Singleton<Ads>.Shared.IsReadyToPlay && !player.HasWatchedAdSinceLastLifeGained;
		adButton.gameObject.SetActive(isAdOffered);
		if (isAdOffered) {
			Analytics.ReportAdPresented(Ads.AdWatchReasons.ExtraLife);
		}
	}

	void IMenuListener.OnEnded() {
		var player = Singleton<Player>.Shared;
		player.LivesChanged -= OnLivesChanged;
		player.GrowthTimerTicked -= OnGrowthTimerTicked;
	}

	void IMenuListener.OnSuspended() {}
	void IMenuListener.OnResumed() {}

	void IMenuListener.OnBackClicked() {
		Close(false);
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (source == adButton) {
			Singleton<Ads>.Shared.Play(Ads.AdWatchReasons.ExtraLife).DidResolve(delegate(bool isSuccess) {
				if (isSuccess && menu.IsBegun) {
					using (Persistence.ISave save = Persistence.BeginSave()) {
						Singleton<Player>.Shared.GainLives(1, Player.EconomyEvents.AdWatch, save);
					}
					Close(true);
				}
			});
			return true;
		}

		for (int i = 0; i < lifeOptionButtons.Length; ++i) {
			if (source == lifeOptionButtons[i]) {
				var result = Singleton<Market>.Shared.AttemptBuy(Singleton<Market>.Shared.LifeBuyOptions[i]);
				if (result.WasSuccessful) {
					Singleton<MenuController>.Shared.AnimateEconomyUpdate();
					Close(true);
				} else {
					Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Gems);
				}
				return true;
			}
		}

		return false;
	}

	protected void Awake() {
		Register();
		menu = GetComponent<Menu>();
	}

	public ResolvePromise Show() {
		if (!menu.IsBegun) {
			promise = new ResolvePromise.Invokable();
			Singleton<MenuController>.Shared.Show(this);
		}
		return promise;
	}

	/// <summary>
	/// Resolves after the hide, so a listener may change menus without the pop still under way.
	/// </summary>
	private void Close(bool livesGained) {
		Singleton<MenuController>.Shared.Hide(this);
		promise.RaiseDidResolve(livesGained);
	}

	private void OnLivesChanged(int lives, Player.EconomyEvents source) {
		livesText.text = lives.ToString();
	}

	/// <summary>
	/// Null means lives are full.
	/// </summary>
	private void OnGrowthTimerTicked(int? secondsRemaining) {
		growthTimerText.text = secondsRemaining.HasValue ? Formatting.FormatLongTimer(Mathf.Max(secondsRemaining.Value, 0), 2) : "Full";
	}
}
