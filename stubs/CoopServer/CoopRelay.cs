// Stands in for the game's real-time co-op server (reached at the lobby's wsHost and wsPorts), which
// is not rebuilt: an in-process relay. A client joins the room of a lobby id under its access id; a
// packet sent to the room reaches the other members (and the sender too when it asks for loopback), a
// packet sent to the host reaches the room's host member; every send is acknowledged.
using System;
using System.Collections.Generic;

namespace CoopServer
{
	public class CoopClient
	{
		static readonly Dictionary<string, List<CoopClient>> rooms = new Dictionary<string, List<CoopClient>>();

		public string RoomId { get; private set; }
		public int AccessId { get; private set; }
		public bool IsHost { get; private set; }
		public bool IsConnected { get { return RoomId != null; } }

		/// <summary>Called with the sender's access id and the packet.</summary>
		public Action<int, object> OnReceive;

		public static CoopClient Connect(string roomId, int accessId, bool isHost)
		{
			var client = new CoopClient { RoomId = roomId, AccessId = accessId, IsHost = isHost };
			List<CoopClient> members;
			if (!rooms.TryGetValue(roomId, out members))
			{
				members = new List<CoopClient>();
				rooms[roomId] = members;
			}
			members.Add(client);
			return client;
		}

		/// <summary>Sends to every member of the room; true once the relay has taken the packet.</summary>
		public bool Broadcast(object packet, bool loopback)
		{
			if (!IsConnected) return false;
			foreach (CoopClient member in rooms[RoomId].ToArray())
			{
				if (member != this || loopback) member.Deliver(AccessId, packet);
			}
			return true;
		}

		public bool SendToHost(object packet)
		{
			if (!IsConnected) return false;
			foreach (CoopClient member in rooms[RoomId].ToArray())
			{
				if (member.IsHost) member.Deliver(AccessId, packet);
			}
			return true;
		}

		public void Close()
		{
			if (!IsConnected) return;
			List<CoopClient> members = rooms[RoomId];
			members.Remove(this);
			if (members.Count == 0) rooms.Remove(RoomId);
			RoomId = null;
		}

		void Deliver(int from, object packet)
		{
			if (OnReceive != null) OnReceive(from, packet);
		}
	}
}
