/*
 * Drives the game through tap, key, chain and wait commands to check team selection, slot
 * unlocking, boosts, life spending and life regrowth, reading results from the printed screen, the
 * shared singletons and PlayerPrefs. Saved values go in through TestGame.Veteran and StartOwning
 * before the game starts. Tests that change PlayerPrefs directly follow with TestGame.Restart on
 * the same save folder so the game reads them at start. Pick and TeamNames wrap the
 * slot-then-collection tap pair and the current member list, while RestartWithGrowth and
 * LivesFullScheduled set up and inspect life regrowth.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.iOS;
using Xunit;

public class TeamJobsTests
{
	/// <summary>
	/// A slot's path is this prefix plus the slot index, so slot 2 is memberViews2.
	/// </summary>
	const string Slots = "UI/TeamSelectionMenu/memberViews";
	/// <summary>
	/// A collection entry's path is this prefix plus the character id, as in the entries Pick taps.
	/// </summary>
	const string Collection = "UI/CollectionDialog/container/recipeGroupViewPrefab (ViewAll)/container/recipeViewPrefab(Clone)/container/";

	/// <summary>A veteran owning the named characters, with the given team saved.</summary>
	static string StartOwning(Dictionary<string, int> saved, string team, params string[] owned)
	{
		// Each owned id is stored as 1 under the key built from CharacterRecord.IsOwnedKeyFormat,
		// before the game starts.
		foreach (string id in owned)
			saved[string.Format(CharacterRecord.IsOwnedKeyFormat, id)] = 1;
		string save = TestGame.Start(saved);
		// A null team skips the restart; otherwise the team string is saved and the game restarted
		// so it starts with that team.
		if (team != null)
		{
			PlayerPrefs.SetString("Team.Selection", team);
			PlayerPrefs.Save();
			TestGame.Restart(save);
		}
		return save;
	}

	static string TeamNames()
	{
		// Names joined in team order, such as apple,berry, so a swap shows up in a single string
		// comparison.
		return string.Join(",", Singleton<Team>.Shared.GetMembers().Select(c => c.name));
	}

	static string Pick(int slot, string character)
	{
		// Opens the slot's collection, taps the character and returns the joined output of both
		// commands.
		return TestGame.Run("tap " + Slots + slot + "/replaceButton", "tap " + Collection + character);
	}

	[Fact]
	public void J04_PlayShowsTeamSelectionOrStartsTheRunWhenNoCharacterIsOwned()
	{
		StartOwning(TestGame.Veteran(), null, "apple");
		TestGame.Run("tap UI/TitleMenu/playButton");
		Assert.Contains("menu: TeamSelectionMenu", Host.Show());
		// Owning a character leads to team selection without spending a life, so all five remain.
		Assert.Equal(Game.States.SelectingTeam, Singleton<Game>.Shared.State);
		Assert.Equal(5, Singleton<Player>.Shared.Lives);

		// With no character owned, play skips team selection and starts the run at once, spending
		// a life: 5 becomes 4 and the regrowth timer starts at 20m, allowing for a second already
		// elapsed.
		TestGame.Start(TestGame.Veteran());
		TestGame.Run("tap UI/TitleMenu/playButton");
		string screen = Host.Show();
		Assert.Contains("menu: PlayMenu", screen);
		Assert.Contains("lives 4", screen);
		Assert.Matches(@"lifeCounter/growthTimerText: (19m 5\ds|20m 00s)", screen);
		Assert.Equal(Play.States.Running, Singleton<Play>.Shared.State);
	}

	[Fact]
	public void J05_ASlotPickAddsReplacesOrSwapsAndTheTeamIsSavedAndReadBack()
	{
		string save = StartOwning(TestGame.Veteran(), null, "apple", "berry", "cookie");
		TestGame.Run("tap UI/TitleMenu/playButton", "tap " + Slots + "0/replaceButton");
		Assert.Contains("menu: CollectionDialog  stack: TeamSelectionMenu > CollectionDialog", Host.Show());
		TestGame.Run("tap " + Collection + "apple");
		Pick(1, "berry");
		Assert.Equal("apple,berry", TeamNames());
		// Berry already sits in slot 1, so picking it for slot 0 swaps the two: apple,berry
		// becomes berry,apple.
		Pick(0, "berry");
		Assert.Equal("berry,apple", TeamNames());
		// Cookie is not on the team, so it replaces apple in slot 1.
		Pick(1, "cookie");
		Assert.Equal("berry,cookie", TeamNames());
		// An unowned pick changes nothing and leaves the collection open.
		Pick(1, "donut");
		Assert.Contains("menu: CollectionDialog", Host.Show());
		Assert.Equal("berry,cookie", TeamNames());
		Assert.Equal("berry,cookie", PlayerPrefs.GetString("Team.Selection"));

		TestGame.Restart(save);
		TestGame.Run("tap UI/TitleMenu/playButton");
		string screen = Host.Show();
		Assert.Contains(Slots + "0/displayNameText: Berry Bloom", screen);
		Assert.Contains(Slots + "1/displayNameText: Cookie Crumb", screen);
	}

	[Fact]
	public void J05_ATeamSavedWithAnUnownedOrUnknownCharacterIsReadBackWithoutIt()
	{
		// Donut is not owned and nobody is unknown, so both are dropped, and the filtered list is
		// written back to Team.Selection.
		StartOwning(TestGame.Veteran(), "apple,donut,nobody,berry", "apple", "berry");
		Assert.Equal("apple,berry", TeamNames());
		Assert.Equal("apple,berry", PlayerPrefs.GetString("Team.Selection"));
	}

	[Fact]
	public void J06_TheLevelSlotOpensAtItsLevelAndThePremiumSlotIsBoughtWithGems()
	{
		Dictionary<string, int> saved = TestGame.Veteran(gems: 100);
		// Account level index 3 gives a member limit of 3: slots 0 to 2 open, slot 3 locked, and
		// slot 4 offered for gems.
		saved[Player.AccountLevelIndexKey] = 3;
		string save = StartOwning(saved, null, "apple");
		TestGame.Run("tap UI/TitleMenu/playButton");
		string screen = Host.Show();
		Assert.Contains(Slots + "2/replaceButton", screen);
		Assert.DoesNotContain(Slots + "3/replaceButton", screen);
		Assert.Contains(Slots + "4/buyContent/buyButton", screen);
		Assert.Equal(3, Singleton<Team>.Shared.MemberLimit);

		PlayerPrefs.SetInt(Player.AccountLevelIndexKey, 4);
		PlayerPrefs.Save();
		TestGame.Restart(save);
		TestGame.Run("tap UI/TitleMenu/playButton");
		Assert.Contains(Slots + "3/replaceButton", Host.Show());
		Assert.Equal(4, Singleton<Team>.Shared.MemberLimit);

		// The premium slot costs 50 gems here: 100 leaves 50, the limit becomes 5 and the unlock
		// flag is saved as 1.
		TestGame.Run("tap " + Slots + "4/buyContent/buyButton");
		screen = Host.Show();
		Assert.Contains("gems 50", screen);
		Assert.Contains(Slots + "4/replaceButton", screen);
		Assert.Equal(5, Singleton<Team>.Shared.MemberLimit);
		Assert.Equal(1, PlayerPrefs.GetInt(Player.IsPremiumSlotUnlockedKey));
	}

	[Fact]
	public void J06_ThePremiumSlotWithTooFewGemsOpensTheGemsPage()
	{
		// 49 gems, one short of the 50-gem price, opens the buy dialog on its gems page over team
		// selection, spends nothing and leaves the slot locked.
		StartOwning(TestGame.Veteran(gems: 49), null, "apple");
		TestGame.Run("tap UI/TitleMenu/playButton", "tap " + Slots + "4/buyContent/buyButton");
		string screen = Host.Show();
		Assert.Contains("menu: BuyDialog  stack: TeamSelectionMenu > BuyDialog", screen);
		Assert.Contains("button UI/BuyDialog/gemsPage/gemOptionButtons0", screen);
		Assert.Contains("gems 49", screen);
		Assert.False(Singleton<Player>.Shared.IsPremiumSlotUnlocked);
	}

	[Fact]
	public void J07_BoostsEnableWhileCoinsCoverThemAndConfirmSpendsTheirCost()
	{
		StartOwning(TestGame.Veteran(coins: 900), "apple", "apple");
		Boosts boosts = Singleton<Boosts>.Shared;
		string toggles = "UI/TeamSelectionMenu/boostToggles";
		// Toggles 0 and 3 together cost 800 of the 900 coins.
		TestGame.Run("tap UI/TitleMenu/playButton", "tap " + toggles + "0/button", "tap " + toggles + "3/button");
		Assert.Equal(800, boosts.TotalCost);
		// The screen tells a boost that is on from one that is off.
		string looks = Host.Show();
		Assert.Contains("look " + toggles + "0/costText: BoostOn", looks);
		Assert.DoesNotContain("look " + toggles + "1/costText", looks);
		// 100 coins left over do not cover a third boost: it stays off and its cost flashes.
		TextMeshProUGUI cost = Host.Find(toggles + "1/costText").GetComponent<TextMeshProUGUI>();
		Color before = cost.color;
		TestGame.Run("tap " + toggles + "1/button");
		Assert.False(boosts.GetState(BoostNames.MoreCoins));
		Assert.NotEqual(before, cost.color);
		// Turning one off frees its coins for another.
		TestGame.Run("tap " + toggles + "0/button", "tap " + toggles + "1/button");
		Assert.True(boosts.GetState(BoostNames.MoreCoins));
		Assert.DoesNotContain("look " + toggles + "0/costText", Host.Show());
		// The total is back to 800 while coins still read 900, so boosts are not paid until
		// confirm.
		Assert.Equal(800, boosts.TotalCost);
		Assert.Contains("coins 900", Host.Show());

		// Confirm pays the total, 900 minus 800 leaving 100, and saves it; toggle 1 is MoreCoins,
		// so toggle 3 is MoreTime, which lifts the run clock from 60.0 to 70.0.
		TestGame.Run("tap UI/TeamSelectionMenu/confirmButton");
		string screen = Host.Show();
		Assert.Contains("coins 100", screen);
		Assert.Contains("run: score 0  time 70.0", screen);
		Assert.True(boosts.GetState(BoostNames.MoreTime) && boosts.GetState(BoostNames.MoreCoins));
		Assert.Equal(100, PlayerPrefs.GetInt(Player.CoinsKey));
	}

	[Fact]
	public void J07_LeavingTeamSelectionClearsTheBoostsUnpaid()
	{
		StartOwning(TestGame.Veteran(coins: 500), "apple", "apple");
		// Toggle 5 is MoreAssists; going back to the title turns it off, so the confirmed run
		// charges nothing and keeps the plain 60.0 clock.
		TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/TeamSelectionMenu/boostToggles5/button", "tap UI/backButton");
		Assert.Contains("menu: TitleMenu", Host.Show());
		Assert.False(Singleton<Boosts>.Shared.GetState(BoostNames.MoreAssists));
		TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/TeamSelectionMenu/confirmButton");
		Assert.Contains("coins 500", Host.Show());
		Assert.Contains("time 60.0", Host.Show());
	}

	[Fact]
	public void J08_ALifeIsSpentWhenTheRunStartsAndWithNoneThePlayerStaysAtTheTitle()
	{
		Dictionary<string, int> saved = TestGame.Veteran(gems: 100);
		// With no lives, play opens the no-lives dialog over the title instead of team selection,
		// and escape returns with the run still not ready.
		saved[Player.LivesKey] = 0;
		StartOwning(saved, "apple", "apple");
		TestGame.Run("tap UI/TitleMenu/playButton");
		Assert.Contains("menu: NoLivesDialog  stack: TitleMenu > NoLivesDialog", Host.Show());
		TestGame.Run("key Escape");
		string screen = Host.Show();
		Assert.Contains("menu: TitleMenu", screen);
		Assert.Equal(Play.States.NotReady, Singleton<Play>.Shared.State);

		// A life bought there leads on to team selection; confirming spends it and starts the run.
		TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/NoLivesDialog/lifeOptionButtons0");
		Assert.Contains("menu: TeamSelectionMenu", Host.Show());
		// Confirming spends the bought life, leaving 0 saved, and marks the player as having run
		// out of lives.
		TestGame.Run("tap UI/TeamSelectionMenu/confirmButton");
		screen = Host.Show();
		Assert.Contains("lives 0", screen);
		Assert.Contains("button UI/PlayMenu/assistTeamMemberViews0/button", screen);
		Assert.Equal(0, PlayerPrefs.GetInt(Player.LivesKey));
		Assert.True(Singleton<Player>.Shared.HasEverRunOutOfLives);
	}

	/// <summary>Restarts on the save with these lives and this saved growth start.</summary>
	static void RestartWithGrowth(string save, int lives, DateTime start)
	{
		// The start is written in the game's date format with the invariant culture, then the
		// restart reads both values.
		PlayerPrefs.SetInt(Player.LivesKey, lives);
		PlayerPrefs.SetString(Player.LifeNaturalGrowthStartKey, start.ToString(Persistence.AnRFCDateFormat, CultureInfo.InvariantCulture));
		PlayerPrefs.Save();
		TestGame.Restart(save);
	}

	static bool LivesFullScheduled()
	{
		return NotificationServices.scheduledLocalNotifications.Any(n => n.alertBody.Contains("lives are full"));
	}

	[Fact]
	public void J30_LivesRegrowOnePerPeriodUpToTheCapAcrossARestartAndWhileRunning()
	{
		// 2500 s ago with 2 lives: 2500 / 1200 gives two lives and 100 s into the third period, so
		// the timer reads about 18m 20s; the pattern allows for seconds elapsed since.
		DateTime start = DateTime.UtcNow.AddSeconds(-2500);
		RestartWithGrowth(TestGame.Start(TestGame.Veteran()), 2, start);
		// Two periods of 1200 s passed while away: two lives, 100 s into the third period.
		string screen = Host.Show();
		Assert.Contains("lives 4", screen);
		Assert.Contains("text UI/lifeCounter/livesText: 4", screen);
		Assert.Matches(@"growthTimerText: 18m [12]\ds", screen);
		LocalNotification full = NotificationServices.scheduledLocalNotifications.Single(n => n.alertBody.Contains("lives are full"));
		// One more period, three in all from the start, reaches 5 lives, so the full notification
		// fires at the start plus 3600 s, within a second.
		Assert.InRange((full.fireDate.ToUniversalTime() - start.AddSeconds(3600)).TotalSeconds, -1, 1);

		// The next period ends while the game runs: the last life grows, the counter shows it full.
		using (Persistence.ISave s = Persistence.BeginSave())
			Singleton<Player>.Shared.ChangeLifeNaturalGrowthStart(DateTime.UtcNow.AddSeconds(-1201), s);
		TestGame.Run("wait 2");
		screen = Host.Show();
		Assert.Contains("text UI/lifeCounter/livesText: 5", screen);
		Assert.Contains("text UI/lifeCounter/growthTimerText: Full", screen);
		Assert.False(LivesFullScheduled());
	}

	[Fact]
	public void J30_GrowthStopsAtTheCapAndAClockSetBackRestartsIt()
	{
		string save = TestGame.Start(TestGame.Veteran());
		// Three days of growth far exceeds the four missing lives, so lives stop at 5 and the
		// saved start becomes a year-9999 value with no notification.
		RestartWithGrowth(save, 1, DateTime.UtcNow.AddDays(-3));
		Assert.Contains("text UI/lifeCounter/livesText: 5", Host.Show());
		Assert.StartsWith("9999-", PlayerPrefs.GetString(Player.LifeNaturalGrowthStartKey));
		Assert.False(LivesFullScheduled());

		// A saved start later than now: no lives, growth begins again from now.
		RestartWithGrowth(save, 3, DateTime.UtcNow.AddHours(5));
		string screen = Host.Show();
		Assert.Contains("text UI/lifeCounter/livesText: 3", screen);
		Assert.Matches(@"growthTimerText: (19m 5\ds|20m 00s)", screen);
		Assert.True(LivesFullScheduled());
	}
}
