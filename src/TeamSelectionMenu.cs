using UnityEngine;

/// <summary>
/// Picks the team and boosts before a run: member slots (members, empty, locked by account level,
/// buyable), boost toggles, confirm (pays the boosts, then starts the run) and back home.
/// </summary>
[RequireComponent(typeof(Menu))]
public class TeamSelectionMenu : Singleton<TeamSelectionMenu>, BasicButton.IClickHandler, IMenuListener, BoostToggle.IBoostEnableFailedHandler {
	/// <summary>One view per slot, in slot order.</summary>
	[SerializeField] private PendingTeamMemberView[] memberViews;
	/// <summary>One toggle per boost, in BoostNames order.</summary>
	[SerializeField] private BoostToggle[] boostToggles;
	[SerializeField] private BasicButton confirmButton;

	void IMenuListener.OnBegan() {
		UpdateSlots();
	}

	void IMenuListener.OnEnded() {}

	void IMenuListener.OnSuspended() {}

	void IMenuListener.OnResumed() {
		// The team may have changed in the collection opened over this menu.
		UpdateSlots();
	}

	void IMenuListener.OnBackClicked() {
		Singleton<Game>.Shared.ReturnHome();
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (source == confirmButton) {
			// The toggles only check that the enabled boosts are affordable; they are paid here.
			using (Persistence.ISave save = Persistence.BeginSave()) {
				if (!Singleton<Player>.Shared.TrySpendCoins(Singleton<Boosts>.Shared.TotalCost, save)) {
					Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Coins);
					return true;
				}
			}
			Singleton<MenuController>.Shared.AnimateEconomyUpdate();
			Singleton<Game>.Shared.ConfirmTeam();
			return true;
		}

		return false;
	}

	bool BoostToggle.IBoostEnableFailedHandler.OnBoostEnableFailed(BoostNames boostName) {
		boostToggles[(int)boostName].Warn();
		Singleton<MenuController>.Shared.CoinCounter.Warn();
		return true;
	}

	protected void Awake() {
		Register();
	}

	public void OnReplaceClicked(int slotIndex) {
		Singleton<MenuController>.Shared.Show(Singleton<CollectionDialog>.Shared);
		Singleton<CollectionDialog>.Shared.BeginReplace(slotIndex);
	}

	public void OnBuyClicked() {
		if (Tutorial.State.NavigationMode != Tutorial.NavigationModes.Normal) {
			return;
		}

		// Null when the premium slot is already owned.
		var result = Singleton<Market>.Shared.AttemptBuyPremiumSlot();
		if (result == null) {
			return;
		}

		if (result.WasSuccessful) {
			Singleton<MenuController>.Shared.AnimateEconomyUpdate();
			UpdateSlots();
		} else {
			Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Gems);
		}
	}

	/// <summary>
	/// Slots past the member limit are the bonus slots still locked: the first waits for the
	/// account level unless that slot is already unlocked, the other is bought with gems.
	/// </summary>
	private void UpdateSlots() {
		var team = Singleton<Team>.Shared;
		var player = Singleton<Player>.Shared;
		for (int i = 0; i < memberViews.Length; ++i) {
			var view = memberViews[i];
			if (i < team.MemberCount) {
				var member = team.GetMember(i);
				view.ChangeCharacter(member, player.GetRecord(member).LevelIndex);
			} else if (i < team.MemberLimit) {
				view.ChangeCharacter(null, 0);
			} else if (player.IsLevelBasedSlotUnlocked || (!player.IsPremiumSlotUnlocked && i > team.MemberLimit)) {
				view.MakeBuyable();
			} else {
				view.MakeLockedByAccountLevel();
			}
		}
	}
}
