// Stand-in for Unity's UnityEngine: message dispatch by method name (SendMessage and the engine's callbacks).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

		internal static MethodInfo[] Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			cache[(type, name)] = found;
			return found;
		}

		static MethodInfo Pick(MethodInfo[] methods, object value)
		{
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
					return m;
			}
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 0)
					return m;
			foreach (MethodInfo m in methods)
				if (m.GetParameters().Length == 1)
					return m;
			return null;
		}

		internal static bool Has(MonoBehaviour mb, string name)
		{
			return Find(mb.GetType(), name).Length > 0;
		}

		/// Calls the method on one behaviour; exceptions are logged as Unity does. Returns its result.
		internal static object Call(MonoBehaviour mb, string name, object value, bool rethrowMissing = false)
		{
			MethodInfo m = Pick(Find(mb.GetType(), name), value);
			if (m == null)
				return null;
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { ConvertArg(value, m.GetParameters()[0].ParameterType) };
			try
			{
				return m.Invoke(m.IsStatic ? null : mb, args);
			}
			catch (TargetInvocationException e)
			{
				EngineHost.ReportException(e.InnerException ?? e);
				return null;
			}
		}

		static object ConvertArg(object value, Type type)
		{
			if (value == null && type.IsValueType)
				return Activator.CreateInstance(type);
			return value;
		}

		/// SendMessage: every MonoBehaviour of an active object that has the method. True when one had it.
		internal static bool Send(GameObject go, string name, object value)
		{
			if (go == null || go.isDestroyed || !go.activeInHierarchy)
				return false;
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.isDestroyed && Find(mb.GetType(), name).Length > 0)
				{
					any = true;
					Call(mb, name, value);
				}
			}
			return any;
		}
	}
}
