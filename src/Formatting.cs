using System.Collections.Generic;
using System.Globalization;

public static class Formatting {
	/// <summary>
	/// Score per 100 as points: 150 shows as "1.5".
	/// </summary>
	public static string ScorePer100Format(int scorePer100) {
		return (scorePer100 / 100f).ToString("0.##", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Seconds as hours, minutes and seconds from the largest nonzero unit, at most maxComponents
	/// units: "2h 05m 09s".
	/// </summary>
	public static string FormatLongTimer(int seconds, int maxComponents) {
		int[] values = { seconds / 3600, seconds / 60 % 60, seconds % 60 };
		string[] units = { "h", "m", "s" };
		var parts = new List<string>();
		for (int i = 0; i < values.Length && parts.Count < maxComponents; i++) {
			if (parts.Count == 0 && values[i] == 0 && i < values.Length - 1) {
				continue;
			}
			parts.Add((parts.Count == 0 ? values[i].ToString() : values[i].ToString("00")) + units[i]);
		}
		return string.Join(" ", parts);
	}
}
