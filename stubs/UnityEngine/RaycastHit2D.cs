// Stand-in for Unity's RaycastHit2D (UnityEngine): one collider found by a Physics2D query.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		Vector2 m_Point;
		float m_Distance;

		internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Distance = distance;
		}

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } }
		public float distance { get { return m_Distance; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}
}
