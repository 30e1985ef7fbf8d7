using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guild's info page (the home page's log button): the announcement, then the guild's event
/// log, newest first, under one heading per day. "Button Back" closes it.
/// </summary>
public class UI_Guild_InfoPage : FeatureBase
{
	public const string UI_PATH = "Guild/UI_Guild_InfoPage";

	[SerializeField] private GameObject m_AnnouncementRoot;
	[SerializeField] private UIScrollView m_LogScrollView;
	[SerializeField] private UIGrid m_LogGrid;

	private UI_Guild_Announcement m_Announcement;
	private Action m_OnClose;

	public void Open(UI_Guild guild, GuildInfoModel.Param info, Action onClose)
	{
		m_OnClose = onClose;
		// The announcement is built on the first Open and reused after that.
		if (m_Announcement == null)
		{
			m_Announcement = CNFeatureManager.I.AppendUI<UI_Guild_Announcement>(UI_Guild_Announcement.UI_PATH, m_AnnouncementRoot.transform);
		}
		// An edited announcement is written back into info, so later reads of it see the new text.
		m_Announcement.Open(guild, info.userGuild.id, info.userGuild.announcement, (string text) => {
			info.userGuild.announcement = text;
		});
		StartCoroutine(RequestLog(info.userGuild.id));
	}

	private IEnumerator RequestLog(int guildId)
	{
		GuildRequireEventParam param = new GuildRequireEventParam();
		param.guildId = guildId;
		GuildEventListModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<GuildRequireEventParam, GuildEventListModel>(GuildRequireEventParam.URL, param, (GuildEventListModel r) => {
			ret = r;
		}, string.Empty, 0));

		// On error a dialog is shown and no log rows are added.
		if (ret.Error != App.Network.Error.None)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
			yield break;
		}
		SetupLog(ret.result);
	}

	private void SetupLog(List<GuildEventItemModel.Param> events)
	{
		// This sorts the server's list in place, newest first. The day headings depend on this
		// order.
		events.Sort((x, y) => y.CreatedAt.CompareTo(x.CreatedAt));
		// MinValue never equals an event's date, so the first event always opens a heading.
		DateTime day = DateTime.MinValue;
		int row = 0;
		foreach (GuildEventItemModel.Param ev in events)
		{
			DateTime at = ev.CreatedAt;
			if (at.Date != day)
			{
				day = at.Date;
				UI_Guild_LogSeprater seprater = CNFeatureManager.I.AppendUI<UI_Guild_LogSeprater>(UI_Guild_LogSeprater.UI_PATH, m_LogGrid.transform);
				// Headings and events share one counter, so the names ("000 Day", "001 Event",
				// ...) sort in display order. The grid's sorted flag orders rows by these names,
				// which holds for up to 1000 rows.
				seprater.name = string.Format("{0:000} Day", row++);
				// Today gets its own heading. Other days show only month and day.
				seprater.Open(day == DateTime.Today
					? Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_TODAY)
					: string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_DATE), day.Month, day.Day));
			}
			UI_Guild_Label label = CNFeatureManager.I.AppendUI<UI_Guild_Label>(UI_Guild_Label.UI_PATH, m_LogGrid.transform);
			label.name = string.Format("{0:000} Event", row++);
			label.Open(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_TIME), at.Hour, at.Minute) + " " + GetEventText(ev), null);
		}
		m_LogGrid.sorted = true;
		m_LogGrid.Reposition();
		m_LogScrollView.ResetPosition();
	}

	/// <summary>
	/// Event k (1 to 5) reads GUILD_EVENTk, a kick GUILD_KICK_LOG; the names it tells of are
	/// paramStr1 and paramStr2.
	/// </summary>
	private static string GetEventText(GuildEventItemModel.Param ev)
	{
		// Event ids count up from EVENT_CREATE_GUILD in step with GUILD_EVENT1 onward, e.g.
		// EVENT_CREATE_GUILD + 2 reads GUILD_EVENT3. Both sequences have to stay contiguous.
		Message.Common_msg msg = ev.EventId == GuildEventItemModel.EVENT_USER_KICKED
			? Message.Common_msg.GUILD_KICK_LOG
			: Message.Common_msg.GUILD_EVENT1 + (ev.EventId - GuildEventItemModel.EVENT_CREATE_GUILD);
		return string.Format(Singleton<MessageManager>.I.GetMessage(msg), ev.ParamStr1, ev.ParamStr2);
	}

	public void OnButton(GameObject obj)
	{
		// Only the back button is handled here, and only when a close callback was given.
		if (obj.name == "Button Back" && m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
