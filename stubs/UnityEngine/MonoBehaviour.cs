// Stand-in for Unity's MonoBehaviour (UnityEngine): the base of scripts. EngineHost finds their messages (Awake, Start,
// Update, ...) by name and runs them; coroutines run on the frame loop and stop with the object.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_StartQueued;
		internal bool m_EnableCalled;
		internal ScriptMessages m_Messages;

		internal ScriptMessages Messages
		{
			get { return m_Messages ?? (m_Messages = ScriptMessages.For(GetType())); }
		}

		// Runs the routine to its first yield now; the rest runs on the frame loop. Null (with an error) on an inactive object.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutine.Start(this, routine);
		}

		public void StopAllCoroutines()
		{
			Coroutine.StopAll(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
