// Stand-in for Unity's UnityEngine: Debug (log to the host's output and the log callback).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		/// Where log lines go; the host may replace it (null: nowhere).
		public static Action<string, LogType> Output = (text, type) => Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);

		static void Write(object message, LogType type, string stack = "")
		{
			string text = message == null ? "Null" : message.ToString();
			Output?.Invoke(text, type);
			Application.RaiseLog(text, stack, type);
		}

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }

		public static void LogException(Exception exception)
		{
			Write(exception.GetType().Name + ": " + exception.Message + (Environment.GetEnvironmentVariable("STANDIN_TRACE") != null ? "\n" + exception.StackTrace : ""), LogType.Exception, exception.StackTrace);
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}
}
