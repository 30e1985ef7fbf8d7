// Stand-in for Unity's audio: nothing sounds here. An AudioSource plays its clip over simulated time
// (a blank clip, missing art, has length 0 and so ends at once unless it loops).
using System;

namespace UnityEngine
{
	public enum AudioRolloffMode
	{
		Logarithmic = 0, Linear = 1, Custom = 2
	}

	public sealed class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; }
		public int frequency { get; set; }
		public bool isReadyToPlay { get { return true; } }
	}

	public sealed class AudioSource : Behaviour
	{
		public float m_PlayTime = -1f;
		public bool m_Paused;

		public AudioSource()
		{
			volume = 1f;
			pitch = 1f;
			playOnAwake = true;
			maxDistance = 500f;
			minDistance = 1f;
			priority = 128;
		}

		public AudioClip clip { get; set; }
		public float volume { get; set; }
		public float pitch { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; }
		public int priority { get; set; }
		public float panLevel { get; set; }
		public float spatialBlend { get; set; }
		public float minDistance { get; set; }
		public float maxDistance { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool ignoreListenerPause { get; set; }
		public bool bypassEffects { get; set; }
		public AudioRolloffMode rolloffMode { get; set; }

		public float time
		{
			get { return m_PlayTime < 0f ? 0f : Time.s_Time - m_PlayTime; }
			set { if (m_PlayTime >= 0f) m_PlayTime = Time.s_Time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (m_PlayTime < 0f || m_Paused || clip == null) return false;
				return loop || Time.s_Time - m_PlayTime < clip.length;
			}
		}

		public void Play() { m_PlayTime = Time.s_Time; m_Paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { m_PlayTime = Time.s_Time + delay; m_Paused = false; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_PlayTime = -1f; m_Paused = false; }
		public void Pause() { m_Paused = true; }
		public void UnPause() { m_Paused = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume { get; set; }
		public static bool pause { get; set; }
	}
}
