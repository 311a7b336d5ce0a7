/*
 * Advances the player's daily quests and shows each one that progressed in a slot of a results
 * panel, with a claim action once it is finished. Short quests are checked first, then long ones,
 * and both share one slot counter, so long quests fill the slots after the short ones. Claiming a
 * finished quest removes it from the player data and empties its slot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestDisplayer : MonoBehaviour {

    public GameObject panel;

    /// <summary>
    /// Each progressing quest is advanced, then drawn into the next free slot; for example, two
    /// short quests and one long quest that progress land in Quest1, Quest2 and Quest3.
    /// </summary>
    public void MakeQuestsProgress(GameManager gameManager) {

        int i = 0;

        // parcourir les quetes courtes et regarder si elles avancent
        for (int j = 0; j < PlayerInfo.PlayerData.ShortQuests.Count; j++) {
            DailyQuest quest = PlayerInfo.PlayerData.ShortQuests[j];
            if (quest.WillQuestProgress(gameManager)) {
                //la quête a avancé, on la track
                quest.CompleteQuest(gameManager);
                // The pre-increment numbers slots from 1, and the matching left and right chains
                // share the same number.
                Transform parent = panel.transform.FindChildRecursively($"Quest{++i}");
                QuestElement element = PrefabManager.Instantiate<GameObject>("Prefabs/Quests/ShortQuest",
                    parent).GetComponent<QuestElement>();
                element.SetDesc(quest.Text);
                element.SetReward(quest.Reward);
                element.SetSteps(quest.CurrentSteps, quest.MaxSteps);
                // The claim action is attached only once the steps reach the maximum.
                if (quest.CurrentSteps >= quest.MaxSteps)
                    element.AddRewardEvent(() => RewardQuest(true, quest.Token, parent));
                
                parent.gameObject.SetActive(true);
                panel.transform.FindChildRecursively($"Left chain {i}").gameObject.SetActive(true);
                panel.transform.FindChildRecursively($"Right chain {i}").gameObject.SetActive(true);
            }
        }

        // parcourir les quetes longues et regarder si elles avancent
        for (int j = 0; j < PlayerInfo.PlayerData.LongQuests.Count; j++) {
            DailyQuest quest = PlayerInfo.PlayerData.LongQuests[j];
            if (quest.WillQuestProgress(gameManager)) {
                //la quête a avancé, on la track
                quest.CompleteQuest(gameManager);
                // The counter carries on from the short-quest loop, so these slots never overlap
                // the short ones.
                Transform parent = panel.transform.FindChildRecursively($"Quest{++i}");
                QuestElement element = PrefabManager.Instantiate<GameObject>("Prefabs/Quests/LongQuest",
                    parent).GetComponent<QuestElement>();
                element.SetDesc(quest.Text);
                element.SetSteps(quest.CurrentSteps, quest.MaxSteps);
                if (quest.CurrentSteps >= quest.MaxSteps) {
                    element.AddRewardEvent(() => RewardQuest(false, quest.Token, parent));
                }
                
                parent.gameObject.SetActive(true);
                panel.transform.FindChildRecursively($"Left chain {i}").gameObject.SetActive(true);
                panel.transform.FindChildRecursively($"Right chain {i}").gameObject.SetActive(true);
            }
        }

        // The panel is shown even when no quest progressed.
        panel.SetActive(true);
    }

    private void RewardQuest(bool shortQuest, string token, Transform parent) {
       
        if (shortQuest) {
            // Single throws unless exactly one quest has this token.
            DailyQuest quest = PlayerInfo.PlayerData.ShortQuests.Single(q => q.Token == token);
            // The reward is read before the quest is removed from the list.
            int reward = quest.Reward;
            PlayerInfo.PlayerData.ShortQuests.Remove(quest);
            PlayerInfo.PlayerData.CurrentMoney += reward;
            SyncManager.Current().SyncCurrentData(true, null);
        } else {
            // For long quests, removal happens only when the chest display invokes this callback.
            ChestManager.Current().Display(() => {
                DailyQuest quest = PlayerInfo.PlayerData.LongQuests.Single(q => q.Token == token);
            
                PlayerInfo.PlayerData.LongQuests.Remove(quest);
            });
        }
        // The slot is emptied right away, even before a long quest's callback has run.
        parent.DeleteAllChilds();
    }

}
