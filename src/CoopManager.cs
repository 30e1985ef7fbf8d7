using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CoopServer;

/// <summary>
/// 共闘マネージャ: the co-op room the player is in (created, joined, refreshed and left through the
/// game server), its slots and clients, and the room's real-time link that carries the lobby and
/// in-game packets. Lives in the Common scene, so the room goes with the player from the lobby into
/// the quest.
/// </summary>
public class CoopManager : Singleton<CoopManager>
{
	/// <summary>The kind of room; the first digit of a room code.</summary>
	public enum GameType
	{
		Coop2p,
		Coop4,
		Single2p,
		Point4p,
	}

	public enum ClientStatus
	{
		WAIT,
		READY,
		SETTING_COMPLETE,
		CLEAR,
	}

	public enum OBJECT_ID
	{
		NONE = -1,
	}

	/// <summary>
	/// A player in the room, made from the server's user info of its slot.
	/// </summary>
	public class ClientInfo
	{
		public int userId;
		public string userName;
		public int level;
		public string bpName;
		public int vipLevel;
		public string seq;
		public bool isMoneySoulUp;
		public ClientStatus status = ClientStatus.WAIT;
		public int slotIndex;
		public CardModel.Param card;
		public RoomModel.Equipment equipment;
		public RoomModel.Equipment[] equipments;
		public UnitModel.Param UnitParam;
		public UnitModel.Param[] UnitParams;

		public void Setup(RoomModel.UserInfo user, int slot)
		{
			userId = user.userId;
			userName = user.name;
			level = user.level;
			bpName = user.bpName;
			vipLevel = user.vipLevel;
			seq = user.seq;
			slotIndex = slot;
			card = user.card;
			equipment = user.equipment;
			equipments = user.equipments;
			UnitParam = CreateUnit(user, equipment, card, user.weapon, user.accessory);
			if (equipments == null)
			{
				UnitParams = new UnitModel.Param[] { UnitParam };
			}
			else
			{
				UnitParams = equipments.Select(e =>
				{
					CardModel.Param c = user.GetCard(e.ucid);
					return CreateUnit(user, e, c, user.GetWeapon(e.uwid, c.WeaponType), user.GetAccessory(e.uaid));
				}).ToArray();
			}
		}

		static UnitModel.Param CreateUnit(RoomModel.UserInfo user, RoomModel.Equipment e, CardModel.Param c, WeaponModel.Param weapon, AccessoryModel.Param accessory)
		{
			UnitModel.Param unit = new UnitModel.Param();
			if (e != null)
			{
				unit.ueId = e.eid;
				unit.ucId = e.ucid;
				unit.uwId = e.uwid;
				unit.uaId = e.uaid;
			}
			unit.vipLevel = user.vipLevel;
			unit.UserTownParam = user.addParameter;
			unit.Card = c;
			unit.Weapon = weapon;
			unit.Accessory = accessory;
			return unit;
		}
	}

	public class SlotInfo
	{
		public RoomModel.SlotInfo.Status status = RoomModel.SlotInfo.Status.WAITING;
		public ClientInfo clientInfo;
		public Player lobbyPlayer;
	}

	// 部屋情報の自動更新間隔(秒)
	const float REFRESH_INTERVAL = 3f;

	public bool IsCoop { get; set; }
	public GameType gameType;
	public RoomModel.Param RoomInfo { get; private set; }
	public SlotInfo[] SlotList { get; private set; }
	public ClientInfo[] ClientList { get { return SlotList.Select(s => s.clientInfo).ToArray(); } }

	public bool isAutoMatchingOpen;
	public bool isEnableChangeCharaInRestrictedQuest;
	public string bgmNameLobby = string.Empty;
	public string bgmNameClear = string.Empty;

	// 招待メッセージからの直接参加
	public bool IsDirectJion;
	public IMMessagePortal PortalMessage;
	public bool IsEnableButtonTap = true;

	// 2人協力の相方
	public ClientInfo buddyInfo;
	public int buddyPlayerSlotNo;
	public UnitModel.Param buddyPlayer;

	public int SelectedLocationId { get; private set; }

	public event Action OnConfirm;
	public event Action OnInvokeMatch;

	CoopClient m_Client;
	Coroutine m_Refresh;
	bool m_IsMatchStarted;

	public bool IsGTCoop2p { get { return gameType == GameType.Coop2p; } }
	public bool IsGTCoop4 { get { return gameType == GameType.Coop4; } }
	public bool IsGTSingle2p { get { return gameType == GameType.Single2p; } }
	public bool IsGTPoint4p { get { return gameType == GameType.Point4p; } }

	/// <summary>A co-op quest of two players (each with a party).</summary>
	public bool IsCoop2p { get { return IsCoop && (IsGTCoop2p || IsGTSingle2p); } }

	/// <summary>A co-op quest of four players (one character each).</summary>
	public bool IsCoop4 { get { return IsCoop && (IsGTCoop4 || IsGTPoint4p); } }

	public bool IsQuestResultSync
	{
		get { return RoomInfo != null && RoomInfo.userLobby != null && RoomInfo.userLobby.isQuestSync; }
	}

	int LocalUserId { get { return Singleton<GlobalDataManager>.I.m_Player.info.id; } }

	protected override void Awake()
	{
		base.Awake();
		SlotList = new SlotInfo[0];
	}

	/// <summary>
	/// Forgets the room and every choice made for it (the game type stays until set again).
	/// </summary>
	public void Clear()
	{
		StopRefreshRoomInfo();
		Disconnect();
		IsCoop = false;
		RoomInfo = null;
		SlotList = new SlotInfo[0];
		buddyInfo = null;
		buddyPlayer = null;
		buddyPlayerSlotNo = 0;
		m_IsMatchStarted = false;
	}

	public void OnMissionSelected(CoopQuestModel.Mission mission)
	{
		SelectedLocationId = mission.locationId;
	}

	public void OnMissionSelected(CoopQuestModel.EventMission eventMission)
	{
		SelectedLocationId = eventMission.locationId;
	}

	#region 部屋 (game server)
	public void CreateRoom(int questId, Action<bool> onComplete, bool isHard = false)
	{
		RoomModel.RequestCreate request = new RoomModel.RequestCreate();
		request.questId = questId;
		request.gameType = (int)gameType;
		request.hard = isHard ? 1 : 0;
		RequestRoom(RoomModel.RequestCreate.path, request, (error) => onComplete(error == Error.SUCCESS));
	}

	public void JoinRoom(int questId, string partyNumber, RoomModel.SlotInfo.Status slotStatus, Action<Error> onComplete)
	{
		RoomModel.RequestJoin request = new RoomModel.RequestJoin();
		request.questId = questId;
		request.partyNumber = partyNumber;
		request.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoin.path, request, onComplete);
	}

	public void JoinRoomWithCode(string code, RoomModel.SlotInfo.Status slotStatus, Action<Error> onComplete)
	{
		RoomModel.RequestJoinWithCode request = new RoomModel.RequestJoinWithCode();
		request.inviteMultiCode = code;
		request.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoinWithCode.path, request, onComplete);
	}

	/// <summary>
	/// Joins a room the server picks among the open rooms of the quest (of mutual followers only
	/// when asked).
	/// </summary>
	public void JoinRandomRoom(int questId, bool isHard, bool isMutualFollow, Action<Error> onComplete)
	{
		RoomModel.RequestJoinRandomQuest request = new RoomModel.RequestJoinRandomQuest();
		request.isRandom = true;
		request.isMutualFollow = isMutualFollow;
		request.hard = isHard ? 1 : 0;
		request.questId = questId;
		request.gameType = (int)gameType;
		RequestRoom(RoomModel.RequestJoinRandomQuest.path, request, onComplete);
	}

	/// <summary>
	/// Asks the server for the room again and takes its slots; false when that fails.
	/// </summary>
	public void UpdateRoomInfo(Action<bool> onComplete)
	{
		RequestRoom(RoomModel.RequestRoomInfo.path, CreateRoomInfoRequest(), (error) => onComplete(error == Error.SUCCESS));
	}

	public void StartRefreshRoomInfo(Action<Error> onRefresh, float delay)
	{
		StopRefreshRoomInfo();
		m_Refresh = StartCoroutine(RefreshRoomInfo(onRefresh, delay));
	}

	public void StopRefreshRoomInfo()
	{
		if (m_Refresh != null)
		{
			StopCoroutine(m_Refresh);
			m_Refresh = null;
		}
	}

	IEnumerator RefreshRoomInfo(Action<Error> onRefresh, float delay)
	{
		yield return new WaitForSeconds(delay);
		while (RoomInfo != null)
		{
			Error result = Error.SUCCESS;
			bool isDone = false;
			RequestRoom(RoomModel.RequestRoomInfo.path, CreateRoomInfoRequest(), (error) => { result = error; isDone = true; });
			while (!isDone)
			{
				yield return null;
			}
			onRefresh(result);
			yield return new WaitForSeconds(REFRESH_INTERVAL);
		}
		m_Refresh = null;
	}

	RoomModel.RequestRoomInfo CreateRoomInfoRequest()
	{
		RoomModel.RequestRoomInfo request = new RoomModel.RequestRoomInfo();
		request.id = RoomInfo.userLobby.id;
		request.gameType = (int)gameType;
		return request;
	}

	/// <summary>
	/// Cancels the room at the server (the owner dissolves it, a guest leaves it) and forgets it;
	/// true when the server took the cancel or there was no room.
	/// </summary>
	public void CancelRoom(Action<bool> onComplete)
	{
		StopRefreshRoomInfo();
		if (RoomInfo == null || RoomInfo.userLobby == null)
		{
			Disconnect();
			onComplete(true);
			return;
		}
		RoomModel.RequestLeave request = new RoomModel.RequestLeave();
		request.id = RoomInfo.userLobby.id;
		request.gameType = (int)gameType;
		Singleton<NetworkManager>.I.Request<RoomModel.RequestLeave, RoomModel>(RoomModel.RequestLeave.path, request, (ret) =>
		{
			Disconnect();
			RoomInfo = null;
			SlotList = new SlotInfo[0];
			onComplete(ret.Error == Error.SUCCESS);
		});
	}

	/// <summary>
	/// Leaves the room's real-time link (the room itself is over or already left at the server).
	/// </summary>
	public void LeaveRoom(Action onComplete)
	{
		StopRefreshRoomInfo();
		if (m_Client != null)
		{
			m_Client.Broadcast(CreateLoopBackRoomLeavePacket(GetLocalAccessId()), false);
		}
		Disconnect();
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 共闘デッキ変更: the unit this player brings into the room.
	/// </summary>
	public void UpdateDeck(ulong ueId, Action<bool> onComplete)
	{
		CoopUpdateDeckSendParam sendParam = new CoopUpdateDeckSendParam();
		sendParam.ueid = ueId.ToString();
		Singleton<NetworkManager>.I.Request<CoopUpdateDeckSendParam, CoopUpdateDeck>(CoopUpdateDeck.URL, sendParam, (ret) =>
		{
			onComplete(ret.Error == Error.SUCCESS);
		});
	}

	/// <summary>
	/// Drops the stored invite code (from an invite link) when it names this player's own room, so
	/// the room is not entered again through it.
	/// </summary>
	public void DeleteInviteCodeMine()
	{
		string key;
		if (RoomInfo == null || RoomInfo.userLobby == null
			|| !Singleton<GlobalDataManager>.I.m_AppArgKeys.TryGetValue(GlobalDataManager.APPARGKEY_INVITETOMULTI, out key))
		{
			return;
		}
		if (PlayerPrefs.GetString(key) == RoomInfo.userLobby.partyNumber)
		{
			PlayerPrefs.DeleteKey(key);
		}
	}

	void RequestRoom<S>(string path, S request, Action<Error> onComplete)
	{
		Singleton<NetworkManager>.I.Request<S, RoomModel>(path, request, (ret) =>
		{
			if (ret.Error == Error.SUCCESS)
			{
				SetRoomInfo(ret.result);
			}
			onComplete(ret.Error);
		});
	}

	/// <summary>
	/// Takes the server's room: the slots and their players (a player already known keeps its
	/// status and lobby character), then joins the room's real-time link.
	/// </summary>
	void SetRoomInfo(RoomModel.Param room)
	{
		RoomInfo = room;
		List<RoomModel.SlotInfo> slots = room.userLobby.slotInfos ?? new List<RoomModel.SlotInfo>();
		SlotInfo[] list = new SlotInfo[slots.Count];
		for (int i = 0; i < slots.Count; ++i)
		{
			SlotInfo slot = i < SlotList.Length ? SlotList[i] : new SlotInfo();
			slot.status = (RoomModel.SlotInfo.Status)slots[i].status;
			RoomModel.UserInfo user = slots[i].userInfo;
			if (user == null)
			{
				slot.clientInfo = null;
			}
			else
			{
				if (slot.clientInfo == null || slot.clientInfo.userId != user.userId)
				{
					slot.clientInfo = new ClientInfo();
				}
				slot.clientInfo.Setup(user, i);
			}
			list[i] = slot;
		}
		SlotList = list;
		buddyInfo = ClientList.FirstOrDefault(c => c != null && !IsLocalClient(c));

		if (m_Client == null && GetLocalClientInfo() != null)
		{
			m_Client = CoopClient.Connect(room.userLobby.id, GetLocalAccessId(), IsRoomOwner());
			m_Client.OnReceive = OnReceivePacket;
		}
	}
	#endregion

	#region 参加者
	public bool IsRoomOwner()
	{
		return RoomInfo != null && RoomInfo.userLobby != null && RoomInfo.userLobby.hostUserId == LocalUserId;
	}

	/// <summary>The player whose game runs the quest's enemies and decides its end.</summary>
	public bool IsHostPlayer()
	{
		return IsRoomOwner();
	}

	/// <summary>Only one player is left in the co-op quest.</summary>
	public bool IsSinglePlayer()
	{
		return ClientList.Count(c => c != null) <= 1;
	}

	public bool IsLocalClient(ClientInfo info)
	{
		return info != null && info.userId == LocalUserId;
	}

	public ClientInfo GetLocalClientInfo()
	{
		return ClientList.FirstOrDefault(c => IsLocalClient(c));
	}

	public int GetLocalAccessId()
	{
		ClientInfo info = GetLocalClientInfo();
		return info != null ? info.slotIndex : (int)OBJECT_ID.NONE;
	}

	/// <summary>Whether the player slot belongs to this player's own party.</summary>
	public bool IsMyChara(int slotNo)
	{
		if (IsCoop2p)
		{
			return Singleton<InGameManager>.I.partyMembers.Contains(Singleton<InGameManager>.I.players[slotNo]);
		}
		return slotNo == GetLocalAccessId();
	}
	#endregion

	#region マッチ
	/// <summary>
	/// The owner confirms the start with the room (OnConfirm), then starts the match.
	/// </summary>
	public void PrepareInvokeMatch()
	{
		if (OnConfirm != null)
		{
			OnConfirm();
		}
		InvokeMatchStart();
	}

	public void InvokeMatchStart()
	{
		StopRefreshRoomInfo();
		m_IsMatchStarted = true;
		if (OnInvokeMatch != null)
		{
			OnInvokeMatch();
		}
		SceneManager.ChangeOutGame(OutGameManager.Scene.GoToInGame);
	}

	public bool IsInLobby()
	{
		return RoomInfo != null && !m_IsMatchStarted;
	}

	public bool IsInGame()
	{
		return RoomInfo != null && m_IsMatchStarted;
	}

	/// <summary>The quest has begun for everyone (every player finished loading it).</summary>
	public bool IsInStage()
	{
		return IsInGame() && IsValidPlayersSettingCompleteStatus();
	}

	public void SetSettingCompleteStatus()
	{
		ClientInfo info = GetLocalClientInfo();
		info.status = ClientStatus.SETTING_COMPLETE;
		Coop_Model_ClientStatus model = new Coop_Model_ClientStatus();
		model.status = (int)info.status;
		SendRoomPacketBroadcast(model, true, false);
	}

	public bool IsValidPlayersSettingCompleteStatus()
	{
		return ClientList.All(c => c == null || c.status >= ClientStatus.SETTING_COMPLETE);
	}

	/// <summary>
	/// Ends the match's real-time link; the quest goes on with the other players' characters left
	/// to their AI.
	/// </summary>
	public void StopMatch(Action onComplete)
	{
		Disconnect();
		m_IsMatchStarted = false;
		if (onComplete != null)
		{
			onComplete();
		}
	}

	public Coop_Model_RoomLeave CreateLoopBackRoomLeavePacket(int accessId)
	{
		Coop_Model_RoomLeave packet = new Coop_Model_RoomLeave();
		packet.accessId = accessId;
		return packet;
	}

	/// <summary>A player left the lobby: its slot is open again.</summary>
	public void ProcessRoomRoomLeavePacket(Coop_Model_RoomLeave packet)
	{
		if (packet.accessId < 0 || packet.accessId >= SlotList.Length)
		{
			return;
		}
		SlotList[packet.accessId].status = RoomModel.SlotInfo.Status.WAITING;
		SlotList[packet.accessId].clientInfo = null;
	}

	/// <summary>A player left the quest: its character goes on by the AI.</summary>
	public void ProcessInGameRoomLeavePacket(Coop_Model_RoomLeave packet)
	{
		if (packet.accessId < 0 || packet.accessId >= SlotList.Length)
		{
			return;
		}
		SlotList[packet.accessId].clientInfo = null;
		Player player = Singleton<InGameManager>.I.players[packet.accessId];
		if (player != null)
		{
			player.CoopMode = StageObject.CoopModeType.STANDALONE;
		}
	}

	/// <summary>The host runs the characters' AI; the others mirror them.</summary>
	public void SetCharacterAIControllerOnDemand(Character character)
	{
		character.CoopMode = IsHostPlayer() ? StageObject.CoopModeType.ORIGINAL : StageObject.CoopModeType.MIRROR;
	}

	public bool CanFail()
	{
		return IsHostPlayer();
	}

	/// <summary>True once no player character of the room is alive: the quest has failed.</summary>
	public bool CheckCoopQuestFailed()
	{
		foreach (Player player in Singleton<InGameManager>.I.players)
		{
			if (player != null && player.IsAlive())
			{
				return false;
			}
		}
		return true;
	}

	public void OnCoopCharacterDeath(Player player)
	{
		if (IsMyChara(player.PlayerSlotNo))
		{
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PLAYER_DEATH));
		}
		CheckCoopQuestFailed();
	}

	public void OnCoopPartyDeath()
	{
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_PARTY_FULLY_DESTROYED));
		CheckCoopQuestFailed();
	}

	/// <summary>This player's party is led by the character of another slot now.</summary>
	public void OnCoopCharacterChange(int slotNo)
	{
		Singleton<CharacterManager>.I.myChara = Singleton<InGameManager>.I.players[slotNo];
	}

	public void CloseCoopDialogs()
	{
		UI_Common common = Singleton<UIManager>.I.CommonUI;
		common.CloseCoopContinueDialog();
		common.CloseCoopRetireDialog();
		common.CloseWaitForContinueDialog();
	}

	public void ShowAppealTimeMessage()
	{
		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.COOP_APPEAL_TIME_MESSAGE));
	}
	#endregion

	#region パケット
	public void SendRoomPacketBroadcast<T>(T model, bool isReliable, bool isLoopback) where T : Coop_Model_Base
	{
		if (m_Client != null)
		{
			m_Client.Broadcast(model, isLoopback);
		}
	}

	public void SendInGameEventPacketBroadcast<T>(T model, bool isReliable = true, Func<Coop_Model_ACK, bool> onAck = null) where T : Coop_Model_Base
	{
		Send(model, false, onAck);
	}

	public void SendInGameEventPacketBroadcast(Coop_Model_Base model, Type type, bool isReliable = true, Func<Coop_Model_ACK, bool> onAck = null)
	{
		Send(model, false, onAck);
	}

	public void SendInGameEventPacketToHost<T>(T model, bool isReliable = true, Func<Coop_Model_ACK, bool> onAck = null) where T : Coop_Model_Base
	{
		Send(model, true, onAck);
	}

	public void SendInGamePacketBroadcast<T>(T model, bool isReliable, Func<Coop_Model_ACK, bool> onAck) where T : Coop_Model_Base
	{
		Send(model, false, onAck);
	}

	void Send(Coop_Model_Base model, bool toHost, Func<Coop_Model_ACK, bool> onAck)
	{
		if (m_Client == null)
		{
			return;
		}
		bool isSent = toHost ? m_Client.SendToHost(model) : m_Client.Broadcast(model, false);
		if (isSent && onAck != null)
		{
			onAck(new Coop_Model_ACK());
		}
	}

	/// <summary>
	/// Room packets: a member's status, its character's emotion, its leaving.
	/// </summary>
	void OnReceivePacket(int from, object packet)
	{
		ClientInfo sender = from >= 0 && from < SlotList.Length ? SlotList[from].clientInfo : null;
		if (packet is Coop_Model_ClientStatus)
		{
			if (sender != null)
			{
				sender.status = (ClientStatus)((Coop_Model_ClientStatus)packet).status;
			}
		}
		else if (packet is Coop_Model_ClientAction)
		{
			if (sender != null && SlotList[from].lobbyPlayer != null)
			{
				SlotList[from].lobbyPlayer.PlayEmotion((Refer.EmotionType)((Coop_Model_ClientAction)packet).actionId);
			}
		}
		else if (packet is Coop_Model_RoomLeave)
		{
			if (IsInGame())
			{
				ProcessInGameRoomLeavePacket((Coop_Model_RoomLeave)packet);
			}
			else
			{
				ProcessRoomRoomLeavePacket((Coop_Model_RoomLeave)packet);
			}
		}
	}

	void Disconnect()
	{
		if (m_Client != null)
		{
			m_Client.Close();
			m_Client = null;
		}
	}
	#endregion
}
