using System;
using System.IO;

/// <summary>
/// Starts the game with the data beside the project and progress under a save folder (first argument,
/// default "save"), then runs one typed command a line.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		string data = Host.FindDataDir();
		string save = Path.GetFullPath(args.Length > 0 ? args[0] : "save");
#if DEBUG
		UnityEngine.Debug.isDebugBuild = true;
#endif
		Host.Start(data, save);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (line.Trim() == "quit")
				break;
			Console.Write(Host.Execute(line));
		}
	}
}
