/*
 * Routes home-screen taps by the tutorial's navigation mode. The menu lifecycle callbacks do
 * nothing, so all the work happens in OnClicked. Named buttons are matched first; any other source
 * is looked up as a FooterButton and dispatched by its current name. A known button returns true
 * even when the current mode blocks its action, so the tap is still counted as handled.
 */
using UnityEngine;

/// <summary>
/// Home screen: play, settings, inbox, more games and the footer buttons, each gated by the
/// tutorial's navigation mode.
/// </summary>
[RequireComponent(typeof(Menu))]
public class TitleMenu : Singleton<TitleMenu>, BasicButton.IClickHandler, IMenuListener {
	[SerializeField] private BasicButton playButton;
	[SerializeField] private BasicButton settingsButton;
	[SerializeField] private InboxButton inboxButton;
	[SerializeField] private BasicButton moreGamesButton;

	void IMenuListener.OnBegan() {}
	void IMenuListener.OnEnded() {}
	void IMenuListener.OnSuspended() {}
	void IMenuListener.OnResumed() {}
	void IMenuListener.OnBackClicked() {}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		var mode = Tutorial.State.NavigationMode;
		bool isNormal = mode == Tutorial.NavigationModes.Normal;

		if (source == playButton) {
			// As with the replay on the results screen, a player without lives is offered some first.
			if (mode != Tutorial.NavigationModes.JarUnlockOnly) {
				// Play is blocked only in JarUnlockOnly; Locked mode still lets it through to this
				// check.
				if (Singleton<Player>.Shared.Lives > 0) {
					Singleton<Game>.Shared.BeginTeamSelection();
				} else {
					// Team selection starts only if the dialog resolves true and lives are above
					// zero again. Backing out of the dialog resolves false, so nothing follows.
					Singleton<NoLivesDialog>.Shared.Show().DidResolve(delegate(bool success) {
						if (success && Singleton<Player>.Shared.Lives > 0) {
							Singleton<Game>.Shared.BeginTeamSelection();
						}
					});
				}
			}
			return true;
		} else if (source == settingsButton) {
			if (isNormal) {
				Singleton<MenuController>.Shared.Show(Singleton<SettingsDialog>.Shared);
			}
			return true;
		} else if (source == inboxButton) {
			if (isNormal) {
				Singleton<MenuController>.Shared.Show(Singleton<InboxDialog>.Shared);
			}
			return true;
		} else if (source == moreGamesButton) {
			if (isNormal) {
				Singleton<MoreGamesDialog>.Shared.SetMoreGamesOpenSource(MoreGamesDialog.MoreGamesOpenSource.MainMenu);
				Singleton<MenuController>.Shared.Show(Singleton<MoreGamesDialog>.Shared);
			}
			return true;
		}

		var footerButton = source.GetComponent<FooterButton>();
		if (footerButton != null) {
			switch (footerButton.Current) {
				case FooterButton.Names.BuyJars:
					// Buying jars is the only footer action allowed in JarUnlockOnly. Locked
					// blocks it, like the other gated actions.
					if (isNormal || mode == Tutorial.NavigationModes.JarUnlockOnly) {
						Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Jars);
					}
					return true;
				case FooterButton.Names.Collection:
					if (isNormal) {
						Singleton<MenuController>.Shared.Show(Singleton<CollectionDialog>.Shared);
						Singleton<CollectionDialog>.Shared.BeginShowcase();
					}
					return true;
				case FooterButton.Names.Scan:
					// The collection's footer handling already gates the scan and asks for the camera.
					return ((BasicButton.IClickHandler)Singleton<CollectionDialog>.Shared).OnClicked(source);
			}
		}

		// Sources with no FooterButton, or footer names not handled above, return false.
		return false;
	}

	protected void Awake() {
		Register();
	}
}
