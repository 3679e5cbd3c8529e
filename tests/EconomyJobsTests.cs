/*
 * Covers the shop economy end to end. That takes in buying and opening jars, duplicate payouts and
 * the unowned weighting, and the footer that jostles. It also covers gem trades for coins and
 * lives, store purchases and watched ads. Each test seeds a save with TestGame.Veteran and runs
 * text commands. It then checks the Host.Show dump for the top menu and the coins, gems and lives
 * line. Static switches (a Market.PurchaseCompleted handler,
 * StandardPurchasingModule.ApprovePurchases and Console.Out) are set inside try blocks and undone
 * in finally, so a failed assertion does not leave them set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class EconomyJobsTests
{
	/// <summary>Notes the time scale and music volume when the ad stand-in prints that its ad is on screen.</summary>
	class AdWatcher : StringWriter
	{
		/// <summary>
		/// Stays empty if the line never comes.
		/// </summary>
		public string Seen = "";
		public override void WriteLine(string value)
		{
			// Only the exact line "ad shown" is matched; this override never calls the base
			// writer, so no line is kept.
			if (value == "ad shown")
				Seen = "timeScale " + Time.timeScale + " music " + Host.Find("SoundPlayer").GetComponent<AudioSource>().volume;
		}
	}

	static bool Jostles()
	{
		// The footer counts as jostling while its notification object is active.
		return Host.Find("UI/leftFooterButton/buyJarsJostler/notification").activeSelf;
	}

	[Fact]
	public void J19_ABoughtJarOpensOnATapAndItsNewCharacterBecomesOwned()
	{
		// 1500 coins against jar 0's cost of 1,000.
		TestGame.Start(TestGame.Veteran(coins: 1500));
		TestGame.Run("tap UI/leftFooterButton");
		string page = Host.Show();
		Assert.Contains("text UI/BuyDialog/jarsPage/jarPanels0/costStatus/number: 1,000", page);
		Assert.Contains("text UI/BuyDialog/jarsPage/jarPanels0/progressText: 0/4", page);
		Assert.Contains("text UI/BuyDialog/jarsPage/jarPanels1/progressText: 0/7", page);

		TestGame.Run("tap UI/BuyDialog/jarsPage/jarPanels0/buyButton");
		string shut = Host.Show();
		Assert.Contains("menu: UnjarDialog", shut);
		// The coins are taken at purchase, 1500 - 1000 = 500, while the jar is still closed and
		// shows no panel.
		Assert.Contains("coins 500", shut);
		Assert.DoesNotContain("UI/UnjarDialog/panel", shut);

		TestGame.Run("tap UI/UnjarDialog/jar", "wait 3");
		string opened = Host.Show();
		Assert.Contains("text UI/UnjarDialog/panel/messageText: New friend!", opened);
		// Opening costs nothing more.
		Assert.Contains("coins 500", opened);
		TestGame.Run("tap UI/UnjarDialog/panel/closeButton", "wait 1");
		string after = Host.Show();
		Assert.Contains("menu: BuyDialog", after);
		// The new owned character moves jar 0's progress from 0/4 to 1/4.
		Assert.Contains("progressText: 1/4", after);
	}

	[Fact]
	public void J19_DuplicatesPayTheirRarityCoinsAndRaiseTheWeightTowardTheUnownedUntilANewOne()
	{
		Dictionary<string, int> saved = TestGame.Veteran(coins: 1000, gems: 90);
		foreach (string id in new[] { "apple", "berry", "cookie", "donut", "eclair", "fig", "grape" })
			saved["Character." + id + ".IsOwned"] = 1;
		// With 5 jars since the last unlock saved, the market reports a weighting of 8 below.
		saved[Market.JarsSinceLastUnlockKey] = 5;
		string save = TestGame.Start(saved);
		// Today's daily quest is rolled at random: pin one that two jars do not pay for.
		PlayerPrefs.SetString(Quest.GetKeyForInstanceId(Quest.PrefabNameFormat, Player.DailyQuestInstanceId), "DailyPlay");
		PlayerPrefs.Save();
		// Restarting from the same save makes the game read the pinned quest.
		TestGame.Restart(save);
		Market market = Singleton<Market>.Shared;
		Assert.Equal(8, market.NotOwnedUnjarWeighting);

		TestGame.Run("tap UI/leftFooterButton", "tap UI/BuyDialog/jarsPage/jarPanels0/buyButton", "tap UI/UnjarDialog/jar", "wait 3");
		string duplicate = Host.Show();
		Assert.Contains("Already in your team", duplicate);
		// 1000 coins minus the 1000-coin jar plus the duplicate's 50 leaves 50; gems are
		// untouched.
		Assert.Contains("coins 50  gems 90", duplicate);
		// One duplicate raises the weighting by one, from 8 to 9.
		Assert.Equal(9, market.NotOwnedUnjarWeighting);
		// Its coins have flown: a second close while the dialog waits to hide flies none again.
		TestGame.Run("tap UI/UnjarDialog/panel/closeButton", "wait 1.7", "tap UI/UnjarDialog/panel/closeButton");
		Assert.Null(Host.Find("UI/CoinStorm(Clone)"));
		TestGame.Run("wait 3");
		TestGame.Restart(save);
		// The raised weighting was saved: it is still 9 after a restart.
		Assert.Equal(9, Singleton<Market>.Shared.NotOwnedUnjarWeighting);

		// Of the epic jar's characters only honey is not owned: sundae comes only from its recipe, so the
		// panel does not count it and the jar gives honey, paid in gems.
		TestGame.Run("tap UI/leftFooterButton");
		Assert.Contains("text UI/BuyDialog/jarsPage/jarPanels2/progressText: 3/4", Host.Show());
		TestGame.Run("tap UI/BuyDialog/jarsPage/jarPanels2/buyButton", "tap UI/UnjarDialog/jar", "wait 3");
		string fresh = Host.Show();
		Assert.Contains("text UI/UnjarDialog/panel/nameText: Honey Hex", fresh);
		Assert.Contains("New friend!", fresh);
		// The epic jar took all 90 gems, and a new character drops the weighting to 3.
		Assert.Contains("coins 50  gems 0", fresh);
		Assert.Equal(3, Singleton<Market>.Shared.NotOwnedUnjarWeighting);
	}

	[Fact]
	public void J19_TheJarsFooterJostlesWhileAJarIsAffordableAndAShortBuyTurnsToThatCurrency()
	{
		// 999 coins is one short of jar 0, but 30 gems cover jar panel 1, so the footer jostles
		// from the start.
		TestGame.Start(TestGame.Veteran(coins: 999, gems: 30));
		Assert.True(Jostles());
		TestGame.Run("tap UI/leftFooterButton", "tap UI/BuyDialog/jarsPage/jarPanels0/buyButton");
		string shortOfCoins = Host.Show();
		Assert.Contains("menu: BuyDialog", shortOfCoins);
		// A jar the player cannot afford turns the buy dialog to its coins page instead of opening
		// a jar.
		Assert.Contains("UI/BuyDialog/coinsPage/coinOptionButtons0", shortOfCoins);
		Assert.Contains("coins 999  gems 30", shortOfCoins);

		TestGame.Run("tap UI/BuyDialog/jarsTabButton", "tap UI/BuyDialog/jarsPage/jarPanels1/buyButton", "tap UI/UnjarDialog/jar", "wait 3",
			"tap UI/UnjarDialog/panel/closeButton", "wait 1", "tap UI/backButton", "wait 1");
		string title = Host.Show();
		Assert.Contains("menu: TitleMenu", title);
		// Jar 1 took all 30 gems; with 999 coins and no gems nothing is affordable, so the
		// jostling stops.
		Assert.Contains("gems 0", title);
		Assert.False(Jostles());
	}

	[Fact]
	public void J27_GemsBuyCoinsAndLivesAndTooFewGemsOpenTheGemsPage()
	{
		TestGame.Start(TestGame.Veteran(coins: 0, gems: 35));
		// Coin option 0 trades 10 gems for 500 coins: gems go from 35 to 25 and coins from 0 to
		// 500.
		TestGame.Run("tap UI/coinCounter", "tap UI/BuyDialog/coinsPage/coinOptionButtons0", "tap UI/backButton", "wait 1");
		Assert.Contains("coins 500  gems 25  lives 5", Host.Show());

		// Life option 1 trades 20 gems for 5 lives: gems go from 25 to 5 and lives from 5 to 10.
		TestGame.Run("tap UI/lifeCounter/buyButton", "tap UI/NoLivesDialog/lifeOptionButtons1", "wait 1");
		string lives = Host.Show();
		Assert.Contains("menu: TitleMenu", lives);
		Assert.Contains("coins 500  gems 5  lives 10", lives);

		// A second try with 5 gems falls short and opens the gems page instead.
		TestGame.Run("tap UI/lifeCounter/buyButton", "tap UI/NoLivesDialog/lifeOptionButtons1");
		string shortOfGems = Host.Show();
		Assert.Contains("menu: BuyDialog", shortOfGems);
		Assert.Contains("button UI/BuyDialog/gemsPage/gemOptionButtons0", shortOfGems);
		Assert.Contains("gems 5  lives 10", shortOfGems);
	}

	[Fact]
	public void J28_AGemPackWaitsOnTheStoreWhichDeclinesSoNoGemsAreAdded()
	{
		// Subscribed before the start, so ahead of the pending dialog, which hides itself on the answer.
		string key = null;
		// Records which dialog is on top when the store answers.
		Market.PurchaseCompletedDelegate seen = reason => key = Singleton<MenuController>.Shared.KeyMenu.name;
		Market.PurchaseCompleted += seen;
		try
		{
			TestGame.Start(TestGame.Veteran(gems: 5));
			// Option 1 is the gems110 pack, which the store declines unless approvals are switched
			// on.
			Assert.Contains("purchase declined: gems110", TestGame.Printed("tap UI/gemCounter", "tap UI/BuyDialog/gemsPage/gemOptionButtons1"));
		}
		finally
		{
			// The handler is static, so it is removed even if an assertion above fails.
			Market.PurchaseCompleted -= seen;
		}
		Assert.Equal("PendingPurchaseDialog", key);
		string declined = Host.Show();
		Assert.Contains("menu: BuyDialog", declined);
		Assert.Contains("gems 5", declined);
		// The market keeps the last failure reason.
		Assert.Equal(PurchaseFailureReason.PaymentDeclined, Singleton<Market>.Shared.PurchaseFailureReason);
	}

	[Fact]
	public void J28_AnApprovedPurchaseCreditsThePacksGems()
	{
		TestGame.Start(TestGame.Veteran(gems: 5));
		// Set after Start, so start-up runs with the declining store.
		StandardPurchasingModule.ApprovePurchases = true;
		try
		{
			TestGame.Run("tap UI/gemCounter", "tap UI/BuyDialog/gemsPage/gemOptionButtons1");
		}
		finally
		{
			// Reset so later tests get declines again.
			StandardPurchasingModule.ApprovePurchases = false;
		}
		string bought = Host.Show();
		Assert.Contains("menu: BuyDialog", bought);
		// 5 gems plus the pack's 110 gives 115.
		Assert.Contains("gems 115", bought);
	}

	[Fact]
	public void J28_AStoreInACurrencyOfLargeNumbersOffersEveryPack()
	{
		// Store prices come from the given data; these are whole numbers far above the usual
		// amounts.
		TestGame.Start(TestGame.Veteran(gems: 5), data: TestGame.DataPricedAt("{\"gems_small\": 15000, \"gems_medium\": 75000, \"gems_large\": 299000}"));
		// The large pack is still offered, with its price as given.
		Assert.Contains("600 gems for $299000", TestGame.Run("tap UI/gemCounter", "show"));
		Assert.Contains("purchase declined: gems110", TestGame.Printed("tap UI/BuyDialog/gemsPage/gemOptionButtons1"));
	}

	[Fact]
	public void J29_AWatchedAdGivesALifeOnceWithTimeAndMusicHeldWhileItShows()
	{
		Dictionary<string, int> saved = TestGame.Veteran(gems: 20);
		// With no lives, the life counter opens the no-lives dialog, which offers the ad.
		saved[Player.LivesKey] = 0;
		TestGame.Start(saved);
		TestGame.Run("tap UI/lifeCounter/buyButton");
		Assert.Contains("button UI/NoLivesDialog/adButton", Host.Show());

		TextWriter output = Console.Out;
		AdWatcher watcher = new AdWatcher();
		// The watcher takes console output only while the ad plays; finally puts the old writer
		// back.
		Console.SetOut(watcher);
		try
		{
			TestGame.Run("tap UI/NoLivesDialog/adButton");
		}
		finally
		{
			Console.SetOut(output);
		}
		// While the ad was on screen, time was paused and the music was turned down to 0.05.
		Assert.Equal("timeScale 0 music 0.05", watcher.Seen);
		// Afterwards time runs at normal speed again.
		Assert.Equal(1f, Time.timeScale);
		string watched = Host.Show();
		Assert.Contains("menu: TitleMenu", watched);
		Assert.Contains("lives 1", watched);

		// A fresh ad is ready after its refetch, but one was watched since the last life.
		TestGame.Run("wait 4", "tap UI/lifeCounter/buyButton");
		Assert.DoesNotContain("adButton", Host.Show());
		// After lives are bought with gems, the ad is offered again.
		TestGame.Run("tap UI/NoLivesDialog/lifeOptionButtons1", "wait 1", "tap UI/lifeCounter/buyButton");
		Assert.Contains("button UI/NoLivesDialog/adButton", Host.Show());
	}
}
