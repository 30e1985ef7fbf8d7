using System;
using UnityEngine;

/// <summary>
/// The co-op room search by number: the number keys fill the room code of the chosen quest,
/// "Button Join" enters the room with that code, "Button Back" returns.
/// </summary>
public class UI_PortalSearchNumMenu : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelQuestName	= null;
	[SerializeField]
	private UILabel m_LabelNumber		= null;

	public UI_Portal Owner { get; set; }

	private int		m_DigitNum;
	private int		m_QuestId;
	private string	m_Number = string.Empty;
	private Action	m_OnJoin;
	private Action	m_OnBack;

	public void Open(int digitNum, int questId, string questName, Action onJoin, Action onBack)
	{
		m_DigitNum	= digitNum;
		m_QuestId	= questId;
		m_OnJoin	= onJoin;
		m_OnBack	= onBack;
		m_Number	= string.Empty;
		m_LabelQuestName.text	= questName;
		m_LabelNumber.text		= m_Number;
	}

	public void Close()
	{
		m_OnJoin = null;
		m_OnBack = null;
	}

	public void OnClick(GameObject button)
	{
		string name = button.name;
		if (name == "Button Back")
		{
			Action onBack = m_OnBack;
			Close();
			if (onBack != null)
				onBack();
		}
		else if (name == "Button Delete")
		{
			if (m_Number.Length > 0)
				m_Number = m_Number.Substring(0, m_Number.Length - 1);
		}
		else if (name == "Button Join")
		{
			if (m_Number.Length == m_DigitNum)
				Join();
		}
		else if (name.StartsWith("Button ") && name.Length == 8 && char.IsDigit(name[7]) && m_Number.Length < m_DigitNum)
		{
			m_Number += name[7];
		}
		m_LabelNumber.text = m_Number;
	}

	// The room code's first digit is the game type, as with an invited code.
	private void Join()
	{
		Singleton<CoopManager>.I.gameType = (CoopManager.GameType)(m_Number[0] - '0');
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<CoopManager>.I.JoinRoomWithCode(m_Number, RoomModel.SlotInfo.Status.WAITING, (ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret == App.Network.Error.SUCCESS)
			{
				if (m_OnJoin != null)
					m_OnJoin();
				return;
			}
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
				Singleton<MessageManager>.I.GetMessage(ret == App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT ? Message.Common_msg.PORTAL_FAILED_NO_SLOT : Message.Common_msg.PORTAL_FAILED_SEARCH),
				null, false);
		});
	}
}
