// Stand-in for Unity's Sprite (UnityEngine): a rectangle of a texture with a pivot and a pixels-per-unit scale; its
// local bounds follow from them.
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		[SerializeField]
		Rect m_Rect;
		[SerializeField]
		Vector2 m_Pivot;
		[SerializeField]
		float m_PixelsPerUnit;

		Sprite()
		{
		}

		// pivot is normalised (0..1 of the rect), as in Unity.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			Sprite s = new Sprite();
			s.m_Rect = rect;
			s.m_Pivot = pivot;
			s.m_PixelsPerUnit = pixelsPerUnit;
			return s;
		}

		// In local units: the rect's size over pixelsPerUnit, placed so that the pivot is at the origin.
		public Bounds bounds
		{
			get
			{
				Vector2 size = new Vector2(m_Rect.width, m_Rect.height) / m_PixelsPerUnit;
				Vector2 center = new Vector2((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y);
				return new Bounds(center, new Vector3(size.x, size.y, 0f));
			}
		}
	}
}
