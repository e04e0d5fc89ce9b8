/*
 * Static helpers for Unix timestamps in whole seconds, countdown strings and date string
 * conversion. Unix values come from UTC now and are truncated to int, and conversions back return
 * local time. ConvertSecondsToTimeString picks a composite format from the option and fills it
 * from a TimeSpan. The date helpers parse with TryParseExact and return the input, null or false
 * when parsing fails.
 */
using System;
using System.Globalization;
using UnityEngine;

public class TimeAddon
{
	public enum TimeFormatOptions
	{
		DaysHoursMinutesSeconds,
		DaysHoursMinutes,
		DaysHours,
		HoursMinutesSeconds,
		HoursMinutesSecondsSingleDigits,
		HoursMinutes,
		MinutesSeconds,
		MinutesSecondsSingleDigits,
		Minutes,
		Automatic,
		AutomaticSingleDigits,
		/// <summary>
		/// Automatic with every field in full two digits (the counterpart of AutomaticSingleDigits)
		/// </summary>
		AutomaticFull
	}

	public static int GetUnixTimeAfterSeconds(int seconds)
	{
		// Gives the timestamp that many seconds from now; GetSecondsUntilUnixTime is its inverse
		// and goes negative once that time has passed.
		return GetUnixTimeNow() + seconds;
	}

	public static int GetSecondsUntilUnixTime(int unixTime)
	{
		return unixTime - GetUnixTimeNow();
	}

	public static int GetUnixTimeNow()
	{
		return ConvertDateTimeToUnix(DateTime.UtcNow);
	}

	public static float GetSecondsSinceToday()
	{
		// Uses local clock time, so it counts from local midnight.
		return (float)DateTime.Now.Subtract(DateTime.Today).TotalSeconds;
	}

	public static int GetSecondsOfADay()
	{
		return 86400;
	}

	/// <summary>
	/// Negative input is clamped to 0. Placeholders are {0} whole days, {1} hours, {2} minutes and
	/// {3} seconds. Automatic adds larger units as the value grows. Example: 3725 s gives
	/// "01:02:05", or "01h:02m:05s" with tokens; AutomaticSingleDigits gives "1:2:5" and
	/// AutomaticFull "01:02:05". Without a format, HoursMinutesSeconds is used.
	/// </summary>
	public static string ConvertSecondsToTimeString(int seconds, TimeFormatOptions timeFormatOption = TimeFormatOptions.HoursMinutesSeconds, bool formatWithTokens = false)
	{
		if (seconds < 0)
		{
			seconds = 0;
		}
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		string format = string.Empty;
		switch (timeFormatOption)
		{
		case TimeFormatOptions.Automatic:
		// The thresholds 60, 3600 and 86400 choose the largest unit shown; 90061 s gives
		// "01:01:01:01".
		case TimeFormatOptions.AutomaticFull:
			if (seconds < 60)
			{
				format = (formatWithTokens ? "{3:D2}s" : "{3:D2}");
			}
			else if (seconds >= 60 && seconds < 3600)
			{
				format = (formatWithTokens ? "{2:D2}m:{3:D2}s" : "{2:D2}:{3:D2}");
			}
			else if (seconds >= 3600 && seconds < 86400)
			{
				format = (formatWithTokens ? "{1:D2}h:{2:D2}m:{3:D2}s" : "{1:D2}:{2:D2}:{3:D2}");
			}
			else if (seconds >= 86400)
			{
				format = (formatWithTokens ? "{0:D2}d:{1:D2}h:{2:D2}m:{3:D2}s" : "{0:D2}:{1:D2}:{2:D2}:{3:D2}");
			}
			// Days are the truncated total while the other fields are remainders, so only the
			// leading field can exceed its usual range. D2 pads but never cuts, so 100 days prints
			// as "100".
			return string.Format(format, (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		case TimeFormatOptions.AutomaticSingleDigits:
			if (seconds < 60)
			{
				format = (formatWithTokens ? "{3:D}s" : "{3:D}");
			}
			else if (seconds >= 60 && seconds < 3600)
			{
				format = (formatWithTokens ? "{2:D}m:{3:D}s" : "{2:D}:{3:D}");
			}
			else if (seconds >= 3600 && seconds < 86400)
			{
				format = (formatWithTokens ? "{1:D}h:{2:D}m:{3:D}s" : "{1:D}:{2:D}:{3:D}");
			}
			else if (seconds >= 86400)
			{
				format = (formatWithTokens ? "{0:D}d:{1:D}h:{2:D}m:{3:D}s" : "{0:D}:{1:D}:{2:D}:{3:D}");
			}
			return string.Format(format, (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		case TimeFormatOptions.DaysHoursMinutesSeconds:
			format = (formatWithTokens ? "{0:D2}d:{1:D2}h:{2:D2}m:{3:D2}s" : "{0:D2}:{1:D2}:{2:D2}:{3:D2}");
			return string.Format(format, (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		case TimeFormatOptions.HoursMinutesSeconds:
			format = (formatWithTokens ? "{0:D2}h:{1:D2}m:{2:D2}s" : "{0:D2}:{1:D2}:{2:D2}");
			// The leading field is the truncated total of its unit, not a remainder, so 90000 s
			// gives "25:00:00" instead of rolling into days.
			return string.Format(format, (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
		case TimeFormatOptions.HoursMinutesSecondsSingleDigits:
			format = (formatWithTokens ? "{0:D}h:{1:D}m:{2:D}s" : "{0:D}:{1:D}:{2:D}");
			return string.Format(format, (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
		case TimeFormatOptions.DaysHoursMinutes:
			// Seconds are dropped, not rounded: 3725 s gives "00:01:02".
			format = (formatWithTokens ? "{0:D2}d:{1:D2}h:{2:D2}m" : "{0:D2}:{1:D2}:{2:D2}");
			return string.Format(format, (int)timeSpan.TotalDays, timeSpan.Hours, timeSpan.Minutes);
		case TimeFormatOptions.HoursMinutes:
			format = (formatWithTokens ? "{0:D2}h:{1:D2}m" : "{0:D2}:{1:D2}");
			return string.Format(format, (int)timeSpan.TotalHours, timeSpan.Minutes);
		case TimeFormatOptions.MinutesSeconds:
			format = (formatWithTokens ? "{0:D2}m:{1:D2}s" : "{0:D2}:{1:D2}");
			// Minutes include the hours, so 3725 s gives "62:05".
			return string.Format(format, (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		case TimeFormatOptions.MinutesSecondsSingleDigits:
			format = (formatWithTokens ? "{0:D}m:{1:D}s" : "{0:D}:{1:D}");
			return string.Format(format, (int)timeSpan.TotalMinutes, timeSpan.Seconds);
		case TimeFormatOptions.DaysHours:
			format = (formatWithTokens ? "{0:D2}d:{1:D2}h" : "{0:D2}:{1:D2}");
			return string.Format(format, (int)timeSpan.TotalDays, timeSpan.Hours);
		case TimeFormatOptions.Minutes:
			format = (formatWithTokens ? "{0:D2}m" : "{0:D2}");
			// Whole minutes only: 119 s gives "01".
			return string.Format(format, (int)timeSpan.TotalMinutes);
		default:
			// Reached only for values outside the enum; returns the clamped count as plain digits.
			return seconds.ToString();
		}
	}

	public static DateTime ConvertUnixToDateTime(int unixTime)
	{
		// Adds the seconds to the UTC epoch, then converts to the device's local time zone.
		return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTime).ToLocalTime();
	}

	public static int ConvertDateTimeToUnix(DateTime dateTime)
	{
		// Subtract does not look at DateTime.Kind, so the value is counted as if it were UTC.
		return (int)dateTime.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	public static string ConvertDateString(string dateString, string oldFormat, string newFormat)
	{
		DateTime dateTime;
		// A null provider means the current culture's format info; on failure the input string is
		// returned unchanged.
		if (DateTime.TryParseExact(dateString, oldFormat, null, DateTimeStyles.None, out dateTime))
		{
			return string.Format("{0:" + newFormat + "}", dateTime);
		}
		return dateString;
	}

	public static string ConvertUnixToDateString(int unixTime, string format)
	{
		// The local date is formatted directly with the requested format.
		return string.Format("{0:" + format + "}", ConvertUnixToDateTime(unixTime));
	}

	public static int? ConvertDateStringToUnix(string dateString, string format)
	{
		DateTime dateTime;
		if (DateTime.TryParseExact(dateString, format, null, DateTimeStyles.None, out dateTime))
		{
			// The parsed value has Unspecified kind, so its wall-clock time is counted as UTC.
			return ConvertDateTimeToUnix(dateTime);
		}
		return null;
	}

	public static bool TryToConvertDateStringToDateTime(string dateString, string format, out DateTime dateTime)
	{
		return DateTime.TryParseExact(dateString, format, null, DateTimeStyles.None, out dateTime);
	}

	public static DateTime? ConvertDateStringToDateTime(string dateString, string format)
	{
		DateTime result;
		if (DateTime.TryParseExact(dateString, format, null, DateTimeStyles.None, out result))
		{
			return result;
		}
		return null;
	}

	public static string GetCurrentTimeZone()
	{
		TimeZone currentTimeZone = TimeZone.CurrentTimeZone;
		// The offset is measured at the current moment, so it includes any daylight saving now in
		// effect.
		TimeSpan utcOffset = currentTimeZone.GetUtcOffset(DateTime.Now);
		// A plus is added only for offsets of zero or more. Negative hours carry their own minus
		// sign and the minutes use their absolute value, so -3:30 gives "-03:30" and +5:45 gives
		// "+05:45".
		string text = (!(utcOffset.TotalMinutes >= 0.0)) ? string.Empty : "+";
		return text + string.Format("{0:D2}:{1:D2}", (int)utcOffset.TotalHours, Mathf.Abs(utcOffset.Minutes));
	}
}
