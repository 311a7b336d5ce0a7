/*
 * Daily quest with Id 2, rewarding 30, that counts consecutive games survived. It only progresses
 * while AIManager.IsNetwork is set.
 */
using System.Linq;

public class PvpQuest : DailyQuest
{
    public PvpQuest()
    {
        Id = 2;
        MaxSteps = 2;
        TextFormat = "[PvpQuest]";
        Reward = 30;
    }
    public static void CompleteQuest(GameManager gameManager, DailyQuest quest)
    {
        // Once the quest is complete, later games neither add to nor reset its progress.
        if(quest.CurrentSteps >= quest.MaxSteps)
        {
            return;
        }

        if(gameManager.Player1.currentHealth > 0 && gameManager.Player1.heroManager.Getheroes().Any(h => h.Health > 0))
        {
            quest.CurrentSteps++;
        }
        else
        {
            // If Player1's health is zero or less, or every hero has zero health or less, the
            // streak restarts, so 1 of 2 goes back to 0.
            quest.CurrentSteps = 0;
        }
    }

    public static bool WillQuestProgress(GameManager gameManager, DailyQuest quest)
    {
        return AIManager.IsNetwork;
    }
}
