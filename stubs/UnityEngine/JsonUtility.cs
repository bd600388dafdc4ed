// Stand-in for Unity's JsonUtility (UnityEngine): JSON through System.Text.Json with Unity's choice of members: public
// and [SerializeField] fields (not properties, not [NonSerialized]); enums as numbers.
using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions s_Options = CreateOptions(false);
		static readonly JsonSerializerOptions s_PrettyOptions = CreateOptions(true);

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? s_PrettyOptions : s_Options);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			return JsonSerializer.Deserialize(json, type, s_Options);
		}

		static JsonSerializerOptions CreateOptions(bool indented)
		{
			DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(UseSerializedFields);
			return new JsonSerializerOptions
			{
				WriteIndented = indented,
				TypeInfoResolver = resolver,
				NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
			};
		}

		// Replaces the members of every object contract with the fields Unity would serialise.
		static void UseSerializedFields(JsonTypeInfo info)
		{
			// Only object contracts are narrowed, so a Dictionary field is still written here with
			// its entries, and a field's class needs no [Serializable]; Unity skips dictionaries
			// and fields whose class lacks [Serializable].
			if (info.Kind != JsonTypeInfoKind.Object) return;
			info.Properties.Clear();
			if (info.CreateObject == null && !info.Type.IsValueType)
			{
				Type type = info.Type;
				info.CreateObject = () => Activator.CreateInstance(type, true);
			}
			for (Type t = info.Type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					FieldInfo field = f;
					JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
					p.Get = o => field.GetValue(o);
					p.Set = (o, v) => field.SetValue(o, v);
					info.Properties.Add(p);
				}
			}
		}
	}
}
