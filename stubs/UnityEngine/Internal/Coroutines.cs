// Part of the engine stand-in: runs coroutines on simulated time. A coroutine yields null (next frame),
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, a WWW or AsyncOperation (until done), another
// Coroutine or a nested IEnumerator (until it ends).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Internal
{
	// A wait that is over when the engine says so (WWW, AsyncOperation).
	internal interface IWaitable
	{
		bool IsDone { get; }
	}

	internal static class Coroutines
	{
		static List<Coroutine> s_Running = new List<Coroutine>();

		internal static void Reset()
		{
			s_Running.Clear();
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_Owner = owner;
			c.m_Routine = routine;
			c.m_MethodName = methodName;
			s_Running.Add(c);
			Advance(c);
			return c;
		}

		static int Stamp()
		{
			return Time.s_FrameCount * 2 + (Engine.InEndOfFrame ? 1 : 0);
		}

		static void Advance(Coroutine c)
		{
			bool more;
			try
			{
				more = c.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (c.m_Done) return;
			if (!more)
			{
				Finish(c);
				return;
			}
			object wait = c.m_Routine.Current;
			c.m_Wait = wait;
			c.m_YieldFrame = Stamp();
			WaitForSeconds seconds = wait as WaitForSeconds;
			if (seconds != null) c.m_ResumeTime = Time.s_Time + seconds.m_Seconds;
			IEnumerator nested = wait as IEnumerator;
			if (nested != null)
			{
				Coroutine child = Start(c.m_Owner, nested, null);
				if (child != null) child.m_Parent = c;
				c.m_Wait = child;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			s_Running.Remove(c);
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame && c.m_YieldFrame < Stamp();
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.s_Time >= c.m_ResumeTime;
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_Done;
			IWaitable waitable = w as IWaitable;
			if (waitable != null) return waitable.IsDone;
			return c.m_YieldFrame / 2 < Time.s_FrameCount;
		}

		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed)
				{
					Finish(c);
					continue;
				}
				if (Ready(c, endOfFrame)) Advance(c);
			}
		}

		// A coroutine will resume within `horizon` seconds (a WaitForSeconds beyond it does not count; one
		// waiting on a coroutine that has ended resumes on the next frame).
		internal static bool AnyDue(float horizon)
		{
			foreach (Coroutine c in s_Running)
			{
				if (c.m_Done || c.m_Owner.m_Destroyed) continue;
				if (c.m_Wait is WaitForSeconds)
				{
					if (c.m_ResumeTime <= Time.s_Time + horizon) return true;
				}
				else if (!(c.m_Wait is Coroutine) || ((Coroutine)c.m_Wait).m_Done)
				{
					return true;
				}
			}
			return false;
		}

		internal static void Stop(Coroutine c)
		{
			if (c == null || c.m_Done) return;
			Finish(c);
			foreach (Coroutine child in s_Running.ToArray())
				if (child.m_Parent == c) Stop(child);
			Coroutine inner = c.m_Wait as Coroutine;
			if (inner != null && inner.m_Parent == c) Stop(inner);
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == (object)owner && c.m_MethodName == methodName) Stop(c);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == (object)owner && c.m_Routine == routine) Stop(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Running.ToArray())
				if (c.m_Owner == (object)owner) Stop(c);
		}
	}

	internal static class Invokes
	{
		sealed class Entry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Repeat;
		}

		static List<Entry> s_Entries = new List<Entry>();

		internal static void Reset()
		{
			s_Entries.Clear();
		}

		internal static void Add(MonoBehaviour owner, string method, float delay, float repeat)
		{
			Entry e = new Entry();
			e.Owner = owner;
			e.Method = method;
			e.Time = UnityEngine.Time.s_Time + delay;
			e.Repeat = repeat;
			s_Entries.Add(e);
		}

		internal static void Cancel(MonoBehaviour owner, string method)
		{
			s_Entries.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
		}

		internal static void Run()
		{
			foreach (Entry e in s_Entries.ToArray())
			{
				if (!s_Entries.Contains(e) || e.Time > UnityEngine.Time.s_Time) continue;
				if (e.Owner.m_Destroyed)
				{
					s_Entries.Remove(e);
					continue;
				}
				if (e.Repeat >= 0f) e.Time += Math.Max(e.Repeat, Engine.FrameStep);
				else s_Entries.Remove(e);
				if (!Messages.Call(e.Owner, e.Method))
					Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}

		internal static bool AnyDue(float horizon)
		{
			foreach (Entry e in s_Entries)
				if (e.Repeat < 0f && !e.Owner.m_Destroyed && e.Time <= UnityEngine.Time.s_Time + horizon) return true;
			return false;
		}
	}
}
