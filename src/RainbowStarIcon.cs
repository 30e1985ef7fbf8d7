using UnityEngine;

/// <summary>
/// A star sprite whose colour runs round the hues once started.
/// </summary>
public class RainbowStarIcon : MonoBehaviour
{
	/// <summary>
	/// 一周の秒数
	/// </summary>
	[SerializeField] private float m_CycleTime = 2f;
	[SerializeField] private UISprite m_Sprite;

	private bool m_IsRunning;
	private float m_Hue;

	/// <summary>
	/// Hue h, saturation s and value v from 0 to 1 (h wraps round), alpha a.
	/// </summary>
	public static Color HsvToRgb(float h, float s, float v, float a)
	{
		h = Mathf.Repeat(h, 1f) * 6f;
		int sector = (int)Mathf.Floor(h) % 6;
		float f = h - Mathf.Floor(h);
		float p = v * (1f - s);
		float q = v * (1f - s * f);
		float t = v * (1f - s * (1f - f));
		switch (sector)
		{
			case 0: return new Color(v, t, p, a);
			case 1: return new Color(q, v, p, a);
			case 2: return new Color(p, v, t, a);
			case 3: return new Color(p, q, v, a);
			case 4: return new Color(t, p, v, a);
			default: return new Color(v, p, q, a);
		}
	}

	public void StartRainbow()
	{
		m_IsRunning = true;
		m_Hue = 0f;
		UpdateColor();
	}

	private void Update()
	{
		if (!m_IsRunning)
		{
			return;
		}
		m_Hue = Mathf.Repeat(m_Hue + Time.deltaTime / m_CycleTime, 1f);
		UpdateColor();
	}

	private void UpdateColor()
	{
		m_Sprite.color = HsvToRgb(m_Hue, 0.5f, 1f, 1f);
	}
}
