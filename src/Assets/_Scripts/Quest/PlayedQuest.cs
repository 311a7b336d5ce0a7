/*
 * Daily quest with Id 4 that counts games played. It asks for five games of any kind, or, for a
 * random colour, three games in which Player1's heroes include one of that colour.
 */
using System.Linq;
using UnityEngine;

public class PlayedQuest : DailyQuest
{
    public PlayedQuest()
    {
        Id = 4;
        MaxSteps = 5;
        TextFormat = "[PlayedQuest1]";
        // As in CristalBreakQuest, r is 0–5, and only 5 leaves Type null and keeps the five-game
        // target.
        var r = UnityEngine.Random.Range(0, 6);
        if (r < 5)
        {
            Type = (GameManager.TYPE)r;
            MaxSteps = 3;
            TextFormat = "[PlayedQuest2]";
        }
    }
    
    public static void CompleteQuest(GameManager gameManager, DailyQuest quest)
    {
        if(quest.Type.HasValue)
        {
            // Adds at most one per game, however many heroes match the colour.
            quest.CurrentSteps += gameManager.Player1.heroManager.Getheroes().Any(h => h.Type == quest.Type.Value) ? 1 : 0;
        }
        else
        {
            quest.CurrentSteps++;
        }
    }

    public static bool WillQuestProgress(GameManager gameManager, DailyQuest quest)
    {
        return !quest.Type.HasValue || gameManager.Player1.heroManager.Getheroes().Any(h => h.Type == quest.Type.Value);
    }
}
