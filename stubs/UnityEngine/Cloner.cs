// Stand-in for Unity's Instantiate copying (UnityEngine, internal): deep-copies a GameObject hierarchy with fresh
// components (constructors run) and copies what Unity serialises: public and [SerializeField] fields (not properties,
// [NonSerialized], static or readonly ones) of serialisable types. References to objects inside the copied hierarchy
// are remapped to the copies; other references (prefabs, scene objects, assets) stay.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// A root at the original's world position, rotation and scale.
		public static Object Instantiate(Object original)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original.m_Destroyed) throw new ArgumentException("The object of type '" + original.GetType().Name + "' has been destroyed but you are still trying to access it.");
			if (!(original is GameObject) && !(original is Component)) return CloneAsset(original);

			GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CloneObject(source, map, pairs);
			copy.m_Name = source.m_Name + "(Clone)";
			foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, map, 0);

			Transform t = copy.m_Transform;
			t.m_LocalPosition = source.m_Transform.position;
			t.m_LocalRotation = source.m_Transform.rotation;
			t.m_LocalScale = source.m_Transform.lossyScale;
			EngineHost.RefreshHierarchy(copy);
			return (Object)map[original];
		}

		static GameObject CloneObject(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject copy = new GameObject(source.m_Name);
			copy.m_Tag = source.m_Tag;
			copy.m_Layer = source.m_Layer;
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			foreach (Component c in source.m_Components)
			{
				if (c.m_Destroyed) continue;
				if (c is Transform st)
				{
					if (st is RectTransform srt) ((RectTransform)copy.AddComponent(typeof(RectTransform))).m_SizeDelta = srt.m_SizeDelta;
					Transform ct = copy.m_Transform;
					ct.m_LocalPosition = st.m_LocalPosition;
					ct.m_LocalRotation = st.m_LocalRotation;
					ct.m_LocalScale = st.m_LocalScale;
					map[st] = ct;
					continue;
				}
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(cc);
				map[c] = cc;
				pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				if (child.m_GameObject.m_Destroyed) continue;
				GameObject childCopy = CloneObject(child.m_GameObject, map, pairs);
				childCopy.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(childCopy.m_Transform);
			}
			return copy;
		}

		// ScriptableObjects and other assets: a fresh instance with the serialised fields copied.
		static Object CloneAsset(Object original)
		{
			Object copy = original is Material m ? new Material(m) : (Object)Activator.CreateInstance(original.GetType(), true);
			CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
			copy.m_Name = original.m_Name + "(Clone)";
			return copy;
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
			{
				object value;
				if (TryCopy(f.FieldType, f.GetValue(source), map, depth, out value)) f.SetValue(target, value);
			}
		}

		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (s_Fields)
			{
				FieldInfo[] fields;
				if (s_Fields.TryGetValue(type, out fields)) return fields;
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						if (f.IsInitOnly || f.IsNotSerialized) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
						if (!IsSerializable(f.FieldType, 0)) continue;
						list.Add(f);
					}
				}
				fields = list.ToArray();
				s_Fields[type] = fields;
				return fields;
			}
		}

		// Unity's rules: primitives, strings, enums, structs, UnityEngine.Object references, [Serializable] classes
		// of the game or the engine, and one-level arrays / List<T> of these.
		static bool IsSerializable(Type t, int level)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			// Any non-generic struct passes here. Unity serialises a struct of the game only when
			// it is marked [Serializable].
			if (t.IsValueType) return !t.IsGenericType && !t.IsPointer;
			if (level == 0 && t.IsArray && t.GetArrayRank() == 1) return IsSerializable(t.GetElementType(), 1);
			if (level == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], 1);
			return IsSerializableClass(t);
		}

		static bool IsSerializableClass(Type t)
		{
			if (!t.IsClass || t.IsAbstract || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(object).Assembly) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool TryCopy(Type declared, object value, Dictionary<object, object> map, int depth, out object copy)
		{
			copy = value;
			// A null field of a [Serializable] class stays null in the copy. Unity's serialiser
			// keeps no such null and gives the copy a fresh instance of the class.
			if (value == null) return true;
			if (value is Object obj)
			{
				object mapped;
				if (map.TryGetValue(obj, out mapped)) copy = mapped;
				return true;
			}
			Type t = value.GetType();
			// A struct is copied whole as one value, so any UnityEngine.Object reference inside it
			// still points at the original. Unity serialises the struct field by field, which
			// remaps those references to the copies.
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || value is string) return true;
			if (depth >= MaxDepth) return false;
			if (t.IsArray)
			{
				Array source = (Array)value;
				Type element = t.GetElementType();
				Array array = Array.CreateInstance(element, source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object item;
					if (TryCopy(element, source.GetValue(i), map, depth + 1, out item)) array.SetValue(item, i);
				}
				copy = array;
				return true;
			}
			if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type element = t.GetGenericArguments()[0];
				IList target = (IList)Activator.CreateInstance(t);
				foreach (object entry in list)
				{
					object item;
					target.Add(TryCopy(element, entry, map, depth + 1, out item) ? item : null);
				}
				copy = target;
				return true;
			}
			if (!IsSerializableClass(t)) return false;
			object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true)
				: RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(value, instance, map, depth + 1);
			copy = instance;
			return true;
		}
	}
}
