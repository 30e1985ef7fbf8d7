/*
 * Runs the guild screen. It asks the server for the player's guild status and shows either the
 * join page or the guild home page, keeping only one of the two alive. Open first opens the top
 * and bottom menus and creates a fresh UI_Guild_Dialog; OpenWithError and OpenDialog forward to
 * that dialog, so they need Open to have run first. After the page opens, onComplete(true) fires,
 * and the status's LastAction may raise a follow-up dialog or leave the guild room.
 * NomalizeGuildName is a static helper that strips line breaks from a name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Guild : UIController
{
	public const string UI_PATH_ROOT = "Resources_CN/UI/Prefabs/Guild/";

	[SerializeField]
	private GameObject m_RootGuidJoin;

	[SerializeField]
	private GameObject m_RootHomePage;

	protected UI_Guild_Dialog m_Dialog;

	protected UI_GuildJoin m_JoinPage;

	protected UI_Guild_HomePage m_HomePage;

	public override void Open(Action<bool> onComplete)
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		this.CreateDialog();
		base.StartCoroutine(this.Open_Impl(onComplete));
	}

	private IEnumerator Open_Impl(Action<bool> onComplete)
	{
		// Waits for the status query; on a failed query the old status stays in place, so the
		// branch below reads whatever guildData already held.
		yield return base.StartCoroutine(this.QueryUserGuildStatus());
		if (!Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.HasGuild())
		{
			if (null == this.m_JoinPage)
			{
				GameObject gObj = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Guild/UI_Guild_Join", this.m_RootGuidJoin.transform);
				this.m_JoinPage = gObj.GetComponent<UI_GuildJoin>();
			}
			// Destroying the other page keeps only the page that matches the current status.
			if (null != this.m_HomePage)
			{
				UnityEngine.Object.Destroy(this.m_HomePage.gameObject);
				this.m_HomePage = null;
			}
			yield return base.StartCoroutine(this.m_JoinPage.Open(this));
		}
		else
		{
			if (null == this.m_HomePage)
			{
				this.m_HomePage = CNFeatureManager.I.AppendUI<UI_Guild_HomePage>("Guild/UI_Guild_HomePage", this.m_RootHomePage.transform, null);
			}
			if (null != this.m_JoinPage)
			{
				UnityEngine.Object.Destroy(this.m_JoinPage.gameObject);
				this.m_JoinPage = null;
			}
			yield return base.StartCoroutine(this.m_HomePage.Open(this));
		}

		// Code for OnCompleted callback
		if (onComplete != null)
		{
			onComplete(true);
		}

		// 最後の操作
		switch(Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.LastAction)
		{
		case GuildModel.Info.ActionType.GUILD_USER_LAST_ACTION_NONE:
			break;

		case GuildModel.Info.ActionType.GUILD_USER_LAST_ACTION_ACCEPTED:
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_APPLY_SUCC),
					null,
					false);
				break;
			}

		case GuildModel.Info.ActionType.GUILD_USER_LAST_ACTION_KICKED:
			{
				// A kicked player leaves the guild room at once. The guild info request then
				// supplies imeroomid so the room with that ID can be left as well; the ID is reset
				// to 0 afterward, and a failed request is ignored.
				Singleton<GameCommunication>.I.LeaveGuildRoom();

				Singleton<UIManager>.I.CommonUI.OpenDialog(
					Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_BE_KICKED),
					null,
					false);

				GuildInfoModel.GuildInfoSendParam request = new GuildInfoModel.GuildInfoSendParam();
				request.guildId = Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId;
				Singleton<NetworkManager>.I.Request<GuildInfoModel.GuildInfoSendParam, GuildInfoModel>(
					"ajax/guild/guildinfo",
					request,
					delegate(GuildInfoModel ret)
					{
						if (ret.Error == App.Network.Error.NONE)
						{
							Singleton<GameCommunication>.I.GuildRoom.ID = ret.result.userGuild.imeroomid;
							Singleton<GameCommunication>.I.LeaveRoom(Singleton<GameCommunication>.I.GuildRoom);
							Singleton<GameCommunication>.I.GuildRoom.ID = 0L;
						}
					},
					string.Empty,
					0);
				break;
			}

		case GuildModel.Info.ActionType.GUILD_USER_LAST_ACTION_PROMOTED:
			{
				// Shown only while the refreshed status still has a guild.
				if (Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.HasGuild())
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_PROMOTED),
						null,
						false);
				}
				break;
			}
		}
	}

	public IEnumerator QueryUserGuildStatus()
	{
		UserGuildInfoModel ret = null;
		yield return base.StartCoroutine(
			Singleton<NetworkManager>.I.RequestCoroutine<UserGuildInfoModel>(
				"ajax/guild/updateuserinfo",
				delegate(UserGuildInfoModel r)
				{
					ret = r;
				},
				string.Empty,
				0,
				false));

		// A null response ends the query silently and keeps the previous status.
		if (ret == null)
		{
			yield break;
		}

		if (ret.Error == App.Network.Error.NONE)
		{
			Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus = ret.result;
			yield break;
		}

		// Any other error shows an OK dialog whose dismissal switches to the Fatal scene.
		Singleton<UIManager>.I.CommonUI.OpenDialog(
			Dialog.Type.OK,
			(App.Network.Error)ret.error,
			delegate(Dialog.Result dialogRet)
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
			});

		yield break;
	}

	public override void Close()
	{
		// Close only removes the dialog; the join and home pages stay.
		if (null != this.m_Dialog)
		{
			UnityEngine.Object.Destroy(this.m_Dialog.gameObject);
			this.m_Dialog = null;
		}
	}

	protected void CreateDialog()
	{
		// Removing any earlier dialog keeps at most one instance under SystemGUIParent.
		if (null != this.m_Dialog)
		{
			UnityEngine.Object.Destroy(this.m_Dialog.gameObject);
			this.m_Dialog = null;
		}
		this.m_Dialog = CNFeatureManager.I.AppendUI<UI_Guild_Dialog>("Guild/UI_Guild_Dialog", Singleton<UIManager>.I.SystemGUIParent.transform, null);
		this.m_Dialog.Init();
	}

	public void OpenWithError(App.Network.Error err)
	{
		this.m_Dialog.OpenWithError(err);
	}

	public void OpenDialog(Dialog.Type type, string title, string message, Action<Dialog.Result> onComplete = null)
	{
		this.m_Dialog.Open(type, title, message, onComplete);
	}

	public void OnButton(GameObject gObj)
	{
		string name = gObj.name;
		// Buttons are dispatched by GameObject name, and names other than Button Back do nothing.
		switch (name)
		{
		case "Button Back":
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Area, true);
			break;
		}
	}

	public static string NomalizeGuildName(string guildName)
	{
		// Null or empty input returns an empty string.
		if (string.IsNullOrEmpty(guildName))
		{
			return string.Empty;
		}
		// Removes real newline and carriage-return characters as well as the two-character escapes
		// backslash-n and backslash-r, so "Team\\nOne\r" becomes "TeamOne".
		string[] lineBreaks = new string[]
		{
			"\n",
			"\\n",
			"\r",
			"\\r"
		};
		string newValue = string.Empty;
		foreach (string oldValue in lineBreaks)
		{
			guildName = guildName.Replace(oldValue, newValue);
		}
		return guildName;
	}
}
