using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// The shared life count and the countdown to the next naturally grown life, with a button that
/// offers more lives.
/// </summary>
public class LifeCounter : MonoBehaviour {
	[SerializeField] TextMeshProUGUI livesText;
	[SerializeField] TextMeshProUGUI growthTimerText;
	[SerializeField] BasicButton buyButton;
	[SerializeField] float spendDuration = 0.5f;

	CancelablePromise.Invokable spendPromise;

	public BasicButton BuyButton {
		get { return buyButton; }
	}

	protected void Start() {
		var player = Singleton<Player>.Shared;
		player.LivesChanged += OnLivesChanged;
		player.GrowthTimerTicked += OnGrowthTimerTicked;
		ShowLives(player.Lives);
		OnGrowthTimerTicked(player.CalculateGrowthSecondsRemaining());
	}

	/// <summary>
	/// Stops any spend animation (as cancelled) and shows the player's lives again.
	/// </summary>
	public void ResetAnimation() {
		StopAllCoroutines();
		if (spendPromise != null) {
			spendPromise.RaiseDidEnd(true);
			spendPromise = null;
		}
		ShowLives(Singleton<Player>.Shared.Lives);
	}

	/// <summary>
	/// Shows one life leaving the count; ends after spendDuration real seconds, or as cancelled.
	/// The life itself is spent by whoever starts the next run.
	/// </summary>
	public CancelablePromise PlaySpendAnimation() {
		ResetAnimation();
		spendPromise = new CancelablePromise.Invokable();
		StartCoroutine(AnimateSpend(spendPromise));
		return spendPromise;
	}

	IEnumerator AnimateSpend(CancelablePromise.Invokable promise) {
		ShowLives(Singleton<Player>.Shared.Lives - 1);
		for (float timer = 0f; timer < spendDuration && !promise.IsCancelling; timer += Time.unscaledDeltaTime) {
			yield return null;
		}
		spendPromise = null;
		promise.RaiseDidEnd(promise.IsCancelling);
	}

	void OnLivesChanged(int lives, Player.EconomyEvents source) {
		if (!CancelablePromise.IsRunning(spendPromise)) {
			ShowLives(lives);
		}
		OnGrowthTimerTicked(Singleton<Player>.Shared.CalculateGrowthSecondsRemaining());
	}

	void OnGrowthTimerTicked(int? secondsRemaining) {
		growthTimerText.text = secondsRemaining.HasValue ? Formatting.FormatLongTimer(Mathf.Max(secondsRemaining.Value, 0), 2) : "Full";
	}

	void ShowLives(int lives) {
		livesText.text = lives.ToString();
	}
}
