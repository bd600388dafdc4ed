// Stand-in for Unity's coroutines (UnityEngine): Coroutine, YieldInstruction, WaitForSeconds and CustomYieldInstruction.
// A coroutine runs to its first yield when started, then resumes after Update on the frame loop when what it yielded is
// done (null: next frame; WaitForSeconds: game time; a Coroutine or IEnumerator: when that one ends;
// CustomYieldInstruction: when keepWaiting turns false). It stops when its object is destroyed or deactivated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public abstract class CustomYieldInstruction
	{
		public abstract bool keepWaiting { get; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		object m_Wait;
		float m_WaitUntil;
		int m_YieldFrame;
		bool m_Done;
		Coroutine m_Waiter;

		Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException(nameof(routine));
			if (owner.m_Destroyed || owner.m_GameObject is null || !owner.m_GameObject.IsLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			s_Running.Add(co);
			co.Advance();
			return co;
		}

		void Advance()
		{
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, m_Owner);
				more = false;
			}
			if (m_Done) return;
			if (!more)
			{
				Finish();
				return;
			}
			object current = m_Routine.Current;
			m_YieldFrame = Time.frameCount;
			if (current is WaitForSeconds wait) m_WaitUntil = Time.time + wait.m_Seconds;
			else if (current is IEnumerator nested) current = Start(m_Owner, nested);
			if (current is Coroutine child && !child.m_Done) child.m_Waiter = this;
			m_Wait = current;
		}

		void Finish()
		{
			m_Done = true;
			Coroutine waiter = m_Waiter;
			m_Waiter = null;
			// The coroutine that waited for this one goes on at once, as in Unity.
			if (waiter != null && !waiter.m_Done && waiter.OwnerLive) waiter.Advance();
		}

		bool OwnerLive { get { return !m_Owner.m_Destroyed && m_Owner.m_GameObject.IsLive; } }

		bool Ready()
		{
			if (m_Wait is Coroutine child) return child.m_Done && Time.frameCount > m_YieldFrame;
			if (Time.frameCount <= m_YieldFrame) return false;
			if (m_Wait is WaitForSeconds) return Time.time >= m_WaitUntil;
			if (m_Wait is CustomYieldInstruction custom)
			{
				try
				{
					return !custom.keepWaiting;
				}
				catch (Exception e)
				{
					Debug.LogException(e, m_Owner);
					m_Done = true;
					return false;
				}
			}
			return true;
		}

		// Resumes the coroutines whose wait is over (EngineHost calls this after Update).
		internal static void StepAll()
		{
			int count = s_Running.Count;
			for (int i = 0; i < count; i++)
			{
				Coroutine co = s_Running[i];
				if (co.m_Done) continue;
				if (!co.OwnerLive)
				{
					co.m_Done = true;
					continue;
				}
				if (co.Ready() && !co.m_Done) co.Advance();
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running)
				if (co.m_Owner == (object)owner) co.m_Done = true;
		}

		internal static void Reset()
		{
			s_Running.Clear();
		}
	}
}
