/*
 * Static date helpers: they parse and reformat date strings under fixed cultures, format the local
 * time, and give Unix time in seconds, optionally shifted by a per-user offset.
 */
using System;
using System.Globalization;

internal sealed class DateHelper
{
    public DateHelper()
    {
    }

    public static string ConvertDateString(string value, string format)
    {
        DateTime dateTime = default(DateTime);
        CultureInfo cultureInfo = new CultureInfo(StringTable.bti(-2033469034));
        if (DateTime.TryParseExact(value, format, cultureInfo, DateTimeStyles.None, out dateTime))
        {
            return dateTime.ToString(StringTable.bti(-2033475428));
        }

        // Input that is not in exactly the given format returns an empty string instead of
        // throwing.
        return string.Empty;
    }

    public static DateTime ParseDate(string value)
    {
        CultureInfo culture = new CultureInfo(StringTable.bti(-2033493469));
        return DateTime.Parse(value, culture);
    }

    public static string GetNowString()
    {
        CultureInfo provider = new CultureInfo(StringTable.bti(-2033493469));
        return DateTime.Now.ToString(StringTable.bti(-2033475428), provider);
    }

    public static string GetUnixTimestampString()
    {
        // The int cast drops fractional seconds, so the result counts whole seconds since
        // 1970-01-01 measured against UTC now.
        return Convert.ToString((int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
    }

    public static int GetAdjustedTimestamp()
    {
        // Adds the current user's TimeStampDiff to the current Unix seconds; for example, 1000
        // plus -30 gives 970.
        int num = int.Parse(DateHelper.GetUnixTimestampString());
        int timeStampDiff = ServiceLocator2.GetLogger().GetCurrentUser().TimeStampDiff;
        return num + timeStampDiff;
    }
}
