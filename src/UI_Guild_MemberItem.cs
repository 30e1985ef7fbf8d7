/*
 * Guild-flavoured row for the friend-style list. It binds either a guild member, through the
 * member's common info, or an applicant's FriendInfo, using the base CreateItem. The row keeps the
 * caller's view mode across rebinds. It shows the ranking sprite only for the chairman in the
 * default member view, and runs optional callbacks around opening the detail view.
 */
using System;
using UnityEngine;

public class UI_Guild_MemberItem : UI_FriendListItem
{
	[SerializeField]
	private UISprite m_RankingSprite;

	[SerializeField]
	private UILabel m_RankingLabel;

	[SerializeField]
	private UILabel m_LabelDate_Guild;

	public GuildMemberModel m_MemberInfo;

	public Action m_OnShowMemberDetail;

	public Action m_OnShowMemberDetailComplete;

	public void CreateItem(GuildMemberModel memberInfo, Action<UI_Guild_MemberItem> onClickItem = null)
	{
		m_MemberInfo = memberInfo;
		if (onClickItem != null)
		{
			// The base background callback is replaced only when a handler is given, and the
			// wrapper passes this row rather than the base item it receives.
			m_OnButtonBG = delegate(UI_FriendListItem friendItem)
			{
				onClickItem(this);
			};
		}
		if (m_MemberInfo != null)
		{
			// The info type held before the base CreateItem is reapplied afterwards whenever it
			// was not zero, and the view is redrawn to match.
			UI_FriendListItem.InfoType infoType = m_InfoType;
			CreateItem(m_MemberInfo.commonInfo, UI_FriendListItem.DispType.GUILD_MEMBER);
			if (infoType != 0)
			{
				m_InfoType = infoType;
				UpdateViewInfoType();
			}
		}
	}

	public void CreateApplicationItem(FriendInfo friendInfo, Action onShowMemberDetail = null, Action onShowMemberDetailComplete = null)
	{
		UI_FriendListItem.InfoType infoType = m_InfoType;
		CreateItem(friendInfo, UI_FriendListItem.DispType.GUILD_APPLICATION_MEMBER);
		if (infoType != 0)
		{
			m_InfoType = infoType;
			UpdateViewInfoType();
		}
		m_OnShowMemberDetail = onShowMemberDetail;
		m_OnShowMemberDetailComplete = onShowMemberDetailComplete;
	}

	public void UpdateView()
	{
		switch (m_DispType)
		{
		case UI_FriendListItem.DispType.GUILD_MEMBER:
			base.UpdateView();
			break;
		default:
			base.UpdateView();
			break;
		}
	}

	protected override void UpdateViewInfoType()
	{
		if (m_DispType == UI_FriendListItem.DispType.GUILD_MEMBER)
		{
			if (m_InfoType == UI_FriendListItem.InfoType.DEFAULT)
			{
				m_RankingSprite.gameObject.SetActive(m_MemberInfo.guildInfo.GuildPosition == GuildModel.Info.GUILD_POSITION.CHAIRMAN);
			}
			else
			{
				m_RankingSprite.gameObject.SetActive(false);
			}
		}
		else
		{
			m_RankingSprite.gameObject.SetActive(false);
		}
		// When the row belongs to the local player, the guild date label gets the just-now login
		// message before the base update runs.
		if (m_MemberInfo.commonInfo.userInfo.id == Singleton<GlobalDataManager>.I.m_Player.info.id)
		{
			m_LabelDate_Guild.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_LOGIN_JUST_NOW);
		}
		base.UpdateViewInfoType();
	}

	public override void OnShowDetail(UI_UnitListItem item)
	{
		// Friend data with a user id of zero or below opens no detail; a null m_FriendInfo passes
		// this check.
		if (m_FriendInfo != null && m_FriendInfo.userInfo.id <= 0)
		{
			return;
		}
		// The pre-callback runs before the detail opens, and the completion callback is handed to
		// OpenUnitDetail to run when it finishes.
		if (m_OnShowMemberDetail != null)
		{
			m_OnShowMemberDetail();
		}
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, m_FriendInfo, m_OnShowMemberDetailComplete);
	}
}
