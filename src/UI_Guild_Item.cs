using System;
using UnityEngine;

/// <summary>
/// One guild in the recommended list or the search result: emblem, name, number, description,
/// members and level limit, and the button that fits it — join (open guild), apply (approval
/// needed) or the applied mark.
/// </summary>
public class UI_Guild_Item : MonoBehaviour
{
	[SerializeField] protected UI_Guild_Icon m_Icon;
	[SerializeField] protected UILabel m_LabelName;
	[SerializeField] protected UILabel m_LabelID;
	[SerializeField] protected UILabel m_LabelSign;
	[SerializeField] protected UILabel m_LabelMember;
	[SerializeField] protected UILabel m_LabelLevel;
	[SerializeField] protected GameObject m_BtnJoin;
	[SerializeField] protected GameObject m_BtnApply;
	[SerializeField] protected GameObject m_BtnApplied;

	public GuildInfoModel.Param.MoreInfo m_GuildData;

	private Action<UI_Guild_Item, bool> m_OnJoin;

	/// <summary>
	/// onJoin gets this row and whether it is an application (true) or a join (false).
	/// </summary>
	public void Open(GuildInfoModel.Param.MoreInfo guildData, Action<UI_Guild_Item, bool> onJoin)
	{
		m_GuildData = guildData;
		m_OnJoin = onJoin;

		m_Icon.Open(guildData.icon);
		m_LabelName.text = UI_Guild.NomalizeGuildName(guildData.name);
		m_LabelID.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_INFO_ID), guildData.id);
		m_LabelSign.text = guildData.signature;
		m_LabelMember.text = string.Format("{0}/{1}", guildData.currentMember, guildData.maxMember);
		m_LabelLevel.text = guildData.minLevel.ToString();

		m_BtnApplied.SetActive(guildData.applied);
		m_BtnJoin.SetActive(!guildData.applied && guildData.openFlag == 0);
		m_BtnApply.SetActive(!guildData.applied && guildData.openFlag != 0);
	}

	public void OnButton(GameObject obj)
	{
		if (m_OnJoin == null)
		{
			return;
		}
		switch (obj.name)
		{
			case "Button Join":
				m_OnJoin(this, false);
				break;
			case "Button Apply":
				m_OnJoin(this, true);
				break;
		}
	}
}
