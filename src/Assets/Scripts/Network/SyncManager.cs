/*
 * Saves the player's data on the device and uploads it as JSON in a coroutine. Each upload's
 * result sets the shared connection flag and goes to the caller's callback. The quest, hero and
 * shop syncs all go through SyncCurrentData, and ForceReconnect repeats it until an upload
 * succeeds or its tries run out. Achievements are stored in the player data and reported through
 * Unity's Social API, along with the arcade leaderboard.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class SyncManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every caller sees one state; only Send sets it, so it stays false until the first
    /// upload finishes.
    /// </summary>
    public static bool StaticIsConnected;

    public bool IsConnected => StaticIsConnected;

    private const string ArcadeLeaderBoard = "ArcadeLevel";
    private const int ReconnectTries = 10;
    private const float ReconnectDelay = 3f;

    public static SyncManager Current()
    {
        return FindObjectOfType<SyncManager>();
    }

    public void SyncCurrentData(Action<bool, string> callback)
    {
        SyncCurrentData(false, callback);
    }

    // Saves the player's data on the device, then sends it to the server; the callback gets the
    // success and, on a failure, the server's status line ("409 Conflict") or the connection error.
    public void SyncCurrentData(bool force = false, Action<bool, string> callback = null)
    {
        var data = PlayerInfo.PlayerData;
        if (string.IsNullOrEmpty(data.UserID))
        {
            // An empty UserID gets a fresh GUID before the save, so the saved data and the
            // uploaded body both carry it.
            data.UserID = Guid.NewGuid().ToString();
        }
        data.Save();
        StartCoroutine(Send(callback));
    }

    private IEnumerator Send(Action<bool, string> callback)
    {
        var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(PlayerInfo.PlayerData));
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };
        using (var client = new WWW(Globals.SERVER_BASE_URL + "api/PlayerData", body, headers))
        {
            yield return client;
            // Success means an empty error. "409 Conflict" starts with a digit and has a space at
            // index 3, so the server counts as reachable; "Cannot connect to destination host"
            // does not.
            var success = string.IsNullOrEmpty(client.error);
            // a server that answers, even with an error status, is reachable
            StaticIsConnected = success || client.error.Length > 4 && char.IsDigit(client.error[0]) && client.error[3] == ' ';
            callback?.Invoke(success, client.error);
        }
    }

    public void SyncQuests(Action<bool> callback)
    {
        SyncCurrentData(false, (success, message) => callback?.Invoke(success));
    }

    public void SyncHeroes()
    {
        SyncCurrentData(true);
    }

    public void SyncShop(Action<bool> callback)
    {
        SyncCurrentData(false, (success, message) => callback?.Invoke(success));
    }

    public void ForceReconnect(Action callback)
    {
        StartCoroutine(Reconnect(callback, ReconnectTries));
    }

    /// <summary>
    /// Each round polls once a frame until its upload's callback fires. A failure waits
    /// ReconnectDelay, then starts a new coroutine with one try fewer, so 10 tries allow at most 9
    /// waits of 3 s. If every try fails, callback is never called.
    /// </summary>
    private IEnumerator Reconnect(Action callback, int tries)
    {
        var done = false;
        var success = false;
        SyncCurrentData(false, (s, m) => { done = true; success = s; });
        while (!done)
        {
            yield return null;
        }
        if (success)
        {
            callback?.Invoke();
        }
        else if (tries > 1)
        {
            yield return new WaitForSeconds(ReconnectDelay);
            StartCoroutine(Reconnect(callback, tries - 1));
        }
    }

    // Records an achievement's progress once and reports it to the game service
    public void DisplayAchievement(string id, int progress = 1)
    {
        var data = PlayerInfo.PlayerData;
        data.EarnedAchievements = data.EarnedAchievements ?? new List<Achievement>();
        var achievement = data.EarnedAchievements.FirstOrDefault(a => a.Id == id);
        // Progress only rises: with 2 stored, a call with 1 or 2 returns at once, while a call
        // with 3 stores 3, saves it and reports it. The report's result is ignored.
        if (achievement != null && achievement.Progress >= progress)
        {
            return;
        }
        if (achievement == null)
        {
            achievement = new Achievement { Id = id };
            data.EarnedAchievements.Add(achievement);
        }
        achievement.Progress = progress;
        data.Save();
        Social.ReportProgress(id, progress, success => { });
    }

    public void DisplayAchievements()
    {
        Social.ShowAchievementsUI();
    }

    public void DisplayLeaderBoard()
    {
        Social.ShowLeaderboardUI();
    }

    public void PostArcadeLeaderBoard()
    {
        var data = PlayerInfo.PlayerData;
        // Only a level above the last one sent is reported; LastArcadeLevelSent changes only in
        // the success callback, takes the captured level, and is not saved here.
        if (data.ArcadeMaxLevel > data.LastArcadeLevelSent)
        {
            var level = data.ArcadeMaxLevel;
            Social.ReportScore(level, ArcadeLeaderBoard, success =>
            {
                if (success)
                {
                    data.LastArcadeLevelSent = level;
                }
            });
        }
    }
}
