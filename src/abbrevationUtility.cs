using System;
using System.Globalization;

/// <summary>
/// Short amounts for labels: below 1000 the whole number, then K, M, B and T with up to two
/// decimals, cut rather than rounded. For example 950.7 gives "950" and 2350000 gives "2.35M".
/// </summary>
public static class abbrevationUtility
{
    private static readonly string[] suffixes = { "", "K", "M", "B", "T" };

    public static string convert(double value)
    {
        int i = 0;
        while (value >= 1000 && i < suffixes.Length - 1)
        {
            value /= 1000;
            i++;
        }
        double cut = i == 0 ? Math.Floor(value) : Math.Floor(value * 100 + 1e-9) / 100;
        return cut.ToString("0.##", CultureInfo.InvariantCulture) + suffixes[i];
    }
}
