// Stand-in for Unity's Texture2D (UnityEngine): an image of a given size (no pixels are kept).
namespace UnityEngine
{
	public sealed class Texture2D : Object
	{
		public Texture2D(int width, int height)
		{
		}
	}
}
