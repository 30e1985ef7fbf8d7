// Part of the engine stand-in: the requests in flight (WWW). A frame waits (in real time, at most
// RequestTimeout seconds) for the requests started before it, so a request takes one simulated frame
// whatever the real network does, and runs repeat.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.Internal
{
	public static partial class Engine
	{
		static readonly List<Task> s_Requests = new List<Task>();

		// Real seconds a frame waits for the requests in flight.
		public static float RequestTimeout = 30f;

		internal static void TrackRequest(Task task)
		{
			lock (s_Requests) s_Requests.Add(task);
		}

		static Task[] PendingRequests()
		{
			lock (s_Requests)
			{
				s_Requests.RemoveAll(t => t.IsCompleted);
				return s_Requests.ToArray();
			}
		}

		static void WaitForRequests()
		{
			Task[] pending = PendingRequests();
			if (pending.Length == 0) return;
			try
			{
				Task.WaitAll(pending, TimeSpan.FromSeconds(RequestTimeout));
			}
			catch (AggregateException)
			{
			}
		}

		static bool RequestsInFlight()
		{
			return PendingRequests().Length > 0;
		}
	}
}
