// Stand-in for Unity's Renderer (UnityEngine): draws nothing; keeps enabled, sortingOrder and a material of its own,
// and gives the world bounds of what it would draw.
namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		[SerializeField]
		bool m_Enabled = true;
		[SerializeField]
		int m_SortingOrder;
		Material m_Material;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

		// Each renderer has its own material instance, as Unity's Renderer.material.
		public Material material
		{
			get { return m_Material ?? (m_Material = new Material(GetType().Name + " Material")); }
			set { m_Material = value; }
		}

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
