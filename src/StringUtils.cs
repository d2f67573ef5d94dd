using System.Globalization;

/// <summary>Text formatting for the interface.</summary>
public static class StringUtils
{
    /// <summary>
    /// Formats a time in seconds as "mm:ss" (whole seconds, cut down; a negative time shows
    /// "00:00"). With showMilliseconds, ".mmm" follows.
    /// </summary>
    public static string MillisecondsToTime(float time, bool showMilliseconds)
    {
        if (time < 0f || float.IsNaN(time)) time = 0f;
        int ms = (int)System.Math.Floor(time * 1000.0);
        string text = (ms / 60000).ToString("00", CultureInfo.InvariantCulture) + ":"
            + (ms / 1000 % 60).ToString("00", CultureInfo.InvariantCulture);
        if (showMilliseconds) text += "." + (ms % 1000).ToString("000", CultureInfo.InvariantCulture);
        return text;
    }
}
