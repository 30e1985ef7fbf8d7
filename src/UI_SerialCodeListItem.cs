using System;
using UnityEngine;

/// <summary>
/// One row of the serial code list: the code's name and end date, an input for the code and a
/// send button that hands the typed code to the list with the row's id and kind.
/// </summary>
public class UI_SerialCodeListItem : MonoBehaviour
{
	public enum SerialType
	{
		Serial,
		Invite,
		Gift
	}

	[SerializeField]
	UILabel m_LabelName;

	[SerializeField]
	UILabel m_LabelLimit;

	[SerializeField]
	UIInput m_InputSerial;

	[SerializeField]
	UIWidget m_Widget;

	int m_Id;
	SerialType m_Type;
	Action<int, string, SerialType> m_OnSend;

	public int Height
	{
		get { return m_Widget.height; }
	}

	public void Setup(int id, string name, string endDate, SerialType type, Action<int, string, SerialType> onSend)
	{
		m_Id = id;
		m_Type = type;
		m_OnSend = onSend;
		m_LabelName.text = name;
		// Rows without an end date (the gift code) show no limit.
		m_LabelLimit.text = string.IsNullOrEmpty(endDate) ? string.Empty : string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SERIAL_LIMITTIME), endDate);
		m_InputSerial.value = string.Empty;
	}

	public void SetSerialLength(int length)
	{
		m_InputSerial.characterLimit = length;
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnSend != null)
		{
			m_OnSend(m_Id, m_InputSerial.value, m_Type);
		}
	}
}
