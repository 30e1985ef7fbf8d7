using System;
using System.IO;
using System.Text;
using System.Threading;
using gotye;
using UnityEngine;
using Xunit;

// The chat from the Host's start: its login and rooms, the board (the player's text, emotion and voice,
// another player's message), co-op invitations; then the rules they rest on (channels switched off, the
// display limit, the chat interval).
public class ChatTests : IDisposable
{
	const string Board = "UI_IMBoard(Clone)";
	const string Rows = Board + "/m_MessageList/";

	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "chat-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// The login, then time for the chat: it logs in and checks its rooms every five seconds.
	void LogIn(string server = null)
	{
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("wait 12");
	}

	// The stand-in server's data with the check register's chat settings changed.
	string ChatSettings(string from, string to)
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string file = Path.Combine(server, "ajax", "regist", "checkregister.json");
		string text = File.ReadAllText(file);
		Assert.Contains(from, text);
		File.WriteAllText(file, text.Replace(from, to));
		return server;
	}

	// The message icon of the extra menu, which sits in the top menu the area opens.
	void OpenBoard()
	{
		host.Execute("call UI_Menu(Clone)/m_TopMenu/UI_ExtraMenu(Clone) OnClickIMMessageIcon");
		host.Execute("wait 6");
	}

	static string Text(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	// Another player on the same chat service: a second client of the SDK, in the room.
	static GotyeAPI OtherPlayer(GotyeRoom room)
	{
		GotyeAPI other = new GotyeAPI();
		other.Login("2005-1", null);
		other.EnterRoom(room);
		return other;
	}

	// Sends as the game does: the text as the message's text, the whole message as its extra data.
	static void Send(GotyeAPI client, GotyeRoom room, IMMessageBase message, string text = "")
	{
		message.gotyeUserName = "2005-1";
		message.name = "Erin";
		GotyeMessage sent = GotyeMessage.CreateTextMessage(room, text);
		sent.PutExtraData(Encoding.UTF8.GetBytes(IMMessageFactory.Serialize(message, true)));
		Assert.Equal(GotyeStatusCode.CODE_OK, client.SendMessage(sent));
	}

	static IMMessageText TextMessage(string text)
	{
		IMMessageText message = IMMessageFactory.createMessage<IMMessageText>();
		message.content.text = text;
		return message;
	}

	[Fact]
	public void ChatLogsInAndEntersTheRoomsTheServerNames()
	{
		LogIn();

		GameCommunication chat = Singleton<GameCommunication>.I;
		Assert.True(chat.CheckLoginStatus());
		Assert.Equal("1-1", chat.GetUserName());
		Assert.Equal(1003, chat.OfficalRoom.ID);
		Assert.Equal(1004, chat.GuildRoom.ID);
		Assert.True(chat.IsInRoom(chat.OfficalRoom) && chat.IsInRoom(chat.GuildRoom));
		Assert.Null(chat.PublicRoom);

		OpenBoard();

		Assert.Equal(1002, chat.PublicRoom.ID);
		Assert.Equal(1001, chat.PortalRoom.ID);
		Assert.True(chat.IsInRoom(chat.PublicRoom) && chat.IsInRoom(chat.PortalRoom));
		Assert.Equal("World", Text(Board + "/m_TitleLabel"));
	}

	[Fact]
	public void BoardSendsTextEmotionAndVoiceAndShowsAnotherPlayersMessage()
	{
		LogIn();
		OpenBoard();

		host.Execute("input " + Board + "/m_textInput Hello");
		host.Execute("call " + Board + " SendTextMessage");
		host.Execute("call " + Board + " OnButton EmotionButton");
		host.Execute("call " + Board + "/UI_IMEmotionList(Clone)/m_Container/UI_IMEmotionListItem(Clone) OnButton");
		host.Execute("wait 1");
		host.Execute("call " + Board + " OnButton AudioButton");
		host.Execute("call " + Board + " OnStartTalk");
		host.Execute("wait 2");
		host.Execute("call " + Board + " OnStopTalk");
		Send(OtherPlayer(Singleton<GameCommunication>.I.PublicRoom), Singleton<GameCommunication>.I.PublicRoom, TextMessage("Hi"), "Hi");
		host.Execute("wait 1");

		Assert.Equal("Hello", Text(Rows + "UI_IMMessageMe(Clone)/textLabel"));
		Assert.Equal("IMEmotion/1.png", Text(Rows + "UI_IMMessageEmotionMe(Clone)/textLabel"));
		Assert.Equal("2\"", Text(Rows + "UI_IMMessageAudioMe(Clone)/textLabel"));
		Assert.Equal("Hi", Text(Rows + "UI_IMMessage(Clone)/textLabel"));
		Assert.StartsWith("Erin", Text(Rows + "UI_IMMessage(Clone)/nameLabel"));
	}

	[Fact]
	public void InvitationToACoopRoomArrivesAndOpensTheRoom()
	{
		LogIn();
		OpenBoard();
		GotyeRoom portal = Singleton<GameCommunication>.I.PortalRoom;
		IMMessagePortal invitation = IMMessageFactory.createMessage<IMMessagePortal>();
		invitation.content.gameType = (int)CoopManager.GameType.Coop4;
		invitation.content.partyNumber = "17002";
		invitation.content.questId = 90011;
		invitation.content.difficulty = 1;
		invitation.content.questName = "Goblin Den";
		Send(OtherPlayer(portal), portal, invitation);
		host.Execute("wait 1");

		host.Execute("call " + Board + " OnButton ProtalButton");
		Assert.Equal("17002 is looking for partners for 1 (Goblin Den).", Text(Rows + "UI_IMMessage(Clone)/textLabel"));
		host.Execute("call " + Rows + "UI_IMMessage(Clone) OnButton " + Rows + "UI_IMMessage(Clone)");

		Assert.Equal(OutGameManager.Scene.Portal, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal("17002", Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber);
		Assert.False(Singleton<OutGameManager>.I.IMBoard.gameObject.activeSelf);
	}

	// A channel the status switches off: its tab takes no touch, the board opens on the next channel,
	// and the messages of its room are not kept.
	[Fact]
	public void ChannelSwitchedOffTakesNoTouchAndKeepsNoMessages()
	{
		LogIn(ChatSettings("\"gotyePublicStatus\": 1", "\"gotyePublicStatus\": 0"));
		OpenBoard();
		GotyeRoom world = new GotyeRoom(1002);
		Send(OtherPlayer(world), world, TextMessage("Hi"), "Hi");
		host.Execute("wait 1");

		Assert.Equal("Co-op", Text(Board + "/m_TitleLabel"));
		Assert.Contains("collider", host.Execute("tap " + Board + "/m_PublicButton"));
		Assert.Empty(Singleton<GameCommunication>.I.PublicMessageList);
	}

	[Fact]
	public void ChatSwitchedOffWhollyNeverLogsIn()
	{
		LogIn(ChatSettings("\"gotyeGlobalStatus\": 1", "\"gotyeGlobalStatus\": 0"));

		Assert.False(Singleton<GameCommunication>.I.CheckLoginStatus());
		Assert.Null(GotyeAPI.GetInstance().GetCurrentLoginUser());
	}

	// The board shows a channel's latest messages up to the server's display limit.
	[Fact]
	public void BoardShowsNoMoreThanTheDisplayLimit()
	{
		LogIn(ChatSettings("\"gotyePublicDispLimit\": 20", "\"gotyePublicDispLimit\": 3"));
		OpenBoard();
		GotyeRoom world = Singleton<GameCommunication>.I.PublicRoom;
		GotyeAPI other = OtherPlayer(world);
		for (int i = 1; i <= 5; i++)
			Send(other, world, TextMessage("Hi " + i), "Hi " + i);
		host.Execute("wait 1");

		UI_IMMessage[] rows = GameHost.FindObject(Board + "/m_MessageList").GetComponentsInChildren<UI_IMMessage>();
		Assert.Equal(new[] { "Hi 3", "Hi 4", "Hi 5" }, Array.ConvertAll(rows, r => r.textLabel.text));
	}

	// After a message to the world channel the talk bar waits the server's interval, also when the
	// board is opened again, and is free once the interval has passed.
	[Fact]
	public void TalkBarWaitsTheChatIntervalAfterAWorldMessage()
	{
		LogIn(ChatSettings("\"chatInterval\": 30", "\"chatInterval\": 2"));
		OpenBoard();
		host.Execute("input " + Board + "/m_textInput Hello");
		host.Execute("call " + Board + " SendTextMessage");
		host.Execute("wait 0.1");

		Assert.StartsWith("You can send a message again in ", Text(Board + "/m_talkbarDisableLabel"));
		host.Execute("call " + Board + " OnButton CloseButton");
		OpenBoard();
		Assert.NotNull(GameHost.FindObject(Board + "/m_talkbarDisableSprite"));

		Thread.Sleep(2100);
		host.Execute("wait 1");
		Assert.Null(GameHost.FindObject(Board + "/m_talkbarDisableSprite"));
	}
}
