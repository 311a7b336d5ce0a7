// Stand-in for the Unity editor's scene and prefab files (not Unity's code): small helpers with which
// the scene builders create, in code, only the objects, components and field values the scripts need.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public static class Build
    {
        // A world object under parent, with these components
        public static GameObject Go(string name, Transform parent = null, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
            {
                go.transform.parent = parent;
                // A child's local position is reset to zero here, where a Unity scene file keeps
                // each child's saved position, so builders set positions afterwards where they
                // matter.
                go.transform.localPosition = Vector3.zero;
            }
            return go;
        }

        // A UI object (RectTransform) under parent, with these components
        public static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            var go = Go(name, parent, typeof(RectTransform));
            foreach (var type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            var label = Ui(name, parent).AddComponent<Text>();
            label.text = text;
            return label;
        }

        public static Button Button(string name, Transform parent, string label = null, UnityEngine.Events.UnityAction onClick = null)
        {
            var button = Ui(name, parent, typeof(Image)).AddComponent<Button>();
            if (label != null)
            {
                Text("Text", button.transform, label);
            }
            if (onClick != null)
            {
                button.onClick.AddListener(onClick);
            }
            return button;
        }

        public static GameObject Inactive(GameObject go)
        {
            go.SetActive(false);
            return go;
        }

        public static T With<T>(this T component, Action<T> set)
        {
            set(component);
            return component;
        }

        // The kept objects, made once by "Preload": sync, sound effects and music
        public static void KeptObjects()
        {
            if (UnityEngine.Object.FindObjectOfType<SyncManager>() != null)
            {
                return;
            }
            var sync = Go("SyncManager", null, typeof(SyncManager));
            var sfx = Go("SoundEffectsManager", null, typeof(SoundEffectsManager));
            var music = Go("BackgroundMusicManager", null, typeof(AudioSource), typeof(BackgroundMusicManager));
            UnityEngine.Object.DontDestroyOnLoad(sync);
            UnityEngine.Object.DontDestroyOnLoad(sfx);
            UnityEngine.Object.DontDestroyOnLoad(music);
        }

        // What every scene holds: Navigation, the camera, the event system, the two canvases (translated),
        // the alert and the yes/no dialog. Returns the "Dynamic Canvas".
        public static Transform Common(bool displayLoadingOnStart = false)
        {
            Go("Navigation", null, typeof(Navigation)).GetComponent<Navigation>().displayLoadingOnStart = displayLoadingOnStart;
            var camera = Go("Main Camera", null, typeof(Camera), typeof(Animator));
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            Go("EventSystem", null, typeof(EventSystem));
            Ui("Static Canvas", null, typeof(Canvas), typeof(Translator));
            var dynamicCanvas = Ui("Dynamic Canvas", null, typeof(Canvas), typeof(Translator)).transform;

            var alert = Ui("AlertTool", dynamicCanvas, typeof(Animator), typeof(AlertTool)).transform;
            Text("Message", alert);
            Inactive(Ui("Panel", alert, typeof(Image)));
            Inactive(Text("attente", alert).gameObject);

            var warning = Ui("WarningTool", dynamicCanvas).AddComponent<WarningTool>();
            var panel = Inactive(Ui("Panel", warning.transform, typeof(Image))).transform;
            Text("Text", panel);
            Button("Yes", panel, "[yes]", warning.Yes);
            Button("No", panel, "[no]", warning.No);
            return dynamicCanvas;
        }
    }
}
