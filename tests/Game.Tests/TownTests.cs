using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The town from the Host's start: a logged-in player taps the town's tab at the bottom; then the
// buildings, the coffee bar and the coin fountain, the town missions and the citizens.
public class TownTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "town-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// Logs in and taps the town's tab; waits until the town is set up and waiting for taps.
	internal static TownManager EnterTown(GameHost host, string data, string server = null)
	{
		host.Start(data, server);
		Play.LogIn(host);
		host.Execute("call UI_Menu(Clone) OnButton \"Button (btn_bottom_simcity)\"");
		for (int i = 0; i < 30 && !(Singleton<TownManager>.IsValid() && Singleton<TownManager>.I.State.CurrentState is TownStateIdle); i++)
			host.Execute("wait 1");
		return Singleton<TownManager>.I;
	}

	TownManager EnterTown(string server = null)
	{
		return EnterTown(host, data, server);
	}

	// A touch on the screen where the building stands (the middle of its footprint).
	internal static void Touch(GameHost host, Building building)
	{
		Vector3 p = CameraManager.I.root3D.WorldToScreenPoint(building.transform.position + new Vector3(building.GridX, 0f, building.GridZ));
		host.Execute(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", p.x, p.y));
	}

	// A drag on the ground from one field point to another.
	void Drag(Vector3 from, Vector3 to)
	{
		Vector3 a = CameraManager.I.root3D.WorldToScreenPoint(from), b = CameraManager.I.root3D.WorldToScreenPoint(to);
		host.Execute(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y));
	}

	internal static Building Find(TownManager town, int ubId)
	{
		return town.Buildings.FirstOrDefault(b => b.Info != null && b.Info.ubId == ubId);
	}

	static string Label(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	static PlayerModel.Param Player { get { return Singleton<GlobalDataManager>.I.m_Player; } }

	string Server()
	{
		return TestServer.Copy(Path.Combine(data, "server"));
	}

	[Fact]
	public void EnteringTheTownPlacesItsBuildingsAndShowsTheMoney()
	{
		TownManager town = EnterTown();

		Assert.NotNull(GameHost.FindObject("TownManager(Clone)/mdl_obj_9000_ship(Clone)"));
		Assert.NotNull(GameHost.FindObject("TownManager(Clone)/field_chips_40x41_1(Clone)"));
		Assert.Equal(9, town.Buildings.Count);
		Building mine = Find(town, 102);
		Assert.Equal("bld_00001810(Clone)", mine.ModelObject.name);
		Assert.Equal(Building.GetFieldPosition(2, 2), mine.transform.position);
		Assert.Equal("bld_00001820(Clone)", Find(town, 109).ModelObject.name);
		Assert.IsType<BuildingStateConstruction>(Find(town, 109).StateContext.CurrentState);
		Assert.Same(Find(town, 101), town.CityBases);
		Assert.Equal("10,000", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
		Assert.Equal("5,000", Label("UI_Menu(Clone)/m_TopMenu/m_LabelSoul"));
		Assert.Equal("100", Label("UI_Menu(Clone)/m_TopMenu/m_LabelCrystal"));
		Assert.Equal("1/2", Label("UI_TownPanel(Clone)/UI_CarpenterMenu/numLabel"));
	}

	[Fact]
	public void TappingABuildingShowsItsInfoAndItsIconCollectsTheGold()
	{
		TownManager town = EnterTown();

		Touch(host, Find(town, 108));
		Assert.Equal("Flower Bed", Label("UI_TownPanel(Clone)/BuildingMenu/buildingNameLabel"));
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickInfo");
		Assert.Equal("Brightens the street.", Label("UI_TownPanel(Clone)/BuildingInfo/detailLabel"));

		host.Execute("call FieldPanel/UI_ProductionValueIcon(Clone) OnButton");
		host.Execute("wait 2");
		Assert.Equal("10,500", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
		// The mine starts again from nothing (a gold a second of the clock, which runs on meanwhile).
		Assert.InRange(Find(town, 102).ProductionValue, 0, 5);
	}

	[Fact]
	public void AetherAndRunesAreCollectedFromTheirIcons()
	{
		EnterTown();

		host.Execute("call FieldPanel/UI_SoulProductionValueIcon(Clone) OnButton");
		host.Execute("wait 2");
		Assert.Equal("5,150", Label("UI_Menu(Clone)/m_TopMenu/m_LabelSoul"));

		host.Execute("call FieldPanel/UI_RuneProductionValueIcon(Clone) OnButton");
		Assert.Equal("Red Rune x2", Label("UI_RuneOpenBox(Clone)/itemNumLabel"));
		Assert.Equal(12, Player.stockItems.Find(o => o.iId == 101).num);
		Assert.Equal("2099-01-01 00:00:00", Find(Singleton<TownManager>.I, 104).Info.stoneCollectExpectedDate);
	}

	// A collection the server refuses asks to retry and keeps the gold as it was.
	[Fact]
	public void RefusedCollectionAsksToRetry()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/bulkmoneys", "{\"error\":75,\"result\":{}}");
		EnterTown(server);

		host.Execute("call FieldPanel/UI_ProductionValueIcon(Clone) OnButton");
		host.Execute("wait 2");

		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
		Assert.Equal(10000, Player.status.gold);
	}

	[Fact]
	public void RotatedBuildingIsSentWhenItsMenuClosesAndADraggedOneMoves()
	{
		TownManager town = EnterTown();
		Building flower = Find(town, 108);

		Touch(host, flower);
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickRotate");
		Assert.Equal(0, flower.Info.rotation);
		Touch(host, town.CityBases);
		Assert.Equal(Refer.TownDirectionType.Type3, flower.DirectionType);
		Assert.Equal(3, flower.Info.rotation);

		Touch(host, flower);
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickMove");
		Drag(flower.transform.position + new Vector3(1, 0, 1), flower.transform.position + new Vector3(5, 0, 1));
		Assert.Equal(4, flower.PosX);
		Assert.Equal(Building.MoveMode.None, flower.MoveStateMode);
		// A drag onto the city base is no place for it: the building stays in its move.
		Touch(host, flower);
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickMove");
		Drag(flower.transform.position + new Vector3(1, 0, 1), town.CityBases.transform.position + new Vector3(1, 0, 1));
		Assert.Equal(Building.MoveMode.BuildingMove, flower.MoveStateMode);
		Assert.False(town.IsEnablePlacement(flower));
	}

	[Fact]
	public void StoredBuildingLeavesTheFieldAndComesBackFromTheShop()
	{
		TownManager town = EnterTown();
		Touch(host, Find(town, 108));
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickInfo");
		host.Execute("call UI_TownPanel(Clone)/BuildingInfo OnClickStorage");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		Assert.Null(Find(town, 108));
		Assert.Equal(3, Player.town.keepList.Find(o => o.bId == 30).num);

		host.Execute("call UI_TownPanel(Clone)/MainMenu OnClickShop");
		host.Execute("call UI_TownPanel(Clone)/ShopMenu/UI_BuildingCategory OnButtonStorage");
		Assert.Equal("Lv1 x3", Label("UI_ShopList(Clone)/grid/Item 0/valueLabel"));
		host.Execute("tap UI_ShopList(Clone)/grid/Item 0");
		host.Execute("call UI_TownPanel(Clone)/BuildingMoveMenu OnClickDecide");

		Building placed = Find(town, 111);
		Assert.Equal("Flower Bed", placed.Data.name);
		Assert.Equal(2, Player.town.keepList.Find(o => o.bId == 30).num);
		Assert.Contains(Player.town.userCityBuildingArr, o => o.ubId == 111);
	}

	[Fact]
	public void BuildingFromTheShopSendsACarpenterAndSkippingCompletesIt()
	{
		TownManager town = EnterTown();
		host.Execute("call UI_TownPanel(Clone)/MainMenu OnClickShop");
		host.Execute("call UI_TownPanel(Clone)/ShopMenu/UI_BuildingCategory OnButtonResource");
		Assert.Equal("Gold Mine", Label("UI_ShopList(Clone)/grid/Item 0/nameLabel"));
		host.Execute("tap UI_ShopList(Clone)/grid/Item 0");
		Assert.Equal("100", Label("UI_TownPanel(Clone)/UI_BuildingConfirm/costLabel"));
		host.Execute("tap UI_TownPanel(Clone)/UI_BuildingConfirm/okButton");

		// Placed where the screen's middle meets the ground, on the city base: it is dragged aside.
		Building mine = town.Buildings.Last();
		Assert.Equal(Building.MoveMode.ConstructMove, mine.MoveStateMode);
		Assert.False(town.IsEnablePlacement(mine));
		Drag(mine.transform.position + new Vector3(2, 0, 2), mine.transform.position + new Vector3(-4, 0, 2));
		Assert.True(town.IsEnablePlacement(mine));
		host.Execute("call UI_TownPanel(Clone)/BuildingMoveMenu OnClickDecide");

		Assert.Equal(110, mine.Info.ubId);
		Assert.IsType<BuildingStateConstruction>(mine.StateContext.CurrentState);
		Assert.NotNull(mine.Character);
		Assert.Equal("0/2", Label("UI_TownPanel(Clone)/UI_CarpenterMenu/numLabel"));
		Assert.Equal("9,900", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));

		Touch(host, mine);
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickComplete");
		host.Execute("tap UI_TownPanel(Clone)/BuildingSkipMenu/okButton");
		host.Execute("wait 5");
		Assert.IsType<BuildingStateIdle>(mine.StateContext.CurrentState);
		Assert.Equal("Gold Mine Lv1\n\nDigs gold.", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
	}

	[Fact]
	public void CancelledLevelUpReturnsTheBuildingToItsLevel()
	{
		TownManager town = EnterTown();
		Building mine = Find(town, 109);
		Touch(host, mine);
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickCancel");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("wait 1");

		Assert.Equal(1, mine.Level);
		Assert.Equal(1, mine.Info.bLevel);
		Assert.Equal("bld_00001810(Clone)", mine.ModelObject.name);
		Assert.Null(mine.Character);
		Assert.Equal("10,300", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
	}

	// With the shop list open (enableShopList), the shop offers what the server lists, not every
	// building the master has for sale.
	[Fact]
	public void ShopOffersTheBuildingsTheServerLists()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/shoplist", "{\"error\":0,\"result\":{\"bIds\":[21]}}");
		EnterTown(server);
		host.Execute("call UI_TownPanel(Clone)/MainMenu OnClickShop");
		host.Execute("call UI_TownPanel(Clone)/ShopMenu/UI_BuildingCategory OnButtonResource");

		Assert.Equal("Rune Altar", Label("UI_ShopList(Clone)/grid/Item 0/nameLabel"));
		Assert.Null(GameHost.FindObject("UI_ShopList(Clone)/grid/Item 1"));
	}

	// The storage tab lists what the player keeps, also a building the shop (its list open) does not sell.
	[Fact]
	public void StorageTabListsAStoredBuildingTheShopDoesNotSell()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/shoplist", "{\"error\":0,\"result\":{\"bIds\":[21]}}");
		EnterTown(server);
		host.Execute("call UI_TownPanel(Clone)/MainMenu OnClickShop");
		host.Execute("call UI_TownPanel(Clone)/ShopMenu/UI_BuildingCategory OnButtonStorage");

		Assert.Equal("Flower Bed", Label("UI_ShopList(Clone)/grid/Item 0/nameLabel"));
		Assert.Equal("Lv1 x2", Label("UI_ShopList(Clone)/grid/Item 0/valueLabel"));
	}

	// The coffee bar from the building's menu: two of the deck's units dragged onto the empty seats,
	// a third dropped on a taken seat takes it; the start sends them and they sit drinking, their
	// time counting down.
	[Fact]
	public void CoffeeBarSeatsTheChosenUnits()
	{
		OpenCoffeeBar();
		Assert.Equal(OutGameManager.Scene.CoffeeBar, Singleton<OutGameManager>.I.GetCurrentScene());
		UI_CoffeeBar bar = GameHost.FindObject("UI_CoffeeBar(Clone)").GetComponent<UI_CoffeeBar>();
		Assert.False(bar.m_ButtonOK.isEnabled);

		Seat(bar, "1002", "Slot0/Empty0");
		Seat(bar, "1003", "Slot1/Empty1");
		Seat(bar, "1004", "Slot1/Full1");
		Assert.Equal(new[] { "1002", "1004", null, null }, bar.SelectUnits.Select(u => u == null ? null : u.ucId));
		Assert.True(bar.m_ButtonOK.isEnabled);
		host.Execute("tap UI_CoffeeBar(Clone)/Footer/Button Decide");
		host.Execute("wait 1");

		Assert.Equal(UI_CoffeeBar.ShowModel.View, bar.m_ShowModel);
		Assert.Equal(new DateTime(2099, 1, 1), bar.ExpireTime);
		Assert.False(bar.m_ButtonOK.isEnabled);
		Assert.Equal("Ann", Label("UI_CoffeeBar(Clone)/Slots/Slot0/Full0/m_LabelName"));
		Assert.Equal("Lyra", Label("UI_CoffeeBar(Clone)/Slots/Slot1/Full1/m_LabelName"));
		Assert.Equal("1004", GameHost.FindObject("coffeebar(Clone)/coffeebar/body_position/sit1/CharacterParent1").GetComponentInChildren<Player>().unit.ucId);
		Assert.Matches("^[0-9]+ days$", Label("UI_CoffeeBar(Clone)/m_LeftTimeLabel"));
	}

	// The café opens with one character spot on each seat of its room and one blur behind its edit
	// screen.
	[Fact]
	public void CoffeeBarOpensWithOneSpotPerSeatAndOneBlur()
	{
		OpenCoffeeBar();

		GameObject room = GameHost.FindObject("coffeebar(Clone)");
		Assert.Single(room.GetComponentsInChildren<BlurEffect>());
		Assert.Equal(1, GameHost.FindObject("coffeebar(Clone)/coffeebar/body_position/sit0").transform.childCount);
	}

	// The café's data is refused and the player declines to retry: the game leaves for its error
	// screen.
	[Fact]
	public void DeclinedCoffeeBarRetryLeavesForTheErrorScreen()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/cafeinfo", "{\"error\":75,\"result\":{}}");
		OpenCoffeeBar(server);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		host.Execute("wait 3");

		Assert.Equal(OutGameManager.Scene.Fatal, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// Enters the town and opens the coffee bar from its building's menu.
	void OpenCoffeeBar(string server = null)
	{
		Touch(host, Find(EnterTown(server), 106));
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickVip");
		host.Execute("wait 3");
	}

	// Drags the unit's card of the stock onto the seat ("Slot0/Empty0").
	void Seat(UI_CoffeeBar bar, string ucId, string seat)
	{
		int card = bar.StockUnitListItems.FindIndex(o => o.gameObject.activeSelf && o.m_Unit.ucId == ucId);
		host.Execute("drag UI_CoffeeBar(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone)#" + (card + 1) + " UI_CoffeeBar(Clone)/Slots/" + seat);
	}

	// Units whose coffee is done: the café's icon in the town opens it, and the harvest shows the
	// love each unit gained and keeps it on the player's cards.
	[Fact]
	public void CoffeeBarHarvestShowsTheLoveEachUnitGained()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/info", File.ReadAllText(Path.Combine(server, "ajax/city/info.json")).Replace("\"occupied\": 0", "\"occupied\": 1"));
		TestServer.Answer(server, "ajax/city/cafeinfo", File.ReadAllText(Path.Combine(server, "ajax/city/cafeinfo.json")).Replace("\"occupied\": 0", "\"occupied\": 1")
			.Replace("\"cafeNextHavestTime\": null", "\"cafeNextHavestTime\": \"2020-01-01 00:00:00\"").Replace("\"ucIds\": []", "\"ucIds\": [\"1002\", \"1003\"]"));
		EnterTown(server);

		host.Execute("call FieldPanel/UI_LoveProductionValueIcon(Clone) OnButton");
		host.Execute("wait 3");
		UI_CoffeeBar bar = GameHost.FindObject("UI_CoffeeBar(Clone)").GetComponent<UI_CoffeeBar>();
		Assert.Equal(UI_CoffeeBar.ShowModel.View, bar.m_ShowModel);
		host.Execute("tap UI_CoffeeBar(Clone)/Footer/Button Decide");
		host.Execute("wait 3");

		Assert.Equal("50/100", Label("UI_CoffeeBar(Clone)/Slots/Slot0/Full0/m_LoveLabel"));
		Assert.Equal("60/100", Label("UI_CoffeeBar(Clone)/Slots/Slot1/Full1/m_LoveLabel"));
		Assert.Equal("Bond level 30", Label("UI_CoffeeBarDialog(Clone)/Anchor/Label Body"));
		Assert.Equal(60, (int)Player.stockCards.Find(c => c.ucId == "1003").love);

		host.Execute("tap UI_CoffeeBarDialog(Clone)/Anchor/Button OK");
		host.Execute("wait 2");
		Assert.Equal(UI_CoffeeBar.ShowModel.Edit, bar.m_ShowModel);
		host.Execute("tap UI_CoffeeBar(Clone)/Footer/Button Cancel");
		host.Execute("wait 3");
		Assert.IsType<TownStateIdle>(Singleton<TownManager>.I.State.CurrentState);
	}

	[Fact]
	public void CoinFountainGrantsTheWishedGold()
	{
		TownManager town = EnterTown();
		Touch(host, Find(town, 105));
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickVip");
		Assert.Equal("Wishes left today: 3/5", Label("UI_CoinFountain(Clone)/m_WishInfoTitle"));
		Assert.Equal("Make a wish for 10 crystals and get 1000 gold.", Label("UI_CoinFountain(Clone)/m_WishInfoContent"));

		host.Execute("tap UI_CoinFountain(Clone)/Bottom/WishBtn");

		Assert.Equal("1500 gold", Label("UI_CoinFountain(Clone)/WishResult/m_WishResultNum"));
		Assert.Equal("Great luck!", Label("UI_CoinFountain(Clone)/WishResult/m_WishResultTitle"));
		Assert.Equal("Wishes left today: 2/5", Label("UI_CoinFountain(Clone)/m_WishInfoTitle"));
		Assert.Equal("11,500", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
		// A touch closes the result; then the fountain can be left.
		host.Execute("touch 100 100");
		Assert.Null(GameHost.FindObject("UI_CoinFountain(Clone)/WishResult"));
		host.Execute("tap UI_CoinFountain(Clone)/Top/BackBtn");
		Assert.Null(GameHost.FindObject("UI_CoinFountain(Clone)"));
	}

	// The mission board's balloon (a mission cleared) opens the town missions; the cleared one's
	// reward is received.
	[Fact]
	public void TownMissionsOpenFromTheBalloonAndAClearedOneIsReceived()
	{
		EnterTown();
		Assert.NotNull(GameHost.FindObject("FieldPanel/UI_TownMissionBalloon(Clone)/clearIconObject"));

		host.Execute("call FieldPanel/UI_TownMissionBalloon(Clone) OnButton");
		Assert.Contains("UILabel.text=\"Collect gold 3 times\"", host.Execute("screen"));
		Assert.Equal(3, GameObject.FindObjectsOfType<UI_TownMissionListItem>().Length);

		host.Execute("call UI_TownMission(Clone)/MissionList/UI_TownMissionListItem(Clone) OnButton \"Sprite BG (Clear)\"");
		Assert.Equal("The rewards were received.", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		Assert.Equal("10,500", Label("UI_Menu(Clone)/m_TopMenu/m_LabelGold"));
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		UI_TownMissionListItem[] left = GameObject.FindObjectsOfType<UI_TownMissionListItem>();
		Assert.Equal(new[] { "502", "503" }, left.Select(o => o.m_TownMission.id).OrderBy(id => id));
	}

	// The missions' batch receipt is offered for the cleared missions of the page, after a question.
	[Fact]
	public void TownMissionsReceiveAllAsksForTheClearedOnes()
	{
		EnterTown();
		host.Execute("call FieldPanel/UI_TownMissionBalloon(Clone) OnButton");
		host.Execute("call UI_TownMission(Clone) OnButton \"Button Get All\"");
		Assert.Equal("Receive all 1 rewards?", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		Assert.Equal(10000, Player.status.gold);
	}

	// On the area's map the town missions' button shows (the quest list says so) and opens them.
	[Fact]
	public void TheAreaMapsTownMissionButtonOpensTheMissions()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.ShowMap(host);
		Assert.True(GameHost.FindObject("UI_Area(Clone)/Anchor (Map)/Buttons/Button TownMission").activeInHierarchy);

		host.Execute("tap UI_Area(Clone)/Anchor (Map)/Buttons/Button TownMission");
		Assert.Equal(3, GameObject.FindObjectsOfType<UI_TownMissionListItem>().Length);
	}

	static TownCharacter Citizen(TownManager town, string ucId)
	{
		var walkers = (System.Collections.Generic.List<TownCharacter>)typeof(TownManager).GetField("walkCharas", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(town);
		return walkers.First(w => w.Card.ucId == ucId);
	}

	void Touch(TownCharacter citizen)
	{
		Vector3 p = CameraManager.I.root3D.WorldToScreenPoint(citizen.transform.position + Vector3.up * 1.5f);
		host.Execute(string.Format(CultureInfo.InvariantCulture, "touch {0} {1}", p.x, p.y));
	}

	// A citizen tapped for the first time today greets (love), the talk it has then plays, and at
	// its end the citizen, fond enough, awakes for the runes it asks.
	[Fact]
	public void CitizenGreetsTalksAndAwakes()
	{
		TownManager town = EnterTown();
		Touch(Citizen(town, "1002"));
		host.Execute("wait 2");
		Assert.Equal(30, (int)Player.stockCards.Find(c => c.ucId == "1002").love);
		Assert.Equal("Ann", Label("UI_Talk_SD(Clone)/m_LabelName"));

		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_Talk_SD(Clone)");
		Assert.Equal("Red Rune 10/3\n", Label("UI_TownPanel(Clone)/UI_GiftMenu/costLabel"));
		host.Execute("tap UI_TownPanel(Clone)/UI_GiftMenu/okButton");
		host.Execute("wait 3");

		Assert.Equal(OutGameManager.Scene.CharaEvolu, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(7, Player.stockItems.Find(o => o.iId == 101).num);
		Assert.Equal(1, (int)Player.stockCards.Find(c => c.ucId == "1002").evolveStep);
	}

	// One short of the runes asked, a citizen is not awaked; greeted today, with no talk waiting, it
	// is not greeted again (the greet's answer would set its love back to 30).
	[Fact]
	public void ShortRunesStopTheAwakingAndAGreetedCitizenIsNotGreetedAgain()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/info", File.ReadAllText(Path.Combine(server, "ajax/city/info.json")).Replace("\"num\": 3", "\"num\": 30"));
		TownManager town = EnterTown(server);
		Touch(Citizen(town, "1002"));
		host.Execute("wait 2");
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_TownPanel(Clone)/UI_GiftMenu/okButton");
		Assert.Equal("You do not have enough materials.", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		Assert.Equal(OutGameManager.Scene.Town, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(10, Player.stockItems.Find(o => o.iId == 101).num);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		Touch(Citizen(town, "1002"));
		host.Execute("wait 2");
		Assert.Equal(100, (int)Player.stockCards.Find(c => c.ucId == "1002").love);
	}

	// A level-up the server refuses asks to retry; the retry that goes through raises the building
	// one level, to the level it was asked for.
	[Fact]
	public void RetriedLevelUpRaisesTheBuildingOneLevel()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/levelup", "{\"error\":75,\"result\":{}}");
		TownManager town = EnterTown(server);
		Building mine = Find(town, 102);
		// The first touch collects the mine's gold, the second selects it.
		Touch(host, mine);
		Touch(host, mine);
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickLevelUp");
		host.Execute("tap UI_TownPanel(Clone)/UI_BuildingConfirm/okButton");
		Assert.True(Singleton<UIManager>.I.CommonUI.IsOpenDialog());

		TestServer.Answer(server, "ajax/city/levelup", File.ReadAllText(Path.Combine(server, "ajax/city/build.json"))
			.Replace("\"ubId\": 110", "\"ubId\": 102").Replace("\"bLevel\": 1", "\"bLevel\": 2"));
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(2, mine.Level);
	}

	// A demolition whose time is skipped takes the building off the field.
	[Fact]
	public void SkippedDemolitionTakesTheBuildingAway()
	{
		string server = Server();
		TestServer.Answer(server, "ajax/city/info", File.ReadAllText(Path.Combine(server, "ajax/city/info.json")).Replace("\"status\": 1,", "\"status\": 2,"));
		TownManager town = EnterTown(server);
		Touch(host, Find(town, 109));
		host.Execute("call UI_TownPanel(Clone)/BuildingMenu OnClickComplete");
		host.Execute("tap UI_TownPanel(Clone)/BuildingSkipMenu/okButton");
		host.Execute("wait 3");

		Assert.Null(Find(town, 109));
		Assert.DoesNotContain(Player.town.userCityBuildingArr, o => o.ubId == 109);
	}

	// A friend's town from the main menu's list: the friend's buildings and walkers, nothing of it
	// to select; back home, the player's own town again.
	[Fact]
	public void VisitingAFriendsTownShowsItsBuildingsAndComesBack()
	{
		TownManager town = EnterTown();
		host.Execute("call UI_TownPanel(Clone)/MainMenu OnClickOdekake");
		Assert.Equal("Tomas", Label("UI_TravelList(Clone)/grid/Friend 1/Label Name"));
		host.Execute("tap UI_TravelList(Clone)/grid/Friend 0");
		for (int i = 0; i < 10 && !(town.NowPlayingMode == TownManager.PlayingMode.Odekake && town.State.CurrentState is TownStateIdle); i++)
			host.Execute("wait 1");

		Assert.Equal(new[] { 201, 202, 203, 204, 205 }, town.Buildings.Select(b => b.Info.ubId).OrderBy(id => id));
		Assert.Equal("Erin", Label("UI_TownPanel(Clone)/OdekakeMenu/nameLabel"));
		Assert.Equal("Lyra", Citizen(town, "9002").Card.name);
		Touch(host, Find(town, 203));
		Assert.Null(town.GetTargetBuilding());

		host.Execute("tap UI_TownPanel(Clone)/OdekakeMenu/backButton");
		for (int i = 0; i < 10 && !(town.NowPlayingMode == TownManager.PlayingMode.MyHome && town.State.CurrentState is TownStateIdle); i++)
			host.Execute("wait 1");
		Assert.Equal(9, town.Buildings.Count);
	}
}
