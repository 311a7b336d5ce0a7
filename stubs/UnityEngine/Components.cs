// Stand-in for Unity's built-in components (Animator, renderers, Camera, Canvas, 2D physics, AudioSource):
// holders of their values; nothing is drawn, played or animated (not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    // Records what it is told (EngineHost.AnimatorCalls reads it back).
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        [NonSerialized] internal List<string> calls = new List<string>();
        internal int stateHash;

        public float speed { get; set; } = 1;
        public bool logWarnings { get; set; } = true;

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name) h = (h ^ c) * 16777619;
            names[(int)h] = name;
            return (int)h;
        }
        static string Name(int hash) => names.TryGetValue(hash, out var n) ? n : hash.ToString();

        public void SetTrigger(string name) => calls.Add("SetTrigger " + name);
        public void SetTrigger(int id) => SetTrigger(Name(id));
        public void SetBool(string name, bool value) => calls.Add($"SetBool {name} {value}");
        public void SetBool(int id, bool value) => SetBool(Name(id), value);
        public void SetFloat(int id, float value) => calls.Add($"SetFloat {Name(id)} {value}");
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            stateHash = stateNameHash;
            calls.Add("Play " + Name(stateNameHash));
        }
        public void Rebind() => calls.Add("Rebind");
        /// <summary>
        /// layerIndex is ignored, and fullPathHash is only the hash last passed to Play, 0 before
        /// any Play; Unity reports the state the animator is actually in.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { fullPathHash = stateHash };
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public sealed class Sprite : Object { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipY { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public sealed class Canvas : Behaviour { }

    // Screen units map one to one onto world x/y.
    public sealed class Camera : Behaviour
    {
        public static Camera main => Engine.SceneObjects(false).Where(g => g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c is not null && c.enabled);
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public sealed class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public float volume { get; set; } = 1;
        /// <summary>
        /// isPlaying stays true until Stop is called, unlike Unity, where it turns false on its own
        /// once a non-looping clip has finished.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    // Moved by the engine after each FixedUpdate phase; mass 1, no gravity, rotation ignored.
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public void AddRelativeForce(Vector2 force) => velocity += force * Time.fixedDeltaTime;
        internal void Step() => transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
    }

    public class Collider2D : Behaviour { }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        public Vector2 offset { get; set; }

        internal bool Holds(Vector2 point)
        {
            var c = transform.position + (Vector3)offset;
            var s = transform.localScale;
            return Math.Abs(point.x - c.x) <= Math.Abs(size.x * s.x) / 2 && Math.Abs(point.y - c.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // Only the origin point is tested: the game casts with a zero direction.
    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
            => new RaycastHit2D
            {
                collider = Engine.SceneObjects(false).SelectMany(g => g.comps).OfType<BoxCollider2D>()
                    .FirstOrDefault(b => b.enabled && b.Holds(origin))
            };
    }
}
