// Stand-in for Unity's UnityEngine: Instantiate, a deep copy of a GameObject hierarchy with its components' fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
				return CloneAsset(original);
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyHierarchy(sourceGo, null, map);
			copy.name = sourceGo.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component src && !(src is Transform))
					CopyFields(src, (Component)pair.Value, map);
			if (position.HasValue)
				copy.transform.position = position.Value;
			if (rotation.HasValue)
				copy.transform.rotation = rotation.Value;
			foreach (var pair in map.ToList())
				if (pair.Value is Component c && !(c is Transform))
					c.OnEngineAdded();
			if (!copy.isAsset)
				EngineHost.HierarchyActivationChanged(copy, copy.activeInHierarchy);
			return original is Component oc ? map[oc] : copy;
		}

		static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name);
			go.activeSelfFlag = src.activeSelfFlag;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null)
			{
				t.parentTransform = parent;
				parent.children.Add(t);
			}
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.isDestroyed)
					continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform.children)
				CopyHierarchy(child.gameObject, t, map);
			return go;
		}

		static bool IsEngineType(Type t)
		{
			return t.Assembly == typeof(Object).Assembly;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool all = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !all)
						continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.IsNotSerialized)
						continue;
					if (!all && !f.IsPublic && f.GetCustomAttributes(typeof(SerializeField), true).Length == 0)
						continue;
					if (f.DeclaringType == typeof(MonoBehaviour))
						continue;
					object value = f.GetValue(src);
					if (!all && value != null && !(value is Object) && !Serialized(value.GetType()))
						continue;	// Unity does not serialize it: the copy keeps its own initial value
					f.SetValue(dst, CopyValue(value, map, all));
				}
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray)
				return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return Serialized(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
				|| (t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType) || IsEngineType(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool engineOwned)
		{
			if (value == null)
				return null;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType)
				return value;
			if (value is Array arr)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
					copy.SetValue(CopyValue(arr.GetValue(i), map, engineOwned), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map, engineOwned));
				return copy;
			}
			if (t.IsSerializable && !(value is IDictionary) && !(value is Delegate))
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { return value; }
				CopyPlain(value, copy, map);
				return copy;
			}
			return engineOwned ? value : null;
		}

		static void CopyPlain(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(dst, CopyValue(f.GetValue(src), map, true));
		}

		/// <summary>
		/// Assets that are neither GameObjects nor components get every field copied except
		/// [NonSerialized] ones, private fields included, whereas Unity copies only serialized
		/// fields.
		/// </summary>
		static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			CopyPlain(original, copy, new Dictionary<Object, Object>());
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
