/*
 * Shows a dialog of three buttons, each opening another app's store page. The link comes from
 * serialized fields and is chosen by the running platform: an Apple link, a Google Play link or a
 * fallback. The back action depends on where the dialog was opened, which SetMoreGamesOpenSource
 * sets beforehand.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesDialog : Singleton<MoreGamesDialog>, BasicButton.IClickHandler, IMenuListener
{
	[SerializeField]
	BasicButton shoppieDashButton;
	[SerializeField]
	BasicButton shopkinsWorldButton;
	[SerializeField]
	BasicButton stickerFunButton;

	[SerializeField]
	string shoppieDashAppleAppStoreUrl;
	[SerializeField]
	string shoppieDashGooglePlayStoreUrl;
	[SerializeField]
	string shoppieDashFallbackUrl;

	[SerializeField]
	string shopkinsWorldAppleAppStoreUrl;
	[SerializeField]
	string shopkinsWorldGooglePlayStoreUrl;
	[SerializeField]
	string shopkinsWorldFallbackUrl;

	[SerializeField]
	string shopkinsStickerFunAppStoreUrl;
	[SerializeField]
	string shopkinsStickerFunGooglePlayStoreUrl;
	[SerializeField]
	string shopkinsStickerFunFallbackUrl;

	public enum MoreGamesOpenSource
	{
		MainMenu,
		SettingsMenu
	}
	/// <summary>
	/// Holds MainMenu, the enum's first value, until SetMoreGamesOpenSource is called.
	/// </summary>
	private MoreGamesOpenSource moreGamesOpenSource;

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

	/// <summary>
	/// When opened from settings, back returns to the settings dialog; when opened from the main
	/// menu, it only hides this dialog.
	/// </summary>
	void IMenuListener.OnBackClicked()
	{
		Singleton<MenuController>.Shared.Hide(this);
		if (moreGamesOpenSource == MoreGamesOpenSource.SettingsMenu)
		{
			Singleton<MenuController>.Shared.Show(Singleton<SettingsDialog>.Shared);		
		}
	}

	#endregion

	#region IClickHandler Implementation

	/// <summary>
	/// Each button maps iPhone and tvOS to its Apple link, Android to its Google Play link, and
	/// every other platform, including the editor, to its fallback. Clicks from any other button
	/// return false as unhandled.
	/// </summary>
	bool BasicButton.IClickHandler.OnClicked(BasicButton source)
	{
		if (source == shoppieDashButton)
		{
			string url;
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.tvOS:
				{
					url = shoppieDashAppleAppStoreUrl;
					break;
				}
				case RuntimePlatform.Android:
				{
					url = shoppieDashGooglePlayStoreUrl;
					break;
				}
				default:
				{
					url = shoppieDashFallbackUrl;
					break;
				}
			}
			Application.OpenURL(url);
			return true;
		}
		if (source == shopkinsWorldButton)
		{
			string url;
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.tvOS:
				{
					url = shopkinsWorldAppleAppStoreUrl;
					break;
				}
				case RuntimePlatform.Android:
				{
					url = shopkinsWorldGooglePlayStoreUrl;
					break;
				}
				default:
				{
					url = shopkinsWorldFallbackUrl;
					break;
				}
			}
			Application.OpenURL(url);
			return true;
		}
		if (source == stickerFunButton)
		{
			string url;
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
				case RuntimePlatform.tvOS:
					{
						url = shopkinsStickerFunAppStoreUrl;
						break;
					}
				case RuntimePlatform.Android:
					{
						url = shopkinsStickerFunGooglePlayStoreUrl;
						break;
					}
				default:
					{
						url = shopkinsStickerFunFallbackUrl;
						break;
					}
			}
			Application.OpenURL(url);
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

	/// <summary>
	/// Must be called before back is clicked for the dialog to return to the right place.
	/// </summary>
	public void SetMoreGamesOpenSource(MoreGamesOpenSource source)
	{
		moreGamesOpenSource = source;
	}
}
