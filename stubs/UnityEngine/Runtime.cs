// Stand-in for Unity's Time, Debug, Screen, Application, Input, Resources, PlayerPrefs and SceneManager:
// values the host sets, a JSON file for PlayerPrefs, scenes built by the host's builders (not Unity's code).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        /// <summary>
        /// Always 0.02 seconds here, while Unity gives the measured time of the last frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message?.ToString() ?? "Null");
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = -2;
    }

    public enum SystemLanguage { English, French }

    public static class Application
    {
        internal static string versionField = "1.0";
        public static string version => versionField;
        public static bool runInBackground { get; set; }
        public static string persistentDataPath => EngineHost.DataPath;
        /// <summary>
        /// Only English or French here, chosen from the LANG environment variable, while Unity
        /// reports the operating system's language from a much larger enum.
        /// </summary>
        public static SystemLanguage systemLanguage
            => (Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("fr", StringComparison.OrdinalIgnoreCase)
                ? SystemLanguage.French : SystemLanguage.English;
        /// <summary>
        /// Only prints the address here, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Engine.Print("[url] " + url);
        public static void Quit()
        {
            Engine.Print("[quit]");
            EngineHost.QuitRequested = true;
        }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public TouchPhase phase { get; }
        public Vector2 position { get; }
    }

    public static class Input
    {
        internal static bool mouse, mouseDown, mouseUp, keyDown;
        internal static Vector3 mousePos;

        public static bool anyKey => keyDown || mouse;
        public static Vector3 mousePosition => mousePos;
        /// <summary>
        /// Always empty here, so touch handling never runs, unlike Unity, which lists the active
        /// touches.
        /// </summary>
        public static Touch[] touches => Array.Empty<Touch>();
        /// <summary>
        /// Only button 0 can be pressed here, while Unity also tracks the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouse;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
    }

    public static class Resources
    {
        public static Object Load(string path) => Engine.LoadResource(path);
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
            => Engine.SceneObjects(true).SelectMany(g => g.comps.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
        public static void UnloadUnusedAssets() { }
    }

    // Keys live in <data folder>/PlayerPrefs.json, written on every change.
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values;
        static string FilePath => Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JsonDocument.Parse(File.ReadAllText(FilePath)).RootElement.EnumerateObject())
                        values[p.Name] = p.Value.ValueKind == JsonValueKind.Number ? p.Value.GetInt32() : p.Value.GetString();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.pendingScene = sceneName;

        internal static void RaiseLoaded(string name)
        {
            try { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }
            catch (Exception ex) { Engine.LogException(ex); }
        }
        internal static void ClearListeners() => sceneLoaded = null;
    }
}
