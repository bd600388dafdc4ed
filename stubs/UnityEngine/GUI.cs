// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUIStyle and GUIStyleState. The stand-in never calls
// OnGUI, so GUI.Label fails as Unity's does outside OnGUI.
using System;

namespace UnityEngine
{
	public static class GUI
	{
		public static Color contentColor { get; set; } = Color.white;

		public static void Label(Rect position, string text)
		{
			throw new ArgumentException("You can only call GUI functions from inside OnGUI.");
		}
	}

	public sealed class GUIStyle
	{
		public static GUIStyle none { get { return new GUIStyle(); } }

		public int fontSize { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public sealed class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
	}
}
