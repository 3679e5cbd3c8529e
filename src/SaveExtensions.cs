/*
 * Adds bool and date writers to Persistence.ISave, storing bools as 1 or 0 and dates as strings in
 * the format Persistence.GetDate parses, converted to the requested kind first.
 */
using System;
using System.Globalization;

public static class SaveExtensions
{
	public static void SetDate(this Persistence.ISave save, string key, DateTime val, DateTimeKind kind)
	{
		if (kind == DateTimeKind.Local && val.Kind != DateTimeKind.Local)
		{
			val = val.ToLocalTime();
		}
		if (kind == DateTimeKind.Utc && val.Kind != DateTimeKind.Utc)
		{
			val = val.ToUniversalTime();
		}
		save.SetString(key, val.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK", DateTimeFormatInfo.InvariantInfo));
	}

	public static void SetBool(this Persistence.ISave save, string key, bool val)
	{
		save.SetInt(key, (!val) ? 0 : 1);
	}
}
