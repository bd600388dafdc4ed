// Stand-in for the Unity player loop (UnityEngine, not Unity API): runs frames over the scene objects (Awake/OnEnable,
// Start, FixedUpdate in fixed steps with 2D triggers, Update, coroutines, LateUpdate, end-of-frame destroys and scene
// loads), keeps the object registry, the prefabs and the scene builders that the start registers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class EngineHost
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
		static string s_PendingScene;
		static double s_Time;
		static long s_FixedSteps;

		// Every collider ever attached (destroyed ones are dropped at the end of each frame), for Physics2D.
		internal static readonly List<Collider2D> s_Colliders = new List<Collider2D>();

		// Game seconds per wall second in Run.
		public static float SpeedFactor { get; set; } = 1f;
		// The most game time one frame of Run may advance.
		public static float MaxFrameDelta { get; set; } = 0.25f;
		// Raised at the start of every frame, before anything else runs (the networking stand-in pumps here).
		public static event Action EarlyUpdate;
		public static bool QuitRequested { get; private set; }

		internal static void RequestQuit() { QuitRequested = true; }

		// One frame of deltaTime game seconds.
		public static void Step(float deltaTime)
		{
			Time.s_FrameCount++;
			s_Time += deltaTime;
			Time.s_Time = (float)s_Time;
			Time.s_DeltaTime = deltaTime;
			Action early = EarlyUpdate;
			if (early != null)
			{
				try
				{
					early();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			Input.BeginFrame();
			EventSystem.BeginFrame();
			RunPendingStarts();

			while ((s_FixedSteps + 1) * (double)Time.fixedDeltaTime <= s_Time + 1e-7)
			{
				s_FixedSteps++;
				Time.s_FixedTime = (float)(s_FixedSteps * (double)Time.fixedDeltaTime);
				Time.s_InFixedStep = true;
				try
				{
					RunMessage(m => m.FixedUpdate);
					Physics2D.StepTriggers();
				}
				finally
				{
					Time.s_InFixedStep = false;
				}
			}

			RunMessage(m => m.Update);
			Coroutine.StepAll();
			RunMessage(m => m.LateUpdate);

			ProcessDestroyQueue();
			if (s_PendingScene != null) LoadPendingScene();
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Objects.RemoveAll(g => g.m_Destroyed);
			s_Colliders.RemoveAll(c => c.m_Destroyed);
		}

		// Runs frames at about 60 per wall second, each advancing the wall time passed times SpeedFactor (at most
		// MaxFrameDelta), until `seconds` of game time passed (<= 0: no limit) or Application.Quit() was called.
		public static void Run(float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			double start = s_Time;
			double last = 0;
			const double frame = 1.0 / 60.0;
			while (!QuitRequested && (seconds <= 0 || s_Time - start < seconds))
			{
				double wait = last + frame - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
				double now = clock.Elapsed.TotalSeconds;
				float dt = (float)Math.Min((now - last) * SpeedFactor, MaxFrameDelta);
				last = now;
				Step(dt);
			}
		}

		// SceneManager.LoadScene(name) destroys all objects not kept with DontDestroyOnLoad, then calls build.
		public static void RegisterScene(string name, Action build)
		{
			s_Scenes[name] = build;
		}

		// A prefab root: kept out of the scene (never woken, never found). Children parented to it belong to the prefab.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name);
			go.m_IsPrefabRoot = true;
			return go;
		}

		// For tests: destroys everything (prefabs too), sets time to 0 and clears scenes, input and the quit flag.
		public static void Reset()
		{
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.m_Transform.m_Parent is null) DestroyGameObject(go);
			s_Objects.Clear();
			s_Colliders.Clear();
			s_Behaviours.Clear();
			s_PendingStart.Clear();
			s_DestroyQueue.Clear();
			s_Scenes.Clear();
			s_PendingScene = null;
			s_Time = 0;
			s_FixedSteps = 0;
			Time.Reset();
			Coroutine.Reset();
			Physics2D.Reset();
			Input.Reset();
			EventSystem.Reset();
			QuitRequested = false;
		}

		internal static void Register(GameObject go) { s_Objects.Add(go); }

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			int count = s_Objects.Count;
			for (int i = 0; i < count && i < s_Objects.Count; i++)
				if (!s_Objects[i].m_Destroyed) yield return s_Objects[i];
		}

		// GameObjects (if asked for) and components of active scene objects that are of the given type.
		internal static IEnumerable<Object> EnumerateActiveSceneObjects(Type type)
		{
			bool wantObjects = type.IsAssignableFrom(typeof(GameObject));
			foreach (GameObject go in AllGameObjects())
			{
				if (!go.IsLive) continue;
				if (wantObjects) yield return go;
				foreach (Component c in go.m_Components.ToArray())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void RequestSceneLoad(string name) { s_PendingScene = name; }

		static void RunMessage(Func<ScriptMessages, System.Reflection.MethodInfo> pick)
		{
			int count = s_Behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = s_Behaviours[i];
				if (!mb.m_EnableCalled || mb.m_Destroyed) continue;
				System.Reflection.MethodInfo method = pick(mb.Messages);
				if (method == null) continue;
				if (!mb.m_Started)
				{
					RunStart(mb);
					if (!mb.m_EnableCalled || mb.m_Destroyed) continue;
				}
				ScriptMessages.Call(mb, method);
			}
		}

		static void RunPendingStarts()
		{
			MonoBehaviour[] pending = s_PendingStart.ToArray();
			s_PendingStart.Clear();
			foreach (MonoBehaviour mb in pending)
			{
				mb.m_StartQueued = false;
				if (!mb.m_Destroyed && mb.m_EnableCalled) RunStart(mb);
			}
		}

		static void RunStart(MonoBehaviour mb)
		{
			if (mb.m_Started) return;
			mb.m_Started = true;
			ScriptMessages.Call(mb, mb.Messages.Start);
		}

		// Brings the scripts of go and its children in line with their activation (after SetActive, SetParent, Instantiate).
		internal static void RefreshHierarchy(GameObject go)
		{
			if (go is null || go.m_Destroyed) return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree) RefreshObject(g);
		}

		static void CollectTree(GameObject go, List<GameObject> tree)
		{
			tree.Add(go);
			foreach (Transform child in go.m_Transform.m_Children) CollectTree(child.m_GameObject, tree);
		}

		internal static void RefreshObject(GameObject g)
		{
			bool live = g.IsLive;
			foreach (Component c in g.m_Components.ToArray())
			{
				if (c.m_Destroyed || !(c is MonoBehaviour mb)) continue;
				if (live)
				{
					if (!g.IsLive) break;
					ActivateBehaviour(mb);
				}
				else
				{
					DeactivateBehaviour(mb, true);
				}
			}
		}

		// After Behaviour.enabled changed.
		internal static void RefreshBehaviour(MonoBehaviour mb)
		{
			if (!mb.m_Awoken || !mb.m_GameObject.IsLive) return;
			if (mb.enabled) ActivateBehaviour(mb);
			else DeactivateBehaviour(mb, false);
		}

		static void ActivateBehaviour(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				s_Behaviours.Add(mb);
				ScriptMessages.Call(mb, mb.Messages.Awake);
				if (mb.m_Destroyed || !mb.m_GameObject.IsLive) return;
			}
			if (mb.enabled && !mb.m_EnableCalled)
			{
				mb.m_EnableCalled = true;
				ScriptMessages.Call(mb, mb.Messages.OnEnable);
				if (!mb.m_Started && !mb.m_StartQueued)
				{
					mb.m_StartQueued = true;
					s_PendingStart.Add(mb);
				}
			}
		}

		static void DeactivateBehaviour(MonoBehaviour mb, bool stopCoroutines)
		{
			if (mb.m_EnableCalled)
			{
				mb.m_EnableCalled = false;
				ScriptMessages.Call(mb, mb.Messages.OnDisable);
			}
			if (stopCoroutines) Coroutine.StopAll(mb);
		}

		internal static void QueueDestroy(Object obj)
		{
			if (obj is null || obj.m_Destroyed || s_DestroyQueue.Contains(obj)) return;
			s_DestroyQueue.Add(obj);
		}

		static void ProcessDestroyQueue()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] queued = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object obj in queued) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_Destroyed) return;
			if (obj is GameObject go) DestroyGameObject(go);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.m_Destroyed = true;
		}

		// OnDisable and OnDestroy for the scripts of the hierarchy, then everything in it is destroyed.
		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroying) return;
			List<GameObject> tree = new List<GameObject>();
			CollectTree(go, tree);
			foreach (GameObject g in tree) g.m_Destroying = true;
			foreach (GameObject g in tree)
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed) DeactivateBehaviour(mb, true);
			foreach (GameObject g in tree)
				foreach (Component c in g.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed && mb.m_Awoken) ScriptMessages.Call(mb, mb.Messages.OnDestroy);
			foreach (GameObject g in tree)
			{
				foreach (Component c in g.m_Components) c.m_Destroyed = true;
				g.m_Destroyed = true;
			}
			Transform parent = go.m_Transform.m_Parent;
			if (parent != null) parent.m_Children.Remove(go.m_Transform);
		}

		static void DestroyComponent(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				DeactivateBehaviour(mb, true);
				if (mb.m_Awoken && !mb.m_Destroyed) ScriptMessages.Call(mb, mb.Messages.OnDestroy);
			}
			c.m_Destroyed = true;
			if (c.m_GameObject is not null) c.m_GameObject.m_Components.Remove(c);
		}

		static void LoadPendingScene()
		{
			string name = s_PendingScene;
			s_PendingScene = null;
			Action build;
			if (!s_Scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered with EngineHost.RegisterScene.");
				return;
			}
			foreach (GameObject go in s_Objects.ToArray())
			{
				if (!go.m_Destroyed && go.m_Transform.m_Parent is null && !go.m_IsPrefabRoot && !go.m_DontDestroyOnLoad)
					DestroyGameObject(go);
			}
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
