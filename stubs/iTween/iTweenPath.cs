// Stand-in for the iTween plug-in: iTweenPath, a named list of path nodes that tweens can follow.
using System;
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
	public string pathName = "";
	public List<Vector3> nodes = new List<Vector3>();
	public int nodeCount;
	public bool initialized;

	// Live paths by lower-case name.
	static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();

	void OnEnable()
	{
		if (string.IsNullOrEmpty(pathName))
			return;
		string key = pathName.ToLowerInvariant();
		if (!paths.TryGetValue(key, out iTweenPath holder) || holder == null)
			paths[key] = this;
	}

	void OnDestroy()
	{
		Unregister();
	}

	void Unregister()
	{
		if (string.IsNullOrEmpty(pathName))
			return;
		string key = pathName.ToLowerInvariant();
		if (paths.TryGetValue(key, out iTweenPath holder) && holder == this)
			paths.Remove(key);
	}

	// Registers the path under a new name; throws if another live path already holds that name.
	public void reName(string oldName, string newName)
	{
		string key = (newName ?? "").ToLowerInvariant();
		if (paths.TryGetValue(key, out iTweenPath holder) && holder != null && holder != this)
			throw new ArgumentException("A path named '" + newName + "' already exists");
		if (!string.IsNullOrEmpty(oldName) && paths.TryGetValue(oldName.ToLowerInvariant(), out holder) && holder == this)
			paths.Remove(oldName.ToLowerInvariant());
		Unregister();
		pathName = newName;
		if (key.Length > 0)
			paths[key] = this;
	}

	public static Vector3[] GetPath(string requestedName)
	{
		// A null name is logged and gives null in this stub, unlike iTween's GetPath, which calls
		// ToLower on it and throws.
		if (requestedName != null && paths.TryGetValue(requestedName.ToLowerInvariant(), out iTweenPath path) && path != null)
			return path.nodes.ToArray();
		Debug.LogError("iTweenPath: no path named '" + requestedName + "'");
		return null;
	}
}
