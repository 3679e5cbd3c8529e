/*
 * Runs the post-game results screen as one coroutine sequence. BeginPresentation stores the
 * PlayResult and drives an experience phase, which animates the account bar and then the team
 * panels. A primary phase follows with a dramatic fade, a score count-up, the coin payout, quest
 * progress and reward mail, and the menu then unlocks for play, navigation and the mainline skip.
 * Most steps check skipReady, which any pointer-down sets; it is cleared between stages so one tap
 * shortens only the stage in progress. Header and footer elements change by editing
 * animatedSharedElements and pushing it through ApplyAnimatedSharedElements.
 */
#pragma warning disable 0649

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Menu))]
[RequireComponent(typeof(Animator))]
public class PostGameMenu : Singleton<PostGameMenu>, BasicButton.IClickHandler, IMenuListener, IPointerDownHandler {
	Menu menu;
	Animator animator;

	/// <summary>
	/// Hashed animator states passed to SkippableAnimation: the experience phase swipes in and out,
	/// then the primary phase swipes in.
	/// </summary>
	public static readonly int ExperienceEnterId = Animator.StringToHash("PostGameXPSwipeIn");
	public static readonly int ExperienceLeaveId = Animator.StringToHash("PostGameXPSwipeOut");
	public static readonly int PrimaryEnterId = Animator.StringToHash("PostGamePrimarySwipeIn");
	public static readonly int PrimaryLeaveId = Animator.StringToHash("PostGamePrimarySwipeOut");

	/// <summary>
	/// Pause length in unscaled seconds; most uses take half of it (between phases, before reward
	/// mail, at the end), and team panels wait a third of it.
	/// </summary>
	[SerializeField] float phasePauseDuration = default;

	// - Phase One: Experience

	[SerializeField] RectTransform experiencePhase = default;
	[SerializeField] ExperienceBar accountExperienceBar = default;
	[SerializeField] TeamMemberExperiencePanel[] teamMemberExperiencePanels = default;
	[SerializeField] float experienceAnimationPeriod = default;

	// - Phase Two: Primary

	[SerializeField] float rewardAnimationDuration = default;
	[SerializeField] RectTransform primaryPhase = default;
	[SerializeField] TextMeshProUGUI coinsGainedText = default;
	[SerializeField] TextMeshProUGUI scoreText = default;
	[SerializeField] Image dramaticFadeImage = default;
	/// <summary>
	/// Full-strength fade colour read from the image in Awake; the fade loops scale it, alpha
	/// included, between zero and one.
	/// </summary>
	Color dramaticFadeColor;
	[SerializeField] float dramaticFadeDuration = default;
	[SerializeField] BacklightRays[] scoreRays = default;
	[SerializeField] float scoreGainDuration = default;
	[SerializeField] ParticleSystem coinParticles = default;
	[SerializeField] float coinParticleDurationMax = default;
	[SerializeField] AudioClip coinSound = default;
	[SerializeField] CoinCounter coinCounter = default;
	[SerializeField] GemCounter gemCounter = default;
	[SerializeField] QuestView mainlineQuestStatus = default;
	[SerializeField] BasicButton mainlineSkipButton = default;
	[SerializeField] ParticleStorm gemStormPrefab = default;
	[SerializeField] QuestView dailyQuestStatus = default;
	[SerializeField] TextMeshProUGUI dailyQuestTimer = default;
	[SerializeField] BasicButton playButton = default;
	[SerializeField] AllTouchCapture allTouchCapture = default;
	[SerializeField] AudioClip scoreTickSound = default;
	[SerializeField] Canvas[] childCanvases = default;
	[SerializeField] EconomyStorm economyStormPrefab = default;

	PlayResult result;

	/// <summary>
	/// Baseline shared-element layout captured in Awake; each presentation starts
	/// animatedSharedElements from it and then edits that.
	/// </summary>
	SharedElementsConfiguration startSharedElements;
	SharedElementsConfiguration animatedSharedElements;

	/// <summary>
	/// Set by any pointer-down and read by every skippable step; it is cleared after each stage so
	/// a single tap does not also skip later stages.
	/// </summary>
	bool skipReady;
	/// <summary>
	/// Slot for the life-spend animation; while it runs, OnClicked swallows every click.
	/// </summary>
	CancelablePromise pendingAnimation;

	/// <summary>
	/// Routes clicks by source, gated by the tutorial navigation mode. In JarUnlockOnly mode a play
	/// click falls through to the later checks. The skip and footer branches return true even when
	/// the mode blocks their action, and false comes back only when no branch claims the source.
	/// </summary>
	bool BasicButton.IClickHandler.OnClicked(BasicButton source) {
		if (CancelablePromise.IsRunning(pendingAnimation)) {
			return true;
		}

		var mode = Tutorial.State.NavigationMode;

		if (source == playButton && mode != Tutorial.NavigationModes.JarUnlockOnly) {
			OnPlayClicked();

			return true;
		}

		if (source == mainlineSkipButton) {
			if (mode == Tutorial.NavigationModes.Normal) {
				// A successful skip refreshes the economy display and flies gems from the gem
				// counter to the button, sized by the skip cost; a failed attempt opens the gem
				// purchase page.
				if (Singleton<Market>.Shared.AttemptSkipMainlineQuest().WasSuccessful) {
					Singleton<MenuController>.Shared.AnimateEconomyUpdate();
					gemStormPrefab.CreateAndPlay(Singleton<MenuController>.Shared.GemCounter.CenterPivot, source.transform, ParticleStorm.StandardDuration, Singleton<Market>.Shared.SkipMainlineQuestGemCost);
				} else {
					Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Gems);
				}
			}

			return true;
		}

		var footerButton = source.GetComponent<FooterButton>();

		if (footerButton != null) {
			// Jars are reachable in JarUnlockOnly and Normal modes, the collection only in Normal;
			// both leave the post-game screen through ReturnHome first.
			if (footerButton.Current == FooterButton.Names.BuyJars) {
				if (mode == Tutorial.NavigationModes.JarUnlockOnly || mode == Tutorial.NavigationModes.Normal) {
					Singleton<Game>.Shared.ReturnHome();

					Analytics.ReportFirstTimeUserFlow(Tutorial.FunnelProgress);

					Singleton<BuyDialog>.Shared.Show(BuyDialog.Pages.Jars);
				}

				return true;
			}

			if (footerButton.Current == FooterButton.Names.Collection) {
				if (mode == Tutorial.NavigationModes.Normal) {
					Singleton<Game>.Shared.ReturnHome();

					Singleton<MenuController>.Shared.Show(Singleton<CollectionDialog>.Shared);

					Singleton<CollectionDialog>.Shared.BeginShowcase();
				}

				return true;
			}
		}

		return false;
	}

	void IMenuListener.OnBegan() {
		Singleton<MenuController>.Shared.LifeCounter.ResetAnimation();
	}

	void IMenuListener.OnEnded() {}

	void IMenuListener.OnSuspended() {}

	void IMenuListener.OnResumed() {}

	/// <summary>
	/// Back is ignored unless the game is in PostPostGame.
	/// </summary>
	void IMenuListener.OnBackClicked() {
		if (Singleton<Game>.Shared.State == Game.States.PostPostGame) {
			Singleton<Game>.Shared.ReturnHome();
		}
	}

	void IPointerDownHandler.OnPointerDown(PointerEventData eventData) {
		skipReady = true;
	}

	protected void Awake() {
		Register();

		menu = GetComponent<Menu>();
		animator = GetComponent<Animator>();

		dramaticFadeColor = dramaticFadeImage.color;

		startSharedElements = menu.SharedElements;
	}

	protected void OnEnable() {
		// Subscriptions pair with the removals in OnDisable, and each handler also returns early
		// while the menu is inactive.
		Singleton<Player>.Shared.DailyTimerTicked += OnDailyTimerTicked;
		Singleton<Player>.Shared.MainlineQuestChanged += OnMainlineQuestChanged;
		Singleton<Player>.Shared.DailyQuestChanged += OnDailyQuestChanged;
	}

	protected void OnDisable() {
		Singleton<Player>.Shared.DailyTimerTicked -= OnDailyTimerTicked;
		Singleton<Player>.Shared.MainlineQuestChanged -= OnMainlineQuestChanged;
		Singleton<Player>.Shared.DailyQuestChanged -= OnDailyQuestChanged;
	}

	void OnMainlineQuestChanged(Quest quest) {
		if (!isActiveAndEnabled) {
			return;
		}

		mainlineQuestStatus.Change(quest, null, true);
	}

	void OnDailyQuestChanged(Quest quest) {
		if (!isActiveAndEnabled) {
			return;
		}

		dailyQuestStatus.Change(quest, null, false);
	}

	void OnDailyTimerTicked(int timeLeftInDay) {
		if (!isActiveAndEnabled) {
			return;
		}

		// A zero or negative remainder shows a fixed label instead of a timer.
		if (timeLeftInDay <= 0) {
			dailyQuestTimer.text = "Finished";
		} else {
			dailyQuestTimer.text = Formatting.FormatLongTimer(timeLeftInDay, 3);
		}
	}

	/// <summary>
	/// The result is kept in a field so every sub-routine reads the same before and after snapshot.
	/// </summary>
	public void BeginPresentation(PlayResult result) {
		this.result = result;

		StartCoroutine(BeginPresentationRoutine());
	}

	/// <summary>
	/// Edits to animatedSharedElements show nothing until this assigns them to the menu and asks
	/// MenuController to refresh.
	/// </summary>
	void ApplyAnimatedSharedElements() {
		menu.SharedElements = animatedSharedElements;

		Singleton<MenuController>.Shared.UpdateSharedElements();
	}

	/// <summary>
	/// Hides MonoBehaviour.StartCoroutine, so every coroutine started from this class runs on the
	/// MenuController and is not stopped by deactivating this menu's GameObject.
	/// </summary>
	new YieldInstruction StartCoroutine(IEnumerator coroutine) {
		return Singleton<MenuController>.Shared.StartCoroutine(coroutine);
	}

	protected IEnumerator BeginPresentationRoutine() {
		// Starts with skip cleared, touch capture on, the coin counter at its pre-game value, and
		// both phase panels and the skip button hidden.
		skipReady = false;
		allTouchCapture.enabled = true;

		var player = Singleton<Player>.Shared;

		coinCounter.SnapTo(result.Before.Coins);

		animatedSharedElements = startSharedElements;

		experiencePhase.gameObject.SetActive(false);
		primaryPhase.gameObject.SetActive(false);
		mainlineSkipButton.gameObject.SetActive(false);

		// The account bar starts at the pre-game level and experience, spanning that level's
		// requirement.
		accountExperienceBar.Snap(
			result.Before.AccountLevelIndex,
			result.Before.AccountExperience,
			player.GetExperienceToLevelUpAccount(result.Before.AccountLevelIndex)
		);

		// During the experience phase the account counter and both currency counters are hidden
		// and the play panel is off.
		animatedSharedElements.AccountExperienceCounter = false;
		animatedSharedElements.CoinCounter = ElementModes.NotVisible;
		animatedSharedElements.GemCounter = ElementModes.NotVisible;
		menu.PlayPanel = false;

		ApplyAnimatedSharedElements();

		// Sized by team size, so it is only indexed inside the i < MemberCount branch below.
		var isCapped = new bool[Singleton<Team>.Shared.MemberCount];

		// Panels beyond the team size have their parent hidden. Each shown panel starts capped
		// when its pre-game level index has reached the record's maximum, otherwise at its
		// pre-game level and experience.
		for (var i = 0; i < teamMemberExperiencePanels.Length; ++i) {
			var panel = teamMemberExperiencePanels[i];

			if (i >= Singleton<Team>.Shared.MemberCount) {
				panel.transform.parent.gameObject.SetActive(false);

				continue;
			}

			panel.transform.parent.gameObject.SetActive(true);

			var member = Singleton<Team>.Shared.GetMember(i);
			var record = Singleton<Player>.Shared.GetRecord(member);

			isCapped[i] = result.Before.TeamLevelIndices[i] >= record.LevelIndexMax;

			if (isCapped[i]) {
				panel.BeginCapped(member, result.Before.TeamLevelIndices[i]);
			} else {
				panel.Begin(member, result.Before.TeamLevelIndices[i], result.Before.TeamExperiences[i]);
			}
		}

		experiencePhase.gameObject.SetActive(true);

		// Waits for the swipe-in, or jumps it to its end on a tap.
		yield return StartCoroutine(SkippableAnimation(animator, Menu.BaseLayerIndex, ExperienceEnterId));

		// Nothing in AnimateAccountExperienceGain reads skipReady, so a tap during it stays set
		// and cuts the team stage short.
		skipReady = false;

		var experiencePhaseYields = new List<YieldInstruction>();

		yield return StartCoroutine(AnimateAccountExperienceGain());

		// Team panel animations start together; the loop below awaits them in order and stops
		// waiting on a tap, while the started coroutines carry on by themselves.
		for (var i = 0; i < teamMemberExperiencePanels.Length; i++) {
			var panel = teamMemberExperiencePanels[i];

			if (i < Singleton<Team>.Shared.MemberCount) {
				var member = Singleton<Team>.Shared.GetMember(i);
				var record = Singleton<Player>.Shared.GetRecord(member);

				experiencePhaseYields.Add(StartCoroutine(AnimateTeamMemberExperienceGain(result, i, record, panel)));
			}
		}

		for (var i = 0; i < experiencePhaseYields.Count; ++i) {
			if (skipReady) {
				break;
			}

			yield return experiencePhaseYields[i];
		}

		skipReady = false;

		animatedSharedElements.CoinCounter = ElementModes.NotVisible;
		animatedSharedElements.GemCounter = ElementModes.NotVisible;

		ApplyAnimatedSharedElements();

		skipReady = false;
		yield return StartCoroutine(SkippableWait(phasePauseDuration * 0.5f));

		yield return StartCoroutine(SkippableAnimation(animator, Menu.BaseLayerIndex, ExperienceLeaveId));
		experiencePhase.gameObject.SetActive(false);

		// Primary phase: the account counter and both currency counters return, visible but not
		// interactable.
		animatedSharedElements.AccountExperienceCounter = true;
		animatedSharedElements.CoinCounter = ElementModes.NotInteractable;
		animatedSharedElements.GemCounter = ElementModes.NotInteractable;

		ApplyAnimatedSharedElements();

		primaryPhase.gameObject.SetActive(true);
		// Empty coin text, score "0" and a fully transparent fade image before the swipe-in.
		coinsGainedText.text = string.Empty;
		scoreText.text = "0";
		dramaticFadeImage.color = dramaticFadeColor * 0f;

		// A quest that is neither incremental nor claimed starts its bar at zero progress,
		// unclaimed; any other quest starts from the pre-game status in the result.
		if (!Singleton<Player>.Shared.MainlineQuest.IsIncremental && !Singleton<Player>.Shared.MainlineQuest.IsRewardClaimed) {
			mainlineQuestStatus.Change(Singleton<Player>.Shared.MainlineQuest, new QuestStatus {
				Progress = 0,
				RewardClaimed = false,
			}, true);
		} else {
			mainlineQuestStatus.Change(Singleton<Player>.Shared.MainlineQuest, result.Before.MainlineQuest, true);
		}

		if (!Singleton<Player>.Shared.DailyQuest.IsIncremental && !Singleton<Player>.Shared.DailyQuest.IsRewardClaimed) {
			dailyQuestStatus.Change(Singleton<Player>.Shared.DailyQuest, new QuestStatus {
				Progress = 0,
				RewardClaimed = false
			}, false);
		} else {
			dailyQuestStatus.Change(Singleton<Player>.Shared.DailyQuest, result.Before.DailyQuest, false);
		}

		yield return StartCoroutine(SkippableAnimation(animator, Menu.BaseLayerIndex, PrimaryEnterId));

		skipReady = false;

		// Child canvases override sorting for the dramatic stretch and go back to normal after the
		// fade-out.
		for (int i = 0; i < childCanvases.Length; ++i) {
			childCanvases[i].overrideSorting = true;
		}

		// Fade in over dramaticFadeDuration unscaled seconds: with a duration of 0.5, at 0.25
		// seconds the colour is at half strength. A tap breaks out and the colour snaps to full
		// below.
		for (var timer = 0.0f; timer < dramaticFadeDuration; timer += Time.unscaledDeltaTime) {
			if (skipReady) {
				break;
			}

			dramaticFadeImage.color = dramaticFadeColor * Mathf.Clamp01(timer / dramaticFadeDuration);

			yield return null;
		}

		dramaticFadeImage.color = dramaticFadeColor;

		// The ray coroutines run in the background and are not awaited.
		for (var i = 0; i < scoreRays.Length; ++i) {
			var rays = scoreRays[i];

			StartCoroutine(rays.AnimateEnable());
		}

		SoundPlayer.Play(scoreTickSound);

		// Count the score up: a score of 1000 at lerp 0.42 floors to 420; the format puts group
		// separators in larger values, so 12345 shows as "12,345".
		for (var timer = 0.0f; timer < scoreGainDuration; timer += Time.unscaledDeltaTime) {
			if (skipReady) {
				break;
			}

			var lerp = Mathf.Clamp01(timer / scoreGainDuration);

			scoreText.text = string.Format("{0:#,###0}", Mathf.FloorToInt(result.Score * lerp));

			yield return null;
		}

		// The exact final score is written whether the count finished or was skipped.
		scoreText.text = string.Format("{0:#,###0}", result.Score);

		// The counter reports its start and end through callbacks; these flags let the routine
		// wait on each, and a tap ends either wait early.
		var coinCounterAnimationBegan = false;
		var coinCounterAnimationEnded = false;

		coinCounter.AnimateTo(coinCounter.Value + result.CoinsGainedByScore, coinParticleDurationMax)
			.DidBegin(delegate { coinCounterAnimationBegan = true; })
			.DidEnd(delegate { coinCounterAnimationEnded = true; });

		while (!coinCounterAnimationBegan && !skipReady) {
			yield return null;
		}

		// Coin particles emit from the counter's start until its end, a tap, or the skippable
		// particle wait plus the end wait.
		var coinEmission = coinParticles.emission;
		coinEmission.enabled = true;

		SoundPlayer.Play(coinSound);

		yield return StartCoroutine(SkippableWait(coinParticleDurationMax));

		while (!coinCounterAnimationEnded && !skipReady) {
			yield return null;
		}

		coinEmission.enabled = false;

		coinsGainedText.text = result.CoinsGainedByScore.ToString();

		// Without a skip the fade runs back out over the same duration; after a skip it clears at
		// once. Both paths end with an all-zero colour.
		if (!skipReady) {
			for (var timer = 0.0f; timer < dramaticFadeDuration; timer += Time.unscaledDeltaTime) {
				if (skipReady) {
					break;
				}

				dramaticFadeImage.color = dramaticFadeColor * (1.0f - Mathf.Clamp01(timer / dramaticFadeDuration));

				yield return null;
			}

			dramaticFadeImage.color = dramaticFadeColor * 0f;
		} else {
			dramaticFadeImage.color = new Color(0f, 0f, 0f, 0f);
		}

		for (var i = 0; i < scoreRays.Length; ++i) {
			var rays = scoreRays[i];

			StartCoroutine(rays.AnimateDisable());
		}

		// Clears the tap used on the score and coin stage before the quest stage.
		skipReady = false;

		for (int i = 0; i < childCanvases.Length; ++i) {
			childCanvases[i].overrideSorting = false;
		}

		var questYields = new List<YieldInstruction>();

		// A quest bar animates only when its progress changed, and each started animation is
		// awaited in turn below.
		if (result.After.MainlineQuest.Progress != result.Before.MainlineQuest.Progress) {
			if (!skipReady) {
				var mainlineQuestYield = StartCoroutine(mainlineQuestStatus.AnimateTo(result.After.MainlineQuest));

				questYields.Add(mainlineQuestYield);
			} else {
				mainlineQuestStatus.Change(Singleton<Player>.Shared.MainlineQuest, result.After.MainlineQuest, true);
			}
		}

		if (result.After.DailyQuest.Progress != result.Before.DailyQuest.Progress) {
			if (!skipReady) {
				var dailyQuestYield = StartCoroutine(dailyQuestStatus.AnimateTo(result.After.DailyQuest));

				questYields.Add(dailyQuestYield);
			} else {
				dailyQuestStatus.Change(Singleton<Player>.Shared.DailyQuest, result.After.DailyQuest, true);
			}
		}

		// Starts true and turns false once any quest animation was awaited, so the mainline mail
		// gets a half-pause only after such an animation. With no progress change and a claimed
		// mainline reward, that mail shows at once; a claimed daily mail is always preceded by a
		// half-pause.
		var didPauseForQuestRewardClaim = true;

		for (var i = 0; i < questYields.Count; ++i) {
			didPauseForQuestRewardClaim = false;

			yield return questYields[i];
		}

		if (result.MainlineQuest.Rewards.RewardClaimed) {
			if (!didPauseForQuestRewardClaim) {
				didPauseForQuestRewardClaim = true;

				yield return StartCoroutine(SkippableWait(phasePauseDuration * 0.5f));
			}

			yield return StartCoroutine(AnimateMail(result.MainlineQuest.Rewards.RewardMailContent));
		}

		if (result.DailyQuest.Rewards.RewardClaimed) {
			if (!didPauseForQuestRewardClaim) {
				didPauseForQuestRewardClaim = true;

				yield return StartCoroutine(SkippableWait(phasePauseDuration * 0.5f));
			} else {
				yield return StartCoroutine(SkippableWait(phasePauseDuration * 0.5f));
			}

			yield return StartCoroutine(AnimateMail(result.DailyQuest.Rewards.RewardMailContent));
		}

		// Closing half-pause; unlike SkippableWait it ignores skipReady and always runs its full
		// length.
		for (var timer = 0.0f; timer < phasePauseDuration * 0.5f; timer += Time.unscaledDeltaTime) {
			yield return null;
		}

		// Presentation done: touch capture off, the game told the post-game is finished, and the
		// menu switched to its interactive layout with back, counters, footer buttons and play
		// panel.
		allTouchCapture.enabled = false;

		Singleton<Game>.Shared.FinishPostGame();

		mainlineSkipButton.gameObject.SetActive(true);

		coinCounter.MakeLive();
		gemCounter.MakeLive();

		animatedSharedElements.BackButton = true;
		animatedSharedElements.AccountExperienceCounter = true;
		animatedSharedElements.CoinCounter = ElementModes.Interactable;
		animatedSharedElements.GemCounter = ElementModes.Interactable;
		animatedSharedElements.LeftFooterButton = FooterButton.Names.BuyJars;
		animatedSharedElements.RightFooterButton = FooterButton.Names.Collection;
		menu.PlayPanel = true;

		ApplyAnimatedSharedElements();
	}

	/// <summary>
	/// Runs only when the member's experience changed. It waits a third of the pause, animates from
	/// the pre-scan snapshot's level and experience, plays the badge slam for scanned records, and
	/// then animates the scan bonus to the post-game values if that changed too.
	/// </summary>
	IEnumerator AnimateTeamMemberExperienceGain(PlayResult result, int index, CharacterRecord record, TeamMemberExperiencePanel panel) {
		if (result.TeamExperienceGained[index].DidChange) {
			yield return StartCoroutine(SkippableWait(phasePauseDuration * 0.33f));

			yield return panel.AnimateTo(
				result.TeamExperienceGained[index],
				result.BeforeScanExperience.TeamLevelIndices[index],
				result.BeforeScanExperience.TeamExperiences[index],
				record.IsScanned,
				getExperienceRequired: x => Singleton<Player>.Shared.GetExperienceToLevelUpCharacter(x)
			);

			if (record.IsScanned) {
				yield return panel.AnimateBadgeSlam();
			}

			if (result.TeamExperienceGainedByScan[index].DidChange) {
				yield return panel.AnimateTo(
					result.TeamExperienceGainedByScan[index],
					result.After.TeamLevelIndices[index],
					result.After.TeamExperiences[index],
					record.IsScanned,
					getExperienceRequired: x => Singleton<Player>.Shared.GetExperienceToLevelUpCharacter(x)
				);	
			} 
		} 
	}

	/// <summary>
	/// Animates the account bar to the post-game level and experience, then pays out each level-up
	/// reward. Each reward gets a particle storm from the level number and a 0.1 s real-time gap;
	/// coins and gems also get a 0.5 s counter climb, other currencies only the storm.
	/// </summary>
	IEnumerator AnimateAccountExperienceGain() {
		yield return StartCoroutine(accountExperienceBar.AnimateTo(
			result.AccountExperienceGained.Experience,
			result.After.AccountLevelIndex,
			result.After.AccountExperience,
			getExperienceRequired: x => Singleton<Player>.Shared.GetExperienceToLevelUpAccount(x)
		));

		foreach (var reward in result.AccountExperienceGained.LevelUpRewards) {
			economyStormPrefab.CreateAndPlay(reward, accountExperienceBar.LevelNumberPivot, ParticleStorm.StandardDuration);

			yield return new WaitForRealSeconds(0.1f);

			switch (reward.Currency) {
				case Currencies.Coins: {
					animatedSharedElements.CoinCounter = ElementModes.NotInteractable;
					ApplyAnimatedSharedElements();

					coinCounter.AnimateTo(coinCounter.Value + reward.Count, 0.5f);
				}

				break;

				case Currencies.Gems: {
					animatedSharedElements.GemCounter = ElementModes.NotInteractable;
					ApplyAnimatedSharedElements();

					gemCounter.AnimateTo(gemCounter.Value + reward.Count, 0.5f);
				}

				break;
			}
		}

		// Started after the last reward's 0.5 s climb, this 0.9 s wait outlasts it.
		if (result.AccountExperienceGained.LevelUpRewards.Length > 0) {
			yield return new WaitForRealSeconds(0.9f);
		}
	}

	void ResetSkip() {
		skipReady = false;
	}

	/// <summary>
	/// Waits up to unscaledTime seconds of unscaled time and returns on the first frame skipReady
	/// is seen; it does not clear the flag.
	/// </summary>
	IEnumerator SkippableWait(float unscaledTime) {
		for (var timer = 0.0f; timer < unscaledTime; timer += Time.unscaledDeltaTime) {
			if (skipReady) {
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Plays the state and waits until AnimatorUtils reports it done. On a tap, advancing the
	/// animator by 1000 seconds jumps to the end of the state; the flag stays set.
	/// </summary>
	IEnumerator SkippableAnimation(Animator animator, int layerIndex, int stateId) {
		AnimatorUtils.PlayAnimation(animator, layerIndex, stateId);

		while (!AnimatorUtils.IsDone(animator, layerIndex, stateId)) {
			if (skipReady) {
				animator.Update(1000f);

				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Shows the mail with touch capture off and restores it after. The dialog's economy callback
	/// starts the counter animation; the routine waits for the dialog to complete and then for that
	/// animation, if it started.
	/// </summary>
	IEnumerator AnimateMail(MailContent content) {
		allTouchCapture.enabled = false;

		var isMailDone = false;

		YieldInstruction rewardAnimation = null;

		Singleton<MailDialog>.Shared.Show(
			content,
			economyUpdateCallback: () => { rewardAnimation = StartCoroutine(AnimateReward(content.Reward)); },
			completionCallback: () => { isMailDone = true; }
		);

		while (!isMailDone) {
			yield return null;
		}

		if (rewardAnimation != null) {
			yield return rewardAnimation;
		}

		allTouchCapture.enabled = true;
	}

	/// <summary>
	/// Animates the matching counter by the amount over rewardAnimationDuration and waits for its
	/// end. isDone starts true, so a currency other than coins or gems completes at once; callback,
	/// if given, runs last.
	/// </summary>
	IEnumerator AnimateReward(EconomyAmount economyAmount, System.Action callback = null) {
		var isDone = true;

		switch (economyAmount.Currency) {
			case Currencies.Coins: {
				animatedSharedElements.CoinCounter = ElementModes.NotInteractable;
				ApplyAnimatedSharedElements();

				isDone = false;

				coinCounter.AnimateTo(coinCounter.Value + economyAmount.Count, rewardAnimationDuration)
					.DidEnd(delegate { isDone = true; });
			}

			break;

			case Currencies.Gems: {
				animatedSharedElements.GemCounter = ElementModes.NotInteractable;
				ApplyAnimatedSharedElements();

				isDone = false;

				gemCounter.AnimateTo(gemCounter.Value + economyAmount.Count, rewardAnimationDuration)
					.DidEnd(delegate { isDone = true; });
			}

			break;
		}

		while (!isDone) {
			yield return null;
		}

		callback?.Invoke();
	}

	public void OnDismissClicked() {
		Singleton<Game>.Shared.ReturnHome();
	}

	/// <summary>
	/// With a life, the spend animation plays in the pendingAnimation slot and the game restarts
	/// only if it was not cancelled. With none, the no-lives dialog opens, and a replay needs both
	/// a successful result and a life afterwards.
	/// </summary>
	public void OnPlayClicked() {
		if (Singleton<Player>.Shared.Lives > 0) {
			CancelablePromise.UseSlot(ref pendingAnimation, Singleton<MenuController>.Shared.LifeCounter.PlaySpendAnimation())
				.DidEnd(delegate(bool wasCancelled) {
					if (!wasCancelled) {
						Singleton<Game>.Shared.PlayAgain();
					}
				})
			;

			return;
		}

		Singleton<NoLivesDialog>.Shared.Show().DidResolve(delegate(bool success) {
			if (success && Singleton<Player>.Shared.Lives > 0) {
				Singleton<Game>.Shared.PlayAgain();
			}
		});
	}
}
