// Stand-in for Unity's Canvas (UnityEngine): marks the root of a UI (nothing is drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
	}
}
