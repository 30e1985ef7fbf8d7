// Stand-in for Unity's animation: Animation (legacy clips played by name over simulated time),
// AnimationState, AnimationClip, AnimationEvent, Animator and AnimatorStateInfo. Nothing is posed: a
// state only runs its time, and a blank clip (missing art) has length 0, so it ends at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode
	{
		StopSameLayer = 0, StopAll = 4
	}

	public enum QueueMode
	{
		CompleteOthers = 0, PlayNow = 2
	}

	public enum WrapMode
	{
		Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1
	}

	public enum AnimationCullingType
	{
		AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3
	}

	public enum AnimationBlendMode
	{
		Blend = 0, Additive = 1
	}

	[Serializable]
	public sealed class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public float length { get; set; }
		public float frameRate { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool legacy { get; set; }
		public Bounds localBounds { get; set; }

		public AnimationClip()
		{
			frameRate = 30f;
			legacy = true;
		}

		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
		}

		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
		public void ClearCurves() { }
	}

	[Serializable]
	public class AnimationState
	{
		public AnimationClip m_Clip;
		public string m_Name;
		public float m_Speed = 1f;
		public float m_Weight = 1f;
		public bool m_Enabled;
		public float m_StartTime;
		public float m_Offset;
		public WrapMode m_WrapMode;
		public int m_Layer;

		public AnimationClip clip { get { return m_Clip; } }
		public string name { get { return m_Name; } set { m_Name = value; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
		public float speed { get { return m_Speed; } set { m_Offset = time; m_StartTime = Time.s_Time; m_Speed = value; } }
		public float normalizedSpeed { get { return length > 0f ? m_Speed / length : 0f; } set { speed = value * length; } }
		public float weight { get { return m_Weight; } set { m_Weight = value; } }
		public bool enabled { get { return m_Enabled; } set { if (value && !m_Enabled) m_StartTime = Time.s_Time; m_Enabled = value; } }
		public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		public AnimationBlendMode blendMode { get; set; }

		public float time
		{
			get { return m_Enabled ? m_Offset + (Time.s_Time - m_StartTime) * m_Speed : m_Offset; }
			set { m_Offset = value; m_StartTime = Time.s_Time; }
		}

		public float normalizedTime
		{
			get { return length > 0f ? time / length : (m_Enabled ? 1f : 0f); }
			set { time = value * length; }
		}

		internal bool Playing
		{
			get
			{
				if (!m_Enabled) return false;
				WrapMode w = m_WrapMode == WrapMode.Default && m_Clip != null ? m_Clip.wrapMode : m_WrapMode;
				if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return true;
				return time < length;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		public List<AnimationState> m_States = new List<AnimationState>();
		public AnimationClip m_Clip;
		public List<string> m_Queue = new List<string>();

		public bool playAutomatically { get; set; }
		public WrapMode wrapMode { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationCullingType cullingType { get; set; }
		public Bounds localBounds { get; set; }

		public Animation()
		{
			playAutomatically = true;
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.m_Name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
		}

		public int GetClipCount()
		{
			return m_States.Count;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState s = this[newName];
			if (s == null)
			{
				s = new AnimationState();
				s.m_Name = newName;
				s.m_WrapMode = wrapMode;
				m_States.Add(s);
			}
			s.m_Clip = clip;
			if (m_Clip == null) m_Clip = clip;
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame)
		{
			AddClip(clip, newName);
		}

		public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame)
		{
			AddClip(clip, newName);
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.m_Name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_States.RemoveAll(s => s.m_Clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.m_Clip : null;
		}

		public bool isPlaying
		{
			get { Advance(); return m_States.Exists(s => s.Playing); }
		}

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = this[name];
			return s != null && s.Playing;
		}

		// A queued state starts when the states before it are over.
		void Advance()
		{
			while (m_Queue.Count > 0 && !m_States.Exists(s => s.Playing))
			{
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				Play(next);
			}
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		public bool Play(PlayMode mode)
		{
			return Play();
		}

		public bool Play(string animation)
		{
			return Play(animation, PlayMode.StopSameLayer);
		}

		public bool Play(string animation, PlayMode mode)
		{
			AnimationState s = this[animation];
			if (s == null) return false;
			foreach (AnimationState o in m_States)
				if (o != s && (mode == PlayMode.StopAll || o.m_Layer == s.m_Layer)) o.m_Enabled = false;
			s.m_Enabled = true;
			s.m_Offset = 0f;
			s.m_StartTime = Time.s_Time;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public void Blend(string animation) { Play(animation); }
		public void Blend(string animation, float targetWeight) { Play(animation); }
		public void Blend(string animation, float targetWeight, float fadeLength) { Play(animation); }

		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
			else m_Queue.Add(animation);
			return this[animation];
		}

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			return PlayQueued(animation, queue, mode);
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States) { s.m_Enabled = false; s.m_Offset = 0f; }
		}

		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) { s.m_Enabled = false; s.m_Offset = 0f; }
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States) s.time = 0f;
		}

		public void Rewind(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.time = 0f;
		}

		public void Sample() { }
	}

	public class RuntimeAnimatorController : Object
	{
	}

	public struct AnimatorStateInfo
	{
		internal int m_Name;
		internal float m_NormalizedTime;
		internal float m_Length;

		public int nameHash { get { return m_Name; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public bool loop { get { return false; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Name; }
		public bool IsTag(string tag) { return false; }
	}

	// Plays states by name; a state has no clip here, so it is over (normalizedTime 1) a frame after it starts.
	public class Animator : Behaviour
	{
		public string m_State = "";
		public float m_StateTime;
		public float m_Speed = 1f;
		readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool applyRootMotion { get; set; }
		public AnimatorCullingMode cullingMode { get; set; }

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public static int StringToHash(string name)
		{
			return name == null ? 0 : name.GetHashCode();
		}

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			m_State = stateName;
			m_StateTime = Time.s_Time;
		}

		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName); }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = StringToHash(m_State);
			info.m_NormalizedTime = m_Speed != 0f && Time.s_Time > m_StateTime ? 1f : 0f;
			return info;
		}

		public bool IsInTransition(int layerIndex) { return false; }

		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void ResetTrigger(string name) { m_Parameters.Remove(name); }
		public void SetBool(string name, bool value) { m_Parameters[name] = value; }
		public void SetInteger(string name, int value) { m_Parameters[name] = value; }
		public void SetFloat(string name, float value) { m_Parameters[name] = value; }
		public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public int GetInteger(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public float GetFloat(string name) { object v; return m_Parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
	}

	public enum AnimatorCullingMode
	{
		AlwaysAnimate = 0, BasedOnRenderers = 1
	}
}
