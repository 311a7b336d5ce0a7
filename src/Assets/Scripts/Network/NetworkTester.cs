/*
 * Shows a network debug panel only when the player name is "network". It finds the NetworkHub,
 * points its debug console at the panel's Text and starts the proxy, then appends a line to that
 * Text for each error, reconnection, "notify" message and "initializeGame" event. For any other
 * name both panel objects are deactivated and _hub stays null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class NetworkTester : MonoBehaviour
{
    private NetworkHub _hub;

    void Start ()
    {
        if (PlayerInfo.PlayerData.Name == "network")
        {
            transform.Find("NetworkTester").gameObject.SetActive(true);
            _hub = FindObjectOfType<NetworkHub>();
            _hub.debugConsole = transform.Find("NetworkTesterInfo").GetComponentInChildren<Text>();

            SubscribeEvents();
        }
        else
        {
            transform.Find("NetworkTester").gameObject.SetActive(false);
            transform.Find("NetworkTesterInfo").gameObject.SetActive(false);
        }
    }

	public void SendNotification ()
    {
        // _hub is only set in the debug branch of Start, so the button does nothing for other
        // players.
        if (_hub == null)
            return;

        _hub.Notify("Test");
    }

    private void SubscribeEvents ()
    {
        _hub.StartProxy();

        _hub.OnError = error =>
        {
            transform.Find("NetworkTesterInfo").GetComponentInChildren<Text>().text += $"\r\nErreur de connexion :\r\n{error}";
        };

        _hub.OnReconnected = () =>
        {
            transform.Find("NetworkTesterInfo").GetComponentInChildren<Text>().text += "\r\nReconnecté !";
        };

        _hub.Subscribe<string>("notify", s =>
        {
            transform.Find("NetworkTesterInfo").GetComponentInChildren<Text>().text += $"\r\nMessage reçu ({s})";
        });

        _hub.Subscribe<JsonGame>("initializeGame", game =>
        {
            transform.Find("NetworkTesterInfo").GetComponentInChildren<Text>().text += $"\r\nInitialization de la partie ({game.GameId})";
        });
    }
}
