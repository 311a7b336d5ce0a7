/*
 * Keeps the player's daily quests current and shows them. SyncQuests asks SyncManager to sync. On
 * success it adds one short and one long quest for each missing day, at most three days back, and
 * keeps the two newest of each. It then colors the indicator and pushes the data; a successful
 * push sets _isSync, so later calls skip the server. On failure it drops quests two or more days
 * old, shows the rest, and reports an error only if none remain. DisplayQuests rebuilds one
 * element per layout slot, and finished quests get a handler that pays out through RewardQuest.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;

public class QuestManagerNew : MonoBehaviour
{
    public Transform[] shortQuestLayouts;
    public Transform[] longQuestLayouts;
    public Image exclamationPoint;
    public AlertTool alert;
    public MoneyManager money;
    /// <summary>
    /// Set only from SyncCurrentData's result after a successful quest sync; once true, SyncQuests
    /// just runs its callback.
    /// </summary>
    private bool _isSync = false;

    private void Start()
    {
        // Start empties the layouts and only recolors the indicator after syncing; Enable is what
        // fills the slots.
        ClearScreen();
        SyncQuests(() =>
        {
            if(exclamationPoint != null)
            {
                // Three indicator states: some quest finished, some quest still pending, or no
                // quests at all.
                if(PlayerInfo.PlayerData.ShortQuests.Any(q => q.CurrentSteps >= q.MaxSteps) || PlayerInfo.PlayerData.LongQuests.Any(q => q.CurrentSteps >= q.MaxSteps))
                {
                    exclamationPoint.color = CustomColorUtility.Parse("14FF0BFF");
                }
                else if(PlayerInfo.PlayerData.ShortQuests.Any() || PlayerInfo.PlayerData.LongQuests.Any())
                {
                    exclamationPoint.color = CustomColorUtility.Parse("FFB20BFF");
                }
                else
                {
                    exclamationPoint.color = CustomColorUtility.Parse("898989FF");
                }
            }
        });

    }

    public void Enable()
    {
        // On failure SyncQuests has already displayed the surviving quests; this alert appears for
        // 2 seconds only when none survived.
        SyncQuests(DisplayQuests,
            () => 
            {
                alert.Display(Translator.Get("[OfflineQuests]"), 2f);
            });
    }

    public void SyncQuests(Action callback = null, Action error = null)
    {
        // With no indicator or an earlier successful sync, no server call is made and only
        // callback runs, never error.
        if(exclamationPoint == null || _isSync)
        {
            callback?.Invoke();
            return;
        }

        // Null lists become empty ones so the Add, RemoveAll and Any calls below work.
        PlayerInfo.PlayerData.LongQuests = PlayerInfo.PlayerData.LongQuests ?? new List<DailyQuest>();
        PlayerInfo.PlayerData.ShortQuests = PlayerInfo.PlayerData.ShortQuests ?? new List<DailyQuest>();

        SyncManager.Current().SyncQuests((success) => 
        {
            if(success)
            {
                // Caps catch-up at three days. Example: last date a week ago, today D. It is moved
                // to D-3, and the loop adds pairs for D-2, D-1 and D. If the last date is already
                // today, nothing is added.
                if(PlayerInfo.PlayerData.LatestLongQuestDate < DateTime.Today.AddDays(-3))
                {
                    PlayerInfo.PlayerData.LatestLongQuestDate = DateTime.Today.AddDays(-3);
                }

                while(PlayerInfo.PlayerData.LatestLongQuestDate < DateTime.Today)
                {
                    PlayerInfo.PlayerData.LatestLongQuestDate = PlayerInfo.PlayerData.LatestLongQuestDate.AddDays(1);
                    // The previous quest id is passed in, and the new id is stored for the next
                    // day's pick.
                    var quest = DailyQuest.GetRandom(PlayerInfo.PlayerData.LatestLongQuestId);
                    quest.StartDate = PlayerInfo.PlayerData.LatestLongQuestDate;
                    PlayerInfo.PlayerData.LatestLongQuestId = quest.Id;
                    PlayerInfo.PlayerData.ShortQuests.Add(quest);
                    // Each day yields a short quest and its long clone, both with the same
                    // StartDate.
                    PlayerInfo.PlayerData.LongQuests.Add(quest.CloneAsLong());
                }

                // Only the two most recent quests by StartDate are kept. After a three-day
                // catch-up, the oldest pair is dropped.
                PlayerInfo.PlayerData.ShortQuests = PlayerInfo.PlayerData.ShortQuests.OrderByDescending(q => q.StartDate).Take(2).ToList();
                PlayerInfo.PlayerData.LongQuests = PlayerInfo.PlayerData.LongQuests.OrderByDescending(q => q.StartDate).Take(2).ToList();

                if(exclamationPoint != null)
                {
                    if(PlayerInfo.PlayerData.ShortQuests.Any(q => q.CurrentSteps >= q.MaxSteps) || PlayerInfo.PlayerData.LongQuests.Any(q => q.CurrentSteps >= q.MaxSteps))
                    {
                        exclamationPoint.color = CustomColorUtility.Parse("14FF0BFF");
                    }
                    else if(PlayerInfo.PlayerData.ShortQuests.Any() || PlayerInfo.PlayerData.LongQuests.Any())
                    {
                        exclamationPoint.color = CustomColorUtility.Parse("FFB20BFF");
                    }
                    else
                    {
                        exclamationPoint.color = CustomColorUtility.Parse("898989FF");
                    }
                }

                // callback runs whatever the push returns. A failed push leaves _isSync false, so
                // the next call syncs again.
                SyncManager.Current().SyncCurrentData(true, (synced, message) => 
                {
                    _isSync = synced;
                    callback?.Invoke();
                });
            }
            else
            {
                exclamationPoint.color = CustomColorUtility.Parse("898989FF");
                // Example with today D: a quest started D-2 gives D-2+2 = D <= D and is removed,
                // while one from D-1 stays.
                PlayerInfo.PlayerData.LongQuests.RemoveAll(q => q.StartDate.AddDays(2) <= DateTime.Today);
                PlayerInfo.PlayerData.ShortQuests.RemoveAll(q => q.StartDate.AddDays(2) <= DateTime.Today);
                SyncManager.Current().SyncCurrentData(false);
                // Surviving quests are shown even offline; error fires only when both lists end up
                // empty.
                DisplayQuests();
                
                if(!PlayerInfo.PlayerData.LongQuests.Any() && !PlayerInfo.PlayerData.ShortQuests.Any())
                {
                    error?.Invoke();
                }
            }
        });
        
    }

    private void ClearScreen()
    {
        for(var i=0; i<shortQuestLayouts.Length;i++)
        {
            shortQuestLayouts[i].DeleteAllChilds();
            longQuestLayouts[i].DeleteAllChilds();
        }
    }

    private void DisplayQuests()
    {
        if(exclamationPoint != null)
        {
            if(PlayerInfo.PlayerData.ShortQuests.Any(q => q.CurrentSteps >= q.MaxSteps) || PlayerInfo.PlayerData.LongQuests.Any(q => q.CurrentSteps >= q.MaxSteps))
            {
                exclamationPoint.color = CustomColorUtility.Parse("14FF0BFF");
            }
            else if(PlayerInfo.PlayerData.ShortQuests.Any() || PlayerInfo.PlayerData.LongQuests.Any())
            {
                exclamationPoint.color = CustomColorUtility.Parse("FFB20BFF");
            }
            else
            {
                exclamationPoint.color = CustomColorUtility.Parse("898989FF");
            }
        }
        
        for(var i=0; i<shortQuestLayouts.Length;i++)
        {
            shortQuestLayouts[i].DeleteAllChilds();
            // Slot i shows quest i; slots beyond the list count stay empty after being cleared.
            if(PlayerInfo.PlayerData.ShortQuests.Count > i)
            {
                var quest = PlayerInfo.PlayerData.ShortQuests[i];
                var newElement = PrefabManager.Instantiate<GameObject>("Prefabs/Quests/ShortQuest", shortQuestLayouts[i]).GetComponent<QuestElement>();
                newElement.SetDesc(quest.Text);
                newElement.SetReward(quest.Reward);
                newElement.SetSteps(quest.CurrentSteps, quest.MaxSteps);

                if(quest.CurrentSteps >= quest.MaxSteps)
                {
                    newElement.AddRewardEvent(() => 
                    {
                        // The index is looked up at click time because earlier rewards may have
                        // removed items and shifted positions.
                        RewardQuest(true, PlayerInfo.PlayerData.ShortQuests.IndexOf(quest));
                    });
                }
            }
        }
        for(var i=0; i<longQuestLayouts.Length;i++)
        {
            longQuestLayouts[i].DeleteAllChilds();
            if(PlayerInfo.PlayerData.LongQuests.Count > i)
            {
                var quest = PlayerInfo.PlayerData.LongQuests[i];
                var newElement = PrefabManager.Instantiate<GameObject>("Prefabs/Quests/LongQuest", longQuestLayouts[i]).GetComponent<QuestElement>();
                newElement.SetDesc(quest.Text);
                // Long quests show no reward amount; their reward is the chest opened in
                // RewardQuest.
                newElement.SetSteps(quest.CurrentSteps, quest.MaxSteps);

                if(quest.CurrentSteps >= quest.MaxSteps)
                {
                    newElement.AddRewardEvent(() => 
                    {
                        RewardQuest(false, PlayerInfo.PlayerData.LongQuests.IndexOf(quest));
                    });
                }
            }
        }
    }

    private void RewardQuest(bool shortQuest, int i)
    {
        if(shortQuest)
        {
            // The reward is read before RemoveAt. Without a MoneyManager, the money is added
            // directly and synced.
            var reward = PlayerInfo.PlayerData.ShortQuests[i].Reward;
            PlayerInfo.PlayerData.ShortQuests.RemoveAt(i);
            if(money != null)
            {
                money.Add(reward);
            }
            else
            {
                PlayerInfo.PlayerData.CurrentMoney += reward;
                SyncManager.Current().SyncCurrentData(true);
            }
            DisplayQuests();
        }
        else
        {
            // The long quest is removed and the screen redrawn only when ChestManager invokes this
            // callback.
            ChestManager.Current().Display(() => 
            {
                PlayerInfo.PlayerData.LongQuests.RemoveAt(i);
                DisplayQuests();
            });
        }
    }

    public void ForceQuestsToEnd()
    {
    }

    public void ForceAddQuest()
    {
    }
}
