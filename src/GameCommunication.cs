/*
 * Runs the in-game chat on the gotye SDK as one shared component. It logs a user in, registers
 * five listener objects whose callbacks sort incoming room and group messages into per-channel
 * lists, and sends text and recorded audio. Initialize gets the API instance,
 * OperateCommonListener wires the callbacks and LoginGotye starts the login. After that,
 * FixedUpdate drives the SDK_STATUS state machine: it rechecks the login, reconnects, re-enters
 * the configured rooms and group every few seconds and flushes queued auto-reconnect messages.
 * Audio playback and recording share m_AudioPlayState, m_AudioSendState and a static counter, so
 * game volume is muted while chat audio runs and restored afterward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using gotye;
using System;

/// <summary>
/// Reached elsewhere through Singleton&lt;GameCommunication&gt;.I. It uses InvokeRepeating and
/// StartCoroutine, so it runs as a Unity component. Its public lists and room fields are read and
/// written directly by other code.
/// </summary>
public class GameCommunication : Singleton<GameCommunication> {


    #region Definitions

    /// <summary>
    /// These on/off enums describe the int flags stored in GotyeStatus: 0 is off and 1 is on. The
    /// getters below compare the raw ints rather than these enum values.
    /// </summary>
    public enum GlobalStatus {
        Totally_Chat_Off = 0,
        Totally_Chat_On = 1,
    }

    public enum RoomStatus: int {
        Room_Chat_Off   = 0,
        Room_Chat_On    = 1,
    }

    public enum BattleStatus: int {
        Battle_Chat_Off = 0,
        Battle_Chat_On  = 1,
    }

    public enum PublicStatus: int {
        Public_Chat_Off = 0,
        Public_Chat_On  = 1,
    }

    public enum PortalStatus: int {
        Portal_Chat_Off = 0,
        Portal_Chat_On  = 1,
    }

    public enum SystemStatus: int {
        System_Chat_Off = 0,
        System_Chat_On  = 1,
    }

    public enum GuildStatus: int {
        Guild_Chat_Off = 0,
        Guild_Chat_On  = 1,
    }

    /// <summary>
    /// Recording lifecycle. StartAudioMessageRecord sets Holding while a 0.2 s delay is pending.
    /// StartDelayedRecording sets Sending once StartTalk is issued. ResetAudioState returns to
    /// Waiting.
    /// </summary>
    public enum AudioSendState {
        Audio_Waiting = 0,
        Audio_Sending = 1,
        Audio_Sent    = 2,
        Audio_Holding = 3,
    }

    /// <summary>
    /// Playback lifecycle. Download means another user's clip is being fetched. Delaying is set by
    /// PlayGotyeMessage, Playing once PlayMessage is issued, and Waiting after StopPlay.
    /// ResetAudioPlayingState moves the state back to Standby.
    /// </summary>
    public enum AudioPlayState {
        Audio_Standby = 0,
        Audio_Download = 1,
        Audio_Playing = 2,
        Audio_Waiting = 3,
        Audio_Delaying = 4,
    }

    /// <summary>
    /// Holds the last status code from entering each of these rooms. UpdateEnteredRoom writes it
    /// and the Get*RoomFull checks read it.
    /// </summary>
    private gotye.GotyeStatusCode   gotyeRoomPortalCode;
    private gotye.GotyeStatusCode   gotyeRoomPublicCode;
    private gotye.GotyeStatusCode   gotyeRoomOfficialCode;

    #endregion // definitions

    #region Status & Info Model

    /// <summary>
    /// Holds channel switches and display limits. The getters test exact values: the "Off" checks
    /// compare to 0 and the "On" checks compare to 1. For example, a stored 2 counts as not off for
    /// public chat but also as not on for room chat.
    /// </summary>
    [System.Serializable]
    public class GotyeStatus {
        public int gotyeGlobalStatus    = 1;
        public int gotyeRoomStatus      = 1;
        public int gotyeBattleStatus    = 1;
        public int gotyePublicStatus    = 1;
        public int gotyePortalStatus    = 1;
        public int gotyeSystemStatus    = 1;
        public int gotyeGuildStatus     = 1;
        public int gotyePublicDispLimit = 20;
        public int gotyePortalDispLimit = 20;
        public int gotyeSystemDispLimit = 20;
        public int gotyeGuildDispLimit  = 20;
    }

    /// <summary>
    /// Room IDs are kept as decimal strings. An empty string or "0" means no room; the Get*RoomID
    /// methods parse them on each call.
    /// </summary>
    [System.Serializable]
    public class GotyeRoomsInfo {
        public string gotyeRoomPortal    = "0";
        public string gotyeRoomPublic    = "0";
        public string gotyeRoomOfficial  = "0";
        public string gotyeRoomGuild     = "0";
    }

    /// <summary>
    /// These are optional hooks for UI code. Each one is invoked only when it is non-null.
    /// </summary>
    public System.Action<string>        updateUserName = null;
    public System.Action<string>        updateGroupName = null;
    public System.Action<GotyeMessage>  updateMessageInfo = null;
    public System.Action<GotyeMessage>  addToMessageList = null;

    public GotyeStatus m_GotyeStatus;
    public GotyeRoomsInfo m_GotyeRooms;

    #endregion // Status & Info Model


    #region Gotye Instance

    private GotyeAPI                    m_GotyeAPI;
    private GotyeUser                   m_GotyeUser;

    private string                      m_GotyeAppKey;
    private string                      m_PackageName;
    private string                      m_UserName;
    private string                      m_Password;

    private string                      m_TestGroupName;
    private List<GotyeGroup>            m_ServerGroupList;
    private GotyeGroup                  m_CurrentGroup;
    private GotyeMessage                m_CurrentMessage;
    private List<GotyeUser>             m_GroupMemberList;

    /// <summary>
    /// Each listener is created once and reused, so RemoveListener receives the same instances that
    /// AddListener was given.
    /// </summary>
    private GotyeLoginListener          m_LoginListener;
    private GotyeChatListener           m_ChatListener;
    private GotyeGroupListener          m_GroupListener;
    private GotyeRoomListener           m_RoomListener;
    private GotyePlayListener           m_PlayListener;

    /// <summary>
    /// JoinGroupCallBack assigns CurrentGroup, and ResetGroupInfo clears it. GroupID is the target
    /// group that JoinGotyeGroupWithID and the periodic group check try to join.
    /// </summary>
    public GotyeGroup CurrentGroup;
    public long GroupID;
    public List<IMMessageBase> GroupMessageList;
    /// <summary>
    /// When true, the next finished login wipes the messages of every local session and the SDK
    /// cache. ClearLocalMessages turns it off and LogoutGotye turns it back on.
    /// </summary>
    private bool m_ClearLocalMessage = true;
    /// <summary>
    /// Raw coop-room messages, kept in arrival order. PopNeedPlayCoopMessage takes them out one at
    /// a time, oldest first.
    /// </summary>
    private List<GotyeMessage> m_CoopMessageList = new List<GotyeMessage>();

    private AudioSendState              m_AudioSendState;
    private AudioPlayState              m_AudioPlayState;
    /// <summary>
    /// Non-null while a recording is pending or in progress. While it is set,
    /// ResetAudioPlayingState will not restore game volume.
    /// </summary>
    private GotyeChatTarget             m_SoundMessageReceiver;
    private GotyeMessage                m_StandbySoundMessage;
    private bool                        m_SentPublicRoomMessage;

    public GotyeRoom PortalRoom;
    public GotyeRoom PublicRoom;
    public GotyeRoom GuildRoom;
    public GotyeRoom OfficalRoom;
    public GotyeRoom CooprateRoom;
    public long CooperateRoomID;

    public List<IMMessageBase> PortalMessageList;
    public List<IMMessageBase> PublicMessageList;
    public List<IMMessageBase> OfficalMessageList;
    public List<IMMessageBase> GuildMessageList;
    /// <summary>
    /// Set to true when an official-room message is stored. Nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool HasNewOfficalMessage;
    public DateTime? SendTime;
    public bool m_CoopChatEnable;

    /// <summary>
    /// Timers in seconds, advanced by Time.deltaTime inside FixedUpdate. Both periods default to 5
    /// s in the constructor.
    /// </summary>
    private float m_ReconnectCounter;
    private float m_ReconnectDeltaTime;
    private float m_RoomCheckDeltaTime;
    private float m_RoomCheckCounter;
    /// <summary>
    /// UI visibility flags. FixedUpdate uses them to decide which optional rooms to keep entered.
    /// </summary>
    public bool IsIMBoardShowing;
    public bool IsPortalRoomShowing;
    private SDK_STATUS m_SdkStatus;
    /// <summary>
    /// Messages waiting to be resent once their room is entered; CheckSendAutoMessage works through
    /// them.
    /// </summary>
    private List<AutoMessage> m_AutoConnectMsgList;


    #endregion // Gotye Instance

    #region private::constructor's & init's & update's

    /// <summary>
    /// Sets defaults only. The SDK is not touched until Initialize runs.
    /// </summary>
    public GameCommunication()
        :base() {
            this.GroupMessageList = new List<IMMessageBase>();
            
            this.PortalMessageList = new List<IMMessageBase>();
            this.PublicMessageList = new List<IMMessageBase>();
            this.OfficalMessageList = new List<IMMessageBase>();
            this.GuildMessageList = new List<IMMessageBase>();
            this.m_CoopChatEnable = true;

            this.m_ReconnectDeltaTime = 5.0f;
            this.m_RoomCheckDeltaTime = 5.0f;
            // Starting the room-check counter at its full period makes the first active
            // FixedUpdate run the room check at once instead of after 5 s.
            this.m_RoomCheckCounter = this.m_RoomCheckDeltaTime;
            this.m_AutoConnectMsgList = new List<AutoMessage>();

            this.m_GotyeStatus = new GotyeStatus();
            this.m_GotyeRooms = new GotyeRoomsInfo();

            this.m_GotyeAppKey = "YOUR_GOTYE_APP_KEY";
            this.m_PackageName = "YOUR_PACKAGE_NAME";

            // This default user name stays in use until SetUserName or DebugSetHost replaces it.
            this.m_UserName = "testchat";

            this.m_TestGroupName = "testchat";
    }


    /// <summary>
    /// Counts play requests that have not yet been reset. PlayAudioMessage increments it and
    /// ResetAudioPlayingState decrements it, never below 0. Game volume comes back only when it
    /// reaches 0.
    /// </summary>
    private static int m_StaticPlayingCounter = 0;
    private static readonly object play_counter_lock = new object();

    /// <summary>
    /// Calls mainLoop every 0.2 s starting immediately. The call is a no-op until Initialize has
    /// set m_GotyeAPI.
    /// </summary>
    public void Start() {
        InvokeRepeating("mainLoop", 0f, 0.2f);
    }

    /// <summary>
    /// InvokeRepeating finds this method by its string name, so renaming it silently stops the
    /// SDK's MainLoop from being called.
    /// </summary>
    private void mainLoop() {
        if (m_GotyeAPI != null) {
            m_GotyeAPI.MainLoop();
        }
    }

    // ゲッター
    public int GetPublicDispLimitNum() { return m_GotyeStatus.gotyePublicDispLimit; }

    public int GetPortalDispLimitNum() { return m_GotyeStatus.gotyePortalDispLimit; }

    public int GetSystemDispLimitNum() { return m_GotyeStatus.gotyeSystemDispLimit; }

    public int GetGuildDispLimitNum() { return m_GotyeStatus.gotyeGuildDispLimit; }

    public bool IsChatTotalOff() { return m_GotyeStatus.gotyeGlobalStatus == 0; }

    public bool IsPublicChatOff() { return m_GotyeStatus.gotyePublicStatus == 0; }

    public bool IsPortalChatOff() { return m_GotyeStatus.gotyePortalStatus == 0; }

    public bool IsSystemChatOff() { return m_GotyeStatus.gotyeSystemStatus == 0; }

    public bool IsGuildChatOff() { return m_GotyeStatus.gotyeGuildStatus == 0; }

    /// <summary>
    /// Returns true only when all four message channels are off. Room and battle chat do not affect
    /// the result.
    /// </summary>
    public bool IsAllChannelFuncOff() {
        return IsPublicChatOff() && IsPortalChatOff()
            && IsSystemChatOff() && IsGuildChatOff();
    }

    public bool IsRoomChatOn() { return m_GotyeStatus.gotyeRoomStatus == 1; }

    public bool IsBattleChatOn() { return m_GotyeStatus.gotyeBattleStatus == 1; }

    /// <summary>
    /// Uses long.Parse, which throws FormatException on non-numeric text. An empty string gives 0.
    /// </summary>
    public long GetPortalRoomID() {
        if (string.IsNullOrEmpty(m_GotyeRooms.gotyeRoomPortal)) {
            return 0;
        }
        return long.Parse(m_GotyeRooms.gotyeRoomPortal);
    }

    public long GetPublicRoomID() {
        if (string.IsNullOrEmpty(m_GotyeRooms.gotyeRoomPublic)) {
            return 0;
        }
        return long.Parse(m_GotyeRooms.gotyeRoomPublic);
    }

    /// <summary>
    /// Unlike the other room IDs, this uses TryParse, so malformed text also yields 0, meaning no
    /// guild room.
    /// </summary>
    public long GetGuildRoomID() {
        if (string.IsNullOrEmpty(m_GotyeRooms.gotyeRoomGuild)) {
            return 0;
        }
        long id = 0;
        long.TryParse(m_GotyeRooms.gotyeRoomGuild, out id);
        return id;
    }

    /// <summary>
    /// Passing 0 stores "0", which GetGuildRoomID reads back as no guild room.
    /// </summary>
    public void SetGuildRoomID(long roomid)
    {
        m_GotyeRooms.gotyeRoomGuild = roomid.ToString();
    }

    /// <summary>
    /// Clears the guild ID first. CheckAndEnterRoom ignores an ID of 0, so this stops FixedUpdate
    /// from entering the room again. It then leaves the current guild room and drops the room and
    /// guild-info references.
    /// </summary>
    public void LeaveGuildRoom()
    {
        Singleton<GameCommunication>.I.SetGuildRoomID (0);
        Singleton<GameCommunication> .I.LeaveRoom (Singleton<GameCommunication>.I.GuildRoom);
        Singleton<GameCommunication>.I.GuildRoom = null;
        Singleton<GlobalDataManager>.I.guildInfoModel = null;
    }

    public long GetOfficialRoomID() {
        if (string.IsNullOrEmpty(m_GotyeRooms.gotyeRoomOfficial)) {
            return 0;
        }
        return long.Parse(m_GotyeRooms.gotyeRoomOfficial);
    }

    /// <summary>
    /// Returns true only when the last enter attempt for this room returned CODE_ROOM_IS_FULL.
    /// Guild and coop rooms have no such tracking.
    /// </summary>
    public bool GetPortalRoomFull() {
        return this.gotyeRoomPortalCode == GotyeStatusCode.CODE_ROOM_IS_FULL;
    }

    public bool GetPublicRoomFull() {
        return this.gotyeRoomPublicCode == GotyeStatusCode.CODE_ROOM_IS_FULL;
    }

    public bool GetOfficialRoomFull() {
        return this.gotyeRoomOfficialCode == GotyeStatusCode.CODE_ROOM_IS_FULL;
    }
    
    public bool IsGotyeAPIValid() { return (m_GotyeAPI != null); }

    private GotyeLoginListener GenerateLoginListener() {
        GotyeLoginListener listener = new GotyeLoginListener();
        listener.onLoginFinishCall = LoginFinishCallBack;
        listener.onLogoutFinishCall = LogoutFinishCallBack;
        return listener;
    }

    private GotyeGroupListener GenerateGroupListener() {
        GotyeGroupListener listener = new GotyeGroupListener();
        listener.onJoinGroupCall = JoinGroupCallBack;
        listener.onLeaveGroupCall = LeaveGroupCallBack;
        listener.onDismissGroupCall = DismissGroupCallBack;
        listener.onKickedGroupCall = KickedGroupCallBack;
        return listener;
    }

    private GotyePlayListener GeneratePlayListener() {
        GotyePlayListener listener = new GotyePlayListener();
        return listener;
    }

    /// <summary>
    /// Both the message-operate and message-receive callbacks go through RefreshReceiveMessage. A
    /// finished download goes to PlayGotyeMessage, which starts playing that clip.
    /// </summary>
    private GotyeChatListener GenerateChatListener() {
        // The listener is built with the current m_GotyeAPI, so it must be created after
        // Initialize. OperateCommonListener enforces this by doing nothing while the API is null.
        GotyeChatListener listener = new GotyeChatListener(m_GotyeAPI);
        listener.onGetMessageListCall = RefreshMessageList;
        listener.onMessageOperateCall = RefreshReceiveMessage;
        listener.onMessageReceiveCall = RefreshReceiveMessage;
        listener.onMessageDownloadCall = PlayGotyeMessage;
        return listener;
    }

    /// <summary>
    /// The enter-room callback is what fills PortalRoom, PublicRoom and the other room fields
    /// through UpdateEnteredRoom.
    /// </summary>
    private GotyeRoomListener GenerateRoomListener() {
        GotyeRoomListener roomListener = new GotyeRoomListener();
        roomListener.onGetRoomInfoCall = DealWithReceivedRoom;
        roomListener.onEnterRoomCall = UpdateEnteredRoom;
        return roomListener;
    }

    #endregion


    #region Some of public not exactly know functions.

    /// <summary>
    /// Builds a string such as "5 | 1 | name": listener count, online state, then the user name or
    /// "NoUser". It requires m_GotyeAPI to be set.
    /// </summary>
    public string GetDebugLoginState() {
        string debugString = string.Empty;
        debugString += m_GotyeAPI.Listeners.Count().ToString();
        debugString += " | " + m_GotyeAPI.getOnLineState().ToString();
        if (m_GotyeUser != null) {
            debugString += " | " + m_GotyeUser.Name;
        }
        else {
            debugString += " | NoUser";
        }
        return debugString;
    }

    public void CheckListenerSize() {
        DebugGotyeLog("listeners cnt : " + m_GotyeAPI.Listeners.Count().ToString());
        foreach (GotyeListener listen in m_GotyeAPI.Listeners) {
            if (listen is GroupListener)
                DebugGotyeLog("Exist GroupListener");
            if (listen is LoginListener)
                DebugGotyeLog("Exist LoginListener");
            if (listen is UserListener)
                DebugGotyeLog("Exist UserListener");
            if (listen is RoomListener)
                DebugGotyeLog("Exist RoomListener");
            if (listen is ChatListener)
                DebugGotyeLog("Exist ChatListener");
            if (listen is PlayListener)
                DebugGotyeLog("Exist PlayListener");
        }
    }

    public void DebugGotyeLog(object debugInfo) {
        string curTime = DateTime.Now.ToString("yyyy-MM-dd   HH:mm:ss   fff");
    }

    /// <summary>
    /// Sets both the login name and the test group name to the same value.
    /// </summary>
    public void DebugSetHost(string name) {
        m_UserName = name;
        m_TestGroupName = name;
    }

    /// <summary>
    /// For example, userid 123 and server_sequence 4 give the login name "123-4".
    /// </summary>
    public void SetUserName(int userid, int server_sequence)
    {
        m_UserName = string.Format( "{0}-{1}", userid, server_sequence );
    }

    public string GetUserName()
    {
        return m_UserName;
    }

#endregion


    #region Group functions

    public long GetCurrentGroupID() { return GroupID; }
    
    /// <summary>
    /// Only sends the leave request. CurrentGroup and the message list are cleared later by
    /// LeaveGroupCallBack through ResetGroupInfo.
    /// </summary>
    public void LeaveGotyeGroup() {
        if (m_GotyeAPI != null && CurrentGroup != null) {
            DebugGotyeLog("leave group: " + CurrentGroup.ID.ToString());
            GotyeStatusCode code = m_GotyeAPI.LeaveGroup(CurrentGroup);
            DebugGotyeLog(code.ToString());
        }
    }

    /// <summary>
    /// Joins by GroupID instead of a group object. It does nothing when the ID is 0 or negative.
    /// </summary>
    public void JoinGotyeGroupWithID() {
        if (m_GotyeAPI != null && GetCurrentGroupID() > 0) {
            DebugGotyeLog("Join group id:" + GetCurrentGroupID().ToString());
            GotyeStatusCode code = m_GotyeAPI.JoinGroupEx(GetCurrentGroupID());
            DebugGotyeLog(code.ToString());
        }
    }

    /// <summary>
    /// Records the requested group in m_CurrentGroup. The public CurrentGroup changes only when
    /// JoinGroupCallBack fires.
    /// </summary>
    public void JoinGotyeGroup(GotyeGroup group) {
        if (group != null) {
            m_CurrentGroup = group;
            DebugGotyeLog("req join group:" + group.Name);
            m_GotyeAPI.JoinGroup(group);
        }
    }

    /// <summary>
    /// Starts an empty message list for the group just joined.
    /// </summary>
    public void JoinGroupCallBack (GotyeGroup group) {
        DebugGotyeLog("JoinGroupCallBack:" + group.ID.ToString());
        CurrentGroup = group;
        GroupMessageList.Clear();
    }

    public void LeaveGroupCallBack (GotyeGroup group) {
        DebugGotyeLog("LeaveGroupCallBack:" + group.ID.ToString());
        ResetGroupInfo();
    }

    public void DismissGroupCallBack(GotyeGroup group, GotyeUser user) {
        DebugGotyeLog("DismissGroupCallBack:" + group.ID.ToString());
        ResetGroupInfo();
    }

    public void KickedGroupCallBack(GotyeGroup group, GotyeUser user) {
        DebugGotyeLog("KickedGroupCallBack:" + group.ID.ToString());
        ResetGroupInfo();
    }

    /// <summary>
    /// Setting GroupID to 0 also stops CheckAndEnterGroup from joining again on the next periodic
    /// check.
    /// </summary>
    private void ResetGroupInfo() {
        this.GroupID = 0;
        CurrentGroup = null;
        GroupMessageList.Clear();
    }

    /// <summary>
    /// Drops messages the factory cannot turn into an IMMessageBase (it returns null). Also drops
    /// messages addressed to any group other than CurrentGroup.
    /// </summary>
    public void HandleGroupMessage(GotyeMessage message) {
        DebugGotyeLog("HandleGroupMessage");
        var data = IMMessageFactory.CreateMessageWithGotyeMessage(message);
        if (data == null) {
            return;
        }
        if (message.receiver.Equals(CurrentGroup)) {
            DebugGotyeLog("add one group message : " + CurrentGroup.ID.ToString());
            GroupMessageList.Add(data);
        }
    }

    /// <summary>
    /// Reports true right after SendMessage returns, whatever status code it gave.
    /// </summary>
    public void SendGroupMessage(IMMessageBase data, Action<bool> onComplete = null) {
        if (CurrentGroup == null) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_NOT_START), null);
            if (onComplete != null) {
                onComplete(false);
            }
            return;
        }
        // AlertChatSystemOn returns true when chat is unusable (not logged in) and has already
        // shown a dialog. True therefore means abort.
        if (AlertChatSystemOn()) {
            if (onComplete != null) {
                onComplete(false);
            }
            return;
        }
        string serialized = IMMessageFactory.Serialize(data, true);
        GotyeMessage test = GotyeMessage.CreateTextMessage(CurrentGroup, serialized);
        m_GotyeAPI.SendMessage(test);
        if (onComplete != null) {
            onComplete(true);
        }
    }

#endregion


    #region Common Listener's & LoginWork => Now in both check mode so don't fix anything

    public void Destroy() {
    }

    /// <summary>
    /// Passes this GameObject's name to a Java-side class through AndroidJavaObject, then
    /// initialises sound.
    /// </summary>
    public void Awake() {
        AndroidJavaObject gotye = new AndroidJavaObject("com.dalvivia.gotye.GotyeOperator");
        gotye.Call("init", new object[] {this.name});

        InitSoundSystem();
    }
    

    /// <summary>
    /// Returns early, leaving m_GotyeAPI null, when there is no user name or global chat is off. A
    /// null API makes mainLoop and FixedUpdate do nothing. Setting Sdk_Waiting starts the
    /// FixedUpdate state machine. Listeners and login are separate steps (OperateCommonListener,
    /// LoginGotye).
    /// </summary>
    public void Initialize() {
        DebugGotyeLog("Initialized: " + this.m_GotyeStatus.gotyeGlobalStatus.ToString() + " | " + this.m_GotyeStatus.gotyeRoomStatus.ToString() + " | " + this.m_GotyeStatus.gotyeBattleStatus.ToString());
        if (string.IsNullOrEmpty(m_UserName)) {
            return;
        }

        if (this.IsChatTotalOff()) {
            return;
        }

        m_GotyeAPI = GotyeAPI.GetInstance();
        m_SdkStatus = SDK_STATUS.Sdk_Waiting;

        GetMicEnable();
    }

    /// <summary>
    /// Does nothing while a user is already recorded. CheckAndReconnect sets m_GotyeUser to null
    /// before calling this, so that a new login happens.
    /// </summary>
    public void LoginGotye() {
        if (m_GotyeAPI != null && m_GotyeUser == null) {
            DebugGotyeLog("try login : " + m_UserName);
            m_GotyeAPI.Login(m_UserName, this.m_Password);
        }
    }

    /// <summary>
    /// Because Initialize sets Sdk_Waiting, a status other than Sdk_None here means the SDK was
    /// already running. The log line treats this as an automatic reconnect. Switching to Sdk_Login
    /// makes the next FixedUpdate check the login at once.
    /// </summary>
    public void LoginFinishCallBack() {
        m_GotyeUser = m_GotyeAPI.GetCurrentLoginUser();
        if (m_SdkStatus != SDK_STATUS.Sdk_None) {
            DebugGotyeLog("auto reconncet as: " + m_UserName);
        }
        m_SdkStatus = SDK_STATUS.Sdk_Login;
        this.m_ReconnectCounter = 0.0f;

        if (updateUserName != null) {
            updateUserName(m_GotyeUser.Name);
        }

        // The cleanup happens only on the first finished login after Initialize or LogoutGotye,
        // because ClearLocalMessages turns the flag off.
        if (this.m_ClearLocalMessage) {
            this.ClearLocalMessages();
            m_GotyeAPI.ClearCache();
        }
    }

    /// <summary>
    /// Turns the flag off first, so the cleanup runs only once per login cycle. A null session list
    /// is skipped.
    /// </summary>
    public void ClearLocalMessages() {
        this.m_ClearLocalMessage = false;
        DebugGotyeLog("clean local messages");
        List<GotyeChatTarget> chatTargets = m_GotyeAPI.GetSessionList();
        if (chatTargets != null) {
            foreach (GotyeChatTarget target in chatTargets) {
                m_GotyeAPI.ClearMessages(target);
            }
        }
    }

    /// <summary>
    /// Puts the default "0" back into every configured room ID, so the periodic checks stop
    /// entering rooms. It also drops the cached portal, public, official and coop rooms and
    /// discards pending auto messages.
    /// </summary>
    public void ResetGotyeRoom() {
        this.m_GotyeRooms = new GotyeRoomsInfo();
        this.PortalRoom = null;
        this.PublicRoom = null;
        this.OfficalRoom = null;
        this.CooprateRoom = null;
        this.CooperateRoomID = 0;
        this.m_AutoConnectMsgList.Clear();
    }

    /// <summary>
    /// Sets Sdk_None first so FixedUpdate stops trying to reconnect. Listeners are removed while
    /// m_GotyeAPI is still set, because OperateCommonListener does nothing once the API is null.
    /// Afterwards Initialize must run again before any new login.
    /// </summary>
    public void LogoutGotye() {
        DebugGotyeLog("logout : " + m_UserName);
        if (m_GotyeAPI != null) {
            m_SdkStatus = SDK_STATUS.Sdk_None;
            // fouce logout 
            this.ResetGotyeRoom();
            OperateCommonListener(false);
            m_GotyeUser = null;
            m_GotyeAPI.Logout();
            m_GotyeAPI = null;
            m_ClearLocalMessage = true;
        }
    }

    /// <summary>
    /// Acts only on forced logouts. It detaches the listeners and sets Sdk_None, which halts
    /// FixedUpdate's reconnect cycle. A normal logout is left as it is.
    /// </summary>
    public void LogoutFinishCallBack(bool isForceLogout) {
        if (isForceLogout) {
            DebugGotyeLog("force logout");
            OperateCommonListener(false);
            m_SdkStatus = SDK_STATUS.Sdk_None;
        }
    }

    /// <summary>
    /// Does nothing when m_GotyeAPI is null. Otherwise it creates any missing listeners, then adds
    /// or removes all five as a set.
    /// </summary>
    public void OperateCommonListener(bool add = true) {

        if (m_GotyeAPI != null) {
            if (m_LoginListener == null) {
                m_LoginListener = GenerateLoginListener();
            }
            if (m_ChatListener == null) {
                m_ChatListener = GenerateChatListener();
            }
            if (m_PlayListener == null) {
                m_PlayListener = GeneratePlayListener();
            }
            if (m_RoomListener == null) {
                m_RoomListener = GenerateRoomListener();
            }
            if (m_GroupListener == null) {
                m_GroupListener = GenerateGroupListener();
            }
            if (add) {
                DebugGotyeLog("Add All Listeners");
                m_GotyeAPI.AddListener(m_LoginListener);
                m_GotyeAPI.AddListener(m_ChatListener);
                m_GotyeAPI.AddListener(m_RoomListener);
                m_GotyeAPI.AddListener(m_PlayListener);
                m_GotyeAPI.AddListener(m_GroupListener);
            } else {
                DebugGotyeLog("Remove All Listeners");
                m_GotyeAPI.RemoveListener(m_LoginListener);
                m_GotyeAPI.RemoveListener(m_ChatListener);
                m_GotyeAPI.RemoveListener(m_RoomListener);
                m_GotyeAPI.RemoveListener(m_PlayListener);
                m_GotyeAPI.RemoveListener(m_GroupListener);
            }
        }
    }
    #endregion


    #region audio part

    /// <summary>
    /// SendRoomMessage sets this after a send to the public room. Only outside code clears it,
    /// through the setter.
    /// </summary>
    public bool SentPublicMsg {
        get { return this.m_SentPublicRoomMessage; }
        set { this.m_SentPublicRoomMessage = value; }
    }

    public bool GetAudioMessageSent() {
        return (m_AudioSendState == AudioSendState.Audio_Sent);
    }

    public bool GetAudioMessageSending() {
        return (m_AudioSendState == AudioSendState.Audio_Sending);
    }

    public bool GetAudioMessageHolding() {
        return (m_AudioSendState == AudioSendState.Audio_Holding);
    }

    public void SetAudioMessageSent() {
        m_AudioSendState = AudioSendState.Audio_Sent;
    }

    public void SetAudioMessageSending() {
        m_AudioSendState = AudioSendState.Audio_Sending;
    }

    public void SetAudioMessageHolding() {
        m_AudioSendState = AudioSendState.Audio_Holding;
    }

    public void ResetAudioState() {
        m_AudioSendState = AudioSendState.Audio_Waiting;
    }

    /// <summary>
    /// Refuses playback while a recording is held or being sent. Otherwise it allows playback only
    /// from Standby.
    /// </summary>
    public bool GetAudioPlayingEnabled() {
        if (GetAudioMessageSending() || GetAudioMessageHolding()) {
            DebugGotyeLog("Message sending, refuse playing");
            return false;
        }
        return (m_AudioPlayState == AudioPlayState.Audio_Standby);
    }

    /// <summary>
    /// For example, two plays raise the counter to 2. The first reset brings it to 1 and changes
    /// nothing else. The second reset brings it to 0, and if no recording is pending, the standby
    /// clip is dropped and game volume is reopened. The floor at 0 absorbs extra resets.
    /// </summary>
    public void ResetAudioPlayingState() {
        m_AudioPlayState = AudioPlayState.Audio_Standby;
        DebugGotyeLog("[Counter at stop]: " + m_StaticPlayingCounter.ToString());
        lock(play_counter_lock){
            m_StaticPlayingCounter --;

            if(m_StaticPlayingCounter < 0)
                m_StaticPlayingCounter = 0;

            if(m_StaticPlayingCounter == 0 && m_SoundMessageReceiver == null){
                m_StandbySoundMessage = null;
                Singleton<SoundManager>.I.ReopenVolumeAfterChat();
            }
        }
    }

    #region private CoopBattle message list functions
    /// <summary>
    /// Returns the live list, so changes made by the caller also affect this queue.
    /// </summary>
    public List<GotyeMessage> GetCoopMessageList() {
        return this.m_CoopMessageList;
    }

    public void ClearCoopMessageList() {
        this.m_CoopMessageList.Clear();
    }

    public bool HasUnPlayCoopMessage() {
        if (this.m_CoopMessageList == null) {
            return false;
        }
        return this.m_CoopMessageList.Count > 0;
    }

    public void AddCoopMessageIntoList(GotyeMessage msg) {
        if (this.m_CoopMessageList != null) {
            if (msg != null) {
                this.m_CoopMessageList.Add(msg);
            }
        }
    }

    public GotyeMessage PopNeedPlayCoopMessage() {
        if (this.HasUnPlayCoopMessage()) {
            GotyeMessage tempMsg = this.m_CoopMessageList[0];
            this.m_CoopMessageList.RemoveAt(0);
            return tempMsg;
        }
        return null;
    }
    #endregion //private CoopBattle message list functions

    #region public::GotyeMessage's

    /// <summary>
    /// Rebuilds the channel lists from a batch through HandleRoomMessageList.
    /// </summary>
    public void RefreshMessageList(List<GotyeMessage> messageList)
    {
        this.HandleRoomMessageList(messageList);
    }

    /// <summary>
    /// updateMessageInfo fires for every message before routing. Only room and group receivers are
    /// routed further; any other receiver type reaches only that callback.
    /// </summary>
    public void RefreshReceiveMessage(GotyeMessage message)
    {
        m_CurrentMessage = message;

        if (updateMessageInfo != null) {
            updateMessageInfo(message);
        }

        switch (message.receiverType) {
            case GotyeChatTargetType.Room:
                this.HandleRoomMessage(message);
                break;
            case GotyeChatTargetType.Group:
                this.HandleGroupMessage(message);
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// Acts according to the current play state. While Delaying, a call cancels by resetting. While
    /// Playing the same clip, a call stops it. While Playing a different clip, the call falls
    /// through to start the new one. While downloading or waiting for a stop, the request is
    /// ignored. Non-audio messages do nothing.
    /// </summary>
    public void PlayAudioMessage(GotyeMessage message) {
        DebugGotyeLog("PlayState : " + m_AudioPlayState.ToString());
        if (m_AudioPlayState == AudioPlayState.Audio_Delaying) {
            ResetAudioPlayingState();
            return;
        }
        else if (m_AudioPlayState == AudioPlayState.Audio_Playing) {
            if (m_StandbySoundMessage != null && m_StandbySoundMessage.equals(message)) {
                StopAudioMessage();
                return;
            }
        }
        else if (m_AudioPlayState == AudioPlayState.Audio_Download || m_AudioPlayState == AudioPlayState.Audio_Waiting) {
            return;
        }
        //再生は止めるが、マイクは止めない
        if (message.type == GotyeMessageType.Audio)
        {
            // Each started play raises the counter under the shared lock. StopAudioMessage does
            // not lower it; only ResetAudioPlayingState does.
            lock(play_counter_lock){
                m_StaticPlayingCounter ++;
            }
            DebugGotyeLog(" [Counter at play]: " + m_StaticPlayingCounter.ToString());
            StopAudioMessage();
            // The user's own clips play directly. Other users' clips are downloaded first, and the
            // download callback (PlayGotyeMessage) plays them. If the download request itself
            // fails, playback is tried anyway.
            if (message.sender == m_GotyeUser)
            {
                PlayGotyeMessage(message);
            }
            else
            {
                m_AudioPlayState = AudioPlayState.Audio_Download;
                GotyeStatusCode code = m_GotyeAPI.DownloadMessage(message);
                if (code != GotyeStatusCode.CODE_OK)
                {
                    PlayGotyeMessage(message);
                }
            }
        }
    }

    /// <summary>
    /// Acts only while Playing. It switches to Waiting, so PlayAudioMessage ignores new requests
    /// until the state is reset to Standby.
    /// </summary>
    public void StopAudioMessage()
    {
        if ((m_GotyeAPI != null) && (m_AudioPlayState == AudioPlayState.Audio_Playing))
        {
            m_AudioPlayState = AudioPlayState.Audio_Waiting;
            m_GotyeAPI.StopPlay();
        }
    }

    /// <summary>
    /// Mutes game volume before playing. Despite its name, StartDelayedPlaying runs at once, in the
    /// same call.
    /// </summary>
    public void PlayGotyeMessage(GotyeMessage message)
    {
        if (message.type == GotyeMessageType.Audio)
        {
            m_AudioPlayState = AudioPlayState.Audio_Delaying;
            m_StandbySoundMessage = message;

            Singleton<SoundManager>.I.CloseVolumeWhenChat();

            StartDelayedPlaying();
        }
    }

    /// <summary>
    /// Proceeds only from Delaying. If PlayMessage fails, the reset lowers the play counter and may
    /// reopen game volume.
    /// </summary>
    public void StartDelayedPlaying() {
        if (m_AudioPlayState != AudioPlayState.Audio_Delaying) {
            return;
        }
        m_AudioPlayState = AudioPlayState.Audio_Playing;
        GotyeStatusCode code = m_GotyeAPI.PlayMessage(m_StandbySoundMessage);
        if (code != GotyeStatusCode.CODE_OK) {
            ResetAudioPlayingState();
        }
    }

    /// <summary>
    /// Stops any playback first. The recording starts only when nothing is already sent or sending
    /// and a receiver is given. The coroutine is started by its string name so that
    /// SendAudioMessage can stop it by the same name.
    /// </summary>
    public void StartAudioMessageRecord(GotyeChatTarget receiver = null) {
        StopAudioMessage();
        if (!GetAudioMessageSent() && !GetAudioMessageSending() && receiver != null) {
            Singleton<SoundManager>.I.CloseVolumeWhenChat();
            this.SetAudioMessageHolding();
            m_SoundMessageReceiver = receiver;
            DebugGotyeLog("on recording audio message through gotye");
            StartCoroutine("StartDelayedRecording");
        }
    }
    /// <summary>
    /// Waits 0.2 s so that a quick release can cancel. SendAudioMessage clears
    /// m_SoundMessageReceiver, and this check then ends the coroutine without recording.
    /// </summary>
    private IEnumerator StartDelayedRecording() {
        yield return new WaitForSeconds(0.2f);
        if (!GetAudioMessageHolding() || m_SoundMessageReceiver == null) {
            yield break;
        }
        this.SetAudioMessageSending();
        GotyeStatusCode code = m_GotyeAPI.StartTalk(m_SoundMessageReceiver, GotyeWhineMode.GotyeWhineModeDefault, false, 15000);

        DebugGotyeLog("recording code state: " + code.ToString());
        // CODE_WAIT_FOR_CALLBACK is the only code treated as success here. Any other code reopens
        // game volume and shows the talk-too-short dialog.
        if (code != GotyeStatusCode.CODE_WAIT_FOR_CALLBACK) {
            Singleton<SoundManager>.I.ReopenVolumeAfterChat();
            Singleton<UIManager>.I.CommonUI.OpenDialog (
                    Dialog.Type.OK,
                    Singleton<MessageManager>.I.GetMessage (Message.Common_msg.IMMESSAGE_TALK_TIME_SHORT),
                    null);
        }
    }

    /// <summary>
    /// When not logged in, this only starts a reconnect and returns. Otherwise it stops the talk if
    /// one is being sent, cancels a pending delayed start and clears the receiver.
    /// </summary>
    public void SendAudioMessage() {
        if (this.CheckAndReconnect()) {
            return;
        }
        if (GetAudioMessageSending()) {
            DebugGotyeLog("on sending audio message through gotye");
            m_GotyeAPI.StopTalk();
        }
        StopCoroutine("StartDelayedRecording");
        m_SoundMessageReceiver = null;
    }

#endregion

#region public coop::book keeping functions

    /// <summary>
    /// This flag decides whether messages from the coop room are queued at all in
    /// HandleRoomMessage.
    /// </summary>
    public void ResetCoopChatEnable() {
        this.m_CoopChatEnable = true;
    }

    public void DisableCoopChat() {
        this.m_CoopChatEnable = false;
    }

    public bool GetCoopChatEnable() {
        return this.m_CoopChatEnable;
    }

    public long GetCooperateRoomID() {
        return this.CooperateRoomID;
    }

    /// <summary>
    /// Returns the cached coop room only when its ID matches CooperateRoomID. Otherwise it asks to
    /// enter the room and returns null. A later call succeeds once UpdateEnteredRoom has stored the
    /// room. An ID of 0 returns null without any request.
    /// </summary>
    public GotyeRoom GetCooperateRoom() {
        if (this.CheckAndReconnect()) {
            return null;
        }
        DebugGotyeLog("GetCooperateRoom: " + this.GetCooperateRoomID().ToString());
        if (this.GetCooperateRoomID() > 0) {
            if (this.CooprateRoom != null && this.CooprateRoom.ID == this.GetCooperateRoomID()) {
                DebugGotyeLog("hit room");
                return this.CooprateRoom;
            } else {
                if (this.CooprateRoom != null) {
                    DebugGotyeLog(m_UserName + " reenter coop Room[" + this.GetCooperateRoomID().ToString() + "] from[" + this.CooprateRoom.ID.ToString() + "]");
                }
                this.EnterRoomWithRoomID(this.GetCooperateRoomID());
            }
        }
        return null;
    }
#endregion

#region public::RoomManagement
    /// <summary>
    /// Returns the room object as soon as the enter request is made. That the room was actually
    /// entered is learned later, when UpdateEnteredRoom runs.
    /// </summary>
    public GotyeRoom EnterRoomWithRoomID(long roomId) {
        DebugGotyeLog("EnterRoomWithRoomID: " + roomId.ToString());

        GotyeRoom room = m_GotyeAPI.RequestRoomInfo(roomId, true);
        if (room != null) {
            DebugGotyeLog("Request to enter Room: " + roomId.ToString());
            EnterRoom(room);
        }
        return room;
    }

    public void DealWithReceivedRoom(GotyeRoom room) {
    }

    /// <summary>
    /// Sorts the entered room by comparing it against the configured IDs in this order: portal,
    /// public, guild, official, coop. The first match wins; for example, if portal and public share
    /// an ID, only PortalRoom is set. The status code is stored whether or not the enter succeeded.
    /// </summary>
    public void UpdateEnteredRoom (GotyeRoom room, GotyeStatusCode code) {
        if (room == null) {
            return;
        }
        if (room.ID == GetPortalRoomID()) {
            PortalRoom = room;
            gotyeRoomPortalCode = code;
            DebugGotyeLog("enterroom portal: " + room.ID.ToString());
        } else if (room.ID == GetPublicRoomID()) {
            PublicRoom = room;
            gotyeRoomPublicCode = code;
            DebugGotyeLog("enterroom public: " + room.ID.ToString());
        } else if (room.ID == GetGuildRoomID()) {
            GuildRoom = room;
            DebugGotyeLog("enterroom guild: " + room.ID.ToString());
        } else if (room.ID == GetOfficialRoomID()) {
            OfficalRoom = room;
            gotyeRoomOfficialCode = code;
            DebugGotyeLog("enterroom official: " + room.ID.ToString());
        } else if (room.ID == GetCooperateRoomID()) {
            CooprateRoom = room;
            DebugGotyeLog("enterroom coop: " + room.ID.ToString());
        }
    }

    public IEnumerator RequestRoomList() {
        yield return 1;
    }

    /// <summary>
    /// Skips the request while not logged in. CheckAndReconnect has then already started a new
    /// login.
    /// </summary>
    public void EnterRoom(GotyeRoom room) {
        if (room == null) {
            return;
        }
        if (this.CheckAndReconnect()) {
            return;
        }
        GotyeStatusCode code = m_GotyeAPI.EnterRoom(room);
        DebugGotyeLog(code);
    }

    /// <summary>
    /// Sends only the leave request. The cached room field and its configured ID remain, so the
    /// periodic check may enter the room again.
    /// </summary>
    public void LeaveRoom(GotyeRoom room) {
        if (room == null || m_GotyeAPI == null) {
            return;
        }
        DebugGotyeLog("Operate LeaveRoom : " + room.ID.ToString());
        GotyeStatusCode code = m_GotyeAPI.LeaveRoom(room);
        DebugGotyeLog(code);
    }

    /// <summary>
    /// Setting the coop ID to 0 keeps FixedUpdate from entering this room again.
    /// </summary>
    public void LeaveCurrentCoopRoom() {
        if (this.CooprateRoom == null) {
            return;
        }
        DebugGotyeLog("Operate LeaveRoom : " + this.CooperateRoomID.ToString());
        GotyeStatusCode code = m_GotyeAPI.LeaveRoom(this.CooprateRoom);
        this.CooprateRoom = null;
        this.CooperateRoomID = 0;
        DebugGotyeLog(code);
    }

    /// <summary>
    /// Reports false when the room is null, the user is not logged in, or the user is not in the
    /// room. In the last case it also asks to enter the room again; the message itself is not
    /// queued here.
    /// </summary>
    public void SendRoomMessage(GotyeRoom room, IMMessageBase data, Action<bool> onComplete = null) {
        if (room == null) {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_NOT_START), null);
            if (onComplete != null) {
                onComplete(false);
            }
            return;
        }
        if (AlertChatSystemOn()) {
            if (onComplete != null) {
                onComplete(false);
            }
            return;
        }
        // This changes the caller's object, so the serialized payload and the visible text both
        // have newlines turned into spaces.
        if (data is IMMessageText) {
            (data as IMMessageText).content.text = (data as IMMessageText).content.text.Replace("\n", " ");
        }
        string serialized = IMMessageFactory.Serialize(data, true);

        if (m_GotyeAPI.IsInRoom(room)) {
            DebugGotyeLog("SendRoomMessage");
            // For text messages the body is replaced by the real text. For other types the body
            // keeps this fixed text, and the full message travels as UTF-8 extra data.
            GotyeMessage test = GotyeMessage.CreateTextMessage(room, "xxx");
            if (data is IMMessageText) {
            test.text = (data as IMMessageText).content.text;
            }
            test.PutExtraData(System.Text.Encoding.UTF8.GetBytes(serialized));
            m_GotyeAPI.SendMessage(test);

            if (room.ID == GetPublicRoomID()) {
                this.SentPublicMsg = true;
            }

            if (onComplete != null) {
                onComplete(true);
            }
        }
        else {
            DebugGotyeLog("re-EnterRoom");
            this.EnterRoom(room);
            if (onComplete != null) {
                onComplete(false);
            }
        }
    }

    public bool IsInRoom(GotyeRoom room) {
        return m_GotyeAPI.IsInRoom(room);
    }

    /// <summary>
    /// Channels are checked in the order portal, official, public, coop, guild, and the first
    /// enabled channel whose room matches takes the message. Coop messages need room or battle chat
    /// on and the coop flag set. They are queued as the raw GotyeMessage, but still only if the
    /// factory could parse them.
    /// </summary>
    public void HandleRoomMessage(GotyeMessage message) {
        DebugGotyeLog("HandleRoomMessage");
        IMMessageBase data = IMMessageFactory.CreateMessageWithGotyeMessage(message);
        if (data == null) {
            return;
        }
        if (!IsPortalChatOff() && message.receiver.Equals(PortalRoom)) {
            DebugGotyeLog("add one portal message : " + PortalRoom.ID.ToString());
            PortalMessageList.Add(data);
        }
        else if (!IsSystemChatOff() && message.receiver.Equals(OfficalRoom)) {
            DebugGotyeLog("add one offical message : " + OfficalRoom.ID.ToString());
            OfficalMessageList.Add(data);
            HasNewOfficalMessage = true;
        }
        else if (!IsPublicChatOff() && message.receiver.Equals(PublicRoom)) {
            DebugGotyeLog("add one public message : " + PublicRoom.ID.ToString());
            PublicMessageList.Add(data);
        }
        else if ((IsRoomChatOn() || IsBattleChatOn()) && message.receiver.Equals(CooprateRoom)) {
            if (GetCoopChatEnable()) {
                m_CoopMessageList.Add(message);
            }
        }
        else if (!IsGuildChatOff() && message.receiver.Equals(GuildRoom)) {
            DebugGotyeLog("add one guild message : " + GuildRoom.ID.ToString());
            GuildMessageList.Add(data);
        }
    }

    /// <summary>
    /// A null or empty batch leaves the lists untouched. Any other batch first empties all four
    /// channel lists, though not the coop queue, so loading one room's history also clears the
    /// other channels.
    /// </summary>
    public void HandleRoomMessageList(List<GotyeMessage> list) {
        DebugGotyeLog("HandleRoomMessageList : " + (list != null ? list.Count : 0));
        if (list == null || list.Count == 0) {
            return;
        }
        PortalMessageList.Clear();
        OfficalMessageList.Clear();
        PublicMessageList.Clear();
        GuildMessageList.Clear();
        foreach (GotyeMessage message in list) {
            HandleRoomMessage(message);
        }
    }

    /// <summary>
    /// Sets the read increment to count before reading local messages for the room. The result then
    /// rebuilds the channel lists.
    /// </summary>
    public void GetRoomMessage(GotyeRoom room, uint count) {
        if (room == null) {
            return;
        }
        DebugGotyeLog("GetRoomMessage");
        m_GotyeAPI.SetMsgReadIncrement(count);
        List<GotyeMessage> list = m_GotyeAPI.GetLocalMessages(room, true);
        HandleRoomMessageList(list);
    }

    /// <summary>
    /// For example " - P1 W0 O1 ": 1 means the portal, public or official room object is held, 0
    /// means it is null.
    /// </summary>
    public string GetDebugRoomState() {
        string debugString = " - ";
        debugString += PortalRoom != null ? "P1 " : "P0 ";
        debugString += PublicRoom != null ? "W1 " : "W0 ";
        debugString += OfficalRoom != null ? "O1 " : "O0 ";
        return debugString;
    }

#endregion

#region public::Sound functions

    public void CheckSound () {
    }

	//GotyeAPI接管マイク状態
	public bool GetMicEnable() {
		return true;
	}

	public void InitSoundSystem() {
	}

	public float GetSystemVolume() {
	return 0f;
	}

	public void SetSystemVolume(float vol) {
	}

    #endregion public::Sound functions

#region public::Auto connect functions

    /// <summary>
    /// Also refreshes m_GotyeUser as a side effect. The user counts as logged in only when the
    /// status is not Sdk_None, the online state is positive and a current user exists.
    /// </summary>
    public bool CheckLoginStatus() {
        if (m_GotyeAPI != null) {
            int onlineState = m_GotyeAPI.getOnLineState();
            m_GotyeUser = m_GotyeAPI.GetCurrentLoginUser();

            DebugGotyeLog("connect state : " + onlineState.ToString());
            if (m_GotyeUser != null) {
                DebugGotyeLog("connect user : " + m_GotyeUser.Name);
            }
            else {
            DebugGotyeLog("No connected user");
            }

            return (m_SdkStatus != SDK_STATUS.Sdk_None
                && onlineState > 0
                && m_GotyeUser != null);
        }
        return false;

    }

    /// <summary>
    /// Returns true when the user is not logged in, and shows the chat-not-started dialog at the
    /// same time.
    /// </summary>
    public bool AlertChatSystemOn() {
        if (!this.CheckLoginStatus()) {
            string message = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.IMMESSAGE_NOT_START);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, null);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when not logged in, meaning the caller should abort. A new login is attempted
    /// only if the API exists and the status is not Sdk_None.
    /// </summary>
    public bool CheckAndReconnect() {
        if (!this.CheckLoginStatus()) {
            if (m_GotyeAPI != null && m_SdkStatus != SDK_STATUS.Sdk_None) {
                DebugGotyeLog("reconnected  as : " + m_UserName);

                // When fewer than five listeners are registered, all five are removed and then
                // added again as a set.
                if (m_GotyeAPI.Listeners != null && m_GotyeAPI.Listeners.Count < 5) {
                    OperateCommonListener(false);
                    OperateCommonListener(true);
                    DebugGotyeLog("re add listener : " + m_GotyeAPI.Listeners.Count.ToString());
                }

                // reset user in case of disconnection
                m_GotyeUser = null;
                // This login call works only because m_GotyeUser was just set to null.
                LoginGotye();
            }
            return true;
        }
        return false;
    }
    #endregion

    #region Auto reconnect

    /// <summary>
    /// connectTime is the number of remaining periodic checks before the message is dropped.
    /// </summary>
    private class AutoMessage {
        public long roomID;
        public IMMessageBase data;
        public int connectTime;
    }

    public void PushAutoReconnectMessage(long roomID, IMMessageBase message, int retryCount) {
        DebugGotyeLog("send auto reconnect message to " + roomID.ToString());
        var msg = new AutoMessage();
        msg.roomID = roomID;
        msg.data = message;
        msg.connectTime = retryCount;
        m_AutoConnectMsgList.Add(msg);
    }

    /// <summary>
    /// Runs once per room check. For example, with retryCount 2 and the room never entered, the
    /// count goes 2→1, then 1→0, then 0→-1 and the message is removed on the third check. Once the
    /// room is entered, the message is sent, its count is forced to 0 and then -1, so it is removed
    /// at once. Removal uses a second list because changing m_AutoConnectMsgList during the foreach
    /// would throw.
    /// </summary>
    public void CheckSendAutoMessage() {
        if (m_GotyeAPI != null && CheckLoginStatus()) {
            if (m_AutoConnectMsgList.Count > 0) {
                var removeList = new List<AutoMessage>();
                foreach (var msg in m_AutoConnectMsgList) {
                    var room = GetRoomFromRoomID(msg.roomID);
                    if (room != null) {
                        if (m_GotyeAPI.IsInRoom(room)) {
                            msg.connectTime = 0;
                            this.SendRoomMessage(room, msg.data);
                        }
                    }
                    DebugGotyeLog("auto reconnect message count: " + msg.connectTime.ToString());
                    msg.connectTime = msg.connectTime - 1;
                    if (msg.connectTime < 0) {
                        removeList.Add(msg);
                    }
                }
                foreach (var msg in removeList) {
                    DebugGotyeLog("auto reconnect message removed");
                    m_AutoConnectMsgList.Remove(msg);
                }
                removeList.Clear();
            }
        }
    }

    /// <summary>
    /// Returns a cached room only when it still carries the configured ID for that channel. An ID
    /// of 0 always gives null.
    /// </summary>
    private GotyeRoom GetRoomFromRoomID(long roomID) {
        if (roomID == 0) {
            return null;
        }
        if ((roomID == GetPortalRoomID()) &&
            (PortalRoom != null && PortalRoom.ID == GetPortalRoomID())) {
            return PortalRoom;
        }
        else if ((roomID == GetPublicRoomID()) &&
            (PublicRoom != null && PublicRoom.ID == GetPublicRoomID())) {
            return PublicRoom;
        }
        else if ((roomID == GetOfficialRoomID()) &&
            (OfficalRoom != null && OfficalRoom.ID == GetOfficialRoomID())) {
            return OfficalRoom;
        }
        else if ((roomID == GetCooperateRoomID()) &&
            (CooprateRoom != null && CooprateRoom.ID == GetCooperateRoomID())) {
            return CooprateRoom;
        }
        else if ((roomID == GetGuildRoomID()) &&
            (GuildRoom != null && GuildRoom.ID == GetGuildRoomID())) {
            return GuildRoom;
        }
        return null;
    }

    /// <summary>
    /// An ID of 0 or less never triggers anything. Otherwise the room is entered again when the
    /// cached room is null, has a different ID, or the API reports the user is not in it. The
    /// return value tells whether a request was made.
    /// </summary>
    private bool CheckAndEnterRoom(GotyeRoom room, long roomID) {
        bool needReEnterRoom = false;
        needReEnterRoom = (roomID > 0) && (
             (
             (room != null) && (room.ID != roomID) //room id not matched
              ) ||
             (room == null) || //not entered room
             ((m_GotyeAPI != null) && (!m_GotyeAPI.IsInRoom(room))) // not in gotye room
           );
        if (needReEnterRoom) {
            DebugGotyeLog("request to enter room: " + roomID.ToString());
            this.EnterRoomWithRoomID(roomID);
        }
        return needReEnterRoom;
    }

    /// <summary>
    /// Triggers only while CurrentGroup is null. It joins by GroupID, not by the group argument.
    /// </summary>
    private bool CheckAndEnterGroup(GotyeGroup group, long groupID) {
        bool needReEnterGroup = false;
        needReEnterGroup = (groupID > 0) && (group == null);
        if (needReEnterGroup) {
            DebugGotyeLog("request to enter group: " + groupID.ToString());
            this.JoinGotyeGroupWithID();
        }
        return needReEnterGroup;
    }
#endregion fixed Update func

    #region private::Frame update functions

    /// <summary>
    /// Runs only when an API exists and the status is beyond Sdk_None. Login checks the session and
    /// moves to Waiting, or to Reconnect if the session is lost. Reconnect calls CheckAndReconnect
    /// and moves to Waiting. Waiting counts past 5 s and goes back to Login. So the login is
    /// checked about every 5 s.
    /// </summary>
    public void FixedUpdate()
    {
        if (m_GotyeAPI != null && m_SdkStatus > SDK_STATUS.Sdk_None) {
            switch (m_SdkStatus) {
                case SDK_STATUS.Sdk_Waiting:
                    m_ReconnectCounter += Time.deltaTime;
                    if (m_ReconnectCounter > m_ReconnectDeltaTime) {
                        m_ReconnectCounter = 0.0f;
                        m_SdkStatus = SDK_STATUS.Sdk_Login;
                    }
                    break;
                case SDK_STATUS.Sdk_Reconnect:
                    this.CheckAndReconnect();
                    m_ReconnectCounter = 0.0f;
                    m_SdkStatus = SDK_STATUS.Sdk_Waiting;
                    break;
                case SDK_STATUS.Sdk_Login:
                    if (!CheckLoginStatus()) {
                        m_SdkStatus = SDK_STATUS.Sdk_Reconnect;
                    }
                    else {
                        m_ReconnectCounter = 0.0f;
                        m_SdkStatus = SDK_STATUS.Sdk_Waiting;
                    }
                    break;
                default:
                    break;
            }

            // Runs the room and group checks once per m_RoomCheckDeltaTime; in between, the
            // counter only grows.
            if (m_RoomCheckCounter >= m_RoomCheckDeltaTime) {
                // reset counter and start join room check
                m_RoomCheckCounter = 0.0f;
                // The guild room is also checked again below, and the portal room may be checked
                // twice when both UI flags are set.
                if (IsIMBoardShowing) {
                    this.CheckAndEnterRoom(this.PortalRoom, this.GetPortalRoomID());
                    this.CheckAndEnterRoom(this.PublicRoom, this.GetPublicRoomID());
                    this.CheckAndEnterRoom(this.GuildRoom, this.GetGuildRoomID());
                }
                if (IsPortalRoomShowing) {
                    this.CheckAndEnterRoom(this.PortalRoom, this.GetPortalRoomID());
                }

                // enter room of user necessarily
                this.CheckAndEnterRoom(this.GuildRoom, this.GetGuildRoomID());
                this.CheckAndEnterRoom(this.OfficalRoom, this.GetOfficialRoomID());
                this.CheckAndEnterRoom(this.CooprateRoom, this.GetCooperateRoomID());

                // check group
                this.CheckAndEnterGroup(this.CurrentGroup, this.GetCurrentGroupID());

                // perform message sending
                this.CheckSendAutoMessage();
            }
            else {
                // just plus up
                m_RoomCheckCounter += Time.deltaTime;
            }
        }
    }

#endregion


    #region Can not be changed
    /// <summary>
    /// FixedUpdate's "&gt; Sdk_None" test depends on Sdk_None being 0 and every active state having
    /// a larger value.
    /// </summary>
    enum SDK_STATUS {
        Sdk_None = 0,
        Sdk_Login,
        Sdk_Reconnect,
        Sdk_Waiting,
    }
    #endregion
}
