// Stand-in for Unity's UI Image (UnityEngine.UI): shows a sprite (nothing is drawn).
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField]
		Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
	}
}
