/*
 * Extension and helper methods for Unity objects. They cover guarded destruction, transform
 * copying and name search through the hierarchy. They also handle bulk activation or deletion of
 * children, a tag search that reaches inactive objects, and delayed callbacks run as coroutines. A
 * child-component search can leave out the parent's own object.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public static class GameObjectExtensions
{
    public static void DestroySelf(this GameObject gameobject, float t = 0)
    {
        // Unity's overloaded != also treats an already destroyed object as null, so such objects
        // are skipped.
        if (gameobject != null)
        {
            UnityEngine.Object.Destroy(gameobject, t);
        }
    }

    /// <summary>
    /// Copies into source from target, despite the names. Source receives target's anchors (when
    /// both are RectTransforms), world position, rotation and local scale.
    /// </summary>
    public static void CopyFrom(this Transform source, Transform target)
    {
        if (source is RectTransform && target is RectTransform)
        {
            var sourceRect = source as RectTransform;
            var targetRect = target as RectTransform;

            sourceRect.anchoredPosition = targetRect.anchoredPosition;
            sourceRect.anchorMin = targetRect.anchorMin;
            sourceRect.anchorMax = targetRect.anchorMax;
        }

        source.position = target.position;
        source.rotation = target.rotation;
        source.localScale = target.localScale;
    }

    /// <summary>
    /// Depth-first, pre-order search: each child's name, trimmed of surrounding whitespace, is
    /// compared before that child's own children are searched. The first match in that order is
    /// returned, or null.
    /// </summary>
    public static Transform FindChildRecursively(this Transform source, string name)
    {
        for (int i = 0; i < source.childCount; i++)
        {
            Transform child = source.GetChild(i);
            if (child.name?.Trim() == name)
            {
                return child;
            }
            Transform subChild = child.FindChildRecursively(name);
            if (subChild != null)
            {
                return subChild;
            }
        }
        return null;
    }

    /// <summary>
    /// Affects direct children only; grandchildren keep their own active flag.
    /// </summary>
    public static void ToggleAllChilds(this Transform source, bool active)
    {
        for (int i = 0; i < source.childCount; i++)
        {
            Transform child = source.GetChild(i);
            child.gameObject.SetActive(active);
        }
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount stays fixed during the loop and
    /// every direct child is removed.
    /// </summary>
    public static void DeleteAllChilds(this Transform source)
    {
        for (int i = 0; i < source.childCount; i++)
        {
            Transform child = source.GetChild(i);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public static void SetActive(this GameObject[] array, bool active)
    {
        if (array == null) return;
        
        foreach (var go in array)
        {
            if (go != null)
                go.SetActive(active);
        }
    }

    /// <summary>
    /// Resources.FindObjectsOfTypeAll also returns inactive objects, which
    /// GameObject.FindGameObjectsWithTag does not. It can also return objects that aren't in a
    /// scene, such as loaded prefabs.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
        var found = new System.Collections.Generic.List<GameObject>();
        foreach (var go in Resources.FindObjectsOfTypeAll<GameObject>().Where(x => x.tag == tag))
        {
            found.Add(go);
        }
        return found.ToArray();
    }

    /// <summary>
    /// The coroutine runs on behaviour, so it stops if that behaviour's GameObject is deactivated
    /// or destroyed before the delay ends.
    /// </summary>
    public static void ExecuteAfter(this MonoBehaviour behaviour, Action callback, float seconds)
    {
        behaviour.StartCoroutine(ExecuteAfter(callback, seconds));
    }

    private static IEnumerator ExecuteAfter(Action callback, float seconds)
    {
        yield return new WaitForSeconds(seconds);
        callback();
    }

    public static void ExecuteAfterEndOfFrame(this MonoBehaviour behaviour, Action callback)
    {
        behaviour.StartCoroutine(ExecuteAfterEndOfFrame(callback));
    }

    private static IEnumerator ExecuteAfterEndOfFrame(Action callback)
    {
        yield return new WaitForEndOfFrame();
        callback();
    }

    /// <summary>
    /// Same search as Unity's; with includeParent false, it drops components that sit on parent's
    /// own GameObject.
    /// </summary>
    public static T[] GetComponentsInChildren<T>(this Component parent, bool includeInactive, bool includeParent = true) where T : Behaviour
    {
        Behaviour[] list = parent.GetComponentsInChildren<T>(includeInactive);
        return list.Where(t => t.gameObject != parent.gameObject || includeParent).Cast<T>().ToArray();
    }
}
