// Stand-in for the game's server (not the real server): version, player data, PvP lobby and action relay, older NetworkHub routes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CristalWar.Server
{
    /// <summary>
    /// HttpListener on http://127.0.0.1:{port}/ speaking the protocol of shared/NETWORK.md, all state in memory.
    /// Every request runs on its own task, so the long-polls (play/joingame, game/get) never block the others.
    /// </summary>
    public class GameServer : IDisposable
    {
        class Joiner { public string Cid; public bool WithItems; public JObject Player; public readonly TaskCompletionSource<JObject> Reply = new(TaskCreationOptions.RunContinuationsAsynchronously); }
        class Match { public int Seed; public readonly List<(string Cid, JObject Action)> Log = new(); }
        class Mailbox { public readonly Queue<JObject> Messages = new(); public readonly SemaphoreSlim Count = new(0); public readonly HashSet<string> Subscriptions = new(StringComparer.OrdinalIgnoreCase); }

        static readonly (int, string) NotFound = (404, "null");
        static readonly string[] Relayed = { "ready", "usedragonpower", "useitem", "endturn", "quit", "switchcristals", "switchheroes" };

        readonly HttpListener _listener = new();
        readonly CancellationTokenSource _stop = new();
        readonly object _lock = new();
        readonly Random _random = new();
        readonly string _version;
        readonly TimeSpan _wait;
        readonly Dictionary<string, JObject> _players = new();   // api/PlayerData: UserID -> saved data as posted
        readonly List<Joiner> _joiners = new();                   // play/joingame requests waiting for an opponent
        readonly Dictionary<string, Match> _matches = new();      // play: cid -> its match (two cids per match)
        readonly Dictionary<string, Mailbox> _mailboxes = new();  // game: cid -> messages for game/get
        readonly Dictionary<string, string> _opponents = new();   // game: cid -> opponent cid
        (string Cid, JObject Player)? _hubWaiting;                // game/joingame: the player waiting for a second one

        public GameServer(int port, string version = "1.0", double joinWaitSeconds = 10)
        {
            Port = port;
            _version = version;
            _wait = TimeSpan.FromSeconds(joinWaitSeconds);
        }

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/";
        /// <summary>Called with "METHOD path -> status" after each request (null: silent).</summary>
        public Action<string> Log { get; set; }

        /// <summary>A loopback port that was free a moment ago (for tests).</summary>
        public static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start()
        {
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            if (_stop.IsCancellationRequested) return;
            _stop.Cancel();
            try { _listener.Close(); } catch (Exception) { }
        }

        public void Dispose() => Stop();

        async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                HttpListenerContext ctx;
                try { ctx = await _listener.GetContextAsync(); }
                catch (Exception) { break; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        async Task Serve(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            int status; string body;
            try
            {
                string text;
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8)) text = await reader.ReadToEndAsync();
                var path = req.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
                (status, body) = await Route(req.HttpMethod, path, text);
            }
            catch (JsonException) { (status, body) = Json("Invalid JSON", 400); }
            catch (Exception e) { (status, body) = Json(e.Message, 500); }
            try
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.ContentLength64 = bytes.Length;
                await ctx.Response.OutputStream.WriteAsync(bytes);
                ctx.Response.Close();
            }
            catch (Exception) { } // client gone or server stopped
            Log?.Invoke($"{req.HttpMethod} {req.Url.AbsolutePath} -> {status}");
        }

        async Task<(int, string)> Route(string method, string[] p, string body)
        {
            bool Is(int i, string s) => p.Length > i && string.Equals(p[i], s, StringComparison.OrdinalIgnoreCase);
            bool get = method == "GET", post = method == "POST";

            if (get && p.Length == 2 && Is(0, "api") && Is(1, "Values")) return Json(_version);
            if (post && p.Length == 2 && Is(0, "api") && Is(1, "PlayerData")) return SavePlayer(body);
            if (get && p.Length == 3 && Is(0, "api") && Is(1, "PlayerData")) return LoadPlayer(p[2]);

            if (post && p.Length == 3 && Is(0, "play") && Is(2, "joingame")) return await Join(p[1], body);
            if (get && p.Length == 3 && Is(0, "play") && Is(2, "seed")) return Seed(p[1]);
            if (post && p.Length == 3 && Is(0, "play") && Is(2, "actions")) return PostAction(p[1], body);
            if (get && p.Length == 4 && Is(0, "play") && Is(2, "actions")) return GetAction(p[1], p[3]);

            if (get && p.Length == 3 && Is(0, "game") && Is(1, "get")) return await Poll(p[2]);
            if (post && p.Length == 4 && Is(0, "game") && Is(1, "Subscribe")) return Subscribe(p[2], p[3]);
            if (post && p.Length == 3 && Is(0, "game")) return HubInvoke(p[1].ToLowerInvariant(), p[2], body);

            return NotFound;
        }

        // ---- api/PlayerData ----

        (int, string) SavePlayer(string body)
        {
            if (Parse(body) is not JObject data) return Json("Player data must be a JSON object", 400);
            var id = Str(data["UserID"]);
            if (string.IsNullOrEmpty(id)) return Json("UserID missing", 400);
            var name = Str(data["Name"]);
            lock (_lock)
            {
                if (!string.IsNullOrEmpty(name) && _players.Any(kv => kv.Key != id
                        && string.Equals(Str(kv.Value["Name"]), name, StringComparison.OrdinalIgnoreCase)))
                    return Json("Name already taken", 409);
                _players[id] = data;
            }
            return Json(data);
        }

        (int, string) LoadPlayer(string id)
        {
            lock (_lock) return _players.TryGetValue(id, out var data) ? Json(data) : NotFound;
        }

        // ---- play/{cid}/... (LobbyHub, TalkingHub, ListeningHub) ----

        async Task<(int, string)> Join(string cid, string body)
        {
            if (Parse(body) is not JObject me) return Json("JsonPlayer expected", 400);
            var withItems = me["WithItems"]?.Type == JTokenType.Boolean && (bool)me["WithItems"];
            Joiner mine;
            lock (_lock)
            {
                var other = _joiners.FirstOrDefault(j => j.WithItems == withItems && j.Cid != cid);
                if (other != null)
                {
                    // The reply's IsFirst tells its reader "you move first": the earlier joiner does.
                    _joiners.Remove(other);
                    _matches[other.Cid] = _matches[cid] = new Match { Seed = _random.Next() };
                    other.Reply.TrySetResult(WithIsFirst(me, true));
                    return Json(WithIsFirst(other.Player, false));
                }
                mine = new Joiner { Cid = cid, WithItems = withItems, Player = me };
                _joiners.Add(mine);
            }
            await Task.WhenAny(mine.Reply.Task, Task.Delay(_wait, _stop.Token));
            lock (_lock)
            {
                if (!mine.Reply.Task.IsCompleted) { _joiners.Remove(mine); return NotFound; }
            }
            return Json(mine.Reply.Task.Result);
        }

        (int, string) Seed(string cid)
        {
            lock (_lock) return _matches.TryGetValue(cid, out var m) ? Json(m.Seed) : NotFound;
        }

        (int, string) PostAction(string cid, string body)
        {
            if (Parse(body) is not JObject action) return Json("HubAction expected", 400);
            lock (_lock)
            {
                if (!_matches.TryGetValue(cid, out var m)) return NotFound;
                // A retried POST (same Guid from the same player) is logged once.
                var index = m.Log.FindIndex(e => e.Cid == cid && action["Guid"] is JValue { Value: not null } g && JToken.DeepEquals(e.Action["Guid"], g));
                if (index < 0) { m.Log.Add((cid, action)); index = m.Log.Count - 1; }
                return Json(index);
            }
        }

        (int, string) GetAction(string cid, string n)
        {
            if (!int.TryParse(n, NumberStyles.Integer, CultureInfo.InvariantCulture, out var i)) return Json("Bad index", 400);
            lock (_lock)
            {
                if (!_matches.TryGetValue(cid, out var m)) return NotFound;
                return i >= 0 && i < m.Log.Count && m.Log[i].Cid != cid ? Json(m.Log[i].Action) : (200, "null");
            }
        }

        // ---- game/... (the older NetworkHub, used by NetworkTester) ----

        Mailbox Box(string cid)
        {
            lock (_lock)
            {
                if (!_mailboxes.TryGetValue(cid, out var box)) _mailboxes[cid] = box = new Mailbox();
                return box;
            }
        }

        void Push(Mailbox box, string name, JToken param)
        {
            lock (_lock) box.Messages.Enqueue(new JObject { ["Name"] = name, ["Param"] = param.DeepClone() });
            box.Count.Release();
        }

        async Task<(int, string)> Poll(string cid)
        {
            var box = Box(cid);
            try { if (!await box.Count.WaitAsync(_wait, _stop.Token)) return (200, "null"); }
            catch (OperationCanceledException) { return (200, "null"); }
            lock (_lock) return Json(box.Messages.Dequeue());
        }

        (int, string) Subscribe(string cid, string name)
        {
            var box = Box(cid);
            lock (_lock) box.Subscriptions.Add(name);
            return (200, "{}");
        }

        (int, string) HubInvoke(string method, string cid, string body)
        {
            var param = string.IsNullOrWhiteSpace(body) ? new JObject() : Parse(body);
            Box(cid);
            lock (_lock)
            {
                if (method == "notify")
                {
                    // Every subscriber of "notify" gets the message, the sender too (NetworkTester shows it).
                    var message = param is JObject o ? o["message"] ?? o["Message"] ?? JValue.CreateNull() : param;
                    foreach (var box in _mailboxes.Values.Where(b => b.Subscriptions.Contains("notify")))
                        Push(box, "notify", message);
                }
                else if (method == "joingame")
                {
                    if (param is not JObject player) return Json("JsonPlayer expected", 400);
                    if (string.IsNullOrEmpty(Str(player["PlayerId"]))) player["PlayerId"] = cid;
                    if (_hubWaiting == null || _hubWaiting.Value.Cid == cid) { _hubWaiting = (cid, player); return (200, "{}"); }
                    var (firstCid, first) = _hubWaiting.Value;
                    _hubWaiting = null;
                    _opponents[firstCid] = cid;
                    _opponents[cid] = firstCid;
                    var game = new JObject
                    {
                        ["GameId"] = Guid.NewGuid().ToString(),
                        ["Seed"] = _random.Next().ToString(CultureInfo.InvariantCulture), // JsonGame.Seed is a string
                        ["FirstPlayer"] = first,
                        ["SecondPlayer"] = player,
                    };
                    Push(_mailboxes[firstCid], "initializeGame", game);
                    Push(_mailboxes[cid], "initializeGame", game);
                }
                else if (Relayed.Contains(method))
                {
                    if (_opponents.TryGetValue(cid, out var opponent)) Push(Box(opponent), method, param);
                    if (method == "quit" && opponent != null) { _opponents.Remove(cid); _opponents.Remove(opponent); }
                }
                else return NotFound;
            }
            return (200, "{}");
        }

        // ---- helpers ----

        static (int, string) Json(object value, int status = 200) => (status, JsonConvert.SerializeObject(value));

        /// <summary>Parses JSON keeping date-like strings as strings, so stored data is answered as posted.</summary>
        static JToken Parse(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            return JToken.Load(reader);
        }

        static string Str(JToken token) =>
            token is JValue { Value: not null } v ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : null;

        static JObject WithIsFirst(JObject player, bool isFirst)
        {
            var copy = (JObject)player.DeepClone();
            copy["IsFirst"] = isFirst;
            return copy;
        }
    }
}
