// Stand-in for the iTween plug-in: the static tweening API (Hash, MoveTo, ColorTo, ValueTo, Stop, ...) and its enums.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

public partial class iTween : MonoBehaviour
{
	/// <summary>
	/// Only a subset of iTween's ease types exists here. Among others, easeInQuart, easeInSine,
	/// easeInExpo, easeInOutBack, easeInElastic, the Quint, Circ and Bounce families and punch are
	/// missing.
	/// </summary>
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeOutQuart, easeInOutQuart,
		easeInOutSine,
		easeOutExpo, easeInOutExpo,
		easeInBack, easeOutBack,
		easeOutElastic,
		linear, spring
	}

	public enum LoopType { none, loop, pingPong }

	// Every tween component created and not yet disposed.
	static readonly List<iTween> live = new List<iTween>();

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		if (args.Length % 2 != 0)
			Debug.LogError("iTween.Hash: odd number of arguments");
		// An odd count still returns the complete pairs and drops the last argument, whereas
		// iTween's Hash returns null after logging the error.
		for (int i = 0; i + 1 < args.Length; i += 2)
			h[args[i]] = args[i + 1];
		return h;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, "rotate", "by"); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
	/// <summary>
	/// No arguments are checked here, whereas iTween's ValueTo logs an error and starts nothing
	/// when onupdate, from or to is missing.
	/// </summary>
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, "audio", "to"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shake", "rotation"); }

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		ScaleTo(target, Hash("scale", scale, "time", time));
	}

	public static void ShakePosition(GameObject target, Vector3 amount, float time)
	{
		ShakePosition(target, Hash("amount", amount, "time", time));
	}

	public static void ColorTo(GameObject target, Color color, float time)
	{
		ColorTo(target, Hash("color", color, "time", time));
	}

	// Colors the object and, unless "includechildren" is false, each child with its own tween;
	// the callbacks stay with the tween of the object itself.
	public static void ColorTo(GameObject target, Hashtable args)
	{
		if (target == null)
			return;
		Hashtable a = Clean(args);
		Launch(target, a, "color", "to");
		if (a.Contains("includechildren") && !Convert.ToBoolean(a["includechildren"]))
			return;
		Hashtable childArgs = (Hashtable)a.Clone();
		foreach (string key in new[] { "onstart", "onupdate", "oncomplete", "oncompletedestroy" })
			childArgs.Remove(key);
		Transform t = target.transform;
		for (int i = 0; i < t.childCount; i++)
			ColorTo(t.GetChild(i).gameObject, childArgs);
	}

	// Removes the object's tweens without completing them.
	public static void Stop(GameObject target)
	{
		if (target == null)
			return;
		foreach (iTween t in target.GetComponents<iTween>())
			t.Dispose();
	}

	public static void Stop(GameObject target, bool includechildren)
	{
		Stop(target);
		if (!includechildren || target == null)
			return;
		Transform t = target.transform;
		for (int i = 0; i < t.childCount; i++)
			Stop(t.GetChild(i).gameObject, true);
	}

	// Jumps the object's tweens with that name to their end values and sends their oncomplete.
	public static void StopByNameAndComplete(GameObject target, string name)
	{
		if (target == null)
			return;
		foreach (iTween t in target.GetComponents<iTween>())
			if (!t.stopped && t.tweenName == name)
				t.Finish();
	}

	// Forgets tweens whose component or object is gone.
	public static void CleanUpTweens()
	{
		live.RemoveAll(t => t == null || t.stopped || t.gameObject == null);
	}

	static Hashtable Clean(Hashtable args)
	{
		Hashtable a = new Hashtable();
		if (args != null)
			foreach (DictionaryEntry e in args)
				a[e.Key is string s ? s.ToLowerInvariant() : e.Key] = e.Value;
		return a;
	}

	static iTween Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null)
		{
			Debug.LogError("iTween: " + type + " " + method + " on a missing GameObject");
			return null;
		}
		iTween t = target.AddComponent<iTween>();
		t.Init(Clean(args), type, method);
		live.Add(t);
		return t;
	}

	static float F(object o)
	{
		return Convert.ToSingle(o, CultureInfo.InvariantCulture);
	}

	static bool IsNumber(object o)
	{
		return o is float || o is int || o is double || o is long || o is short || o is byte || o is decimal;
	}

	// Sends a callback like Unity's SendMessage; a number is converted to the type the receiving method takes.
	static void Send(GameObject target, string method, object arg)
	{
		if (arg == null)
		{
			target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
			return;
		}
		// Only this stub fits a number to the receiver's parameter type; iTween passes the params
		// object to SendMessage as it is.
		if (IsNumber(arg))
			arg = FitNumber(target, method, arg);
		target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}

	static object FitNumber(GameObject target, string method, object arg)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		foreach (MonoBehaviour b in target.GetComponents<MonoBehaviour>())
		{
			if (b == null)
				continue;
			for (Type type = b.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
				foreach (MethodInfo m in type.GetMethods(flags))
				{
					ParameterInfo[] ps = m.GetParameters();
					if (m.Name != method || ps.Length != 1)
						continue;
					Type p = ps[0].ParameterType;
					if (p == typeof(int))
						return (int)Math.Round(Convert.ToDouble(arg, CultureInfo.InvariantCulture));
					if (p == typeof(float))
						return F(arg);
					if (p == typeof(double))
						return Convert.ToDouble(arg, CultureInfo.InvariantCulture);
					return arg;
				}
		}
		return arg;
	}

	static Func<float, float> EaseFunction(EaseType type)
	{
		string name = type.ToString();
		if (type == EaseType.linear)
			return t => t;
		if (type == EaseType.spring)
			return t => 1f - (float)(Math.Cos(t * Math.PI * 4.5) * Math.Exp(-6.0 * t));
		Func<float, float> easeIn;
		string family = name.Substring(name.StartsWith("easeInOut") ? 9 : name.StartsWith("easeOut") ? 7 : 6);
		switch (family)
		{
			case "Quad": easeIn = t => t * t; break;
			case "Cubic": easeIn = t => t * t * t; break;
			case "Quart": easeIn = t => t * t * t * t; break;
			case "Sine": easeIn = t => 1f - (float)Math.Cos(t * Math.PI / 2.0); break;
			case "Expo": easeIn = t => t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * t - 10.0); break;
			case "Back": easeIn = t => 2.70158f * t * t * t - 1.70158f * t * t; break;
			default:	// Elastic
				easeIn = t => t <= 0f ? 0f : t >= 1f ? 1f
					: (float)(-Math.Pow(2.0, 10.0 * t - 10.0) * Math.Sin((10.0 * t - 10.75) * 2.0 * Math.PI / 3.0));
				break;
		}
		if (name.StartsWith("easeInOut"))
			return t => t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
		if (name.StartsWith("easeOut"))
			return t => 1f - easeIn(1f - t);
		return easeIn;
	}
}
