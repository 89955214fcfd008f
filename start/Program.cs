// The start program: Unity's part only. It sets the data folders, builds the game's first scene (Globals and the
// splash), then runs frames while it reads commands from standard input, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Start
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			string data = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "vampires-data");
			Boot(data);
			Run(Console.In, Console.Out);
			return EngineHost.Exceptions.Count == 0 ? 0 : 1;
		}

		/// Sets the engine's folders and platform, and loads the first scene: Globals and the splash.
		public static void Boot(string persistentData)
		{
			// a fresh start: the game's globals of an earlier boot in this process go
			GlobalsBridge.Instance = null;
			Directory.CreateDirectory(persistentData);
			Application.persistentDataPath = persistentData;
			Application.platform = RuntimePlatform.LinuxPlayer;
			GamePrefabs.Register();
			EngineHost.RegisterScene("MainScene", BuildFirstScene);
			Application.LoadLevel("MainScene");
			EngineHost.Step();
		}

		static void BuildFirstScene()
		{
			GameObject globals = new GameObject("Globals");
			globals.AddComponent<GlobalsBridge>();
			// the controller of Jess's window, kept across levels with the globals: it shows her on the levels her callers name
			GameObject jess = new GameObject("JessicaOnTheHand");
			jess.transform.parent = globals.transform;
			jess.AddComponent<JessicaOnTheHand>().Levels = new[] { "LawrenceRoom", "TheLakeBoat", "ZackRoom" };
			GameObject splash = new GameObject("Splash", typeof(tk2dSprite), typeof(BoxCollider));
			splash.AddComponent<Splash>();
		}

		static float Number(string s)
		{
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			while ((line = input.ReadLine()) != null)
			{
				string[] parts = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 0)
					continue;
				output.WriteLine("> " + line.Trim());
				switch (parts[0])
				{
				case "click":
					Pointer(Number(parts[1]), Number(parts[2]), true);
					Pointer(Number(parts[1]), Number(parts[2]), false);
					break;
				case "down":
					Pointer(Number(parts[1]), Number(parts[2]), true);
					break;
				case "up":
					Pointer(Number(parts[1]), Number(parts[2]), false);
					break;
				case "move":
					Input.SetMousePosition(new Vector3(Number(parts[1]), Number(parts[2]), 0));
					EngineHost.Step();
					break;
				case "key":
					KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true);
					Input.SetKey(key, true);
					EngineHost.Step();
					Input.SetKey(key, false);
					EngineHost.Step();
					break;
				case "type":
					Input.AddInputString(line.Trim().Substring(4).TrimStart());
					EngineHost.Step();
					break;
				case "wait":
					EngineHost.RunSeconds(Number(parts[1]));
					break;
				case "dump":
					output.Write(Dump());
					break;
				case "quit":
					Application.Quit();
					return;
				default:
					output.WriteLine("unknown command: " + parts[0]);
					break;
				}
			}
			Application.Quit();
		}

		static void Pointer(float x, float y, bool down)
		{
			Input.SetMousePosition(new Vector3(x, y, 0));
			Input.SetMouseButton(0, down);
			EngineHost.Step();
		}

		static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		/// The active objects: path, position, sprite and text.
		public static string Dump()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("level: " + Application.loadedLevelName + "  time: " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
			foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<GameObject>().OrderBy(g => PathOf(g.transform), StringComparer.Ordinal))
			{
				sb.Append("  " + PathOf(go.transform) + " " + go.transform.position);
				tk2dBaseSprite sprite = go.GetComponent<tk2dBaseSprite>();
				if (sprite != null && sprite.CurrentSprite != null)
					sb.Append(" sprite=" + sprite.CurrentSprite.name + " a=" + sprite.color.a.ToString("0.00", CultureInfo.InvariantCulture));
				tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
				if (text != null)
					sb.Append(" text=\"" + text.text + "\"");
				sb.AppendLine();
			}
			return sb.ToString();
		}
	}
}
