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

	public static string Start(Dictionary<string, int> saved = null, int seed = 1, string data = null)
	{
		string save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Save(save, saved, seed);
		Host.Start(data ?? DataDir(), save);
		return save;
	}

	/// <summary>A copy of data/ whose store asks the given prices (in the form of prices.json).</summary>
	public static string DataPricedAt(string prices)
	{
		string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"), "data");
		foreach (string file in Directory.GetFiles(DataDir(), "*", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(data, Path.GetRelativePath(DataDir(), file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		File.WriteAllText(Path.Combine(data, "prices.json"), prices);
		return data;
	}

	/// <summary>Quits and starts again on the same save folder.</summary>
	public static void Restart(string save)
	{
		Host.Start(DataDir(), save);
	}

	static void Save(string save, Dictionary<string, int> saved, int seed)
	{
		Engine.Reset();
		// Each start sees the same random sequence whatever ran before (a retry passes another seed), and no
		// camera image left by another test.
		UnityEngine.Random.InitState(seed);
		WebCamTexture.SourceFile = null;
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

	/// <summary>Runs the commands and returns what the game printed to standard output meanwhile.</summary>
	public static string Printed(params string[] commands)
	{
		TextWriter before = Console.Out;
		StringWriter printed = new StringWriter();
		Console.SetOut(printed);
		try
		{
			Run(commands);
		}
		finally
		{
			Console.SetOut(before);
		}
		return printed.ToString();
	}
}
