using System;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Display and time helpers. Big numbers are shortened with a suffix per thousand (1.5K, 2.25M,
/// then aa, ab, ...); times are stored as UTC ticks or Unix seconds.
/// </summary>
public static class SystemExtensions
{
    private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

    public static string ToDecimalDisplay(this double value)
    {
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        int group = 0;
        double shown = Math.Abs(value);
        while (shown >= 1000.0)
        {
            shown /= 1000.0;
            group++;
        }

        // Two decimals at most, cut and not rounded, so 999.999 never shows as 1000.
        shown = Math.Floor(shown * 100.0) / 100.0;
        string text = (value < 0 ? -shown : shown).ToString("0.##", CultureInfo.InvariantCulture);

        return text + GetSuffix(group);
    }

    public static string ToDecimalDisplay(this long value)
    {
        return ((double)value).ToDecimalDisplay();
    }

    public static string ToDecimalDisplay(this int value)
    {
        return ((double)value).ToDecimalDisplay();
    }

    public static string ToDecimalDisplay(this float value)
    {
        return ((double)value).ToDecimalDisplay();
    }

    public static string ToDecimalDisplay(this ObscuredDouble value)
    {
        return ((double)value).ToDecimalDisplay();
    }

    private static string GetSuffix(int group)
    {
        if (group < suffixes.Length)
        {
            return suffixes[group];
        }

        // After T come two letters: aa, ab, ... az, ba, ...
        int index = group - suffixes.Length;
        return string.Concat((char)('a' + index / 26 % 26), (char)('a' + index % 26));
    }

    /// <summary>
    /// Seconds as m:ss, or h:mm:ss from an hour; negative times show as 0:00.
    /// </summary>
    public static string ToTimeFormat(this double seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(seconds)));

        if (time.TotalHours >= 1)
        {
            return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
        }

        return string.Format("{0}:{1:00}", time.Minutes, time.Seconds);
    }

    public static string ToTimeFormat(this float seconds)
    {
        return ((double)seconds).ToTimeFormat();
    }

    public static string ToPercent(this ObscuredFloat value)
    {
        return ((float)value * 100f).ToString("0.##", CultureInfo.InvariantCulture) + "%";
    }

    public static DateTime ToDateTime(this long ticks)
    {
        return new DateTime(ticks, DateTimeKind.Utc);
    }

    public static float ToSeconds(this long ticks)
    {
        return (float)TimeSpan.FromTicks(ticks).TotalSeconds;
    }

    public static DateTime UnixTimeToDateTime(this int unixTime)
    {
        return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unixTime);
    }

    /// <summary>
    /// Local time of a message: HH:mm today, dd.MM HH:mm on another day.
    /// </summary>
    public static string ToDateTimeChatFormat(this int unixTime)
    {
        DateTime time = unixTime.UnixTimeToDateTime().ToLocalTime();

        return time.Date == DateTime.Now.Date ? time.ToString("HH:mm") : time.ToString("dd.MM HH:mm");
    }
}
