/*
 * Loads each prefab from Resources once, keyed by path, and later calls instantiate copies of the
 * cached asset. Clear empties the cache, so the next call loads from Resources again.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PrefabManager
{
	static Dictionary<string, Object> _dictionary = new Dictionary<string, Object>();

	public static void Clear()
	{
		_dictionary.Clear();
	}

	public static T Instantiate<T>(string resourcePath) where T : Object
	{
		if (!_dictionary.ContainsKey(resourcePath))
		{
			// A failed load stores null under its path and is not retried until Clear is called.
			_dictionary.Add(resourcePath, Resources.Load(resourcePath));
		}
		// The as T cast gives null when the cached object is not a T.
		return Object.Instantiate(_dictionary[resourcePath] as T);
	}

	public static GameObject Instantiate(string resourcePath) => Instantiate<GameObject>(resourcePath);
	public static GameObject Instantiate(string resourcePath, Vector3 position, Quaternion rotation) => Instantiate<GameObject>(resourcePath, position, rotation);

	public static T Instantiate<T>(string resourcePath, Transform parent) where T : Object
	{
		if (!_dictionary.ContainsKey(resourcePath))
		{
			_dictionary.Add(resourcePath, Resources.Load(resourcePath));
		}
		return Object.Instantiate(_dictionary[resourcePath] as T, parent);
	}
	public static T Instantiate<T>(string resourcePath, Vector3 position, Quaternion rotation) where T : Object
	{
		if (!_dictionary.ContainsKey(resourcePath))
		{
			_dictionary.Add(resourcePath, Resources.Load(resourcePath));
		}
		return Object.Instantiate(_dictionary[resourcePath] as T, position, rotation);
	}
}
