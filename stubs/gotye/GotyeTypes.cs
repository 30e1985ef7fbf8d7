// Stands in for the gotye chat SDK's data types: status codes, chat targets (user, room, group), the
// message with its voice media, and the enums the game names. Written from the game's callers.
using System;
using System.Collections.Generic;

namespace gotye
{
	public enum GotyeStatusCode
	{
		CODE_OK = 0,
		CODE_WAIT_FOR_CALLBACK,
		CODE_INVALID_ARGUMENT,
		CODE_NOT_LOGIN_YET,
		CODE_FORCELOGOUT,
		CODE_ROOM_NOT_EXIST,
		CODE_ROOM_IS_FULL,
		CODE_NOT_IN_ROOM,
		CODE_NOT_IN_GROUP,
		CODE_USER_NOT_EXISTS,
		CODE_VOICE_TIME_TOO_SHORT,
		CODE_VOICE_BUSY,
		CODE_NOT_FOUND,
	}

	public enum GotyeChatTargetType
	{
		User = 0,
		Room = 1,
		Group = 2,
	}

	public enum GotyeMessageType
	{
		Text = 0,
		Audio = 2,
	}

	public enum GotyeWhineMode
	{
		GotyeWhineModeDefault = 0,
	}

	// What a message is sent to: a user (by name), a room or a group (by ID). Two targets are equal
	// when they are of one kind and name the same user, room or group.
	public class GotyeChatTarget
	{
		public long ID;
		public string Name;

		public GotyeChatTarget(GotyeChatTargetType type) { Type = type; }

		public GotyeChatTargetType Type { get; private set; }

		public override bool Equals(object obj)
		{
			GotyeChatTarget other = obj as GotyeChatTarget;
			if (other == null || other.Type != Type) return false;
			return Type == GotyeChatTargetType.User ? Name == other.Name : ID == other.ID;
		}

		public override int GetHashCode()
		{
			return Type == GotyeChatTargetType.User ? (Name ?? string.Empty).GetHashCode() : ID.GetHashCode() ^ (int)Type;
		}
	}

	public class GotyeUser : GotyeChatTarget
	{
		public string NickName;

		public GotyeUser(string name) : base(GotyeChatTargetType.User) { Name = name; NickName = name; }
	}

	public class GotyeRoom : GotyeChatTarget
	{
		public GotyeRoom(long id) : base(GotyeChatTargetType.Room) { ID = id; Name = "room " + id; }
	}

	public class GotyeGroup : GotyeChatTarget
	{
		public GotyeGroup(long id) : base(GotyeChatTargetType.Group) { ID = id; Name = "group " + id; }
	}

	// A system notice of a group; the game's group listener names it and reads nothing of it.
	public class GotyeNotify
	{
	}

	// A voice recording: its length in milliseconds and its sound (16-bit mono PCM at 8 kHz). A
	// received voice message carries its bytes only once it has been downloaded.
	public class GotyeMedia
	{
		public int Duration;
		public byte[] Data;
	}

	public class GotyeMessage
	{
		public long id;
		public GotyeMessageType type;
		public GotyeUser sender;
		public GotyeChatTarget receiver;
		public GotyeChatTargetType receiverType;
		public string text = string.Empty;
		public GotyeMedia media;
		public DateTime date;
		byte[] m_ExtraData;

		public static GotyeMessage CreateTextMessage(GotyeChatTarget receiver, string text)
		{
			GotyeMessage message = new GotyeMessage();
			message.type = GotyeMessageType.Text;
			message.receiver = receiver;
			message.receiverType = receiver.Type;
			message.text = text;
			return message;
		}

		internal static GotyeMessage CreateAudioMessage(GotyeChatTarget receiver, GotyeMedia media)
		{
			GotyeMessage message = new GotyeMessage();
			message.type = GotyeMessageType.Audio;
			message.receiver = receiver;
			message.receiverType = receiver.Type;
			message.media = media;
			return message;
		}

		public void PutExtraData(byte[] data)
		{
			m_ExtraData = data;
		}

		public byte[] GetExtraData()
		{
			return m_ExtraData;
		}

		// One message: the same ID given by the service when it was sent.
		public bool equals(GotyeMessage other)
		{
			return other != null && (ReferenceEquals(this, other) || (id != 0 && id == other.id));
		}

		// The copy another member receives: the same content, the voice without its bytes until
		// downloaded.
		internal GotyeMessage CopyForReceiver()
		{
			GotyeMessage copy = (GotyeMessage)MemberwiseClone();
			if (media != null) copy.media = new GotyeMedia { Duration = media.Duration };
			return copy;
		}
	}
}

// The SDK's common helpers' namespace, which the board imports and calls nothing of.
namespace gotye.Common { internal static class NamespaceMarker { } }
