// Stand-in for Unity's BaseEventData and PointerEventData (UnityEngine.EventSystems): what a UI pointer event carries.
namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;

		// The stand-in's statics pass null: there is no event system object.
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		// Screen pixels of the pointer.
		public Vector2 position { get; set; }
		// The object that received the pointer down.
		public GameObject pointerPress { get; set; }
		// The object being dragged (the one that received begin drag).
		public GameObject pointerDrag { get; set; }
	}
}
