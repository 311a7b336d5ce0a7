/*
 * Holds the server base address and formats integers compactly for display.
 */
using System;

public static class Globals
{
    public static string SERVER_BASE_URL = "https://game-server.example/";

    /// <summary>
    /// Values above 1,000 are shown in thousands and above 1,000,000 in millions, with one decimal,
    /// rounded down or, with up, rounded up. E.g. 1050 gives 10.5, floored to 10; 10 / 10 = 1,
    /// which "#.#" prints as "1k", or "1.1k" with up. 1000 itself prints "1000".
    /// </summary>
    public static string GetValueString(int value, bool up = false)
    {
        if (value > 1000000)
        {
            return GetValueString(value, 100000, up);
        }
        if (value > 1000)
        {
            return GetValueString(value, 100, up);
        }
        return value.ToString();
    }

    private static string GetValueString(int value, int multiplier, bool up)
    {
        double preValue = (double)value / multiplier;
        if (up)
        {
            preValue = Math.Ceiling(preValue);
        }
        else
        {
            preValue = Math.Floor(preValue);
        }
        switch (multiplier)
        {
            case 100000:
                return string.Format("{0:#.#}m", preValue / 10);
            case 100:
                return string.Format("{0:#.#}k", preValue / 10);
            default:
                return value.ToString();
        }
    }
}
