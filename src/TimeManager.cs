using UnityEngine;

/// <summary>
/// The game's clocks: the 3D world runs on scaled time (stopped while a dialog holds the game,
/// slowed for effects), the UI and the real-time counters keep going on unscaled time.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
	private float m_TimeScale = 1f;
	private float m_TimeScaleBeforeStop = 1f;
	private bool m_IsStopped;

	/// <summary>Seconds of the last frame for the 3D world.</summary>
	public float DeltaTime3D
	{
		get { return Time.deltaTime; }
	}

	/// <summary>Seconds of the last frame for the UI, which the time scale does not touch.</summary>
	public float DeltaTimeUI
	{
		get { return Time.unscaledDeltaTime; }
	}

	/// <summary>Real seconds since the last frame.</summary>
	public float RealTimeSpan
	{
		get { return Time.unscaledDeltaTime; }
	}

	public float TimeScale
	{
		get { return m_TimeScale; }
	}

	public void SetTimeScale(float scale)
	{
		m_TimeScale = scale;
		Time.timeScale = scale;
	}

	/// <summary>Stops the 3D world; ResetTimeScaleFromStop gives back the scale it had.</summary>
	public void StopTimeScale()
	{
		if (!m_IsStopped)
		{
			m_TimeScaleBeforeStop = m_TimeScale;
			m_IsStopped = true;
		}
		SetTimeScale(0f);
	}

	public void ResetTimeScaleFromStop()
	{
		if (!m_IsStopped)
		{
			return;
		}
		m_IsStopped = false;
		SetTimeScale(m_TimeScaleBeforeStop);
	}
}
