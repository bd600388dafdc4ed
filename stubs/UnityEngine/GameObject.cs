// Stand-in for Unity's GameObject (UnityEngine): name, tag, layer, activation, its components, and the scene searches
// Find (name or "A/B" path) and FindGameObjectWithTag over active scene objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		internal bool m_IsPrefabRoot;
		internal bool m_DontDestroyOnLoad;
		internal bool m_Destroying;

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			EngineHost.Register(this);
		}

		public Transform transform { get { return m_Transform; } }

		/// <summary>
		/// Any string is stored as the tag here; Unity throws when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// Any integer is stored as the layer here; Unity rejects values outside 0 to 31 with an
		/// error.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		// Active itself and all its parents.
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t is not null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		// Activating wakes (Awake, OnEnable) the hierarchy's scripts; deactivating disables them and stops their coroutines.
		public void SetActive(bool value)
		{
			// A destroyed object is left unchanged here without complaint; Unity throws
			// MissingReferenceException for it.
			if (m_Destroyed || m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineHost.RefreshHierarchy(this);
		}

		// Not destroyed and not part of a prefab.
		internal bool IsInScene
		{
			get { return !m_Destroyed && !m_Transform.root.m_GameObject.m_IsPrefabRoot; }
		}

		// A scene object whose scripts run.
		internal bool IsLive { get { return IsInScene && activeInHierarchy; } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds the components that [RequireComponent] names first; a script on a live object is woken at once.
		public Component AddComponent(Type componentType)
		{
			// This stub throws InvalidOperationException here, where Unity throws
			// MissingReferenceException for a destroyed object.
			if (m_Destroyed) throw new InvalidOperationException("AddComponent on destroyed GameObject " + m_Name);
			if (componentType == typeof(Transform) || (componentType == typeof(RectTransform) && m_Transform is RectTransform))
			{
				Debug.LogError("Can't add component '" + componentType.Name + "' to " + m_Name + " because such a component is already added to the game object!");
				return null;
			}
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
				throw new ArgumentException("AddComponent: " + componentType + " is not a component that can be added");
			if (componentType == typeof(RectTransform))
				return ReplaceWithRectTransform();
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(c);
			if (IsLive) EngineHost.RefreshObject(this);
			return c;
		}

		internal void AttachComponent(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			if (c is Collider2D collider) EngineHost.s_Colliders.Add(collider);
		}

		RectTransform ReplaceWithRectTransform()
		{
			Transform old = m_Transform;
			RectTransform rt = new RectTransform();
			rt.m_GameObject = this;
			rt.m_LocalPosition = old.m_LocalPosition;
			rt.m_LocalRotation = old.m_LocalRotation;
			rt.m_LocalScale = old.m_LocalScale;
			rt.m_Parent = old.m_Parent;
			if (old.m_Parent is not null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
			foreach (Transform child in old.m_Children)
			{
				child.m_Parent = rt;
				rt.m_Children.Add(child);
			}
			old.m_Children.Clear();
			m_Components[m_Components.IndexOf(old)] = rt;
			m_Transform = rt;
			old.m_Destroyed = true;
			return rt;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> found = new List<T>();
			foreach (Component c in m_Components)
				if (c is T t && !c.m_Destroyed) found.Add(t);
			return found.ToArray();
		}

		// Depth first over this object and its children; inactive objects are skipped unless includeInactive.
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				T found = child.m_GameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			found.AddRange(GetComponents<T>());
			foreach (Transform child in m_Transform.m_Children.ToArray())
				child.m_GameObject.CollectInChildren(found, includeInactive);
		}

		// This object and then its parents; inactive objects are skipped unless includeInactive.
		public T GetComponentInParent<T>(bool includeInactive = false)
		{
			for (Transform t = m_Transform; t is not null; t = t.m_Parent)
			{
				GameObject go = t.m_GameObject;
				if (!includeInactive && !go.activeInHierarchy) continue;
				T found = go.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		// By name ("Canvas") or by path ("Canvas/EnergyBar", a leading "/" anchors at a root), over active scene objects.
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool anchored = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in EngineHost.AllGameObjects())
			{
				if (!go.IsLive || go.m_Name != parts[parts.Length - 1]) continue;
				Transform t = go.m_Transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0 && match; i--)
				{
					t = t.m_Parent;
					match = t is not null && t.m_GameObject.m_Name == parts[i];
				}
				if (match && (!anchored || t.m_Parent is null)) return go;
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined just finds nothing here; Unity throws for it.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in EngineHost.AllGameObjects())
				if (go.IsLive && go.m_Tag == tag) return go;
			return null;
		}
	}
}
