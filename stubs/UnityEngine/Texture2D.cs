// Stand-in for Unity's Texture2D (UnityEngine): an image of a given size (no pixels are kept).
namespace UnityEngine
{
	public sealed class Texture2D : Object
	{
		readonly int m_Width;
		readonly int m_Height;

		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}

		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}
}
