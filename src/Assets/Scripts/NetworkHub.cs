/*
 * Generic client for a game server, using long polling for incoming messages and a one-at-a-time
 * queue for outgoing posts. StartProxy begins a GET loop in ListenTo that reads one named
 * HubAction per response. It passes that action's parameter to every callback subscribed under the
 * lower-cased name. Outgoing calls, including subscription registrations, are queued and sent by
 * Update only when no post is in progress, and TalkTo clears that flag when its request finishes.
 * Both directions raise OnDisconnected and OnReconnected as request errors come and go, and Quit
 * stops the GET loop.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkHub : MonoBehaviour
{
    public Text debugConsole;

    public Action<string> OnError;

    public Action OnReconnected;

    public Action OnDisconnected;

    public Action OnNotification;

    public Action OnEmptyQueue;

    private string _connectionId;

    private bool _isStopped;

    /// <summary>
    /// Set while a post is in flight; Update sends nothing else until TalkTo clears it.
    /// </summary>
    private bool _isPosting;

    private Action _resetProxy;

    /// <summary>
    /// Callbacks per lower-cased method name; several may share one name.
    /// </summary>
    private Dictionary<string, List<Action<object>>> _subscriptions = new Dictionary<string, List<Action<object>>>();

    private Queue<Action> _postQueue = new Queue<Action>();

    private string BaseUrl = string.Format("{0}game/", Globals.SERVER_BASE_URL);

    public bool IsHubConnected { get; set; }

    public string ConnectionId { get { return _connectionId; } }

    private void Start()
    {
        IsHubConnected = true;
        _connectionId = Guid.NewGuid().ToString();
    }

    private void Update()
    {
        // OnEmptyQueue fires every frame in which nothing is being posted and the queue is empty.
        if (!_isPosting)
        {
            if (_postQueue.Any())
            {
                _isPosting = true;
                _postQueue.Dequeue()();
            }
            else
            {
                OnEmptyQueue?.Invoke();
            }
        }
    }

    private IEnumerator ListenTo(string url)
    {
        var getter = new WWW(url);
        yield return getter;

        // After Quit the response is discarded and no new poll is started.
        if (!_isStopped)
        {
            if (!string.IsNullOrEmpty(getter?.error))
            {
                WriteDebug("error from server: " + getter.error);
                OnDisconnected?.Invoke();
                IsHubConnected = false;
            }
            else if (!string.IsNullOrEmpty(getter?.text))
            {
                if (!IsHubConnected)
                {
                    IsHubConnected = true;
                    OnReconnected?.Invoke();
                }

                // The literal text null is the server's empty reply and dispatches nothing.
                if (getter.text == "null")
                {
                    WriteDebug("empty response");
                }
                else
                {
                    var response = JsonConvert.DeserializeObject<HubAction>(getter.text);
                    // Names are lower-cased here and in AddSubscription, so matching ignores case.
                    var method = response.Name?.ToLower();
                    WriteDebug(method + " received from server");

                    if (_subscriptions.ContainsKey(method))
                    {
                        _subscriptions[method].ForEach(a => a(response.Param));
                    }
                    else
                    {
                        WriteDebug("Received unsuscribed " + method);
                    }
                }
            }
        }

        getter.Dispose();

        WriteDebug("new call");

        // A new poll starts right after each reply, including after an error.
        if (!_isStopped)
        {
            StartCoroutine(ListenTo(url));
        }
    }

    private IEnumerator TalkTo(string url, byte[] data, Dictionary<string, string> headers)
    {
        var setter = new WWW(url, data, headers);
        yield return setter;

        if (!_isStopped)
        {
            // A post error marks the hub disconnected; a later successful post sets it connected
            // again and raises OnReconnected.
            if (!string.IsNullOrEmpty(setter.error))
            {
                WriteDebug("Post error " + setter.error);
                IsHubConnected = false;
                OnDisconnected?.Invoke();
            }
            else if (!IsHubConnected)
            {
                IsHubConnected = true;
                OnReconnected?.Invoke();
            }

            setter.Dispose();
            // _isPosting is cleared on both paths so the queue keeps draining even after Quit.
            _isPosting = false;
        }
        else
        {
            _isPosting = false;
        }
    }

    public void StartProxy()
    {
        _isStopped = false;
        var url = string.Format("{0}get/{1}", BaseUrl, _connectionId);
        StartCoroutine(ListenTo(url));
    }

    private void ResetProxy(Scene scene, LoadSceneMode mode)
    {
        ResetProxy(null);
    }

    public void ResetProxy(Action callback = null)
    {
        // Stores the callback, or an empty delegate when none is given.
        _resetProxy = callback ?? delegate { };
    }

    public void AddSubscription(string method, Action<object> callback)
    {
        var name = method?.ToLower();
        if (!_subscriptions.ContainsKey(name))
        {
            _subscriptions.Add(name, new List<Action<object>>());
        }

        // Each call also queues its own Subscribe post, even for a name already registered.
        _subscriptions[name].Add(callback);

        _postQueue.Enqueue(delegate
        {
            WriteDebug("Subscribed " + name);
            var headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/json");
            // For example, the name switchcristals posts to
            // .../game/Subscribe/{connectionId}/switchcristals.
            var url = string.Format("{0}Subscribe/{1}/{2}", BaseUrl, _connectionId, name);
            StartCoroutine(TalkTo(url, Encoding.UTF8.GetBytes("{}"), headers));
        });
    }

    public void Subscribe(string method, Action callback)
    {
        AddSubscription(method, o => callback());
    }

    public void Subscribe<T>(string method, Action<T> callback) where T : class
    {
        if (typeof(T) == typeof(string))
        {
            // Strings are passed through as they are; other types are parsed as JSON from the
            // parameter's ToString text.
            AddSubscription(method, o => callback(o as T));
        }
        else
        {
            AddSubscription(method, o => callback(JsonConvert.DeserializeObject<T>(o.ToString())));
        }
    }

    public void Notify(string message)
    {
        QueueInvoke("notify", JsonConvert.SerializeObject(new
        {
            message
        }));
    }

    public void JoinGame(JsonPlayer jsonPlayer)
    {
        QueueInvoke("joingame", JsonConvert.SerializeObject(jsonPlayer));
    }

    public void IsReady()
    {
        QueueInvoke("ready");
    }

    public void SwitchCristals(int x1, int y1, int x2, int y2)
    {
        QueueInvoke("switchcristals", JsonConvert.SerializeObject(new
        {
            x1,
            y1,
            x2,
            y2
        }));
    }

    public void SwitchHeroes(int y1, int y2)
    {
        // The two hero lines are sent under the keys x1 and x2.
        QueueInvoke("switchheroes", JsonConvert.SerializeObject(new
        {
            x1 = y1,
            x2 = y2
        }));
    }

    public void UseDragonPower()
    {
        QueueInvoke("usedragonpower");
    }

    public void UseItem()
    {
        QueueInvoke("useitem");
    }

    public void EndTurn()
    {
        QueueInvoke("endturn");
    }

    public void Quit()
    {
        // The quit post is only queued; Update still sends it after _isStopped has ended
        // listening.
        QueueInvoke("quit");
        _isStopped = true;
    }

    private void Invoke(string method, string json)
    {
        WriteDebug("Invoke " + method);
        var headers = new Dictionary<string, string>();
        headers.Add("Content-Type", "application/json");
        // For example, endturn goes to .../game/endturn/{connectionId}.
        var url = string.Format("{0}{1}/{2}", BaseUrl, method, _connectionId);
        StartCoroutine(TalkTo(url, Encoding.UTF8.GetBytes(json), headers));
    }

    private void QueueInvoke(string method, string json = "{}")
    {
        _postQueue.Enqueue(delegate
        {
            Invoke(method, json);
        });
    }

    private void WriteDebug(string message)
    {
        if (debugConsole != null)
        {
            // Each message is appended on a new line of the optional on-screen console and also
            // logged.
            debugConsole.text += string.Format("\r\n{0}", message);
        }

        Debug.Log(message);
    }
}
