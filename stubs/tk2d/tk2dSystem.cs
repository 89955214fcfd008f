// Stand-in for 2D Toolkit (tk2d): tk2dSystem, the platform setting and the resource lookup by name and GUID.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class tk2dSystem
{
	static readonly Dictionary<string, UnityEngine.Object> byName = new Dictionary<string, UnityEngine.Object>();
	static readonly Dictionary<string, UnityEngine.Object> byGuid = new Dictionary<string, UnityEngine.Object>();

	// The platform suffix ("1x", "2x", ...) that platform-specific collections are picked by.
	public static string CurrentPlatform { get; set; } = "";

	// Host side: makes an asset loadable by name and/or GUID.
	public static void Register(string name, string guid, UnityEngine.Object asset)
	{
		if (!string.IsNullOrEmpty(name))
			byName[name] = asset;
		if (!string.IsNullOrEmpty(guid))
			byGuid[guid] = asset;
	}

	public static T LoadResourceByName<T>(string name) where T : UnityEngine.Object
	{
		UnityEngine.Object found;
		if (name != null && byName.TryGetValue(name, out found) && found is T)
			return (T)found;
		return Placeholder<T>(name);
	}

	public static T LoadResourceByGUID<T>(string guid) where T : UnityEngine.Object
	{
		UnityEngine.Object found;
		if (guid != null && byGuid.TryGetValue(guid, out found) && found is T)
			return (T)found;
		return Placeholder<T>(guid);
	}

	// Art that was never registered: collections and fonts come back blank, anything else is missing.
	static T Placeholder<T>(string name) where T : UnityEngine.Object
	{
		if (typeof(T) == typeof(tk2dSpriteCollectionData))
			return tk2dSpriteCollectionData.Get(name) as T;
		if (typeof(T) == typeof(tk2dFontData))
			return tk2dFontData.Get(name) as T;
		if (typeof(T) == typeof(tk2dFont))
			return tk2dFont.Get(name) as T;
		Debug.LogWarning("tk2dSystem: no resource '" + name + "' of type " + typeof(T).Name);
		return null;
	}
}
