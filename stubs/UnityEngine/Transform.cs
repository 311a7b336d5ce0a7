// Stand-in for Unity's Transform and RectTransform: a parent/children tree; a world position is the
// parent's world position plus the local one (rotation and scale do not move children) (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTr;
        [NonSerialized] internal List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        public Vector3 position
        {
            get => parentTr is null ? localPos : parentTr.position + localPos;
            set => localPos = parentTr is null ? value : value - parentTr.position;
        }
        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion rotation
        {
            get => parentTr is null ? localRot : parentTr.rotation * localRot;
            set => localRot = parentTr is null ? value : Quaternion.Inverse(parentTr.rotation) * value;
        }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Transform parent { get => parentTr; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal void SetParent(Transform p, bool keepWorld)
        {
            for (var a = p; a is not null; a = a.parentTr) if (ReferenceEquals(a, this)) return;
            var world = position;
            var worldRot = rotation;
            bool was = go.activeInHierarchy;
            Attach(p);
            if (keepWorld) { position = world; rotation = worldRot; }
            bool now = go.activeInHierarchy;
            if (!was && now) Engine.Activate(go);
            else if (was && !now) Engine.Deactivate(go);
        }

        internal void Attach(Transform p)
        {
            if (parentTr is null) Engine.roots.Remove(go); else parentTr.children.Remove(this);
            parentTr = p;
            if (p is not null) p.children.Add(this);
            else if (!go.template && !go.destroyed) Engine.roots.Add(go);
        }

        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.go.name == part);
                if (t is null) return null;
            }
            return t;
        }

        public void SetAsFirstSibling()
        {
            if (parentTr is null) { if (Engine.roots.Remove(go)) Engine.roots.Insert(0, go); return; }
            parentTr.children.Remove(this);
            parentTr.children.Insert(0, this);
        }

        public void Rotate(Vector3 eulers) => localRot = localRot * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        public void Rotate(Vector3 axis, float angle) => localRot = localRot * Quaternion.AngleAxis(angle, axis);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    // anchoredPosition is read and written as the local x/y position.
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// The anchors are only stored here and nothing lays the rect out by them, while Unity
        /// positions a RectTransform from its anchors.
        /// </summary>
        internal Vector2 anchorMinField = new Vector2(0.5f, 0.5f), anchorMaxField = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => anchorMinField; set => anchorMinField = value; }
        public Vector2 anchorMax { get => anchorMaxField; set => anchorMaxField = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPos.x, localPos.y);
            set => localPos = new Vector3(value.x, value.y, localPos.z);
        }

        internal void TakeOver(Transform old)
        {
            localPos = old.localPos; localRot = old.localRot; localScl = old.localScl;
            parentTr = old.parentTr;
            if (parentTr is not null) parentTr.children[parentTr.children.IndexOf(old)] = this;
            children = old.children;
            foreach (var c in children) c.parentTr = this;
        }
    }
}
