/*
 * Shortens a double for display: it divides by 1000 per unit step, adding to the caller's group
 * count, and cuts to two decimals without rounding.
 */
using System;
using System.Globalization;

public static class NumberUtils
{
    private static readonly string[] UNITS = { "", "K", "M", "B", "T" };

    // 999 -> "999", 1500 -> "1.5K", 2300000 -> "2.3M", after T: aa, ab, ... az, ba ...
    // group: the thousands the value was already divided by
    public static string ToGameDisplayString(this double value, int group = 0)
    {
        if (double.IsNaN(value) || double.IsInfinity(value))
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        double abs = Math.Abs(value);
        while (abs >= 1000d)
        {
            abs /= 1000d;
            group++;
        }

        // The 1e-6 keeps a value such as 1.15, stored just below itself, from showing as 1.14.
        abs = Math.Floor(abs * 100d + 1e-6) / 100d;

        string unit;
        if (group < UNITS.Length)
        {
            unit = UNITS[group];
        }
        else
        {
            int index = group - UNITS.Length;
            // Group 5 is index 0, "aa"; group 31 is index 26, "ba".
            unit = string.Empty + (char)('a' + index / 26) + (char)('a' + index % 26);
        }

        return (value < 0 ? "-" : "") + abs.ToString("0.##", CultureInfo.InvariantCulture) + unit;
    }
}
