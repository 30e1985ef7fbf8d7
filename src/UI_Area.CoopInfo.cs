/*
 * Drives the co-op party lobby panel, plus a check in DeckInfo that greys out the deck confirm
 * button when the current quest's restriction rejects the chosen deck. Open marks CoopManager as
 * co-op, draws the party slots from CoopManager.SlotList, starts the periodic room refresh,
 * subscribes to match and confirm events, and broadcasts the local status. Close undoes these
 * steps, and it cancels the room unless OnInvokeMatch has flagged that the match started. Host and
 * guest take different paths through OnButton, OnCancel and UpdateUIInfo, which all read and
 * change the local client status held by CoopManager. SetupDefaultPos must run before either slide
 * animation, since both tween to and from the positions it stores.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Timers;
using JsonFx.Json;
using UnityEngine;

public partial class UI_Area : UIController
{
	public partial class DeckInfo
	{
		/// <summary>
		/// クエスト挑戦対象チェック
		/// </summary>
		/// <param name="deckNo"></param>
		public void SetQuestRestricted(int deckNo)
		{
			// クエスト挑戦制限にかかるか
			bool restricted = false;
			// デッキ選択時はチェックする
			if (deckNo < Singleton<GlobalDataManager>.I.m_Player.decks.Count)
			{
				// プレイヤー選択中のデッキデータ
				DeckModel.Param deck = Singleton<GlobalDataManager>.I.m_Player.decks[deckNo];
				// 選択中クエストデータ
				QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
				// クエスト挑戦制限を持っているか
				if (quest.restrict != null)
				{
					// チェック
					if (quest.restrict.IsDeckRestricted(deck))
					{
						// Only reached when deckNo is below the player's deck count and the
						// current quest has a non-null restriction that rejects that deck. A
						// deckNo past the end (e.g. 5 with 3 decks) leaves the flag false, so the
						// button stays enabled.
						restricted = true;
					}
				}
			}
			// 制限にかかるか
			if (restricted)
			{
				// ラベルをグレー表示
				m_QuestRestrict.color = m_RestrictedLabelColor;
				// ラベルを点滅表示
				m_QuestRestrict.GetComponent<TweenAlpha>().enabled = true;
				// 選択ボタンを無効化
				m_ButtonOK.enabled = false;
				// ボタンのスプライトも表示を暗く
				m_SpriteButtonOK.color = Color.gray;
				// Both branches set the same five UI pieces, so calling this again for another
				// deck fully replaces the previous look rather than mixing the two states.
				m_SpriteButtonOKText.color = Color.gray;
				// スイープを非表示にする
				m_SpriteButtonOKSweep.gameObject.SetActive(false);
			}
			else
			{
				// ラベルをデフォルト色へ変更
				m_QuestRestrict.color = m_DefaultLabelColor;
				// 点滅アニメーションを止める
				m_QuestRestrict.GetComponent<TweenAlpha>().enabled = false;
				// 選択ボタンを有効化
				m_ButtonOK.enabled = true;
				// ボタンのスプライトも明るい表示へ戻す
				m_SpriteButtonOK.color = Color.white;
				// Undoes every change made by the restricted branch: colour, blinking tween,
				// button enable, sprite tints and sweep.
				m_SpriteButtonOKText.color = Color.white;
				// スイープを表示
				m_SpriteButtonOKSweep.gameObject.SetActive(true);
			}
		}
	}

	[Serializable]
	public partial class CoopInfo
	{
		#region Element

		public UIPanel m_QuestInfo;
		public GameObject m_QuestInfoWindow;
		public GameObject m_QuestInfoDetailWindow;
		public GameObject m_NormalSprite;
		public GameObject m_HardSprite;
		public GameObject m_NightMareSprite;
		UI_QuestListItem m_QuestListItem;					// The quest list item of selected quest.
		public UILabel m_QuestLabel;						// The quest title.
		public UILabel m_QuestTitle;						// The quest name.
		public UILabel m_QuestClearCondition;				// The quest clear text.
		public UILabel m_QuestClearConditionTitle;			// The quest condition title text.
		public UILabel m_QuestRestrict;						// Has restriction text.
		public List<UISprite> m_Crown;						// The crown list normal.
		public List<UISprite> m_CrownShine;					// The crown list shine.
		public List<UISprite> m_CrownDetail;				// The crown list detail normal.
		public List<UISprite> m_CrownDetailShaines;			// The crown list detail shine.
		public List<UILabel> m_LabelSubMissions;			// The sub mission texts.
		public GameObject m_LocationName;
		public GameObject m_BtnBack;
		public GameObject m_BtnOk;

		/// <summary>
		/// 選択端末情報ラベルの色(対象外)
		/// </summary>
		public Color m_RestrictedLabelColor;

		/// <summary>
		/// 選択端末情報ラベルの色(初期カラー)
		/// </summary>
		public Color m_DefaultLabelColor;

		/// <summary>
		/// Resting positions that the slide tweens return to or offset from. SetupDefaultPos fills
		/// the title and button ones.
		/// </summary>
		protected Vector3 m_LocationNamePos;
		protected Vector3 m_DeckPartsPos;
		protected Vector3 m_BtnBackPos;
		protected Vector3 m_BtnOkPos;

		/// <summary>
		/// AnimateToBackward uses the title and button Out ease types, and AnimateFromBackWard uses
		/// the In ones.
		/// </summary>
		public iTween.EaseType m_EaseTypeListItemOut;
		public iTween.EaseType m_EaseTypeTitleOut;
		public iTween.EaseType m_EaseTypeButtonOut;

		public iTween.EaseType m_EaseTypeListItemIn;
		public iTween.EaseType m_EaseTypeTitleIn;
		public iTween.EaseType m_EaseTypeButtonIn;

		public iTween.EaseType m_EaseTypeDeckIn;
		public iTween.EaseType m_EaseTypeDeckOut;

		/// <summary>
		/// Every duration is multiplied by timescale before use, so a stored value of 1.0 plays as
		/// 0.4 seconds.
		/// </summary>
		public float m_EaseTimeListItemOut;
		public float m_EaseTimeTitleOut;
		public float m_EaseTimeButtonOut;
		public float m_EaseTimeDeckOut;

		public float m_EaseTimeListItemIn;
		public float m_EaseTimeTitleIn;
		public float m_EaseTimeButtonIn;
		public float m_EaseTimeDeckIn;

		/// <summary>
		/// Doubled and used as the delay before the title slides out in AnimateToBackward.
		/// </summary>
		public float m_DelayTimeListItem;

		/// <summary>
		/// Offset distances. The title moves this far left of its resting position, and
		/// m_EaseButtonDown moves the buttons that far below theirs.
		/// </summary>
		public float m_EaseTitleLeft;
		public float m_EaseDeckRight;
		public float m_EaseDeckLeft;
		public float m_EaseListItemRight;
		public float m_EaseListItemLeft;
		public float m_EaseButtonDown;
		public float m_EaseBGDown;

		/// <summary>
		/// While true, AnimateToBackward skips its tweens and calls onComplete at once.
		/// </summary>
		private bool m_isShorcutAnimationBackward = true;

		/// <summary>
		/// Indexed in step with CoopManager.SlotList. RefreshRoomInfo and ChangeParty read
		/// SlotList[i] for every slot object, so SlotList needs at least this many entries.
		/// </summary>
		public UI_PortalPlayer[] partySlotObjects;

		public UILabel partyNumberLabel;
		public UISprite buttonYesSprite;
		public UISprite buttonNoSprite;
		public UISprite leaveSprite;
		public UISprite quitSprite;
		public UISprite hostSprite;
		public UISprite guestSprite;
		public GameObject buttonSweep;
		public UIButton decideButton;
		public UIButton inviteButton;
		public UIButton changeButton;
		public UIButton changeButtonRestricted;

		/// <summary>
		/// Set while a refresh-error dialog is open. The refresh callback may fire again before the
		/// user answers, and this flag keeps a second dialog from stacking. It is cleared when the
		/// dialog's handling finishes.
		/// </summary>
		private bool bShowRefreshRoomCallbackDialog;
		/// <summary>
		/// Set by OnInvokeMatch. Close reads it to keep the room, and IsCoop, alive once a match
		/// has begun.
		/// </summary>
		private bool isMatchStart;

		public UI_Area Owner;
		public UI_EmotionMenu emotionMenu;
		/// <summary>
		/// Scale applied to every tween time in this class.
		/// </summary>
		private float timescale = 0.4f;

		/// <summary>
		/// Backing integer for QuestDifficulty. The property casts the enum to and from this value.
		/// </summary>
		public int questDifficultyValue;
		[HideInInspector] public bool isEventQuests;

		/// <summary>
		/// Invoked by LeaveRoomMenu after the leave notice is sent, so the owner can take the
		/// screen out of the lobby.
		/// </summary>
		public Action OnLeaveRoom;

		private UI_PortalChatBase m_ChatBase;
		[SerializeField]
		private UI_PortalLeaderSkill m_UILeaderSkill;

		private UI_InviteToMulti inviteToMulti;
		/// <summary>
		/// Local offset under m_QuestInfo where the invite dialog is placed.
		/// </summary>
		private Vector3 inviteDialogLocalPosition = new Vector3(0,184,0);

		public AreaModel.Param.Difficulty QuestDifficulty
		{
			get { return (AreaModel.Param.Difficulty)questDifficultyValue; }
			set { questDifficultyValue = (int)value; }
		}

		#endregion
		#region Function
		/// <summary>
		/// Shows the summary window, hides the detail window and empties every slot. It then slides
		/// the title in from the left and, once that finishes, the two buttons up from below.
		/// onComplete runs when the OK button tween ends.
		/// </summary>
		public void AnimateFromBackWard(Action onComplete)
		{
			m_QuestInfoWindow.gameObject.SetActive(true);
			m_QuestInfoDetailWindow.gameObject.SetActive(false);

			// Init slots.
			for (int i = 0; i < this.partySlotObjects.Length; ++i)
			{
				// Each slot is reset to an empty public slot here, and later filled by a room
				// refresh.
				this.partySlotObjects[i].Open();
				this.partySlotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
			}

			// Start animation of button and title.
			m_BtnBack.transform.localPosition = m_BtnBackPos + (Vector3.down * m_EaseButtonDown);
			// Buttons start below their rest position. For example, a rest y of 100 with
			// m_EaseButtonDown 150 starts them at y -50.
			m_BtnOk.transform.localPosition = m_BtnOkPos + (Vector3.down * m_EaseButtonDown);

			// Passed as the title tween's oncomplete, so the buttons only start moving after the
			// title has landed.
			System.Action ease = delegate ()
			{
				iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", m_BtnBackPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn));
				iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash("position", m_BtnOkPos, "islocal", true, "time", m_EaseTimeButtonIn * timescale, "easetype", m_EaseTypeButtonIn, "oncomplete", onComplete));
			};

			m_LocationName.transform.localPosition = m_LocationNamePos + (Vector3.left * m_EaseTitleLeft);
			iTween.MoveTo(m_LocationName.gameObject, iTween.Hash("position", m_LocationNamePos, "islocal", true, "time", m_EaseTimeTitleIn * timescale, "easetype", m_EaseTypeTitleIn, "oncomplete", ease));
		}

		/// <summary>
		/// Reverse of AnimateFromBackWard: the title slides left and the buttons slide down.
		/// </summary>
		public void AnimateToBackward(Action onComplete)
		{
			if (m_isShorcutAnimationBackward)
			{
				onComplete();
				return;
			}

			Vector3 outPosTitle = m_LocationNamePos + (Vector3.left * m_EaseTitleLeft);
			Vector3 outPosButtonBack = m_BtnBackPos + (Vector3.down * m_EaseButtonDown);
			Vector3 outPosButtonOk = m_BtnOkPos + (Vector3.down * m_EaseButtonDown);

			// Only the title tween carries onComplete, and it starts after twice
			// m_DelayTimeListItem (0.1 gives 0.2 s). The caller therefore resumes when the title
			// is gone, while the button tweens start at once with no callback.
			iTween.MoveTo(m_LocationName.gameObject, iTween.Hash("delay", m_DelayTimeListItem * 2f, "position", outPosTitle, "islocal", true, "time", m_EaseTimeTitleOut * timescale, "easetype", m_EaseTypeTitleOut, "oncomplete", onComplete));
			iTween.MoveTo(m_BtnBack.gameObject, iTween.Hash("position", outPosButtonBack, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
			iTween.MoveTo(m_BtnOk.gameObject, iTween.Hash("position", outPosButtonOk, "islocal", true, "time", m_EaseTimeButtonOut * timescale, "easetype", m_EaseTypeButtonOut));
		}

		/// <summary>
		/// Each Open must be paired with Close, because Close removes the event handlers added
		/// here.
		/// </summary>
		public void Open()
		{
			Singleton<CoopManager>.I.IsCoop = true;
			// Slots are drawn from the current SlotList immediately, rather than waiting for the
			// first periodic refresh.
			this.RefreshRoomInfo();
			this.StartRefreshRoomInfo();

			// Reads RoomInfo.userLobby without a null check, so the room must already exist, e.g.
			// after CreateRoom succeeded.
			partyNumberLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;

			Singleton<CoopManager>.I.OnInvokeMatch += this.OnInvokeMatch;
			// Each emotion choice is broadcast to the room as a client action whose actionId is
			// the emotion's enum value.
			this.emotionMenu.EmotionCallBack = delegate(Refer.EmotionType emotionType)
			{
				// Send to server
				Coop_Model_ClientAction model = new Coop_Model_ClientAction();
				model.actionId = (int)emotionType;
				Singleton<CoopManager>.I.SendRoomPacketBroadcast(model, true, true);
			};
			// The leader skill panel is hidden while the emotion menu is open and shown again
			// after it closes.
			this.emotionMenu.m_OnPreOpen = delegate()
			{
				if (this.m_UILeaderSkill != null)
				{
					this.m_UILeaderSkill.gameObject.SetActive(false);
					this.m_UILeaderSkill.SetShow(false);
				}
			};
			this.emotionMenu.m_OnPostClose = delegate()
			{
				if (this.m_UILeaderSkill != null)
				{
					this.m_UILeaderSkill.gameObject.SetActive(true);
					this.m_UILeaderSkill.SetShow(true);
				}
			};
			// The bottom menu slides out here and is slid back in by Close.
			Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(1f);
			// Broadcasts the local status so the other members see this client's current state on
			// entry.
			SendClientStatus();
			Singleton<CoopManager>.I.OnConfirm += OnConfirm;

		}

		/// <summary>
		/// Tears down the chat view, slot objects and invite dialog, deletes this client's invite
		/// code, and unhooks the events. Unless a match started, it also cancels the room.
		/// </summary>
		public virtual void Close()
		{
			if (m_ChatBase != null)
			{
				m_ChatBase.gameObject.SetActive(false);
				Destroy(m_ChatBase.gameObject);
			}

			for (int i = 0 ; i < this.partySlotObjects.Length ; ++i)
            {
				this.partySlotObjects[i].Close();
            }
			if (null != inviteToMulti)
			{
				Destroy(inviteToMulti.gameObject);
				inviteToMulti = null;
			}
			Singleton<CoopManager>.I.DeleteInviteCodeMine();
			if (Singleton<CoopManager>.IsValid())
			{
				this.StopRefreshRoomInfo();
				Singleton<CoopManager>.I.OnInvokeMatch -= OnInvokeMatch;
				Singleton<CoopManager>.I.OnConfirm -= OnConfirm;
				// If cancelling the room fails, the game moves to the Fatal out-game scene.
				if (!isMatchStart)
				{
					Singleton<CoopManager>.I.IsCoop = false;
					Singleton<CoopManager>.I.CancelRoom((ret) =>
					{
						if (ret == false)
						{
							SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
				}
			}
			Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(1f);
		}

		/// <summary>
		/// Resets CoopManager, sets the Single2p game type and blocks input with the frontal
		/// collider and a wait dialog. Both are released in the server callback before onComplete
		/// receives the result.
		/// </summary>
		public virtual void CreateRoom(Action<bool> onComplete)
		{
			Singleton<CoopManager>.I.Clear();
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Single2p;
			int currentQuestIdForUi = Singleton<GlobalDataManager>.I.m_CurrentQuest.questId;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);
			Singleton<CoopManager>.I.CreateRoom(currentQuestIdForUi, (ret) =>
			{
				UI_WaitStatusDialog.CloseWaitStatusDialog();
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				onComplete(ret);
			}, this.Owner.m_IsEventMode);
		}

		/// <summary>
		/// The refresh is stopped here so that polling does not redraw or raise errors once the
		/// match is starting, and Close keeps the room.
		/// </summary>
		private void OnInvokeMatch()
		{
			Singleton<CoopManager>.I.StopRefreshRoomInfo();
			this.isMatchStart = true;
		}

		/// <summary>
		/// The host starts the match, while a guest marks itself ready. Rooms with
		/// createPartyVersion 1 or higher first confirm readiness and then prepare the match and
		/// show a waiting message. Older rooms start the match directly.
		/// </summary>
		public void OnButton()
		{
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				if (Singleton<CoopManager>.I.RoomInfo.userLobby.createPartyVersion >= 1)
				{
					CheckUsersReady(delegate()
					                {
						Singleton<CoopManager>.I.PrepareInvokeMatch();
						UI_WaitStatusDialog.ShowConfirmWaitingMessage();
					});
				}
				else
					Singleton<CoopManager>.I.InvokeMatchStart();
			}
			else
			{
				// The status is changed on CoopManager's own ClientInfo. RefreshRoomInfo then
				// redraws the buttons for READY before the new status is broadcast.
				CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
				// Set ClientStatus.READY.
				clientInfo.status = CoopManager.ClientStatus.READY;
				this.RefreshRoomInfo();
				this.SendClientStatus();
			}
		}

		/// <summary>
		/// Replaces any open invite dialog with a fresh one. Its close callback destroys it and
		/// clears the field.
		/// </summary>
		public void OpenInviteToMulti()
		{
			if(null != inviteToMulti)
			{
				Destroy(inviteToMulti.gameObject);
			}

			GameObject _obj = Instantiate(Resources.Load("UI/Prefabs/UI_InviteToMulti")) as GameObject;
			_obj.transform.parent = m_QuestInfo.transform;
			_obj.transform.localPosition = inviteDialogLocalPosition;
			// Reset after reparenting, so that the dialog uses the panel's scale.
			_obj.transform.localScale = Vector3.one;
			inviteToMulti = _obj.GetComponent<UI_InviteToMulti>();
			inviteToMulti.Open(
				()=>
				{
					Destroy(inviteToMulti.gameObject);
					inviteToMulti = null;
				});
		}

		/// <summary>
		/// The status goes out as an int broadcast to the room.
		/// </summary>
		private void SendClientStatus()
		{
			Coop_Model_ClientStatus model = new Coop_Model_ClientStatus();
			model.status = (int)Singleton<CoopManager>.I.GetLocalClientInfo().status;
			Singleton<CoopManager>.I.SendRoomPacketBroadcast(model, true, false);
		}

		/// <summary>
		/// Counts applied slots and those whose client is READY. With 3 applied and 2 ready, a
		/// Yes/No dialog asks before starting, and choosing No does nothing. When every applied
		/// slot is ready, or none are applied (0 &lt; 0 is false), onComplete runs at once.
		/// </summary>
		private void CheckUsersReady(Action onComplete)
		{
			var joinCount = Singleton<CoopManager>.I.SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED).Count();
			var readyCount = Singleton<CoopManager>.I.SlotList.Where(slot => slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo.status == CoopManager.ClientStatus.READY).Count();
			if (readyCount < joinCount)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
				                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_CONFIRM_READY_START),
				                                           (sel) =>
				                                           {
														   		if (sel == Dialog.Result.Yes)
														   		{
																	onComplete();
														   		}
				                                           }, false);
			}
			else
				onComplete();
		}

		/// <summary>
		/// On each refresh result, success redraws the slots. A dissolved room shows a warning,
		/// leaves the room and then runs LeaveRoomMenu. "Not applied" or "lobby not found" shows a
		/// disconnect warning and runs LeaveRoomMenu without calling LeaveRoom. Other errors are
		/// ignored.
		/// </summary>
		protected void StartRefreshRoomInfo()
		{
			Singleton<CoopManager>.I.StartRefreshRoomInfo((error) =>
			{
				switch (error)
				{
					case App.Network.Error.None:
						this.RefreshRoomInfo();
						break;
					case App.Network.Error.ERR_COOP_CANCEL_ALREADY:
						if (!this.bShowRefreshRoomCallbackDialog)
						{
							this.bShowRefreshRoomCallbackDialog = true;
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
							                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISSOLUTION),
							                                           (ret) =>
							{
								Singleton<CoopManager>.I.LeaveRoom(() =>
								{
									this.bShowRefreshRoomCallbackDialog = false;
									this.LeaveRoomMenu();
								});
							}, false);
						}
						break;
					case App.Network.Error.ERR_COOP_CHECK_NOT_APPLIED:
						if (!this.bShowRefreshRoomCallbackDialog)
						{
							this.bShowRefreshRoomCallbackDialog = true;
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
							                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT),
							                                           (ret) =>
							{
								this.bShowRefreshRoomCallbackDialog = false;
								this.LeaveRoomMenu();
							}, false);
						}
						break;
					case App.Network.Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
						if (!this.bShowRefreshRoomCallbackDialog)
						{
							this.bShowRefreshRoomCallbackDialog = true;
							Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
							                                           Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_WARNING_DISCONNECT),
							                                           (ret) =>
							{
								this.bShowRefreshRoomCallbackDialog = false;
								this.LeaveRoomMenu();
							}, false);
						}
						break;
				}
			}, 0f);
		}

		/// <summary>
		/// The null check lets this run during teardown.
		/// </summary>
		protected void StopRefreshRoomInfo()
		{
			if (Singleton<CoopManager>.I != null)
				Singleton<CoopManager>.I.StopRefreshRoomInfo();
		}

		/// <summary>
		/// Maps each SlotList entry onto its slot object. WAITING becomes an empty public slot and
		/// APPLIED shows that client. Any other status leaves the slot as it was. The buttons are
		/// then updated.
		/// </summary>
		protected void RefreshRoomInfo()
		{
			for (int i = 0; i < this.partySlotObjects.Length; ++i)
			{
				CoopManager.SlotInfo slotInfo = Singleton<CoopManager>.I.SlotList[i];
				switch (slotInfo.status)
				{
					case RoomModel.SlotInfo.Status.WAITING:
						// Set null.
						this.partySlotObjects[i].Setup(UI_PortalPlayer.Style.PublicSlot, null);
						break;
					case RoomModel.SlotInfo.Status.APPLIED:
					{
						// Set player info.
						CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.SlotList[i].clientInfo;
						this.partySlotObjects[i].Setup(UI_PortalPlayer.Style.Join, clientInfo);
					}
						break;
				}
			}

			this.UpdateUIInfo();
		}

		/// <summary>
		/// True only when the quest has a restriction whose main type is above NONE.
		/// </summary>
		private bool IsQuestRestrict()
		{
			QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
			if (quest.restrict != null && quest.restrict.MainType > QuestRestrict.RestrictMainType.NONE)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// The invite button is always re-enabled. Its visibility changes only when the lobby is
		/// known, and then follows whether an invite link exists.
		/// </summary>
		protected virtual void UpdateUIInfo()
		{
			{
				//    募集ボタンチェック
				UIButton it = this.inviteButton;
				this.inviteButton.collider.enabled = true;
				it.isEnabled = true;

				if(
					Singleton<CoopManager>.I.RoomInfo != null 
					&& Singleton<CoopManager>.I.RoomInfo.userLobby != null
					)
				{
					this.inviteButton.gameObject.SetActive(Singleton<CoopManager>.I.RoomInfo.userLobby.isExistInviteLink());
				}
			}

			// Host view. The decide button needs at least two applied slots, so a host alone
			// (count 1) cannot start.
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				this.leaveSprite.gameObject.SetActive(true);
				this.quitSprite.gameObject.SetActive(false);
				this.hostSprite.gameObject.SetActive(true);
				this.guestSprite.gameObject.SetActive(false);
				var joinCount = 0;
				foreach (var slot in Singleton<CoopManager>.I.SlotList)
				{
					if(slot.status == RoomModel.SlotInfo.Status.APPLIED)
					{
						++joinCount;
					}
				}
				this.decideButton.isEnabled = joinCount > 1;
				this.decideButton.collider.enabled = joinCount > 1;
				this.buttonSweep.SetActive(joinCount > 1);
				// A restricted quest swaps in changeButtonRestricted. That button stays enabled so
				// that pressing it reaches ChangeParty's warning dialog.
				if (!this.IsQuestRestrict())
				{
					this.changeButton.gameObject.SetActive(true);
					this.changeButtonRestricted.gameObject.SetActive(false);
					var it = this.changeButton;
					this.changeButton.collider.enabled = true;
					it.isEnabled = true;
				}
				else
				{
					this.changeButton.gameObject.SetActive(false);
					this.changeButtonRestricted.gameObject.SetActive(true);
					var it = this.changeButtonRestricted;
					this.changeButtonRestricted.collider.enabled = true;
					it.isEnabled = true;
				}
			}
			else
			{
				this.hostSprite.gameObject.SetActive(false);
				this.guestSprite.gameObject.SetActive(true);

				CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();
				//    状態変更ボタンチェック
				if (clientInfo.status == CoopManager.ClientStatus.READY)
				{
					// A ready guest gets the quit label, cannot press decide, and cannot open
					// either change button until OnCancel sets it back to WAIT.
					this.leaveSprite.gameObject.SetActive(false);
					this.quitSprite.gameObject.SetActive(true);
					this.decideButton.isEnabled = false;
					this.decideButton.collider.enabled = false;
					this.buttonSweep.SetActive(false);

					{
						var it = this.changeButton;
						this.changeButton.collider.enabled = false;
						it.isEnabled = false;
					}
					{
						var it = this.changeButtonRestricted;
						this.changeButtonRestricted.collider.enabled = false;
						it.isEnabled = false;
					}
				}
				else
				{
					// A guest who is not ready can mark ready and can change the party, subject to
					// the same restriction swap as the host.
					this.leaveSprite.gameObject.SetActive(true);
					this.quitSprite.gameObject.SetActive(false);
					this.decideButton.isEnabled = true;
					this.decideButton.collider.enabled = true;
					this.buttonSweep.SetActive(true);
					if (!this.IsQuestRestrict())
					{
						this.changeButton.gameObject.SetActive(true);
						this.changeButtonRestricted.gameObject.SetActive(false);
						var it = this.changeButton;
						this.changeButton.collider.enabled = true;
						it.isEnabled = true;
					}
					else
					{
						this.changeButton.gameObject.SetActive(false);
						this.changeButtonRestricted.gameObject.SetActive(true);
						var it = this.changeButtonRestricted;
						this.changeButtonRestricted.collider.enabled = true;
						it.isEnabled = true;
					}
				}
			}

			//ユニットのリーダースキル更新
			if (this.m_UILeaderSkill != null)
			{
				// The leader skill shown is the unit of slot 0's lobby player. The panel is hidden
				// whenever that chain is missing, and it is left unchanged when only the unit is
				// null.
				if(   Singleton<CoopManager>.IsValid()
				   && Singleton<CoopManager>.I.SlotList != null
				   && Singleton<CoopManager>.I.SlotList.Length > 0
				   && Singleton<CoopManager>.I.SlotList[0] != null
				   && Singleton<CoopManager>.I.SlotList[0].lobbyPlayer != null)
				{
					this.m_UILeaderSkill.gameObject.SetActive(true);
					UnitModel.Param unit = Singleton<CoopManager>.I.SlotList[0].lobbyPlayer.unit;
					if (unit != null)
						this.m_UILeaderSkill.Open(unit);
				}
				else
				{
					this.m_UILeaderSkill.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Hides the leader skill, notifies the server of the leave when GameCommunication exists,
		/// and hands the rest to OnLeaveRoom.
		/// </summary>
		private void LeaveRoomMenu()
		{
			// リーダースキル削除
			this.m_UILeaderSkill.gameObject.SetActive(false);
			// パーティからの退室の通知送信
			if (Singleton<GameCommunication>.IsValid())
				Singleton<GameCommunication>.I.LeaveCurrentCoopRoom();
			// ハンドラ登録している何かが退室処理を行う
			if (this.OnLeaveRoom != null)
			{
				this.OnLeaveRoom();
			}
		}

		/// <summary>
		/// needReturn tells the caller whether to leave the lobby screen. The host always returns
		/// and leaves the room from the previous screen.
		/// </summary>
		public void OnCancel(out bool needReturn)
		{
			// リーダースキル非表示
			this.m_UILeaderSkill.gameObject.SetActive(false);

			// NOTE: Roomオーナーが行うときは、戻る前の画面で退室処理を行う
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				needReturn = true;
			}
			else
			{
				CoopManager.ClientInfo clientInfo = Singleton<CoopManager>.I.GetLocalClientInfo();

				// A ready guest's first cancel only reverts it to WAIT and stays in the lobby. A
				// second cancel returns.
				if (clientInfo.status == CoopManager.ClientStatus.READY)
				{
					// Set undecided.
					clientInfo.status = CoopManager.ClientStatus.WAIT;
					this.RefreshRoomInfo();
					this.SendClientStatus();
					needReturn = false;
				}
				else
				{
					needReturn = true;
				}
			}
		}

		/// <summary>
		/// The title position is fixed, while the button positions are read from the current
		/// transforms. This must therefore run while the buttons are at rest, before any slide has
		/// moved them.
		/// </summary>
		public virtual void SetupDefaultPos()
		{
			this.m_LocationNamePos = new Vector3(-10f, 545f);
			this.m_BtnBackPos = this.m_BtnBack.transform.localPosition;
			this.m_BtnOkPos = this.m_BtnOk.transform.localPosition;
		}

		/// <summary>
		/// Only the host switches to the detail window. For a guest, this call does nothing.
		/// </summary>
		public virtual void ShowQuestDetail()
		{
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				this.m_QuestInfoWindow.gameObject.SetActive(false);
				this.m_QuestInfoDetailWindow.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Host-only counterpart of ShowQuestDetail that shows the summary window again.
		/// </summary>
		public virtual void ShowQuestInfo()
		{
			if (Singleton<CoopManager>.I.IsRoomOwner())
			{
				this.m_QuestInfoWindow.gameObject.SetActive(true);
				this.m_QuestInfoDetailWindow.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// A restricted quest only shows a warning. Otherwise polling is paused while the unit edit
		/// list is open, and it restarts when the list closes.
		/// </summary>
		public void ChangeParty()
		{
			// クエスト挑戦対象チェック
			if (IsQuestRestrict())
			{
				// この端末はクエスト挑戦不可
				// メッセージ表示
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_QUEST_RESTRICT_BUTTON_DISABLE), null, false);
				return;
			}
			this.StopRefreshRoomInfo();
			this.Owner.OpenUnitEditList(() =>
			{
				// Polling resumes first. Then every slot is redrawn with its existing style and
				// the current client info, and each present lobby player is set back to its idle
				// motion.
				this.StartRefreshRoomInfo();
				for (int i = 0; i < this.partySlotObjects.Length; ++i)
				{
					UI_PortalPlayer partySlotItem = this.partySlotObjects[i];
					CoopManager.SlotInfo slotInfo = Singleton<CoopManager>.I.SlotList[i];
					CoopManager.ClientInfo clientInfo = slotInfo.clientInfo;
					partySlotItem.Setup(partySlotItem.StyleType, clientInfo);

					if (slotInfo.lobbyPlayer != null)
						slotInfo.lobbyPlayer.PlayMotionIdle();
				}
			});
		}
		#endregion
	}
}
