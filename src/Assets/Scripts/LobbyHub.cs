/*
 * Registers this client with the game server under a fresh GUID and fetches the match seed.
 * JoinGame posts the local player as JSON, passes the new connection id to ListeningHub and
 * TalkingHub on success, and reports the opponent through its callback. GetSeed must follow
 * JoinGame because it reuses the base URL that JoinGame builds.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LobbyHub : MonoBehaviour
{
    private string _connectionId;

    private string _baseUrl;

    public string GetConnectionId()
    {
        return _connectionId;
    }

    public static LobbyHub Current()
    {
        return FindObjectOfType<LobbyHub>();
    }

    /// <summary>
    /// Variant with no callback, usable from a UI event.
    /// </summary>
    public void JoinGame()
    {
        StartCoroutine(JoinGame(null));
    }

    public IEnumerator JoinGame(Action<bool, JsonPlayer> callback)
    {
        // Every join gets a new connection id, so calling JoinGame again replaces the previous
        // session's URL.
        _connectionId = Guid.NewGuid().ToString();
        _baseUrl = string.Format("{0}play/{1}", Globals.SERVER_BASE_URL, _connectionId);

        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");

        var jsonPlayer = JsonPlayer.Get(_connectionId);
        var json = JsonConvert.SerializeObject(jsonPlayer);

        var url = string.Format("{0}/joingame", _baseUrl);
        var client = new WWW(url, Encoding.UTF8.GetBytes(json), headers);

        yield return client;

        JsonPlayer player = null;
        var success = false;
        if (string.IsNullOrEmpty(client.error))
        {
            success = true;
            Debug.Log("JoinGame successfully");
            // The body returned here is read as the opponent's player data.
            player = JsonConvert.DeserializeObject<JsonPlayer>(client.text);

            var listeningHub = ListeningHub.Current();
            listeningHub?.SetConnectionId(_connectionId);

            var talkingHub = TalkingHub.Current();
            talkingHub?.SetConnectionId(_connectionId);
        }
        else if (client.error == "404 Not Found")
        {
            success = true;
            Debug.Log("JoinGame: launching local match");
        }
        else
        {
            // Any other error reports failure with a null player.
            Debug.Log(string.Format("JoinGame error: {0}", client.error));
        }

        callback?.Invoke(success, player);
    }

    public IEnumerator GetSeed(Action<bool, int> callback)
    {
        var url = string.Format("{0}/seed", _baseUrl);
        var client = new WWW(url);
        yield return client;

        var success = false;
        // On failure the callback receives false and a seed of 0.
        var seed = 0;
        if (string.IsNullOrEmpty(client.error))
        {
            success = true;
            seed = JsonConvert.DeserializeObject<int>(client.text);
        }
        else
        {
            Debug.Log(string.Format("JoinGame error: {0}", client.error));
        }

        callback?.Invoke(success, seed);
    }
}
