// Stand-in for Unity's UnityEngine: Resources (shipped data files, registered prefabs, blank placeholders for art) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] data = new byte[0];

		public TextAsset()
		{
		}

		internal TextAsset(string name, byte[] data)
		{
			this.name = name;
			this.data = data;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); }
		}

		public byte[] bytes
		{
			get { return data; }
		}
	}

	public static class Resources
	{
		static readonly Dictionary<string, Func<GameObject>> factories = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		static string root;

		/// The folder holding the game's shipped Resources data (default: the nearest "Resources" folder above the program).
		public static string RootFolder
		{
			get
			{
				if (root == null)
				{
					for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
					{
						if (Directory.Exists(Path.Combine(d.FullName, "Resources")) && File.Exists(Path.Combine(d.FullName, "Game.csproj")))
						{
							root = Path.Combine(d.FullName, "Resources");
							break;
						}
					}
					if (root == null)
						root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
				}
				return root;
			}
			set { root = value; }
		}

		internal static void RegisterPrefab(string path, Func<GameObject> factory)
		{
			factories[path] = factory;
			loaded.Remove(path + "|prefab");
		}

		internal static void RegisterAsset(string path, Object asset)
		{
			loaded[path + "|" + asset.GetType().FullName] = asset;
		}

		internal static void ResetRegistry()
		{
			factories.Clear();
			loaded.Clear();
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
				return null;
			Type type = systemTypeInstance ?? typeof(Object);
			if (factories.TryGetValue(path, out Func<GameObject> factory) && (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type)))
			{
				string key = path + "|prefab";
				if (!loaded.TryGetValue(key, out Object prefab) || !prefab)
				{
					prefab = EngineHost.BuildAsset(factory);
					if (prefab)
						prefab.name = Path.GetFileName(path);
					loaded[key] = prefab;
				}
				return typeof(Component).IsAssignableFrom(type) ? ((GameObject)prefab).GetComponent(type) : prefab;
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				TextAsset text = LoadText(path);
				if (text != null)
					return text;
				if (type == typeof(TextAsset))
					return null;
			}
			// a prefab that nothing registers is missing, as in Unity
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
				return null;
			// Any other type asked for under a path that has no file gets a blank instance rather
			// than null. Unity's Resources.Load returns null when nothing is found at the path.
			return Placeholder(path, type);
		}

		static TextAsset LoadText(string path)
		{
			string key = path + "|text";
			if (loaded.TryGetValue(key, out Object cached))
				return (TextAsset)cached;
			string file = FindFile(path);
			TextAsset asset = file == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
			loaded[key] = asset;
			return asset;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(RootFolder, path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string wanted = Path.GetFileName(full);
			return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == wanted);
		}

		/// Missing art comes back as a blank object of the asked type, named after its path.
		static Object Placeholder(string path, Type type)
		{
			string key = path + "|" + type.FullName;
			if (loaded.TryGetValue(key, out Object cached) && cached)
				return cached;
			if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
				return null;
			Object blank = (Object)Activator.CreateInstance(type, true);
			blank.name = Path.GetFileName(path);
			loaded[key] = blank;
			return blank;
		}

		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			List<Object> result = new List<Object>();
			string dir = Path.Combine(RootFolder, path);
			if (Directory.Exists(dir) && (systemTypeInstance == typeof(TextAsset) || systemTypeInstance == typeof(Object)))
				foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
					result.Add(LoadText(Path.Combine(path, Path.GetFileNameWithoutExtension(file))));
			foreach (string key in factories.Keys.ToList())
				if (key.StartsWith(path.TrimEnd('/') + "/") && (systemTypeInstance == typeof(Object) || systemTypeInstance == typeof(GameObject)))
					result.Add(Load(key, typeof(GameObject)));
			return EngineHost.Typed(result.Where(o => o != null), systemTypeInstance);
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			List<Object> result = EngineHost.FindObjects(type, true).ToList();
			foreach (Object o in loaded.Values)
			{
				if (!o)
					continue;
				if (!(o is GameObject go))
				{
					if (type.IsInstanceOfType(o))
						result.Add(o);
					continue;
				}
				// a loaded prefab: its objects and their components
				foreach (Transform t in go.transform.SelfAndDescendants())
				{
					if (type.IsInstanceOfType(t.gameObject))
						result.Add(t.gameObject);
					if (typeof(Component).IsAssignableFrom(type))
						result.AddRange(t.gameObject.GetComponents(type));
				}
			}
			return EngineHost.Typed(result, type);
		}

		/// <summary>
		/// This does nothing in the stub, unlike Unity, which unloads assets that nothing
		/// references and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}
}
