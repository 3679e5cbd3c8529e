/*
 * End-to-end tests for what follows a run: the results presentation, account and member levels,
 * letters, lives, and daily and mainline quests. Begin writes a save and restarts the game so that
 * both integer and string values are loaded. PlayRun plays a run by adding score directly and
 * declining the continue offer. CollectLetters then taps through the letters the results open. The
 * tests read the results either from the printed screen, from the Player singleton or from
 * PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Results, account and member levels, daily and mainline quests (issue 11).</summary>
public class ResultsJobsTests
{
	/// <summary>
	/// Starts with saved values; strings ("key=value", such as the team) need a second start to be
	/// read. Today's daily quest is a chain quest (no chains are made here) unless given.
	/// </summary>
	static string Begin(Dictionary<string, int> ints, params string[] strings)
	{
		// TryAdd marks today's daily quest as already chosen unless the caller gives a day. This
		// way no new quest is rolled at the restart.
		ints.TryAdd(Player.DailyQuestDayKey, DateUtils.GetDayIndex(DateTime.Now));
		string save = TestGame.Start(ints);
		// The default quest name is written before the caller's strings, so a
		// "Quest.Daily.PrefabName=..." string replaces it.
		PlayerPrefs.SetString("Quest.Daily.PrefabName", "DailyChain");
		foreach (KeyValuePair<string, int> pair in ints)
			PlayerPrefs.SetInt(pair.Key, pair.Value);
		foreach (string pair in strings)
			PlayerPrefs.SetString(pair.Split('=')[0], pair.Split('=')[1]);
		PlayerPrefs.Save();
		TestGame.Restart(save);
		return save;
	}

	static Dictionary<string, int> Saved(int coins, int gems, params (string key, int value)[] more)
	{
		// The veteran save with the given coins and gems is built first. Later pairs add keys or
		// overwrite its values.
		Dictionary<string, int> saved = TestGame.Veteran(coins, gems);
		foreach ((string key, int value) in more)
			saved[key] = value;
		return saved;
	}

	/// <summary>
	/// Plays a run from the title to its end: the score stands in for the chains of the run (J9),
	/// the continue offer is declined. Returns the screen the given seconds after the run ended.
	/// </summary>
	static string PlayRun(int score, bool team = false, float after = 15)
	{
		// On the results screen the play button of the post-game menu starts the next run.
		// Anywhere else the title's play button does.
		TestGame.Run(Singleton<MenuController>.Shared.KeyMenu.GetComponent<PostGameMenu>() ? "tap UI/PostGameMenu/primaryPhase/playButton" : "tap UI/TitleMenu/playButton");
		if (team)
			TestGame.Run("tap UI/TeamSelectionMenu/confirmButton");
		TestGame.Run("wait 5");
		// The score is added straight to the run after the five-second wait, not earned by chains.
		Singleton<Play>.Shared.AddScore(score);
		// The 70-second wait goes past the end of the run. Declining the continue offer then lets
		// the results begin.
		return TestGame.Run("wait 70", "tap UI/ContinueDialog/declineButton", "wait " + after, "show");
	}

	/// <summary>Collects each letter the results open, then lets the results finish.</summary>
	static string CollectLetters()
	{
		// The loop taps at most five letters and stops as soon as the key menu is no longer a mail
		// dialog.
		for (int i = 0; i < 5 && Singleton<MenuController>.Shared.KeyMenu.GetComponent<MailDialog>(); i++)
			TestGame.Run("tap UI/MailDialog/completeButton", "wait 3");
		return TestGame.Run("wait 1", "show");
	}

	static CharacterRecord Record(string name)
	{
		return Singleton<Player>.Shared.GetRecord(Shopdex.Main.GetCharacter(name));
	}

	/// <summary>
	/// This prefix builds apple's saved keys, for example "Character.apple.IsOwned".
	/// </summary>
	const string Apple = "Character.apple.";

	[Fact]
	public void J15_ResultsPresentScoreCoinsExperienceQuestsAndTheLetter()
	{
		Begin(Saved(500, 100, (Apple + "IsOwned", 1), (Apple + "IsScanned", 1), (Player.AccountExperienceKey, 90)), "Team.Selection=apple");
		string screen = PlayRun(1500, team: true, after: 9);
		// The presentation takes every touch: its play button shows but is not pressed until it ends.
		Assert.Contains("button UI/PostGameMenu/primaryPhase/playButton", screen);
		// A tap during the presentation leaves the post-game menu where it is.
		Assert.StartsWith("menu: PostGameMenu  stack: PostGameMenu\n", TestGame.Run("tap UI/PostGameMenu/primaryPhase/playButton", "show"));
		screen = TestGame.Run("wait 6", "show");
		Assert.Contains("menu: MailDialog", screen);
		Assert.Contains("Welcome to the kitchen!", screen);
		Player player = Singleton<Player>.Shared;
		// 150 coins by score, the first-play quest's 1000; one level gained: 2 gems.
		Assert.Equal((1650, 102, 1, 140), (player.Coins, player.Gems, player.AccountLevelIndex, player.AccountExperience));
		// 150 experience (two levels) plus the scanned bonus of 75.
		Assert.Equal((2, 95), (Record("apple").LevelIndex, Record("apple").Experience));
		// Both the all-time best and the daily best become 1500 after this first run.
		Assert.Equal(1500, PlayerPrefs.GetInt(Player.AllTimeBestScoreKey));
		Assert.Equal(1500, PlayerPrefs.GetInt(Player.DailyBestScoreKey));
		screen = CollectLetters();
		Assert.Contains("primaryPhase/scoreText: 1,500", screen);
		Assert.Contains("primaryPhase/coinsGainedText: 150", screen);
		Assert.Contains("mainlineQuestStatus/descriptionText: Unlock a Shopkin", screen);
		Assert.Contains("button UI/PostGameMenu/primaryPhase/playButton", screen);
		Assert.Equal(Game.States.PostPostGame, Singleton<Game>.Shared.State);
	}

	[Fact]
	public void J15_TouchesAnywhereSkipThePresentation()
	{
		Begin(Saved(500, 100, (Apple + "IsOwned", 1), (Apple + "IsScanned", 1), (Player.AccountExperienceKey, 90)), "Team.Selection=apple");
		PlayRun(1500, team: true, after: 0);
		float end = Time.unscaledTime;
		// Each drag starts and ends at the same point, so it acts as a touch. The loop gives up
		// after 10 seconds.
		while (!Singleton<MenuController>.Shared.KeyMenu.GetComponent<MailDialog>() && Time.unscaledTime < end + 10)
			TestGame.Run("drag 320 568 320 568");
		// Touches must bring the letter up within 5 seconds of the run's end.
		Assert.True(Time.unscaledTime < end + 5, "the presentation took " + (Time.unscaledTime - end) + " s");
		Assert.Contains("primaryPhase/scoreText: 1,500", CollectLetters());
	}

	[Fact]
	public void J16_PlayAgainSpendsALifeAndWithNoneLeftOpensTheNoLivesDialog()
	{
		Begin(Saved(0, 100, (Player.LivesKey, 2)));
		PlayRun(0);
		CollectLetters();
		Assert.Contains("lives 1", Host.Show());
		// Two saved lives drop to 1 after the first run and to 0 after the second.
		Assert.Contains("lives 0", PlayRun(0));
		CollectLetters();
		string screen = TestGame.Run("tap UI/PostGameMenu/primaryPhase/playButton", "show");
		Assert.Contains("menu: NoLivesDialog", screen);
		// With no lives left, the first life option costs 5 gems (100 becomes 95) and goes
		// straight into a run. The new life is spent at once, so the lives show 0.
		screen = TestGame.Run("tap UI/NoLivesDialog/lifeOptionButtons0", "wait 1", "show");
		Assert.Contains("menu: PlayMenu", screen);
		Assert.Contains("gems 95  lives 0", screen);
	}

	[Fact]
	public void J16_BackAndTheFooterButtonsLeaveTheResults()
	{
		Begin(Saved(0, 0));
		PlayRun(0, after: 1);
		// During the presentation the back key does nothing.
		Assert.Contains("menu: PostGameMenu", TestGame.Run("key Escape", "show"));
		TestGame.Run("wait 15");
		CollectLetters();
		Assert.Contains("menu: TitleMenu  stack: TitleMenu", TestGame.Run("tap UI/backButton", "show"));
		PlayRun(0);
		Assert.Contains("menu: BuyDialog  stack: TitleMenu > BuyDialog", TestGame.Run("tap UI/leftFooterButton", "show"));
		Assert.Contains("jarsPage/jarPanels0/buyButton", Host.Show());
		TestGame.Run("tap UI/backButton");
		PlayRun(0);
		Assert.Contains("menu: CollectionDialog  stack: TitleMenu > CollectionDialog", TestGame.Run("tap UI/rightFooterButton", "show"));
	}

	[Fact]
	public void J17_EachLevelGainedPaysItsRewardAndItsMailOnce()
	{
		string save = Begin(Saved(0, 0, (Player.AccountExperienceKey, 90)));
		PlayRun(5000);
		Assert.Contains("accountExperienceCounter/experienceBar/levelNumber: 3", CollectLetters());
		Player player = Singleton<Player>.Shared;
		// 90 + 500 experience: levels 2 and 3 (100 + 200), 290 towards the next; 2 gems a level.
		Assert.Equal((2, 290, 4), (player.AccountLevelIndex, player.AccountExperience, player.Gems));
		Assert.Equal(1, player.MailCount);
		Assert.Equal("You reached level 2!", player.GetMail(0).Content.Subject);
		TestGame.Restart(save);
		Assert.Equal(1, Singleton<Player>.Shared.MailCount);
		Assert.Contains("level 3", Host.Show());
	}

	[Fact]
	public void J17_ALevelReachedOfflinePaysItsRewardOnTheSavedGems()
	{
		TestGame.Start(Saved(0, 30, (Player.AccountExperienceKey, 150)));
		// 150 saved experience passes the 100 needed for level 2. At start the 30 saved gems
		// therefore become 32.
		Assert.Contains("gems 32  lives 5  level 2", Host.Show());
	}

	[Fact]
	public void J18_MemberReachesItsCapThenTheProfileRaisesItForCoins()
	{
		string save = Begin(Saved(0, 0, (Apple + "IsOwned", 1), (Apple + "LevelIndex", 8)), "Team.Selection=apple");
		PlayRun(5000, team: true);
		CollectLetters();
		// Saved at level index 8, apple rises one level to 9 and stops at the cap. The test
		// expects exactly one "Level cap reached" letter.
		Assert.Equal(9, Record("apple").LevelIndex);
		Assert.Equal(1, CapMails());
		TestGame.Restart(save);
		// The restart must not add a second cap letter.
		Assert.Equal(1, CapMails());
		// 500 coins by score and 1000 from the first-play quest.
		string screen = OpenProfile("apple");
		Assert.Contains("coins 1500", screen);
		Assert.Contains("text UI/ProfileDialog/raiseLevelCapCostNumber: 500", screen);
		// Raising the cap costs 500 coins (1500 becomes 1000) and lifts the maximum level index
		// from 9 to 14.
		screen = TestGame.Run("tap UI/ProfileDialog/raiseLevelCapButton", "show");
		Assert.Contains("coins 1000", screen);
		Assert.Contains("uncappedLevelProgress: 10/15", screen);
		Assert.Equal(14, Record("apple").LevelIndexMax);
	}

	[Fact]
	public void J18_AtTheCapTooFewCoinsOpenTheCoinsPage()
	{
		Begin(Saved(100, 0, (Apple + "IsOwned", 1), (Apple + "LevelIndex", 9)), "Team.Selection=apple");
		OpenProfile("apple");
		string screen = TestGame.Run("tap UI/ProfileDialog/raiseLevelCapButton", "show");
		Assert.Contains("menu: BuyDialog", screen);
		Assert.Contains("coinsPage/coinOptionButtons0", screen);
		// With 100 coins, less than the 500 needed, the tap opens the coins page instead. It
		// changes neither the cap nor the coins.
		Assert.Equal(9, Record("apple").LevelIndexMax);
		Assert.Equal(100, Singleton<Player>.Shared.Coins);
	}

	static int CapMails()
	{
		int count = 0;
		for (int i = 0; i < Singleton<Player>.Shared.MailCount; i++)
			count += Singleton<Player>.Shared.GetMail(i).Content.Subject == "Level cap reached" ? 1 : 0;
		return count;
	}

	static string OpenProfile(string character)
	{
		string screen = TestGame.Run("tap UI/rightFooterButton", "show");
		foreach (string line in screen.Split('\n'))
		{
			// The screen line for the character's button ends with "/" plus its name. Substring(7)
			// removes the 7-character "button " prefix so the rest can be tapped.
			if (line.StartsWith("button ") && line.EndsWith("/" + character))
				return TestGame.Run("tap " + line.Substring(7), "show");
		}
		// An empty string means the collection showed no button for that character.
		return "";
	}

	static readonly string[] DailyPool = { "DailyScore", "DailyChain", "DailyPlay", "DailyBubbles", "DailyJars" };

	[Fact]
	public void J24_ADailyQuestADayFromThePoolNeverThePreviousOne()
	{
		int today = DateUtils.GetDayIndex(DateTime.Now);
		foreach (string previous in DailyPool)
		{
			// Each pass saves yesterday as the quest day along with one quest from the pool. The
			// restart must then roll a different quest from the pool and store today as the quest
			// day.
			Begin(Saved(0, 0, (Player.DailyQuestDayKey, today - 1)), "Quest.Daily.PrefabName=" + previous);
			Quest quest = Singleton<Player>.Shared.DailyQuest;
			Assert.NotEqual(previous, quest.name);
			Assert.Contains(quest.name, DailyPool);
			Assert.Equal(today, PlayerPrefs.GetInt(Player.DailyQuestDayKey));
		}
		// The same day keeps the quest and its progress.
		Begin(Saved(0, 0, ("Quest.Daily.Progress", 1)));
		Assert.Equal(("DailyChain", 1), (Singleton<Player>.Shared.DailyQuest.name, Singleton<Player>.Shared.DailyQuest.Progress));
	}

	[Fact]
	public void J24_ARunCompletesTheDailyQuestItsRewardPaidOnce()
	{
		// Saved progress of 2 on the play quest means one more run completes it.
		Begin(Saved(0, 0, ("Quest.Daily.Progress", 2)), "Quest.Daily.PrefabName=DailyPlay");
		PlayRun(0);
		string screen = TestGame.Run("tap UI/MailDialog/completeButton", "wait 3", "show");
		Assert.Contains("Daily quest complete!", screen);
		// 1000 for the first-play quest, 200 for the daily one.
		Assert.Equal(1200, Singleton<Player>.Shared.Coins);
		Assert.Contains("dailyQuestStatus/progressBar/progressText: Complete!", CollectLetters());
		PlayRun(0);
		Assert.Contains("menu: PostGameMenu", CollectLetters());
		// The second run pays no more quest coins, and the reward stays marked as claimed.
		Assert.Equal(1200, Singleton<Player>.Shared.Coins);
		Assert.True(Singleton<Player>.Shared.DailyQuest.IsRewardClaimed);
	}

	[Fact]
	public void J24_JarsProgressTheDailyQuest()
	{
		Begin(Saved(5000, 0), "Quest.Daily.PrefabName=DailyJars");
		TestGame.Run("tap UI/leftFooterButton");
		Player player = Singleton<Player>.Shared;
		for (int jar = 1; jar <= 3; jar++)
		{
			int coins = player.Coins, owned = player.CharactersOwned;
			// Each jar is bought and opened from the first jar panel, and its dialog is then
			// closed.
			TestGame.Run("tap UI/BuyDialog/jarsPage/jarPanels0/buyButton", "wait 1", "tap UI/UnjarDialog/jar", "wait 3", "tap UI/UnjarDialog/panel/closeButton", "wait 2");
			// If the owned count did not change, the character was a duplicate and 50 coins come
			// back. For example, 5000 coins and a new character leave 4000.
			int duplicate = player.CharactersOwned == owned ? 50 : 0;
			// The test also expects an extra 300 coins on the second jar only.
			Assert.Equal(coins - 1000 + duplicate + (jar == 2 ? 300 : 0), player.Coins);
			Assert.Equal(jar, player.DailyQuest.Progress);
		}
	}

	[Fact]
	public void J25_TheNextMainlineQuestAfterAClaimAndSkipsForGems()
	{
		Begin(Saved(0, 25));
		PlayRun(0);
		string screen = CollectLetters();
		Assert.Contains("mainlineQuestStatus/descriptionText: Unlock a Shopkin", screen);
		// Skipping the mainline quest costs 10 gems: 25 becomes 15, and the next quest is shown.
		screen = TestGame.Run("tap UI/PostGameMenu/primaryPhase/mainlineSkipButton", "show");
		Assert.Contains("gems 15", screen);
		Assert.Contains("mainlineQuestStatus/descriptionText: Score 1500 points in a game", screen);
		// The last quest loops.
		TestGame.Run("tap UI/PostGameMenu/primaryPhase/mainlineSkipButton");
		// A second skip leaves 5 gems, campaign progress 3 and the last quest.
		Assert.Equal(("MainBigScore", 3, 5), (Singleton<Player>.Shared.MainlineQuest.name, PlayerPrefs.GetInt(Player.CampaignProgressKey), Singleton<Player>.Shared.Gems));
		screen = TestGame.Run("tap UI/PostGameMenu/primaryPhase/mainlineSkipButton", "show");
		// With 5 gems, fewer than the 10 a skip costs, the tap opens the gems page and the
		// campaign progress stays at 3.
		Assert.Contains("menu: BuyDialog", screen);
		Assert.Contains("gemsPage", screen);
		Assert.Equal(3, PlayerPrefs.GetInt(Player.CampaignProgressKey));
	}
}
