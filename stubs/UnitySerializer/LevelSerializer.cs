// Stand-in for Unity Serializer's LevelSerializer and Radical: the loaded scene's object state saved to a string and put back.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json.Nodes;
using Serialization;
using UnityEngine;

public static class LevelSerializer
{
	public static bool useCompression;

	public static bool IsDeserializing { get; private set; }

	// Every object of the scene by path: active flag, local position/rotation/scale, and the serializable members of its MonoBehaviours.
	// The argument asks for an immediate save; this stand-in always saves at once.
	public static string SerializeLevel(bool urgent)
	{
		JsonGraph graph = new JsonGraph();
		JsonObject objects = new JsonObject();
		foreach (KeyValuePair<string, Transform> kv in ScenePaths())
		{
			Transform t = kv.Value;
			JsonObject entry = new JsonObject();
			entry["active"] = t.gameObject.activeSelf;
			entry["position"] = graph.Write(t.localPosition, typeof(Vector3));
			entry["rotation"] = graph.Write(t.localRotation, typeof(Quaternion));
			entry["scale"] = graph.Write(t.localScale, typeof(Vector3));
			JsonObject components = new JsonObject();
			foreach (KeyValuePair<string, MonoBehaviour> c in Components(t.gameObject))
			{
				JsonObject o = new JsonObject();
				o["$enabled"] = c.Value.enabled;
				graph.WriteMembers(c.Value, o);
				components[c.Key] = o;
			}
			entry["components"] = components;
			objects[kv.Key] = entry;
		}
		JsonObject level = new JsonObject();
		level["level"] = Application.loadedLevelName;
		level["objects"] = objects;
		string json = level.ToJsonString();
		return useCompression ? Compress(json) : json;
	}

	// Puts saved state back on the objects that have the same paths now; no object is created or deleted here
	// (nor is anything shown while loading).
	public static void LoadNow(string data, bool dontDeleteExistingItems, bool showLoadingGUI)
	{
		if (string.IsNullOrEmpty(data))
			return;
		string json = data.TrimStart().StartsWith("{") ? data : Decompress(data);
		JsonObject objects = JsonNode.Parse(json)["objects"].AsObject();
		JsonGraph graph = new JsonGraph();
		IsDeserializing = true;
		try
		{
			Dictionary<string, Transform> scene = ScenePaths();
			List<KeyValuePair<Transform, JsonObject>> found = new List<KeyValuePair<Transform, JsonObject>>();
			foreach (KeyValuePair<string, JsonNode> kv in objects)
			{
				Transform t;
				if (scene.TryGetValue(kv.Key, out t))
					found.Add(new KeyValuePair<Transform, JsonObject>(t, kv.Value.AsObject()));
			}
			// activation first, so that objects woken by it get their saved values afterwards
			foreach (KeyValuePair<Transform, JsonObject> kv in found)
				kv.Key.gameObject.SetActive((bool)kv.Value["active"]);
			foreach (KeyValuePair<Transform, JsonObject> kv in found)
			{
				Transform t = kv.Key;
				JsonObject components = kv.Value["components"].AsObject();
				foreach (KeyValuePair<string, MonoBehaviour> c in Components(t.gameObject))
				{
					JsonNode node;
					if (!components.TryGetPropertyValue(c.Key, out node) || node == null)
						continue;
					JsonObject o = node.AsObject();
					graph.Populate(o, c.Value);
					c.Value.enabled = (bool)o["$enabled"];
				}
			}
			// transforms last: a component's property setter (a positioner's Position, say) may have moved its object
			foreach (KeyValuePair<Transform, JsonObject> kv in found)
			{
				Transform t = kv.Key;
				t.localPosition = (Vector3)graph.Read(kv.Value["position"], typeof(Vector3), t.localPosition);
				t.localRotation = (Quaternion)graph.Read(kv.Value["rotation"], typeof(Quaternion), t.localRotation);
				t.localScale = (Vector3)graph.Read(kv.Value["scale"], typeof(Vector3), t.localScale);
			}
			graph.CallDeserialized();
		}
		finally
		{
			IsDeserializing = false;
		}
	}

	// All objects of the level, active or not, by path; a name repeated among siblings gets its index: "Parent/Child[1]".
	// Objects kept across level loads (DontDestroyOnLoad) are not part of the level.
	static Dictionary<string, Transform> ScenePaths()
	{
		List<Transform> roots = new List<Transform>();
		foreach (UnityEngine.Object o in EngineHost.FindObjects(typeof(GameObject), true))
		{
			GameObject go = o as GameObject;
			if (go != null && go.transform.parent == null && !go.keepOnLoad)
				roots.Add(go.transform);
		}
		Dictionary<string, Transform> paths = new Dictionary<string, Transform>();
		AddPaths(roots, string.Empty, paths);
		return paths;
	}

	static void AddPaths(List<Transform> siblings, string prefix, Dictionary<string, Transform> paths)
	{
		Dictionary<string, int> seen = new Dictionary<string, int>();
		foreach (Transform t in siblings)
		{
			int n;
			seen.TryGetValue(t.name, out n);
			seen[t.name] = n + 1;
			string path = prefix + (n == 0 ? t.name : t.name + "[" + n + "]");
			paths[path] = t;
			List<Transform> children = new List<Transform>();
			for (int i = 0; i < t.childCount; i++)
				children.Add(t.GetChild(i));
			AddPaths(children, path + "/", paths);
		}
	}

	// The object's MonoBehaviours keyed by type name, with an index for a repeated type: "Mover", "Mover[1]".
	static List<KeyValuePair<string, MonoBehaviour>> Components(GameObject go)
	{
		List<KeyValuePair<string, MonoBehaviour>> list = new List<KeyValuePair<string, MonoBehaviour>>();
		Dictionary<Type, int> seen = new Dictionary<Type, int>();
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb == null)
				continue;
			Type t = mb.GetType();
			int n;
			seen.TryGetValue(t, out n);
			seen[t] = n + 1;
			list.Add(new KeyValuePair<string, MonoBehaviour>(n == 0 ? t.FullName : t.FullName + "[" + n + "]", mb));
		}
		return list;
	}

	static string Compress(string text)
	{
		MemoryStream output = new MemoryStream();
		using (GZipStream zip = new GZipStream(output, CompressionLevel.Optimal))
		{
			byte[] bytes = Encoding.UTF8.GetBytes(text);
			zip.Write(bytes, 0, bytes.Length);
		}
		return Convert.ToBase64String(output.ToArray());
	}

	static string Decompress(string data)
	{
		using (GZipStream zip = new GZipStream(new MemoryStream(Convert.FromBase64String(data.Trim())), CompressionMode.Decompress))
		using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
			return reader.ReadToEnd();
	}
}

public static class Radical
{
	// Depth-first search below parent, inactive objects included.
	public static Transform FindChildIncludingDeactivated(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
				return child;
			Transform found = FindChildIncludingDeactivated(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	public static void DeactivateChildren(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
			parent.GetChild(i).gameObject.SetActive(false);
	}
}
