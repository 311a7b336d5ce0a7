// Stand-in for the Unity player's input and screen (not Unity's code): the typed commands of the
// console player (wait, tap, drag, key, click, call, type, show, scene, quit).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CristalWar.UnityPlayer
{
    public class Commands
    {
        private readonly Action<string> _print;

        public Commands(Action<string> print)
        {
            _print = print;
        }

        // Runs one command; false when the player should end.
        public bool Execute(string line)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                return true;
            }
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "wait": EngineHost.Run(rest == "" ? 1 : Number(rest)); break;
                    case "tap": Tap(Numbers(rest)); break;
                    case "drag": Drag(Numbers(rest)); break;
                    case "key": EngineHost.PressAnyKey(); EngineHost.Frame(); break;
                    case "click": Click(rest.Trim('"')); break;
                    case "call": Call(rest); break;
                    case "type": Type(rest); break;
                    case "show": _print(Show(rest.Trim('"'))); break;
                    case "scene": _print(SceneManager.GetActiveScene().name); break;
                    case "quit": return false;
                    default: _print($"unknown command '{parts[0]}' (wait, tap, drag, key, click, call, type, show, scene, quit)"); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is InvalidOperationException)
            {
                _print("error: " + e.Message);
            }
            return !EngineHost.QuitRequested;
        }

        // A path first: "in quotes" when it holds spaces, else the first word
        private static (string path, string rest) SplitPath(string text)
        {
            if (text.StartsWith('"'))
            {
                var end = text.IndexOf('"', 1);
                if (end < 0) throw new FormatException("unclosed quote");
                return (text.Substring(1, end - 1), text.Substring(end + 1).Trim());
            }
            var parts = text.Split(' ', 2);
            return (parts[0], parts.Length > 1 ? parts[1].Trim() : "");
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        private static float[] Numbers(string text) => text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray();

        private static void Tap(float[] p)
        {
            if (p.Length != 2) throw new FormatException("tap X Y");
            var at = new Vector3(p[0], p[1], 0);
            EngineHost.SetMouse(true, at);
            EngineHost.Frame();
            EngineHost.SetMouse(false, at);
            EngineHost.Frame();
        }

        private static void Drag(float[] p)
        {
            if (p.Length != 4) throw new FormatException("drag X1 Y1 X2 Y2");
            var from = new Vector3(p[0], p[1], 0);
            var to = new Vector3(p[2], p[3], 0);
            EngineHost.SetMouse(true, from);
            EngineHost.Frame();
            const int steps = 5;
            for (int i = 1; i <= steps; i++)
            {
                EngineHost.SetMouse(true, Vector3.Lerp(from, to, i / (float)steps));
                EngineHost.Frame();
            }
            EngineHost.SetMouse(false, to);
            EngineHost.Frame();
        }

        // "A/B/C": the root object named A (active ones first), then its descendants B/C, active or not
        public static GameObject Find(string path)
        {
            var names = path.Split('/', 2);
            var root = EngineHost.RootObjects.Where(g => g.name == names[0]).OrderBy(g => g.activeSelf ? 0 : 1).FirstOrDefault();
            var found = root == null ? null : names.Length == 1 ? root.transform : root.transform.Find(names[1]);
            if (found == null)
            {
                throw new ArgumentException($"no object at '{path}'");
            }
            return found.gameObject;
        }

        private void Click(string path)
        {
            var button = Find(path).GetComponent<Button>() ?? throw new ArgumentException($"no Button at '{path}'");
            try
            {
                // The click goes straight to the button's handler with no raycast, so a button
                // covered by another UI element still receives it. In Unity the EventSystem
                // delivers a click only to the topmost object hit by the pointer.
                button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            }
            catch (Exception e)
            {
                _print($"[exception] {e}");
            }
            EngineHost.Frame();
        }

        // call PATH Component.Method [ARGS]: a UI event wired in the scene
        private void Call(string text)
        {
            var (path, rest) = SplitPath(text);
            var parts = new[] { path }.Concat(rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries)).ToArray();
            if (parts.Length < 2 || !parts[1].Contains('.')) throw new FormatException("call PATH Component.Method [ARGS]");
            var go = Find(parts[0]);
            var typeAndMethod = parts[1].Split('.', 2);
            var component = go.transform.GetComponents<Component>().FirstOrDefault(c => IsOfType(c.GetType(), typeAndMethod[0]))
                ?? throw new ArgumentException($"no {typeAndMethod[0]} at '{parts[0]}'");
            var args = parts.Length > 2 ? parts[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[0];
            var methods = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == typeAndMethod[1]).ToArray();
            var method = methods.FirstOrDefault(m => m.GetParameters().Length >= args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
            if (method == null || args.Length > 1 && method.GetParameters().Length == 1)
            {
                // a single text argument may hold spaces
                method = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string)) ?? method;
                args = method?.GetParameters().Length == 1 && parts.Length > 2 ? new[] { parts[2] } : args;
            }
            if (method == null) throw new ArgumentException($"no method {parts[1]} taking {args.Length} argument(s)");
            var parameters = method.GetParameters();
            try
            {
                var values = parameters.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType)
                    : p.HasDefaultValue ? p.DefaultValue : p.ParameterType == typeof(string) ? "" : throw new FormatException($"{p.Name} missing")).ToArray();
                method.Invoke(component, values);
            }
            catch (TargetInvocationException e)
            {
                _print($"[exception] {e.InnerException}");
            }
            catch (InvalidCastException e)
            {
                _print($"[exception] {e}");
            }
            EngineHost.Frame();
        }

        private static bool IsOfType(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                if (type.Name == name) return true;
            }
            return false;
        }

        private static object Convert(string value, Type type)
        {
            if (type.IsEnum) return Enum.Parse(type, value, true);
            if (type == typeof(string)) return value;
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private void Type(string text)
        {
            var (path, value) = SplitPath(text);
            var input = Find(path).GetComponent<InputField>() ?? throw new ArgumentException($"no InputField at '{path}'");
            input.text = value;
            EngineHost.Frame();
        }

        // The active objects under PATH (or the whole scene): name, position, and what they show
        public static string Show(string path)
        {
            var text = new StringBuilder();
            var roots = path == "" ? EngineHost.RootObjects.Where(g => g.activeSelf) : new[] { Find(path) };
            foreach (var root in roots)
            {
                Show(root.transform, 0, text);
            }
            return text.ToString().TrimEnd();
        }

        private static void Show(Transform t, int depth, StringBuilder text)
        {
            var go = t.gameObject;
            var p = t.position;
            text.Append(new string(' ', 2 * depth)).Append(go.name)
                .Append(FormattableString.Invariant($" ({p.x:0.##}, {p.y:0.##})"));
            var label = go.GetComponent<Text>();
            if (label != null && label.enabled && label.text != "") text.Append($" \"{label.text}\"");
            var mesh = go.GetComponent<TextMesh>();
            if (mesh != null && mesh.text != "") text.Append($" \"{mesh.text}\"");
            var input = go.GetComponent<InputField>();
            if (input != null) text.Append($" [input \"{input.text}\"]");
            var image = go.GetComponent<Image>();
            if (image != null && image.fillAmount < 1) text.Append(FormattableString.Invariant($" [fill {image.fillAmount:0.##}]"));
            var button = go.GetComponent<Button>();
            if (button != null) text.Append(button.interactable ? " [button]" : " [button, disabled]");
            text.AppendLine();
            foreach (Transform child in t)
            {
                if (child.gameObject.activeSelf)
                {
                    Show(child, depth + 1, text);
                }
            }
        }
    }
}
