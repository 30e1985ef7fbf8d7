// Stands in for the gotye chat server: an in-process service that keeps the users who are logged in,
// the rooms and groups with their members and messages, and hands each message to the other members'
// clients (GotyeAPI), whose MainLoop delivers it to their listeners. A new world of the engine
// (Engine.Reset) starts a new service.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace gotye
{
	internal class GotyeService
	{
		// Members a room takes before it answers CODE_ROOM_IS_FULL.
		internal const int RoomCapacity = 500;

		internal class Room
		{
			public GotyeRoom Info;
			public List<GotyeAPI> Members = new List<GotyeAPI>();
		}

		internal class Group
		{
			public GotyeGroup Info;
			public List<string> Members = new List<string>();
		}

		static GotyeService s_Current;

		static GotyeService()
		{
			Engine.Resetting += delegate
			{
				s_Current = null;
				GotyeAPI.ResetInstance();
			};
		}

		internal static GotyeService Current
		{
			get
			{
				if (s_Current == null) s_Current = new GotyeService();
				return s_Current;
			}
		}

		readonly Dictionary<string, GotyeAPI> m_Online = new Dictionary<string, GotyeAPI>();
		readonly Dictionary<long, Room> m_Rooms = new Dictionary<long, Room>();
		readonly Dictionary<long, Group> m_Groups = new Dictionary<long, Group>();
		// The voices sent, by message ID, for the members who download them.
		readonly Dictionary<long, byte[]> m_Voices = new Dictionary<long, byte[]>();
		long m_LastMessageId;

		// Logs the client in under the name; a client already logged in under it is put out.
		internal void Login(GotyeAPI client, string name)
		{
			GotyeAPI previous;
			if (m_Online.TryGetValue(name, out previous) && previous != client)
			{
				Logout(previous);
				previous.ForcedOut();
			}
			m_Online[name] = client;
		}

		internal void Logout(GotyeAPI client)
		{
			foreach (Room room in m_Rooms.Values) room.Members.Remove(client);
			GotyeUser user = client.GetCurrentLoginUser();
			if (user != null && m_Online.ContainsKey(user.Name) && m_Online[user.Name] == client) m_Online.Remove(user.Name);
		}

		// The rooms and groups are the ones the game server names: each ID is a room of the service.
		internal Room GetRoom(long id)
		{
			if (id <= 0) return null;
			Room room;
			if (!m_Rooms.TryGetValue(id, out room))
			{
				room = new Room { Info = new GotyeRoom(id) };
				m_Rooms[id] = room;
			}
			return room;
		}

		internal Group GetGroup(long id)
		{
			if (id <= 0) return null;
			Group group;
			if (!m_Groups.TryGetValue(id, out group))
			{
				group = new Group { Info = new GotyeGroup(id) };
				m_Groups[id] = group;
			}
			return group;
		}

		// Stores the message and hands a copy to each other member of its room or group, or to the user.
		internal GotyeStatusCode Send(GotyeAPI client, GotyeMessage message)
		{
			List<GotyeAPI> receivers = new List<GotyeAPI>();
			switch (message.receiverType)
			{
				case GotyeChatTargetType.Room:
					Room room = m_Rooms.ContainsKey(message.receiver.ID) ? m_Rooms[message.receiver.ID] : null;
					if (room == null || !room.Members.Contains(client)) return GotyeStatusCode.CODE_NOT_IN_ROOM;
					receivers.AddRange(room.Members);
					break;
				case GotyeChatTargetType.Group:
					Group group = m_Groups.ContainsKey(message.receiver.ID) ? m_Groups[message.receiver.ID] : null;
					if (group == null || !group.Members.Contains(message.sender.Name)) return GotyeStatusCode.CODE_NOT_IN_GROUP;
					foreach (string name in group.Members)
						if (m_Online.ContainsKey(name)) receivers.Add(m_Online[name]);
					break;
				default:
					if (!m_Online.ContainsKey(message.receiver.Name)) return GotyeStatusCode.CODE_USER_NOT_EXISTS;
					receivers.Add(m_Online[message.receiver.Name]);
					break;
			}
			message.id = ++m_LastMessageId;
			message.date = DateTime.UtcNow;
			if (message.media != null) m_Voices[message.id] = message.media.Data;
			foreach (GotyeAPI receiver in receivers)
			{
				if (receiver != client) receiver.Receive(message.CopyForReceiver());
			}
			return GotyeStatusCode.CODE_OK;
		}

		internal byte[] Voice(long messageId)
		{
			byte[] data;
			return m_Voices.TryGetValue(messageId, out data) ? data : null;
		}
	}
}
