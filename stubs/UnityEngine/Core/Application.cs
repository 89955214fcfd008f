// Stand-in for Unity's UnityEngine: Application (levels, platform, data folders, quit, log callback).
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer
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
		/// <summary>
		/// isEditor is always false and isPlaying always true here, whereas in Unity both depend on
		/// the editor and play mode.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isLoadingLevel { get; internal set; }
		public static int loadedLevel { get; private set; } = -1;
		public static string loadedLevelName { get; private set; } = "";
		public static int targetFrameRate { get; set; } = -1;
		public static bool isQuitting { get; private set; }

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
			Debug.Log("OpenURL " + url);	// no browser here: the run shows it
		}

		/// <summary>
		/// Here Quit sends OnApplicationQuit and saves PlayerPrefs but leaves the process running,
		/// and later calls do nothing; a Unity player exits.
		/// </summary>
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
		}
	}
}
