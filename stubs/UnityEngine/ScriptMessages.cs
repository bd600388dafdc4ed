// Stand-in for Unity's script message lookup (UnityEngine, internal): finds a script type's Awake, Start, Update, ...
// methods by name (private ones and those of base classes included) once per type, and calls them with Unity's error
// handling (an exception goes to Debug.LogException and the frame goes on).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal sealed class ScriptMessages
	{
		static readonly Dictionary<Type, ScriptMessages> s_Cache = new Dictionary<Type, ScriptMessages>();

		public MethodInfo Awake, Start, Update, FixedUpdate, LateUpdate, OnEnable, OnDisable, OnDestroy;
		public MethodInfo OnTriggerEnter2D, OnTriggerExit2D;

		public static ScriptMessages For(Type type)
		{
			ScriptMessages m;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(type, out m)) return m;
			}
			m = new ScriptMessages();
			m.Awake = Find(type, "Awake", null);
			m.Start = Find(type, "Start", null);
			m.Update = Find(type, "Update", null);
			m.FixedUpdate = Find(type, "FixedUpdate", null);
			m.LateUpdate = Find(type, "LateUpdate", null);
			m.OnEnable = Find(type, "OnEnable", null);
			m.OnDisable = Find(type, "OnDisable", null);
			m.OnDestroy = Find(type, "OnDestroy", null);
			m.OnTriggerEnter2D = Find(type, "OnTriggerEnter2D", typeof(Collider2D));
			m.OnTriggerExit2D = Find(type, "OnTriggerExit2D", typeof(Collider2D));
			lock (s_Cache)
			{
				s_Cache[type] = m;
			}
			return m;
		}

		static MethodInfo Find(Type type, string name, Type argType)
		{
			Type[] args = argType == null ? Type.EmptyTypes : new[] { argType };
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args, null);
				if (m != null && !m.IsAbstract && !m.ContainsGenericParameters) return m;
			}
			return null;
		}

		// Calls the message (arg: the one parameter of a trigger message, else null); one returning IEnumerator runs as a coroutine, as Unity does for Start and the triggers.
		public static void Call(MonoBehaviour target, MethodInfo method, object arg = null)
		{
			if (method == null) return;
			try
			{
				object result = method.Invoke(target, arg == null ? null : new[] { arg });
				if (result is IEnumerator routine && target.isActiveAndEnabled) target.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e, target);
			}
			catch (Exception e)
			{
				Debug.LogException(e, target);
			}
		}
	}
}
