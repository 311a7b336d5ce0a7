/*
 * Daily quest with Id 3 that adds the dragon power gained in GameHistory.LastGame to its progress,
 * capped at its target of 450.
 */
using System;

public class DragonPowerQuest : DailyQuest
{
    public DragonPowerQuest()
    {
        Id = 3;
        MaxSteps = 450;
        TextFormat = "[DragonPowerQuest]";
    }
    public static void CompleteQuest(GameManager gameManager, DailyQuest quest)
    {
        // Fractions are dropped before adding, so 12.9 power adds 12.
        quest.CurrentSteps = Math.Min(quest.CurrentSteps + (int)Math.Floor(GameHistory.LastGame.DragonPowerGained), quest.MaxSteps);
    }

    public static bool WillQuestProgress(GameManager gameManager, DailyQuest quest)
    {
        return GameHistory.LastGame.DragonPowerGained > 0;
    }
}
