/*
 * Wraps player prefs: reads go straight through the static getters, while writes go through an
 * ISave from BeginSave. Each Set stores the value at once and counts it. Flush runs on dispose and
 * saves to disk only when the count is above zero, so callers batch their writes in a using block.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class Persistence
{
	public const string AnRFCDateFormat = "yyyy-MM-dd'T'HH:mm:ss.fffK";

	/// <summary>
	/// Bool and date writers are extension methods in SaveExtensions.
	/// </summary>
	public interface ISave : IDisposable
	{
		void SetInt(string key, int val);

		void SetFloat(string key, float val);

		void SetString(string key, string val);

		void Flush();
	}

	private class ModifyContext : IDisposable, ISave
	{
		private int changes;

		public ModifyContext()
		{
			this.changes = 0;
		}

		void IDisposable.Dispose()
		{
			this.Flush();
		}

		public void SetInt(string key, int val)
		{
			PlayerPrefs.SetInt(key, val);
			this.changes++;
		}

		public void SetFloat(string key, float val)
		{
			PlayerPrefs.SetFloat(key, val);
			this.changes++;
		}

		public void SetString(string key, string val)
		{
			PlayerPrefs.SetString(key, val);
			this.changes++;
		}

		public void Flush()
		{
			if (this.changes <= 0)
			{
				return;
			}
			PlayerPrefs.Save();
			Debug.LogFormat(null, "Persisted {0} changes in a batch", new object[]
			{
				this.changes
			});
			this.changes = 0;
		}
	}

	public static int GetInt(string key, int def)
	{
		return PlayerPrefs.GetInt(key, def);
	}

	public static float GetFloat(string key, float def)
	{
		return PlayerPrefs.GetFloat(key, def);
	}

	public static string GetString(string key, string def)
	{
		return PlayerPrefs.GetString(key, def);
	}

	public static DateTime? GetDate(string key, DateTimeKind kind)
	{
		string stored = Persistence.GetString(key, string.Empty);
		DateTime value;
		// A missing key, or any text not in this exact format, yields null. Parsed values are
		// converted to Local or Utc when asked; with Unspecified they are returned as parsed.
		if (DateTime.TryParseExact(stored, "yyyy-MM-dd'T'HH:mm:ss.fffK", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out value))
		{
			if (kind == DateTimeKind.Local && value.Kind != DateTimeKind.Local)
			{
				value = value.ToLocalTime();
			}
			if (kind == DateTimeKind.Utc && value.Kind != DateTimeKind.Utc)
			{
				value = value.ToUniversalTime();
			}
			return new DateTime?(value);
		}
		return default(DateTime?);
	}

	public static bool GetBool(string key, bool def)
	{
		// Any stored value above zero reads as true.
		return Persistence.GetInt(key, (!def) ? 0 : 1) > 0;
	}

	public static Persistence.ISave BeginSave()
	{
		return new Persistence.ModifyContext();
	}

	/// <summary>
	/// Clears all data and saves immediately, without an ISave.
	/// </summary>
	public static void ResetAllData()
	{
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
	}
}
