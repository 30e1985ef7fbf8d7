// Stands in for the gotye chat SDK's client (GotyeAPI): logs a user into the in-process chat service
// (GotyeService.cs), enters rooms and joins groups, sends and receives messages, records voice messages
// (silence of the held length: there is no microphone) and "plays" them for their length (nothing is
// heard). Every result reaches the registered listeners from MainLoop, which the game calls each tick.
// GetInstance is the game's client; another client (new GotyeAPI()) is another user on the same service.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace gotye
{
	public class GotyeAPI
	{
		// Bytes of recorded sound per millisecond (8 kHz, 16-bit mono) and the shortest voice message.
		const int BytesPerMillisecond = 16;
		const int ShortestTalk = 300;

		static GotyeAPI s_Instance;

		readonly GotyeService m_Service;
		readonly List<GotyeListener> m_Listeners = new List<GotyeListener>();
		readonly Queue<Action> m_Pending = new Queue<Action>();
		// Local history per chat target, oldest first.
		readonly Dictionary<GotyeChatTarget, List<GotyeMessage>> m_Sessions = new Dictionary<GotyeChatTarget, List<GotyeMessage>>();
		readonly Dictionary<long, byte[]> m_Downloaded = new Dictionary<long, byte[]>();
		uint m_ReadIncrement = 10;
		GotyeUser m_User;

		GotyeChatTarget m_TalkTarget;
		float m_TalkStart;
		int m_TalkLimit;
		GotyeMessage m_Playing;
		float m_PlayEnd;

		public static GotyeAPI GetInstance()
		{
			if (s_Instance == null) s_Instance = new GotyeAPI();
			return s_Instance;
		}

		internal static void ResetInstance()
		{
			s_Instance = null;
		}

		public GotyeAPI()
		{
			m_Service = GotyeService.Current;
		}

		public List<GotyeListener> Listeners
		{
			get { return m_Listeners; }
		}

		public void AddListener(GotyeListener listener)
		{
			m_Listeners.Add(listener);
		}

		public void RemoveListener(GotyeListener listener)
		{
			m_Listeners.Remove(listener);
		}

		// Delivers what has come in since the last call to the listeners, and ends a play whose time is up.
		public void MainLoop()
		{
			if (m_Playing != null && Time.realtimeSinceStartup >= m_PlayEnd)
			{
				m_Playing = null;
				Post<PlayListener>(l => l.onPlayStop(GotyeStatusCode.CODE_OK));
			}
			int count = m_Pending.Count;
			for (int i = 0; i < count; i++) m_Pending.Dequeue()();
		}

		void Post<T>(Action<T> call) where T : class, GotyeListener
		{
			m_Pending.Enqueue(delegate
			{
				foreach (GotyeListener listener in m_Listeners.ToArray())
				{
					T target = listener as T;
					if (target != null) call(target);
				}
			});
		}

		#region Login

		public GotyeStatusCode Login(string name, string password)
		{
			if (string.IsNullOrEmpty(name)) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			if (m_User != null) m_Service.Logout(this);
			m_Service.Login(this, name);
			m_User = new GotyeUser(name);
			GotyeUser user = m_User;
			Post<LoginListener>(l => l.onLogin(GotyeStatusCode.CODE_OK, user));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		public GotyeStatusCode Logout()
		{
			if (m_User == null) return GotyeStatusCode.CODE_NOT_LOGIN_YET;
			m_Service.Logout(this);
			m_User = null;
			m_TalkTarget = null;
			Post<LoginListener>(l => l.onLogout(GotyeStatusCode.CODE_OK));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		// The same name logged in on another client.
		internal void ForcedOut()
		{
			m_User = null;
			m_TalkTarget = null;
			Post<LoginListener>(l => l.onLogout(GotyeStatusCode.CODE_FORCELOGOUT));
		}

		// 1 while logged in, 0 when not.
		public int getOnLineState()
		{
			return m_User != null ? 1 : 0;
		}

		public GotyeUser GetCurrentLoginUser()
		{
			return m_User;
		}

		#endregion

		#region Rooms and groups

		public GotyeRoom RequestRoomInfo(long roomId, bool fromServer)
		{
			GotyeService.Room room = m_Service.GetRoom(roomId);
			if (room == null) return null;
			GotyeRoom info = new GotyeRoom(roomId) { Name = room.Info.Name };
			Post<RoomListener>(l => l.onRequestRoomInfo(GotyeStatusCode.CODE_OK, info));
			return info;
		}

		public GotyeStatusCode EnterRoom(GotyeRoom room)
		{
			if (room == null) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			if (m_User == null) return GotyeStatusCode.CODE_NOT_LOGIN_YET;
			GotyeService.Room entry = m_Service.GetRoom(room.ID);
			if (entry == null) return GotyeStatusCode.CODE_ROOM_NOT_EXIST;
			GotyeStatusCode code = GotyeStatusCode.CODE_OK;
			if (!entry.Members.Contains(this))
			{
				if (entry.Members.Count >= GotyeService.RoomCapacity) code = GotyeStatusCode.CODE_ROOM_IS_FULL;
				else entry.Members.Add(this);
			}
			Post<RoomListener>(l => l.onEnterRoom(code, room));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		public bool IsInRoom(GotyeRoom room)
		{
			if (room == null || m_User == null) return false;
			GotyeService.Room entry = m_Service.GetRoom(room.ID);
			return entry != null && entry.Members.Contains(this);
		}

		public GotyeStatusCode LeaveRoom(GotyeRoom room)
		{
			if (!IsInRoom(room)) return GotyeStatusCode.CODE_NOT_IN_ROOM;
			m_Service.GetRoom(room.ID).Members.Remove(this);
			Post<RoomListener>(l => l.onLeaveRoom(GotyeStatusCode.CODE_OK, room));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		public GotyeStatusCode JoinGroupEx(long groupId)
		{
			if (m_User == null) return GotyeStatusCode.CODE_NOT_LOGIN_YET;
			GotyeService.Group group = m_Service.GetGroup(groupId);
			if (group == null) return GotyeStatusCode.CODE_NOT_FOUND;
			if (!group.Members.Contains(m_User.Name)) group.Members.Add(m_User.Name);
			GotyeGroup info = new GotyeGroup(groupId) { Name = group.Info.Name };
			Post<GroupListener>(l => l.onJoinGroup(GotyeStatusCode.CODE_OK, info));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		public GotyeStatusCode JoinGroup(GotyeGroup group)
		{
			if (group == null) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			return JoinGroupEx(group.ID);
		}

		public GotyeStatusCode LeaveGroup(GotyeGroup group)
		{
			if (group == null) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			if (m_User == null) return GotyeStatusCode.CODE_NOT_LOGIN_YET;
			GotyeService.Group entry = m_Service.GetGroup(group.ID);
			if (entry == null || !entry.Members.Remove(m_User.Name)) return GotyeStatusCode.CODE_NOT_IN_GROUP;
			Post<GroupListener>(l => l.onLeaveGroup(GotyeStatusCode.CODE_OK, group));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		#endregion

		#region Messages

		public GotyeStatusCode SendMessage(GotyeMessage message)
		{
			if (message == null || message.receiver == null) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			GotyeStatusCode code = GotyeStatusCode.CODE_NOT_LOGIN_YET;
			if (m_User != null)
			{
				message.sender = m_User;
				code = m_Service.Send(this, message);
				if (code == GotyeStatusCode.CODE_OK) Keep(message);
			}
			Post<ChatListener>(l => l.onSendMessage(code, message));
			return code;
		}

		// A message of another member, from the service.
		internal void Receive(GotyeMessage message)
		{
			Keep(message);
			Post<ChatListener>(l => l.onReceiveMessage(GotyeStatusCode.CODE_OK, message));
		}

		void Keep(GotyeMessage message)
		{
			GotyeChatTarget session = message.receiverType == GotyeChatTargetType.User && message.receiver.Equals(m_User)
				? message.sender : message.receiver;
			List<GotyeMessage> list;
			if (!m_Sessions.TryGetValue(session, out list))
			{
				list = new List<GotyeMessage>();
				m_Sessions[session] = list;
			}
			list.Add(message);
		}

		public List<GotyeChatTarget> GetSessionList()
		{
			return new List<GotyeChatTarget>(m_Sessions.Keys);
		}

		public GotyeStatusCode ClearMessages(GotyeChatTarget target)
		{
			return m_Sessions.Remove(target) ? GotyeStatusCode.CODE_OK : GotyeStatusCode.CODE_NOT_FOUND;
		}

		// Drops the voices downloaded so far.
		public GotyeStatusCode ClearCache()
		{
			m_Downloaded.Clear();
			return GotyeStatusCode.CODE_OK;
		}

		public void SetMsgReadIncrement(uint count)
		{
			m_ReadIncrement = count;
		}

		// The latest messages kept for the target, at most the read increment, oldest first.
		public List<GotyeMessage> GetLocalMessages(GotyeChatTarget target, bool more)
		{
			List<GotyeMessage> list;
			if (!m_Sessions.TryGetValue(target, out list)) return new List<GotyeMessage>();
			int count = Math.Min(list.Count, (int)m_ReadIncrement);
			return list.GetRange(list.Count - count, count);
		}

		#endregion

		#region Voice

		// Starts recording a voice message for the target; StopTalk (or the time limit) ends it.
		public GotyeStatusCode StartTalk(GotyeChatTarget target, GotyeWhineMode mode, bool realtime, int maxDuration)
		{
			if (target == null) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			if (m_User == null) return GotyeStatusCode.CODE_NOT_LOGIN_YET;
			if (m_TalkTarget != null) return GotyeStatusCode.CODE_VOICE_BUSY;
			m_TalkTarget = target;
			m_TalkStart = Time.realtimeSinceStartup;
			m_TalkLimit = maxDuration;
			Post<ChatListener>(l => l.onStartTalk(GotyeStatusCode.CODE_OK, realtime, (int)target.Type, target));
			return GotyeStatusCode.CODE_WAIT_FOR_CALLBACK;
		}

		// Ends the recording: a voice message of the held length (at most the limit) for the game to send.
		public GotyeStatusCode StopTalk()
		{
			if (m_TalkTarget == null) return GotyeStatusCode.CODE_VOICE_BUSY;
			int duration = (int)Math.Round((Time.realtimeSinceStartup - m_TalkStart) * 1000f);
			if (m_TalkLimit > 0) duration = Math.Min(duration, m_TalkLimit);
			GotyeChatTarget target = m_TalkTarget;
			m_TalkTarget = null;
			if (duration < ShortestTalk)
			{
				Post<ChatListener>(l => l.onStopTalk(GotyeStatusCode.CODE_VOICE_TIME_TOO_SHORT, null, false));
				return GotyeStatusCode.CODE_OK;
			}
			GotyeMedia media = new GotyeMedia { Duration = duration, Data = new byte[duration * BytesPerMillisecond] };
			GotyeMessage message = GotyeMessage.CreateAudioMessage(target, media);
			message.sender = m_User;
			Post<ChatListener>(l => l.onStopTalk(GotyeStatusCode.CODE_OK, message, false));
			return GotyeStatusCode.CODE_OK;
		}

		// Fetches the sound of a received voice message from the service.
		public GotyeStatusCode DownloadMessage(GotyeMessage message)
		{
			if (message == null || message.type != GotyeMessageType.Audio) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			if (m_User == null) return GotyeStatusCode.CODE_NOT_LOGIN_YET;
			byte[] data = m_Service.Voice(message.id);
			if (data == null) return GotyeStatusCode.CODE_NOT_FOUND;
			m_Downloaded[message.id] = data;
			message.media.Data = data;
			Post<ChatListener>(l => l.onDownloadMessage(GotyeStatusCode.CODE_OK, message));
			return GotyeStatusCode.CODE_OK;
		}

		// "Plays" a voice message whose sound is here: it runs for its length, then onPlayStop.
		public GotyeStatusCode PlayMessage(GotyeMessage message)
		{
			if (message == null || message.type != GotyeMessageType.Audio || message.media == null) return GotyeStatusCode.CODE_INVALID_ARGUMENT;
			if (message.media.Data == null && !m_Downloaded.ContainsKey(message.id)) return GotyeStatusCode.CODE_NOT_FOUND;
			StopPlay();
			m_Playing = message;
			m_PlayEnd = Time.realtimeSinceStartup + message.media.Duration / 1000f;
			Post<PlayListener>(l => l.onPlayStart(GotyeStatusCode.CODE_OK, message));
			return GotyeStatusCode.CODE_OK;
		}

		public GotyeStatusCode StopPlay()
		{
			if (m_Playing == null) return GotyeStatusCode.CODE_OK;
			m_Playing = null;
			Post<PlayListener>(l => l.onPlayStop(GotyeStatusCode.CODE_OK));
			return GotyeStatusCode.CODE_OK;
		}

		#endregion
	}
}
