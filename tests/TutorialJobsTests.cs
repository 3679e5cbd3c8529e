using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

public class TutorialJobsTests
{
	/// <summary>Three drops of the board that the game lets link, as "I J K" for the chain command.</summary>
	static string FindChain()
	{
		Play play = Singleton<Play>.Shared;
		var drops = Enumerable.Range(0, play.DropCount).Select(play.GetDrop).Where(d => d != null && d.gameObject.activeInHierarchy).ToList();
		foreach (Drop a in drops)
			foreach (Drop b in drops)
				foreach (Drop c in drops)
					if (a != b && b != c && a != c && a.Character == b.Character && b.Character == c.Character && play.CanDropsBridge(a, b) && play.CanDropsBridge(b, c))
						return drops.IndexOf(a) + " " + drops.IndexOf(b) + " " + drops.IndexOf(c);
		Assert.Fail("no three linkable drops of one character on the board");
		return null;
	}

	static string Menu() => Host.Show().Split('\n')[0];

	static string RunLine() => Host.Show().Split('\n').First(l => l.StartsWith("run:"));

	/// <summary>Starts on a fresh save, as a new process would: nothing reported to analytics yet.</summary>
	static string StartFresh(params (string key, int value)[] saved)
	{
		typeof(Analytics).GetField("lastReportedState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Tutorial.TutorialFunnel.None);
		return TestGame.Start(saved.ToDictionary(p => p.key, p => p.value));
	}

	[Fact]
	public void J36_FirstTimeTutorialGuidesTheFirstRunThenOnlyTheJarUntilOneIsOpened()
	{
		TextWriter console = Console.Out;
		var printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			string save = StartFresh();
			// The guided step: only play is open.
			TestGame.Run("tap UI/TitleMenu/settingsButton", "tap UI/leftFooterButton");
			Assert.StartsWith("menu: TitleMenu  stack: TitleMenu", Menu());

			// The first run: its message is open, chains are refused and the timer waits.
			TestGame.Run("tap UI/TitleMenu/playButton", "wait 5");
			string screen = Host.Show();
			Assert.Contains("text UI/TutorialOverlay/dialog/messageText: Drag across", screen);
			Assert.Equal(20, Regex.Matches(screen, @"\ndrop \d+ (apple|berry|cookie|donut) ").Count);
			TestGame.Run("chain " + FindChain(), "wait 1");
			Assert.StartsWith("run: score 0  time 60.0", RunLine());

			// Closed: the countdown and the timer go on and chains pop.
			TestGame.Run("tap UI/TutorialOverlay/dialog/closeButton", "wait 4");
			Assert.DoesNotContain("TutorialOverlay", Host.Show());
			TestGame.Run("chain " + FindChain(), "wait 1");
			Assert.DoesNotMatch(@"^run: score 0 |time 60\.0", RunLine());

			// The run ends with no continue offered; the results offer only the jars.
			TestGame.Run("wait 70");
			Assert.StartsWith("menu: MailDialog  stack: PostGameMenu > MailDialog", Menu());
			TestGame.Run("tap UI/MailDialog/completeButton", "wait 3", "tap UI/PostGameMenu/primaryPhase/playButton", "tap UI/rightFooterButton");
			Assert.StartsWith("menu: PostGameMenu", Menu());

			// Kept across a restart: the title too offers only the jars.
			TestGame.Restart(save);
			TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/rightFooterButton", "tap UI/leftFooterButton", "tap UI/BuyDialog/coinsTabButton");
			Assert.StartsWith("menu: BuyDialog  stack: TitleMenu > BuyDialog", Menu());
			Assert.Contains("jarsPage/jarPanels0/buyButton", Host.Show());

			// Opening the jar ends the tutorial: nothing is limited any more.
			TestGame.Run("tap UI/BuyDialog/jarsPage/jarPanels0/buyButton", "wait 2", "tap UI/UnjarDialog/jar", "wait 3");
			Assert.Equal(Tutorial.NavigationModes.Normal, Tutorial.State.NavigationMode);
			TestGame.Run("tap UI/UnjarDialog/panel/closeButton", "wait 2", "tap UI/backButton", "wait 1", "tap UI/TitleMenu/settingsButton");
			Assert.StartsWith("menu: SettingsDialog", Menu());
		}
		finally
		{
			Console.SetOut(console);
		}
		string[] steps = Regex.Matches(printed.ToString(), @"analytics: FirstTimeUserFlow SubEvent=(\w+)").Select(m => m.Groups[1].Value).ToArray();
		Assert.Equal(new[] { "1", "2", "3", "Complete" }, steps);
	}

	[Fact]
	public void J36_MailLeftUncollectedTheUnjarCloseEndsTheTutorialAndRunsAreNoLongerGuided()
	{
		StartFresh((Tutorial.FTUProgressKey, 1), (Player.CoinsKey, 1000));
		TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/leftFooterButton", "tap UI/BuyDialog/jarsPage/jarPanels0/buyButton", "wait 2", "tap UI/UnjarDialog/jar", "wait 3");
		Assert.Equal(Tutorial.NavigationModes.JarUnlockOnly, Tutorial.State.NavigationMode);
		TestGame.Run("tap UI/UnjarDialog/panel/closeButton", "wait 2", "tap UI/backButton", "wait 1", "tap UI/TitleMenu/playButton", "tap UI/TeamSelectionMenu/confirmButton", "wait 5");
		string screen = Host.Show();
		Assert.StartsWith("menu: PlayMenu", screen);
		Assert.DoesNotContain("TutorialOverlay", screen);
		Assert.True(Regex.Matches(screen, @"\ndrop \d+ ").Count > 20);
		Assert.Equal(3, UnityEngine.PlayerPrefs.GetInt(Tutorial.FTUProgressKey));
	}

	[Fact]
	public void J36_LetterOrRevealClosedByBackOrQuitAtTheLetterStillEndTheTutorialWithOneJar()
	{
		// The message holds the start countdown until it is closed.
		StartFresh();
		TestGame.Run("tap UI/TitleMenu/playButton", "wait 2");
		Assert.DoesNotContain("countdownView/countdownText", Host.Show());
		TestGame.Run("tap UI/TutorialOverlay/dialog/closeButton", "wait 1.5");
		Assert.Contains("countdownView/countdownText: 2", Host.Show());

		// The letter closed by back counts as Collect: the jar's tap ends the tutorial.
		TestGame.Run("wait 70", "key Escape", "wait 3", "tap UI/leftFooterButton", "tap UI/BuyDialog/jarsPage/jarPanels0/buyButton", "wait 2", "tap UI/UnjarDialog/jar", "wait 3");
		Assert.Equal(Tutorial.NavigationModes.Normal, Tutorial.State.NavigationMode);

		// Quit at the letter: a jar short of gems keeps the locked shop on the jars, and the reveal
		// closed by back ends the tutorial.
		string save = StartFresh();
		TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/TutorialOverlay/dialog/closeButton", "wait 70");
		Assert.StartsWith("menu: MailDialog", Menu());
		TestGame.Restart(save);
		TestGame.Run("tap UI/leftFooterButton", "tap UI/BuyDialog/jarsPage/jarPanels1/buyButton");
		Assert.Contains("jarsPage/jarPanels0/buyButton", Host.Show());
		TestGame.Run("tap UI/BuyDialog/jarsPage/jarPanels0/buyButton", "wait 2", "tap UI/UnjarDialog/jar", "wait 3", "key Escape", "wait 3", "tap UI/backButton", "wait 1", "tap UI/TitleMenu/settingsButton");
		Assert.StartsWith("menu: SettingsDialog", Menu());
	}
}
