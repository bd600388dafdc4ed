// Stand-in for Unity's Collider2D (UnityEngine): a 2D collider whose world bounds follow its transform; enabled
// colliders of active scene objects take part in Physics2D queries and trigger messages.
namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{

		// The world axis-aligned box around the collider's shape.
		public Bounds bounds
		{
			get { return WorldBox(transform, Vector2.zero, LocalSize); }
		}

		internal abstract Vector2 LocalSize { get; }

		// The axis-aligned world box of a local rectangle (center, size) placed by transform t.
		internal static Bounds WorldBox(Transform t, Vector2 center, Vector2 size)
		{
			System.Numerics.Matrix4x4 m = t.LocalToWorld();
			float hx = size.x / 2f, hy = size.y / 2f;
			Bounds b = new Bounds();
			for (int i = 0; i < 4; i++)
			{
				System.Numerics.Vector3 corner = new System.Numerics.Vector3(center.x + ((i & 1) == 0 ? -hx : hx), center.y + ((i & 2) == 0 ? -hy : hy), 0);
				Vector3 p = Vector3.FromNumerics(System.Numerics.Vector3.Transform(corner, m));
				if (i == 0) b = new Bounds(p, Vector3.zero);
				else b.Encapsulate(p);
			}
			return b;
		}
	}
}
