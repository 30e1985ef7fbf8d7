using UnityEngine;

/// <summary>
/// Scrolls a label's text sideways when it is wider than the label's box. SetupTextScroll measures
/// the text after it is set: a text that fits stands still at its place.
/// </summary>
public class UI_TextScroll : MonoBehaviour
{
	[SerializeField]
	float m_Speed = 40f;

	UILabel m_Label;
	Vector3 m_StartPos;
	float m_Overflow;

	public void SetupTextScroll()
	{
		m_Label = GetComponent<UILabel>();
		if (m_Overflow <= 0f)
		{
			m_StartPos = transform.localPosition;
		}
		transform.localPosition = m_StartPos;
		m_Overflow = m_Label.printedSize.x - m_Label.width;
	}

	void Update()
	{
		if (m_Overflow <= 0f)
		{
			return;
		}
		Vector3 pos = transform.localPosition;
		pos.x -= m_Speed * Time.deltaTime;
		if (pos.x < m_StartPos.x - m_Overflow)
		{
			pos.x = m_StartPos.x;
		}
		transform.localPosition = pos;
	}
}
