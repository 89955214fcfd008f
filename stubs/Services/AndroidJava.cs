// Stand-in for Unity's UnityEngine.AndroidJavaClass/AndroidJavaObject: a small in-process model of the Java objects the game asks about, no Java.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public delegate object JavaMethod(AndroidJavaObject self, object[] args);

		// Host side: height in pixels of the on-screen keyboard (0 = hidden); it shrinks the window's visible frame.
		public static int EngineKeyboardHeight;

		static Dictionary<string, JavaMethod> methods = new Dictionary<string, JavaMethod>();
		internal static Dictionary<string, Dictionary<string, object>> statics = new Dictionary<string, Dictionary<string, object>>();

		protected readonly string className;
		Dictionary<string, object> fields = new Dictionary<string, object>();

		/// <summary>
		/// The constructor arguments are ignored here; Unity passes them to the Java constructor.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
		}

		// Host side: gives a class a method; the default device below is built the same way.
		public static void EngineDefine(string className, string methodName, JavaMethod body)
		{
			methods[className + "." + methodName] = body;
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return (T)Invoke(methodName, args);
		}

		public void Call(string methodName, params object[] args)
		{
			Invoke(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			object value;
			return fields.TryGetValue(fieldName, out value) ? (T)value : default(T);
		}

		/// <summary>
		/// Empty here; in Unity, Dispose releases the Java reference.
		/// </summary>
		public void Dispose()
		{
		}

		object Invoke(string methodName, object[] args)
		{
			JavaMethod body;
			if (!methods.TryGetValue(className + "." + methodName, out body))
				throw new InvalidOperationException("java.lang.NoSuchMethodError: " + className + "." + methodName);
			return body(this, args);
		}

		static AndroidJavaObject()
		{
			statics["com.unity3d.player.UnityPlayer"] = new Dictionary<string, object> { { "currentActivity", new AndroidJavaObject("android.app.Activity") } };
			EngineDefine("android.app.Activity", "getWindow", (self, args) => new AndroidJavaObject("android.view.Window"));
			EngineDefine("android.app.Activity", "getWindowManager", (self, args) => new AndroidJavaObject("android.view.WindowManager"));
			EngineDefine("android.view.Window", "getDecorView", (self, args) => new AndroidJavaObject("android.view.View"));
			EngineDefine("android.view.WindowManager", "getDefaultDisplay", (self, args) => new AndroidJavaObject("android.view.Display"));
			// Fills a frame of the full screen width whose bottom is the screen height less
			// EngineKeyboardHeight, never below 0; a height of 1080 with a 400 keyboard gives a
			// Rect height of 680.
			EngineDefine("android.view.View", "getWindowVisibleDisplayFrame", (self, args) =>
			{
				AndroidJavaObject rect = (AndroidJavaObject)args[0];
				rect.fields["left"] = 0;
				rect.fields["top"] = 0;
				rect.fields["right"] = Screen.width;
				rect.fields["bottom"] = Math.Max(0, Screen.height - EngineKeyboardHeight);
				return null;
			});
			EngineDefine("android.graphics.Rect", "height", (self, args) => self.Get<int>("bottom") - self.Get<int>("top"));
			EngineDefine("android.view.Display", "getMetrics", (self, args) =>
			{
				AndroidJavaObject metrics = (AndroidJavaObject)args[0];
				metrics.fields["widthPixels"] = Screen.width;
				metrics.fields["heightPixels"] = Screen.height;
				return null;
			});
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}

		public T GetStatic<T>(string fieldName)
		{
			Dictionary<string, object> values;
			object value;
			if (statics.TryGetValue(className, out values) && values.TryGetValue(fieldName, out value))
				return (T)value;
			return default(T);
		}
	}
}
