/*
 * Shows rewarded video ads through the Heyzap SDK and reports each outcome through a
 * ResolvePromise. Awake registers the singleton and starts the SDK. Start fetches the first ad and
 * installs one display listener that handles every state change. Play stores a new promise in
 * currentPromise and shows the ad, and the listener later resolves that promise with true on
 * "hide" and false on "failed", so Play must come before those states. After hide, failed or
 * fetch_failed, the listener waits three seconds and fetches again if no ad is loaded.
 */
using System;
using System.Collections;
using Heyzap;
using UnityEngine;
using UnityEngine.Scripting;

public class Ads : Singleton<Ads>
{
	public enum AdWatchReasons
	{
		ExtraLife,
		ExtendTime
	}

	[SerializeField]
    private bool isAdReadyForTesting;
	[SerializeField]
    private bool adWillSucceedForTesting;
	private ResolvePromise.Invokable currentPromise;

    /// <summary>
    /// True only when the player has ads turned on and Heyzap has an ad loaded; availability is
    /// queried twice, once for the log and once for the result.
    /// </summary>
    public bool IsReadyToPlay
    {
		get
		{
			Debug.Log("Ad Available?: " + HZIncentivizedAd.IsAvailable());
			return (Singleton<Player>.Shared.AdsEnabled) && ((HZIncentivizedAd.IsAvailable()));
		}
    }

	protected void Awake()
	{
		this.Register();

		HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", 0);
	}

	protected void Start()
	{
		HZIncentivizedAd.Fetch();

		// Each state string is compared against every known state in turn; states with empty
		// bodies are accepted and ignored.
		HZIncentivizedAd.AdDisplayListener displayListener = delegate(string adState, string adTag)
		{
			if (adState.Equals("show")) {
				Debug.Log ("--------");
				Debug.Log ("Show Ad");

				// Gameplay is frozen while the ad is on screen and music is ducked; "hide" and
				// "failed" put the time scale and the music back.
				Time.timeScale = 0;
				if (!SoundPlayer.IsMusicMuted) {
					SoundPlayer.ChangeMusicUserVolume (.05f);
				}
			}
			if (adState.Equals("hide")) {
				Debug.Log ("--------");
				Debug.Log ("Hide Ad");

				Time.timeScale = 1;
				if (!SoundPlayer.IsMusicMuted) {
					SoundPlayer.ChangeMusicUserVolume (1f);
				}

				StartCoroutine (DelayFetch ());
				AdShowSuccess ();
			}
			if (adState.Equals("click")) {}
			if (adState.Equals("failed")) {
				Debug.Log ("--------");
				Debug.Log ("Failed Ad");

				Time.timeScale = 1;
				if (!SoundPlayer.IsMusicMuted) {
					SoundPlayer.ChangeMusicUserVolume (1f);
				}
				StartCoroutine (DelayFetch ());
				AdShowFailed ();
			}
			if (adState.Equals("available")) {}
			if (adState.Equals("fetch_failed")) {
				Debug.Log ("--------");
				Debug.Log ("Fetch Failed");

				StartCoroutine (DelayFetch ());
			}
			if (adState.Equals("audio_starting")) {}
			if (adState.Equals("audio_finished")) {}
		};

		HZIncentivizedAd.SetDisplayListener(displayListener);
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so this wait would not finish while timeScale stayed 0.
	/// </summary>
	private IEnumerator DelayFetch ()
	{
		yield return new WaitForSeconds (3f);

		if (!HZIncentivizedAd.IsAvailable ()) {
			HZIncentivizedAd.Fetch ();
		}
	}

    public ResolvePromise Play(AdWatchReasons reason)
    {
		// Each call replaces currentPromise, so only the promise from the latest Play is resolved
		// by the listener.
		currentPromise = new ResolvePromise.Invokable();
        currentPromise.DidResolve(delegate(bool isSuccess)
        {
            if (isSuccess)
            {
                Debug.LogFormat(this, "Ad watch succeeded", new object[0]);
                Analytics.ReportAdWatched(reason);
            }
            else
            {
                Debug.LogWarningFormat(this, "Ad watch failed", new object[0]);
            }
        });

		HZIncentivizedAd.Show ();

		return currentPromise;
    }

    protected IEnumerator TestingAdWatchRoutine()
    {
		yield return null;
        currentPromise.RaiseDidResolve(adWillSucceedForTesting);
    }

	private void AdShowFailed ()
	{
		currentPromise.RaiseDidResolve (false);
	}

	private void AdShowSuccess ()
	{
		currentPromise.RaiseDidResolve (true);
	}
}
