/*
 * Drives a cooperative-session chat panel. Each frame it polls a shared message list and turns new
 * room messages into speech bubbles placed by player slot and into entries in a scrolling history
 * log. It also sends text, emotion and voice messages to the cooperative room. Update mirrors
 * voice-recording state onto the microphone widgets, hides the panel while a reference object is
 * inactive, swaps the send, sound and face buttons as text is typed, and shifts the layout while
 * the emotion list is open. InitializeChatRoom resets the consumed-message counter and clears
 * bubbles and log entries, so it must run before UpdateSlotPosition fills the bubble positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using gotye;

public class UI_PortalChatBase : MonoBehaviour {
	[SerializeField] private UIInput m_TextInput;
	[SerializeField] private GameObject m_DetailPage;
	[SerializeField] private GameObject m_SimplePage;
	[SerializeField] private GameObject m_BubblePage;
	[SerializeField] private GameObject m_ButtonSound;
	[SerializeField] private GameObject m_TalkPage;

	[SerializeField] private GameObject m_BubbleOn;
	[SerializeField] private GameObject m_BubbleOff;
	[SerializeField] private UIPanel m_MessagePanel;
	[SerializeField] private GameObject m_TalkImageDetail;
	[SerializeField] private GameObject m_TalkImageSimple;
	[SerializeField] private UILabel m_RoomLabel;
    [SerializeField] private GameObject m_ButtonFace;
	[SerializeField] private GameObject m_ButtonSend;

	[SerializeField] private GameObject m_BottomAnchor;
	[SerializeField] private GameObject m_BasicContainer;
	[SerializeField] private GameObject m_LeftObject;
	[SerializeField] private GameObject m_RightObject;

	[SerializeField] private UIButton m_ButtonExtra;
	[SerializeField] private UISprite m_ButtonExtraSprite;
	[SerializeField] private GameObject m_ExtraMenu;
	[SerializeField] private GameObject m_ButtonShadeLeft;
	[SerializeField] private GameObject m_ButtonShadeRight;

	[SerializeField] private UIButton m_ButtonPressTalk;
	[SerializeField] private UISprite m_MicSpriteDetail;
	[SerializeField] private UISprite m_MicSpriteSimple;
	[SerializeField] private GameObject m_MicHoldSimple;
	[SerializeField] private GameObject m_MicHoldDetail;
	[SerializeField] private List<UISprite> m_MicBarListSimple = new List<UISprite>();
	[SerializeField] private List<UISprite> m_MicBarListDetail = new List<UISprite>();

    /// <summary>
    /// True while the compact page is shown and the detail (history) page is hidden;
    /// SwitchSimpleDetail flips it.
    /// </summary>
    private bool m_SimplePageActivated = true;
	private bool m_DispExtraMenu = false;
	private bool m_DispTalkBubbles = true;
	private bool m_DispTalkPage = false;

	private List<UI_ChatBubble> m_BubbleList = new List<UI_ChatBubble>();
	private List<UI_IMMessage> m_MessageList = new List<UI_IMMessage>();
	private List<Vector3> m_BubblePositionList = new List<Vector3>();

	/// <summary>
	/// Caches the reference object's last seen activeSelf, so Update repositions the panel only
	/// when that state changes.
	/// </summary>
	private bool m_DispChatInView = true;
	/// <summary>
	/// Cap on history entries; CheckHistoryMessageOverLimit destroys the oldest entries beyond it.
	/// </summary>
	private int m_MessageHistLimit = 100;
	
	private UI_IMEmotionList m_EmotionList;

	private GameObject m_ActiveRefObject;
	private GameObject m_CoverObjectLeft;
	private GameObject m_CoverObjectRight;

	static private float m_ChatColumnHeight = 160.0f;
	/// <summary>
	/// Static, so all instances share it. Nothing here resets it, so it keeps its value across
	/// rooms. It starts at y = 270 - 2 * 160 = -50, and each log entry lowers it by 160.
	/// </summary>
	static private Vector3 m_LatestLocalPos = Vector3.up * 270.0f + Vector3.down * m_ChatColumnHeight * 2;

	/// <summary>
	/// Count of entries from the shared coop message list already turned into bubbles and log
	/// entries; SyncChatMessage handles only entries past this count.
	/// </summary>
	private int m_MessageTotalCount = 0;

	/// <summary>
	/// Creates the emotion picker under the bottom anchor and registers SendEmotionMessage as its
	/// selection callback. The parent is set first so that the scale and position are local to the
	/// anchor.
	/// </summary>
	void Awake() {
		if (m_EmotionList == null) {
			GameObject emotionList = Instantiate(
				Resources.Load( "Resources_CN/UI/Prefabs/IM/UI_IMEmotionList" )) as GameObject;

			emotionList.transform.parent = m_BottomAnchor.transform;
			emotionList.transform.localScale = Vector3.one;
			emotionList.transform.localPosition = Vector3.zero;
			m_EmotionList = emotionList.GetComponent<UI_IMEmotionList>();
			m_EmotionList.Open(SendEmotionMessage);
		}
	}

	/// <summary>
	/// Phase of the microphone bar flashing; it advances by deltaAlpha on each FlashTalkBarList
	/// tick.
	/// </summary>
	float basicAlpha = 0.4f;
	float deltaAlpha = 0.2f;
	/// <summary>
	/// Runs every 0.2 s through InvokeRepeating while a voice message is sending. Bar i gets alpha
	/// basicAlpha + 0.2 * i, and 1 is subtracted once it passes 1. With basicAlpha 0.4, four bars
	/// get 0.4, 0.6, 0.8 and 1.0, and the next tick starts at 0.6.
	/// </summary>
	public void FlashTalkBarList() {
		int index = 0;
		foreach (UISprite sprite in m_MicBarListSimple) {
			float curAlpha = basicAlpha + deltaAlpha * index;
			sprite.alpha = curAlpha > 1.0f ? curAlpha - 1.0f : curAlpha;
			index++;
		}

		index = 0;
		foreach (UISprite sprite in m_MicBarListDetail) {
			float curAlpha = basicAlpha + deltaAlpha * index;
			sprite.alpha = curAlpha > 1.0f ? curAlpha - 1.0f : curAlpha;
			index++;
		}
		
		basicAlpha += deltaAlpha;
		if (basicAlpha > 1.0f) { basicAlpha = 0.4f; }
	}

	/// <summary>
	/// The green tint marks the recording widgets as already switched to the sending state, so bar
	/// setup and the flashing restart happen only once per recording. CancelInvoke comes before
	/// InvokeRepeating so that two schedules never run together.
	/// </summary>
	void CheckGameCommunicateRelated() {
		if (Singleton<GameCommunication>.IsValid()) {
			if (Singleton<GameCommunication>.I.GetAudioMessageSending()) {
				if (m_MicSpriteSimple.color != Color.green) {
					m_MicHoldSimple.SetActive(false);
					m_MicSpriteSimple.color = Color.green;
					foreach (UISprite sprite in m_MicBarListSimple) { sprite.gameObject.SetActive(true); }
					basicAlpha = 0.4f;
					CancelInvoke("FlashTalkBarList");
					InvokeRepeating("FlashTalkBarList", 0.0f, 0.2f);
				}
				if (m_MicSpriteDetail.color != Color.green) {
					m_MicHoldDetail.SetActive(false);
					m_MicSpriteDetail.color = Color.green;
					foreach (UISprite sprite in m_MicBarListDetail) { sprite.gameObject.SetActive(true); }
					basicAlpha = 0.4f;
					CancelInvoke("FlashTalkBarList");
					InvokeRepeating("FlashTalkBarList", 0.0f, 0.2f);
				}
			}

			// Once the voice message has been sent, the same cleanup as a button release runs. The
			// audio state is then reset so this branch fires once.
			if (Singleton<GameCommunication>.I.GetAudioMessageSent()) {
				OnReleaseTalk();
				Singleton<GameCommunication>.I.ResetAudioState();
				// Deactivating and reactivating the press-talk button makes its disable and enable
				// handling run again.
				m_ButtonPressTalk.gameObject.SetActive(false);
				m_ButtonPressTalk.gameObject.SetActive(true);
			}
		}
	}

	bool m_EmotionListMoved = false;
	/// <summary>
	/// While in coop, places the bottom container at y -370 when the emotion list sits at local
	/// zero (closed), and at -266 (-370 + 104) when it is open. m_EmotionListMoved makes the
	/// message panel shift by 94 (single 2p) or 40 (other modes) only once per open or close, so
	/// the offset never builds up across frames.
	/// </summary>
	void CheckEmotionListMove() {
		// チャットパネルの位置調整
		if (m_EmotionList != null && Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			Vector3 basicPos = new Vector3(0.0f, -370.0f, 0);
			Vector3 movedPos = basicPos;
			movedPos.y += 100 + 4;

			// 表情一覧が開いていない時
			if (m_EmotionList.gameObject.transform.localPosition.Equals(Vector3.zero)) {
				// 表情一覧が閉じた直後
				m_BasicContainer.transform.localPosition = basicPos;

				if (m_EmotionListMoved) {
					Vector3 tmpPos = m_MessagePanel.gameObject.transform.localPosition;
					if (Singleton<CoopManager>.I.IsGTSingle2p) {
						tmpPos.y -= 94;
					}
					else {
						tmpPos.y -= 40;
					}
					m_MessagePanel.gameObject.transform.localPosition = tmpPos;
					m_EmotionListMoved = false;
				}
			}
			// 表情一覧が開いている時
			else {
				m_BasicContainer.transform.localPosition = movedPos;

				if (!m_EmotionListMoved) {
					Vector3 tmpPos = m_MessagePanel.gameObject.transform.localPosition;
					if (Singleton<CoopManager>.I.IsGTSingle2p) {
						tmpPos.y += 94;
					}
					else {
						tmpPos.y += 40;
					}
					m_MessagePanel.gameObject.transform.localPosition = tmpPos;
					m_EmotionListMoved = true;
				}
			}
		}
	}

	public void Update() {
		CheckGameCommunicateRelated();

		// The panel is hidden by moving it 1440 units down rather than deactivating it, so Update
		// keeps running and can bring it back. The shade objects return here while the panel is
		// out of view.
		if (m_ActiveRefObject != null && m_DispChatInView != m_ActiveRefObject.activeSelf) {
			m_DispChatInView = m_ActiveRefObject.activeSelf;
			if (m_DispChatInView) {
				gameObject.transform.localPosition = Vector3.zero;
			}
			else {
				gameObject.transform.localPosition = Vector3.down * 1440;
				ResetShadeObjects();
			}
		}

		if (m_TextInput != null) {
			if (m_TextInput.value != null) {
				bool isMessageEnable = m_TextInput.value.Length > 0;
				m_ButtonSend.gameObject.SetActive(isMessageEnable);

				// While the talk page is open, SwitchDisplayTalkPage owns the sound button, so
				// typed text must not re-show it.
				if (!m_DispTalkPage) {
					m_ButtonSound.gameObject.SetActive(!isMessageEnable);
				}
                m_ButtonFace.gameObject.SetActive(!isMessageEnable);
            }
		}

		CheckEmotionListMove();
		SyncChatMessage();

		// Countdown that scrolls the log once it reaches 1, and only while the detail page is
		// shown. AddTalkMessageOnList sets it to 1 during SyncChatMessage, so the scroll happens
		// in the same Update. SwitchSimpleDetail sets 4, which delays the scroll to the fourth
		// detail-page frame, after the layout has settled.
		if ((m_UpdatedDisplayDetailCount > 0) && !m_SimplePageActivated) {
			if (m_UpdatedDisplayDetailCount == 1) {
				SetDisplayLatestMessage(m_MessagePanel.gameObject);
			}
			--m_UpdatedDisplayDetailCount;
		}
	}

	/// <summary>
	/// Handles only the new tail of the shared list. With 3 messages already consumed and a list of
	/// 5, the first three are skipped, entries 4 and 5 go to UpdateTalkMessage, and the count
	/// becomes 5. When the singleton is invalid, updateCount stays 0 and the early return runs
	/// before the list is read.
	/// </summary>
	public void SyncChatMessage() {
		int updateCount = 0;
		if (Singleton<GameCommunication>.IsValid()) {
			updateCount = Singleton<GameCommunication>.I.GetCoopMessageList().Count;
		}

		int refreshedCount = 0;
		if (updateCount <= m_MessageTotalCount) {
			return;
		}

		foreach(GotyeMessage info in Singleton<GameCommunication>.I.GetCoopMessageList()) {
			refreshedCount++;
			if (refreshedCount <= m_MessageTotalCount) {
				continue;
			}

			UpdateTalkMessage(info);
		}

		m_MessageTotalCount = updateCount;
	}

	/// <summary>
	/// Detaches the message callback from the shared singleton. The emotion list was instantiated
	/// separately in Awake, so it is destroyed explicitly here.
	/// </summary>
	public void OnDestroy() {
		Singleton<GameCommunication>.I.updateMessageInfo = null;

		if (m_EmotionList != null) {
			Destroy(m_EmotionList.gameObject);
		}
	}

	/// <summary>
	/// Exceptions from the room calls are caught, so the UI reset below always proceeds. The
	/// consumed count becomes 0 only when clearing the list succeeds.
	/// </summary>
	public void InitializeChatRoom(GameObject activeRefObj = null) {
		try {
			Singleton<GameCommunication>.I.GetCooperateRoom();
			Singleton<GameCommunication>.I.ClearCoopMessageList();
			m_MessageTotalCount = 0;
		}
		catch (Exception ex) {
			ex.ToString();
		}

		m_ActiveRefObject = activeRefObj;

		UpdateCooperateInfo();
		InitPagesVisibleState();

		// Bubble slot positions are emptied, so UpdateSlotPosition must be called again or new
		// bubbles appear at the origin.
		m_BubblePositionList.Clear();
		foreach (UI_ChatBubble message in m_BubbleList) {
			message.gameObject.SetActive(false);
			Destroy(message.gameObject);
		}
		foreach (UI_IMMessage message in m_MessageList) {
			message.gameObject.SetActive(false);
			Destroy(message.gameObject);
		}
		m_BubbleList.Clear();
		m_MessageList.Clear();

		// Snaps the emptied scroll view back inside its bounds.
		UIScrollView scrollContainerPanel = m_MessagePanel.gameObject.GetComponent<UIScrollView>();
		if (scrollContainerPanel != null) {
			scrollContainerPanel.RestrictWithinBounds(true, false, true);
		}

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			m_RoomLabel.text = Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber;
		}
	}

	/// <summary>
	/// Stores the objects that the shade buttons will cover when the detail page opens.
	/// </summary>
	public void SetUseShadeObject(GameObject leftObj, GameObject rightObj) {
		m_CoverObjectLeft = leftObj;
		m_CoverObjectRight = rightObj;
	}

	void SetObjectCovered() {
		SetObjectCoverTarget(m_ButtonShadeLeft, m_CoverObjectLeft, true);
		SetObjectCoverTarget(m_ButtonShadeRight, m_CoverObjectRight, true);
	}

	/// <summary>
	/// Reparents the shade under the target and copies its layer so both render and receive input
	/// together. With adjustSize, AdjustWidget grows the right and top edges by the size
	/// difference: a 400x100 target and a 200x50 shade give +200 and +50. The collider takes the
	/// target's full size. The shade is activated only when both widgets exist, and a null target
	/// leaves the shade untouched.
	/// </summary>
	void SetObjectCoverTarget(GameObject shadeObj, GameObject targetObj, bool adjustSize) {
		if (targetObj != null) {
			shadeObj.transform.parent = targetObj.transform;
			shadeObj.layer = targetObj.layer;

			if (adjustSize) {
				UIWidget targetObjWidget = targetObj.GetComponent<UIWidget>();
				UIWidget shadeObjWidget = shadeObj.GetComponent<UIWidget>();
				BoxCollider shadeObjCollider = shadeObj.GetComponent<BoxCollider>();

				if (targetObjWidget != null && shadeObjWidget != null) {
					Vector4 targetDim = targetObjWidget.drawingDimensions;
					Vector4 shadeDim = shadeObjWidget.drawingDimensions;

					NGUIMath.AdjustWidget(shadeObjWidget, 0.0f, 0.0f,
						targetDim.z - targetDim.x - (shadeDim.z - shadeDim.x),
						targetDim.w - targetDim.y - (shadeDim.w - shadeDim.y));

					if (shadeObjCollider != null) {
						shadeObjCollider.size = new Vector3(
							targetDim.z - targetDim.x, targetDim.w - targetDim.y, 0.0f);
					}

					shadeObj.SetActive(true);
				}
			}

			shadeObj.transform.localScale = Vector3.one;
			shadeObj.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Returns both shades to this panel without resizing, then hides them.
	/// </summary>
	public void ResetShadeObjects() {
		SetObjectCoverTarget(m_ButtonShadeLeft, gameObject, false);
		SetObjectCoverTarget(m_ButtonShadeRight, gameObject, false);

		if (m_ButtonShadeLeft != null) { m_ButtonShadeLeft.SetActive(false); }
		if (m_ButtonShadeRight != null) { m_ButtonShadeRight.SetActive(false); }
	}

	/// <summary>
	/// Applies the stored mode flags to the page objects. The "on" button is shown while bubbles
	/// are off, and the reverse.
	/// </summary>
	void InitPagesVisibleState() {
		m_SimplePage.SetActive(m_SimplePageActivated);
		m_DetailPage.SetActive(!m_SimplePageActivated);
		m_ExtraMenu.SetActive(m_DispExtraMenu);

		m_TalkPage.SetActive(m_DispTalkPage);
		m_ButtonSound.SetActive(!m_DispTalkPage);
		m_TextInput.gameObject.SetActive(!m_DispTalkPage);

		m_BubblePage.SetActive(m_DispTalkBubbles);
		m_BubbleOn.SetActive(!m_DispTalkBubbles);
		m_BubbleOff.SetActive(m_DispTalkBubbles);
	}

	public void UpdateCooperateInfo() {
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList) {
				if (info == null) { continue; }
			}
		}
	}

	int m_UpdatedDisplayDetailCount = 0;
	/// <summary>
	/// For a valid message with bubbles enabled, this first drops the sender's current bubble and
	/// any inactive ones, then removes bubbles of players no longer in the client list. It then
	/// places the new bubble at the sender's slot. Every valid message is also added to the log.
	/// </summary>
	public void UpdateTalkMessage(GotyeMessage message) {
		if (CheckMessageValid(message)) {
			// 吹き出し表示
			if (m_DispTalkBubbles) {
				ClearRepeatDisplayBubble(message.sender.Name);
				ClearNotExistClientBubble();

				GameObject bubbleMessage = Instantiate(
					Resources.Load( "Resources_CN/UI/Prefabs/UI_ChatBubble" )) as GameObject;
				bubbleMessage.transform.parent = m_BubblePage.transform;
				bubbleMessage.transform.localScale = Vector3.one;
				bubbleMessage.transform.localPosition = GetMessageDisplayPosition(message.sender.Name);

				UI_ChatBubble chatBubble = bubbleMessage.GetComponent<UI_ChatBubble>();
				chatBubble.OpenMessage(message);

				m_BubbleList.Add(chatBubble);
			}

			// 詳細メッセージログに格納
			AddTalkMessageOnList(message, m_MessagePanel.gameObject);
		}
	}

	/// <summary>
	/// Accepts a message only in coop when the factory builds a non-Portal message and the receiver
	/// is a room matching the current cooperative room both by Equals and by ID.
	/// </summary>
	public bool CheckMessageValid(GotyeMessage message) {
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			IMMessageBase messageBase = IMMessageFactory.CreateMessageWithGotyeMessage(message);
			if (messageBase == null) { return false; }
			if (messageBase.Type == IMMessageType.Portal) { return false; }

			if (message.receiverType == GotyeChatTargetType.Room
				&& message.receiver.Equals(Singleton<GameCommunication>.I.CooprateRoom)
				&& Singleton<GameCommunication>.I.CooperateRoomID == message.receiver.ID ) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Each entry sits 270 above the running position and moves it down 160. Starting from -50, the
	/// entries land at y 220, 60, -100 and so on. A null factory result adds nothing.
	/// </summary>
	public void AddTalkMessageOnList(GotyeMessage message, GameObject listObj) {
		IMMessageBase messageBase = IMMessageFactory.CreateMessageWithGotyeMessage ( message );
		if ( messageBase == null ) { return; }

		GameObject chatMessage = Instantiate(
			Resources.Load( messageBase.getPrefabPath() ) ) as GameObject;
		chatMessage.transform.parent = listObj.transform;
		chatMessage.transform.localScale = Vector3.one;
		chatMessage.transform.localPosition = Vector3.up * 270.0f + m_LatestLocalPos;
		
		UI_IMMessage imMessage = chatMessage.GetComponent<UI_IMMessage>();
		imMessage.Open(messageBase, false);

		m_LatestLocalPos += Vector3.down * m_ChatColumnHeight;
		m_MessageList.Add(imMessage);
		CheckHistoryMessageOverLimit(m_MessageHistLimit);

		m_UpdatedDisplayDetailCount = 1;
	}

	/// <summary>
	/// Collects entries from the front (oldest first) until the count left equals the limit. With
	/// 102 entries and a limit of 100, two are destroyed. The remaining entries keep their
	/// positions.
	/// </summary>
	void CheckHistoryMessageOverLimit(int limitSize) {
		if (m_MessageList.Count > limitSize) {
			List<UI_IMMessage> removeMessages = new List<UI_IMMessage>();
			int restDataSize = m_MessageList.Count;

			foreach (UI_IMMessage message in m_MessageList) {
				removeMessages.Add(message);

				--restDataSize;
				if (restDataSize <= limitSize) {
					break;
				}
			}

			foreach (UI_IMMessage removeMessage in removeMessages) {
				m_MessageList.Remove(removeMessage);
				Destroy(removeMessage.gameObject);
			}
		}
	}

	/// <summary>
	/// Resets the scroll to its start, then moves it by the content height minus the clip height
	/// when the content is taller. Content of 800 with a clip of 500 moves it 300, so the newest
	/// entry shows.
	/// </summary>
	public void SetDisplayLatestMessage(GameObject listObj) {
		UIScrollView scrollContainerPanel = listObj.GetComponent<UIScrollView>();

		if (scrollContainerPanel != null) {
			scrollContainerPanel.ResetPosition();

			Vector3 displayBoundPos = scrollContainerPanel.panel.finalClipRegion.w * Vector3.up;
			Vector3 containerBoundPos = scrollContainerPanel.bounds.extents.y * 2 * Vector3.up;

			// メッセージが範囲内で収まっている場合は移動させない
			if (scrollContainerPanel.bounds.extents.y * 2 > scrollContainerPanel.panel.finalClipRegion.w) {
				scrollContainerPanel.MoveRelative(containerBoundPos - displayBoundPos);
			}
		}
	}

	/// <summary>
	/// Matches bubbles by the full sender name. Bubbles that have already gone inactive are purged
	/// in the same pass.
	/// </summary>
	void ClearRepeatDisplayBubble(string senderName) {
		List<UI_ChatBubble> removeBubbles = new List<UI_ChatBubble>();
		string ownerName = senderName.Split('-')[0];

		foreach (UI_ChatBubble bubble in m_BubbleList) {
			if (!bubble.gameObject.activeSelf) {
				removeBubbles.Add(bubble);
			}
			else if(bubble.GetMessageOwner() == senderName) {
				bubble.gameObject.SetActive(false);
				removeBubbles.Add(bubble);
			}
		}

		foreach (UI_ChatBubble bubble in removeBubbles) {
			m_BubbleList.Remove(bubble);
			Destroy(bubble.gameObject);
		}
	}

	/// <summary>
	/// A bubble's owner is the part of its name before the first '-', compared with each client's
	/// userId as text: "123-x" matches userId 123.
	/// </summary>
	void ClearNotExistClientBubble() {
		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			List<UI_ChatBubble> removeBubbles = new List<UI_ChatBubble>();

			foreach (UI_ChatBubble bubble in m_BubbleList) {
				string ownerName = bubble.GetMessageOwner().Split('-')[0];
				bool existOnClientList = false;

				foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList) {
					if (info != null && ownerName == info.userId.ToString()) {
                        existOnClientList = true;
					}
				}

				if (!existOnClientList) {
					removeBubbles.Add(bubble);
				}
			}

			foreach (UI_ChatBubble bubble in removeBubbles) {
				m_BubbleList.Remove(bubble);
				Destroy(bubble.gameObject);
			}
		}
	}

	/// <summary>
	/// The last client whose userId matches supplies the slot. An unknown sender, or a slot outside
	/// the position list, falls back to Vector3.zero.
	/// </summary>
	Vector3 GetMessageDisplayPosition(string senderName) {
		Vector3 refPosition = Vector3.zero;
		string ownerName = senderName.Split('-')[0];

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			int slotIndex = -1;

			foreach (CoopManager.ClientInfo info in Singleton<CoopManager>.I.ClientList) {
				if (info != null && ownerName == info.userId.ToString()) {
					slotIndex = info.slotIndex;
				}
			}

			if ((slotIndex < m_BubblePositionList.Count) && (slotIndex > -1)) {
				refPosition = m_BubblePositionList[slotIndex];
			}
		}

		return refPosition;
	}

	/// <summary>
	/// The list is indexed by client slotIndex: two positions for the 2-player modes, four for the
	/// 4-player modes, and none otherwise. Single 2p also raises the detail page to y 40.
	/// </summary>
	public void UpdateSlotPosition(int slotSize) {
		m_BubblePositionList.Clear();

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop) {
			if (Singleton<CoopManager>.I.IsGTCoop2p) {
				m_BubblePositionList.Add(new Vector3(-350, -150.0f, 0));
				m_BubblePositionList.Add(new Vector3(-350, -385.0f, 0));
			}
			else if (Singleton<CoopManager>.I.IsGTCoop4) {
				m_BubblePositionList.Add(new Vector3(-420.0f, -140.0f, 0));
				m_BubblePositionList.Add(new Vector3(-60, -140.0f, 0));
				m_BubblePositionList.Add(new Vector3(-420.0f, -380.0f, 0));
				m_BubblePositionList.Add(new Vector3(-60, -380.0f, 0));
			}
			else if (Singleton<CoopManager>.I.IsGTSingle2p) {
				m_BubblePositionList.Add(new Vector3(-350.0f, -120.0f, 0));
				m_BubblePositionList.Add(new Vector3(-350.0f, -355.0f, 0));

				Vector3 tmpWriteLocalPos = m_DetailPage.gameObject.transform.localPosition; 
				tmpWriteLocalPos.y = 40.0f;
				m_DetailPage.gameObject.transform.localPosition = tmpWriteLocalPos;
			}
			else if (Singleton<CoopManager>.I.IsGTPoint4p) {
				m_BubblePositionList.Add(new Vector3(-420.0f, -140.0f, 0));
				m_BubblePositionList.Add(new Vector3(-60, -140.0f, 0));
				m_BubblePositionList.Add(new Vector3(-420.0f, -380.0f, 0));
				m_BubblePositionList.Add(new Vector3(-60, -380.0f, 0));
			}
		}
	}
	
	/// <summary>
	/// Receives the path chosen in the emotion list. A send failure is only logged through the
	/// callback.
	/// </summary>
	public void SendEmotionMessage(string path) {
        GotyeRoom cooperateRoom = Singleton<GameCommunication>.I.GetCooperateRoom();
		if (cooperateRoom != null) {
			try {
				IMMessageEmotion message = IMMessageFactory.createMessage<IMMessageEmotion>();
				message.content.filePath = path;

                Singleton<GameCommunication>.I.SendRoomMessage(cooperateRoom, message, delegate(bool ret){
                    if (!ret) {
						Singleton<GameCommunication>.I.DebugGotyeLog("SendRoomMessage Failed!");
					}
                });
            }
			catch (Exception ex) {
				ex.ToString();
			}
		}
	}

	/// <summary>
	/// The input is cleared only when a room exists, so the text stays when there is no room.
	/// </summary>
	public void SendTextMessage(string sendData) {
        GotyeRoom cooperateRoom = Singleton<GameCommunication>.I.GetCooperateRoom();
		IMMessageText message = IMMessageFactory.createMessage<IMMessageText>();
		message.content.text = sendData;

		if (cooperateRoom != null) {
			try {
                Singleton<GameCommunication>.I.SendRoomMessage(cooperateRoom, message, null);
			}
			catch (Exception ex) {
				ex.ToString();
			}

			m_TextInput.value = string.Empty;
		}
	}

	public void RefreshReceiveMessage(string receiveData) {
	}

	/// <summary>
	/// Detail mode disables and dims the extra button, covers the stored shade targets and
	/// schedules the scroll four frames later. Simple mode undoes this. The container width becomes
	/// 708 in simple mode, or the gap between the left and right markers in detail mode, and the
	/// background sprite changes to match.
	/// </summary>
	public void SwitchSimpleDetail() {
		m_SimplePageActivated = !m_SimplePageActivated;
		m_SimplePage.SetActive(m_SimplePageActivated);
		m_DetailPage.SetActive(!m_SimplePageActivated);
        float alpha = 1.0f;
        if (!m_SimplePageActivated) {
			m_ButtonExtra.collider.enabled = false;
            alpha = 0.3f;
			SetObjectCovered();
            m_UpdatedDisplayDetailCount = 4;
        }
        else {
			m_ButtonExtra.collider.enabled = true;
            alpha = 1.0f;
			ResetShadeObjects();
        }

        if (m_ButtonExtraSprite != null) {
            m_ButtonExtraSprite.alpha = alpha;
        }
		HideExtraMenu();

		UISprite basicContainer = m_BasicContainer.GetComponent<UISprite>();
		float conditionWidth = m_RightObject.transform.localPosition.x - m_LeftObject.transform.localPosition.x;
		AdjustGameObjectWidth(basicContainer, 708.0f, conditionWidth, m_SimplePageActivated);

		if (basicContainer != null) {
			if (m_SimplePageActivated) {
				basicContainer.spriteName = "talkbar_bg";
			}
			else {
				basicContainer.spriteName = "talkbar_extend_bg";
			}
		}
	}

	/// <summary>
	/// The adjustment is the desired width minus 2 * z. For a widget centred on its pivot, z is
	/// half the width, so z = 300 and a desired width of 708 grow it by 108.
	/// </summary>
	public void AdjustGameObjectWidth(UISprite targetObj, float originWidth, float conditionWidth, bool fitCondition) {
		if (targetObj == null) { return; }

		Vector4 objDim = targetObj.drawingDimensions;
		float adjustWidth = (fitCondition ? originWidth : conditionWidth) - objDim.z * 2;

		NGUIMath.AdjustWidget(targetObj, 0.0f, 0.0f, adjustWidth, 0.0f);
	}

	/// <summary>
	/// All bubbles are destroyed on every toggle, so turning bubbles back on starts empty.
	/// </summary>
	public void SwitchDisplayTalkBubble() {
		m_DispTalkBubbles = !m_DispTalkBubbles;
		m_BubblePage.SetActive(m_DispTalkBubbles);
		m_BubbleOn.SetActive(!m_DispTalkBubbles);
		m_BubbleOff.SetActive(m_DispTalkBubbles);
		
		foreach (UI_ChatBubble message in m_BubbleList) {
			Destroy(message.gameObject);
		}
		m_BubbleList.Clear();

		HideExtraMenu();
	}

	public void SwitchDisplayExtraMenu() {
		// The extra menu can open only on the simple page.
		if (!m_SimplePageActivated) { return; }
		m_DispExtraMenu = !m_DispExtraMenu;
		m_ExtraMenu.SetActive(m_DispExtraMenu);
	}

	public void HideExtraMenu() {
		m_DispExtraMenu = false;
		m_ExtraMenu.SetActive(m_DispExtraMenu);
	}

	public void SwitchDisplayTalkPage() {
		m_DispTalkPage = !m_DispTalkPage;
		m_TalkPage.SetActive(m_DispTalkPage);
		m_ButtonSound.SetActive(!m_DispTalkPage);
		m_TextInput.gameObject.SetActive(!m_DispTalkPage);
		HideExtraMenu();
	}

	public void OnClickFace() {
		m_EmotionList.Toggole();
		HideExtraMenu();
	}

	/// <summary>
	/// Input that is empty after trimming is dropped without calling onSuccess.
	/// </summary>
	void CheckInputContent(string input, Action<string> onSuccess) {
		if (input.Length > 0) {
			onSuccess(input);
		}
	}

	/// <summary>
	/// Dispatches on the clicked object's name, so renaming a button breaks its action. Close and
	/// Hist both toggle the page mode.
	/// </summary>
	void OnButton( GameObject buttonObj ) {
		switch (buttonObj.name) {
			case "Button OK": {
				string input = m_TextInput.value.Trim();
				CheckInputContent(input, SendTextMessage);
				break;
			}

			case "Button Sound": {
				SwitchDisplayTalkPage();
				break;
			}

			case "Button Face": {
                OnClickFace();
				break;
			}

			case "Button Close":
			case "Button Hist": {
				SwitchSimpleDetail();
				break;
			}

			case "Button Bubble On":
			case "Button Bubble Off": {
				SwitchDisplayTalkBubble();
				break;
			}

			case "Button Extra": {
				SwitchDisplayExtraMenu();
				break;
			}
		}
	}

	/// <summary>
	/// Starts recording only when no chat alert is active and the microphone is enabled; otherwise
	/// a dialog opens. The current page shows the hold image, hides the bars and tints the
	/// microphone (1, 73/255, 73/255). CheckGameCommunicateRelated turns that tint green once
	/// sending begins.
	/// </summary>
	public void OnPressTalk() {
		if (Singleton<GameCommunication>.I.AlertChatSystemOn()) {
			return;
		}

		if (!Singleton<GameCommunication>.I.GetMicEnable()) {
			var message = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.IMMESSAGE_MIC_NOT );
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK,
				message, null, false );
			return;
		}

		GotyeRoom cooperateRoom = Singleton<GameCommunication>.I.GetCooperateRoom();
		if (cooperateRoom != null) {
			Singleton<GameCommunication>.I.StartAudioMessageRecord(cooperateRoom);
		}

		if (m_SimplePageActivated) {
			m_TalkImageSimple.SetActive(true);
			m_MicHoldSimple.SetActive(true);

			foreach (UISprite sprite in m_MicBarListSimple) {
				sprite.gameObject.SetActive(false);
			}

			m_MicSpriteSimple.color = new Color(1.0f, 73/255.0f, 73/255.0f);
		}
		else {
			m_TalkImageDetail.SetActive(true);
			m_MicHoldDetail.SetActive(true);

			foreach (UISprite sprite in m_MicBarListDetail) {
				sprite.gameObject.SetActive(false);
			}

			m_MicSpriteDetail.color = new Color(1.0f, 73/255.0f, 73/255.0f);
		}
	}

	/// <summary>
	/// Reached from the button release and from CheckGameCommunicateRelated once a send completes.
	/// Either way it restores the volume, hides the current page's talk image and stops the bar
	/// flashing.
	/// </summary>
	public void OnReleaseTalk() {
		try {
			Singleton<GameCommunication>.I.SendAudioMessage();
		}
		catch (Exception ex) {
			ex.ToString();
		}

		Singleton<SoundManager>.I.ReopenVolumeAfterChat();

		if (m_SimplePageActivated) {
			m_TalkImageSimple.SetActive(false);
		}
		else {
			m_TalkImageDetail.SetActive(false);
		}

		CancelInvoke("FlashTalkBarList");
	}

	/// <summary>
	/// Clears the input even when nothing was sent, unlike SendTextMessage on its own.
	/// </summary>
	public void SendInputContent() {
		string input = m_TextInput.value.Trim();
		CheckInputContent(input, SendTextMessage);
		m_TextInput.value = string.Empty;
	}

	/// <summary>
	/// Turns newlines into spaces, so every message stays on one line.
	/// </summary>
	public void OnInputChange() {
		m_TextInput.value = m_TextInput.value.Replace( "\n", " " );
	}
}
