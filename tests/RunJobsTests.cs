using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class RunJobsTests
{
	/// <summary>
	/// Starts past the tutorial owning the team and runs into the run; drops stay where they land, so a board
	/// can lock up: the start is repeated until the board is ready for the test.
	/// </summary>
	static void StartRun(string team, string wait = "4", Func<bool> ready = null)
	{
		for (int i = 0; i < 10; i++)
		{
			Dictionary<string, int> saved = TestGame.Veteran();
			foreach (string id in team.Split(','))
				saved[string.Format(CharacterRecord.IsOwnedKeyFormat, id)] = 1;
			string save = TestGame.Start(saved, i + 1);
			PlayerPrefs.SetString("Team.Selection", team);
			PlayerPrefs.Save();
			TestGame.Restart(save);
			TestGame.Run("tap UI/TitleMenu/playButton", "tap UI/TeamSelectionMenu/confirmButton", "wait " + wait);
			if (ready == null || ready())
				return;
		}
	}

	static Play Play => Singleton<Play>.Shared;

	/// <summary>The drops `show` lists, in its order.</summary>
	static List<Drop> Drops()
	{
		List<Drop> drops = new List<Drop>();
		for (int i = 0; i < Play.DropCount; i++)
		{
			if (Play.GetDrop(i).gameObject.activeInHierarchy)
				drops.Add(Play.GetDrop(i));
		}
		return drops;
	}

	static int Score() => int.Parse(Regex.Match(Host.Show(), @"run: score (\d+)").Groups[1].Value);

	/// <summary>n matchable drops of one character, each linkable to the one before, or null.</summary>
	static List<Drop> FindChain(int n)
	{
		List<Drop> drops = Drops();
		foreach (Drop first in drops)
		{
			List<Drop> path = new List<Drop> { first };
			if (first.Character != null && first.IsEligibleForMatching && Extend(path, n, drops))
				return path;
		}
		return null;
	}

	static bool Extend(List<Drop> path, int n, List<Drop> drops)
	{
		if (path.Count == n)
			return true;
		foreach (Drop next in drops.Where(d => d.IsEligibleForMatching && d.Character == path[0].Character && !path.Contains(d) && Play.CanDropsBridge(path[path.Count - 1], d)))
		{
			path.Add(next);
			if (Extend(path, n, drops))
				return true;
			path.RemoveAt(path.Count - 1);
		}
		return false;
	}

	static string Chain(params Drop[] path) => "chain " + string.Join(" ", path.Select(d => Drops().IndexOf(d)));

	/// <summary>A run of a one-member team with an assist in stock, charged by popping the longest chains, and a chain left.</summary>
	static void ChargedRun(string member)
	{
		StartRun(member, "4", () =>
		{
			for (int i = 0; i < 10 && Play.AssistStock == 0; i++)
			{
				List<Drop> chain = null;
				for (int n = 8; n >= 3 && chain == null; n--)
					chain = FindChain(n);
				if (chain == null)
					return false;
				TestGame.Run(Chain(chain.ToArray()), "wait 0.5");
			}
			return FindChain(3) != null;
		});
		Assert.True(Play.AssistStock > 0);
	}

	static string Assist(int member) => "tap UI/PlayMenu/assistTeamMemberViews" + member + "/button";

	[Fact]
	public void J09_ChainsPopAndScoreAfterTheCountdownUntilTheRunEndsInResults()
	{
		StartRun("apple,cookie,fig", "2", () => FindChain(3) != null);
		Assert.Contains("run: score 0  time 60.0", Host.Show());
		TestGame.Run(Chain(FindChain(3).ToArray()));
		Assert.Equal(0, Score());

		TestGame.Run("wait 2");
		Assert.Contains("countdownView/countdownText: GO!", Host.Show());
		TestGame.Run(Chain(FindChain(3).ToArray()), "wait 0.33");
		// The gain's "+N" label eases out over the second half of its half-second life.
		TextMeshProUGUI label = Host.Find("UI/PlayMenu/scoreCounter").GetComponentsInChildren<TextMeshProUGUI>().Single(t => t.text.StartsWith("+"));
		Assert.InRange(label.color.a, 0.5f, 0.7f);
		TestGame.Run("wait 0.67");
		// Three drops at 100 per 100 each, times the team's 10 + 10 + 12 points per pop.
		Assert.Equal(3 * 100 * 3200 / 10000, Score());
		Assert.Equal(3, Play.PlayRecord.Chains.DropsMatched);
		Assert.Equal(30, Drops().Count);
		Assert.InRange(Play.PlayTimeRemaining, 50f, 58f);

		TestGame.Run("wait 62", "tap UI/ContinueDialog/declineButton", "wait 3");
		Assert.Contains("stack: PostGameMenu", Host.Show());
		Assert.Equal(Play.States.Finished, Play.State);
		Assert.Equal(96, Play.PlayRecord.Score);
	}

	[Fact]
	public void J09_DragBackShortChainsAndUnlinkableDropsAreRefusedLongerChainsScoreMore()
	{
		List<Drop> chain = null;
		StartRun("apple,cookie,fig", "4", () => (chain = FindChain(4)) != null);
		TestGame.Run(Chain(chain[0], chain[1]), Chain(chain[0], chain[1], chain[2], chain[1]));
		Assert.Equal(0, Score());
		Assert.All(chain, d => Assert.True(d.IsEligibleForMatching));

		// A drop of the same character that the head cannot link to is passed over; four drops
		// score 110 per 100 each.
		Drop far = Drops().FirstOrDefault(d => d.Character == chain[0].Character && !chain.Contains(d) && !Play.CanDropsBridge(chain[1], d));
		Assert.NotNull(far);
		TestGame.Run(Chain(chain[0], chain[1], far, chain[2], chain[3]), "wait 1");
		Assert.Equal(4 * 110 * 3200 / 10000, Score());
		Assert.Equal(4, Play.PlayRecord.Chains.LongestChain);
		Assert.True(far.IsEligibleForMatching);
	}

	[Fact]
	public void J10_ALongChainLaunchesAHatAndTappingItPopsTheDropsUnderIt()
	{
		List<Drop> chain = null;
		StartRun("apple,cookie,fig", "4", () => (chain = FindChain(6)) != null);
		TestGame.Run(Chain(chain.ToArray()), "wait 1");
		Assert.Contains(" chefhat (", Host.Show());
		ChefHatDrop hat = (ChefHatDrop)Drops().Single(d => d is ChefHatDrop);
		Assert.Equal(chain[5].transform.position, hat.transform.position);

		int under = Physics2D.OverlapCircleAll(hat.transform.position, 0.5f).Select(c => c.GetComponent<Drop>()).Count(d => d != null && d != hat && d.IsEligibleForMatching);
		int before = Score();
		TestGame.Run(Chain(hat), "wait 1");
		Assert.DoesNotContain(" chefhat (", Host.Show());
		// Scored as a chain of those drops and the hat.
		int[] per100 = { 100, 100, 100, 110, 120, 135, 150 };
		Assert.Equal((under + 1) * per100[under] * 3200 / 10000, Score() - before);
		Assert.Equal(1, Play.PlayRecord.BubblesPopped);
	}

	[Fact]
	public void J11_ChainsChargeAssistsAndEachKindDoesItsWorkThenEnds()
	{
		// Sweep: its splash marks the drops it passes over, pops them and ends it, with time stopped.
		StartRun("eclair");
		TestGame.Run(Assist(0));
		Assert.False(Play.GetAssist(0).IsRunning);
		ChargedRun("eclair");
		int before = Score(), stock = Play.AssistStock;
		float time = Play.PlayTimeRemaining;
		TestGame.Run(Assist(0), "wait 1");
		Assert.Equal(stock - 1, Play.AssistStock);
		Assert.True(Play.GetAssist(0).IsRunning);
		Assert.Equal(time, Play.PlayTimeRemaining);
		TestGame.Run("wait 1");
		Assert.False(Play.GetAssist(0).IsRunning);
		Assert.True(Score() > before);

		// Spawn: three hats during its splash.
		ChargedRun("cookie");
		int hats = Drops().Count(d => d is ChefHatDrop);
		TestGame.Run(Assist(0), "wait 2");
		Assert.False(Play.GetAssist(0).IsRunning);
		Assert.Equal(hats + 3, Drops().Count(d => d is ChefHatDrop));

		// Consume some: four drops at once.
		ChargedRun("apple");
		before = Score();
		TestGame.Run(Assist(0));
		Assert.False(Play.GetAssist(0).IsRunning);
		Assert.Equal(4 * 100 * 1000 / 10000, Score() - before);
		TestGame.Run("wait 62", "tap UI/ContinueDialog/declineButton", "wait 3");
		Assert.Contains("stack: PostGameMenu", Host.Show());

		// Highlight: the clock stops while it searches, then goes on.
		ChargedRun("fig");
		TestGame.Run(Assist(0), "wait 2");
		Assert.True(Play.GetAssist(0).IsRunning);
		time = Play.PlayTimeRemaining;
		TestGame.Run("wait 9");
		Assert.False(Play.GetAssist(0).IsRunning);
		Assert.True(Play.PlayTimeRemaining < time);

		// Drop modifier: for its duration new drops are all of one character; the clock runs.
		ChargedRun("donut");
		TestGame.Run(Assist(0));
		Dictionary<Drop, Vector3> old = Drops().ToDictionary(d => d, d => d.transform.position);
		TestGame.Run(Chain(FindChain(3).ToArray()), "wait 1");
		Assert.True(Play.GetAssist(0).IsRunning);
		Assert.Single(Drops().Where(d => !old.ContainsKey(d) || old[d] != d.transform.position).Select(d => d.Character).Distinct());
		TestGame.Run("wait 5");
		Assert.False(Play.GetAssist(0).IsRunning);

		// Do nothing: the stock is spent and it cools down.
		ChargedRun("berry");
		stock = Play.AssistStock;
		TestGame.Run(Assist(0));
		Assert.Equal(stock - 1, Play.AssistStock);
		Assert.False(Play.GetAssist(0).IsRunning);
		Assert.False(Play.GetAssist(0).IsReady);
	}

	[Fact]
	public void J12_ShakePushesEveryDropThenCoolsDown()
	{
		StartRun("apple");
		Assert.DoesNotContain(" pushed ", Host.Show());
		TestGame.Run("tap UI/PlayMenu/shakeButton");
		List<Vector2> pushed = Drops().Select(d => d.Body.velocity).ToList();
		Assert.All(pushed, v => Assert.True(v.y > 3f));
		Assert.Equal(Drops().Count, Regex.Matches(Host.Show(), @"^drop .* pushed \(-?\d+\.\d,\d+\.\d\)$", RegexOptions.Multiline).Count);
		TestGame.Run("tap UI/PlayMenu/shakeButton");
		Assert.Equal(pushed, Drops().Select(d => d.Body.velocity).ToList());
		TestGame.Run("wait 3", "tap UI/PlayMenu/shakeButton");
		Assert.All(Drops().Zip(pushed), p => Assert.True(p.First.Body.velocity.y > p.Second.y));
	}

	[Fact]
	public void J13_TimeUpOffersContinueOnceAcceptingAddsTime()
	{
		StartRun("apple");
		// A drop pressed and held as the time runs out holds the finish until it is let go.
		Vector2 held = Camera.main.WorldToScreenPoint(FindChain(1)[0].transform.position);
		EventSystem.PointerDown(held);
		TestGame.Run("wait 64");
		Assert.StartsWith("menu: PlayMenu", Host.Show());
		EventSystem.PointerUp(held);
		TestGame.Run("wait 3");
		Assert.StartsWith("menu: ContinueDialog", Host.Show());
		Assert.Equal(Play.States.Running, Play.State);
		TestGame.Run("tap UI/ContinueDialog/acceptButton", "wait 2");
		Assert.StartsWith("menu: PlayMenu", Host.Show());
		// Thirty seconds more, after a fresh entry countdown.
		Assert.Equal(30f, Play.PlayTimeRemaining);
		TestGame.Run("wait 34");
		Assert.Contains("stack: PostGameMenu", Host.Show());
		Assert.True(Play.PlayRecord.DidExtendTime);
	}

	[Fact]
	public void J14_PauseStopsTimeResumeGoesOnQuitGoesToTitle()
	{
		StartRun("apple", ready: () => FindChain(3) != null);
		float time = Play.PlayTimeRemaining;
		TestGame.Run("pause", "resume", "wait 2");
		Assert.StartsWith("menu: PauseDialog", Host.Show());
		Assert.Equal(time, Play.PlayTimeRemaining);
		// The dialog covers the board: a drag across a chain reaches the dialog, not the drops.
		TestGame.Run(Chain(FindChain(3).ToArray()));
		Assert.Equal(0, Score());
		Assert.StartsWith("menu: PauseDialog", Host.Show());
		TestGame.Run("tap UI/PauseDialog/resumeButton", "wait 1");
		Assert.StartsWith("menu: PlayMenu", Host.Show());
		Assert.True(Play.PlayTimeRemaining < time);

		TestGame.Run("pause", "resume", "tap UI/PauseDialog/quitButton");
		Assert.StartsWith("menu: TitleMenu", Host.Show());
		Assert.NotEqual(Play.States.Running, Play.State);
		Assert.Equal(1f, Time.timeScale);
	}
}
