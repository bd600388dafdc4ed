// Stand-in for Unity's RaycastHit2D (UnityEngine): one collider found by a Physics2D query.
namespace UnityEngine
{
	public struct RaycastHit2D
	{
		Collider2D m_Collider;

		internal RaycastHit2D(Collider2D collider)
		{
			m_Collider = collider;
		}

		public Collider2D collider { get { return m_Collider; } }
	}
}
