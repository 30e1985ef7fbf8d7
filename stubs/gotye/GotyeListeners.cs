// Stands in for the gotye chat SDK's listener interfaces: what the service calls back on the listeners
// the game registers with GotyeAPI.AddListener (delivered from GotyeAPI.MainLoop).
using System.Collections.Generic;

namespace gotye
{
	public interface GotyeListener
	{
	}

	public interface LoginListener : GotyeListener
	{
		void onLogin(GotyeStatusCode code, GotyeUser loginUser);
		void onLogout(GotyeStatusCode code);
	}

	public interface ChatListener : GotyeListener
	{
		void onSendMessage(GotyeStatusCode code, GotyeMessage message);
		void onReceiveMessage(GotyeStatusCode code, GotyeMessage message);
		void onDownloadMessage(GotyeStatusCode code, GotyeMessage message);
		void onStartTalk(GotyeStatusCode code, bool isRealTime, int targetType, GotyeChatTarget target);
		void onStopTalk(GotyeStatusCode code, GotyeMessage message, bool isVoiceReal);
	}

	public interface RoomListener : GotyeListener
	{
		void onEnterRoom(GotyeStatusCode code, GotyeRoom room);
		void onLeaveRoom(GotyeStatusCode code, GotyeRoom room);
		void onRequestRoomInfo(GotyeStatusCode code, GotyeRoom room);
	}

	public interface GroupListener : GotyeListener
	{
		void onJoinGroup(GotyeStatusCode code, GotyeGroup group);
		void onLeaveGroup(GotyeStatusCode code, GotyeGroup group);
	}

	public interface PlayListener : GotyeListener
	{
		void onPlayStart(GotyeStatusCode code, GotyeMessage message);
		void onPlayStop(GotyeStatusCode code);
	}

	public interface UserListener : GotyeListener
	{
	}
}
