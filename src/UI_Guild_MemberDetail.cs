/*
 * Shows a popup for one guild member or guild applicant, fills its labels from a FriendInfo, and
 * picks the buttons that appear from the viewer's own id and guild position. The buttons then send
 * guild server requests: follow, transfer leadership, leave, kick, and accept or reject an
 * application. Open stores the caller's callbacks and plays the open tween. If the popup is
 * already visible, Open closes it first and queues the reopen on m_CompleteHandle, which
 * OnCloseComplete runs once and then clears. Each request raises the common frontal collider while
 * it is in flight and lowers it on every outcome except a retry. Unhandled errors offer a retry or
 * leave for the fatal scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using App.Network;

public class UI_Guild_MemberDetail : FeatureBase
{
	public const string UI_PATH = "guild/UI_Guild_MemberDetail";

	#region SerializeField
	#pragma warning disable 0649

	/// <summary>
	/// Awake takes the first UITweener on this object as the open tween and the second as the close
	/// tween, so the order of the components here matters.
	/// </summary>
	[SerializeField]
	private GameObject							m_AnchorObject;

	[SerializeField]
	private GameObject							m_TopRoot;

	[SerializeField]
	private GameObject							m_BottomRoot;

	[SerializeField]
	private UIButton							m_FollowButton;

	[SerializeField]
	private UIButton							m_AgreeButton;

	[SerializeField]
	private UIButton							m_RefuseButton;

	[SerializeField]
	private UIButton							m_LeftButton;

	/// <summary>
	/// UpdateButton rewrites the sprite names and label sizes of all three bottom buttons for each
	/// role layout, so values set in the scene are overwritten on every open.
	/// </summary>
	[SerializeField]
	private UISprite							m_LeftButtonSprite;

	[SerializeField]
	private UISprite							m_LeftButtonTxt;

	[SerializeField]
	private UIButton							m_CenterButton;

	[SerializeField]
	private UISprite							m_CenterButtonSprite;

	[SerializeField]
	private UISprite							m_CenterButtonTxt;

	[SerializeField]
	private UIButton							m_RightButton;

	[SerializeField]
	private UISprite							m_RightButtonSprite;

	[SerializeField]
	private UISprite							m_RightButtonTxt;

	[SerializeField]
	private UILabel								m_LvLabel;

	[SerializeField]
	private UILabel								m_NameLabel;
	[SerializeField]
	private UILabel								m_LoginDataLabel;
	[SerializeField]
	private UILabel								m_SignLabel;

	[SerializeField]
	private UILabel								m_PowerLabel;

	[SerializeField]
	private GameObject							m_PowerObj;

	#pragma warning restore 0649
	#endregion

	/// <summary>
	/// Created from a prefab in Awake and reused for every member shown, and RefreshTopInfo refills
	/// it on each open.
	/// </summary>
	private UI_UnitListItem						m_UnitListItem;
	/// <summary>
	/// Set by Open and used by every guild action to open dialogs and adjust the parent's guild
	/// counters, so a button action before the first Open has no parent to use.
	/// </summary>
	private UI_Guild_HomePage					m_HomePageParent;
	/// <summary>
	/// Shown or hidden by Open's showCollider argument on every open.
	/// </summary>
	public GameObject							m_ColliderBg;

	private UITweener							m_TweenOpen;
	private UITweener							m_TweenClose;

	/// <summary>
	/// Bound to RefleshDrawCalls by its name as a string, so renaming that method silently breaks
	/// the binding without a compile error.
	/// </summary>
	private EventDelegate						m_OnCompleteOpen;

	/// <summary>
	/// Queued actions that OnCloseComplete runs once and then clears. Open and OpenChat append to
	/// it with +=, so several actions can be pending together and run in the order they were added.
	/// </summary>
	public System.Action						m_CompleteHandle;
	/// <summary>
	/// Result callbacks set on every Open (null when omitted). The quit and apply versions take a
	/// bool that tells a kick from a self-leave, or an accept from a reject.
	/// </summary>
	public System.Action<Error>					m_TransferComplete;
	public System.Action<bool, Error>			m_QuitComplete;
	public System.Action<bool, Error>			m_ApplyComplete;

	/// <summary>
	/// Assigned by UpdateButton to match the current layout and called by OnButton. A branch that
	/// hides a button does not clear its action, so an action from an earlier layout stays stored
	/// but cannot be reached.
	/// </summary>
	private System.Action 						m_LeftOnButton;
	private System.Action						m_CenterOnButton;
	private System.Action						m_RightOnButton;

	public enum UseType
	{
		Detail,
		Application
	};

	/// <summary>
	/// Set by Open before UpdateButton reads it. Application swaps the bottom row for the agree and
	/// refuse buttons.
	/// </summary>
	public UI_Guild_MemberDetail.UseType		m_UseType;
	/// <summary>
	/// Sent as requestId by both the accept and reject requests. Open does not change it, so it has
	/// to be assigned before the Yes or No button is pressed.
	/// </summary>
	public string								RequestApplyId = "0";

	/// <summary>
	/// The member currently shown. Follow, transfer and kick read its user id and masked name, and
	/// FollowFriend replaces it with the updated info.
	/// </summary>
	private FriendInfo							m_FriendInfo;

	private void Awake()
	{
		// Needs at least two UITweener components on the anchor; with fewer, indexing tweens[1]
		// throws.
		UITweener[] tweens			= m_AnchorObject.gameObject.GetComponents<UITweener>();
		m_TweenOpen					= tweens[0];
		m_TweenClose				= tweens[1];

		//Instance User Paramaters
		GameObject newObject			= Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
		// Parents the loaded unit item under the top area at 1.3 times scale and a fixed local
		// position. SetTouchEnable(false) keeps taps on the item from acting.
		newObject.transform.parent		= m_TopRoot.transform;
		newObject.transform.localScale	= Vector3.one*1.3f;
		newObject.transform.localPosition = new Vector3(-213,85,0);
		m_UnitListItem					= newObject.GetComponent<UI_UnitListItem>();
		m_UnitListItem.SetTouchEnable(false);
		Util.SetLayerInChildren(m_UnitListItem.transform, "SystemGUI");

		m_OnCompleteOpen				= new EventDelegate(this, "RefleshDrawCalls");

		name							= "Anchor (MemberDialog)";
	}

	/// <summary>
	/// When the popup is hidden, the open runs at once. When it is visible, Close starts the close
	/// tween, any iTween named "dialog" on the anchor is forced to finish, and the open action is
	/// queued. When OnCloseComplete then fires, it first runs the old onComplete and then this open
	/// action, which installs the new callbacks, including the new m_CompleteHandle.
	/// </summary>
	public void Open(FriendInfo info, UI_Guild_HomePage parent, UseType type, bool showCollider = false, int depth = 45, System.Action onComplete = null, System.Action<Error> onTransferComplete = null, System.Action<bool, Error> onQuitComplete = null, System.Action<bool, Error> onApplyComplete = null)
	{
		// The panel depth is applied at once, even when the rest of the open waits for the close
		// to finish.
		GetComponent<UIPanel>().depth = depth;

		System.Action dialogOpenAction = () =>
		{
			m_CompleteHandle = onComplete;
			m_TransferComplete = onTransferComplete;
			m_QuitComplete = onQuitComplete;
			m_ApplyComplete = onApplyComplete;
			m_ColliderBg.SetActive(showCollider);
		
			m_HomePageParent = parent;
			m_UseType = type;
			m_FriendInfo = info;

			if (type == UseType.Application)
			{
				name = "Anchor (MemberApplicationDialog)";
			}

			gameObject.SetActive(true);
			// Close disabled every button, so each open turns them back on before UpdateButton
			// applies the layout rules.
			m_FollowButton.collider.enabled = m_FollowButton.isEnabled = true;
			m_AgreeButton.collider.enabled = m_AgreeButton.isEnabled = true;
			m_RefuseButton.collider.enabled = m_RefuseButton.isEnabled = true;
			
			m_LeftButton.collider.enabled = m_LeftButton.isEnabled = true;
			m_CenterButton.collider.enabled = m_CenterButton.isEnabled = true;
			m_RightButton.collider.enabled = m_RightButton.isEnabled = true;

			// RefreshTopInfo and UpdateButton run after m_UseType and m_FriendInfo are stored,
			// because UpdateButton branches on m_UseType.
			RefreshTopInfo(info);
			UpdateButton(info);

			m_TweenOpen.enabled = true;
			// ResetToBeginning makes a reopen play the tween from its start, not from where a
			// previous play left it.
			m_TweenOpen.ResetToBeginning();
			m_TweenOpen.PlayForward();

			// The Contains check keeps repeated opens from adding the same delegate again, which
			// would otherwise refresh the panels once for each earlier open.
			if (!m_TweenOpen.onFinished.Contains(m_OnCompleteOpen))
			{
				m_TweenOpen.onFinished.Add(m_OnCompleteOpen);
			}
		};

		if (IsEnable())
		{
			Close();
			iTween.StopAndCompleteByName(m_AnchorObject.gameObject, "dialog");
			m_CompleteHandle += dialogOpenAction;
		}
		else
		{
			dialogOpenAction();
		}
	}

	/// <summary>
	/// Dispatches on the clicked object's name, so scene object names must match these strings
	/// exactly, including the lowercase "left", "center" and "right". Unmatched names do nothing.
	/// The three generic buttons do nothing until UpdateButton has assigned their actions.
	/// </summary>
	public void OnButton(GameObject obj)
	{
		switch(obj.name)
		{
			case "Button (Close)":
				Close();
				break;

			case "Button (Follow)":
				FollowFriend();
				break;

			case "Button (Yes)":
				AgreeApplyGuildRequest();
				break;

			case "Button (No)":
				RejectApplyGuildRequest();
				break;
			case "Button (left)":
				if (m_LeftOnButton != null)
					m_LeftOnButton();
				break;
			case "Button (center)":
				if (m_CenterOnButton != null)
					m_CenterOnButton();
				break;
			case "Button (right)":
				if (m_RightOnButton != null)
					m_RightOnButton();
				break;
		}
	}

	/// <summary>
	/// Hides the popup at once, with no close tween and without running m_CompleteHandle.
	/// </summary>
	public void Init()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Uses activeInHierarchy, so the result is also false when a parent object is inactive, even
	/// if this object itself is active.
	/// </summary>
	public bool IsEnable()
	{
		return this.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Runs when the open tween finishes. It collects each distinct UIPanel that currently draws
	/// one of the child widgets and refreshes each panel once. For example, five widgets spread
	/// over two panels lead to two refreshes. Widgets not yet assigned to a draw call are skipped.
	/// </summary>
	private void RefleshDrawCalls()
	{
		List<UIPanel> refleshPanels = new List<UIPanel>();
		
		// 何らかのWidgetを持っているPanelをリストアップ
		// Get panels in child.
		var children = GetComponentsInChildren<UIWidget>();
		foreach (var child in children)
		{
			if (child.drawCall == null)	continue;
			
			if (!refleshPanels.Contains(child.drawCall.panel))
			{
				refleshPanels.Add(child.drawCall.panel);
			}
		}
		
		// リフレッシュ
		// Refresh.
		foreach (var panel in refleshPanels)
		{
			panel.Update();
			panel.SetDirty();
			panel.Refresh();
		}
	}

	public void OnOpenComplete()
	{
	}

	/// <summary>
	/// Copies the delegate and nulls the field before invoking it, so a handler that sets or
	/// appends to m_CompleteHandle (Open's queued action does this) keeps the new value, and that
	/// value does not run in this pass.
	/// </summary>
	public void OnCloseComplete()
	{
		gameObject.SetActive(false);

		if (m_CompleteHandle != null)
		{
			System.Action handle	= m_CompleteHandle;
			m_CompleteHandle		= null;
			handle();
		}
	}

	/// <summary>
	/// Disables every button first so nothing can be pressed during the close tween. The object
	/// itself is deactivated later, in OnCloseComplete.
	/// </summary>
	public void Close()
	{
		m_FollowButton.collider.enabled = m_FollowButton.isEnabled = false;
		m_AgreeButton.collider.enabled = m_AgreeButton.isEnabled = false;
		m_RefuseButton.collider.enabled = m_RefuseButton.isEnabled = false;
		
		m_LeftButton.collider.enabled = m_LeftButton.isEnabled = false;
		m_CenterButton.collider.enabled = m_CenterButton.isEnabled = false;
		m_RightButton.collider.enabled = m_RightButton.isEnabled = false;

		m_TweenClose.enabled = true;
		m_TweenClose.ResetToBeginning();
		m_TweenClose.PlayForward();
	}

	/// <summary>
	/// When the member shown is the player, the login label shows the localized "just now" message
	/// in place of the server's lastLogin text.
	/// </summary>
	public void RefreshTopInfo(FriendInfo info)
	{
		m_UnitListItem.Open(info.Unit, UI_UnitListItem.ParamShowType.None, false, false);
		m_NameLabel.text = info.userInfo.GetMaskedName();
		m_LvLabel.text = info.userStatus.level.ToString();
		UnitModel.Param.SetPowerNum(m_PowerObj, false, info.Unit.PowerNum);
		m_LoginDataLabel.text = (info.userInfo.id == Singleton <GlobalDataManager>.I.m_Player.info.id) ? Singleton <MessageManager>.I.GetMessage(Message.Common_msg.GUILD_LOGIN_JUST_NOW) : info.userInfo.lastLogin;
		m_SignLabel.text = info.userInfo.comment;
	}

	/// <summary>
	/// First resets to a default state: bottom row shown, follow visible, side buttons at x = ±205,
	/// and all colliders on. It then chooses one of five layouts. Application shows agree and
	/// refuse only. Self as chairman gets leave on the left and manage on the right, at ±140. Self
	/// as a member gets a centred leave. Another member seen by the chairman gets transfer, chat
	/// and kick. Another member seen by a member gets chat only.
	/// </summary>
	public void UpdateButton(FriendInfo info)
	{
		m_AgreeButton.gameObject.SetActive(false);
		m_RefuseButton.gameObject.SetActive(false);
		m_FollowButton.gameObject.SetActive(true);
		m_BottomRoot.SetActive(true);
		m_LeftButton.transform.localPosition = new Vector3(-205,4,0);
		m_RightButton.transform.localPosition = new Vector3(205,4,0);
		// Follow can be pressed only for another user who is not already followed. After a
		// successful follow, following is true and this turns the button off.
		m_FollowButton.collider.enabled = m_FollowButton.isEnabled = (info.userInfo.id != Singleton<GlobalDataManager>.I.m_Player.info.id && !info.following);
		m_LeftButton.collider.enabled = m_LeftButton.isEnabled = true;
		m_CenterButton.collider.enabled = m_CenterButton.isEnabled = true;
		m_RightButton.collider.enabled = m_RightButton.isEnabled = true;
		// Re-enables the BoxColliders here because both chat layouts turn off the centre button's
		// collider, and that would otherwise carry over into the next layout.
		m_LeftButton.GetComponent<BoxCollider>().enabled = true;
		m_CenterButton.GetComponent<BoxCollider>().enabled = true;
		m_RightButton.GetComponent<BoxCollider>().enabled = true;
		if (m_UseType == UseType.Application)
		{
			m_BottomRoot.SetActive(false);
			m_AgreeButton.gameObject.SetActive(true);
			m_RefuseButton.gameObject.SetActive(true);
			m_FollowButton.gameObject.SetActive(false);
		}
		else if (Singleton<GlobalDataManager>.I.m_Player.info.id == info.userInfo.id)
		{
			if (Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.GuildPosition == GuildModel.Info.GUILD_POSITION.CHAIRMAN)
			{
				m_LeftButton.gameObject.SetActive(true);
				m_RightButton.gameObject.SetActive(true);
				m_CenterButton.gameObject.SetActive(false);
				// The self-as-chairman layout moves the two side buttons inward to ±140. The reset
				// at the top of the method restores ±205 for the other layouts.
				m_LeftButton.transform.localPosition = new Vector3(-140,4,0);
				m_LeftButtonSprite.spriteName = "btn_no";
				m_LeftButtonTxt.spriteName = "gu_button_word17";
				m_LeftButtonTxt.width = 127;
				m_LeftButtonTxt.height = 36;
				m_LeftOnButton = QuitGuild;
				m_RightButton.transform.localPosition = new Vector3(140,4,0);
				m_RightButtonSprite.spriteName = "btn_normal2";
				m_RightButtonTxt.spriteName = "gu_button_word5";
				m_RightButtonTxt.width = 125;
				m_RightButtonTxt.height = 35;
				m_RightOnButton = OpenMangeDialog;
			}
			else
			{
				m_LeftButton.gameObject.SetActive(false);
				m_RightButton.gameObject.SetActive(false);
				m_CenterButton.gameObject.SetActive(true);
				m_CenterButtonSprite.spriteName = "btn_no";
				m_CenterButtonTxt.spriteName = "gu_button_word17";
				m_CenterButtonTxt.width = 127;
				m_CenterButtonTxt.height = 36;
				m_CenterOnButton = QuitGuild;
			}
		}
		else
		{
			if (Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.GuildPosition == GuildModel.Info.GUILD_POSITION.CHAIRMAN)
			{
				m_LeftButton.gameObject.SetActive(true);
				m_RightButton.gameObject.SetActive(true);
				m_CenterButton.gameObject.SetActive(true);
				m_LeftButtonSprite.spriteName = "btn_normal2";
				m_LeftButtonTxt.spriteName = "gu_button_word15";
				m_LeftButtonTxt.width = 126;
				m_LeftButtonTxt.height = 35;
				m_LeftOnButton = TransferPosition;
				m_CenterButtonSprite.spriteName = "btn_common2_disable";
				m_CenterButtonTxt.spriteName = "gu_button_word14";
				m_CenterButtonTxt.width = 74;
				m_CenterButtonTxt.height = 35;
				m_CenterOnButton = OpenChat;
				// Chat is drawn with the disable sprite and its BoxCollider is off, so in this
				// layout the centre button takes no taps even though m_CenterOnButton is set to
				// OpenChat.
				m_CenterButton.GetComponent<BoxCollider>().enabled = false;
				m_RightButtonSprite.spriteName = "btn_no";
				m_RightButtonTxt.spriteName = "gu_button_word16";
				m_RightButtonTxt.width = 76;
				m_RightButtonTxt.height = 35;
				m_RightOnButton = ForceQuitGuild;
			}
			else
			{
				m_LeftButton.gameObject.SetActive(false);
				m_RightButton.gameObject.SetActive(false);
				m_CenterButton.gameObject.SetActive(true);
				m_CenterButtonSprite.spriteName = "btn_common2_disable";
				m_CenterButtonTxt.spriteName = "gu_button_word14";
				m_CenterButtonTxt.width = 74;
				m_CenterButtonTxt.height = 35;
				m_CenterOnButton = OpenChat;
				m_CenterButton.GetComponent<BoxCollider>().enabled = false;
			}
		}
	}

	#region _GUILD_SERVER
	/// <summary>
	/// On success, stores the returned info and rebuilds the buttons, which disables follow now
	/// that following is true.
	/// </summary>
	public void FollowFriend()
	{
		ExecFollow(m_FriendInfo, (FriendInfo ret) => {
			m_FriendInfo = ret;
			UpdateButton(ret);
		}
		);
	}

	/// <summary>
	/// Exec follow.
	/// フォロー処理を実行.
	/// </summary>
	protected void ExecFollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
	{
		// Raises the frontal collider for the whole request. A follow-limit error shows an OK
		// dialog, lowers the collider and does not call onComplete. Any other error offers a
		// retry, which calls this method again with the collider still raised, or else leaves for
		// the fatal scene. On success, the passed object's following flag is set and that same
		// object goes to onComplete.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		FriendFollowSendParam param = new FriendFollowSendParam();
		param.friendUserId = friendInfo.userInfo.id;

		Singleton<NetworkManager>.I.Request<FriendFollowSendParam, FriendFollowModel>(FriendFollowModel.URL, param, (ret) =>
		{
			Error error = ret.Error;
			// お気に入りがいっぱいの場合
			// When there are a lot of favorite.
			if (error == Error.ERR_FRIEND_FOLLOW_MAX || error == Error.ERR_FRIEND_FOLLOWER_MAX)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result res) => 
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;				
				});
				return;
			}

			if (error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					// もう一度実行する場合
					// If you run again.
					if (sel == Dialog.Result.Yes)
					{
						ExecFollow(friendInfo, onComplete);
					}
					else
					{
						// Go to fatal error. Exit!
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

			friendInfo.following = true;
			onComplete(friendInfo);
		}
		);
	}

	/// <summary>
	/// Exec Unfollow.
	/// フォロー解除処理を実行.
	/// </summary>
	protected void ExecUnfollow(FriendInfo friendInfo, Action<FriendInfo> onComplete)
	{
		// On success, or on ERR_FRIEND_UNFOLLOW_SET_DB_ERROR after its OK dialog, the member is
		// marked as not followed and onComplete runs. Other errors offer a retry or the fatal
		// scene, the same as ExecFollow.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		FriendUnfollowSendParam param = new FriendUnfollowSendParam();
		param.friendUserId = friendInfo.userInfo.id;

		Singleton<NetworkManager>.I.Request<FriendUnfollowSendParam, FriendUnfollowModel>(FriendUnfollowModel.URL, param, (ret) =>
		{
			// 解除できた
			// Release was possible.
			if (ret.Error == Error.None)
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				friendInfo.following = false;
				onComplete(friendInfo);
				return;
			}

			// 解除はできたが 、フォローしている友達リスト取得に失敗した場合
			// I released 、 when it failed to get friends list that follow.
			if (ret.Error == Error.ERR_FRIEND_UNFOLLOW_SET_DB_ERROR)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (Dialog.Result res) =>
				{
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					friendInfo.following = false;
					onComplete(friendInfo);
				});
				return;
			}

			if (ret.Error != Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
				{
					// もう一度実行する場合
					// If you run again.
					if (sel == Dialog.Result.Yes)
					{
						ExecUnfollow(friendInfo, onComplete);

					}
					else
					{
						// Go to fatal error. Exit!
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
		}
		);
	}
	#endregion

	public void OpenMangeDialog()
	{
		m_HomePageParent.OpenManageDialog();
	}

	/// <summary>
	/// Queues the chat opening behind the close. The IM board opens in private state only after
	/// OnCloseComplete, and the reconnect check runs only when a GameCommunication instance exists.
	/// </summary>
	public void OpenChat()
	{
		m_CompleteHandle += () => {
			if (Singleton<GameCommunication>.IsValid())
				Singleton<GameCommunication>.I.CheckAndReconnect();
			Singleton<OutGameManager>.I.IMBoard.Open(() => {
			},
			UI_IMBoard.STATE.PRIVATE);
		};
		Close();
	}

	/// <summary>
	/// Asks for confirmation with the member's masked name filled into the message. Only Yes sends
	/// the request; No just closes the confirmation.
	/// </summary>
	public void TransferPosition()
	{
		m_HomePageParent.OpenDialogFromParent(
			Dialog.Type.YesNo,
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_TRANSFER_TITLE),
			string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_TRANSFER_TEXT), m_FriendInfo.userInfo.GetMaskedName()),
			(Dialog.Result ret) =>
			{
				if (ret == Dialog.Result.Yes)
				{
					TransferPositionRequest();
				}
				// No ならダイアログを終了するだけ
				// To finish only dialog in No.
			}
		);
	}

	/// <summary>
	/// Posts the member's id as nextLeader. On success, the player's guild status is replaced by
	/// the server result and the parent's leaderUserId points to the member before
	/// TransferGuildComplete runs, so its UpdateButton sees the new status.
	/// ERR_GUILD_TARGET_NOT_EXIST shows a hint, then completes the same way without changing either
	/// value. Other errors retry or go to the fatal scene.
	/// </summary>
	protected void TransferPositionRequest()
	{
		GuildTransferPosModel.TransferPosRequestParam param = new GuildTransferPosModel.TransferPosRequestParam();
		param.nextLeader	= m_FriendInfo.userInfo.id;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

		Singleton<NetworkManager>.I.Request<GuildTransferPosModel.TransferPosRequestParam, GuildTransferPosModel>(
			"ajax/guild/retire",
			param,
			(GuildTransferPosModel ret) =>
			{
				switch (ret.Error)
				{
				case Error.None:
					// プレイヤーのギルド情報を更新
					// Update guild information on player.
					Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus	= ret.result;
					
					m_HomePageParent.m_GuildInfoData.userGuild.leaderUserId = m_FriendInfo.userInfo.id;
					
					TransferGuildComplete();
					// The caller's callback runs after the popup has started closing and before
					// the frontal collider is lowered.
					if (m_TransferComplete != null)	m_TransferComplete(ret.Error);

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					break;

				case Error.ERR_GUILD_TARGET_NOT_EXIST:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_TRANS_ERR_HINT),
						(Dialog.Result sel) => {
							TransferGuildComplete();
							if (m_TransferComplete != null)	m_TransferComplete(ret.Error);

							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
						},
						false
					);
					break;

				default:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					{
						// YESを押したら同じ処理を繰り返す
						// If you press YES, repeat the same process.
						if (sel == Dialog.Result.Yes)
						{
							TransferPositionRequest();
						}
						else
						{
							// 処理を行う前に表示していたColliderを解放
							// Release the collider that was displayed before doing anything.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							// Go to fatal error. Exit!
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	/// <summary>
	/// Only Yes in the confirmation sends the leave request.
	/// </summary>
	public void QuitGuild()
	{
		// ギルド脱退の実行確認
		// Ask whether it goes to leaving a guild.
		m_HomePageParent.OpenDialogFromParent(
			Dialog.Type.YesNo,
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_LEAVE_TITLE),
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_LEAVE_TEXT),
			(Dialog.Result ret) =>
			{
				// Yes で脱退する
				// It resigns in Yes.
				if (ret == Dialog.Result.Yes)
				{
					QuitGuildRequest();
				}
				// No ならダイアログを終了するだけ
				// To finish only dialog in No.
			}
		);
	}

	/// <summary>
	/// Sends no parameters. On success, the player's guild status is updated, and m_QuitComplete is
	/// called with force = false if it is set. If it is not set, QuitGuildComplete switches to the
	/// guild scene. ERR_GUILD_GUILD_NOT_EXIST first leaves the guild chat room, then shows a hint
	/// and completes the same way without updating the status.
	/// </summary>
	protected void QuitGuildRequest()
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

		// ギルド脱退リクエスト
		// Guild resignation request.
		Singleton<NetworkManager>.I.Request<QuitGuildModel>(
			"ajax/guild/quit",
			(QuitGuildModel ret) =>
			{
				switch (ret.Error)
				{
				case Error.None:
					// プレイヤーのギルド情報を更新
					// Update guild information on player.
					Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus	= ret.result;
					
					// ギルド脱退完了
					// Guild resignation completed.
					if (m_QuitComplete != null)
					{
						m_QuitComplete(false, ret.Error);
					}
					else
					{
						QuitGuildComplete(false);
					}

					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					Close();
					break;

				case Error.ERR_GUILD_GUILD_NOT_EXIST:
					// Leaves the guild room right away, before the player has acknowledged the
					// hint dialog.
					Singleton<GameCommunication>.I.LeaveGuildRoom();
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_KICK_OUT_HINT),
						(Dialog.Result sel) => {
							if (m_QuitComplete != null)
							{
								m_QuitComplete(false, ret.Error);
							}
							else
							{
								QuitGuildComplete(false);
							}
							
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							Close();
						},
						false
						);
					break;

				default:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					{
						// YESを押したら同じ処理を繰り返す
						// If you press YES, repeat the same process.
						if (sel == Dialog.Result.Yes)
						{
							QuitGuildRequest();
						}
						else
						{
							// 処理を行う前に表示していたColliderを解放
							// Release the collider that was displayed before doing anything.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							// Go to fatal error. Exit!
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}
	
	/// <summary>
	/// Confirms the kick with the member's masked name; only Yes sends the request.
	/// </summary>
	public void ForceQuitGuild()
	{
		m_HomePageParent.OpenDialogFromParent(
			Dialog.Type.YesNo,
			Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_KICK_TITLE),
			string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_KICK_TEXT), m_FriendInfo.userInfo.GetMaskedName()),
			(Dialog.Result ret) =>
			{
				if (ret == Dialog.Result.Yes)
				{
					ForceQuitGuildRequest();
				}
				// No ならダイアログを終了するだけ
				// To finish only dialog in No.
			}
		);
	}

	/// <summary>
	/// Posts the member's id for a kick. On success, the parent's currentMember drops by one,
	/// clamped at zero (for example 0 becomes -1, then 0). ERR_GUILD_TARGET_NOT_EXIST reuses the
	/// transfer hint message and completes without the decrement. Both paths pass force = true, and
	/// QuitGuildComplete does nothing for that value.
	/// </summary>
	protected void ForceQuitGuildRequest()
	{
		ForceQuitGuildModel.QuitRequestParam param = new ForceQuitGuildModel.QuitRequestParam();
		param.userId = m_FriendInfo.userInfo.id;
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		
		// ギルド脱退リクエスト
		// Guild resignation request.
		Singleton<NetworkManager>.I.Request<ForceQuitGuildModel.QuitRequestParam, ForceQuitGuildModel>(
			"ajax/guild/kick",
			param,
			(ForceQuitGuildModel ret) =>
			{
				switch (ret.Error)
				{
				case Error.None:
					// ギルド情報を更新
					// Update guild information.
					m_HomePageParent.m_GuildInfoData.userGuild.currentMember--;
					m_HomePageParent.m_GuildInfoData.userGuild.currentMember = Mathf.Max(0,m_HomePageParent.m_GuildInfoData.userGuild.currentMember);
					
					// ギルド脱退完了
					// Guild resignation completed.
					if (m_QuitComplete != null)
					{
						m_QuitComplete(true, ret.Error);
					}
					else
					{
						QuitGuildComplete(true);
					}
					
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					Close();
					break;
					
				case Error.ERR_GUILD_TARGET_NOT_EXIST:
					Singleton<UIManager>.I.CommonUI.OpenDialog(
						Dialog.Type.OK,
						Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_TRANS_ERR_HINT),
						(Dialog.Result sel) => {
							if (m_QuitComplete != null)
							{
								m_QuitComplete(true, ret.Error);
							}
							else
							{
								QuitGuildComplete(true);
							}
							
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							Close();
						},
						false
						);
					break;
					
				default:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                                 {
						// YESを押したら同じ処理を繰り返す
						// If you press YES, repeat the same process.
						if (sel == Dialog.Result.Yes)
						{
							ForceQuitGuildRequest();
						}
						else
						{
							// 処理を行う前に表示していたColliderを解放
							// Release the collider that was displayed before doing anything.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							// Go to fatal error. Exit!
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
		
	}
	
	/// <summary>
	/// Accepts the application identified by RequestApplyId. On success, requestNum drops by one
	/// (clamped at zero) and currentMember rises by one, with no upper clamp. Already-in-guild and
	/// not-applied errors show a message, then lower only requestNum. All three of these cases call
	/// m_ApplyComplete with true plus the error, so the caller can tell them apart.
	/// </summary>
	public void AgreeApplyGuildRequest()
	{
		AgreeApplyGuildModel.AgreeRequestParam param = new AgreeApplyGuildModel.AgreeRequestParam();
		param.requestId = RequestApplyId;
		
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		
		// ギルド参加に同意リクエスト
		// Guild participation agrees to request.
		Singleton<NetworkManager>.I.Request<AgreeApplyGuildModel.AgreeRequestParam, AgreeApplyGuildModel>(
			"ajax/guild/accept",
			param,
			(AgreeApplyGuildModel ret) =>
			{
				switch (ret.Error)
				{
				case Error.None:
					
					// ギルド情報を更新
					// Update guild information.
					m_HomePageParent.m_GuildInfoData.requestNum--;
					m_HomePageParent.m_GuildInfoData.requestNum = Mathf.Max(0, 
					                                                        m_HomePageParent.m_GuildInfoData.requestNum);
					m_HomePageParent.m_GuildInfoData.userGuild.currentMember++;
					
					if (m_ApplyComplete != null)
					{
						m_ApplyComplete(true, ret.Error);
					}
					
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					Close();
					break;

				case Error.ERR_GUILD_ALREADY_IN_GUILD:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ACCEPT_FAIL_OTHER_GUILD_TEXT), (Dialog.Result sel) =>
					                                                 {
						m_HomePageParent.m_GuildInfoData.requestNum--;
						m_HomePageParent.m_GuildInfoData.requestNum = Mathf.Max(0, 
						                                                        m_HomePageParent.m_GuildInfoData.requestNum);
						if (m_ApplyComplete != null)
						{
							m_ApplyComplete(true, ret.Error);
						}

						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
						Close();
					},
						false
						);
					break;

				case Error.ERR_GUILD_NOT_APPLIED:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_APPLY_EXPIRE), (Dialog.Result sel) =>
					                                                 {
						m_HomePageParent.m_GuildInfoData.requestNum--;
						m_HomePageParent.m_GuildInfoData.requestNum = Mathf.Max(0, 
						                                                        m_HomePageParent.m_GuildInfoData.requestNum);
						if (m_ApplyComplete != null)
						{
							m_ApplyComplete(true, ret.Error);
						}

						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
						Close();
					},
						false
						);
					break;

				default:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					{
						// YESを押したら同じ処理を繰り返す
						// If you press YES, repeat the same process.
						if (sel == Dialog.Result.Yes)
						{
							AgreeApplyGuildRequest();
						}
						else
						{
							// 処理を行う前に表示していたColliderを解放
							// Release the collider that was displayed before doing anything.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							// Go to fatal error. Exit!
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}
	
	/// <summary>
	/// Mirrors AgreeApplyGuildRequest for a rejection. requestNum is lowered (clamped at zero) on
	/// success and on both handled errors, currentMember is never changed, and m_ApplyComplete
	/// receives false.
	/// </summary>
	public void RejectApplyGuildRequest()
	{
		RejectApplyGuildModel.RejectRequestParam param = new RejectApplyGuildModel.RejectRequestParam();
		param.requestId = RequestApplyId;

		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		
		// ギルド参加を拒否リクエスト
		// Guild participation refusal request.
		Singleton<NetworkManager>.I.Request<RejectApplyGuildModel.RejectRequestParam, RejectApplyGuildModel>(
			"ajax/guild/reject",
			param,
			(RejectApplyGuildModel ret) =>
			{
				switch (ret.Error)
				{
				case Error.None:
					// ギルド情報を更新
					// Update guild information.
					m_HomePageParent.m_GuildInfoData.requestNum--;
					m_HomePageParent.m_GuildInfoData.requestNum = Mathf.Max(0, 
					                                                        m_HomePageParent.m_GuildInfoData.requestNum);
					
					if (m_ApplyComplete != null)
					{
						m_ApplyComplete(false, ret.Error);
					}
					
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
					Close();
					break;
					
				case Error.ERR_GUILD_ALREADY_IN_GUILD:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_ACCEPT_FAIL_OTHER_GUILD_TEXT), (Dialog.Result sel) =>
					                                                 {
						m_HomePageParent.m_GuildInfoData.requestNum--;
						m_HomePageParent.m_GuildInfoData.requestNum = Mathf.Max(0, 
						                                                        m_HomePageParent.m_GuildInfoData.requestNum);
						if (m_ApplyComplete != null)
						{
							m_ApplyComplete(false, ret.Error);
						}

						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
						Close();
					},
					false
				);
					break;
					
				case Error.ERR_GUILD_NOT_APPLIED:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GUILD_APPLY_EXPIRE), (Dialog.Result sel) =>
					                                                 {
						m_HomePageParent.m_GuildInfoData.requestNum--;
						m_HomePageParent.m_GuildInfoData.requestNum = Mathf.Max(0, 
						                                                        m_HomePageParent.m_GuildInfoData.requestNum);
						if (m_ApplyComplete != null)
						{
							m_ApplyComplete(false, ret.Error);
						}

						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
						Close();
					},
					false
				);
					break;
					
				default:
					// ダイアログ表示
					// Dialog display.
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) =>
					                                                 {
						// YESを押したら同じ処理を繰り返す
						// If you press YES, repeat the same process.
						if (sel == Dialog.Result.Yes)
						{
							RejectApplyGuildRequest();
						}
						else
						{
							// 処理を行う前に表示していたColliderを解放
							// Release the collider that was displayed before doing anything.
							Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
							Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;
							// Go to fatal error. Exit!
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			});
	}

	#region _RESULT
	/// <summary>
	/// Rebuilds the buttons from the updated player status, has the parent refresh its guild view,
	/// and closes last.
	/// </summary>
	protected void TransferGuildComplete()
	{
		UpdateButton(m_FriendInfo);
		m_HomePageParent.RefreshGuildInfo();
		Close();
	}

	/// <summary>
	/// Called when QuitGuild completed.
	/// </summary>
	protected void QuitGuildComplete(bool force)
	{
		// A kick (force = true) does nothing here. A self-leave switches to the guild list scene.
		if (force)
		{
		}
		else
		{
			// ギルドリストへ遷移..
			// Transition to guild List
			SceneManager.ChangeOutGame(OutGameManager.Scene.Guild);
		}
	}
	#endregion
}
