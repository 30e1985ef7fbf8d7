// Stand-in for Unity's audio: nothing sounds here. An AudioSource plays its clip over simulated time
// (a blank clip, missing art, has length 0 and so ends at once unless it loops).
using System;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public float m_PlayTime = -1f;
		public bool m_Paused;

		public AudioSource()
		{
			volume = 1f;
			pitch = 1f;
			priority = 128;
		}

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public int priority { get; set; }

		public bool isPlaying
		{
			get
			{
				if (m_PlayTime < 0f || m_Paused || clip == null) return false;
				return loop || Time.s_Time - m_PlayTime < clip.length;
			}
		}

		public void Play() { m_PlayTime = Time.s_Time; m_Paused = false; }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_PlayTime = -1f; m_Paused = false; }
	}
}
