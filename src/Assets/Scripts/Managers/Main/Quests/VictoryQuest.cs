/*
 * Defines a victory-count quest. Random.Range(0, 6) yields 0 to 5. Values 0 to 4 set a hero type,
 * need 2 wins and use the second text. A 5 keeps the untyped 3-win default. Both static methods
 * count a win only while the player and at least one hero have health left.
 */
using System.Linq;
using UnityEngine;

public class VictoryQuest : DailyQuest
{
    public VictoryQuest()
    {
        this.Id = 5;
        this.MaxSteps = 3;
        this.TextFormat = "[VictoryQuest1]";
        
        var r = UnityEngine.Random.Range(0, 6);
        if(r < 5)
        {
            this.Type = (GameManager.TYPE)r;
            this.MaxSteps = 2;
            this.TextFormat = "[VictoryQuest2]";
        }
    }

    public static void CompleteQuest(GameManager gameManager, DailyQuest quest)
    {
        if(gameManager.Player1.currentHealth > 0 && gameManager.Player1.heroManager.Getheroes().Any(h => h.Health > 0))
        {
            if(quest.Type != null)
            {
                // A typed quest advances only when none of the player's heroes has that type.
                quest.CurrentSteps += gameManager.Player1.heroManager.Getheroes().Any(h => h.Type == quest.Type.Value) ? 0 : 1;
            }
            else
            {
                quest.CurrentSteps++;
            }
        }
    }

    public static bool WillQuestProgress(GameManager gameManager, DailyQuest quest)
    {
        if(gameManager.Player1.currentHealth > 0 && gameManager.Player1.heroManager.Getheroes().Any(h => h.Health > 0))
        {
            return quest.Type == null || !gameManager.Player1.heroManager.Getheroes().Any(h => h.Type == quest.Type.Value);
        }

        return false;
    }
}
