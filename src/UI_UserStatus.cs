using System;
using UnityEngine;

/// <summary>
/// The player's status page from the menu: name, id, comment, level and experience, crystal,
/// money and soul, and the leader character's name.
/// </summary>
public class UI_UserStatus : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelName;

	[SerializeField]
	UILabel m_LabelId;

	[SerializeField]
	UILabel m_LabelComment;

	[SerializeField]
	UILabel m_LabelLevel;

	[SerializeField]
	UILabel m_LabelExp;

	[SerializeField]
	UILabel m_LabelCrystal;

	[SerializeField]
	UILabel m_LabelMoney;

	[SerializeField]
	UILabel m_LabelSoul;

	[SerializeField]
	UILabel m_LabelLeader;

	Action m_OnClose;

	public void Open(CardModel.Param leader, UserInfoModel.Param userInfo, UserStatusModel.Param userStatus, Action onClose)
	{
		m_OnClose = onClose;
		m_LabelName.text = userInfo.name;
		m_LabelId.text = userInfo.id.ToString();
		m_LabelComment.text = userInfo.comment;
		m_LabelLevel.text = userStatus.level.ToString();
		m_LabelExp.text = string.Format("{0}/{1}", userStatus.exp - userStatus.expPrev, userStatus.expNext - userStatus.expPrev);
		m_LabelCrystal.text = userStatus.crystal.ToString();
		m_LabelMoney.text = userStatus.money.ToString();
		m_LabelSoul.text = userStatus.soul.ToString();
		m_LabelLeader.text = leader != null ? leader.name : string.Empty;
	}

	void OnButton(GameObject buttonObj)
	{
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
