/*
 * Player holds the persistent profile: AB group, account level and experience, coins, gems, lives
 * with timed regrowth, best scores, daily and mainline quests, per-character records, bonus team
 * slots and mail. Awake loads every part from Persistence inside one save batch, in a fixed order,
 * and a coroutine started in Start then alternates between life growth and daily rollovers. Most
 * mutators take an open Persistence.ISave, write their keys to it and raise an event so other
 * objects can refresh. ConsumePlay is the main entry after a run: it records the score and pays
 * experience and coins, then feeds quests and snapshots state before and after.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player : Singleton<Player>
{
	public delegate void LeveledUpDelegate(int levelIndex);
	public delegate void ExperienceChangedDelegate(int accountExperience);
	public delegate void LivesChangedDelegate(int lives, EconomyEvents source);
	public delegate void GrowthTimerTickedDelegate(int? secondsRemaining);
	public delegate void DailyQuestChangedDelegate(Quest quest);
	public delegate void DailyTimerTickedDelegate(int timeLeftInDay);
	public delegate void MainlineQuestChangedDelegate(Quest quest);
	public delegate void BonusSlotsUnlockedDelegate();
	public delegate void ReceivedMailDelegate();
	public delegate void ConsumedMailDelegate(Mail mail);

	public enum EconomyEvents
	{
		Buy, InternalGift, Play, Spend, Scan, NaturalGrowth, Debugging, Init, DuplicateConsumed, QuestReward, Mail, LevelUp, AdWatch,
		TutorialAdjustment,
	}

	public const string KeyPrefix = "";
	public const string ABGroupKey = "ABGroup";
	/// <summary>
	/// Stored minor groups run from 0 to MinorABGroupCount - 1; MajorABGroup halves that, so 4
	/// minor groups fold into MajorABGroupCount major groups.
	/// </summary>
	public const int MinorABGroupCount = 4;
	public const int MajorABGroupCount = 2;
	public const string FirstRunDayKey = "FirstRunDay";
	public const int ReleaseYear = 2016;
	public const int ReleaseMonth = 10;
	public const int ReleaseDay = 1;
	public const string AccountLevelIndexKey = "AccountLevelIndex";
	public const string AccountExperienceKey = "AccountExperience";
	public const string LevelUpMailGrantedKeyFormat = "LevelUpMail.{0}.Granted";

	public const string CoinsKey = "Coins";
	public const string GemsKey = "Gems";
	public const string LivesKey = "Lives";
	public const string LifeNaturalGrowthStartKey = "LifeNaturalGrowthStart";
	public const string HasEverRunOutOfLivesKey = "HasEverRunOutOfLives";

	public const string preferencesAdsEnabled = "PreferencesAdsEnabled";

	public const string AllTimeBestScoreKey = "AllTimeBestScore";
	public const string DailyBestScoreKey = "DailyBestScore";
	public const string DailyBestScoreDayKey = "DailyBestScoreDay";
	public const string DailyQuestDayKey = "DailyQuestDay";
	public const string DailyQuestInstanceId = "Daily";
	public const string CampaignProgressKey = "CampaignProgress";
	public const string MainlineQuestInstanceId = "Mainline";

	public const string CharacterCapMailSentKey = "CharacterCapMailSent";

	[Header("Team Size")]
	public const string IsLevelBasedSlotUnlockedKey = "IsLevelBasedSlotUnlocked";
	public const string IsPremiumSlotUnlockedKey = "IsPremiumSlotUnlocked";

	public const string MailCountKey = "MailCount";
	public const string MailKeyFormat = "Mail.{0}";

	[SerializeField] Shopdex shopdex;
	[SerializeField] QuestPool questPool;
	[SerializeField] int periodicUpdateRate;

	int abGroup;

	int firstRunDay;

	int accountLevelIndex;
	public int AccountLevelIndex { get { return accountLevelIndex; } }
	int accountExperience;
	public int AccountExperience { get { return accountExperience; } }
	[SerializeField]
	int[] experienceToLevelUpAccount;
	[SerializeField]
	EconomyAmount levelUpReward;
	[SerializeField]
	LevelUpMail[] levelUpMails;
	/// <summary>
	/// Mail granted once when the account reaches LevelIndex; its granted flag is stored under a
	/// key built from levelUpMailId, so each id must be unique.
	/// </summary>
	[Serializable]
	public class LevelUpMail
	{
		[SerializeField]
		string levelUpMailId;
		public Mail Mail { get { return mail; } }
		[SerializeField]
		Mail mail;
		public int LevelIndex { get { return levelIndex; } }
		[SerializeField]
		int levelIndex;
		public bool IsGranted { get { return isGranted; } }
		bool isGranted;

		/// <summary>
		/// Reads the granted flag, which defaults to false when nothing has been saved for this id.
		/// </summary>
		public void Load()
		{
			isGranted = Persistence.GetBool(string.Format(LevelUpMailGrantedKeyFormat, levelUpMailId), false);
		}
		/// <summary>
		/// Sets the flag in memory and writes it to the same key that Load reads.
		/// </summary>
		public void MarkGranted(Persistence.ISave save)
		{
			isGranted = true;
			save.SetBool(string.Format(LevelUpMailGrantedKeyFormat, levelUpMailId), isGranted);
		}

		public override string ToString()
		{
			return levelUpMailId;
		}
	}

	int coins;
	int gems;

	[SerializeField]
	int startingLives;
	[SerializeField]
	int lifeNaturalCapacity;
	[SerializeField]
	int lifeNaturalGrowPeriod;
	int lives;
	bool hasEverRunOutOfLives;
	bool hasWatchedAdSinceLastLifeGained;
	/// <summary>
	/// UTC time from which the current regrowth period is measured; it only matters while lives are
	/// below lifeNaturalCapacity.
	/// </summary>
	DateTime lifeNaturalGrowthStart;

	bool adsEnabled;

	int allTimeBestScore;

	int dailyBestScoreDay;
	int dailyBestScore;

	int dailyQuestDay;
	Quest dailyQuest;

	int campaignProgress;
	Quest mainlineQuest;

	List<CharacterRecord> characterRecords;
	Dictionary<Character, CharacterRecord> characterRecordsByCharacter;
	[SerializeField]
	int[] experienceToLevelUpCharacter;

	bool characterCapMailSent;
	[SerializeField]
	Mail characterCapMail;

	[SerializeField]
	int levelBasedSlotLevelIndex;

	bool isLevelBasedSlotUnlocked;
	public bool IsLevelBasedSlotUnlocked { get { return isLevelBasedSlotUnlocked; } }
	bool isPremiumSlotUnlocked;
	public bool IsPremiumSlotUnlocked { get { return isPremiumSlotUnlocked; } }
	public int BonusSlotsUnlocked
	{
		// Counts unlocked bonus slots, so the result is 0, 1 or 2.
		get
		{
			return (isLevelBasedSlotUnlocked ? 1 : 0) + (isPremiumSlotUnlocked ? 1 : 0);
		}
	}

	List<Mail> mails;

	[Header("Play Results")]
	[SerializeField]
	int accountExperiencePerScore100;
	[SerializeField]
	float coinsPerScore;
	[SerializeField]
	int scannedExperiencePerScore100;

	public event LeveledUpDelegate LeveledUp;
	public event ExperienceChangedDelegate ExperienceChanged;
	public event LivesChangedDelegate LivesChanged;
	public event GrowthTimerTickedDelegate GrowthTimerTicked;
	public event DailyQuestChangedDelegate DailyQuestChanged;
	public event DailyTimerTickedDelegate DailyTimerTicked;
	public event MainlineQuestChangedDelegate MainlineQuestChanged;
	public event BonusSlotsUnlockedDelegate BonusSlotUnlocked;
	
	/// <summary>
	/// These two events are static, so listeners can subscribe without holding the Player instance.
	/// </summary>
	public static event ReceivedMailDelegate ReceivedMail;
	public static event ConsumedMailDelegate ConsumedMail;

	protected void Awake()
	{
		Register();

		Shopdex.Register(shopdex);

		using (var save = Persistence.BeginSave())
		{
			// Order matters: slots read accountLevelIndex before AwakeAccountLevel loads it, and
			// mail must be loaded before level-up or cap mail is appended, and coins, gems and lives
			// before an offline level-up pays its reward. Characters need Shopdex registered first.
			AwakeAB(save);
			AwakeSlots(save);
			AwakeMail(save);
			AwakeCoins();
			AwakeGems();
			AwakeLives(save);
			AwakeAccountLevel(save);
			AwakeBestScores(save);
			AwakeQuests(save);
			AwakeCharacters(save);
			AwakePreferences(save);
		}
	}

	protected void Start()
	{
		// Started by name, so PeriodicallyUpdate can also be stopped by name.
		StartCoroutine("PeriodicallyUpdate");
	}

	/// <summary>
	/// Runs forever and holds a single save open for its whole life, flushing after each job. It
	/// alternates two jobs, each preceded by max(1, periodicUpdateRate / 2) frames: with a rate of
	/// 60 it waits 30 frames and grows lives, then waits 30 frames and checks daily rollovers, so
	/// each job runs about every 60 frames. A rate of 0 or 1 still waits one frame per job.
	/// </summary>
	protected IEnumerator PeriodicallyUpdate()
	{
		using (var save = Persistence.BeginSave())
		{
			while (true)
			{
				for (var process = 0; process < 2; process++)
				{
					for (var i = 0; i < Mathf.Max(1, periodicUpdateRate / 2); i++)
						yield return null;

					switch (process)
					{
					case 0:
						UpdateLifeNaturalGrowth(DateTime.UtcNow, save);
						break;
					case 1:
						var localNow = DateTime.Now;
						// The daily timer ticks on every pass, but the quest is only swapped while
						// the game is in the Ready or PostPostGame state.
						UpdateDailyQuestRollover(localNow, Singleton<Game>.Shared.State == Game.States.Ready || Singleton<Game>.Shared.State == Game.States.PostPostGame, save);
						UpdateDailyBestScoreRollover(localNow, save);
						break;
					}
					save.Flush();
				}
			}
		}
	}

	/// <summary>
	/// A negative count fails and a zero count succeeds without changing anything. Lives can only
	/// be spent one at a time, so a count above 1 fails. Any currency not listed here also fails.
	/// </summary>
	public bool TrySpend(EconomyAmount economyAmount, Persistence.ISave save)
	{
		if(economyAmount.Count<0)
		{
			return false;
		}
		if(economyAmount.Count == 0)
		{
			return true;
		}

		switch(economyAmount.Currency)
		{
		case Currencies.Lives:
			if(economyAmount.Count > 1)
			{
				return false;
			}
			return TrySpendLife(save);
		case Currencies.Coins:
			return TrySpendCoins(economyAmount.Count, save);
		case Currencies.Gems:
			return TrySpendGems(economyAmount.Count, save);
		}
		return false;
	}

	/// <summary>
	/// Counts of zero or less are ignored. Currencies with no case here are dropped without error.
	/// </summary>
	public void Gain(EconomyAmount economyAmount, EconomyEvents source, Persistence.ISave save)
	{
		if(economyAmount.Count <= 0)
		{
			return;
		}

		switch(economyAmount.Currency)
		{
		case Currencies.Lives:
			GainLives(economyAmount.Count, source, save);
			break;
		case Currencies.Coins:
			GainCoins(economyAmount.Count, source, save);
			break;
		case Currencies.Gems:
			GainGems(economyAmount.Count, source, save);
			break;
		}
	}

	public int MinorABGroup { get { return abGroup; } }
	public int MajorABGroup { get { return MinorABGroup / 2; } }
	public int FirstRunDay { get { return firstRunDay; } }

	protected void AwakeAB(Persistence.ISave save)
	{
		// -1 marks a missing key; a missing or out-of-range value is replaced by a random group,
		// because Random.Range with ints excludes the upper bound, giving 0 to MinorABGroupCount -
		// 1.
		abGroup = Persistence.GetInt(ABGroupKey, -1);
		if(abGroup < 0 || abGroup >= MinorABGroupCount)
		{
			abGroup = UnityEngine.Random.Range(0, MinorABGroupCount);
			save.SetInt(ABGroupKey, abGroup);
			Debug.LogFormat(this, "Became part of group {0}", abGroup);
		}

		// int.MinValue marks that no first run day has been saved, since a real day count never
		// reaches it.
		firstRunDay = Persistence.GetInt(FirstRunDayKey, int.MinValue);
		if(firstRunDay == int.MinValue)
		{
			// Initialize first day
			firstRunDay = GetAnalyticsDay(DateTime.Now);
			save.SetInt(FirstRunDayKey, firstRunDay);
			Debug.LogFormat(this, "No first run day set, starting at {0}", firstRunDay);
		}
	}

	/// <summary>
	/// Whole local days elapsed since the release date, with the fraction cut off by the int cast;
	/// a time one and a half days after release gives 1, and times before release give zero or
	/// less.
	/// </summary>
	public static int GetAnalyticsDay(DateTime now)
	{
		return (int)(now - new DateTime(ReleaseYear, ReleaseMonth, ReleaseDay, 0, 0, 0, DateTimeKind.Local)).TotalDays;
	}

	/// <summary>
	/// Uses the current level when no index is passed, and clamps the index so that levels beyond
	/// the table reuse its last threshold.
	/// </summary>
	public int GetExperienceToLevelUpAccount(int? accountLevelIndex = null)
	{
		return experienceToLevelUpAccount[Mathf.Clamp(accountLevelIndex ?? this.accountLevelIndex, 0, experienceToLevelUpAccount.Length - 1)];
	}

	private void AwakeAccountLevel(Persistence.ISave save)
	{
		// Negative stored values are raised to 0.
		accountLevelIndex = Mathf.Max(Persistence.GetInt(AccountLevelIndexKey, 0), 0);
		accountExperience = Mathf.Max(Persistence.GetInt(AccountExperienceKey, 0), 0);

		for(var i=0; i<levelUpMails.Length; i++)
		{
			var levelUpMail = levelUpMails[i];
			levelUpMail.Load();
		}

		// Check for level ups that may have occurred offline
		GainAccountExperience(0, save);
	}

	/// <summary>
	/// Adds experience through ExperienceUtils with no level cap, saving both values only when
	/// something changed. It then delivers every ungranted level-up mail whose level has been
	/// reached, pays levelUpReward once per level gained, and reports each new level to analytics.
	/// LeveledUp and ExperienceChanged fire on every call, even when nothing changed. A zero amount
	/// still runs the mail and slot checks, which Awake relies on.
	/// </summary>
	public AccountExperienceGainResult GainAccountExperience(int amount, Persistence.ISave save)
	{
		var expResult = ExperienceUtils.GainExperience(amount,
			ref accountExperience, ref accountLevelIndex,
			int.MaxValue, x=>GetExperienceToLevelUpAccount(x));
		if(expResult.DidChange)
		{
			save.SetInt(AccountExperienceKey, accountExperience);
			save.SetInt(AccountLevelIndexKey, accountLevelIndex);
		}

		for(var i=0; i<levelUpMails.Length; i++)
		{
			var levelUpMail = levelUpMails[i];
			if(levelUpMail.IsGranted)
			{
				continue;
			}
			if(levelUpMail.LevelIndex > accountLevelIndex)
			{
				continue;
			}
			Debug.LogFormat(this, "Delivering level up mail {0}", levelUpMail);
			// Marked granted before the mail is created and received, so the same mail is not
			// delivered again on a later call.
			levelUpMail.MarkGranted(save);
			RecieveMail(levelUpMail.Mail.Create());
		}
		var rewardsGained = new List<EconomyAmount>();
		for(var i=0; i<expResult.LevelsGained; i++)
		{
			Gain(levelUpReward, EconomyEvents.LevelUp, save);
			rewardsGained.Add(levelUpReward);
		}

		for(var i=0; i<expResult.LevelsGained; i++)
		{
			// Reports one-based level numbers: reaching index 5 after gaining 2 levels reports 5
			// and then 6, the numbers of indices 4 and 5.
			Analytics.ReportAccountLeveledUp(accountLevelIndex + 1 - expResult.LevelsGained + i + 1);
		}

		if(LeveledUp != null)
			LeveledUp(accountLevelIndex);

		if(ExperienceChanged != null)
			ExperienceChanged(accountExperience);

		var unlockedLevelBasedSlot = CheckLevelBasedSlotUnlock(save);

		return new AccountExperienceGainResult
		{
			Experience = expResult,
			LevelUpRewards = rewardsGained.ToArray(),
			UnlockedLevelBasedSlot = unlockedLevelBasedSlot,
		};
	}

	public int Coins { get { return coins; } }

	private void AwakeCoins()
	{
		coins = Mathf.Max(Persistence.GetInt(CoinsKey, 0), 0);
	}

	/// <summary>
	/// Adds without any upper limit or capacity check; callers such as Gain filter out non-positive
	/// counts.
	/// </summary>
	public void GainCoins(int count, EconomyEvents source, Persistence.ISave save)
	{
		coins += count;
		save.SetInt(CoinsKey, coins);
		Debug.LogFormat(this, "Gained {0} coins by {1}, now at {2}", count, source, coins);
	}
	/// <summary>
	/// Fails without changing anything when the balance is short, so coins never go below zero
	/// here.
	/// </summary>
	public bool TrySpendCoins(int count, Persistence.ISave save)
	{
		if(coins < count)
		{
			return false;
		}
		coins -= count;
		save.SetInt(CoinsKey, coins);
		Debug.LogFormat(this, "Spent {0} coins, now at {1}", count, coins);
		return true;
	}

	public int Gems { get { return gems; } }

	private void AwakeGems()
	{
		gems = Mathf.Max(Persistence.GetInt(GemsKey, 0), 0);
	}

	public void GainGems(int count, EconomyEvents source, Persistence.ISave save)
	{
		gems += count;
		save.SetInt(GemsKey, gems);
		Debug.LogFormat(this, "Gained {0} gems by {1}, now at {2}", count, source, gems);
	}
	/// <summary>
	/// Same rule as coins: no partial spend, and the balance never goes negative here.
	/// </summary>
	public bool TrySpendGems(int count, Persistence.ISave save)
	{
		if(gems < count)
		{
			return false;
		}
		gems -= count;
		save.SetInt(GemsKey, gems);
		Debug.LogFormat(this, "Spent {0} gems, now at {1}", count, gems);
		return true;
	}

	public int Lives { get { return lives; } }
	public bool HasEverRunOutOfLives { get { return hasEverRunOutOfLives; } }
	public bool HasWatchedAdSinceLastLifeGained { get { return hasWatchedAdSinceLastLifeGained; } }

	/// <summary>
	/// Loads lives, defaulting to startingLives, and then restores regrowth. With no saved start
	/// time, growth starts now if lives are below capacity. With a saved start, being at capacity
	/// clears growth, and otherwise the lives grown while the app was closed are added at once.
	/// Notifications are refreshed directly only on paths where no growth call has already
	/// refreshed them.
	/// </summary>
	private void AwakeLives(Persistence.ISave save)
	{
		lives = Mathf.Max(Persistence.GetInt(LivesKey, startingLives), 0);
		hasEverRunOutOfLives = Persistence.GetBool(HasEverRunOutOfLivesKey, false);

		var utcNow = DateTime.UtcNow;
		var lifeNaturalGrowthStartMaybe = Persistence.GetDate(LifeNaturalGrowthStartKey, DateTimeKind.Utc);
		if(!lifeNaturalGrowthStartMaybe.HasValue)
		{
			if(lives < lifeNaturalCapacity)
			{
				ChangeLifeNaturalGrowthStart(utcNow, save);
			}
			else
			{
				UpdateLifeGrowthNotifications();
			}
		}
		else
		{
			lifeNaturalGrowthStart = lifeNaturalGrowthStartMaybe.Value;

			if(lives >= lifeNaturalCapacity)
			{
				Debug.LogFormat(this, "Skipping life fast-forward, since we are at capacity");
				ClearLifeNaturalGrowth(save);
			}
			else
			{
				Debug.LogFormat(this, "Fast-forwarding life natural growth");
				var lifeGained = UpdateLifeNaturalGrowth(utcNow, save);
				Debug.LogFormat(this, "Fast-forward of life natural growth yielded {0} lives", lifeGained);
				if(lifeGained == 0)
				{
					UpdateLifeGrowthNotifications();
				}
			}
		}
	}

	/// <summary>
	/// Regrowth is cleared only when this gain crosses from below capacity to at or above it; other
	/// gains keep the current period and only refresh the notification.
	/// </summary>
	public void GainLives(int livesGained, EconomyEvents source, Persistence.ISave save)
	{
		var wasAtCapacity = lives >= lifeNaturalCapacity;
		lives += livesGained;
		save.SetInt(LivesKey, lives);
		if(lives >= 5)
		{
			hasWatchedAdSinceLastLifeGained = false;
		}
		Debug.LogFormat(this, "Gained {0} lives by buying, now at {2}", livesGained, source, lives);
		var isAtCapacity = lives >= lifeNaturalCapacity;

		if(source == EconomyEvents.AdWatch)
		{
			// Set after the reset above, so a gain that comes from an ad always leaves the flag
			// true.
			hasWatchedAdSinceLastLifeGained = true;
		}

		if(isAtCapacity && !wasAtCapacity)
		{
			Debug.LogFormat(this, "Clearing natural life growth, since we are at capacity");
			ClearLifeNaturalGrowth(save);
		}
		else
		{
			UpdateLifeGrowthNotifications();
		}

		if(LivesChanged != null)
			LivesChanged(lives, source);
	}

	/// <summary>
	/// Spends exactly one life. Growth starts from now only when the spend drops lives from
	/// capacity to below it; spending while already below capacity keeps the running period.
	/// </summary>
	public bool TrySpendLife(Persistence.ISave save)
	{
		if(lives < 1)
		{
			return false;
		}
		var wasAtCapacity = lives >= lifeNaturalCapacity;
		lives--;
		save.SetInt(LivesKey, lives);
		Debug.LogFormat(this, "Spent {0} lives, now at {1}", 1, lives);
		// The first time lives reach zero is stored permanently; later reaches are not recorded
		// again.
		if(lives <= 0 && !hasEverRunOutOfLives)
		{
			Debug.LogFormat(this, "Ran out of lives for the first time");
			hasEverRunOutOfLives = true;
			save.SetBool(HasEverRunOutOfLivesKey, true);
		}
		var isAtCapacity = lives >= lifeNaturalCapacity;
		if(wasAtCapacity && !isAtCapacity)
		{
			Debug.LogFormat(this, "Starting life growth, since we are below capacity");
			ChangeLifeNaturalGrowthStart(DateTime.UtcNow, save);
		}
		else
		{
			UpdateLifeGrowthNotifications();
		}

		if(LivesChanged != null)
			LivesChanged(lives, EconomyEvents.Spend);

		return true;
	}

	/// <summary>
	/// Adds the whole periods that have passed since lifeNaturalGrowthStart, capped at the room
	/// left below capacity, and returns that gain. With a 600 second period, capacity 5, 2 lives
	/// and a start 1500 seconds ago, the gain is 2, lives become 4, and the start moves forward
	/// 1200 seconds, keeping the 300 seconds already earned. GrowthTimerTicked fires on every call;
	/// LivesChanged fires only when lives were gained.
	/// </summary>
	public int UpdateLifeNaturalGrowth(DateTime now, Persistence.ISave save)
	{
		var gain = 0;

		// Only growth if we aren't at capacity
		if(lives < lifeNaturalCapacity)
		{
			// A start time cleared to DateTime.MaxValue also lands here once lives are below
			// capacity, so growth restarts from now.
			if(now < lifeNaturalGrowthStart)
			{
				// Something weird happened with the clock, restart growth
				Debug.LogFormat(this, "Temporal issue with life natural growth, restarting");
				ChangeLifeNaturalGrowthStart(now, save);
			}
			else if(now >= lifeNaturalGrowthStart + TimeSpan.FromSeconds(lifeNaturalGrowPeriod))
			{
				// We have grows
				gain = Mathf.Clamp((int)((now - lifeNaturalGrowthStart).TotalSeconds / lifeNaturalGrowPeriod), 0, lifeNaturalCapacity - lives);
				lives += gain;
				save.SetInt(LivesKey, lives);
				Debug.LogFormat(this, "Gained {0} lives by natural growth", gain);

				if(lives >= 5)
				{
					hasWatchedAdSinceLastLifeGained = false;
				}
				// Continue growth, or cap
				if(lives < lifeNaturalCapacity)
				{
					ChangeLifeNaturalGrowthStart(lifeNaturalGrowthStart + TimeSpan.FromSeconds(lifeNaturalGrowPeriod * gain), save);
				}
				else
				{
					ClearLifeNaturalGrowth(save);
				}
			}
		}
		if(gain > 0 && LivesChanged != null)
			LivesChanged(lives, EconomyEvents.NaturalGrowth);

		if(GrowthTimerTicked != null)
			GrowthTimerTicked(CalculateGrowthSecondsRemaining());

		return gain;
	}

	public void ChangeLifeNaturalGrowthStart(DateTime start, Persistence.ISave save)
	{
		lifeNaturalGrowthStart = start;
		save.SetDate(LifeNaturalGrowthStartKey, lifeNaturalGrowthStart, DateTimeKind.Utc);
		Debug.LogFormat(this, "Life natural growth starting from {0}", start);
		UpdateLifeGrowthNotifications();
	}

	/// <summary>
	/// Stores DateTime.MaxValue as the start while the in-memory start stays as it is; AwakeLives
	/// clears again at capacity and UpdateLifeNaturalGrowth restarts from this far-future value.
	/// </summary>
	public void ClearLifeNaturalGrowth(Persistence.ISave save)
	{
		save.SetDate(LifeNaturalGrowthStartKey, DateTime.MaxValue.ToUniversalTime(), DateTimeKind.Utc);
		Debug.LogFormat(this, "Clearing life growth");
		UpdateLifeGrowthNotifications();
	}

	/// <summary>
	/// Null at capacity; otherwise the seconds until the next life, which can be zero or negative
	/// when a period has ended before the next growth update runs.
	/// </summary>
	public int? CalculateGrowthSecondsRemaining()
	{
		if(lives >= lifeNaturalCapacity)
		{
			return null;
		}
		return (int)(lifeNaturalGrowthStart + TimeSpan.FromSeconds(lifeNaturalGrowPeriod) - DateTime.UtcNow).TotalSeconds;
	}

	/// <summary>
	/// Schedules the lives-full notification for when every missing life will have grown: with 3 of
	/// 5 lives and a 600 second period it fires 1200 seconds after the growth start, in local time.
	/// At capacity it clears the notification instead.
	/// </summary>
	private void UpdateLifeGrowthNotifications()
	{
		var isAtCapacity = lives >= lifeNaturalCapacity;
		if(isAtCapacity)
		{
			Notifications.ClearLivesFullNotification();
		}
		else
		{
			var remainingLives = lifeNaturalCapacity - lives;
			Notifications.EnqueueLivesFullNotification((lifeNaturalGrowthStart + TimeSpan.FromSeconds(lifeNaturalGrowPeriod * remainingLives)).ToLocalTime());
		}
	}

	public bool AdsEnabled { get { return adsEnabled; } }

	private void AwakePreferences(Persistence.ISave save)
	{
		adsEnabled = Persistence.GetBool(preferencesAdsEnabled, true);
	}

	public void ToggleAds(bool enabled, Persistence.ISave save)
	{
		this.adsEnabled = enabled;
		save.SetBool(preferencesAdsEnabled, adsEnabled);
	}

	/// <summary>
	/// -1 is stored for no score yet, and these properties turn it into null.
	/// </summary>
	public int? AllTimeBestScore { get { return allTimeBestScore >= 0 ? (int?)allTimeBestScore : null; } }
	public int? DailyBestScore { get { return dailyBestScore >= 0 ? (int?)dailyBestScore : null; } }

	[Serializable]
	public struct RecordScoreResult
	{
		public bool IsNewAllTimeBestScore;
		public bool IsNewDailyBestScore;
	}

	/// <summary>
	/// A daily best saved on another day is discarded and reset to -1 for today.
	/// </summary>
	private void AwakeBestScores(Persistence.ISave save)
	{
		allTimeBestScore = Persistence.GetInt(AllTimeBestScoreKey, -1);

		var todayIndex = DateUtils.GetDayIndex(DateTime.Now);
		dailyBestScoreDay = Persistence.GetInt(DailyBestScoreDayKey, -1);
		if(dailyBestScoreDay == todayIndex)
		{
			dailyBestScore = Persistence.GetInt(DailyBestScoreKey, -1);
			Debug.LogFormat(this, "Found daily best score {0}", dailyBestScore);
		}
		else
		{
			RolloverDailyBestScore(todayIndex, save);
		}
	}

	/// <summary>
	/// A first score always counts as a new best because -1 means no score. The daily rollover runs
	/// before the daily comparison, so a score on a new day is not measured against yesterday's
	/// best.
	/// </summary>
	private RecordScoreResult RecordScore(int score, Persistence.ISave save)
	{
		var result = new RecordScoreResult();

		if(allTimeBestScore < 0 || score > allTimeBestScore)
		{
			allTimeBestScore = score;
			save.SetInt(AllTimeBestScoreKey, score);
			Debug.LogFormat(this, "Recorded new all time best score of {0}", score);
			result.IsNewAllTimeBestScore = true;
		}

		UpdateDailyBestScoreRollover(DateTime.Now, save);
		if(dailyBestScore < 0 || score > dailyBestScore)
		{
			dailyBestScore = score;
			save.SetInt(DailyBestScoreKey, score);
			Debug.LogFormat(this, "Recorded new daily best score of {0}", score);
			result.IsNewDailyBestScore = true;
		}
		return result;
	}

	private void UpdateDailyBestScoreRollover(DateTime localNow, Persistence.ISave save)
	{
		var dayIndex = DateUtils.GetDayIndex(localNow);
		// Holding the H key forces a rollover even on the same day.
		if(dailyBestScoreDay == dayIndex && !Input.GetKey(KeyCode.H))
			return;

		RolloverDailyBestScore(dayIndex, save);
	}

	/// <summary>
	/// Resets the daily best to -1 and stores the new day in memory and in the save.
	/// </summary>
	private void RolloverDailyBestScore(int day, Persistence.ISave save)
	{
		dailyBestScore = -1;
		save.SetInt(DailyBestScoreKey, -1);
		dailyBestScoreDay = day;
		save.SetInt(DailyBestScoreDayKey, day);
		Debug.LogFormat(this, "Daily best score expired, rolling over to day {0}", day);
	}

	public int DailyQuestDay { get { return dailyQuestDay; } }
	public Quest DailyQuest { get { return dailyQuest; } }
	public Quest MainlineQuest { get { return mainlineQuest; } }

	/// <summary>
	/// A stored day that is not today creates a fresh daily quest; on the same day the saved quest
	/// is loaded, and a new one is created only if loading fails. The analytics day passed to the
	/// pool counts days since the first run, not since release. The mainline quest is loaded at the
	/// saved campaign progress and advanced at once if its reward was already claimed.
	/// </summary>
	private void AwakeQuests(Persistence.ISave save)
	{
		var todayIndex = DateUtils.GetDayIndex(DateTime.Now);

		var analyticsDay = GetAnalyticsDay(DateTime.Now) - firstRunDay;

		dailyQuestDay = Persistence.GetInt(DailyQuestDayKey, -1);
		if(dailyQuestDay != todayIndex)
		{
			dailyQuestDay = todayIndex;
			save.SetInt(DailyQuestDayKey, todayIndex);
			dailyQuest = questPool.CreateNewDailyQuest(DailyQuestInstanceId, true, analyticsDay, save);
			Debug.LogFormat(this, "Daily quest has expired, re-rolled to '{0}'", dailyQuest);
		}
		else
		{
			dailyQuest = questPool.LoadDailyQuest(DailyQuestInstanceId, save);
			if(dailyQuest)
			{
				Debug.LogFormat(this, "Found current daily quest '{0}'", dailyQuest);
			}
			else
			{
				dailyQuest = questPool.CreateNewDailyQuest(DailyQuestInstanceId, false, analyticsDay, save);
				Debug.LogFormat(this, "Unable to load current daily quest, created new daily quest '{0}'", dailyQuest);
			}
		}

		campaignProgress = Mathf.Max(Persistence.GetInt(CampaignProgressKey, 0), 0);

		mainlineQuest = questPool.LoadMainlineQuest(MainlineQuestInstanceId, campaignProgress, save);
		if(mainlineQuest)
		{
			Debug.LogFormat(this, "Found mainline quest '{0}'", mainlineQuest);
			CheckForMainlineQuestRollover(save);
		}
		else
		{
			mainlineQuest = questPool.CreateNewMainlineQuest(MainlineQuestInstanceId, campaignProgress, save);
			Debug.LogFormat(this, "Unable to load mainline quest, created new mainline quest '{0}'", mainlineQuest);
		}
	}

	/// <summary>
	/// Seconds until the next local midnight: at 23:59:30 this returns 30.
	/// </summary>
	public int GetTimeLeftInDay(DateTime localNow)
	{
		var tomorrow = localNow.Date.AddDays(1);
		return (int)(tomorrow - localNow).TotalSeconds;
	}

	/// <summary>
	/// Reads the day once so the rollover check and the timer tick use the same local time. Holding
	/// H forces a new quest while doRollover is true.
	/// </summary>
	public void UpdateDailyQuestRollover(DateTime localNow, bool doRollover, Persistence.ISave save)
	{
		var dayIndex = DateUtils.GetDayIndex(localNow);
		if(doRollover)
		{
			if(dailyQuestDay != dayIndex || Input.GetKey(KeyCode.H))
			{
				RolloverDailyQuest(dayIndex, save);
			}
		}

		if(DailyTimerTicked != null)
			DailyTimerTicked(GetTimeLeftInDay(localNow));
	}

	private void RolloverDailyQuest(int day, Persistence.ISave save)
	{
		dailyQuestDay = day;
		save.SetInt(DailyQuestDayKey, day);
		dailyQuest = questPool.CreateNewDailyQuest(DailyQuestInstanceId, true, GetAnalyticsDay(DateTime.Now) - firstRunDay, save);
		Debug.LogFormat(this, "Daily quest has expired, re-rolled to '{0}'", dailyQuest);

		if(DailyQuestChanged != null)
			DailyQuestChanged(dailyQuest);
	}

	/// <summary>
	/// Advances the campaign only after the current quest's reward has been claimed, and returns
	/// whether it advanced.
	/// </summary>
	public bool CheckForMainlineQuestRollover(Persistence.ISave save)
	{
		if(!mainlineQuest.IsRewardClaimed)
		{
			return false;
		}
		RolloverMainlineQuest(save);
		return true;
	}

	/// <summary>
	/// Advances the campaign whether or not the current quest was finished.
	/// </summary>
	public void RecordMainlineQuestSkipped(Persistence.ISave save)
	{
		Debug.LogFormat(this, "Mainline quest skipped");
		RolloverMainlineQuest(save);
	}

	/// <summary>
	/// Increments and saves campaignProgress before asking the pool for a quest, so the new quest
	/// is built for the next step; the log shows the step as a one-based number.
	/// </summary>
	private void RolloverMainlineQuest(Persistence.ISave save)
	{
		campaignProgress++;
		save.SetInt(CampaignProgressKey, campaignProgress);
		mainlineQuest = questPool.CreateNewMainlineQuest(MainlineQuestInstanceId, campaignProgress, save);
		Debug.LogFormat(this, "Progressed to quest {0} of the campaign: '{1}'", campaignProgress+1, mainlineQuest);
		if(MainlineQuestChanged != null)
			MainlineQuestChanged(mainlineQuest);
	}

	public int CharactersOwned
	{
		get
		{
			var count = 0;
			for(var i=0; i<characterRecords.Count; i++)
			{
				var record = characterRecords[i];
				if(!record.IsOwned)
				{
					continue;
				}
				count++;
			}
			return count;
		}
	}

	public int GetExperienceToLevelUpCharacter(int levelIndex)
	{
		return experienceToLevelUpCharacter[Mathf.Clamp(levelIndex, 0, experienceToLevelUpCharacter.Length - 1)];
	}

	/// <summary>
	/// Creates one record per Shopdex character, in Shopdex order, which is why Shopdex must be
	/// registered before this runs.
	/// </summary>
	private void AwakeCharacters(Persistence.ISave save)
	{
		characterRecords = new List<CharacterRecord>();
		for(var i=0; i<Shopdex.Main.Characters.Length; i++)
		{
			var record = ScriptableObject.CreateInstance<CharacterRecord>();
			record.Bind(Shopdex.Main.Characters[i], save);
			characterRecords.Add(record);
		}

		characterCapMailSent = Persistence.GetBool(CharacterCapMailSentKey, false);
		CheckForCharacterCapMail(save);
	}
	
	/// <summary>
	/// Builds the character lookup on first use from characterRecords, so it must not be called
	/// before AwakeCharacters. Dictionary.Add throws if two records share a character. Returns null
	/// for a character that has no record.
	/// </summary>
	public CharacterRecord GetRecord(Character character)
	{
		if(characterRecordsByCharacter == null)
		{
			characterRecordsByCharacter = new Dictionary<Character, CharacterRecord>();
			for(var i=0; i<characterRecords.Count; i++)
			{
				var record = characterRecords[i];
				characterRecordsByCharacter.Add(record.Character, record);
			}
		}
		CharacterRecord found;
		characterRecordsByCharacter.TryGetValue(character, out found);
		return found;
	}

	/// <summary>
	/// Grants every recipe-only result that is not yet owned once each ingredient is either scanned
	/// or owned, and returns the characters granted in this call. Recipes with no result are
	/// skipped.
	/// </summary>
	public Character[] CheckForRecipeUnlocks(Persistence.ISave save)
	{
		var unlocked = new List<Character>();
		for(var i=0; i<Shopdex.Main.RecipeGroups.Length; i++)
		{
			var recipeGroup = Shopdex.Main.RecipeGroups[i];
			for(var j=0; j<recipeGroup.Recipes.Length; j++)
			{
				var recipe = recipeGroup.Recipes[j];
				if(recipe.Result == null)
				{
					continue;
				}
				if(recipe.Result.Availability != CharacterAvailabilities.RecipeOnly)
				{
					continue;
				}
				var resultRecord = GetRecord(recipe.Result);
				if(resultRecord.IsOwned)
				{
					continue;
				}

				var isAllIngredientsPresent = true;
				for(var k=0; k<recipe.Ingredients.Length; k++)
				{
					var ingredient = recipe.Ingredients[k];
					var ingredientRecord = GetRecord(ingredient);
					if(!ingredientRecord.IsScanned && !ingredientRecord.IsOwned)
					{
						isAllIngredientsPresent = false;
						break;
					}
				}
				if(isAllIngredientsPresent)
				{
					resultRecord.MakeOwned(save);
					unlocked.Add(recipe.Result);
				}
			}
		}

		return unlocked.ToArray();
	}

	public bool IsAnyCharacterOwned
	{
		get
		{
			for(var i=0; i<characterRecords.Count; i++)
			{
				var record = characterRecords[i];
				if(record.IsOwned)
				{
					return true;
				}
			}
			return false;
		}
	}

	public bool IsAnyCharacterExperienced
	{
		get
		{
			for(var i=0; i<characterRecords.Count; i++)
			{
				var record = characterRecords[i];
				// A record counts as experienced if it has a level above 0 or any experience.
				if(record.LevelIndex <= 0 && record.Experience <= 0)
				{
					continue;
				}
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Sends the cap mail at most once per profile: the sent flag is stored, and the first record
	/// found at its maximum level triggers the mail.
	/// </summary>
	public void CheckForCharacterCapMail(Persistence.ISave save)
	{
		if(characterCapMailSent)
		{
			return;
		}

		var isAnyCharacterAtCap = false;
		for(var i=0; i<characterRecords.Count; i++)
		{
			var record = characterRecords[i];
			if(record.LevelIndex < record.LevelIndexMax)
			{
				continue;
			}
			Debug.LogFormat(this, "{0} is at level cap.", record.Character);
			isAnyCharacterAtCap = true;
			break;
		}

		if(isAnyCharacterAtCap)
		{
			Debug.LogFormat(this, "Found character at cap, sending mail");
			RecieveMail(characterCapMail.Create());
			characterCapMailSent = true;
			save.SetBool(CharacterCapMailSentKey, characterCapMailSent);
		}
	}

	private void AwakeSlots(Persistence.ISave save)
	{
		isLevelBasedSlotUnlocked = Persistence.GetBool(IsLevelBasedSlotUnlockedKey, false);
		isPremiumSlotUnlocked = Persistence.GetBool(IsPremiumSlotUnlockedKey, false);

		CheckLevelBasedSlotUnlock(save);
	}

	/// <summary>
	/// Returns true only on the call that performs the unlock; once unlocked it returns false.
	/// </summary>
	private bool CheckLevelBasedSlotUnlock(Persistence.ISave save)
	{
		if(isLevelBasedSlotUnlocked)
		{
			return false;
		}
		if(accountLevelIndex >= levelBasedSlotLevelIndex)
		{
			isLevelBasedSlotUnlocked = true;
			save.SetBool(IsLevelBasedSlotUnlockedKey, isLevelBasedSlotUnlocked);
			Debug.LogFormat(this, "Unlocked level based slot");

			if(BonusSlotUnlocked != null)
				BonusSlotUnlocked();

			return true;
		}
		return false;
	}

	/// <summary>
	/// Calling again after the unlock does nothing and raises no event.
	/// </summary>
	public void RecordPremiumBonusSlotUnlocked(Persistence.ISave save)
	{
		if(isPremiumSlotUnlocked)
		{
			return;
		}
		isPremiumSlotUnlocked = true;
		save.SetBool(IsPremiumSlotUnlockedKey, isPremiumSlotUnlocked);
		Debug.LogFormat(this, "Unlocked premium slot");
		if(BonusSlotUnlocked != null)
			BonusSlotUnlocked();
	}

	/// <summary>
	/// Reads slots 0 to the stored count minus one; slots that are empty or fail to parse are
	/// skipped and logged, so list positions can differ from slot numbers until ConsumeMail
	/// rewrites the slots.
	/// </summary>
	protected void AwakeMail(Persistence.ISave save)
	{
		mails = new List<Mail>();
		var mailCount = Persistence.GetInt(MailCountKey, 0);
		for(var i=0; i<mailCount; i++)
		{
			var mail = ScriptableObject.CreateInstance<Mail>();
			var serialized = Persistence.GetString(string.Format(MailKeyFormat, i), string.Empty);
			if(string.IsNullOrEmpty(serialized))
			{
				Debug.LogWarningFormat(this, "Failed to load data for mail {0}", i);
				continue;
			}
			if(!mail.LoadSerialized(serialized))
			{
				Debug.LogWarningFormat(this, "Failed to load mail from data for mail {0}", i);
				continue;
			}
			mails.Add(mail);
		}
		Debug.LogFormat(this, "Loaded {0}/{1} expected mails", mails.Count, mailCount);
	}

	public int MailCount { get { return mails.Count; } }

	public Mail GetMail(int mailIndex)
	{
		return mails[mailIndex];
	}

	/// <summary>
	/// Removes the mail, pays any positive reward, and rewrites the remaining mails into slots 0 to
	/// n-1 with count n, closing the gap. ConsumedMail fires before the mail object is destroyed,
	/// so listeners must not keep a reference to it.
	/// </summary>
	public void ConsumeMail(Mail mail)
	{
		mails.Remove(mail);
		using(var save = Persistence.BeginSave())
		{
			if(mail.Content.Reward.Count > 0)
			{
				Gain(mail.Content.Reward, EconomyEvents.Mail, save);
			}

			for(var i=0; i<mails.Count; i++)
			{
				save.SetString(string.Format(MailKeyFormat, i), mails[i].GetSerialized());
			}
			save.SetInt(MailCountKey, mails.Count);
		}
		Debug.LogFormat(this, "Consumed mail {0} ({1} remaining)", mail, mails.Count);

		if(ConsumedMail != null)
			ConsumedMail(mail);

		DestroyImmediate(mail);
	}

	public void RecieveMail(Mail mail)
	{
		mails.Add(mail);
		using(var save = Persistence.BeginSave())
		{
			// The new mail takes the slot just past the stored count, which still counts mail that
			// failed to load, so no later mail's slot is written over.
			var slot = Persistence.GetInt(MailCountKey, 0);
			save.SetString(string.Format(MailKeyFormat, slot), mail.GetSerialized());
			save.SetInt(MailCountKey, slot + 1);
		}
		Debug.LogFormat(this, "Received mail {0} (total of {1})", mail, mails.Count);

		if(ReceivedMail != null)
			ReceivedMail();
	}

	/// <summary>
	/// Builds the result of a finished run inside one save batch. The score may be raised by the
	/// score boost, while account experience, coins and team experience come from the raw score.
	/// Snapshots are taken before any changes, between team and scan experience, and after each
	/// quest consumes the result, so the final After includes quest payouts.
	/// </summary>
	public PlayResult ConsumePlay(PlayRecord playRecord)
	{
		var playResult = new PlayResult();
		playResult.Record = playRecord;
		playResult.Before = GetPlayResultOperand();
		using(var save = Persistence.BeginSave())
		{
			var score = playRecord.Score;
			if(Singleton<Boosts>.Shared.GetState(BoostNames.MoreScore))
			{
				// Multiplies in long before dividing so large scores do not overflow: score 1000
				// with MoreScorePer100 at 150 gives 1500.
				score = (int)((long)score * Singleton<Boosts>.Shared.MoreScorePer100 / 100);
			}
			playResult.Score = score;
			playResult.ScoreResult = RecordScore(score, save);

			var accountExperienceGained = playRecord.Score * accountExperiencePerScore100 / 100;
			if(Singleton<Boosts>.Shared.GetState(BoostNames.MoreExperience))
			{
				accountExperienceGained = accountExperienceGained * Singleton<Boosts>.Shared.MoreExperiencePer100 / 100;
			}
			playResult.AccountExperienceGained = GainAccountExperience(accountExperienceGained, save);

			// Rounded up: a score of 101 at 0.5 coins per score gives 50.5, stored as 51.
			var coinsGained = Mathf.CeilToInt(playRecord.Score * coinsPerScore);
			if(Singleton<Boosts>.Shared.GetState(BoostNames.MoreCoins))
			{
				coinsGained = coinsGained * Singleton<Boosts>.Shared.MoreCoinsPer100 / 100;
			}
			playResult.CoinsGainedByScore = coinsGained;
			GainCoins(coinsGained, EconomyEvents.Play, save);

			var teamGained = new ExperienceGainResult[Singleton<Team>.Shared.MemberCount];
			for(var i=0; i<Singleton<Team>.Shared.MemberCount; i++)
			{
				var record = GetRecord(Singleton<Team>.Shared.GetMember(i));
				// Team members without a record leave a null entry in the result array.
				if(!record)
				{
					continue;
				}
				var experienceGained = playRecord.Score * accountExperiencePerScore100 / 100;
				if(Singleton<Boosts>.Shared.GetState(BoostNames.MoreExperience))
				{
					experienceGained = experienceGained * Singleton<Boosts>.Shared.MoreExperiencePer100 / 100;
				}
				teamGained[i] = record.ConsumeExperience(experienceGained, save);
			}

			playResult.TeamExperienceGained = teamGained;
			playResult.BeforeScanExperience = GetPlayResultOperand();
			var scanExperienceGained = new ExperienceGainResult[Singleton<Team>.Shared.MemberCount];
			for(var i=0; i<Singleton<Team>.Shared.MemberCount; i++)
			{
				var record = GetRecord(Singleton<Team>.Shared.GetMember(i));
				if(!record)
				{
					continue;
				}
				var scanExperience = 0;
				if(record.IsScanned)
				{
					// Only scanned characters gain this extra experience; others still pass
					// through ConsumeExperience with 0.
					scanExperience = playRecord.Score * scannedExperiencePerScore100 / 100;
				}
				scanExperienceGained[i] = record.ConsumeExperience(scanExperience, save);
			}
			playResult.TeamExperienceGainedByScan = scanExperienceGained;
			playResult.After = GetPlayResultOperand();

			playResult.DailyQuest = dailyQuest.ConsumePlayResult(playRecord, playResult, save);
			playResult.After = GetPlayResultOperand();

			playResult.MainlineQuest = mainlineQuest.ConsumePlayResult(playRecord, playResult, save);

			CheckForCharacterCapMail(save);

			playResult.After = GetPlayResultOperand();
		}

		Analytics.ReportPlayComplete(playResult);

		return playResult;
	}

	/// <summary>
	/// Captures currencies, account progress, each team member's level and experience, and both
	/// quest statuses; members without a record stay 0 in both arrays.
	/// </summary>
	public PlayResultOperand GetPlayResultOperand()
	{
		var teamLevelIndices = new int[Singleton<Team>.Shared.MemberCount];
		var teamExperiences = new int[Singleton<Team>.Shared.MemberCount];
		for(var i=0; i<Singleton<Team>.Shared.MemberCount; i++)
		{
			var record = GetRecord(Singleton<Team>.Shared.GetMember(i));
			if(!record)
			{
				continue;
			}
			teamLevelIndices[i] = record.LevelIndex;
			teamExperiences[i] = record.Experience;
		}

		return new PlayResultOperand
		{
			Coins = coins,
			Gems = gems,
			AccountLevelIndex = accountLevelIndex,
			AccountExperience = accountExperience,
			TeamLevelIndices = teamLevelIndices,
			TeamExperiences = teamExperiences,
			DailyQuest = dailyQuest.Status,
			MainlineQuest = mainlineQuest.Status,
		};
	}
}
