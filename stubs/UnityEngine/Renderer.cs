// Stand-in for Unity's Renderer (UnityEngine): draws nothing; keeps enabled and sortingOrder, and gives the world
// bounds of what it would draw.
namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		[SerializeField]
		int m_SortingOrder;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		// The world axis-aligned box around what it draws.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds;
				return Collider2D.WorldBox(transform, local.center, local.size);
			}
		}

		internal abstract Bounds LocalBounds { get; }
	}
}
