/*
 * Shows the guild home screen. Open fetches the player's guild info over the network; on success
 * it stores the data, rebuilds the child dialogs, fills the header labels, plays the slide-in
 * tweens, then sets the quest and rank buttons. Button clicks are routed by GameObject name to
 * dialogs, option pages or scene changes. Option pages swap visibility with the main GUI behind a
 * colour fade. The child dialogs and m_GuildParent only exist after Open has succeeded, so the
 * public methods that use them need that first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UI_Guild_HomePage : FeatureBase
{
	#region SERIALIZE
	public const string UI_PATH = "Guild/UI_Guild_HomePage";

	/// <summary>
	/// Shown and hidden opposite to m_OptionPageRoot by FadeOutOptionPage, so only one of the two
	/// roots is active after a fade.
	/// </summary>
	[SerializeField] private GameObject m_GUIParent;
	[SerializeField] public GameObject m_SystemGUIParent;
	[SerializeField] private GameObject m_SystemGUICollider;
	[SerializeField] private GameObject m_OptionPageRoot;

	[Serializable]
	public class GuildInfo
	{
		public GameObject			root;
		public GameObject			parent;
		public UI_Guild_Icon		icon;
		public UILabel				name;
		public UILabel				ID;
		public UILabel				sign;
		public UIButton				manageButton;
		public UIPanel				scrollClipPanel;
		public GameObject			scrollObj;
	}
	[SerializeField] private GuildInfo m_GuildInfo;

	[Serializable]
	public class GuildFuncMenu
	{
		[Serializable]
		public class TimeLockButton {
			public GameObject	m_GameObject = null;
			public UISprite		m_ButtonBg = null;
			public BoxCollider	m_Collider = null;
			public GameObject	m_QuestLeftTimeObj = null;
			public UILabel		m_QuestLeftTimeLabel = null;
			public UISprite		m_QuestLockSprite = null;
			public void Open(bool isEnable, string leftTime) {
				m_QuestLeftTimeObj.gameObject.SetActive(isEnable);
				m_QuestLeftTimeLabel.text = leftTime;

				m_QuestLockSprite.gameObject.SetActive(!isEnable);
				m_ButtonBg.spriteName = (isEnable) ? "wooden_button_cover_blue" : "wooden_button_cover_grey";
				if(m_Collider != null) {
					m_Collider.enabled = isEnable;
				}

			}
		}
		public GameObject		parent;
		/// <summary>
		/// List order matters: TweenButton starts button i 0.1 of the tween factor later than
		/// button i-1.
		/// </summary>
		public List<UIButton>	buttons;
		public TimeLockButton	questButton;
		public TimeLockButton	rankButton;
	}
	[SerializeField] private GameObject m_MenuRoot;
	[SerializeField] private GuildFuncMenu m_GuildMenu;
	[SerializeField] public GameObject m_AnchorGuildInfo;
	[SerializeField] public GameObject m_AnchorTopMenu;
	#endregion
	#region PRIVATE
	private UI_Guild m_GuildParent;
	private UI_Guild_Setting m_SettingDialog;
	private UI_Guild_Manage m_ManageDialog;
	private UI_Guild_ApplicationList m_JoinApplication;
	private UI_Guild_MemberDetail m_MemberDialog;
	private UI_Guild_MemberDetail m_MemberApplicationDialog;
	#endregion
	#region PROPERTY
	/// <summary>
	/// Set by OpenComplete and replaced by the setting dialog's callback; RefreshGuildInfo and the
	/// manage and log pages read it.
	/// </summary>
	public GuildInfoModel.Param m_GuildInfoData;
	public QuestEventListModel.Param m_PointQuests;
	#endregion
	#region MONOBEHAVIOUR_PUBLIC
	/// <summary>
	/// The yield ends when RequestGuildInfo returns, which happens right after an error dialog is
	/// shown. A retry chosen in that dialog runs as a separate coroutine, so Open can finish before
	/// any data arrives.
	/// </summary>
	public IEnumerator Open( UI_Guild uiGuild ) {
		m_GuildParent	= uiGuild;
		m_SystemGUICollider.SetActive( false );

		yield return StartCoroutine( RequestGuildInfo( (GuildInfoModel info) => {
			OpenComplete(info);
			// Runs after OpenComplete and reads the global guildInfoModel, which RequestGuildInfo
			// stores before calling this callback.
			UpdatePointQuestMenu();
		} ) );
	}
	#endregion


	#region OnButton
	/// <summary>
	/// Dispatch is by exact GameObject name; a name that matches no branch does nothing.
	/// </summary>
	public void OnButton(GameObject obj) {
		if(obj.name == "Button (manage)") {
			OpenManageDialog();
		}
		else if(obj.name == "Button (log)") {
			OpenLogPage();
		}
		else if(obj.name == "Button (shop)") {
			OpenPointShop();
		}
		else if(obj.name == "Button (member)") {
			OpenMemberPage();
		}
		else if(obj.name == "Button (chat)") {
			OpenChat();
		}
		else if(obj.name == "Button (rank)") {
			OpenPointRankPage();
		}
		else if(obj.name == "Button (quest)") {
			SceneManager.ChangeOutGame(OutGameManager.Scene.PointEvent);
		}
	}
	#endregion

	#region PUBLIC
	public void OpenManageDialog() {

		// m_ManageDialog is created in OpenComplete, so this needs a completed Open.
		m_ManageDialog.Open(this, m_GuildInfoData.requestNum, true);
	}
	public void OpenSettingDialog() {
		// The dialog hands back the edited data, which replaces the stored copy before the badge
		// and labels are redrawn from it.
		m_SettingDialog.Open(m_GuildInfoData, true, (GuildInfoModel.Param ret) => {
			m_GuildInfoData = ret;
			m_ManageDialog.SetBadge(m_GuildInfoData.requestNum);
			RefreshGuildInfo();
		});
	}
	/// <summary>
	/// Application requests use their own dialog instance, and the request id is assigned to it
	/// after Open; every other type goes to m_MemberDialog.
	/// </summary>
	public void OpenMemberDetailDialog(FriendInfo info, UI_Guild_MemberDetail.UseType type, int depth = 45, System.Action onComplete = null, System.Action<App.Network.Error> onTransferComplete = null, System.Action<bool, App.Network.Error> onQuitComplete = null, System.Action<bool, App.Network.Error> onApplyComplete = null, string requestId = "0") {
		if( type == UI_Guild_MemberDetail.UseType.Application ) {
			m_MemberApplicationDialog.Open(info, this, type, true, depth, onComplete, onTransferComplete, onQuitComplete, onApplyComplete);
			m_MemberApplicationDialog.RequestApplyId = requestId;
		}else {
			m_MemberDialog.Open( info, this, type, true, depth, onComplete, onTransferComplete, onQuitComplete, onApplyComplete);
		}
	}
	public void OpenApplicationDialog() {
		m_JoinApplication.Open(this);
	}
	#endregion
	#region PROTECTED
	protected void OpenLogPage() {
		// The info page is created at once under the option root, while it is still hidden. The
		// fade swaps roots when the screen is covered, then fades back in. The close callback
		// reverses the swap and destroys the page.
		FadeOutOptionPage(true, FadeInOptionPage);

		UI_Guild_InfoPage	infoPage = CNFeatureManager.I.AppendUI<UI_Guild_InfoPage>("Guild/UI_Guild_InfoPage", m_OptionPageRoot.transform);

		infoPage.transform.localPosition = Vector3.zero;
		infoPage.transform.localScale = Vector3.one;


		infoPage.Open(m_GuildParent, m_GuildInfoData, () => {
			FadeOutOptionPage(false, FadeInOptionPage);
			Destroy(infoPage.gameObject);
		});
	}
	protected void OpenMemberPage() {
		// Unlike the log page, the list is opened only after the fade-out completes, and nothing
		// fades when the prefab has no UI_Guild_MemberList component.
		GameObject obj = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Guild/UI_Guild_MemberList", m_OptionPageRoot.transform);
		UI_Guild_MemberList memberList = obj.GetComponent<UI_Guild_MemberList>();
		if(memberList) {
			FadeOutOptionPage(true, () => {
				memberList.Open(this, FadeInOptionPage, () => {
					FadeOutOptionPage(false, FadeInOptionPage);
					Destroy(obj);
				});
			});
		}
	}
	public void OpenChat() {
		//ギルド所属なし状態でギルドIDを持っている場合などでコールされるケースがある為チェックする
		if (m_GuildInfoData.userGuild.imeroomid == 0 || Singleton<GameCommunication>.I.IsGuildChatOff() || Singleton<GameCommunication>.I.IsChatTotalOff()) {
			OpenDialogFromParent (Dialog.Type.OK, string.Empty, string.Format (Singleton<MessageManager>.I.GetMessage (Message.Common_msg.GUILD_ERROR_CHATROOM)));
			return;
		}

		// Reconnects only when the GameCommunication singleton is valid.
		if(Singleton<GameCommunication>.IsValid()) {
			Singleton<GameCommunication>.I.CheckAndReconnect();
		}
		Singleton<OutGameManager>.I.IMBoard.Open(null, UI_IMBoard.STATE.GUILD);
	}
	/// <summary>
	/// ColorOut runs for 0.5 s. Its completion swaps the roots (true shows the option page, false
	/// shows the main GUI) while the screen is covered, then runs onFadeOut, which callers use to
	/// fade back in.
	/// </summary>
	private void FadeOutOptionPage(bool showOpetionPage = true, Action onFadeOut = null) {
		TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
		transitionInfo.time = 0.5F;
		transitionInfo.isShowHint	= false;
		transitionInfo.onComplete = () => {
			m_GUIParent.SetActive(!showOpetionPage);
			m_OptionPageRoot.SetActive(showOpetionPage);
			if(onFadeOut != null) {
				onFadeOut();
			}
		};
		Singleton<TransitionManager>.I.ColorOut(transitionInfo);
	}
	private void FadeInOptionPage () {
		TransitionManager.TransitionInfo transitionInfo = new TransitionManager.TransitionInfo();
		transitionInfo.time = 0.5F;
		transitionInfo.isShowHint	= false;
		Singleton<TransitionManager>.I.ColorIn(transitionInfo);
	}
	#endregion
	#region PROCTECTED
	/// <summary>
	/// Hides both anchors and turns on FrontalCollider until the outcome is known. On success the
	/// flag is cleared before onComplete. On a retry it stays on through the next attempt.
	/// </summary>
	private IEnumerator RequestGuildInfo(Action<GuildInfoModel> onComplete) {
		m_AnchorGuildInfo.SetActive(false);
		m_AnchorTopMenu.SetActive(false);

		GuildInfoModel.GuildInfoSendParam request = new GuildInfoModel.GuildInfoSendParam();
		request.guildId = Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		GuildInfoModel ret = null;
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<GuildInfoModel.GuildInfoSendParam, GuildInfoModel>("ajax/guild/guildinfo", request, (GuildInfoModel r) => {
			ret = r;
		}, string.Empty, 0));

		switch(ret.Error) {
		case App.Network.Error.None:
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			// The chat room id and the whole model are stored globally before onComplete runs, so
			// OpenChat and UpdatePointQuestMenu see the new values.
			Singleton<GameCommunication>.I.m_GotyeRooms.gotyeRoomGuild = ret.result.userGuild.imeroomid.ToString();
			Singleton<GlobalDataManager>.I.guildInfoModel = ret;
			onComplete(ret);
			break;
		// The player is no longer in the guild: leave the chat room, then after the OK dialog
		// clear the guild id to 0 and reload the Guild scene.
		case App.Network.Error.ERR_GUILD_NOT_APPLIED:
			Singleton<GameCommunication>.I.LeaveGuildRoom();
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_KICK_OUT_HINT), (Dialog.Result sel) => {
				Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId = 0;
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
			}, false);
			break;
		default:
			// Any other error asks Yes/No. Yes restarts this coroutine with the same onComplete.
			// No clears FrontalCollider and goes to the Fatal scene.
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
				if(sel == Dialog.Result.Yes) {
					StartCoroutine(RequestGuildInfo(onComplete));
				}
				else {
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
			break;
		}
	}
	/// <summary>
	/// Each child dialog and the icon is destroyed if present and then recreated, so calling Open
	/// again replaces them instead of stacking duplicates.
	/// </summary>
	private void OpenComplete(GuildInfoModel info) {
		m_GuildInfoData = info.result;

		m_AnchorGuildInfo.SetActive(true);
		m_AnchorTopMenu.SetActive(true);

		if(null != m_MemberDialog) {
			Destroy(m_MemberDialog.gameObject);
			m_MemberDialog = null;
		}
		m_MemberDialog = CNFeatureManager.I.AppendUI<UI_Guild_MemberDetail>("guild/UI_Guild_MemberDetail", m_SystemGUIParent.transform);
		m_MemberDialog.Init();

		if(null != m_MemberApplicationDialog) {
			Destroy(m_MemberApplicationDialog.gameObject);
			m_MemberApplicationDialog = null;
		}
		m_MemberApplicationDialog = CNFeatureManager.I.AppendUI<UI_Guild_MemberDetail>("guild/UI_Guild_MemberDetail", m_SystemGUIParent.transform);
		m_MemberApplicationDialog.Init();

		if(m_JoinApplication != null) {
			Destroy(m_JoinApplication.gameObject);
			m_JoinApplication = null;
		}
		m_JoinApplication = CNFeatureManager.I.InstantiateWithParent("Resources_CN/UI/Prefabs/Guild/UI_Guild_ApplicationList", m_SystemGUIParent.transform).GetComponent<UI_Guild_ApplicationList>();
		m_JoinApplication.Init();
		// The application list stays hidden until OpenApplicationDialog opens it.
		m_JoinApplication.gameObject.SetActive(false);

		if(null != m_SettingDialog) {
			Destroy(m_SettingDialog.gameObject);
			m_SettingDialog = null;
		}
		m_SettingDialog = CNFeatureManager.I.AppendUI<UI_Guild_Setting>("Guild/UI_Guild_Setting", m_SystemGUIParent.transform);
		m_SettingDialog.Init();

		if(null != m_ManageDialog) {
			Destroy(m_ManageDialog.gameObject);
			m_ManageDialog = null;
		}
		m_ManageDialog = CNFeatureManager.I.AppendUI<UI_Guild_Manage>("Guild/UI_Guild_Manage", m_SystemGUIParent.transform);
		m_ManageDialog.Init();

		if(null != m_GuildInfo.icon) {
			Destroy(m_GuildInfo.icon.gameObject);
			m_GuildInfo.icon = null;
		}
		m_GuildInfo.icon = CNFeatureManager.I.AppendUI<UI_Guild_Icon>("Guild/UI_Guild_Icon", m_GuildInfo.parent.transform);
		m_GuildInfo.icon.transform.localPosition = new Vector3(-253F, 1F, 0F);
		// The icon is opened with a fixed value here; RefreshGuildInfo right below reopens it with
		// the guild's own icon.
		m_GuildInfo.icon.Open(1, 0, false, false, false, null);

		RefreshGuildInfo();

		TweenOpen();
	}
	private void UpdatePointQuestMenu() {
		// A null result leaves both buttons in their serialized state.
		var info = Singleton<GlobalDataManager>.I.guildInfoModel.result;
		if (info == null) {
			return;
		}
		m_GuildMenu.questButton.Open(info.PointEventEnable, info.eventLeftTime);
		m_GuildMenu.rankButton.Open(info.PointRankEnable, info.rankLeftTime);
	}

	#endregion
	#region APPLICATION_INTERFACE
	public void RefreshGuildInfo() {
		m_GuildInfo.icon.Open(m_GuildInfoData.userGuild.icon, 0, false, false, false, null);
		m_GuildInfo.name.text	= UI_Guild.NomalizeGuildName(m_GuildInfoData.userGuild.name);
		m_GuildInfo.sign.text	= m_GuildInfoData.userGuild.signature;
		m_GuildInfo.ID.text		= string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_INFO_ID), m_GuildInfoData.userGuild.id.ToString());

		// The manage button is visible only to the chairman.
		m_GuildInfo.manageButton.gameObject.SetActive(
			Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.GuildPosition == GuildModel.Info.GUILD_POSITION.CHAIRMAN
		);
	}
	#endregion
	#region MISC
	/// <summary>
	/// Hides the info block and moves every button to x = -960 at once, then starts both tweens
	/// after FadeTimeSec. Invoke uses the method names as strings, so renaming TweenGuildInfo or
	/// TweenButton silently breaks it.
	/// </summary>
	private void TweenOpen() {
		m_GuildInfo.root.SetActive(false);
		Invoke("TweenGuildInfo", Singleton<OutGameManager>.I.FadeTimeSec);

		m_GuildMenu.buttons.ForEach((UIButton b) => {
			MoveXTo(b.transform, -960F);
		});
		Invoke("TweenButton", Singleton<OutGameManager>.I.FadeTimeSec);
	}
	private void TweenGuildInfo() {
		m_GuildInfo.root.SetActive(true);

		// Clip range and scroll x are both lerped from one factor; at factor 0.5 the clip is
		// (-161.5, 0, 374, 300) and x is 2.5.
		Vector4 fromClipSize	= new Vector4(-325F, 0F, 48F, 300F);
		Vector4 toClipSize		= new Vector4(2F, 0F, 700F, 300F);
		float fromX	= -320F;
		float toX	= 325F;

		Action<float> onUpdate = (float factor) => {
			m_GuildInfo.scrollClipPanel.clipRange	= Vector4.Lerp(fromClipSize, toClipSize, factor);
			MoveXTo(m_GuildInfo.scrollObj.transform, Mathf.Lerp(fromX, toX, factor));
		};
		// Snaps to the end values in case the last update factor fell short of 1.
		Action onComplete = () => {
			m_GuildInfo.scrollClipPanel.clipRange	= toClipSize;
			MoveXTo(m_GuildInfo.scrollObj.transform, toX);
		};
		iTween.ValueTo( m_GuildInfo.root, iTween.Hash("from", 0F, "to", 1F, "onupdate", onUpdate, "oncomplete", onComplete, "time", 0.8F) );
	}
	private void TweenButton() {
		float fromX	= -960F;
		float toX	=    0F;
		int count	= m_GuildMenu.buttons.Count;

		Action<float> onUpdate = (float factor) => {
			// Each button moves in its own window [delay, time + delay] of the 0..1 factor, with
			// local progress (factor - delay) / time. With 5 buttons, time = 1.1; at factor 1,
			// button 0 is at 0.909 and button 4 (delay 0.4) is at 0.545. No button reaches local
			// progress 1, so onComplete snaps them all to 0.
			float time		= 1.5F - 0.1F * (count - 1);
			for(int i = 0; i < count; i++) {
				float delay	= 0.1F * i;
				if( factor <= time + delay && factor >= delay ) {
					MoveXTo(m_GuildMenu.buttons[i].transform, OverLerp(fromX, toX, PolarizaionFactor((factor - delay) / time)) );
				}
			}
		};
		Action onComplete = () => {
			m_GuildMenu.buttons.ForEach((UIButton b) => {
				MoveXTo(b.transform, 0F);
			});
		};
		iTween.ValueTo( m_GuildMenu.parent, iTween.Hash("from", 0F, "to", 1F, "onupdate", onUpdate, "oncomplete", onComplete, "time", 0.5F) );
	}
	/// <summary>
	/// Unclamped lerp: a factor above 1 overshoots past toV. For example, PolarizaionFactor(0.909)
	/// ≈ 1.019 gives about x = 18 for -960 → 0.
	/// </summary>
	private float OverLerp(float fromV, float toV, float factor) {
		return (1F - factor) * fromV + factor * toV;
	}
	/// <summary>
	/// Eases in to a peak of 1.02 at factor 8/9, then eases back to about 1.0004 at factor 1,
	/// giving a small overshoot and settle.
	/// </summary>
	private float PolarizaionFactor(float factor) {
		return 1.02F * Mathf.Sin((Mathf.PI * 9.0F * factor) / 16F);
	}
	/// <summary>
	/// Changes only local x and keeps y and z.
	/// </summary>
	private void MoveXTo(Transform target, float moveToX) {
		Vector3 pos = target.localPosition;
		pos.x = moveToX;
		target.localPosition = pos;
	}
	#endregion

	#region Open Other Scene
	/// <summary>
	/// m_GuildParent is set in Open, so this needs Open to have run.
	/// </summary>
	public void OpenDialogFromParent(Dialog.Type type, string title, string message, Action<Dialog.Result> onComplete = null) {
		m_GuildParent.OpenDialog(type, title, message, onComplete);
	}
	#endregion

	/// <summary>
	/// Keeps the stored request count and the manage badge in step; it needs m_ManageDialog from
	/// OpenComplete.
	/// </summary>
	public void SetApplicationBadgeNum(int num) {
		m_GuildInfoData.requestNum = num;
		m_ManageDialog.SetBadge(num);
	}
	public void NotifyGuildInfoChanged() {
		RefreshGuildInfo();
	}
	public void OpenPointRankPage() {
		Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Point, true);
	}
	public void OpenPointShop() {
		// The market is parented under the shared system GUI, not this page. Its menu is hidden
		// while open and restored in OnClose.
		var obj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_PopMarket")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		var marketObj = obj.GetComponent<UI_PopMarket>();
		marketObj.Open(CNMarketModel.MarketType.Score);
		marketObj.setIsHideMenu(true, true);
		marketObj.OnClose = (closeSuccess) => {
			marketObj.setIsHideMenu(false, false);
		};
	}
}
