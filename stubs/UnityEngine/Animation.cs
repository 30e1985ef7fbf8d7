// Stand-in for Unity's animation: Animation (legacy clips played by name over simulated time),
// AnimationState, AnimationClip and Animator. Nothing is posed: a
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

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	[Serializable]
	public class AnimationState
	{
		public AnimationClip m_Clip;
		public string m_Name;
		public float m_Speed = 1f;
		public bool m_Enabled;
		public float m_StartTime;
		public float m_Offset;
		public WrapMode m_WrapMode;
		public int m_Layer;

		public string name { get { return m_Name; } set { m_Name = value; } }
		public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
		public float speed { get { return m_Speed; } set { m_Offset = time; m_StartTime = Time.s_Time; m_Speed = value; } }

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

		public WrapMode wrapMode { get; set; }
		public AnimationCullingType cullingType { get; set; }

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.m_Name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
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

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.m_Name == clipName);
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
		/// <summary>
		/// The fade length is ignored and the clip starts at once, unlike Unity, which blends over
		/// that time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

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
	}

	// Plays states by name; a state has no clip here, so nothing is posed.
	public class Animator : Behaviour
	{
		public void Play(string stateName) { Play(stateName, -1, 0f); }

		/// <summary>
		/// This does nothing in this stub, unlike Unity, which switches the layer to the named
		/// state.
		/// </summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
		}
	}
}
