// Stand-in for Unity's SpriteRenderer (UnityEngine): shows a sprite with a colour tint (nothing is drawn); its bounds
// are the sprite's placed by the transform.
namespace UnityEngine
{
	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField]
		Sprite m_Sprite;
		[SerializeField]
		Color m_Color = Color.white;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }

		internal override Bounds LocalBounds
		{
			get { return m_Sprite != null ? m_Sprite.bounds : new Bounds(Vector3.zero, Vector3.zero); }
		}
	}
}
