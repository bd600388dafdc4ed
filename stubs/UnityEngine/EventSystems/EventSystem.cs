// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): the stand-in statics Click, Tap and Drag play a pointer
// on UI objects and deliver the events to the enabled behaviours that implement the handler interfaces, looking up
// from the object to its parents for the first that handles an event, as Unity does. A drag takes DragDuration game
// seconds: the press and begin drag happen at once, the rest at the first frame after that time.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		// Game seconds between the press and the release of a Drag.
		public const float DragDuration = 0.5f;

		sealed class PendingDrag
		{
			public PointerEventData data;
			public GameObject to;
			public float due;
		}

		static readonly List<PendingDrag> s_Pending = new List<PendingDrag>();

		// Pointer down, pointer up, then a click (Button.onClick) on the object that took the press.
		public static void Click(GameObject target)
		{
			if (!Usable(target, "Click")) return;
			PointerEventData data = Press(target);
			Release(data);
			GameObject clickHandler = GetHandler<IPointerClickHandler>(target);
			if (clickHandler != null && clickHandler == data.pointerPress)
				Execute<IPointerClickHandler>(clickHandler, h => h.OnPointerClick(data));
		}

		// Pointer down and up.
		public static void Tap(GameObject target)
		{
			if (!Usable(target, "Tap")) return;
			Release(Press(target));
		}

		// Pointer down, begin drag and drag on from now; after DragDuration: drag, drop on to, end drag, pointer up.
		public static void Drag(GameObject from, GameObject to)
		{
			if (!Usable(from, "Drag") || !Usable(to, "Drag")) return;
			PointerEventData data = Press(from);
			data.pointerDrag = GetHandler<IDragHandler>(from);
			if (data.pointerDrag != null)
			{
				Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
				Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			}
			s_Pending.Add(new PendingDrag { data = data, to = to, due = Time.time + DragDuration });
		}

		// Called by EngineHost at the start of each frame: finishes the drags that are due.
		internal static void BeginFrame()
		{
			for (int i = 0; i < s_Pending.Count; i++)
			{
				PendingDrag drag = s_Pending[i];
				if (Time.time < drag.due) continue;
				s_Pending.RemoveAt(i--);
				PointerEventData data = drag.data;
				MovePointer(data, drag.to);
				if (data.pointerDrag != null) Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
				if (drag.to && drag.to.activeInHierarchy)
				{
					GameObject dropHandler = GetHandler<IDropHandler>(drag.to);
					if (dropHandler != null) Execute<IDropHandler>(dropHandler, h => h.OnDrop(data));
				}
				if (data.pointerDrag != null) Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
				Release(data);
			}
		}

		internal static void Reset() { s_Pending.Clear(); }

		static bool Usable(GameObject target, string what)
		{
			if (target && target.IsLive) return true;
			Debug.LogWarning("EventSystem." + what + ": " + (target is null ? "no object" : target.name + " is not an active scene object"));
			return false;
		}

		static PointerEventData Press(GameObject target)
		{
			PointerEventData data = new PointerEventData(null);
			MovePointer(data, target);
			GameObject downHandler = GetHandler<IPointerDownHandler>(target);
			if (downHandler != null) Execute<IPointerDownHandler>(downHandler, h => h.OnPointerDown(data));
			data.pointerPress = downHandler ?? GetHandler<IPointerClickHandler>(target);
			return data;
		}

		static void Release(PointerEventData data)
		{
			if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
		}

		// The pointer (and Input.mousePosition) goes to the object's position, which is in screen pixels for UI.
		static void MovePointer(PointerEventData data, GameObject target)
		{
			if (!target) return;
			Vector3 p = target.transform.position;
			data.position = p;
			Input.SetMousePosition(p);
		}

		// The object itself or its nearest parent with an active, enabled behaviour implementing T.
		static GameObject GetHandler<T>(GameObject target) where T : IEventSystemHandler
		{
			for (Transform t = target.transform; t is not null; t = t.m_Parent)
			{
				foreach (Component c in t.m_GameObject.m_Components)
					if (c is T && c is Behaviour b && b.isActiveAndEnabled) return t.m_GameObject;
			}
			return null;
		}

		// Calls every active, enabled behaviour of the object that implements T; exceptions are logged.
		static void Execute<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
		{
			if (!target) return;
			foreach (Component c in target.m_Components.ToArray())
			{
				if (!(c is T handler) || !(c is Behaviour b) || !b.isActiveAndEnabled) continue;
				try
				{
					call(handler);
				}
				catch (Exception e)
				{
					Debug.LogException(e, c);
				}
			}
		}
	}
}
