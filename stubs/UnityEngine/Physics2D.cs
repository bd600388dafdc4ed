// Stand-in for Unity's Physics2D (UnityEngine): RaycastAll at a point over the enabled colliders of active scene objects, and the
// trigger messages: after every fixed step, colliders that start to overlap get OnTriggerEnter2D(other) and those that
// part (or are disabled, deactivated or destroyed) get OnTriggerExit2D(other), on the enabled scripts of each
// collider's own GameObject. Colliders under the same root never trigger each other. Overlaps are found with a sweep
// over the boxes sorted by their left edge.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		struct Entry
		{
			public Collider2D collider;
			public Bounds bounds;
			public Transform root;
		}

		static Dictionary<long, KeyValuePair<Collider2D, Collider2D>> s_Contacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
		static Dictionary<long, KeyValuePair<Collider2D, Collider2D>> s_NextContacts = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();
		static readonly List<Entry> s_Entries = new List<Entry>();

		// The colliders under the point origin (the game casts with a zero direction only).
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			CollectColliders();
			foreach (Entry e in s_Entries)
			{
				Vector3 lo = e.bounds.min, hi = e.bounds.max;
				if (origin.x >= lo.x && origin.x <= hi.x && origin.y >= lo.y && origin.y <= hi.y)
					hits.Add(new RaycastHit2D(e.collider));
			}
			return hits.ToArray();
		}

		static void CollectColliders()
		{
			s_Entries.Clear();
			foreach (Collider2D col in EngineHost.s_Colliders)
			{
				if (col.m_Destroyed || !col.enabled || !col.m_GameObject.IsLive) continue;
				s_Entries.Add(new Entry { collider = col, bounds = col.bounds, root = col.m_GameObject.m_Transform.root });
			}
		}

		// Called by EngineHost after each fixed step.
		internal static void StepTriggers()
		{
			CollectColliders();
			s_Entries.Sort((a, b) => a.bounds.min.x.CompareTo(b.bounds.min.x));
			s_NextContacts.Clear();
			int n = s_Entries.Count;
			for (int i = 0; i < n; i++)
			{
				Entry a = s_Entries[i];
				Vector3 aMin = a.bounds.min, aMax = a.bounds.max;
				for (int j = i + 1; j < n; j++)
				{
					Entry b = s_Entries[j];
					Vector3 bMin = b.bounds.min, bMax = b.bounds.max;
					if (bMin.x >= aMax.x) break;
					if (bMax.x <= aMin.x || bMin.y >= aMax.y || bMax.y <= aMin.y) continue;
					if (ReferenceEquals(a.root, b.root)) continue;
					Collider2D first = a.collider, second = b.collider;
					if (first.GetInstanceID() > second.GetInstanceID())
					{
						first = b.collider;
						second = a.collider;
					}
					s_NextContacts[((long)first.GetInstanceID() << 32) | (uint)second.GetInstanceID()] = new KeyValuePair<Collider2D, Collider2D>(first, second);
				}
			}
			List<KeyValuePair<Collider2D, Collider2D>> exits = new List<KeyValuePair<Collider2D, Collider2D>>();
			List<KeyValuePair<Collider2D, Collider2D>> enters = new List<KeyValuePair<Collider2D, Collider2D>>();
			foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> contact in s_Contacts)
				if (!s_NextContacts.ContainsKey(contact.Key)) exits.Add(contact.Value);
			foreach (KeyValuePair<long, KeyValuePair<Collider2D, Collider2D>> contact in s_NextContacts)
				if (!s_Contacts.ContainsKey(contact.Key)) enters.Add(contact.Value);
			Dictionary<long, KeyValuePair<Collider2D, Collider2D>> swap = s_Contacts;
			s_Contacts = s_NextContacts;
			s_NextContacts = swap;

			foreach (KeyValuePair<Collider2D, Collider2D> pair in exits)
			{
				Send(pair.Key, pair.Value, false);
				Send(pair.Value, pair.Key, false);
			}
			foreach (KeyValuePair<Collider2D, Collider2D> pair in enters)
			{
				Send(pair.Key, pair.Value, true);
				Send(pair.Value, pair.Key, true);
			}
		}

		static void Send(Collider2D self, Collider2D other, bool enter)
		{
			GameObject go = self.m_GameObject;
			if (self.m_Destroyed || go.m_Destroyed || !go.IsLive) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || !mb.isActiveAndEnabled) continue;
				ScriptMessages.Call(mb, enter ? mb.Messages.OnTriggerEnter2D : mb.Messages.OnTriggerExit2D, other);
			}
		}

		internal static void Reset()
		{
			s_Contacts.Clear();
			s_NextContacts.Clear();
			s_Entries.Clear();
		}
	}
}
