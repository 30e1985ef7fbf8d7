using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The quests from the Host's start: the world map and its areas, an area's locations, quests and
// helpers, the start of a quest, sweeps, point events and the results after a quest.
public class QuestTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "quest-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Directory.Delete(data, true);
	}

	// The chosen location's quest list, its first quest's helpers, the deck's start: the quest is
	// generated for that quest, deck and helper, and the in-game scene loads.
	[Fact]
	public void StartingAQuestLoadsTheInGameScene()
	{
		host.Start(data);
		Play.LogIn(host);

		Play.StartQuest(host);

		Assert.Equal(SceneManager.Scene.InGame, SceneManager.CurrentScene);
		Assert.Equal(1001, Singleton<GlobalDataManager>.I.m_CurrentQuest.questId);
		Assert.Equal("Mira", Singleton<GlobalDataManager>.I.m_HelperInfo.userInfo.name);
		Assert.Equal("quest-token", Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.qt);
	}

	// The map: the deck's leader stands on it and, another location touched, walks there.
	[Fact]
	public void LeaderWalksToTheTouchedLocation()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);
		UI_Area area = GameHost.FindObject("UI_Area(Clone)").GetComponent<UI_Area>();

		host.Execute("call UI_AreaLocation(Clone)1 OnButton");
		host.Execute("wait 3");

		Assert.Same(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit, area.m_MapInfo.m_Character.unit);
		Assert.NotEqual(Vector3.zero, area.m_MapInfo.m_CharacterAdjust.transform.localPosition);
	}

	// The map: another location further along the path touched, the leader walks there and stops on it.
	[Fact]
	public void LeaderStopsOnTheLocationFurtherAlong()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);
		UI_Area area = GameHost.FindObject("UI_Area(Clone)").GetComponent<UI_Area>();

		host.Execute("call UI_AreaLocation(Clone)1 OnButton");
		host.Execute("wait 3");

		Assert.Equal(GameHost.FindObject("UI_AreaLocation(Clone)1").transform.localPosition + area.m_MapInfo.m_TestCharaPosAdjust, area.m_MapInfo.m_CharacterAdjust.transform.localPosition);
	}

	// The helpers: the helper list holds each helper the quest list brought (name, rank and
	// comment) and the choice of none; with none chosen the quest starts with no helper.
	[Fact]
	public void HelperListOffersEachHelperAndNone()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)0 OnButton");
		host.Execute("tap UI_Area(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListItem(Clone)0/Button BG");
		const string list = "UI_Area(Clone)/Anchor (Friend)/Window List/Friend List/";

		string screen = host.Execute("screen");
		Assert.Equal(3, Count(screen, "UI_FriendListItemQuest(Clone)"));
		Assert.Equal("Tobias", GameHost.FindObject(list + "UI_FriendListItemQuest(Clone)#2/m_LabelName").GetComponent<UILabel>().text);
		Assert.Equal("32", GameHost.FindObject(list + "UI_FriendListItemQuest(Clone)#2/m_LabelRank").GetComponent<UILabel>().text);
		Assert.Equal("No helper", GameHost.FindObject(list + "UI_FriendListItemQuest(Clone)#3/m_LabelName").GetComponent<UILabel>().text);

		host.Execute("call " + list + "UI_FriendListItemQuest(Clone)#3 OnButton Button");
		host.Execute("tap UI_Area(Clone)/Anchor (Deck)/Window List/WindowListBG/Panel Front/Button (btn_challenge) Deck");
		for (int i = 0; i < 10 && SceneManager.CurrentScene != SceneManager.Scene.InGame; i++)
			host.Execute("wait 1");

		Assert.Equal(SceneManager.Scene.InGame, SceneManager.CurrentScene);
		Assert.Null(Singleton<GlobalDataManager>.I.m_HelperInfo);
	}

	// The world map from the area's world button: each open area drawn with its marks (cleared,
	// new, locked), the closed and update-only ones as unknown marks that only tell so; the chosen
	// area opens with its own quest list.
	[Fact]
	public void WorldMapMarksTheAreasAndOpensTheChosenOne()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string areas = File.ReadAllText(Path.Combine(server, "ajax/area/list.json")).Replace("\"areaId\": 2", "\"areaId\": 0").Replace("\"areaId\": 1,", "\"areaId\": 2,").Replace("\"areaId\": 0", "\"areaId\": 1");
		TestServer.Answer(server, "ajax/area/list", areas);
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);

		host.Execute("tap UI_Area(Clone)/Anchor (Map)/Buttons/Button (btn_back) Map");
		string world = host.Execute("screen");
		Assert.Equal(4, Count(world, "UI_WorldArea(Clone)"));
		Assert.Equal(2, Count(world, "UI_WorldAreaUnknown(Clone)"));
		Assert.Contains("m_SpriteLock", world);
		Assert.Contains("m_SpriteNew", world);
		host.Execute("tap UI_World(Clone)/m_WorldAreaList/UI_WorldAreaUnknown(Clone)");
		Assert.Equal("This area cannot be entered yet.", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		host.Execute("tap UI_World(Clone)/m_WorldAreaList/UI_WorldArea(Clone)");
		Play.ShowMap(host);
		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_CurrentArea.areaId);
		Assert.Equal(6, Singleton<GlobalDataManager>.I.m_CurrentArea.questList.quests.Count);
	}

	// The difficulty: a cleared area offers it; a tap on Normal saves Hard and opens the area
	// again with its quests at Hard.
	[Fact]
	public void DifficultyButtonOpensTheAreaAgainAtHard()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);

		host.Execute("tap UI_Area(Clone)/Anchor (Map)/difficultButton/Normal");
		Play.ShowMap(host);

		Assert.Equal(AreaModel.Param.Difficulty.Hard, Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty);
		Assert.Contains("UISprite.spriteName=\"icn_questsign_new_hard\"", host.Execute("screen"));
		Assert.Contains(new QuestListSendParam { wid = 1, aid = 1, hard = 1 }, Singleton<GlobalDataManager>.I.questListModelCache.Keys);
	}

	// The talks: a quest whose talk before it is unread is locked and says so; the talk played
	// to its end is sent as read, its reward shown, and the quest opens to its helpers.
	[Fact]
	public void ReadTalkGivesItsRewardAndOpensItsQuest()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)1 OnButton");
		const string list = "UI_Area(Clone)/Anchor (Location)/Window List/Quest List/";

		host.Execute("tap " + list + "UI_QuestListItem(Clone)0/Button BG");
		Assert.Equal("This quest is not open.", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		host.Execute("tap " + list + "UI_QuestListTalkItem(Clone)0/Button BG");
		Assert.Contains("Something stirs deep in the Old Forest.", host.Execute("screen"));
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_Talk_SD(Clone)");
		Assert.Equal("5", Singleton<OutGameManager>.I.Menu.AreaTalkReadReward.GetComponentInChildren<UILabel>().text);
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
		host.Execute("call UI_Menu(Clone)/m_AreaTalkReadReward OnButton");

		host.Execute("tap " + list + "UI_QuestListItem(Clone)0/Button BG");
		Assert.Equal(1004, Singleton<GlobalDataManager>.I.m_CurrentQuest.questId);
		Assert.Equal(UI_Area.Place.Friend, UI_Area.current_ui_area.CurrentPlace);
	}

	// A quest with two sub-missions cleared or more offers its sweep (one with fewer does not);
	// the sweep, paid with crystals for want of a ticket, shows its result with all it won, and its
	// retry asks again and sweeps the quest once more.
	[Fact]
	public void SweepShowsItsResultAndRetries()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)0 OnButton");
		const string list = "UI_Area(Clone)/Anchor (Location)/Window List/Quest List/";
		Assert.Null(GameHost.FindObject(list + "UI_QuestListItem(Clone)1/UI_SweepQuest(Clone)"));

		host.Execute("tap " + list + "UI_QuestListItem(Clone)0/UI_SweepQuest(Clone)/Button Sweep");
		Assert.Contains("Label Cost  UILabel.text=\"10\"", host.Execute("screen"));
		host.Execute("tap UI_Dialog(Clone)/Anchor/Sprite BG/UI_SweepDialog(Clone)/Button Yes");
		host.Execute("wait 4");

		string result = host.Execute("screen");
		Assert.Contains("Label Exp  UILabel.text=\"120\"", result);
		Assert.Contains("Label Gold  UILabel.text=\"300\"", result);
		Assert.Contains("m_LabelNum  UILabel.text=\"x2\"", result);
		Assert.Contains("m_LabelLove  UILabel.text=\"15/", result);
		Assert.Equal(9, Singleton<GlobalDataManager>.I.m_Player.status.autoBattleTimes);

		host.Execute("tap UI_Result(Clone)/Buttons/UI_SweepRetry(Clone)/Button Retry Sweep");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Sprite BG/UI_SweepDialog(Clone)/Button Yes");
		host.Execute("wait 4");
		host.Execute("tap UI_Result(Clone)/Buttons/Button Next");
		Assert.Null(GameHost.FindObject("UI_Result(Clone)"));
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_CurrentQuest.userUsedAutoBattleTimes);
		Assert.Contains("m_LeftTimes  UILabel.text=\"9\"", host.Execute("screen"));
	}

	// A sweep whose answer leaves a drop list out (null): its result steps in the drops it has
	// and closes on Next.
	[Fact]
	public void SweepWithANullDropListShowsItsResult()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/quest/auto", File.ReadAllText(Path.Combine(server, "ajax/quest/auto.json")).Replace("\"getCards\": [],", "\"getCards\": null,"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)0 OnButton");
		host.Execute("tap UI_Area(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListItem(Clone)0/UI_SweepQuest(Clone)/Button Sweep");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Sprite BG/UI_SweepDialog(Clone)/Button Yes");
		host.Execute("wait 4");

		Assert.Contains("m_LabelNum  UILabel.text=\"x2\"", host.Execute("screen"));
		host.Execute("tap UI_Result(Clone)/Buttons/Button Next");
		Assert.Null(GameHost.FindObject("UI_Result(Clone)"));
	}

	// The rule of the sweep button: a quest offers it from its second sub-mission cleared on,
	// a sub-mission cleared completely counting as cleared (the second quest: one cleared halfway,
	// one completely).
	[Fact]
	public void SweepButtonShowsFromTheSecondSubMissionCleared()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string quests = File.ReadAllText(Path.Combine(server, "ajax/quest/list.json"));
		TestServer.Answer(server, "ajax/quest/list", System.Text.RegularExpressions.Regex.Replace(quests, "(\"sm2Id\": 10022,\\s*\"sm2Status\": )2", "${1}4"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);

		host.Execute("call UI_AreaLocation(Clone)0 OnButton");

		Assert.NotNull(GameHost.FindObject("UI_Area(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListItem(Clone)1/UI_SweepQuest(Clone)"));
	}

	// The rewards: past the result, the rewards of the sub-mission and the first clear, then
	// the buildings the town opened, each screen closing on its OK; then the result closes.
	[Fact]
	public void ResultShowsItsRewardsThenTheBuildingsOpened()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		File.Copy(Path.Combine(server, "ajax/quest/complete.json"), Path.Combine(server, "ajax/quest/auto.json"), true);
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)0 OnButton");
		host.Execute("tap UI_Area(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListItem(Clone)0/UI_SweepQuest(Clone)/Button Sweep");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Sprite BG/UI_SweepDialog(Clone)/Button Yes");
		host.Execute("wait 4");

		host.Execute("tap UI_Result(Clone)/Buttons/Button Next");
		string rewards = host.Execute("screen");
		Assert.Contains("m_LabelMessage  UILabel.text=\"Mission cleared! Reward received.\"", rewards);
		Assert.Equal(2, Count(rewards, "m_LabelMessage  UILabel.text=\"First clear reward received.\""));
		host.Execute("call UI_Result(Clone)/UI_ResultRewardDialog(Clone) OnButton \"Button OK\"");
		string buildings = host.Execute("screen");
		Assert.Contains("UILabel.text=\"The forge is open in your town.\"", buildings);
		Assert.Contains("UILabel.text=\"The tavern is open in your town.\"", buildings);
		host.Execute("call UI_Result(Clone)/UI_ResultOpenBuildingDialog(Clone) OnButton \"Button OK\"");

		Assert.Null(GameHost.FindObject("UI_Result(Clone)"));
	}

	// The area clear: once the area's last quest is done, the map plays the area's clear talk
	// (kept as seen), shows the character it gives, and goes on to the world.
	[Fact]
	public void AreaClearTalkGivesItsCharacterAndGoesToTheWorld()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string list = File.ReadAllText(Path.Combine(server, "ajax/quest/list.json"))
			.Replace("\"questStatus\": 2", "\"questStatus\": 4").Replace("\"questStatus\": 0", "\"questStatus\": 4")
			.Replace("\"areaStatus\": 6,", "\"areaStatus\": 6, \"areaClear\": { \"areaTalkEventName\": \"talk_area_1_clear\", \"card\": { \"ucId\": \"9100\", \"cId\": 10500100, \"name\": \"Lyra\", \"modelId\": 10500100, \"rar\": 4, \"motionType\": 1 } },");
		TestServer.Answer(server, "ajax/quest/list", list);
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);

		Assert.Contains("The Forest Guardian has fallen.", host.Execute("screen"));
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("wait 2");
		Assert.Contains("messageLabel  UILabel.text=\"Lyra joined your party!\"", host.Execute("screen"));
		Assert.True(Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk("talk_area_1_clear"));

		host.Execute("call UI_AreaClear(Clone) OnButton");
		host.Execute("wait 2");
		Assert.Equal(OutGameManager.Scene.World, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// An area clear that gives no character: its clear talk played, the map opens as after any
	// talk, and its world button goes to the world.
	[Fact]
	public void AreaClearTalkWithNoCharacterOpensTheMap()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string list = File.ReadAllText(Path.Combine(server, "ajax/quest/list.json"))
			.Replace("\"questStatus\": 2", "\"questStatus\": 4").Replace("\"questStatus\": 0", "\"questStatus\": 4")
			.Replace("\"areaStatus\": 6,", "\"areaStatus\": 6, \"areaClear\": { \"areaTalkEventName\": \"talk_area_1_clear\" },");
		TestServer.Answer(server, "ajax/quest/list", list);
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);

		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("wait 2");
		host.Execute("tap UI_Area(Clone)/Anchor (Map)/Buttons/Button (btn_back) Map");

		Assert.Equal(OutGameManager.Scene.World, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The point event's ranking from the guild's rank button: the total points ranking (each
	// player's points and rank, the player's own row), the single rankings the server makes
	// available, the guild ranking, the bonus groups of the total ranking; its activity button opens
	// the event page, the first event's quests with the battles left, and the list of the events.
	[Fact]
	public void PointRankingsBonusesAndTheEventPage()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/guild/updateuserinfo", "{\"error\":0,\"result\":{\"id\":10,\"userId\":1,\"guildId\":1,\"position\":1}}");
		OpenPointRanking(server);

		string ranking = host.Execute("screen");
		ranking = ranking.Substring(ranking.IndexOf("Total Rank"));
		ranking = ranking.Substring(ranking.IndexOf("Grid"));
		int erin = ranking.IndexOf("m_LabelName  UILabel.text=\"Erin\""), player = ranking.IndexOf("m_LabelName  UILabel.text=\"Player\""), ivo = ranking.IndexOf("m_LabelName  UILabel.text=\"Ivo\"");
		Assert.True(0 < erin && erin < player && player < ivo);
		Assert.Contains("m_LabelRankNum  UILabel.text=\"1500\"", ranking);
		Assert.Equal(2, Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos[Refer.RankListType.PERSONAL_POINT].pointRank);
		host.Execute("tap UI_Point(Clone)/Total Rank/Button (View Total Points Bonus)");
		string bonus = host.Execute("screen");
		Assert.Equal(2, Count(bonus, "UI_Point_BonusGroup(Clone)"));
		Assert.Contains("m_LabelName  UILabel.text=\"Ranks 2 to 5\"", bonus);
		Assert.Contains("m_IconNum  UILabel.text=\"x30\"", bonus);

		host.Execute("tap UI_Point(Clone)/Tabs/Rank Single Points/Off");
		Assert.Equal(2, GameHost.FindObject("UI_Point(Clone)/Single Rank/List").GetComponentsInChildren<UI_Point_SingleRankItem>().Length);
		host.Execute("tap UI_Point(Clone)/Tabs/Rank Guild Points/Off");
		Assert.Equal(3, GameHost.FindObject("UI_Point(Clone)/Guild Rank/Scroll/Grid").GetComponentsInChildren<UI_Point_GuildItem>().Length);

		host.Execute("tap UI_Point(Clone)/Button (Point Activity)");
		host.Execute("wait 2");
		Assert.Equal(OutGameManager.Scene.PointEvent, Singleton<OutGameManager>.I.GetCurrentScene());
		string page = host.Execute("screen");
		Assert.Contains("timesLabel  UILabel.text=\"Event quests left: 2\"", page);
		Assert.Contains("m_LabelName  UILabel.text=\"The Serpent's Lair\"", page);
		Assert.Contains("m_LabelName  UILabel.text=\"The Serpent Awakens\"", page);
		host.Execute("tap UI_PointEvent(Clone)/Anchor (Location)/Window List/Window List BG/Panel Front/Button (btn_back) Location");
		Assert.Equal(2, Count(host.Execute("screen"), "UI_EventLocationListItem(Clone)"));
	}

	// Logs in and opens the point rankings from the guild's home page.
	void OpenPointRanking(string server)
	{
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_ExtraMenu(Clone) OnClickGuildIcon");
		host.Execute("wait 1");
		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (rank)\"");
		host.Execute("wait 1");
	}

	// A single-point ranking expanded: players tied on points (100, 90, 90) share the rank of the
	// first of them, so the last two both show the second place.
	[Fact]
	public void SingleRankingGivesTiedPlayersOneRank()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/guild/updateuserinfo", "{\"error\":0,\"result\":{\"id\":10,\"userId\":1,\"guildId\":1,\"position\":1}}");
		JObject list = JObject.Parse(File.ReadAllText(Path.Combine(server, "ajax/ranking/listuser.json")));
		list["result"]["scoreList"] = new JArray(100, 90, 90);
		TestServer.Answer(server, "ajax/ranking/listuser", list.ToString());
		OpenPointRanking(server);
		host.Execute("tap UI_Point(Clone)/Tabs/Rank Single Points/Off");
		host.Execute("call UI_Point(Clone)/Single Rank/List/m_ItemGrid/UI_Point_SingleRankItem(Clone) OnButton \"Button (Expand)\"");
		host.Execute("wait 1");

		string single = host.Execute("screen");
		single = single.Substring(single.IndexOf("Single Rank"));
		Assert.Equal(2, Count(single, "m_RankIcon  UISprite.spriteName=\"rank_2\""));
	}

	// A point event quest's result: the event page's quest started (as a guild event),
	// cleared (the stage's clear, which the battle brings, is stood in for by its result state), its
	// result counts up the points, a bonus card is chosen, then the rewards and the buildings, and
	// the player is back on the area.
	[Fact]
	public void PointQuestResultCountsItsPointsAndItsBonusCard()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/guild/updateuserinfo", "{\"error\":0,\"result\":{\"id\":10,\"userId\":1,\"guildId\":1,\"position\":1}}");
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_ExtraMenu(Clone) OnClickGuildIcon");
		host.Execute("wait 1");
		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (quest)\"");
		host.Execute("wait 2");
		host.Execute("tap UI_PointEvent(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListItem(Clone)0/Button BG");
		host.Execute("call UI_PointEvent(Clone)/Anchor (Friend)/Window List/Friend List/UI_FriendListItemQuest(Clone) OnButton Button");
		host.Execute("tap UI_PointEvent(Clone)/Anchor (Deck)/Window List/WindowListBG/Panel Front/Button (btn_challenge) Deck");
		host.Execute("wait 2");
		Assert.Equal(SceneManager.Scene.InGame, SceneManager.CurrentScene);
		Assert.True(Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastPointQuestEvent);

		Singleton<StageManager>.I.StateContext.SetState(new StageManagerStateResult(Singleton<StageManager>.I));
		host.Execute("wait 3");
		Assert.Contains("m_LabelPoint  UILabel.text=\"1200\"", host.Execute("screen"));
		host.Execute("tap UI_Result(Clone)/Buttons/Button Next");
		host.Execute("tap UI_Result(Clone)/UI_ResultBonusExt(Clone)/Cards/Card 2/Sprite Card Back");
		string bonus = host.Execute("screen");
		Assert.Contains("Label Hint  UILabel.text=\"The bonus card doubles your points!\"", bonus);
		Assert.Contains("Label Info  UILabel.text=\"Points x2\nfor this quest\"", bonus);
		host.Execute("tap UI_Result(Clone)/UI_ResultBonusExt(Clone)/Button Result Next");
		host.Execute("call UI_Result(Clone)/UI_ResultRewardDialog(Clone) OnButton \"Button OK\"");
		host.Execute("call UI_Result(Clone)/UI_ResultOpenBuildingDialog(Clone) OnButton \"Button OK\"");
		host.Execute("wait 3");

		Assert.Equal(SceneManager.Scene.OutGame, SceneManager.CurrentScene);
		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The challenges: a player who has played the arena (a PvP deck) opens its challenge list
	// from the arena's top: the own rank and challenges left, and each opponent with its rank, marked
	// green when above the player and red when below, its leader's title and the levels of its deck.
	[Fact]
	public void ChallengeListShowsTheOpponentsAroundTheOwnRank()
	{
		EnterArena();

		host.Execute("call PVP_Select(Clone) OnButton \"Button (Challenge)\"");
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.Contains("selfRanking  UILabel.text=\"12\"", screen);
		Assert.Contains("challengeNum  UILabel.text=\"5\"", screen);
		Assert.Equal(2, Count(screen, "Challenge_list_item(Clone)"));
		Challenge_List_Item first = GameHost.FindObject("Challenge_list(Clone)/grid/Challenge_list_item(Clone)").GetComponent<Challenge_List_Item>();
		Assert.Equal("Rolf", first.name.text);
		Assert.Equal("green_tra", first.m_RankingIcon.spriteName);
		Assert.Equal("Rolf's leader", first.one_title.text);
		Assert.Contains("m_RankingIcon  UISprite.spriteName=\"red_tra\"", screen);
	}

	// The arena's rank rewards: the charts decode the rank reward tables shipped with the game
	// (Shop/PvpRankReward.csv, Shop/PvpReward.csv), and the reward window shows the gold and souls of
	// the bracket the player's rank falls in.
	[Fact]
	public void ArenaRewardWindowShowsTheBracketOfTheOwnRank()
	{
		EnterArena();

		host.Execute("call PVP_Select(Clone) OnButton \"Button (Charts)\"");
		host.Execute("wait 2");
		host.Execute("call PVP_Charts(Clone) OnButton reward");
		host.Execute("wait 1");

		string screen = host.Execute("screen");
		Assert.Contains("title  UILabel.text=\"Rank 12 reward\"", screen);
		Assert.Contains("glodNum  UILabel.text=\"3000\"", screen);
		Assert.Contains("soulNum  UILabel.text=\"2000\"", screen);
	}

	// Logs in as a player with a PvP deck and opens the arena from the area's top menu.
	void EnterArena()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string register = File.ReadAllText(Path.Combine(server, "ajax/regist/checkregister.json"));
		TestServer.Answer(server, "ajax/regist/checkregister", register.Replace("\"pvp_deck\": []", "\"pvp_deck\": [ { \"ueid\": \"4001\", \"card_id\": \"1001\", \"weapon_id\": \"2001\", \"order_id\": 0 } ], \"pvp_extra_info\": { \"leadercard\": { \"ucId\": \"1001\", \"lsName\": \"Border Guard\" } }"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		host.Execute("call UI_AreaTopMenu(Clone) OnClickArenaIcon");
		host.Execute("wait 2");
	}

	// The retire: a quest the stage's AI fails (its FailedQuest action) is retired on the
	// server, the player's status taken from its answer, and the player is back on the area.
	[Fact]
	public void FailedQuestIsRetiredAndTheAreaOpens()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.StartQuest(host);

		new AISystem.Actions.FailedQuest().OnEnter();
		host.Execute("wait 3");

		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(15, Singleton<GlobalDataManager>.I.m_Player.status.exp);
		Assert.Null(GameHost.FindObject("UI_InGame(Clone)"));
	}

	// The explore: once explores are open the map offers its shortcut with the count of the
	// explores completed (the quest list's explores with no time left); it opens the explore screen,
	// the player's explores (they come with the quest list) with their status, rest time and deck's
	// leader. One explore's deck takes the hand of the player's deck (a refused change shows its error);
	// the other's quest is played on its own deck to the explore's result (its answer brings the
	// explore's rewards), which shows the points, rewards and cards' bonds and closes onto the explore.
	[Fact]
	public void ExploreScreenChangesADeckAndPlaysAnExploreQuestToItsResult()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string complete = File.ReadAllText(Path.Combine(server, "ajax/quest/complete.json"));
		TestServer.Answer(server, "ajax/quest/complete", complete.Replace("\"retRewards\": {", "\"retRewards\": { \"exploreRewards\": { \"exploreId\": 2, \"explorePoint\": 40, \"rewards\": [ { \"name\": \"Crystal x10\", \"type\": 5, \"val\": \"10\" } ] },"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.ShowMap(host);
		const string list = "UI_Explore(Clone)/m_ListRoot/UI_ExploreListItem(Clone)";

		Assert.Contains("Label Num  UILabel.text=\"1\"", host.Execute("screen"));
		host.Execute("tap UI_Area(Clone)/Anchor (Map)/Buttons/Button Explore");
		host.Execute("wait 2");
		string screen = host.Execute("screen");
		Assert.Equal(2, Count(screen, "UI_ExploreListItem(Clone)"));
		Assert.Contains("Label Status  UILabel.text=\"Complete\"", screen);
		Assert.Contains("Label Rest  UILabel.text=\"00:30:00\"", screen);
		Assert.Contains("Label Deck  UILabel.text=\"Lyra\"", screen);

		host.Execute("tap " + list + "/Button Deck");
		Assert.Equal("Reichardt", GameHost.FindObject(list + "/Label Deck").GetComponent<UILabel>().text);
		TestServer.Answer(server, "ajax/explore/updatedeck", "{\"error\":" + (int)App.Network.Error.ERR_DECK_NOT_UPDATE + "}");
		host.Execute("tap " + list + "/Button Deck");
		Assert.StartsWith("The party could not be saved.", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		host.Execute("tap " + list + "#2/Button Quest");
		for (int i = 0; i < 10 && SceneManager.CurrentScene != SceneManager.Scene.InGame; i++)
			host.Execute("wait 1");
		Assert.Equal("1002", Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.ucId);
		for (int i = 0; i < 40 && GameHost.FindObject("UI_ExploreResult(Clone)") == null; i++)
			host.Execute("wait 1");
		screen = host.Execute("screen");
		Assert.Contains("Label Point  UILabel.text=\"40\"", screen);
		Assert.Contains("m_LabelMessage  UILabel.text=\"Crystal x10\"", screen);
		Assert.Contains("m_LabelLove  UILabel.text=\"15/100\"", screen);
		host.Execute("tap UI_ExploreResult(Clone)/Button Close");
		host.Execute("wait 3");
		Assert.Equal(OutGameManager.Scene.Explore, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Null(GameHost.FindObject("UI_ExploreResult(Clone)"));
		Assert.Equal(2, Count(host.Execute("screen"), "UI_ExploreListItem(Clone)"));

		host.Execute("call UI_Menu(Clone) OnButton \"Button (btn_bottom_quest)\"");
		Play.ShowMap(host);
		Assert.True(Singleton<OutGameManager>.I.Menu.IsActiveTopMenu() && Singleton<OutGameManager>.I.Menu.IsActiveBottomMenu());
	}

	// The daily bonus: a day's login bonus in the answer asked on opening the area shows its window
	// as the map is entered, before the map's other notices; a tap closes it and the presents are
	// counted from its answer.
	[Fact]
	public void DailyBonusWindowShowsOnEnteringTheMap()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/user/dailybonus", "{ \"error\": 0, \"result\": { \"presentNum\": 4, \"loginBonus\": { \"dayNumber\": 3, \"getLoginBonus\": { \"name\": \"Crystal x5\" } } } }");
		host.Start(data, server);
		Play.LogIn(host);
		host.Execute("wait 2");

		string screen = host.Execute("screen");
		Assert.Contains("m_LabelDay  UILabel.text=\"3\"", screen);
		Assert.Contains("m_LabelBonus  UILabel.text=\"Crystal x5\"", screen);
		Assert.False(Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable());
		host.Execute("tap UI_DailyBonus(Clone)");
		host.Execute("wait 2");
		Assert.Null(GameHost.FindObject("UI_DailyBonus(Clone)"));
		Assert.Equal(4, Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
		Assert.True(Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable());
	}

	// The daily bonus asked again: its request failed, Yes asks again, and the day's bonus of that
	// answer shows its window as the map is entered.
	[Fact]
	public void DailyBonusAskedAgainShowsItsWindow()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		File.Delete(Path.Combine(server, "ajax/user/dailybonus.json"));
		host.Start(data, server);
		Play.LogIn(host);

		TestServer.Answer(server, "ajax/user/dailybonus", "{ \"error\": 0, \"result\": { \"presentNum\": 4, \"loginBonus\": { \"dayNumber\": 3, \"getLoginBonus\": { \"name\": \"Crystal x5\" } } } }");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("wait 2");

		Assert.Contains("m_LabelBonus  UILabel.text=\"Crystal x5\"", host.Execute("screen"));
	}

	static int Count(string text, string part)
	{
		int n = 0;
		for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length)) n++;
		return n;
	}
}
