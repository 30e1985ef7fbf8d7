/*
 * Animates a waiting indicator: on editor-set intervals it rotates the icon by 10 degrees and
 * redraws the localized wait message with zero to three trailing dots.
 */
using UnityEngine;

public class UI_PortalLobbySlotItemWait : MonoBehaviour
{
	[SerializeField]
	private UISprite m_WaitIcon;
	[SerializeField]
	private UILabel m_WaitMessage;
	[SerializeField]
	private float m_WaitIconUpdateInterval;
	[SerializeField]
	private float m_StatusTextUpdateInterval;

	/// <summary>
	/// Both timers count down by frame time and reset to the full interval when they drop below
	/// zero; an interval of 0 updates every frame.
	/// </summary>
	private float	m_RemainWaitIconUpdateTime;
	private float	m_RemainStatusTextUpdateTime;
	private int		m_StatusTextDotsNum;
	private string	m_WaitText;

	void Start()
	{
		m_RemainWaitIconUpdateTime = m_WaitIconUpdateInterval;
		m_RemainStatusTextUpdateTime = m_StatusTextUpdateInterval;
        m_WaitText = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WAIT_OTHER);
	}

	void Update()
	{
		m_RemainWaitIconUpdateTime -= Time.deltaTime;
		if (0 > m_RemainWaitIconUpdateTime)
		{
			m_WaitIcon.transform.rotation *= Quaternion.Euler(0f, 0f, -10f);
			m_RemainWaitIconUpdateTime = m_WaitIconUpdateInterval;
		}

		m_RemainStatusTextUpdateTime -= Time.deltaTime;
		if (0 > m_RemainStatusTextUpdateTime)
		{
			string dotString = string.Empty;
			for (int i = 0; i < m_StatusTextDotsNum; ++i)
			{
				dotString += ".";
			}
			m_WaitMessage.text = m_WaitText + dotString;
			// Dots cycle 0, 1, 2, 3, 0; the text uses the count before the increment, so the first
			// update shows no dots.
			m_StatusTextDotsNum = (m_StatusTextDotsNum + 1) % 4;
			m_RemainStatusTextUpdateTime = m_StatusTextUpdateInterval;
		}
	}
}
