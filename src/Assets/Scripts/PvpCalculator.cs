/*
 * Computes a new PvP score from both players' scores and the match result.
 */
using System;
using System.Linq;
using UnityEngine;

public static class PvpCalculator
{
    public static int GetNewScore(int myScore, int hisScore, bool isAWin)
    {
        // Integer gap divided by 50 and clamped to -20..25. Example: 1000 against 800 gives -4, so
        // a win gives 1051 and a loss 996.
        var bonus = (hisScore - myScore) / 50;
        bonus = Math.Min(bonus, 25);
        bonus = Math.Max(bonus, -20);

        if (isAWin)
        {
            return myScore + 55 + bonus;
        }
        else
        {
            return Math.Max(0, myScore + bonus);
        }
    }
}
