/*
 * The shop is a singleton menu whose buttons all report to one click handler, and jar panels
 * report through their own buy handler. Show begins the menu if needed, refreshes every option's
 * text and state from Market, then turns to a page. Coin options spend gems straight away. Gem
 * packs run through PendingPurchaseDialog, which decides when the purchase runs. A successful jar
 * buy opens UnjarDialog with the result.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// The shop: coins for gems, gems for money through the store, and jars. A trade the player cannot
/// afford turns to the page of the currency that was short, where the tutorial lets pages switch.
/// </summary>
[RequireComponent(typeof(Menu))]
public class BuyDialog : Singleton<BuyDialog>, BasicButton.IClickHandler, IMenuListener, BuyJarPanel.IAttemptBuyHandler {
	/// <summary>
	/// ShowPage turns on exactly one page object for each value.
	/// </summary>
	public enum Pages {
		Coins,
		Gems,
		Jars,
	}

	private Menu menu;

	[SerializeField] private BasicButton coinsTabButton;
	[SerializeField] private BasicButton gemsTabButton;
	[SerializeField] private BasicButton jarsTabButton;
	[SerializeField] private RectTransform coinsPage;
	[SerializeField] private RectTransform gemsPage;
	[SerializeField] private RectTransform jarsPage;

	/// <summary>Parallel to Market.CoinBuyOptions.</summary>
	[SerializeField] private BasicButton[] coinOptionButtons;
	[SerializeField] private TextMeshProUGUI[] coinOptionTexts;
	/// <summary>Parallel to Market.GemBuyOptions.</summary>
	[SerializeField] private BasicButton[] gemOptionButtons;
	[SerializeField] private TextMeshProUGUI[] gemOptionTexts;
	[SerializeField] private BasicButton restoreButton;
	/// <summary>Parallel to Market.JarBuyOptions.</summary>
	[SerializeField] private BuyJarPanel[] jarPanels;

	[SerializeField] private ParticleStorm coinStormPrefab;

	void IMenuListener.OnBegan() {}
	void IMenuListener.OnEnded() {}
	void IMenuListener.OnSuspended() {}
	void IMenuListener.OnResumed() {}

	void IMenuListener.OnBackClicked() {
		Singleton<MenuController>.Shared.Hide(this);
	}

	/// <summary>
	/// Returns true when the source is one of this dialog's buttons; false leaves the click to
	/// other handlers.
	/// </summary>
	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		var market = Singleton<Market>.Shared;

		if (source == coinsTabButton || source == gemsTabButton || source == jarsTabButton) {
			// Pages cannot be switched during guided tutorial navigation.
			if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Normal) {
				ShowPage(source == coinsTabButton ? Pages.Coins : source == gemsTabButton ? Pages.Gems : Pages.Jars);
			}
			// A tab click counts as handled even when the tutorial blocks the switch.
			return true;
		}

		if (source == restoreButton) {
			market.RestoreTransactions();
			return true;
		}

		for (int i = 0; i < coinOptionButtons.Length; ++i) {
			if (source == coinOptionButtons[i]) {
				// The button's index picks the option at the same index, which is why the arrays
				// are kept parallel.
				var result = market.AttemptBuy(market.CoinBuyOptions[i]);
				if (result.WasSuccessful) {
					// Coins fly from the pressed button to the coin counter, with the particle
					// count taken from the amount received.
					coinStormPrefab.CreateAndPlay(source.transform, Singleton<MenuController>.Shared.CoinCounter.CenterPivot, ParticleStorm.StandardDuration, result.Received.Count);
					Singleton<MenuController>.Shared.AnimateEconomyUpdate();
				} else {
					// A failed coin buy means gems ran short. This page change is not gated by
					// tutorial mode.
					ShowPage(Pages.Gems);
				}
				return true;
			}
		}

		for (int i = 0; i < gemOptionButtons.Length; ++i) {
			if (source == gemOptionButtons[i]) {
				var option = market.GemBuyOptions[i];
				// The purchase is passed as a delegate, so the pending dialog runs it. The option
				// is captured for this click, and the economy animation plays only on success.
				Singleton<PendingPurchaseDialog>.Shared.Show(() => market.AttemptBuy(option), delegate(bool wasSuccessful) {
					if (wasSuccessful) {
						Singleton<MenuController>.Shared.AnimateEconomyUpdate();
					}
				});
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Always reports the attempt as handled, whether it succeeded or not.
	/// </summary>
	bool BuyJarPanel.IAttemptBuyHandler.OnBuyAttempted(BuyJarPanel source) {
		var result = Singleton<Market>.Shared.AttemptBuy(source.Option);
		if (result.WasSuccessful) {
			Singleton<MenuController>.Shared.AnimateEconomyUpdate();
			source.UpdateProgress();
			// Shown first: the result starts coroutines, which need the dialog active.
			Singleton<MenuController>.Shared.Show(Singleton<UnjarDialog>.Shared);
			Singleton<UnjarDialog>.Shared.ChangeResult(result, source.Option);
		} else if (Tutorial.State.NavigationMode == Tutorial.NavigationModes.Normal) {
			// Gems selects the Gems page; any other cost currency selects Coins.
			ShowPage(source.Option.Cost.Currency == Currencies.Gems ? Pages.Gems : Pages.Coins);
		}
		return true;
	}

	protected void Awake() {
		// Registers before any caller can reach Singleton<BuyDialog>.Shared; the cached menu is
		// what Show checks.
		Register();
		menu = GetComponent<Menu>();
	}

	public void Show(Pages page) {
		// Switching pages while the shop is open does not show the menu again.
		if (!menu.IsBegun) {
			Singleton<MenuController>.Shared.Show(this);
		}
		// Runs on every Show, so prices, gem availability and jar progress match the market at
		// that moment.
		UpdateOptions();
		ShowPage(page);
	}

	private void ShowPage(Pages page) {
		coinsPage.gameObject.SetActive(page == Pages.Coins);
		gemsPage.gameObject.SetActive(page == Pages.Gems);
		jarsPage.gameObject.SetActive(page == Pages.Jars);
	}

	private void UpdateOptions() {
		var market = Singleton<Market>.Shared;

		for (int i = 0; i < coinOptionTexts.Length; ++i) {
			var option = market.CoinBuyOptions[i];
			// For a title "Pile", 100 coins and a cost of 10 gems, this reads "Pile: 100 coins for
			// 10 gems".
			coinOptionTexts[i].text = option.Title + ": " + option.CoinsGained + " coins for " + option.GemCost + " gems";
		}

		// Gem packs are offered only once the store has priced them.
		for (int i = 0; i < gemOptionButtons.Length; ++i) {
			var option = market.GemBuyOptions[i];
			gemOptionButtons[i].gameObject.SetActive(option.IsAvailable);
			gemOptionTexts[i].text = option.GemsGained + " gems for " + option.LocalizedCost;
		}
		restoreButton.gameObject.SetActive(market.IsRestoreTransactionsFeatureAvailable);

		// A panel is filled once, since filling adds its rarity badges; later it only recounts.
		for (int i = 0; i < jarPanels.Length; ++i) {
			if (jarPanels[i].Option == null) {
				jarPanels[i].Change(market.JarBuyOptions[i]);
			} else {
				jarPanels[i].UpdateProgress();
			}
		}
	}
}
