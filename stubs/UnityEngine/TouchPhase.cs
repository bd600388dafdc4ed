// Stand-in for Unity's TouchPhase (UnityEngine): the phases of a touch.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Ended = 3,
	}
}
