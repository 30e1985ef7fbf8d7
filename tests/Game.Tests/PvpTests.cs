using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The arena from the Host's start: login, the map's top menu arena icon, then its screens, on the
// stand-in server's player (rank 12, a PvP party of two, five battles left) and its two opponents,
// two ranked players and three fights of history.
public class PvpTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "pvp-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		// Statics outlive the host in this process: the returns to the arena a later area would take, the
		// first screen after a match's return to the area.
		Challenge_List.isEnterPvpDeck = Challenge_List.isEnterPvpFight = PVP_Charts.isEnterPvpchartsdeck = false;
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Directory.Delete(data, true);
	}

	static PlayerModel.Param Player
	{
		get { return Singleton<GlobalDataManager>.I.m_Player; }
	}

	static string DialogText
	{
		get
		{
			UI_Dialog dialog = Singleton<UIManager>.I.CommonUI.CurrentDialog;
			return dialog != null && dialog.gameObject.activeInHierarchy ? dialog.LabelBody.text : null;
		}
	}

	static string Label(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	string Do(string command)
	{
		string output = host.Execute(command);
		Assert.DoesNotContain("no object", output);
		return output;
	}

	// The stand-in server's player as one who has been to the arena (whose arena icon is open): the login
	// answers a PvP party of two (the leader and Ann) and its leader skill.
	string ArenaServer()
	{
		string server = Path.Combine(data, "server");
		if (!Directory.Exists(server)) TestServer.Copy(server);
		string file = Path.Combine(server, "ajax", "regist", "checkregister.json");
		File.WriteAllText(file, File.ReadAllText(file).Replace("\"pvp_deck\": []", "\"pvp_deck\": ["
			+ "{\"ueid\": \"4001\", \"card_id\": \"1001\", \"weapon_id\": \"2001\", \"order_id\": 0},"
			+ "{\"ueid\": \"4002\", \"card_id\": \"1002\", \"weapon_id\": \"2002\", \"order_id\": 1}],"
			+ "\"pvp_extra_info\": {\"leadercard\": {\"ucId\": \"1001\", \"lsId\": 1, \"lsName\": \"Border Guard\", \"lsDesc\": \"The party's defence rises by 10%.\"}}"));
		return server;
	}

	// Logs in, waits for the map and taps the arena icon of the map's top menu: the arena's menu.
	void OpenArena(string server = null)
	{
		host.Start(data, server ?? ArenaServer());
		Play.LogIn(host);
		Play.ShowMap(host);
		Do("call UI_AreaTopMenu(Clone)/m_IconPanel/UI_AreaTopMenuIcon(Clone) OnButton x");
		Do("wait 2");
	}

	void OpenChallenges(string server = null)
	{
		OpenArena(server);
		Do("call PVP_Select(Clone) OnButton \"Button (Challenge)\"");
		Do("wait 2");
	}

	// A server whose arena info answers the player's status with one number changed.
	string ServerWithStatus(string field, int value)
	{
		string server = ArenaServer();
		string file = Path.Combine(server, "ajax", "pvp", "getinfo.json");
		File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "\"" + field + "\": \\d+", "\"" + field + "\": " + value));
		return server;
	}

	// The challenge list's deck button opens the PvP party in the inn; a third character is
	// dragged into it and the party is sent (updatedeck); the inn's top shows again.
	[Fact]
	public void PvpPartyIsEditedAndSent()
	{
		OpenChallenges();
		Assert.Equal("5", Label("Challenge_list(Clone)/challengeNum"));
		Do("call Challenge_list(Clone) OnButton deckChange");
		Do("wait 3");
		Assert.Equal(OutGameManager.Scene.Pvpdeck, Singleton<OutGameManager>.I.GetCurrentScene());
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (Pvp CardEdit) Inn\"");
		Do("wait 3");
		Do("drag UI_UnitEditList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone) UI_UnitEditList(Clone)/Slots/Slot2/Empty2");
		Do("call UI_UnitEditList(Clone) OnButtonEvent \"Button Decide\"");
		Do("wait 3");

		Assert.Equal(3, Player.pvp_deck.HandUnits.Count);
		Assert.Equal(new[] { "1001", "1002" }, Player.pvp_deck.HandUnits.Take(2).Select(u => u.ucId));
		Assert.Equal("Border Guard", Player.pvp_extra_info.leadercard.lsName);
		Assert.Contains("m_PlaceInnTop", Do("screen"));
		Assert.Equal(3, Player.decks[0].HandUnits.Count);

		Do("call UI_Inn(Clone) OnButton backbutton");
		Do("wait 5");
		Assert.Equal("Rolf", Label("Challenge_list(Clone)/grid/Challenge_list_item(Clone)/name"));
		Assert.Null(GameHost.FindObject("PVP_Select(Clone)"));
	}

	// The ranking lists its players by rank (medals for the first three); a row opens its rank
	// detail with the party's levels, the empty places shown as fake faces.
	[Fact]
	public void ChartsListTheRankingAndARowsDetail()
	{
		OpenArena();
		Do("call PVP_Select(Clone) OnButton \"Button (Charts)\"");
		Do("wait 2");
		Transform grid = GameHost.FindObject("PVP_Charts(Clone)/grid").transform;
		Assert.Equal(new[] { "Rolf", "Sela" },
			Enumerable.Range(0, grid.childCount).Select(i => grid.GetChild(i).GetComponent<PVP_Charts_Item>().name.text));
		Assert.Equal("rank_2", grid.GetChild(1).GetComponent<PVP_Charts_Item>().priorityRanking.spriteName);
		Assert.Equal("12", Label("PVP_Charts(Clone)/m_CurrrentRankingNum"));

		Do("tap PVP_Charts(Clone)/grid/PVP_charts_item(Clone)#2");
		Do("wait 2");
		const string detail = "UI_PVP_RankDetail(Clone)/Item/";
		Assert.Equal("Sela", Label(detail + "PVP_charts_item/name"));
		Assert.Equal("Sela's leader", Label(detail + "PVP_charts_item/weapon"));
		Assert.Equal("12", Label(detail + "deck/Lv0"));
		Assert.Equal("5", Label(detail + "deck/Lv2"));
		Assert.NotNull(GameHost.FindObject(detail + "deck/fake3"));
		Assert.Null(GameHost.FindObject(detail + "deck/fake1"));
	}

	// The history: its fights by date (a rank won, a rank lost to a challenger, a lost
	// challenge); the challenger's revenge button shows that player's party.
	[Fact]
	public void HistoryListsTheFightsAndAChallengersCharacter()
	{
		OpenArena();
		Do("call PVP_Select(Clone) OnButton history");
		Do("wait 2");
		Assert.Equal("Rank up", Label("UI_PVP_History(Clone)/HistoryItem(Clone)/m_cResult"));
		Assert.Equal("Rank down", Label("UI_PVP_History(Clone)/HistoryItem(Clone)#2/m_cResult"));
		Assert.Equal("Rank kept", Label("UI_PVP_History(Clone)/HistoryItem(Clone)#3/m_cResult"));
		Assert.Equal("Sel...", Label("UI_PVP_History(Clone)/HistoryItem(Clone)#2/m_cName"));
		Assert.Null(GameHost.FindObject("UI_PVP_History(Clone)/HistoryItem(Clone)/btn"));

		Do("call UI_PVP_History(Clone)/HistoryItem(Clone)#2 OnButton btn");
		Do("wait 2");
		Assert.Equal("Sela", Label("UI_PVP_History(Clone)/UnitInfo/m_cName"));
		Assert.Equal("12", Label("UI_PVP_History(Clone)/UnitInfo/m_cLv"));
		Assert.Equal("15", Label("UI_PVP_History(Clone)/UnitInfo/m_cRank"));
	}

	// During the cool-down the list counts it down; a challenge asks to buy it off (buyfight)
	// and then shows the opponents.
	[Fact]
	public void CoolDownIsBoughtOffBeforeAChallenge()
	{
		OpenChallenges(ServerWithStatus("pvp_interval", 300));
		TimeSpan shown = TimeSpan.Parse(Label("Challenge_list(Clone)/challengeTime"));
		Do("wait 10");
		Assert.Equal(shown - TimeSpan.FromSeconds(10), TimeSpan.Parse(Label("Challenge_list(Clone)/challengeTime")));
		Assert.NotNull(GameHost.FindObject("Challenge_list(Clone)/reset_time_btn"));

		Do("tap Challenge_list(Clone)/grid/Challenge_list_item(Clone)");
		Assert.Equal("Buy more battles for 20 crystals?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 2");

		Assert.Equal(80, Player.status.crystal);
		Assert.Equal("Rolf", Label("PVP_ShowStart(Clone)/opp_Id_Name"));
	}

	// With no battles left, a challenge offers a recovery for crystals (recoverpoint).
	[Fact]
	public void NoBattlesLeftOffersARecovery()
	{
		OpenChallenges(ServerWithStatus("pvp_challenge_time", 0));
		Assert.NotNull(GameHost.FindObject("Challenge_list(Clone)/by_pvp_btn"));

		Do("tap Challenge_list(Clone)/grid/Challenge_list_item(Clone)#2");
		Assert.Equal("Recover 1 battle for 10 crystals? (2 recoveries left today)", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 2");

		Assert.Equal(1, PVP_Select.change_list.challenge_Time);
		Assert.Equal(90, Player.status.crystal);
		Assert.Equal("Sela", Label("PVP_ShowStart(Clone)/opp_Id_Name"));
	}

	// Challenges the first opponent (Rolf: the same two characters, unarmed) and starts the match; runs
	// it until the result screen shows.
	void FightFirstOpponent(string server = null)
	{
		OpenChallenges(server);
		Do("tap Challenge_list(Clone)/grid/Challenge_list_item(Clone)");
		Do("call PVP_ShowStart(Clone) OnButton startPvPBut");
		for (int i = 0; i < 30 && GameHost.FindObject("UI_PvpResult(Clone)") == null; i++)
			Do("wait 1");
	}

	// The match (beginfight) loads the arena: both parties stand on their places, each
	// character played by the AI; they fight until the opponent's party is wiped (its hits, chains and
	// deaths counted) and the end is sent (endfight), whose answer brings the rewards.
	[Fact]
	public void MatchIsFoughtByTheAiToTheOpponentsWipe()
	{
		OpenChallenges();
		Do("tap Challenge_list(Clone)/grid/Challenge_list_item(Clone)");
		Do("call PVP_ShowStart(Clone) OnButton startPvPBut");
		Do("wait 1");
		PvpManager match = Singleton<PvpManager>.I;
		Assert.Equal(new[] { 0, 0, 1, 1 }, match.m_vecSelfplayer.Concat(match.m_vecTargetplayer).Select(p => p.TeamID));
		Assert.All(match.m_vecTargetplayer, p => Assert.IsType<PvpAIController>(p.controller));

		// Rolf's passive regeneration heals him 20 HP each 5 seconds between the hits he takes.
		Player rolf = match.m_vecTargetplayer[0];
		int healed = 0;
		for (int i = 0; i < 30 * 30 && !rolf.IsDead(); i++)
		{
			int hp = rolf.Hp;
			Engine.Step();
			if (rolf.Hp > hp) healed += rolf.Hp - hp;
		}
		Assert.True(healed > 0 && healed % 20 == 0);
		for (int i = 0; i < 30 && GameHost.FindObject("UI_PvpResult(Clone)") == null; i++)
			Do("wait 1");

		Assert.NotNull(GameHost.FindObject("UI_PvpResult(Clone)"));
		Assert.All(match.m_vecTargetplayer, p => Assert.True(p.IsDead()));
		Assert.Equal(2, (int)match.enemyResult.TotalDeadCount);
		Assert.True(match.selfResult.MaxChainNum > 0 && match.enemyResult.MaxChainNum > 0);
		Assert.Equal(10300, Player.status.money);
		Assert.Equal(9, Player.info.pvp_rank);
	}

	// The result counts the rank up (12 to 9) and the rewards; the next button leads back to
	// the challenges (the fight counted: four left), and the ranking's reward window shows the new
	// rank's bracket.
	[Fact]
	public void ResultShowsTheRankUpAndTheArenaAgain()
	{
		string server = ArenaServer();
		FightFirstOpponent(server);
		const string result = "UI_PvpResult(Clone)/";
		Assert.Equal("12", Label(result + "m_cLabelRankBefore"));
		Assert.Equal("9", Label(result + "m_cLabelRankAfter"));
		Assert.Equal(new[] { "300", "50", "20" }, new[] { "m_cLabelGold", "m_cLabelSoul", "m_cLabelArena" }.Select(l => Label(result + l)));

		// The server's arena info after the fight: one battle less, the new rank.
		string info = Path.Combine(server, "ajax", "pvp", "getinfo.json");
		File.WriteAllText(info, File.ReadAllText(info).Replace("\"pvp_rank\": 12", "\"pvp_rank\": 9").Replace("\"pvp_challenge_time\": 5", "\"pvp_challenge_time\": 4"));
		Do("call UI_PvpResult(Clone) OnButton \"Button Player Next\"");
		Do("wait 5");
		Assert.Equal("4", Label("Challenge_list(Clone)/challengeNum"));
		Do("call Challenge_list(Clone) OnButton \"Button (btn_back) Location\"");
		Do("wait 1");
		Do("call PVP_Select(Clone) OnButton \"Button (Charts)\"");
		Do("wait 2");
		Do("call PVP_Charts(Clone) OnButton reward");
		Do("wait 1");
		Assert.Equal("Rank 9 reward", Label("PVP_Reward_Alert(Clone)/title"));
		Assert.Equal("5000", Label("PVP_Reward_Alert(Clone)/glodNum"));
	}

	// A result card no longer in the stock (no stock card has its before-id): the result still runs to
	// its next button.
	[Fact]
	public void ResultWithACardNoLongerInStockReachesTheNextButton()
	{
		string server = ArenaServer();
		string end = Path.Combine(server, "ajax", "pvp", "endfight.json");
		File.WriteAllText(end, new Regex("\"ucId\": \"1002\"").Replace(File.ReadAllText(end), "\"ucId\": \"1009\"", 1));
		FightFirstOpponent(server);

		Assert.NotNull(GameHost.FindObject("UI_PvpResult(Clone)/m_cButton"));
	}

	// Against a far stronger party the own party is wiped: the match is lost, the result shows the
	// lose banner and, the answer keeping the rank, the rank alone without the rank up.
	[Fact]
	public void WipedPartyLosesAndKeepsItsRank()
	{
		string server = ArenaServer();
		string search = Path.Combine(server, "ajax", "pvp", "search.json");
		File.WriteAllText(search, Regex.Replace(File.ReadAllText(search), "\"(hp|atk)\": \\d+", "\"$1\": 90000"));
		string end = Path.Combine(server, "ajax", "pvp", "endfight.json");
		File.WriteAllText(end, File.ReadAllText(end).Replace("\"pvp_rank\": 9", "\"pvp_rank\": 12"));
		FightFirstOpponent(server);

		Assert.All(Singleton<PvpManager>.I.m_vecSelfplayer, p => Assert.True(p.IsDead()));
		string screen = Do("screen");
		Assert.Contains("m_cLoseObj", screen);
		Assert.DoesNotContain("m_cWinObj", screen);
		Assert.Equal("12", Label("UI_PvpResult(Clone)/m_cLabelRankNow"));
		Assert.Contains("m_cRankNoneParent", screen);
		Assert.DoesNotContain("m_cRankUpParent", screen);
	}

	// The extra menu's arena icon opens the area again, whose map entry opens the arena's menu.
	[Fact]
	public void ExtraMenuArenaIconOpensTheArenaOnTheMap()
	{
		host.Start(data, ArenaServer());
		Play.LogIn(host);
		Play.ShowMap(host);
		Do("call UI_ExtraMenu(Clone) OnClickPvpIcon");
		for (int i = 0; i < 30 && GameHost.FindObject("PVP_Select(Clone)") == null; i++)
			Do("wait 1");

		Assert.NotNull(GameHost.FindObject("PVP_Select(Clone)"));
		Assert.False(Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp);
	}

	// The revenge: the history's challenger (Sela) shows her party, whose fight button starts a match
	// against her (beginfight) that runs to its result.
	[Fact]
	public void RevengeFightsTheHistorysChallenger()
	{
		OpenArena();
		Do("call PVP_Select(Clone) OnButton history");
		Do("wait 2");
		Do("call UI_PVP_History(Clone)/HistoryItem(Clone)#2 OnButton btn");
		Do("wait 2");
		Do("call UI_PVP_History(Clone)/UnitInfo OnButton btn_sure");
		for (int i = 0; i < 40 && GameHost.FindObject("UI_PvpResult(Clone)") == null; i++)
			Do("wait 1");

		PvpManager match = Singleton<PvpManager>.I;
		Assert.Equal(new[] { "Gilbert", "Lyra", "Morris" }, match.m_vecTargetplayer.Select(p => p.unit.Card.name));
		Assert.All(match.m_vecTargetplayer, p => Assert.True(p.IsDead()));
		Assert.NotNull(GameHost.FindObject("UI_PvpResult(Clone)"));
	}

	// A revenge whose time has passed: the server's error shows its notice and no party.
	[Fact]
	public void ExpiredRevengeShowsItsNoticeAndNoParty()
	{
		string server = ArenaServer();
		TestServer.Answer(server, "ajax/pvp/getrevengeinfo", "{\"error\":" + (int)App.Network.Error.ERROR_REVENGE_EXPIRED + ",\"result\":{}}");
		OpenArena(server);
		Do("call PVP_Select(Clone) OnButton history");
		Do("wait 2");
		Do("call UI_PVP_History(Clone)/HistoryItem(Clone)#2 OnButton btn");
		Do("wait 1");

		Assert.Equal("The time for revenge has passed.", DialogText);
		Assert.Null(GameHost.FindObject("UI_PVP_History(Clone)/UnitInfo"));
	}
}
