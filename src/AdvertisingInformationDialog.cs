/*
 * Shows a dialog with a privacy-policy button and a scrolling text view, registered as a shared
 * singleton in Awake; the back action hides it and reopens the settings dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvertisingInformationDialog : Singleton<AdvertisingInformationDialog>, BasicButton.IClickHandler, IMenuListener
{
	private const string PRIVACY_POLICY_URL = "http://www.toycompany.example/privacy-policy";
	[SerializeField]
	BasicButton privacyPolicyButton;
	[SerializeField]
	private ScrollRect scrollRect;

	#region IMenuListener Implementation

	void IMenuListener.OnBegan()
	{
	}

	void IMenuListener.OnEnded()
	{
	}

	void IMenuListener.OnSuspended()
	{
	}

	void IMenuListener.OnResumed()
	{
	}

	void IMenuListener.OnBackClicked()
	{
		Singleton<MenuController>.Shared.Hide(this);
		Singleton<MenuController>.Shared.Show(Singleton<SettingsDialog>.Shared);
	}

	#endregion

	#region IClickHandler Implementation

	/// <summary>
	/// Returns true only when the click came from the privacy button, so clicks from any other
	/// source are reported as unhandled.
	/// </summary>
	bool BasicButton.IClickHandler.OnClicked(BasicButton source)
	{
		if (source == privacyPolicyButton)
		{
			OpenPrivacyPolicy();
			return true;
		}

		return false;
	}

	#endregion

	protected void Awake()
	{
		Register();
	}

	protected void Start()
	{
	}

	private void OpenPrivacyPolicy()
	{
		Application.OpenURL(PRIVACY_POLICY_URL);
	}

	/// <summary>
	/// Each time the dialog is enabled, scrolling momentum is switched off; EnableInteria turns it
	/// back on a moment later.
	/// </summary>
	private void OnEnable()
	{
		scrollRect.inertia = false;

		StartCoroutine(EnableInteria());
	}

	private System.Collections.IEnumerator EnableInteria()
	{
		// Wait a small bit to set interia on to prevent a weird bug.
		yield return new WaitForSeconds(0.1f);

		// A normalized vertical position of 1 is the top, so the text always reopens scrolled to
		// its start.
		scrollRect.verticalNormalizedPosition = 1;
		scrollRect.inertia = true;
	}
}
