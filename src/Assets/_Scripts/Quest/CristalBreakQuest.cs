/*
 * Daily quest with Id 1 that counts crystal breaks in the last game, either across all colours or
 * for one random colour. Both static helpers read GameHistory.LastGame, which must be set before
 * they run, and DailyQuest reaches them through its Id switch.
 */
using System;
using System.Linq;
using UnityEngine;

public class CristalBreakQuest : DailyQuest
{
    public CristalBreakQuest()
    {
        Id = 1;
        MaxSteps = 300;
        TextFormat = "[CristalBreakQuest1]";
        // Integer Random.Range excludes the upper bound, so r is 0–5. Values 0–4 are cast to a
        // TYPE with a target of 75, and 5 (one chance in six) keeps all colours with a target of
        // 300.
        var r = UnityEngine.Random.Range(0, 6);
        if (r < 5)
        {
            Type = (GameManager.TYPE)r;
            MaxSteps = 75;
            TextFormat = "[CristalBreakQuest2]";
        }
    }
    public static void CompleteQuest(GameManager gameManager, DailyQuest quest)
    {
        int broke = 0;
        if(quest.Type.HasValue)
        {
            broke = GameHistory.LastGame.CristalBreaks[(int)quest.Type.Value];
        }
        else
        {
            broke = GameHistory.LastGame.CristalBreaks.Sum();
        }

        // Progress is capped at MaxSteps, so 70 of 75 plus 12 breaks gives 75, not 82.
        quest.CurrentSteps = Math.Min(quest.CurrentSteps + broke, quest.MaxSteps);
    }

    public static bool WillQuestProgress(GameManager gameManager, DailyQuest quest)
    {
        int broke = 0;
        if (quest.Type.HasValue)
        {
            broke = GameHistory.LastGame.CristalBreaks[(int)quest.Type.Value];
        }
        else
        {
            broke = GameHistory.LastGame.CristalBreaks.Sum();
        }

        return broke > 0;
    }
}
