using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The co-op portal from the Host's start: its menus down to a quest and a room, the rooms (created,
// published, joined), the co-op unit, the talk button and the online dialog; then the rules they rest on.
public class PortalTests : IDisposable
{
	/// <summary>
	/// Slots ends with a slash, so a slot path is Slots plus its item, e.g. Slots + "2_Player/Wait"
	/// for the second slot's waiting marker.
	/// </summary>
	const string Portal = "UI_Portal(Clone)";
	const string Room = Portal + "/Panel (Portal)/Room";
	const string Slots = Room + "/Panel Player List/";

	/// <summary>
	/// xUnit builds a new instance for each test, so each test gets its own Host and its own
	/// randomly named data folder.
	/// </summary>
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "portal-tests-" + Path.GetRandomFileName());

	/// <summary>
	/// There is no constructor: each test starts the Host itself, through OpenPortal or host.Start.
	/// The Host is stopped before the folder it was started on is deleted, and the recursive delete
	/// also removes any server copy made under it.
	/// </summary>
	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// Logs in, answers the area's graphics question No, then the portal button of the bottom menu.
	void OpenPortal(string server = null)
	{
		// A null server is passed through to Start as it is; only the tests that rewrite answers
		// pass a copied server folder.
		host.Start(data, server);
		Play.LogIn(host);
		// Logging in can leave the area's graphics question open, and it would stay over the menu
		// button that follows.
		if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable())
			host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		// The button name is quoted because it contains spaces, as are the other quoted arguments
		// below.
		host.Execute("call UI_Menu(Clone) OnButton \"Button (btn_bottom_portal)\"");
	}

	// From the top: the first mission, its first difficulty, its first quest.
	void SelectQuest()
	{
		// These are the same three steps that TopMenusLeadToAQuestAndItsRoomByNumber takes one by
		// one with checks in between.
		host.Execute("tap " + Portal + "/topMenu/m_MissionList/UI_PortalMissionListItem(Clone)/buttonMessage");
		host.Execute("tap " + Portal + "/difficultMenu/Button Beginner");
		host.Execute("call " + Portal + "/questMenu/m_QuestList/UI_QuestListItem(Clone) OnButton \"Button BG\"");
	}

	/// <summary>
	/// Throws if the object is missing, so a test that checks for absence uses FindObject directly.
	/// </summary>
	static string Text(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	/// <summary>
	/// Takes the text of every UILabel under the parent whose name is label, in child order: two
	/// list items each holding a titleLabel give two entries. Labels with other names are mapped to
	/// null and then dropped.
	/// </summary>
	static string[] Texts(string path, string label)
	{
		GameObject parent = GameHost.FindObject(path);
		return Array.ConvertAll(parent.GetComponentsInChildren<UILabel>(), l => l.name == label ? l.text : null)
			.Where(t => t != null).ToArray();
	}

	[Fact]
	public void TopMenusLeadToAQuestAndItsRoomByNumber()
	{
		OpenPortal();
		Assert.Equal(OutGameManager.Scene.Portal, Singleton<OutGameManager>.I.GetCurrentScene());
		// The screen command returns the screen's text, so this checks that no error dialog came
		// from the portal's opening requests.
		Assert.DoesNotContain("communication error", host.Execute("screen"));
		Assert.Equal(new[] { "Forest Gate", "Volcano Gate" }, Texts(Portal + "/topMenu/m_MissionList", "titleLabel"));
		Assert.Equal("Festival Gate", Text(Portal + "/topMenu/m_MissionList/UI_PortalEventLocationListItem(Clone)/m_LabelName"));

		host.Execute("tap " + Portal + "/topMenu/m_MissionList/UI_PortalMissionListItem(Clone)/buttonMessage");
		Assert.Equal("Forest Gate", Text(Portal + "/difficultMenu/m_LabelLocationName"));
		Assert.Equal("Normal", Text(Portal + "/difficultMenu/Button Normal/Label"));
		Assert.Null(GameHost.FindObject(Portal + "/difficultMenu/Button Expert"));

		host.Execute("tap " + Portal + "/difficultMenu/Button Beginner");
		Assert.Equal(new[] { "Forest Wolves", "Forest Boars" }, Texts(Portal + "/questMenu/m_QuestList", "m_LabelName"));

		host.Execute("call " + Portal + "/questMenu/m_QuestList/UI_QuestListItem(Clone) OnButton \"Button BG\"");
		Assert.Equal("Forest Wolves", Text(Portal + "/selectMenu/m_LabelQuestName"));

		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Join\"");
		// Each digit is its own button press on the number pad, so "17002" takes five presses.
		foreach (char digit in "17002")
			host.Execute("call " + Portal + "/searchNumMenu OnClick \"Button " + digit + "\"");
		Assert.Equal("17002", Text(Portal + "/searchNumMenu/m_LabelNumber"));
		host.Execute("call " + Portal + "/searchNumMenu OnClick \"Button Join\"");

		Assert.Equal("17002", Text(Room + "/m_LabelPartyNumber"));
		Assert.Equal("Erin", Text(Slots + "1_Player/UI_PortalLobbyPlayerItem/nameLabel"));
		Assert.Equal("Player", Text(Slots + "2_Player/UI_PortalLobbyPlayerItem/nameLabel"));
	}

	// The difficulty menu holds a button for each of the four difficulties: the fourth lists its quests.
	[Fact]
	public void FourthDifficultyListsItsQuests()
	{
		OpenPortal();
		host.Execute("tap " + Portal + "/topMenu/m_MissionList/UI_PortalMissionListItem(Clone)/buttonMessage");
		Assert.Equal("Ultimate", Text(Portal + "/difficultMenu/Button Ultimate/Label"));

		host.Execute("tap " + Portal + "/difficultMenu/Button Ultimate");
		Assert.Equal(new[] { "Forest Dragon" }, Texts(Portal + "/questMenu/m_QuestList", "m_LabelName"));
	}

	// The stand-in server's data, where the room refresh answers the room the player creates.
	string CreatedRoom()
	{
		// The refresh path is answered with the create answer unchanged (an empty change), so a
		// refresh right after creating returns the created room and not the copy's default room.
		string server = TestServer.Copy(Path.Combine(data, "server"));
		AnswerRoom(server, room => { });
		return server;
	}

	// The room refresh answers the created room as changed (its answer's result).
	static void AnswerRoom(string server, Action<JObject> change)
	{
		// The change edits the result object in place, and the whole parsed document, its error
		// field included, becomes the refresh's answer.
		JObject room = JObject.Parse(File.ReadAllText(Path.Combine(server, "ajax", "coop", "create.json")));
		change((JObject)room["result"]);
		TestServer.Answer(server, "ajax/coop/server", room.ToString());
	}

	/// <summary>
	/// Published marks three slots with state 1 and three places available. After publishing, the
	/// test expects waiting markers on the second to fourth slots.
	/// </summary>
	static readonly JObject Published = JObject.Parse("{\"slotState1\": 1, \"slotState2\": 1, \"slotState3\": 1, \"availableNum\": 3}");
	/// <summary>
	/// Guest is a full slot entry: a status plus the user, equipment, card and weapon data that the
	/// lobby's player item shows.
	/// </summary>
	static readonly JObject Guest = JObject.Parse("{\"status\": 20, \"userInfo\": {\"userId\": 2006, \"name\": \"Frank\", \"level\": 9, \"bpName\": \"Archer\", \"equipment\": {\"eid\": \"20060\", \"ucid\": \"20060\", \"uwid\": \"20060\", \"uaid\": \"0\"}, \"card\": {\"ucId\": \"20060\", \"cId\": 10500200, \"name\": \"Frank's hero\", \"modelId\": 10500200, \"lv\": 9, \"tribeName1\": \"Human\"}, \"weapon\": {\"uwId\": \"20060\", \"wId\": 1050011, \"name\": \"Bow\"}}}");

	[Fact]
	public void RoomIsCreatedPublishedAndAGuestJoins()
	{
		string server = CreatedRoom();
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Create\"");

		// The room number 17003 comes from the copy's create answer.
		Assert.Equal("17003", Text(Room + "/m_LabelPartyNumber"));
		Assert.Equal("Player", Text(Slots + "1_Player/UI_PortalLobbyPlayerItem/nameLabel"));
		Assert.NotNull(GameHost.FindObject(Slots + "2_Player/Slot"));
		Assert.Null(GameHost.FindObject(Slots + "2_Player/Wait"));
		// Decide stays disabled while the owner is alone in the room.
		Assert.False(GameHost.FindObject(Room + "/Button Decide").GetComponent<UIButton>().isEnabled);

		host.Execute("tap " + Room + "/Info Header/Change/ChangeButtons/Coop4/ButtonOpenRoom");
		// The published answer is set before the online dialog's random matching, so the refresh
		// that follows returns the room as published.
		AnswerRoom(server, room => room["publishInfo"] = Published);
		host.Execute("call " + Room + "/m_OpenOnlineDialog OnButton RandomMatching");

		Assert.NotNull(GameHost.FindObject(Room + "/Info Header/Change/ChangeButtons/Coop4/ButtonOpenRoom/Sprite (icn_opened)"));
		Assert.NotNull(GameHost.FindObject(Slots + "2_Player/Wait"));
		Assert.NotNull(GameHost.FindObject(Slots + "4_Player/Wait"));

		AnswerRoom(server, room =>
		{
			room["publishInfo"] = Published;
			// Index 1 of slotInfos is the second slot, which the lobby shows as 2_Player.
			room["userLobby"]["slotInfos"][1] = Guest;
		});
		// Four seconds let the lobby's refresh read the changed answer, which fills the second
		// slot and leaves the third waiting.
		host.Execute("wait 4");

		Assert.Equal("Frank", Text(Slots + "2_Player/UI_PortalLobbyPlayerItem/nameLabel"));
		Assert.Null(GameHost.FindObject(Slots + "2_Player/Wait"));
		Assert.NotNull(GameHost.FindObject(Slots + "3_Player/Wait"));
		Assert.True(GameHost.FindObject(Room + "/Button Decide").GetComponent<UIButton>().isEnabled);
	}

	// The co-op unit: the list of the deck's units opens on the room's unit; another unit dragged onto
	// it and decided is sent, and the room shows it. The talk button opens the co-op chat; the online
	// dialog's toggle keeps the matching random.
	[Fact]
	public void CoopUnitIsChangedAndSentTalkButtonAndOnlineDialog()
	{
		string server = CreatedRoom();
		// The updatedeck answer carries an extra "deck": "updated" field, so the hook below can
		// tell this answer apart from all others.
		TestServer.Answer(server, "ajax/coop/updatedeck", "{\"error\": 0, \"result\": {}, \"deck\": \"updated\"}");
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Create\"");
		bool sent = false;
		// The hook sees each answer's raw text; |= keeps sent true once the marker has been seen.
		Singleton<NetworkManager>.I.hooks.Add(answer => sent |= answer.Contains("\"updated\""));

		host.Execute("tap " + Room + "/Button Change");
		UI_UnitCoopList list = GameHost.FindObject("UI_UnitCoopList(Clone)").GetComponent<UI_UnitCoopList>();
		Assert.Equal("Reichardt", list.SelectUnitListItems[0].m_Unit.Card.name);
		DragOntoTheRoomsUnit(list, "4002");
		Assert.Equal("Ann", list.SelectUnitListItems[0].m_Unit.Card.name);
		// The room answer is changed before Decide so the refresh after the update returns the new
		// card and level, shown as "Lv 12".
		AnswerRoom(server, room =>
		{
			room["userLobby"]["slotInfos"][0]["userInfo"]["card"]["name"] = "Ann";
			room["userLobby"]["slotInfos"][0]["userInfo"]["card"]["lv"] = 12;
		});
		host.Execute("call UI_UnitCoopList(Clone) OnButton \"Button Decide\"");
		host.Execute("wait 1");

		Assert.True(sent);
		Assert.Null(GameHost.FindObject("UI_UnitCoopList(Clone)"));
		Assert.Equal("Ann", Singleton<CoopManager>.I.GetLocalClientInfo().card.name);
		Assert.Equal("Lv 12", Text(Slots + "1_Player/UI_PortalLobbyPlayerItem/lvLabel"));

		host.Execute("tap " + Room + "/Info Header/Change/ChangeButtons/Coop4/ButtonOpenRoom");
		host.Execute("call " + Room + "/m_OpenOnlineDialog OnButton ToggleButton");
		// Turning the toggle disables the mutual-follow matching button and leaves only random
		// matching.
		Assert.False(GameHost.FindObject(Room + "/m_OpenOnlineDialog/mutualFollowMatchingButton").GetComponent<UIButton>().isEnabled);
		host.Execute("call " + Room + "/m_OpenOnlineDialog OnButton CloseButton");
		Assert.Null(GameHost.FindObject(Room + "/m_OpenOnlineDialog"));
		// Closing the dialog without choosing publishes nothing, so the room has no publish info.
		Assert.Null(Singleton<CoopManager>.I.RoomInfo.publishInfo);

		// The talk button is pressed only after backing out through room, select, quest and
		// difficulty menus in that order, back to the top.
		host.Execute("call " + Room + " OnButton \"Button Back\"");
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Back\"");
		host.Execute("call " + Portal + "/questMenu OnButton \"Button Back\"");
		host.Execute("call " + Portal + "/difficultMenu OnButton \"Button Back\"");
		host.Execute("call UI_PortalTalkButton(Clone) OnButton");
		Assert.Equal("Co-op", Text("UI_IMBoard(Clone)/m_TitleLabel"));
	}

	// Drags the unit's card of the stock onto the room's unit in the co-op unit list.
	void DragOntoTheRoomsUnit(UI_UnitCoopList list, string ueId)
	{
		// The index is taken over the whole stock list, inactive items included, but only an
		// active item with that ueId can match. The drag command's # suffix then takes that index
		// plus one.
		int card = list.StockUnitListItems.FindIndex(item => item.gameObject.activeSelf && item.m_Unit.ueId == ueId);
		host.Execute("drag UI_UnitCoopList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone)#" + (card + 1)
			+ " UI_UnitCoopList(Clone)/Slots/Slot0/Unit0/UI_UnitListItemMP(Clone)");
	}

	static string DialogText()
	{
		UI_Common ui = Singleton<UIManager>.I.CommonUI;
		// Returns null when no dialog is open, so the NotEqual check in
		// RoomNumberJoinsOnlyWhenWholeAndAFullRoomSaysSo also holds with no dialog at all.
		return ui.IsOpenDialog() ? ui.CurrentDialog.LabelBody.text : null;
	}

	/// <summary>
	/// Inside this class the name Message also names this method, so callers reach the enum through
	/// global::Message.
	/// </summary>
	static string Message(Message.Common_msg message)
	{
		return Singleton<MessageManager>.I.GetMessage(message);
	}

	// A room of the room list joined: there the player is a guest (no recruiting), gets ready and takes
	// it back; then leaving cancels the room.
	[Fact]
	public void GuestJoinsFromTheRoomListGetsReadyAndLeaves()
	{
		OpenPortal();
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button RandomJoin\"");

		// RandomJoin takes room 17002 from the copy's default search answer.
		Assert.Equal("17002", Singleton<CoopManager>.I.RoomInfo.userLobby.partyNumber);
		Assert.False(Singleton<CoopManager>.I.IsRoomOwner());
		Assert.Null(GameHost.FindObject(Room + "/Info Header/Change/ChangeButtons/Coop4/ButtonOpenRoom"));

		host.Execute("tap " + Room + "/Button Decide");
		Assert.NotNull(GameHost.FindObject(Slots + "2_Player/UI_PortalLobbyPlayerItem/readyIcon"));
		Assert.False(GameHost.FindObject(Room + "/Button Decide").GetComponent<UIButton>().isEnabled);

		// The first Back only withdraws the ready state and the room is kept. The second Back
		// leaves and cancels it.
		host.Execute("tap " + Room + "/Button Back");
		Assert.Null(GameHost.FindObject(Slots + "2_Player/UI_PortalLobbyPlayerItem/readyIcon"));
		Assert.NotNull(Singleton<CoopManager>.I.RoomInfo);

		host.Execute("tap " + Room + "/Button Back");
		Assert.Null(Singleton<CoopManager>.I.RoomInfo);
		Assert.Equal("Forest Wolves", Text(Portal + "/selectMenu/m_LabelQuestName"));
	}

	[Fact]
	public void RoomListWithoutAFreeSlotSaysNoRoomWasFound()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		JObject list = JObject.Parse(File.ReadAllText(Path.Combine(server, "ajax", "coop", "search.json")));
		((JArray)list["result"]["lobbies"]).RemoveAt(1);
		TestServer.Answer(server, "ajax/coop/search", list.ToString());
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button RandomJoin\"");

		Assert.Equal(Message(global::Message.Common_msg.PORTAL_NOT_FOUND_PARTY), DialogText());
		Assert.Null(Singleton<CoopManager>.I.RoomInfo);
	}

	// The number joins only with all its digits; a room with no free slot says so and the search stays.
	[Fact]
	public void RoomNumberJoinsOnlyWhenWholeAndAFullRoomSaysSo()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		// Any apply is answered with the no-free-slot error code, so a join that reaches the
		// server always fails this way.
		TestServer.Answer(server, "ajax/coop/apply", "{\"error\": " + (int)App.Network.Error.ERR_COOP_APPLY_ERR_ALREADY_NO_SLOT + ", \"result\": {}}");
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Join\"");
		// Trace: 1, 7, 0, 0, 9 fill the five places and the sixth 9 is ignored, giving 17009.
		// Delete removes the last digit, giving 1700, and Join with only four digits sends nothing
		// and opens no dialog.
		foreach (string button in new[] { "1", "7", "0", "0", "9", "9", "Delete", "Join" })
			host.Execute("call " + Portal + "/searchNumMenu OnClick \"Button " + button + "\"");
		Assert.Equal("1700", Text(Portal + "/searchNumMenu/m_LabelNumber"));
		Assert.NotEqual(Message(global::Message.Common_msg.PORTAL_FAILED_NO_SLOT), DialogText());

		// One more digit makes 17001, whole, so Join reaches the server and gets the no-slot
		// error. The search menu stays open.
		host.Execute("call " + Portal + "/searchNumMenu OnClick \"Button 1\"");
		host.Execute("call " + Portal + "/searchNumMenu OnClick \"Button Join\"");
		Assert.Equal(Message(global::Message.Common_msg.PORTAL_FAILED_NO_SLOT), DialogText());
		Assert.NotNull(GameHost.FindObject(Portal + "/searchNumMenu"));
	}

	// A room its owner dissolved: the refresh's answer says so, and its dialog leads back to the top.
	[Fact]
	public void DissolvedRoomIsLeftForTheTop()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button RandomJoin\"");
		// The error is set only after joining, so the join itself succeeds and only the next
		// refresh returns the dissolution error.
		TestServer.Answer(server, "ajax/coop/server", "{\"error\": " + (int)App.Network.Error.ERR_COOP_CANCEL_ALREADY + ", \"result\": {}}");
		host.Execute("wait 4");

		Assert.Equal(Message(global::Message.Common_msg.PORTAL_WARNING_DISSOLUTION), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Equal(UI_Portal.Place.Top, GameHost.FindObject(Portal).GetComponent<UI_Portal>().CurrentPlace);
		Assert.Null(Singleton<CoopManager>.I.RoomInfo);
	}

	// The owner who starts before the guests are ready is asked first.
	[Fact]
	public void OwnerStartingBeforeTheGuestsAreReadyIsAsked()
	{
		string server = CreatedRoom();
		// The second slot holds a guest whose status is not the ready state, so the owner's Decide
		// asks for confirmation first.
		AnswerRoom(server, room => room["userLobby"]["slotInfos"][1] = Guest);
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Create\"");
		host.Execute("tap " + Room + "/Button Decide");

		Assert.Equal(Message(global::Message.Common_msg.COOP_CONFIRM_READY_START), DialogText());
		// Answering No keeps the owner in the lobby without starting.
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		Assert.True(Singleton<CoopManager>.I.IsInLobby());
	}

	// The unit the room already has is not sent again; a failed update ends in the fatal screen.
	[Fact]
	public void SameCoopUnitIsNotSentAndAFailedUpdateIsFatal()
	{
		string server = CreatedRoom();
		// Every deck update fails from the start. The first Decide, with the room's own unit
		// unchanged, stays in the portal, which shows that nothing was sent.
		TestServer.Answer(server, "ajax/coop/updatedeck", "{\"error\": 1, \"result\": {}}");
		OpenPortal(server);
		SelectQuest();
		host.Execute("call " + Portal + "/selectMenu OnButton \"Button Create\"");

		host.Execute("tap " + Room + "/Button Change");
		host.Execute("call UI_UnitCoopList(Clone) OnButton \"Button Decide\"");
		Assert.Equal(OutGameManager.Scene.Portal, Singleton<OutGameManager>.I.GetCurrentScene());

		host.Execute("tap " + Room + "/Button Change");
		DragOntoTheRoomsUnit(GameHost.FindObject("UI_UnitCoopList(Clone)").GetComponent<UI_UnitCoopList>(), "4002");
		host.Execute("call UI_UnitCoopList(Clone) OnButton \"Button Decide\"");
		// After a drag the unit differs, so Decide sends the update, and its error ends in the
		// fatal scene.
		Assert.Equal(OutGameManager.Scene.Fatal, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// A room joined straight from a chat invitation (as its row's tap joins, see ChatTests): the portal
	// opens on the lobby, which names the room's quest, with no error dialog of the portal's own requests.
	[Fact]
	public void RoomJoinedFromAnInvitationOpensOnItsLobby()
	{
		host.Start(data);
		Play.LogIn(host);
		CoopManager coop = Singleton<CoopManager>.I;
		// These fields are set before joining so that the portal, once opened, goes straight to
		// the lobby of room 17002 as an invitation does.
		coop.IsDirectJion = true;
		coop.PortalMessage = IMMessageFactory.createMessage<IMMessagePortal>();
		coop.PortalMessage.content.partyNumber = "17002";
		coop.gameType = CoopManager.GameType.Coop4;
		// The join's callback opens the portal scene, and the wait that follows lets the scene
		// load and the lobby fill.
		coop.JoinRoom(90011, "17002", RoomModel.SlotInfo.Status.WAITING, ret => Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Portal));
		host.Execute("wait 2");

		Assert.Equal(UI_Portal.Place.Room, GameHost.FindObject(Portal).GetComponent<UI_Portal>().CurrentPlace);
		Assert.Equal("Forest Wolves", Text(Room + "/m_LabelQuestName"));
		Assert.Equal("Erin", Text(Slots + "1_Player/UI_PortalLobbyPlayerItem/nameLabel"));
		Assert.DoesNotContain("communication error", host.Execute("screen"));
	}
}
