// Stand-in for Unity's BoxCollider2D (UnityEngine): a rectangle collider of the given size.
namespace UnityEngine
{
	public sealed class BoxCollider2D : Collider2D
	{
		[SerializeField]
		Vector2 m_Size = new Vector2(1, 1);

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override Vector2 LocalSize { get { return m_Size; } }
	}
}
