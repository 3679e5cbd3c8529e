/*
 * End-to-end tests for the menus: dialog stacking and closing, the counters opening the shop,
 * inbox letters, settings, pages opened from settings, reminder notifications and analytics
 * events. Each test starts a game from saved values with TestGame.Start, drives it with scripted
 * taps, keys and waits, and then checks either the text screen that Host.Show prints or the Player
 * singleton. TestGame.Restart reloads the same save, so a second round of checks shows what was
 * persisted. The tests share static game state, such as Debug.isDebugBuild, so any test that
 * changes it must put it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.iOS;
using Xunit;

public class MenuJobsTests
{
	/// <summary>
	/// Returns the scheduled local notifications whose userInfo "InternalId" entry equals the given
	/// id, so each test can check one kind of reminder on its own.
	/// </summary>
	static List<LocalNotification> Scheduled(string id)
	{
		return NotificationServices.scheduledLocalNotifications.Where(n => id.Equals(n.userInfo["InternalId"])).ToList();
	}

	[Fact]
	public void J02_DialogsStackAndBackFadeOrEscapeCloseTheKeyMenuWithItsSharedElements()
	{
		TestGame.Start(TestGame.Veteran());
		// A dialog opened from the title shows the back button and hides the coin counter and the
		// left footer.
		TestGame.Run("tap UI/TitleMenu/settingsButton");
		string screen = Host.Show();
		Assert.Contains("menu: SettingsDialog  stack: TitleMenu > SettingsDialog", screen);
		Assert.Contains("button UI/backButton", screen);
		Assert.DoesNotContain("button UI/coinCounter", screen);
		Assert.DoesNotContain("leftFooterButton", screen);

		// The test closes dialogs three ways: the back button closes settings, and tapping the
		// fade closes the inbox. Both return to a stack holding only the title, where the back
		// button is gone.
		TestGame.Run("tap UI/backButton", "tap UI/TitleMenu/inboxButton", "tap UI/dialogFade");
		screen = Host.Show();
		Assert.Contains("menu: TitleMenu  stack: TitleMenu\n", screen);
		Assert.DoesNotContain("button UI/backButton", screen);
		Assert.Contains("button UI/rightFooterButton (Collection)", screen);

		// The scan dialog over the collection keeps the back button but not the fade.
		TestGame.Run("tap UI/rightFooterButton", "tap UI/rightFooterButton", "tap UI/dialogFade");
		// Tapping the fade here does not close the scan dialog, which is why the stack still holds
		// all three menus.
		Assert.Contains("stack: TitleMenu > CollectionDialog > ScanDialog", Host.Show());
		TestGame.Run("key Escape");
		screen = Host.Show();
		Assert.Contains("stack: TitleMenu > CollectionDialog\n", screen);
		Assert.Contains("button UI/rightFooterButton (Scan)", screen);
	}

	[Fact]
	public void J02_AFadeHeldWhileBackClosesItsDialogComesBackUnpressed()
	{
		TestGame.Start(TestGame.Veteran());
		TestGame.Run("tap UI/TitleMenu/settingsButton");
		// The pointer goes down on the fade and stays down while Escape closes the dialog, and it
		// is released only afterwards.
		EventSystem.PointerDown(new Vector2(320, 568));
		TestGame.Run("key Escape");
		EventSystem.PointerUp(new Vector2(320, 568));
		TestGame.Run("tap UI/TitleMenu/settingsButton");
		// When the dialog opens again, the fade's bump target is at unit scale, not left at its
		// pressed scale.
		Assert.Equal(Vector3.one, Host.Find("UI/dialogFade").GetComponent<BasicButton>().BumpTarget.localScale);
	}

	[Fact]
	public void J03_TheCountersOpenTheShopUnlessTheTutorialLimitsNavigation()
	{
		TestGame.Start(TestGame.Veteran());
		TestGame.Run("tap UI/coinCounter");
		Assert.Contains("button UI/BuyDialog/coinsPage/coinOptionButtons0", Host.Show());
		// Escape closes the shop between counter taps, so each tap opens the shop from the title.
		TestGame.Run("key Escape", "tap UI/gemCounter");
		Assert.Contains("button UI/BuyDialog/gemsPage/gemOptionButtons0", Host.Show());
		TestGame.Run("key Escape", "tap UI/lifeCounter/buyButton");
		Assert.Contains("stack: TitleMenu > NoLivesDialog", Host.Show());

		// A save with only the tutorial progress at 1 puts the game in the tutorial, so none of
		// the three counter taps below leaves the title.
		TestGame.Start(new Dictionary<string, int> { { Tutorial.FTUProgressKey, 1 } });
		TestGame.Run("tap UI/coinCounter", "tap UI/gemCounter", "tap UI/lifeCounter/buyButton");
		Assert.Contains("stack: TitleMenu\n", Host.Show());
	}

	[Fact]
	public void J26_AClaimedLetterPaysItsRewardOnceAndStaysGoneAfterARestart()
	{
		Dictionary<string, int> saved = TestGame.Veteran(coins: 100);
		// Account level index 1 means level 2 was reached, and the test expects this to leave one
		// letter in the inbox.
		saved[Player.AccountLevelIndexKey] = 1;
		string save = TestGame.Start(saved);
		Assert.Contains("text UI/TitleMenu/inboxButton/badge/number: 1", Host.Show());
		TestGame.Run("tap UI/TitleMenu/inboxButton", "tap UI/InboxDialog/container/previewPrefab(Clone)/openButton");
		string screen = Host.Show();
		Assert.Contains("text UI/MailDialog/subjectText: You reached level 2!", screen);
		Assert.Contains("text UI/MailDialog/completeButtonLabel: Collect", screen);

		// Collecting the letter pays 1000 coins, so the 100 saved coins become 1100 and the badge
		// disappears.
		TestGame.Run("tap UI/MailDialog/completeButton", "wait 1", "key Escape");
		Assert.Equal(1100, Singleton<Player>.Shared.Coins);
		Assert.Equal(0, Singleton<Player>.Shared.MailCount);
		Assert.DoesNotContain("inboxButton/badge", Host.Show());

		// After a restart the coins stay at 1100 and the inbox stays empty, so the reward is not
		// paid twice.
		TestGame.Restart(save);
		Assert.Equal(1100, Singleton<Player>.Shared.Coins);
		Assert.Equal(0, Singleton<Player>.Shared.MailCount);
	}

	[Fact]
	public void J26_TenOrMoreLettersShowAnExclamationBadge()
	{
		Dictionary<string, int> saved = TestGame.Veteran();
		saved[Player.MailCountKey] = 10;
		string save = TestGame.Start(saved);
		for (int i = 0; i < 10; i++)
			PlayerPrefs.SetString(string.Format(Player.MailKeyFormat, i), "{\"reward\":{\"Currency\":0,\"Count\":" + i + "},\"subject\":\"Letter " + i + "\",\"byLine\":\"{0}\",\"shoppieId\":\"Chef\"}");
		PlayerPrefs.Save();
		TestGame.Restart(save);
		// Ten letters are shown on the badge as "!" instead of a number.
		Assert.Contains("text UI/TitleMenu/inboxButton/badge/number: !", Host.Show());
		TestGame.Run("tap UI/TitleMenu/inboxButton");
		Assert.Contains("subjectText: Letter 9", Host.Show());
	}

	[Fact]
	public void J31_SettingsTogglesChangeAndAreKeptAndTheVersionShows()
	{
		string save = TestGame.Start(TestGame.Veteran());
		TestGame.Run("tap UI/TitleMenu/settingsButton");
		string screen = Host.Show();
		Assert.Contains("text UI/SettingsDialog/versionNumber: Version " + Application.version, screen);
		foreach (string option in new[] { "sound", "music", "notifications", "ads" })
			Assert.Contains("text UI/SettingsDialog/" + option + "/onContainer: " + option + " on", screen);

		TestGame.Run("tap UI/SettingsDialog/sound", "tap UI/SettingsDialog/music", "tap UI/SettingsDialog/notifications", "tap UI/SettingsDialog/ads");
		// Turning notifications off leaves the notification service not fully registered.
		Assert.False(Notifications.IsFullyRegistered);
		TestGame.Restart(save);
		TestGame.Run("tap UI/TitleMenu/settingsButton");
		screen = Host.Show();
		foreach (string option in new[] { "sound", "music", "notifications", "ads" })
			Assert.Contains("text UI/SettingsDialog/" + option + "/offContainer: " + option + " off", screen);
		// All four toggles are still off after the restart, and the ads one is also reflected on
		// the player.
		Assert.False(Singleton<Player>.Shared.AdsEnabled);

		// Notifications are turned back on, and that change must survive a second restart.
		TestGame.Run("tap UI/SettingsDialog/notifications");
		TestGame.Restart(save);
		TestGame.Run("tap UI/TitleMenu/settingsButton");
		Assert.Contains("notifications/onContainer: notifications on", Host.Show());
	}

	[Fact]
	public void J32_MoreGamesAndAdInformationOpenTheirPagesAndGoBackToSettings()
	{
		TestGame.Start(TestGame.Veteran());
		// TestGame.Printed returns what the game printed during the steps, and this is where
		// opened URLs appear.
		string printed = TestGame.Printed("tap UI/TitleMenu/settingsButton", "tap UI/SettingsDialog/moreGamesButton", "tap UI/MoreGamesDialog/shoppieDashButton");
		Assert.Contains("open url: https://play.google.com/store/apps/details?id=example.dash", printed);
		TestGame.Run("tap UI/backButton");
		Assert.Contains("stack: TitleMenu > SettingsDialog\n", Host.Show());

		printed = TestGame.Printed("tap UI/SettingsDialog/advertisingButton", "tap UI/AdvertisingInformationDialog/privacyPolicyButton");
		Assert.Contains("open url: http://www.toycompany.example/privacy-policy", printed);
		// Tapping the fade closes the advertising page and returns to settings, just as the back
		// button does from the more-games page.
		TestGame.Run("tap UI/dialogFade");
		Assert.Contains("stack: TitleMenu > SettingsDialog\n", Host.Show());

		// From the title menu, back leaves the more games page for the title.
		TestGame.Run("key Escape", "tap UI/TitleMenu/moreGamesButton", "key Escape");
		Assert.Contains("stack: TitleMenu\n", Host.Show());
	}

	[Fact]
	public void J33_RemindersAreRescheduledAndTheLivesFullNoticeReplacedThenCancelled()
	{
		Dictionary<string, int> saved = TestGame.Veteran(gems: 100);
		// Three lives are saved. The full-lives notice then fires 2300 to 2400 seconds later.
		saved[Player.LivesKey] = 3;
		TestGame.Start(saved);
		LocalNotification reminder = Assert.Single(Scheduled("Absent1"));
		Assert.Equal("The kitchen misses you!", reminder.alertBody);
		Assert.Equal("Play", reminder.alertAction);
		// The first absence reminder is due about one day ahead: 86300 to 86400 seconds.
		Assert.InRange((reminder.fireDate - DateTime.Now).TotalSeconds, 86300, 86400);
		Assert.Single(Scheduled("Absent3"));
		DateTime full = Assert.Single(Scheduled("LivesFull")).fireDate;
		Assert.InRange((full - DateTime.Now).TotalSeconds, 2300, 2400);

		TestGame.Run("wait 1", "pause");
		// Pausing reschedules the reminder, so its fire date moves later than the one set at
		// start.
		Assert.True(Assert.Single(Scheduled("Absent1")).fireDate > reminder.fireDate);

		TestGame.Run("resume", "tap UI/lifeCounter/buyButton", "tap UI/NoLivesDialog/lifeOptionButtons0");
		Assert.Equal(4, Singleton<Player>.Shared.Lives);
		// Buying one life takes the count from 3 to 4. The full-lives notice is then replaced by
		// one that fires about 1200 seconds earlier, between 1190 and 1210.
		Assert.InRange((Assert.Single(Scheduled("LivesFull")).fireDate - full).TotalSeconds, -1210, -1190);
		TestGame.Run("tap UI/lifeCounter/buyButton", "tap UI/NoLivesDialog/lifeOptionButtons1");
		// After the second life option, no full-lives notice is left.
		Assert.Empty(Scheduled("LivesFull"));
	}

	[Fact]
	public void J34_EventsReachBothServicesWithPlayerContextAndTheDumpOnlyInDebugBuilds()
	{
		Dictionary<string, int> saved = TestGame.Veteran(gems: 100);
		saved[string.Format(CharacterRecord.IsOwnedKeyFormat, "apple")] = 1;
		string save = TestGame.Start(saved);
		string printed = TestGame.Printed("tap UI/coinCounter", "tap UI/BuyDialog/coinsPage/coinOptionButtons0");
		int day = Singleton<Player>.Shared.FirstRunDay;
		string context = "AccountLevel=0 FirstRunDay=" + day + " DaysSinceFirstRunDay=0";
		// Each event goes to both services. It carries its own fields followed by the player
		// context: account level, first run day and days since that day.
		Assert.Contains("analytics: CoinsBought Option=Coins500 GemCost=10 CoinsGained=500 " + context, printed);
		Assert.Contains("flurry: CoinsBought Option=Coins500 GemCost=10 CoinsGained=500 " + context, printed);
		string dump = Path.Combine(save, "dump.jsonl");
		// The dump file is not written in a non-debug build.
		Assert.False(File.Exists(dump));

		// Debug.isDebugBuild is shared static state. The finally block resets it so that later
		// tests run as a non-debug build even if the tap throws.
		Debug.isDebugBuild = true;
		try
		{
			TestGame.Run("tap UI/BuyDialog/coinsPage/coinOptionButtons0");
		}
		finally
		{
			Debug.isDebugBuild = false;
		}
		// Each event is written to the dump file as one JSON line ending in "\r\n". The field
		// order matches the printed event.
		Assert.Equal("{\"name\":\"CoinsBought\",\"data\":{\"Option\":\"Coins500\",\"GemCost\":10,\"CoinsGained\":500,\"AccountLevel\":0,\"FirstRunDay\":" + day + ",\"DaysSinceFirstRunDay\":0}}\r\n", File.ReadAllText(dump));

		// A boost bought for the run is reported with its coin cost.
		printed = TestGame.Printed("tap UI/backButton", "tap UI/TitleMenu/playButton", "tap UI/TeamSelectionMenu/boostToggles3/button", "tap UI/TeamSelectionMenu/confirmButton");
		Assert.Contains("analytics: BoostUsed BoostName=MoreTime CoinCost=500 " + context, printed);
	}
}
