// Stand-in for the Unity engine (UnityEngine): MonoBehaviour with its messages, coroutines and Invoke.
// A plain replacement written for this project so the scripts run outside Unity; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public class Coroutine : YieldInstruction
	{
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_bDone;
		internal object m_Wait;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_fSeconds;
		public WaitForSeconds(float seconds) { m_fSeconds = seconds; }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_bAwoken, m_bStarted, m_bEnabledCalled;
		internal List<Coroutine> m_Coroutines = new List<Coroutine>();
		internal List<KeyValuePair<float, string>> m_Invokes = new List<KeyValuePair<float, string>>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_Stack.Push(routine);
			m_Coroutines.Add(co);
			Step(co);
			return co;
		}
		public void Invoke(string methodName, float time) { m_Invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName)); }

		// Runs a coroutine until its next yield that waits
		internal void Step(Coroutine co)
		{
			while (co.m_Stack.Count > 0 && !m_bDestroyed)
			{
				if (co.m_Wait != null && !Ready(co.m_Wait)) return;
				co.m_Wait = null;
				IEnumerator top = co.m_Stack.Peek();
				bool bMoved;
				try { bMoved = top.MoveNext(); }
				catch (Exception e)
				{
					// As Unity: the error is logged and the coroutine ends
					Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
					co.m_Stack.Clear();
					break;
				}
				if (!bMoved)
				{
					co.m_Stack.Pop();
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.m_Stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) { co.m_Wait = Time.time + ((WaitForSeconds)y).m_fSeconds; return; }
				if (y is Coroutine || y is WWW) { co.m_Wait = y; continue; }
				co.m_Wait = Time.frameCount + 1;   // null or anything else: the next frame
				return;
			}
			co.m_bDone = true;
			m_Coroutines.Remove(co);
		}
		static bool Ready(object wait)
		{
			if (wait is float) return Time.time >= (float)wait;
			if (wait is int) return Time.frameCount >= (int)wait;
			if (wait is Coroutine) return ((Coroutine)wait).m_bDone;
			if (wait is WWW) return ((WWW)wait).isDone;
			return true;
		}

		internal override void EngineUpdate()
		{
			// While the behaviour is disabled, its coroutines and pending Invoke calls wait here
			// along with Update. In Unity, disabling a behaviour stops Update but leaves its
			// coroutines running.
			if (!enabled) return;
			if (!m_bStarted)
			{
				m_bStarted = true;
				object r = Engine.Call(this, "Start");
				if (r is IEnumerator) StartCoroutine((IEnumerator)r);
				if (m_bDestroyed || !gameObject.activeInHierarchy) return;
			}
			Engine.Call(this, "Update");
			foreach (Coroutine co in m_Coroutines.ToArray()) Step(co);
			for (int i = 0; i < m_Invokes.Count; i++)
			{
				if (m_Invokes[i].Key > Time.time) continue;
				string sMethod = m_Invokes[i].Value;
				m_Invokes.RemoveAt(i--);
				Engine.Call(this, sMethod);
			}
		}
	}
}
