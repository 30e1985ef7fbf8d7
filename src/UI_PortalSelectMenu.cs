using System;
using UnityEngine;

/// <summary>
/// 部屋の作成・参加: for the chosen quest, create a room, join one by its number, join an open room
/// of the quest's room list, or a room of a mutual follower.
/// </summary>
public class UI_PortalSelectMenu : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelQuestName;

	public UI_Portal Owner { get; set; }

	public void Open()
	{
		m_LabelQuestName.text = Owner.SelectQuest.name;
	}

	public void Close()
	{
	}

	public void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
		case "Button Create":
			CreateRoom();
			break;
		case "Button Join":
			Owner.ChangePlace(UI_Portal.Place.Search);
			break;
		case "Button RandomJoin":
			JoinFromRoomList();
			break;
		case "Button FollowJoin":
			// The game type is set before every create or join.
			Singleton<CoopManager>.I.gameType = CoopManager.GameType.Coop4;
			Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
			// OnJoin clears the input block on every outcome.
			Singleton<CoopManager>.I.JoinRandomRoom(Owner.SelectQuest.questId, false, true, OnJoin);
			break;
		case "Button Back":
			Owner.ChangePlace(UI_Portal.Place.Quest);
			break;
		}
	}

	void CreateRoom()
	{
		Singleton<CoopManager>.I.gameType = CoopManager.GameType.Coop4;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		UI_WaitStatusDialog.OpenWaitStatusDialog(UI_WaitStatusDialog.WaitStatus.CREATE_PARTY);
		// Both outcomes close the wait dialog and clear the block.
		Singleton<CoopManager>.I.CreateRoom(Owner.SelectQuest.questId, (ret) =>
		{
			UI_WaitStatusDialog.CloseWaitStatusDialog();
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret)
			{
				Owner.OnSelectCoopRoom();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK,
					Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PORTAL_FAILED_CREATE_PARTY), null, false);
			}
		});
	}

	/// <summary>
	/// The open rooms of the quest; the first with a free slot is joined.
	/// </summary>
	void JoinFromRoomList()
	{
		Singleton<CoopManager>.I.gameType = CoopManager.GameType.Coop4;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		RoomListModel.RequestSearch request = new RoomListModel.RequestSearch();
		request.questId = Owner.SelectQuest.questId;
		Singleton<NetworkManager>.I.Request<RoomListModel.RequestSearch, RoomListModel>(RoomListModel.RequestSearch.path, request, (ret) =>
		{
			// Request errors go through OnJoin. Codes it doesn't list show PORTAL_FAILED_JOIN.
			if (ret.Error != Error.SUCCESS)
			{
				OnJoin(ret.Error);
				return;
			}
			// This joins the first lobby, in the server's order, that has a slot with no user.
			// Lobbies with no slot list are skipped.
			RoomModel.UserLobby lobby = ret.result.lobbies.Find(l => l.slotInfos != null
				&& l.slotInfos.Exists(s => s.userInfo == null));
			if (lobby == null)
			{
				// No free slot is reported the same way as a failed search.
				OnJoin(Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY);
				return;
			}
			// The slot can fill before the join lands; ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT gets its
			// own message in OnJoin.
			Singleton<CoopManager>.I.JoinRoom(lobby.questId, lobby.partyNumber, RoomModel.SlotInfo.Status.WAITING, OnJoin);
		});
	}

	/// <summary>
	/// This is the one ending for the follow, list and search joins. It always clears the input
	/// block first.
	/// </summary>
	void OnJoin(Error ret)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
		if (ret == Error.SUCCESS)
		{
			Owner.OnSelectCoopRoom();
			return;
		}
		Message.Common_msg message;
		switch (ret)
		{
		case Error.ERR_COOP_SEARCH_NOT_FOUND_LOBBY:
			message = Message.Common_msg.PORTAL_NOT_FOUND_PARTY;
			break;
		case Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT:
			message = Message.Common_msg.PORTAL_FAILED_NO_SLOT;
			break;
		default:
			message = Message.Common_msg.PORTAL_FAILED_JOIN;
			break;
		}
		Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(message), null, false);
	}
}
