// Stand-in for Unity's Object (UnityEngine): base of all engine objects, with Unity's "fake null" (a destroyed object
// == null and converts to false), Instantiate, Destroy, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceID;

		readonly int m_InstanceID = System.Threading.Interlocked.Increment(ref s_NextInstanceID);
		internal string m_Name = "";
		internal bool m_Destroyed;

		public string name
		{
			get
			{
				Component c = this as Component;
				return c is not null && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name;
			}
			set
			{
				Component c = this as Component;
				if (c is not null && c.m_GameObject is not null) c.m_GameObject.m_Name = value;
				else m_Name = value;
			}
		}

		public int GetInstanceID() { return m_InstanceID; }

		public override int GetHashCode() { return m_InstanceID; }

		public override bool Equals(object other)
		{
			if (other != null && !(other is Object)) return false;
			return CompareBaseObjects(this, other as Object);
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// As Unity: a destroyed object equals null, but two distinct destroyed objects are not equal.
		static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = lhs is null;
			bool rhsNull = rhs is null;
			if (lhsNull && rhsNull) return true;
			if (rhsNull) return lhs.m_Destroyed;
			if (lhsNull) return rhs.m_Destroyed;
			return ReferenceEquals(lhs, rhs);
		}

		public static implicit operator bool(Object exists) { return exists is not null && !exists.m_Destroyed; }
		public static bool operator ==(Object x, Object y) { return CompareBaseObjects(x, y); }
		public static bool operator !=(Object x, Object y) { return !CompareBaseObjects(x, y); }

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original);
		}

		// Destroyed at the end of the frame (a GameObject with its children).
		public static void Destroy(Object obj)
		{
			EngineHost.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineHost.DestroyNow(obj);
		}

		// Keeps the root GameObject (of a component: its GameObject) through SceneManager.LoadScene.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go is null && target is Component c) go = c.m_GameObject;
			if (!go) return;
			if (go.transform.parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_DontDestroyOnLoad = true;
		}

		// Active scene objects only (prefabs and inactive objects are skipped).
		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineHost.EnumerateActiveSceneObjects(type)) return o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			foreach (Object o in EngineHost.EnumerateActiveSceneObjects(typeof(T))) found.Add((T)o);
			return found.ToArray();
		}
	}
}
