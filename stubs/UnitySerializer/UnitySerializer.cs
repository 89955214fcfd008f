// Stand-in for Unity Serializer's UnitySerializer: object graphs to JSON and back by the plug-in's attribute rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Serialization
{
	public static class UnitySerializer
	{
		// The object being written or read right now (null outside a call).
		public static object currentlySerializingObject
		{
			get { return JsonGraph.Current; }
		}

		public static void JSONSerialize(object item, Stream output)
		{
			JsonNode node = new JsonGraph().Write(item, typeof(object));
			JsonGraph.WriteTo(node, output);
		}

		public static T JSONDeserialize<T>(Stream input)
		{
			return Deserialize<T>(JsonNode.Parse(input));
		}

		static T Deserialize<T>(JsonNode node)
		{
			JsonGraph graph = new JsonGraph();
			object result = graph.Read(node, typeof(T), null);
			graph.CallDeserialized();
			return (T)result;
		}
	}

	// Walks an object graph: public fields, public get/set properties and [SerializeThis] fields, minus [DoNotSerialize],
	// [NonSerialized] and references to engine objects. Objects keep their identity ($id/$ref); a value whose type
	// differs from the declared one carries "$type".
	internal class JsonGraph
	{
		internal class Member
		{
			public string name;
			public Type type;
			public Func<object, object> get;
			public Action<object, object> set;
		}

		internal static object Current;
		static Dictionary<Type, List<Member>> members = new Dictionary<Type, List<Member>>();
		static Dictionary<string, Type> types = new Dictionary<string, Type>();

		Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
		Dictionary<int, object> refs = new Dictionary<int, object>();
		List<IDeserialized> readObjects = new List<IDeserialized>();
		HashSet<object> readSeen = new HashSet<object>(ReferenceEqualityComparer.Instance);

		internal static void WriteTo(JsonNode node, Stream output)
		{
			JsonWriterOptions options = new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (Utf8JsonWriter writer = new Utf8JsonWriter(output, options))
			{
				if (node == null)
					writer.WriteNullValue();
				else
					node.WriteTo(writer);
			}
		}

		static bool IsEngineObject(Type t)
		{
			return typeof(UnityEngine.Object).IsAssignableFrom(t);
		}

		static bool IsEngineNamespace(Type t)
		{
			return t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
		}

		// Members of these types are not written: engine object references (also inside arrays and generic collections), delegates.
		static bool Skipped(Type t)
		{
			if (IsEngineObject(t) || typeof(Delegate).IsAssignableFrom(t) || typeof(MemberInfo).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return Skipped(t.GetElementType());
			if (t.IsGenericType)
			{
				foreach (Type arg in t.GetGenericArguments())
				{
					if (Skipped(arg))
						return true;
				}
			}
			return false;
		}

		static bool IsSimple(Type t)
		{
			return t.IsPrimitive || t.IsEnum || t == typeof(string);
		}

		internal static List<Member> Members(Type t)
		{
			List<Member> list;
			lock (members)
			{
				if (members.TryGetValue(t, out list))
					return list;
			}
			list = new List<Member>();
			HashSet<string> seen = new HashSet<string>();
			// engine value types (Vector3, Color, Rect...) are exactly their fields
			bool engineStruct = t.IsValueType && IsEngineNamespace(t);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
			{
				if (IsEngineObject(c) && IsEngineNamespace(c))
					break;
				foreach (FieldInfo f in c.GetFields(flags))
				{
					bool wanted = engineStruct || ((f.IsPublic || f.IsDefined(typeof(SerializeThisAttribute), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
						&& !f.IsDefined(typeof(DoNotSerializeAttribute), true) && f.Name.IndexOf('<') < 0);
					if (!wanted || Skipped(f.FieldType) || !seen.Add(f.Name))
						continue;
					FieldInfo field = f;
					list.Add(new Member { name = f.Name, type = f.FieldType, get = field.GetValue, set = field.SetValue });
				}
				if (engineStruct)
					continue;
				foreach (PropertyInfo p in c.GetProperties(flags))
				{
					if (p.GetIndexParameters().Length > 0 || p.GetGetMethod() == null || p.GetSetMethod() == null)
						continue;
					if (p.IsDefined(typeof(DoNotSerializeAttribute), true) || Skipped(p.PropertyType) || !seen.Add(p.Name))
						continue;
					PropertyInfo prop = p;
					list.Add(new Member { name = p.Name, type = p.PropertyType, get = prop.GetValue, set = prop.SetValue });
				}
			}
			lock (members)
				members[t] = list;
			return list;
		}

		static string TypeName(Type t)
		{
			return t.FullName + ", " + t.Assembly.GetName().Name;
		}

		static Type FindType(string name)
		{
			Type t;
			lock (types)
			{
				if (types.TryGetValue(name, out t))
					return t;
			}
			t = Type.GetType(name, false);
			if (t == null)
			{
				int comma = name.LastIndexOf(", ", StringComparison.Ordinal);
				string fullName = comma > 0 ? name.Substring(0, comma) : name;
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					t = asm.GetType(fullName, false);
					if (t != null)
						break;
				}
			}
			lock (types)
				types[name] = t;
			return t;
		}

		static object Create(Type t)
		{
			if (t.IsValueType)
				return Activator.CreateInstance(t);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static Type[] DictionaryTypes(Type t)
		{
			foreach (Type i in t.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
					return i.GetGenericArguments();
			}
			return new Type[] { typeof(object), typeof(object) };
		}

		static Type CollectionElement(Type t)
		{
			foreach (Type i in t.GetInterfaces())
			{
				if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>))
					return i.GetGenericArguments()[0];
			}
			return typeof(IList).IsAssignableFrom(t) ? typeof(object) : null;
		}

		static bool KeyAsName(Type t)
		{
			return t == typeof(string) || t.IsEnum || t.IsPrimitive;
		}

		// ---------------- writing ----------------

		internal JsonNode Write(object value, Type declared)
		{
			if (value == null || value is UnityEngine.Object || value is Delegate)
				return null;
			Type t = value.GetType();
			if (t.IsDefined(typeof(CompilerGeneratedAttribute), false))
				return null;
			bool tagged = t != declared && Nullable.GetUnderlyingType(declared) != t;
			JsonNode node;
			if (IsSimple(t))
				node = WriteSimple(value, t);
			else if (t.IsArray)
				node = WriteArray((Array)value, t.GetElementType(), 0, new int[t.GetArrayRank()]);
			else if (value is IDictionary)
				node = WriteDictionary((IDictionary)value, t);
			else if (value is IEnumerable && CollectionElement(t) != null)
			{
				Type elem = CollectionElement(t);
				JsonArray array = new JsonArray();
				foreach (object item in (IEnumerable)value)
					array.Add(Write(item, elem));
				node = array;
			}
			else
				return WriteObject(value, t, tagged);
			if (!tagged)
				return node;
			JsonObject wrap = new JsonObject();
			wrap["$type"] = TypeName(t);
			wrap["$value"] = node;
			return wrap;
		}

		static JsonNode WriteSimple(object v, Type t)
		{
			if (v is string)
				return JsonValue.Create((string)v);
			if (v is bool)
				return JsonValue.Create((bool)v);
			if (t.IsEnum)
				return JsonValue.Create(v.ToString());
			if (v is float)
				return float.IsFinite((float)v) ? JsonValue.Create((float)v) : JsonValue.Create(((float)v).ToString(CultureInfo.InvariantCulture));
			if (v is double)
				return double.IsFinite((double)v) ? JsonValue.Create((double)v) : JsonValue.Create(((double)v).ToString(CultureInfo.InvariantCulture));
			return JsonValue.Create(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
		}

		// Arrays of rank > 1 become nested JSON arrays.
		JsonArray WriteArray(Array a, Type elem, int dim, int[] index)
		{
			JsonArray array = new JsonArray();
			for (int i = 0; i < a.GetLength(dim); i++)
			{
				index[dim] = i;
				array.Add(dim == index.Length - 1 ? Write(a.GetValue(index), elem) : WriteArray(a, elem, dim + 1, index));
			}
			return array;
		}

		JsonNode WriteDictionary(IDictionary dict, Type t)
		{
			Type[] kv = DictionaryTypes(t);
			if (KeyAsName(kv[0]))
			{
				JsonObject o = new JsonObject();
				foreach (DictionaryEntry e in dict)
					o[Convert.ToString(e.Key, CultureInfo.InvariantCulture)] = Write(e.Value, kv[1]);
				return o;
			}
			JsonArray pairs = new JsonArray();
			foreach (DictionaryEntry e in dict)
			{
				JsonObject pair = new JsonObject();
				pair["k"] = Write(e.Key, kv[0]);
				pair["v"] = Write(e.Value, kv[1]);
				pairs.Add(pair);
			}
			return pairs;
		}

		JsonNode WriteObject(object value, Type t, bool tagged)
		{
			int id;
			if (!t.IsValueType && ids.TryGetValue(value, out id))
			{
				JsonObject r = new JsonObject();
				r["$ref"] = id;
				return r;
			}
			JsonObject o = new JsonObject();
			if (tagged)
				o["$type"] = TypeName(t);
			if (!t.IsValueType)
			{
				id = ids.Count + 1;
				ids[value] = id;
				o["$id"] = id;
			}
			WriteMembers(value, o);
			return o;
		}

		internal void WriteMembers(object value, JsonObject o)
		{
			object outer = Current;
			Current = value;
			try
			{
				foreach (Member m in Members(value.GetType()))
				{
					object v;
					try
					{
						v = m.get(value);
					}
					catch (Exception)
					{
						continue;	// a property that cannot be read now is left out
					}
					o[m.name] = Write(v, m.type);
				}
			}
			finally
			{
				Current = outer;
			}
		}

		// ---------------- reading ----------------

		// Reads a value of the declared type; objects and collections that already exist with the right type are filled in place.
		internal object Read(JsonNode node, Type declared, object existing)
		{
			Type t = Nullable.GetUnderlyingType(declared) ?? declared;
			if (node == null)
				return declared.IsValueType && Nullable.GetUnderlyingType(declared) == null ? Activator.CreateInstance(declared) : null;
			JsonObject o = node as JsonObject;
			if (o != null)
			{
				JsonNode special;
				if (o.TryGetPropertyValue("$ref", out special) && special != null)
				{
					object target;
					refs.TryGetValue(special.GetValue<int>(), out target);
					return target;
				}
				if (o.TryGetPropertyValue("$type", out special) && special != null)
				{
					Type found = FindType(special.GetValue<string>());
					if (found != null)
						t = found;
					if (o.TryGetPropertyValue("$value", out special))
						return ReadValue(special, t, existing);
				}
			}
			return ReadValue(node, t, existing);
		}

		object ReadValue(JsonNode node, Type t, object existing)
		{
			if (node == null)
				return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (IsSimple(t))
				return ReadSimple(node, t);
			if (t.IsArray)
				return ReadArray(node.AsArray(), t, existing as Array);
			if (typeof(IDictionary).IsAssignableFrom(t))
				return ReadDictionary(node, t, existing != null && existing.GetType() == t ? (IDictionary)existing : (IDictionary)Create(t));
			Type elem = CollectionElement(t);
			if (elem != null && node is JsonArray)
				return ReadCollection(node.AsArray(), t, elem, existing != null && existing.GetType() == t ? existing : Create(t));
			object obj = existing != null && existing.GetType() == t ? existing : Create(t);
			JsonObject o = node.AsObject();
			JsonNode id;
			if (!t.IsValueType && o.TryGetPropertyValue("$id", out id) && id != null)
				refs[id.GetValue<int>()] = obj;
			Populate(o, obj);
			return obj;
		}

		static object ReadSimple(JsonNode node, Type t)
		{
			JsonValueKind kind = node.GetValueKind();
			string s = kind == JsonValueKind.String ? node.GetValue<string>() : node.ToJsonString();
			CultureInfo inv = CultureInfo.InvariantCulture;
			if (t == typeof(string))
				return s;
			if (t == typeof(bool))
				return kind == JsonValueKind.True || (kind == JsonValueKind.String && bool.Parse(s));
			if (t.IsEnum)
				return kind == JsonValueKind.Number ? Enum.ToObject(t, long.Parse(s, inv)) : Enum.Parse(t, s);
			if (t == typeof(float))
				return float.Parse(s, NumberStyles.Float, inv);
			if (t == typeof(double))
				return double.Parse(s, NumberStyles.Float, inv);
			return Convert.ChangeType(decimal.Parse(s, NumberStyles.Float, inv), t, inv);
		}

		Array ReadArray(JsonArray json, Type t, Array existing)
		{
			Type elem = t.GetElementType();
			int[] lengths = new int[t.GetArrayRank()];
			JsonArray level = json;
			for (int d = 0; d < lengths.Length; d++)
			{
				lengths[d] = level.Count;
				level = d < lengths.Length - 1 && level.Count > 0 ? level[0].AsArray() : level;
			}
			Array a = existing;
			bool same = a != null && a.GetType() == t;
			for (int d = 0; same && d < lengths.Length; d++)
				same = a.GetLength(d) == lengths[d];
			if (!same)
				a = Array.CreateInstance(elem, lengths);
			FillArray(json, a, elem, 0, new int[lengths.Length]);
			return a;
		}

		void FillArray(JsonArray json, Array a, Type elem, int dim, int[] index)
		{
			for (int i = 0; i < a.GetLength(dim) && i < json.Count; i++)
			{
				index[dim] = i;
				if (dim == index.Length - 1)
					a.SetValue(Read(json[i], elem, a.GetValue(index)), index);
				else
					FillArray(json[i].AsArray(), a, elem, dim + 1, index);
			}
		}

		IDictionary ReadDictionary(JsonNode node, Type t, IDictionary dict)
		{
			Type[] kv = DictionaryTypes(t);
			List<object> keys = new List<object>();
			JsonObject o = node as JsonObject;
			if (o != null)
			{
				foreach (KeyValuePair<string, JsonNode> e in o)
					keys.Add(ReadSimple(JsonValue.Create(e.Key), kv[0]));
			}
			else
			{
				foreach (JsonNode pair in node.AsArray())
					keys.Add(Read(pair["k"], kv[0], null));
			}
			HashSet<object> kept = new HashSet<object>(keys);
			List<object> stale = new List<object>();
			foreach (object key in dict.Keys)
			{
				if (!kept.Contains(key))
					stale.Add(key);
			}
			foreach (object key in stale)
				dict.Remove(key);
			int i = 0;
			foreach (JsonNode entry in o != null ? (IEnumerable<JsonNode>)Values(o) : node.AsArray())
			{
				object key = keys[i++];
				JsonNode value = o != null ? entry : entry["v"];
				dict[key] = Read(value, kv[1], dict.Contains(key) ? dict[key] : null);
			}
			return dict;
		}

		static IEnumerable<JsonNode> Values(JsonObject o)
		{
			foreach (KeyValuePair<string, JsonNode> e in o)
				yield return e.Value;
		}

		object ReadCollection(JsonArray json, Type t, Type elem, object target)
		{
			IList list = target as IList;
			if (list != null && !list.IsFixedSize)
			{
				for (int i = 0; i < json.Count; i++)
				{
					if (i < list.Count)
						list[i] = Read(json[i], elem, list[i]);
					else
						list.Add(Read(json[i], elem, null));
				}
				while (list.Count > json.Count)
					list.RemoveAt(list.Count - 1);
				return list;
			}
			Type coll = typeof(ICollection<>).MakeGenericType(elem);
			coll.GetMethod("Clear").Invoke(target, null);
			MethodInfo add = coll.GetMethod("Add");
			foreach (JsonNode item in json)
				add.Invoke(target, new object[] { Read(item, elem, null) });
			return target;
		}

		// Sets the members found in the JSON object on an existing object (a boxed struct is changed in its box).
		internal void Populate(JsonObject o, object target)
		{
			object outer = Current;
			Current = target;
			try
			{
				foreach (Member m in Members(target.GetType()))
				{
					JsonNode child;
					if (!o.TryGetPropertyValue(m.name, out child))
						continue;
					try
					{
						object old = null;
						try
						{
							old = m.get(target);
						}
						catch (Exception)
						{
						}
						m.set(target, Read(child, m.type, old));
					}
					catch (Exception e)
					{
						UnityEngine.Debug.LogWarning("UnitySerializer: cannot set " + target.GetType().Name + "." + m.name + ": " + (e.InnerException ?? e).Message);
					}
				}
			}
			finally
			{
				Current = outer;
			}
			IDeserialized d = target as IDeserialized;
			if (d != null && readSeen.Add(d))
				readObjects.Add(d);
		}

		// Objects are told in the order they were finished: inner objects before the objects holding them.
		internal void CallDeserialized()
		{
			foreach (IDeserialized d in readObjects.ToArray())
				d.Deserialized();
		}
	}
}
