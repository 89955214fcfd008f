// Stand-in for Unity's UnityEngine: Application (levels, platform, data folders, quit, log callback).
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, XBOX360 = 10, PS3 = 9, Android = 11, NaCl = 12, LinuxPlayer = 13, FlashPlayer = 15,
		WP8Player = 18, MetroPlayerX86 = 19, MetroPlayerX64 = 20, MetroPlayerARM = 21, BB10Player = 22
	}

	public sealed class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		internal bool additive;

		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static LogCallback logCallback;
		static string persistentPath;

		public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsPlayer;
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get; internal set; }
		public static int loadedLevel { get; private set; } = -1;
		public static string loadedLevelName { get; private set; } = "";
		public static int targetFrameRate { get; set; } = -1;
		public static bool isQuitting { get; private set; }
		/// URLs the game asked to open, in order.
		public static readonly List<string> OpenedUrls = new List<string>();

		/// The game's data folder (the host may point it elsewhere).
		public static string dataPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Data");

		/// Where the game keeps its saves and PlayerPrefs; the host sets it.
		public static string persistentDataPath
		{
			get
			{
				if (persistentPath == null)
					persistentPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
				Directory.CreateDirectory(persistentPath);
				return persistentPath;
			}
			set
			{
				persistentPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static void LoadLevel(string name)
		{
			EngineHost.RequestLoad(name, false);
		}

		public static void LoadLevelAdditive(string name)
		{
			EngineHost.RequestLoad(name, true);
		}

		public static AsyncOperation LoadLevelAsync(string name)
		{
			return EngineHost.RequestLoad(name, false);
		}

		internal static void SetLoaded(string name)
		{
			loadedLevelName = name;
			loadedLevel = EngineHost.SceneIndex(name);
		}

		public static void OpenURL(string url)
		{
			OpenedUrls.Add(url);
		}

		public static void Quit()
		{
			if (isQuitting)
				return;
			isQuitting = true;
			foreach (Object o in EngineHost.FindObjects(typeof(MonoBehaviour), true))
				Messages.Call((MonoBehaviour)o, "OnApplicationQuit", null);
			PlayerPrefs.Save();
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			logCallback = handler;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			logCallback?.Invoke(condition, stackTrace, type);
		}

		internal static void ResetState()
		{
			isQuitting = false;
			platform = RuntimePlatform.WindowsPlayer;
			isLoadingLevel = false;
			loadedLevel = -1;
			loadedLevelName = "";
			logCallback = null;
			OpenedUrls.Clear();
		}
	}
}
