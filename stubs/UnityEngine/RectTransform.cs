// Stand-in for Unity's RectTransform (UnityEngine): the Transform of UI objects, with its size. Adding it to a
// GameObject (AddComponent<RectTransform>() or a UI component that requires it) replaces the plain Transform.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		internal Vector2 m_SizeDelta = new Vector2(100, 100);

		internal RectTransform()
		{
		}

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
	}
}
