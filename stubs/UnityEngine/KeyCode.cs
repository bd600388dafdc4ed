// Stand-in for Unity's KeyCode (UnityEngine): key identifiers (Unity's values) for Input.GetKeyDown.
namespace UnityEngine
{
	public enum KeyCode
	{
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
	}
}
