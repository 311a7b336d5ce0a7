// Stand-in for Unity's player loop: messages, coroutines, Destroy, Instantiate, scene loading, and the
// host API (EngineHost) through which the console player and the tests drive it (not Unity's code).
// Each frame advances game time by 0.02 s; WaitForSecondsRealtime is counted in game time too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal object wait;
        internal double until;
        internal int stepFrame;
        internal bool done;
        internal Coroutine waiter;
    }

    public sealed class WaitForSeconds { internal readonly float seconds; public WaitForSeconds(float seconds) => this.seconds = seconds; }
    public sealed class WaitForSecondsRealtime { internal readonly float seconds; public WaitForSecondsRealtime(float time) => seconds = time; }
    public sealed class WaitForEndOfFrame { }

    public static class EngineHost
    {
        public static Action<string> Output = Console.WriteLine;
        public static string DataPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".cristalwar");
        public static string Version { get => Application.versionField; set => Application.versionField = value; }
        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> RootObjects => Engine.roots.ToArray();

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            Engine.prefabs[path] = build;
            Engine.templates.Remove(path);
        }
        public static void LoadFirstScene(string name) => Engine.LoadNow(name);
        public static void Frame() => Engine.Frame();
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.deltaTime);
            if (seconds > 0 && frames == 0) frames = 1;
            for (int i = 0; i < frames; i++) Engine.Frame();
        }
        public static void SetMouse(bool down, Vector3 position)
        {
            if (down && !Input.mouse) Input.mouseDown = true;
            if (!down && Input.mouse) Input.mouseUp = true;
            Input.mouse = down;
            Input.mousePos = position;
        }
        public static void PressAnyKey() => Input.keyDown = true;
        public static void Reset() => Engine.Reset();
        public static IReadOnlyList<string> AnimatorCalls(Animator animator) => animator.calls;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        internal static int templateDepth, deferDepth, frame;
        internal static double time;
        internal static string activeScene = "", pendingScene;

        static readonly List<Component> live = new List<Component>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<(Object obj, double at)> doomed = new List<(Object, double)>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double? netGameStart;
        static double netRealStart;

        internal static void Print(string line) => EngineHost.Output?.Invoke(line);
        internal static void LogException(Exception ex) => Print("[exception] " + string.Join("\n", ex.ToString().Split('\n')
            .Where(line => !line.Contains("InvokeStub_") && !line.Contains("System.Reflection."))));

        // ---- messages
        enum Msg { Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy }
        static readonly Dictionary<Type, MethodInfo[]> messages = new Dictionary<Type, MethodInfo[]>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo FindMessage(Type type, string name)
        {
            for (var t = type; t != typeof(Component); t = t.BaseType)
            {
                var m = t.GetMethod(name, Declared, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        static MethodInfo Message(Component c, Msg msg)
        {
            var type = c.GetType();
            if (!messages.TryGetValue(type, out var found))
                messages[type] = found = Enum.GetNames(typeof(Msg)).Select(n => FindMessage(type, n)).ToArray();
            return found[(int)msg];
        }

        static void Send(Component c, Msg msg)
        {
            var m = Message(c, msg);
            if (m == null) return;
            try
            {
                if (m.Invoke(c, null) is IEnumerator e && c is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { LogException(ex.InnerException); }
        }

        internal static void Register(Component c)
        {
            if (!c.go.template && c is not Transform) live.Add(c);
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, Msg.Awake); }
            if (c.IsEnabled && !c.enableCalled && !c.destroyed && c.go.activeInHierarchy)
            {
                c.enableCalled = true;
                Send(c, Msg.OnEnable);
            }
        }

        internal static void Activate(GameObject g)
        {
            if (g.template || deferDepth > 0 || !g.activeInHierarchy) return;
            foreach (var c in g.comps.ToArray()) if (!c.destroyed && g.activeInHierarchy) Wake(c);
            foreach (var child in g.tr.children.ToArray()) Activate(child.go);
        }

        internal static void Deactivate(GameObject g)
        {
            if (g.template) return;
            Disable(g);
            foreach (var r in routines) if (!r.owner.go.activeInHierarchy) r.done = true;
        }

        static void Disable(GameObject g)
        {
            foreach (var c in g.comps.ToArray())
                if (c.enableCalled) { c.enableCalled = false; Send(c, Msg.OnDisable); }
            foreach (var child in g.tr.children.ToArray()) Disable(child.go);
        }

        internal static void SyncEnabled(Behaviour b)
        {
            if (b.go.template || deferDepth > 0) return;
            if (b.enabledField && !b.enableCalled) { b.enableCalled = true; Send(b, Msg.OnEnable); }
            else if (!b.enabledField && b.enableCalled) { b.enableCalled = false; Send(b, Msg.OnDisable); }
        }

        static bool Runs(Component c) => !c.destroyed && c.IsEnabled && c.go.activeInHierarchy;

        // ---- the frame
        // Destroys the objects whose Destroy is due (at == double.MinValue: at the end of this frame)
        static void DestroyDue(Func<double, bool> isDue)
        {
            var due = doomed.Where(d => isDue(d.at)).ToList();
            doomed.RemoveAll(d => isDue(d.at));
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void Frame()
        {
            frame++;
            var list = live.ToArray();
            foreach (var c in list)
                if (!c.started && c.awoken && Runs(c)) { c.started = true; Send(c, Msg.Start); }
            list = list.Where(c => c.started).ToArray();
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
            // times per frame to keep a fixed timestep.
            Phase(list, Msg.FixedUpdate);
            foreach (var c in list) if (c is Rigidbody2D body && Runs(body)) body.Step();
            Phase(list, Msg.Update);
            // timed Destroys due now go before the coroutines that wait as long (the match destroys, then collapses)
            DestroyDue(at => at > double.MinValue && at <= time + 1e-6);
            RunRoutines(false);
            Phase(list, Msg.LateUpdate);
            Phase(list, Msg.OnGUI);
            RunRoutines(true);

            DestroyDue(at => at <= time + 1e-6);
            live.RemoveAll(c => c.destroyed);
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadNow(name);
            }

            time += Time.deltaTime;
            Throttle();
            Input.mouseDown = Input.mouseUp = Input.keyDown = false;
        }

        static void Phase(Component[] list, Msg msg)
        {
            foreach (var c in list) if (Message(c, msg) != null && Runs(c)) Send(c, msg);
        }

        // While a WWW is in flight, game time may not run ahead of real time.
        static void Throttle()
        {
            // Unity never sleeps for this, since its game time follows the real clock. Here, if a
            // request stays open while 50 frames (1 s of game time) pass in 0.2 s of real time,
            // the thread sleeps 0.8 s.
            if (WWW.inFlight <= 0) { netGameStart = null; return; }
            double real = clock.Elapsed.TotalSeconds;
            if (netGameStart == null) { netGameStart = time; netRealStart = real; return; }
            double ahead = (time - netGameStart.Value) - (real - netRealStart);
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }

        // ---- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || owner.go.template || !owner.go.activeInHierarchy)
            {
                Print($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine, owner = owner };
            routines.Add(c);
            Step(c);
            return c;
        }

        static bool Alive(Coroutine c) => !c.owner.destroyed && c.owner.go.activeInHierarchy;

        static void Step(Coroutine c)
        {
            while (true)
            {
                c.stepFrame = frame;
                c.wait = null;
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception ex) { LogException(ex); more = false; }
                if (c.done) return;
                if (!more) { Finish(c); return; }
                var y = c.routine.Current;
                if (y is IEnumerator nested)
                {
                    y = StartCoroutine(c.owner, nested);
                    if (y == null) { if (Alive(c)) continue; c.done = true; return; }
                }
                if (y is Coroutine k)
                {
                    if (k.done) continue;
                    k.waiter = c;
                }
                else if (y is WaitForSeconds w) c.until = time + w.seconds;
                else if (y is WaitForSecondsRealtime r) c.until = time + r.seconds;
                c.wait = y;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            var w = c.waiter;
            if (w == null || w.done || !ReferenceEquals(w.wait, c)) return;
            if (Alive(w)) Step(w); else w.done = true;
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in routines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c)) { c.done = true; continue; }
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    _ when endOfFrame => false,
                    Coroutine k => k.done,
                    WaitForSeconds or WaitForSecondsRealtime => frame > c.stepFrame && time >= c.until - 1e-6,
                    WWW www => www.isDone,
                    _ => frame > c.stepFrame,
                };
                if (ready) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- destroy
        internal static void Destroy(Object obj, float delay)
        {
            if (obj is null) return;
            doomed.Add((obj, delay <= 0 ? double.MinValue : time + delay));
        }

        static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject g:
                    foreach (var child in g.tr.children.ToArray()) DestroyNow(child.go);
                    foreach (var c in g.comps.ToArray()) Kill(c);
                    if (g.tr.parentTr is null) roots.Remove(g); else g.tr.parentTr.children.Remove(g.tr);
                    g.destroyed = true;
                    break;
                case Transform:
                    Print("Destroying the transform component is not permitted.");
                    break;
                case Component c:
                    Kill(c);
                    c.go.comps.Remove(c);
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void Kill(Component c)
        {
            if (c.enableCalled) { c.enableCalled = false; Send(c, Msg.OnDisable); }
            if (c.awoken) Send(c, Msg.OnDestroy);
            c.destroyed = true;
        }

        // ---- scene
        internal static List<GameObject> Tree(GameObject g, bool includeInactive)
        {
            var list = new List<GameObject>();
            if (includeInactive || g.activeInHierarchy) Collect(g, includeInactive, list);
            return list;
        }

        static void Collect(GameObject g, bool includeInactive, List<GameObject> list)
        {
            list.Add(g);
            foreach (var c in g.tr.children) if (includeInactive || c.go.activeSelfField) Collect(c.go, includeInactive, list);
        }

        // Components on active scene objects, in creation order.
        internal static IEnumerable<T> Find<T>() where T : Object
        {
            if (typeof(T) == typeof(GameObject) || typeof(Transform).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(Object) || typeof(T) == typeof(Component))
                return SceneObjects(false).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>();
            return live.Where(c => !c.destroyed && c.go.activeInHierarchy).OfType<T>();
        }

        internal static IEnumerable<GameObject> SceneObjects(bool includeInactive)
            => roots.ToArray().SelectMany(r => Tree(r, includeInactive));

        internal static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Print($"Scene '{name}' couldn't be loaded because it has not been registered.");
                return;
            }
            foreach (var g in roots.ToArray()) if (!g.dontDestroy) DestroyNow(g);
            live.RemoveAll(c => c.destroyed);
            activeScene = name;
            Print("[scene] " + name);
            deferDepth++;
            try { build(); }
            catch (Exception ex) { LogException(ex); }
            finally { deferDepth--; }
            foreach (var g in roots.ToArray()) Activate(g);
            DestroyDue(at => at == double.MinValue);
            live.RemoveAll(c => c.destroyed);
            SceneManager.RaiseLoaded(name);
        }

        internal static GameObject LoadResource(string path)
        {
            if (templates.TryGetValue(path, out var t) && !t.destroyed) return t;
            templateDepth++;
            // A path with no registered prefab yields a new empty GameObject named after its last
            // segment ("UI/Coin" gives "Coin"), whereas Unity's Resources.Load returns null when
            // no asset exists.
            try { t = prefabs.TryGetValue(path, out var build) ? build() : new GameObject(path.Substring(path.LastIndexOf('/') + 1)); }
            finally { templateDepth--; }
            return templates[path] = t;
        }

        internal static void Reset()
        {
            foreach (var g in SceneObjects(true).ToList())
            {
                g.destroyed = true;
                foreach (var c in g.comps) c.destroyed = true;
            }
            roots.Clear(); live.Clear(); routines.Clear(); doomed.Clear();
            pendingScene = null; activeScene = "";
            time = 0; frame = 0; netGameStart = null; templateDepth = deferDepth = 0;
            Input.mouse = Input.mouseDown = Input.mouseUp = Input.keyDown = false;
            Input.mousePos = Vector3.zero;
            PlayerPrefs.values = null;
            EngineHost.QuitRequested = false;
            UnityPurchasing.AnswerPaidForTests = false;
            Advertisement.isInitialized = false;
            Social.signedIn = false;
            EventSystem.current = null;
            SceneManager.ClearListeners();
        }

        // ---- instantiate
        static readonly object Skip = new object();

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            // Any Object that is neither a GameObject nor a component throws here, whereas Unity's
            // Instantiate also clones other Objects, such as ScriptableObjects.
            var source = original as GameObject ?? (original as Component)?.go
                ?? throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool template = parent is not null ? parent.go.template : templateDepth > 0;
            var root = CloneTree(source, map, template);
            foreach (var pair in map)
                if (pair.Key is Component from) CopyFields(from, pair.Value, map, 0);
            root.objectName = source.name + "(Clone)";
            root.tr.Attach(parent);
            if (position is Vector3 p) { root.tr.position = p; root.tr.rotation = rotation.Value; }
            foreach (var g in Tree(root, true)) foreach (var c in g.comps) Register(c);
            Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, bool template)
        {
            var g = new GameObject(source.name, template) { activeSelfField = source.activeSelfField, tag = source.tag };
            map[source] = g;
            foreach (var c in source.comps)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.go = g;
                g.comps.Add(copy);
                map[c] = copy;
                if (copy is Transform t) g.tr = t;
            }
            foreach (var child in source.tr.children)
            {
                var cg = CloneTree(child.go, map, template);
                cg.tr.parentTr = g.tr;
                g.tr.children.Add(cg.tr);
            }
            return g;
        }

        // Copies what Unity would serialize: public and [SerializeField] fields of the game's types (all
        // fields of the engine's own types), re-pointing references into the cloned tree.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            var engine = typeof(Object).Assembly;
            for (var t = from.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || f.IsLiteral) continue;
                    if (t.Assembly != engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    var v = CopyValue(f.GetValue(from), map, depth);
                    if (v != Skip) f.SetValue(to, v);
                }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string or ValueType: return v;
                case Delegate: return Skip;
                // The clone gets a new, empty event, whereas Unity's Instantiate keeps the event's
                // serialized listeners.
                case Events.UnityEvent: return Activator.CreateInstance(v.GetType(), true);
                case Array a:
                    if (a.Rank > 1) return Skip;
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        var x = CopyValue(a.GetValue(i), map, depth);
                        if (x != Skip) array.SetValue(x, i);
                    }
                    return array;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    var x = CopyValue(item, map, depth);
                    list.Add(x == Skip ? null : x);
                }
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !(type.Namespace ?? "").StartsWith("System") && depth < 8)
            {
                var copy = type.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(v, copy, map, depth + 1);
                return copy;
            }
            // Any other object, such as a Dictionary or a class without [Serializable], is shared
            // by reference between the original and the clone. Unity does not serialize such
            // fields, so there the clone keeps the value its own initializer gave.
            return v;
        }
    }
}
