using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// ロビー: the room's number and quest, a slot a player (joined players with their character,
/// open slots waiting while the room is recruiting), recruiting online (publish), the co-op unit
/// change, ready/start and leaving.
/// </summary>
public class UI_PortalRoomMenu : MonoBehaviour
{
	public enum OpenSlotType
	{
		NONE,
		RANDOM,
		FOLLOW,
	}

	// 募集ボタンと募集状態 (UI_Portal sets the ones of the room's size)
	public UIButton openRoomButton;
	public GameObject roomNotOpen;
	public GameObject roomOpened;

	[SerializeField]
	UILabel m_LabelPartyNumber;

	[SerializeField]
	UILabel m_LabelQuestName;

	[SerializeField]
	UIButton m_ButtonDecide;

	[SerializeField]
	UI_PortalOpenOnlineDialog m_OpenOnlineDialog;

	public UI_Portal Owner { get; set; }

	UI_UnitCoopList m_UnitCoopList;
	bool m_IsMatchStart;
	bool m_IsShowRefreshDialog;

	UI_PortalPlayer GetPlayerSlot(int index)
	{
		return transform.Find(string.Format("Panel Player List/{0}_Player", index + 1)).GetComponent<UI_PortalPlayer>();
	}

	UI_PortalLobbySlotItemWait GetWaitSlot(int index)
	{
		return transform.Find(string.Format("Panel Player List/{0}_Player/Wait", index + 1)).GetComponent<UI_PortalLobbySlotItemWait>();
	}

	public void Open()
	{
		CoopManager coop = Singleton<CoopManager>.I;
		coop.IsCoop = true;
		m_IsMatchStart = false;
		m_LabelPartyNumber.text = coop.RoomInfo.userLobby.partyNumber;
		m_LabelQuestName.text = coop.RoomInfo.questInfo != null ? coop.RoomInfo.questInfo.name : Owner.SelectQuest.name;
		m_OpenOnlineDialog.gameObject.SetActive(false);
		for (int i = 0; i < coop.SlotList.Length; ++i)
		{
			GetPlayerSlot(i).Open();
		}
		RefreshRoomInfo();
		coop.OnInvokeMatch += OnInvokeMatch;
		coop.StartRefreshRoomInfo(OnRefreshRoomInfo, 0f);
		SendClientStatus();
	}

	public void Close()
	{
		ForceCloseOverlayWindow();
		CoopManager coop = Singleton<CoopManager>.I;
		for (int i = 0; i < coop.SlotList.Length; ++i)
		{
			GetPlayerSlot(i).Close();
		}
		coop.StopRefreshRoomInfo();
		coop.OnInvokeMatch -= OnInvokeMatch;
		// A started match keeps the room; otherwise it is left (dissolved by its owner).
		if (!m_IsMatchStart)
		{
			coop.IsCoop = false;
			coop.CancelRoom((ret) =>
			{
				if (!ret)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				}
			});
		}
	}

	public void ForceCloseOverlayWindow()
	{
		if (m_UnitCoopList != null)
		{
			m_UnitCoopList.Close(false);
			Destroy(m_UnitCoopList.gameObject);
			m_UnitCoopList = null;
		}
		m_OpenOnlineDialog.gameObject.SetActive(false);
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "ButtonOpenRoom":
			m_OpenOnlineDialog.Open(Publish);
			break;
		case "Button Decide":
			Decide();
			break;
		case "Button Change":
			ChangeUnit();
			break;
		case "Button Back":
			Back();
			break;
		}
	}

	void OnInvokeMatch()
	{
		m_IsMatchStart = true;
	}

	void OnRefreshRoomInfo(Error error)
	{
		if (error == Error.SUCCESS)
		{
			RefreshRoomInfo();
			return;
		}
		if (m_IsShowRefreshDialog)
		{
			return;
		}
		// The room is gone (dissolved by its owner, or this player was dropped from it).
		m_IsShowRefreshDialog = true;
		Singleton<CoopManager>.I.StopRefreshRoomInfo();
		Message.Common_msg message = error == Error.ERR_COOP_CANCEL_ALREADY ? Message.Common_msg.PORTAL_WARNING_DISSOLUTION : Message.Common_msg.PORTAL_WARNING_DISCONNECT;
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(message), (ret) =>
		{
			m_IsShowRefreshDialog = false;
			Singleton<CoopManager>.I.LeaveRoom(() => Owner.OnSelectCoopTop());
		}, false);
	}

	/// <summary>
	/// The slots as the room has them; the buttons as this player may use them.
	/// </summary>
	void RefreshRoomInfo()
	{
		CoopManager coop = Singleton<CoopManager>.I;
		RoomModel.PublishInfo publish = coop.RoomInfo.publishInfo;
		for (int i = 0; i < coop.SlotList.Length; ++i)
		{
			CoopManager.SlotInfo slot = coop.SlotList[i];
			bool isJoined = slot.status == RoomModel.SlotInfo.Status.APPLIED && slot.clientInfo != null;
			GetPlayerSlot(i).Setup(isJoined ? UI_PortalPlayer.Style.Join : UI_PortalPlayer.Style.PublicSlot, slot.clientInfo);
			GetWaitSlot(i).gameObject.SetActive(!isJoined && publish != null);
		}

		bool isOpened = publish != null;
		roomOpened.SetActive(isOpened);
		roomNotOpen.SetActive(!isOpened);
		openRoomButton.gameObject.SetActive(coop.IsRoomOwner());
		openRoomButton.isEnabled = coop.isAutoMatchingOpen && !isOpened;

		if (coop.IsRoomOwner())
		{
			// The owner starts once a guest has joined.
			m_ButtonDecide.isEnabled = coop.SlotList.Count(s => s.status == RoomModel.SlotInfo.Status.APPLIED) > 1;
		}
		else
		{
			CoopManager.ClientInfo local = coop.GetLocalClientInfo();
			m_ButtonDecide.isEnabled = local != null && local.status != CoopManager.ClientStatus.READY;
		}
	}

	/// <summary>
	/// 募集: opens the room's free slots to online matching, to anyone or to mutual followers.
	/// </summary>
	void Publish(OpenSlotType type)
	{
		if (type == OpenSlotType.NONE)
		{
			return;
		}
		CoopPublishModel.CoopPublish request = new CoopPublishModel.CoopPublish();
		request.lobbyId = Singleton<CoopManager>.I.RoomInfo.userLobby.id;
		request.isMutualFollow = type == OpenSlotType.FOLLOW;
		request.gameType = (int)Singleton<CoopManager>.I.gameType;
		Singleton<NetworkManager>.I.Request<CoopPublishModel.CoopPublish, CoopPublishModel>(CoopPublishModel.URL, request, (ret) =>
		{
			if (ret.Error != Error.SUCCESS)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error);
				return;
			}
			Singleton<CoopManager>.I.RoomInfo.publishInfo = ret.result.publishInfo;
			RefreshRoomInfo();
		});
	}

	/// <summary>
	/// The owner starts the match (asking for the guests' confirmation where the room has it); a
	/// guest tells the room it is ready.
	/// </summary>
	void Decide()
	{
		CoopManager coop = Singleton<CoopManager>.I;
		if (coop.IsRoomOwner())
		{
			int joinCount = coop.SlotList.Count(s => s.status == RoomModel.SlotInfo.Status.APPLIED);
			int readyCount = coop.SlotList.Count(s => s.status == RoomModel.SlotInfo.Status.APPLIED && s.clientInfo.status == CoopManager.ClientStatus.READY);
			Action start = () =>
			{
				if (coop.RoomInfo.userLobby.createPartyVersion >= 1)
				{
					coop.PrepareInvokeMatch();
				}
				else
				{
					coop.InvokeMatchStart();
				}
			};
			// Everyone but the owner is expected ready; otherwise the owner confirms.
			if (readyCount < joinCount - 1)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_CONFIRM_READY_START), (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						start();
					}
				}, false);
			}
			else
			{
				start();
			}
		}
		else
		{
			coop.GetLocalClientInfo().status = CoopManager.ClientStatus.READY;
			RefreshRoomInfo();
			SendClientStatus();
		}
	}

	/// <summary>
	/// A ready guest first takes its readiness back; otherwise the room is left.
	/// </summary>
	void Back()
	{
		CoopManager coop = Singleton<CoopManager>.I;
		CoopManager.ClientInfo local = coop.GetLocalClientInfo();
		if (!coop.IsRoomOwner() && local != null && local.status == CoopManager.ClientStatus.READY)
		{
			local.status = CoopManager.ClientStatus.WAIT;
			RefreshRoomInfo();
			SendClientStatus();
			return;
		}
		Owner.ChangePlace(Owner.SelectQuest != null ? UI_Portal.Place.Select : UI_Portal.Place.Top);
	}

	/// <summary>
	/// 共闘デッキ変更: the unit this player brings, chosen from the current deck; a new one is sent
	/// to the server and the room read again.
	/// </summary>
	void ChangeUnit()
	{
		CoopManager.ClientInfo local = Singleton<CoopManager>.I.GetLocalClientInfo();
		if (local == null)
		{
			return;
		}
		Singleton<CoopManager>.I.StopRefreshRoomInfo();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitCoopList")) as GameObject;
		obj.transform.parent = Singleton<UIManager>.I.UICamera.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		m_UnitCoopList = obj.GetComponent<UI_UnitCoopList>();
		m_UnitCoopList.Open(local.UnitParam, (unit) =>
		{
			Destroy(obj);
			m_UnitCoopList = null;
			if (unit == null || local.equipment.eid == unit.ueId)
			{
				Singleton<CoopManager>.I.StartRefreshRoomInfo(OnRefreshRoomInfo, 0f);
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			Singleton<CoopManager>.I.UpdateDeck(unit.UeId, (deckRet) =>
			{
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				if (!deckRet)
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					return;
				}
				Singleton<CoopManager>.I.StartRefreshRoomInfo(OnRefreshRoomInfo, 0f);
			});
		});
	}

	void SendClientStatus()
	{
		CoopManager.ClientInfo local = Singleton<CoopManager>.I.GetLocalClientInfo();
		if (local == null)
		{
			return;
		}
		Coop_Model_ClientStatus model = new Coop_Model_ClientStatus();
		model.status = (int)local.status;
		Singleton<CoopManager>.I.SendRoomPacketBroadcast(model, true, false);
	}
}
