// Stand-in for Unity's Input (UnityEngine): the mouse and keys, fed by the start through the stand-in setters
// SetMousePosition, SetMouseButton and PressKey. A button change or a key press shows at the start of the next frame
// and GetMouseButtonDown / GetMouseButtonUp / GetKeyDown are true during that one frame; changes queued for the same
// button (or key) show one per frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		const int ButtonCount = 3;
		static readonly object s_Lock = new object();
		static readonly bool[] s_Held = new bool[ButtonCount];
		static readonly int[] s_DownFrame = new int[ButtonCount];
		static readonly int[] s_UpFrame = new int[ButtonCount];
		static readonly List<KeyValuePair<int, bool>> s_PendingButtons = new List<KeyValuePair<int, bool>>();
		static readonly List<KeyCode> s_PendingKeys = new List<KeyCode>();
		static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
		static Vector3 s_MousePosition;

		// Screen pixels, (0,0) bottom left.
		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButton(int button) { return s_Held[button]; }
		public static bool GetMouseButtonDown(int button) { return s_DownFrame[button] == Time.frameCount && Time.frameCount > 0; }
		public static bool GetMouseButtonUp(int button) { return s_UpFrame[button] == Time.frameCount && Time.frameCount > 0; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

		// Stand-in only: moves the mouse (at once).
		public static void SetMousePosition(Vector3 screenPosition)
		{
			s_MousePosition = screenPosition;
		}

		// Stand-in only: presses (down = true) or releases a mouse button, from the next frame on.
		public static void SetMouseButton(int button, bool down)
		{
			lock (s_Lock) s_PendingButtons.Add(new KeyValuePair<int, bool>(button, down));
		}

		// Stand-in only: GetKeyDown(key) is true during the next frame.
		public static void PressKey(KeyCode key)
		{
			lock (s_Lock) s_PendingKeys.Add(key);
		}

		// Called by EngineHost at the start of each frame.
		internal static void BeginFrame()
		{
			lock (s_Lock)
			{
				bool[] changed = new bool[ButtonCount];
				for (int i = 0; i < s_PendingButtons.Count; i++)
				{
					KeyValuePair<int, bool> change = s_PendingButtons[i];
					if (changed[change.Key]) continue;
					changed[change.Key] = true;
					s_PendingButtons.RemoveAt(i--);
					if (s_Held[change.Key] == change.Value) continue;
					s_Held[change.Key] = change.Value;
					if (change.Value) s_DownFrame[change.Key] = Time.frameCount;
					else s_UpFrame[change.Key] = Time.frameCount;
				}
				s_KeysDown.Clear();
				for (int i = 0; i < s_PendingKeys.Count; i++)
				{
					if (s_KeysDown.Add(s_PendingKeys[i])) s_PendingKeys.RemoveAt(i--);
				}
			}
		}

		internal static void Reset()
		{
			lock (s_Lock)
			{
				for (int i = 0; i < ButtonCount; i++)
				{
					s_Held[i] = false;
					s_DownFrame[i] = 0;
					s_UpFrame[i] = 0;
				}
				s_PendingButtons.Clear();
				s_PendingKeys.Clear();
				s_KeysDown.Clear();
				s_MousePosition = Vector3.zero;
			}
		}
	}
}
