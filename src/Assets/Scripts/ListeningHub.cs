/*
 * Polls the game server for the opponent's next action and hands it to whatever handlers are
 * assigned to the public delegates. Update drives the loop: once SetConnectionId has run, it keeps
 * one GetAction coroutine running at a time. On a later frame it dispatches the parsed action
 * through TriggerAction. NetworkGameManager.ActionId both builds each request URL and advances
 * after each dispatched action. NetworkGameManager enables or disables this component per turn,
 * and it only polls while enabled.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using UnityEngine;

public class ListeningHub : MonoBehaviour
{
    public Action<GameAction> SwitchCristals;

    public Action<GameAction> SwitchHeroes;

    public Action<GameAction> UseDragonPower;

    public Action<GameAction> UseItem;

    public Action<GameAction> EndTurn;

    public Action QuitGame;

    public Action Disconnected;

    private GameAction _pendingAction;

    private string _url;

    private bool _isInitialized;

    private bool _isListening;

    private bool _paused;

    /// <summary>
    /// Copy of NetworkGameManager.ActionId taken at each request, compared after the reply to
    /// detect that the counter moved meanwhile.
    /// </summary>
    private int _actionId = 0;

    public static ListeningHub Current()
    {
        return FindObjectOfType<ListeningHub>();
    }

    private void Update()
    {
        // Nothing is polled until SetConnectionId has built the URL.
        if (!_isInitialized) { return; }

        if (_pendingAction != null)
        {
            TriggerAction();
        }

        // _isListening keeps a single request in flight; GetAction clears it when it finishes,
        // whatever the outcome.
        if (!_isListening)
        {
            _isListening = true;
            StartCoroutine(GetAction());
        }
    }

    public void SetConnectionId(string connectionId)
    {
        _url = string.Format("{0}play/{1}/actions", Globals.SERVER_BASE_URL, connectionId);
        _isInitialized = true;
        // Starts disabled; polling begins only when a turn enables the component.
        enabled = false;
    }

    private IEnumerator GetAction()
    {
        var tryCount = 0;
        var error = string.Empty;
        var success = false;
        var json = "{}";

        // The post-increment allows five attempts (counts 0 to 4) before the hub reports
        // Disconnected.
        while (!success && tryCount++ < 5)
        {
            _actionId = NetworkGameManager.ActionId;
            Debug.Log(string.Format("Getting action {0}", _actionId));

            // For example, ActionId 3 requests .../play/{connectionId}/actions/3.
            var url = string.Format("{0}/{1}", _url, _actionId);
            var client = new WWW(url);
            yield return client;

            success = string.IsNullOrEmpty(client.error);
            json = client.text;
        }

        if (success)
        {
            // If the counter advanced while the request was pending, the reply belongs to an
            // action already handled and is dropped.
            if (_actionId == NetworkGameManager.ActionId)
            {
                _pendingAction = JsonConvert.DeserializeObject<GameAction>(json);
            }
            else
            {
                Debug.Log(string.Format("Outdated action {0} ignored", _actionId));
            }
        }
        else
        {
            Debug.Log("Disconnected!");
            Disconnected?.Invoke();
        }

        _isListening = false;
    }

    private void TriggerAction()
    {
        Debug.Log(string.Format("Action {0} received: {1}", NetworkGameManager.ActionId, _pendingAction.Action));

        switch (_pendingAction.Action)
        {
            case GameAction.ACTION.SwitchCristals:
                SwitchCristals?.Invoke(_pendingAction);
                break;
            case GameAction.ACTION.SwitchHeroes:
                SwitchHeroes?.Invoke(_pendingAction);
                break;
            case GameAction.ACTION.UseDragonPower:
                UseDragonPower?.Invoke(_pendingAction);
                break;
            case GameAction.ACTION.UseItem:
                UseItem?.Invoke(_pendingAction);
                break;
            case GameAction.ACTION.EndTurn:
                EndTurn?.Invoke(_pendingAction);
                // Ending the turn or quitting stops polling until the component is enabled again.
                enabled = false;
                break;
            case GameAction.ACTION.Quit:
                QuitGame?.Invoke();
                enabled = false;
                break;
        }

        // The counter advances for every pending action, even one whose type matches no case, so
        // the next poll asks for the following number.
        NetworkGameManager.ActionId++;
        _pendingAction = null;
    }
}
