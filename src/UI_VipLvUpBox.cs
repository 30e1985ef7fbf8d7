using System;
using UnityEngine;

/// <summary>
/// The box shown after the VIP level-up logo: the new VIP level and the first level whose rewards
/// follow. A tap closes it and hands the level-up on to show its rewards.
/// </summary>
public class UI_VipLvUpBox : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelLevel;

	[SerializeField]
	UILabel m_LabelReward;

	CheckVipModel.Param m_Info;
	Action<CheckVipModel.Param> m_OnClose;

	public void Open(CheckVipModel.Param info, int upLevel, Action<CheckVipModel.Param> onClose)
	{
		m_Info = info;
		m_OnClose = onClose;
		m_LabelLevel.text = info.userStatus.vipLevel.ToString();
		m_LabelReward.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_REWARD_GET), upLevel);
		gameObject.SetActive(true);
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClose != null)
		{
			Action<CheckVipModel.Param> onClose = m_OnClose;
			m_OnClose = null;
			onClose(m_Info);
		}
	}
}
