using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game as example/ does, on a fresh save folder with the given saved values.</summary>
public static class TestGame
{
	/// <summary>The saved values of a player past the first-time tutorial.</summary>
	public static Dictionary<string, int> Veteran(int coins = 0, int gems = 0)
	{
		return new Dictionary<string, int> { { Tutorial.FTUProgressKey, 99 }, { Player.CoinsKey, coins }, { Player.GemsKey, gems } };
	}

	static string DataDir([CallerFilePath] string here = "")
	{
		return Path.Combine(Path.GetDirectoryName(here), "..", "data");
	}

	public static string Start(Dictionary<string, int> saved = null)
	{
		string save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Save(save, saved);
		Host.Start(DataDir(), save);
		return save;
	}

	/// <summary>Quits and starts again on the same save folder.</summary>
	public static void Restart(string save)
	{
		Host.Start(DataDir(), save);
	}

	static void Save(string save, Dictionary<string, int> saved)
	{
		Engine.Reset();
		Directory.CreateDirectory(save);
		Application.persistentDataPath = save;
		foreach (KeyValuePair<string, int> pair in saved ?? new Dictionary<string, int>())
			PlayerPrefs.SetInt(pair.Key, pair.Value);
		PlayerPrefs.Save();
	}

	public static string Run(params string[] commands)
	{
		string output = "";
		foreach (string command in commands)
			output += Host.Execute(command);
		return output;
	}
}
