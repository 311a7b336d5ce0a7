using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Queues game actions and posts them to the server one at a time, in the order they were added.
/// Nothing is sent until SetConnectionId has been called.
/// </summary>
public class TalkingHub : MonoBehaviour
{
    public Action OnEmptyQueue;
    public Action Disconnected;

    /// <summary>
    /// Ensemble des actions a envoyer au serveur
    /// </summary>
    private List<GameAction> _pendingActions = new List<GameAction>();
    
    /// <summary>
    /// The action now being sent. While it is not null, Update starts no other send, so at most one
    /// request is in flight.
    /// </summary>
    private GameAction _pendingAction;

    private string _url;

    private bool _isInitialized;

    /// <summary>
    /// Recuperation de l'instance du talking hub
    /// </summary>
    public static TalkingHub Current ()
    {
        return FindObjectOfType<TalkingHub>();
    }

    /// <summary>
    /// Detection de changement
    /// </summary>
    void Update ()
    {
        // Waits for a connection id and for the current send to finish.
        if (!_isInitialized || _pendingAction != null)
            return;

        if (_pendingActions.Any())
        {
            // The action stays in the list until its send succeeds, so order is kept and a failed
            // action is sent again.
            _pendingAction = _pendingActions.First();
            StartCoroutine(SendAction());
        }
        else if (OnEmptyQueue != null)
        {
            // One-shot: the callback is cleared once it has fired.
            OnEmptyQueue();
            OnEmptyQueue = null;
        }
    }

    public void SetConnectionId (string connectionId)
    {
        // For example, connectionId "abc" gives SERVER_BASE_URL + "play/abc/actions".
        _url = $"{Globals.SERVER_BASE_URL}play/{connectionId}/actions";
        _isInitialized = true;
    }

    /// <summary>
    /// Envoie de l'action au serveur
    /// </summary>
    private IEnumerator SendAction ()
    {
        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        var json = JsonConvert.SerializeObject(_pendingAction);

        Debug.Log($"Sending {_pendingAction.Action}");

        int tryCount = 0;
        string error = string.Empty;
        bool success = false;
        // Up to 5 attempts, one after another with no delay.
        while (!success && tryCount < 5)
        {
            tryCount++;
            var client = new WWW(_url, System.Text.Encoding.UTF8.GetBytes(json), headers);
            yield return client;
            error = client.error;
            success = string.IsNullOrEmpty(client.error);
        }

        if (success)
        {
            Debug.Log($"Successfully sent {_pendingAction.Action}");
            _pendingActions.Remove(_pendingAction);
            _pendingAction = null;
            // ActionId goes up only after a successful send.
            NetworkGameManager.ActionId++;
        }
        else
        {
            Debug.Log(error);
            _pendingAction = null; // still queued: sent again by the next Update
            if (Disconnected != null)
                Disconnected();
            // On failure the one-shot empty-queue callback still fires and is cleared, even though
            // the action stays in the queue.
            if (OnEmptyQueue != null)
            {
                OnEmptyQueue();
                OnEmptyQueue = null;
            }
        }
    }

    /// <summary>
    /// Envoie d'une notification pour changement de cristaux
    /// </summary>
    public void SwitchCristals ()
    {
        // Default swap, from (0,0) to (0,1).
        SwitchCristals(0, 0, 0, 1);
    }

    /// <summary>
    /// Envoie d'une notification pour changement de cristaux
    /// </summary>
    public void SwitchCristals (int x1, int y1, int x2, int y2)
    {
        Debug.Log("Queuing SwitchCristals");
        _pendingActions.Add(new GameAction
        {
            Action = GameAction.ACTION.SwitchCristals,
            XStart = x1,
            YStart = y1,
            XEnd = x2,
            YEnd = y2
        });
    }

    /// <summary>
    /// Envoie d'une notification pour changement de héro
    /// </summary>
    public void SwitchHeroes ()
    {
        SwitchHeroes(0, 1);
    }

    /// <summary>
    /// Envoie d'une notification pour changement de héro
    /// </summary>
    public void SwitchHeroes (int y1, int y2)
    {
        Debug.Log("Queuing SwitchHeroes");
        // The two hero rows go in XStart and XEnd. YStart and YEnd are left unset.
        _pendingActions.Add(new GameAction
        {
            Action = GameAction.ACTION.SwitchHeroes,
            XStart = y1,
            XEnd = y2
        });
    }

    /// <summary>
    /// Envoie d'une notification pour utilisation de Dragon Power
    /// </summary>
    public void UseDragonPower ()
    {
        Debug.Log("Queuing UseDragonPower");
        _pendingActions.Add(new GameAction { Action = GameAction.ACTION.UseDragonPower });
    }

    /// <summary>
    /// Envoie d'une notification pour utilisation d'item
    /// </summary>
    public void UseItem ()
    {
        Debug.Log("Queuing UseItem");
        _pendingActions.Add(new GameAction { Action = GameAction.ACTION.UseItem });
    }

    /// <summary>
    /// Envoie d'une notification pour fin de tour
    /// </summary>
    public void EndTurn ()
    {
        Debug.Log("Queuing EndTurn");
        _pendingActions.Add(new GameAction { Action = GameAction.ACTION.EndTurn });
    }

    /// <summary>
    /// Envoie d'une notification pour quitter la partie
    /// </summary>
    public void QuitGame ()
    {
        Debug.Log("Queuing QuitGame");
        _pendingActions.Add(new GameAction { Action = GameAction.ACTION.Quit });
    }
}
