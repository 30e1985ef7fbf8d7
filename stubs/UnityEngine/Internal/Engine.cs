// Part of the engine stand-in: the world (every live GameObject), the life cycle of the scripts
// (Awake/OnEnable when added, Start before the first Update, OnDisable, OnDestroy, deferred Destroy)
// and the frame loop on simulated time. The Host drives it: Step, RunFor, RunUntilIdle, Reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Internal
{
	public static partial class Engine
	{
		static List<GameObject> s_Roots = new List<GameObject>();
		static List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
		static List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		static float s_FixedTime;
		static bool s_InEndOfFrame;

		// Simulated seconds per frame.
		public static float FrameStep = 1f / 30f;

		internal static bool InEndOfFrame
		{
			get { return s_InEndOfFrame; }
		}

		internal static void Register(GameObject go)
		{
			go.m_InWorld = true;
			s_Roots.Add(go);
		}

		internal static void AddRoot(GameObject go)
		{
			if (go.m_InWorld && !s_Roots.Contains(go)) s_Roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			s_Roots.Remove(go);
		}

		// Makes an object an asset (a loaded prefab): out of the world, its scripts never run.
		internal static void MakeAsset(GameObject go)
		{
			s_Roots.Remove(go);
			go.m_InWorld = false;
		}

		// Every live GameObject of the world, each root followed by its descendants.
		internal static List<GameObject> Objects()
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject root in s_Roots.ToArray())
				foreach (Transform t in root.m_Transform.SelfAndDescendants())
					result.Add(t.m_GameObject);
			return result;
		}

		public static GameObject[] RootObjects()
		{
			return s_Roots.ToArray();
		}

		// The component class of that name (the game's first), for AddComponent("Name") and GetComponent("Name").
		internal static Type FindType(string name)
		{
			return TypeIndex.Find(name, typeof(Component));
		}

		static bool IsLive(GameObject go)
		{
			return go.m_InWorld && go.activeInHierarchy;
		}

		// The game's own AddComponent: on a live object the new script's links to other objects stay
		// null, as Unity's AddComponent leaves them; on a prefab (an asset) it is filled as the prefab's.
		internal static Component AddComponentByCode(GameObject go, Type type)
		{
			return AddComponent(go, type, go.m_InWorld);
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			return AddComponent(go, type, false);
		}

		static Component AddComponent(GameObject go, Type type, bool noLinks)
		{
			if (type == typeof(Transform)) return go.m_Transform;
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("Cannot add component of type " + type.Name);
				return null;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				Type t = req.m_Type0;
				if (t != null && !t.IsAbstract && go.GetComponents(t).Length == 0) AddComponent(go, t);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			if (go.m_Placeholder) Placeholder.Fill(c, null, noLinks);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && IsLive(go)) Activate(mb);
			return c;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_GameObject = go;
			go.m_Components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) s_Behaviours.Add(mb);
		}

		// Awake (once), then OnEnable if enabled; Start waits for the next frame.
		internal static void Activate(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				s_StartQueue.Add(mb);
				Messages.Call(mb, "Awake");
			}
			if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && IsLive(mb.m_GameObject))
			{
				mb.m_OnEnableCalled = true;
				Messages.Call(mb, "OnEnable");
			}
		}

		static void Deactivate(MonoBehaviour mb)
		{
			if (!mb.m_OnEnableCalled) return;
			mb.m_OnEnableCalled = false;
			Messages.Call(mb, "OnDisable");
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.m_Destroyed || mb.m_GameObject == null || !IsLive(mb.m_GameObject)) return;
			if (mb.m_Enabled) Activate(mb);
			else Deactivate(mb);
		}

		// Runs a change of activity or parent, then calls OnEnable/OnDisable (and a first Awake) on the
		// scripts whose object became live or stopped being live.
		internal static void ChangeHierarchy(GameObject go, Action change)
		{
			List<Transform> before = go.m_Transform.SelfAndDescendants();
			bool[] wasLive = new bool[before.Count];
			for (int i = 0; i < before.Count; i++) wasLive[i] = IsLive(before[i].m_GameObject);
			change();
			bool inWorld = go.m_Transform.m_Parent == null ? go.m_InWorld : go.m_Transform.m_Parent.m_GameObject.m_InWorld;
			for (int i = 0; i < before.Count; i++)
			{
				GameObject g = before[i].m_GameObject;
				g.m_InWorld = inWorld;
				bool live = IsLive(g);
				if (live == wasLive[i]) continue;
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (live)
					{
						Activate(mb);
					}
					else
					{
						Deactivate(mb);
						Coroutines.StopAll(mb);
					}
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				List<Transform> all = go.m_Transform.SelfAndDescendants();
				foreach (Transform t in all)
					foreach (Component c in t.m_GameObject.m_Components.ToArray())
						DestroyComponent(c);
				// Taken out of its parent (or the roots) before it is marked: a destroyed object equals
				// nothing, not even itself, so the list could not find it afterwards.
				if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
				else s_Roots.Remove(go);
				foreach (Transform t in all)
				{
					t.m_GameObject.m_Destroyed = true;
					t.m_Destroyed = true;
				}
			}
			else if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				comp.m_GameObject.m_Components.Remove(comp);
				DestroyComponent(comp);
			}
			else
			{
				obj.m_Destroyed = true;
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.m_Destroyed || c is Transform) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Deactivate(mb);
				if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
				s_Behaviours.Remove(mb);
				s_StartQueue.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		static void ProcessDestroyQueue()
		{
			if (s_DestroyQueue.Count == 0) return;
			List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
			foreach (KeyValuePair<Object, float> e in s_DestroyQueue)
				if (e.Value <= Time.s_Time) due.Add(e);
			foreach (KeyValuePair<Object, float> e in due)
			{
				s_DestroyQueue.Remove(e);
				DestroyNow(e.Key);
			}
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10 && s_StartQueue.Count > 0; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_StartQueue.ToArray())
				{
					if (mb.m_Destroyed) { s_StartQueue.Remove(mb); continue; }
					if (!mb.m_Enabled || !IsLive(mb.m_GameObject)) continue;
					s_StartQueue.Remove(mb);
					mb.m_Started = true;
					any = true;
					Messages.Call(mb, "Start");
				}
				if (!any) break;
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
			{
				if (mb.m_Destroyed || !mb.m_Started || !mb.m_Enabled || !IsLive(mb.m_GameObject)) continue;
				Messages.Call(mb, message);
			}
		}

		// One frame: time advances by FrameStep, then Start, FixedUpdate, Update, coroutines, Invokes,
		// LateUpdate, end-of-frame coroutines and the deferred Destroys, in Unity's order.
		public static void Step()
		{
			WaitForRequests();
			Time.s_UnscaledDeltaTime = FrameStep;
			Time.s_UnscaledTime += FrameStep;
			Time.s_DeltaTime = FrameStep * Time.s_TimeScale;
			Time.s_Time += Time.s_DeltaTime;
			Time.s_FrameCount++;
			RunStarts();
			float frameDelta = Time.s_DeltaTime;
			if (Time.s_FixedDeltaTime > 0f)
			{
				while (s_FixedTime + Time.s_FixedDeltaTime <= Time.s_Time)
				{
					s_FixedTime += Time.s_FixedDeltaTime;
					Time.s_DeltaTime = Time.s_FixedDeltaTime;
					CallAll("FixedUpdate");
				}
				Time.s_DeltaTime = frameDelta;
			}
			Physics.Simulate();
			CallAll("Update");
			Coroutines.Resume(false);
			Invokes.Run();
			CallAll("LateUpdate");
			s_InEndOfFrame = true;
			Coroutines.Resume(true);
			s_InEndOfFrame = false;
			ProcessDestroyQueue();
			Scenes.LoadPending();
		}

		public static void RunFor(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
			for (int i = 0; i < frames; i++) Step();
		}

		// Runs frames until no request is in flight, no script waits to Start, no Destroy is pending and no
		// coroutine is due within `horizon` simulated seconds; at most `cap` unscaled seconds. True if idle.
		public static bool RunUntilIdle(float cap = 20f, float horizon = 3f)
		{
			// Capped by unscaled time: while the game stops its time scale (a dialog's pause), it stands still.
			float end = Time.s_UnscaledTime + cap;
			do
			{
				Step();
				if (IsIdle(horizon)) return true;
			}
			while (Time.s_UnscaledTime < end);
			return false;
		}

		public static bool IsIdle(float horizon)
		{
			if (RequestsInFlight() || s_DestroyQueue.Count > 0 || Scenes.HasPending) return false;
			foreach (MonoBehaviour mb in s_StartQueue)
				if (!mb.m_Destroyed && mb.m_Enabled && IsLive(mb.m_GameObject)) return false;
			return !Coroutines.AnyDue(horizon) && !Invokes.AnyDue(horizon);
		}
	
		// Called by Reset: outside services kept in process (the chat service) start afresh with the world.
		public static event Action Resetting;

		// Drops the whole world (every object gets OnDisable/OnDestroy), coroutines, Invokes and time.
		public static void Reset()
		{
			if (Resetting != null) Resetting();
			foreach (GameObject go in s_Roots.ToArray()) DestroyNow(go);
			s_Roots.Clear();
			s_Behaviours.Clear();
			s_StartQueue.Clear();
			s_DestroyQueue.Clear();
			lock (s_Requests) s_Requests.Clear();
			Coroutines.Reset();
			Invokes.Reset();
			TypeIndex.Reset();
			Time.Reset();
			Random.Reset();
			Physics.Reset();
			s_FixedTime = 0f;
			ResetSettings();
		}
	}
}
