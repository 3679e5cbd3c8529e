/*
 * Settings menu that sends its buttons to other dialogs, hides the reset button outside debug
 * builds and fills in the version label. The more-games and advertising buttons each hide this
 * menu before showing their target dialog; any other button is left unhandled.
 */
using UnityEngine;
using TMPro;

public class SettingsDialog : Singleton<SettingsDialog>, BasicButton.IClickHandler, IMenuListener {

	private const string PRIVACY_POLICY_URL = "http://www.publisher.example/privacy-policy";

    [SerializeField] private TextMeshProUGUI versionNumber;
    [SerializeField] private BasicButton moreGamesButton;
	[SerializeField] private BasicButton advertisingButton;
	[SerializeField] private GameObject resetButton;

	void IMenuListener.OnBegan() {}
	void IMenuListener.OnEnded() {}
	void IMenuListener.OnSuspended() {}
	void IMenuListener.OnResumed() {}

	void IMenuListener.OnBackClicked() {
		MenuController.Shared.Hide(this);
	}

	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (source == moreGamesButton) {
			MenuController.Shared.Hide(this);
            MoreGamesDialog.Shared.SetMoreGamesOpenSource(MoreGamesDialog.MoreGamesOpenSource.SettingsMenu);
            MenuController.Shared.Show(MoreGamesDialog.Shared);
			return true;
		} else if (source == advertisingButton) {
			MenuController.Shared.Hide(this);
			MenuController.Shared.Show(AdvertisingInformationDialog.Shared);
			return true;
		}

		return false;
	}

	protected void Awake() {
		Register();

		if (!Debug.isDebugBuild) {
			resetButton.SetActive(false);
		}
	}

    protected void Start() {
        // The label's authored text is used as a format string, with MobileOS.VersionString
        // filling its first placeholder.
        versionNumber.text = string.Format(versionNumber.text, MobileOS.VersionString);
    }
}
