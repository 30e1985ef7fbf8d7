using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The main menu and the screens it opens, from the Host's start after the login: what each does, then the
// rules and error paths they rest on.
public class HomeTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "home-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// The top menu shows the player's status and the badge of his presents and unread
	// messages, the bottom menu its tabs, the common menu the badges of its friend and present
	// buttons; each icon of the extra menu opens its screen.
	[Fact]
	public void MainMenuShowsTheStatusAndEachExtraIconOpensItsScreen()
	{
		LogIn();
		Assert.Equal("Player", Label("m_TopMenu/m_LabelName"));
		Assert.Equal("20", Label("m_TopMenu/m_LabelRankValue"));
		Assert.Equal("10,000", Label("m_TopMenu/m_LabelGold"));
		Assert.Equal("5,000", Label("m_TopMenu/m_LabelSoul"));
		Assert.Equal("100", Label("m_TopMenu/m_LabelCrystal"));
		Assert.Equal("5", Label("m_TopMenu/m_LabelNum"));
		Assert.Equal("btn_bottom_quest", GameHost.FindObject("UI_Menu(Clone)/Bottom/Button (btn_bottom_quest)/Icon").GetComponent<UISprite>().spriteName);
		host.Execute("tap UI_Menu(Clone)/Anchor (TopMenu)/TopMenu/Button Pouch");
		Assert.Equal("2", Label("CommonMenu/Button (Friend) CommonMenu/Badge/Num"));
		Assert.Equal("3", Label("CommonMenu/Button (Present) CommonMenu/Badge/Num"));
		host.Execute("tap UI_Menu(Clone)/CommonMenu/Button (Back) CommonMenu");

		// The area's own screens open over it and are closed again; the others change the scene.
		foreach (var (icon, screen, close) in new[] { (3, "UI_BlackMarket(Clone)", "OnButton BackButton"),
			(4, "UI_IMBoard(Clone)", "OnButton CloseButton"), (5, "UI_Task(Clone)", "OnClose UI_Task(Clone)"),
			(7, "UI_GrowthFoundation(Clone)", "OnButton \"Button Close\"") })
		{
			TapExtraIcon(icon);
			Assert.Equal("Area", Singleton<OutGameManager>.I.GetCurrentScene().ToString());
			Assert.NotNull(GameHost.FindObject(screen));
			host.Execute("call " + screen + " " + close);
		}
		foreach (var (icon, scene, screen) in new[] { (0, "Debris", "UI_Debris(Clone)"), (1, "Inn", "UI_Inn(Clone)"), (6, "Guild", "UI_Guild(Clone)") })
		{
			TapExtraIcon(icon);
			Assert.Equal(scene, Singleton<OutGameManager>.I.GetCurrentScene().ToString());
			Assert.NotNull(GameHost.FindObject(screen));
		}
	}

	// The present box lists the presents; one is received, then all that are left.
	[Fact]
	public void PresentsAreListedReceivedOneByOneAndAllAtOnce()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		LogIn(server);
		TapCommonMenu("Button (Present) CommonMenu");
		Assert.Equal(new[] { "Gold", "Crystal", "Soul" }, PresentTitles());

		host.Execute("call UI_Present(Clone)/m_PresentList/UI_PresentListItem(Clone) OnButton \"Button Get\"");
		Assert.Equal(string.Format(Text(Message.Common_msg.PRESENT_RESULT_RECEIVE), 1), DialogText());
		Assert.Equal("15,000", Label("m_TopMenu/m_LabelGold"));
		TestServer.Answer(server, "ajax/present/list", "{\"error\":0,\"result\":{\"userPresents\":[" + Present("102", "Crystal") + "," + Present("103", "Soul") + "],\"userPresentNum\":2,\"pageNumMax\":1}}");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Equal(new[] { "Crystal", "Soul" }, PresentTitles());

		TestServer.Answer(server, "ajax/present/receive", File.ReadAllText(Path.Combine(server, "ajax/present/receive.json")).Replace("\"receivePresentNum\": 1", "\"receivePresentNum\": 2"));
		host.Execute("call UI_Present(Clone) OnButton \"Button Receive All\"");
		Assert.Equal(string.Format(Text(Message.Common_msg.PRESENT_CONFIRM_RECEIVE_BATCH), 2), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(string.Format(Text(Message.Common_msg.PRESENT_RESULT_RECEIVE), 2), DialogText());
		TestServer.Answer(server, "ajax/present/list", "{\"error\":0,\"result\":{\"userPresents\":[],\"userPresentNum\":0,\"pageNumMax\":0}}");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Empty(PresentTitles());
		Assert.NotNull(GameHost.FindObject("UI_Present(Clone)/m_LabelNotFound"));
		Assert.False(GameHost.FindObject("UI_Present(Clone)/m_ButtonReceiveAll").GetComponent<UIButton>().isEnabled);
	}

	// A present past its time is not received: the server counts none, and the box says so.
	[Fact]
	public void ExpiredPresentIsNotReceived()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/present/receive", File.ReadAllText(Path.Combine(server, "ajax/present/receive.json")).Replace("\"receivePresentNum\": 1", "\"receivePresentNum\": 0"));
		LogIn(server);
		TapCommonMenu("Button (Present) CommonMenu");

		host.Execute("call UI_Present(Clone)/m_PresentList/UI_PresentListItem(Clone) OnButton \"Button Get\"");

		Assert.Equal(Text(Message.Common_msg.SYS_PRESENT_WARN_NORECEIVE), DialogText());
	}

	// The task of the login is done, its reward claimed, the next task shown; the login stamp
	// of the day is checked in; the serial codes are listed with the gift code row, one code sent.
	[Fact]
	public void TaskRewardLoginStampAndSerialCodes()
	{
		LogIn();
		TapExtraIcon(5);
		Assert.Equal("Raise your trainer rank to 20", GameHost.FindObject("UI_Task(Clone)/m_TaskDescription").GetComponent<UILabel>().text);
		host.Execute("call UI_Task(Clone) OnGetReward UI_Task(Clone)/m_RewardButton");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Equal("20/25", GameHost.FindObject("UI_Task(Clone)/m_ProgressLabel").GetComponent<UILabel>().text);
		Assert.Equal("130", Label("m_TopMenu/m_LabelCrystal"));
		host.Execute("call UI_Task(Clone) OnClose UI_Task(Clone)");

		host.Execute("call UI_AreaTopMenu(Clone) OnClickSigninIcon");
		Assert.Equal(3, GameHost.FindObject("UI_LoginStamp(Clone)").GetComponentsInChildren<UI_LoginStampItem>().Length);
		host.Execute("call UI_LoginStamp(Clone) OnButton \"Button Login\"");
		host.Execute("wait 1");
		Assert.Equal("You received Crystal.", DialogText());
		Assert.Equal("Login days: 2", GameHost.FindObject("UI_LoginStamp(Clone)/m_LoginTimeLabel").GetComponent<UILabel>().text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Null(GameHost.FindObject("UI_LoginStamp(Clone)"));

		TapCommonMenu("Button (Serial) CommonMenu");
		Assert.Equal(new[] { "Account takeover code", "Campaign code", Text(Message.Common_msg.SYS_SERIAL_GIFT) }, SerialNames());
		Assert.Null(GameHost.FindObject("m_SerialInput/m_LabelNotFound"));
		host.Execute("input m_SerialInput/m_ListObject/UI_SerialCodeListItem(Clone)/m_InputSerial ABCD1234");
		host.Execute("call m_SerialInput/m_ListObject/UI_SerialCodeListItem(Clone) OnButton Button");
		Assert.StartsWith("The takeover code was accepted.", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Null(GameHost.FindObject("m_SerialInput"));
	}

	// With no takeover code the list holds the gift code row alone and says none was found.
	[Fact]
	public void EmptySerialListSaysNoneWasFound()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/serial/list", "{\"error\":0,\"result\":{\"serials\":[]}}");
		LogIn(server);

		TapCommonMenu("Button (Serial) CommonMenu");

		Assert.Equal(new[] { Text(Message.Common_msg.SYS_SERIAL_GIFT) }, SerialNames());
		Assert.Equal(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_InputSerial_NotFound), GameHost.FindObject("m_SerialInput/m_LabelNotFound").GetComponent<UILabel>().text);
	}

	// The options are changed (a volume, the voice, the camera shake, the hand, the graphics
	// mode, the skill cut-in), then the game quits; the next start shows them as they were left.
	[Fact]
	public void OptionsAreChangedAndKept()
	{
		LogIn();
		TapCommonMenu("Button (Option) CommonMenu");
		host.Execute("call UI_Option(Clone) OnButton \"Button Sound\"");
		host.Execute("call UI_Option(Clone)/Sound/BGM/Slider set_value 0.2");
		host.Execute("tap UI_Option(Clone)/Sound/UI_Option_Sound_Ext(Clone)/Toggle Voice");
		foreach (string button in new[] { "Toggle CameraShake", "Button Handedness L", "Button Graphics Mode Performance", "Toggle Screen Skill CutIn", "Button Back" })
			host.Execute("call UI_Option(Clone) OnButton \"" + button + "\"");
		Assert.Null(GameHost.FindObject("UI_Option(Clone)"));
		host.Execute("quit");
		host.Stop();

		LogIn();
		TapCommonMenu("Button (Option) CommonMenu");
		host.Execute("call UI_Option(Clone) OnButton \"Button Sound\"");

		Assert.Equal(0.2f, GameHost.FindObject("UI_Option(Clone)/Sound/BGM/Slider").GetComponent<UISlider>().value);
		Assert.Null(GameHost.FindObject("UI_Option(Clone)/Sound/Voice"));
		ConfigModel.Param config = Singleton<GlobalDataManager>.I.m_Config;
		Assert.Equal(ConfigModel.Param.CameraShakeType.None, config.CameraShake);
		Assert.Equal(ConfigModel.Param.SkillIconPos.L, config.skillIcon);
		Assert.Equal(ConfigModel.Param.GraphicsModeType.Performance, config.graphicsMode);
		Assert.False(config.isValidSkillProduction);
	}

	// The VIP levels from the purchase screen's VIP head: the player's level page with its
	// rewards, the next level's page, a reward's detail, the level's gift pack bought; then the growth
	// fund: its rewards listed, the fund bought, a reward received.
	[Fact]
	public void VipPagesAndTheGrowthFund()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		LogIn(server);
		host.Execute("tap UI_Menu(Clone)/Anchor (TopMenu)/TopMenu/Status/Sprite (header02)/Button Recharge");
		host.Execute("call UI_Purchase(Clone)/UI_VipHead(Clone) OnButton UI_Purchase(Clone)/UI_VipHead(Clone)");
		Assert.Equal("VIP 1", VipPageText());
		Assert.Equal(new[] { "item_gem_mid", "item_soul_mid" }, VipPage().GetComponentsInChildren<UI_VipIcon>().Take(2).Select(i => i.transform.Find("m_SpriteIcon").GetComponent<UISprite>().spriteName).ToArray());
		host.Execute("call UI_VipDetail(Clone) OnButton Right");
		Assert.Equal("VIP 2", VipPageText());
		Assert.Equal("2", GameHost.FindObject("UI_VipDetail(Clone)/m_HeadRoot/UI_VipLogo(Clone)/m_LabelLevel").GetComponent<UILabel>().text);
		UI_VipIcon reward = VipPage().GetComponentsInChildren<UI_VipIcon>()[1];
		reward.SendMessage("OnButton", reward.gameObject);
		Assert.Equal("Gold", GameHost.FindObject("UI_VipDetail(Clone)/UI_VipIconDetail(Clone)/m_TitleLabel").GetComponent<UILabel>().text);
		host.Execute("call UI_VipDetail(Clone) OnButton Left");
		VipPage().SendMessage("OnButton", VipPage().transform.Find("BuyButton").gameObject);
		Assert.Equal(string.Format(Text(Message.Common_msg.GACHA_CONFIRM), 100, 100), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.False(VipPage().transform.Find("BuyButton").gameObject.activeSelf);
		Assert.Equal("0", Label("m_TopMenu/m_LabelCrystal"));
		host.Execute("call UI_VipDetail(Clone) OnButton \"Button Close\"");

		TestServer.Answer(server, "ajax/regist/checkregister", File.ReadAllText(Path.Combine(server, "ajax/regist/checkregister.json")).Replace("\"crystal\": 100,", "\"crystal\": 2000,").Replace("\"vipLevel\": 1,", "\"vipLevel\": 2,"));
		host.Stop();
		LogIn(server);
		TapExtraIcon(7);
		Assert.Equal(new[] { "level1", "level10", "level20" }, GameHost.FindObject("UI_GrowthFoundation(Clone)/grid").GetComponentsInChildren<UI_GrowthFoundationItem>().Select(i => i.transform.Find("condition").GetComponent<UISprite>().spriteName).ToArray());
		host.Execute("call UI_GrowthFoundation(Clone) OnButton \"Button Buy Found\"");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.GROWTH_FOUNDATION_BUY_SUCCESS), DialogText());
		Assert.Equal("1,000", Label("m_TopMenu/m_LabelCrystal"));
		TestServer.Answer(server, "ajax/growthfoundation/list", File.ReadAllText(Path.Combine(server, "ajax/growthfoundation/list.json")).Replace("\"bought\": false", "\"bought\": true"));
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Null(GameHost.FindObject("UI_GrowthFoundation(Clone)/buyButton"));
		host.Execute("call UI_GrowthFoundation(Clone)/grid/UI_GrowthFoundationItem(Clone) OnButton \"Button Get\"");
		host.Execute("wait 1");
		Assert.Equal("6", Label("m_TopMenu/m_LabelNum"));
	}

	// The black market lists its goods, sells one (sold out after) and refreshes them for
	// crystals; the pop market (the arena's) lists, sells and refreshes for arena points; the
	// purchase screen lists the crystal packs and a purchase goes to the billing stand-in, which
	// answers unpaid: the screen closes with nothing bought and nothing granted.
	[Fact]
	public void MarketsListSellAndRefreshAndAPurchaseIsNotPaid()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		LogIn(server);
		TapExtraIcon(3);
		Assert.Equal(new[] { "Soul", "Gold" }, Goods("UI_BlackMarket(Clone)"));
		// With no gacha screen open the market hides none: the UI stays where it was.
		Assert.Equal(Vector3.zero, Singleton<UIManager>.I.transform.localPosition);
		host.Execute("call UI_BlackMarket(Clone)/m_PanelItemList/UI_ProductItemButton(Clone) OnButton InfoBoard");
		Assert.Equal("Buy Soul for 2000 Gold?", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(Text(Message.Common_msg.VIP_BLACKMARKET_BUY_FINISHED), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Equal("8,000", Label("m_TopMenu/m_LabelGold"));
		Assert.NotNull(GameHost.FindObject("UI_BlackMarket(Clone)/m_PanelItemList/UI_ProductItemButton(Clone)/m_SoldOutCover"));
		host.Execute("call UI_BlackMarket(Clone) OnButton RefreshButton");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(new[] { "Crystal", "Soul" }, Goods("UI_BlackMarket(Clone)"));
		Assert.Equal("90", Label("m_TopMenu/m_LabelCrystal"));
		host.Execute("call UI_BlackMarket(Clone) OnButton BackButton");

		string arena = "{\"marketType\":10,\"nextAutoRefreshTime\":\"2036-12-15 04:00:00\",\"requiredVipLevel\":0,\"nextRefreshGold\":10,\"goods\":[";
		string gold = "{\"id\":7,\"entityType\":2,\"entityValue\":\"\",\"entityNum\":10000,\"name\":\"Gold\",\"desc\":\"\",\"value\":\"10000\",\"currency\":88,\"cost\":100,\"status\":0}";
		string soul = "{\"id\":8,\"entityType\":9,\"entityValue\":\"\",\"entityNum\":2000,\"name\":\"Soul\",\"desc\":\"\",\"value\":\"2000\",\"currency\":88,\"cost\":200,\"status\":0}";
		TestServer.Answer(server, "ajax/market/all", "{\"error\":0,\"result\":{\"crystal\":90,\"market\":[" + arena + gold + "," + soul + "]}]}}");
		TestServer.Answer(server, "ajax/market/buy", "{\"error\":0,\"result\":{\"market\":[" + arena + gold.Replace("\"status\":0", "\"status\":1") + "," + soul + "]}],\"sentByPresent\":false,\"userStatus\":{\"level\":20,\"crystal\":90,\"money\":18000,\"soul\":5800,\"arenaPoint\":200},\"userWeapons\":[],\"userItems\":[],\"userOrnaments\":[]}}");
		TestServer.Answer(server, "ajax/market/refresh", "{\"error\":0,\"result\":{\"market\":[" + arena + soul + "]}],\"userStatus\":{\"level\":20,\"crystal\":80,\"money\":18000,\"soul\":5800,\"arenaPoint\":200}}}");
		UI_PopMarket market = Open<UI_PopMarket>("Resources_CN/UI/Prefabs/UI_PopMarket");
		market.Open(CNMarketModel.MarketType.Arena);
		host.Execute("wait 0.1");
		Assert.Equal(new[] { "Gold", "Soul" }, Goods("UI_PopMarket(Clone)"));
		Assert.Equal("300", GameHost.FindObject("UI_PopMarket(Clone)/m_MarketPropertyLabel").GetComponent<UILabel>().text);
		host.Execute("call UI_PopMarket(Clone)/m_PanelItemList/UI_ProductItemButton(Clone) OnButton InfoBoard");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Equal("200", GameHost.FindObject("UI_PopMarket(Clone)/m_MarketPropertyLabel").GetComponent<UILabel>().text);
		host.Execute("call UI_PopMarket(Clone) OnButton RefreshButton");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(new[] { "Soul" }, Goods("UI_PopMarket(Clone)"));
		host.Execute("call UI_PopMarket(Clone) OnButton BackButton");

		host.Execute("tap UI_Menu(Clone)/Anchor (TopMenu)/TopMenu/Status/Sprite (header02)/Button Recharge");
		Assert.Equal(new[] { "60 Crystals", "300 Crystals" }, GameHost.FindObject("UI_Purchase(Clone)/m_PanelItemList").GetComponentsInChildren<UI_PurchaseListItem>().Select(i => i.m_Info.name).ToArray());
		bool? bought = null;
		GameHost.FindObject("UI_Purchase(Clone)").GetComponent<UI_Purchase>().m_OnClose = b => bought = b;
		host.Execute("call UI_Purchase(Clone)/m_PanelItemList/UI_PurchaseListItem(Clone) OnButton \"Button BG\"");
		Assert.Equal(0, Singleton<WcatSdkObject>.I.payResParam.payresult);
		Assert.False(bought);
		Assert.Equal("80", Label("m_TopMenu/m_LabelCrystal"));
	}

	// The friend screen lists the players followed; a player's detail unfollows and follows
	// him again; the followers' list deletes one from his row. Then the account switch of the
	// options goes through the reset screen back to the title, signed out.
	[Fact]
	public void FriendsAreListedFollowedAndTheResetLeadsToTheTitle()
	{
		LogIn();
		TapCommonMenu("Button (Friend) CommonMenu");
		Assert.Equal(OutGameManager.Scene.Friend, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(new[] { "Alice", "Bob" }, Friends("m_FollowList").Select(i => i.m_FriendInfo.userInfo.name).ToArray());
		host.Execute("call UI_Friend(Clone)/m_FollowList/m_ItemPrefab(Clone) OnButton Root");
		Assert.Equal("Alice", GameHost.FindObject("UI_Friend(Clone)/m_FriendDetail/m_LabelName").GetComponent<UILabel>().text);
		host.Execute("call UI_Friend(Clone)/m_FriendDetail OnButton \"UnFollow Button\"");
		Assert.False(Friends("m_FollowList")[0].m_FriendInfo.following);
		Assert.NotNull(GameHost.FindObject("UI_Friend(Clone)/m_FriendDetail/m_FollowButton"));
		host.Execute("call UI_Friend(Clone)/m_FriendDetail OnButton \"Follow Button\"");
		Assert.True(Friends("m_FollowList")[0].m_FriendInfo.following);
		host.Execute("call UI_Friend(Clone)/m_FriendDetail OnButton \"Close Button\"");
		Assert.Null(GameHost.FindObject("UI_Friend(Clone)/m_FriendDetail"));

		host.Execute("call UI_Friend(Clone) OnButton \"Button Follower\"");
		UI_FriendListItem carol = Friends("m_FollowerList")[1];
		Assert.Equal("Carol", carol.m_FriendInfo.userInfo.name);
		host.Execute("call UI_Friend(Clone)/m_FollowerList/UI_FriendListItem(Clone)(Clone)#2 OnButton Button");
		host.Execute("wait 1");
		Assert.False(carol.m_FriendInfo.follower);
		Assert.False(carol.m_FriendInfo.following);

		TapCommonMenu("Button (Option) CommonMenu");
		host.Execute("call UI_Option(Clone) OnButton \"Button Account\"");
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.NotNull(GameHost.FindObject("UI_Title(Clone)"));
	}

	// A player who has not chosen his name yet sees "???" and no badge, and the present box is locked.
	[Fact]
	public void UnnamedPlayerHasNoBadgeAndALockedPresentBox()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/checkregister", File.ReadAllText(Path.Combine(server, "ajax/regist/checkregister.json")).Replace("\"name\": \"Player\"", "\"name\": \"" + UserInfoModel.SYS_DEFAULT_NAME + "\""));
		LogIn(server);

		Assert.Equal("???", Label("m_TopMenu/m_LabelName"));
		Assert.Equal("0", Label("m_TopMenu/m_LabelNum"));
		TapCommonMenu("Button (Present) CommonMenu");
		Assert.Equal(Text(Message.Common_msg.MENU_WARN_LOCKED), DialogText());
		Assert.Null(GameHost.FindObject("UI_Present(Clone)"));
	}

	// The present list the server cannot give offers a retry; declined, the game goes to the fatal screen.
	[Fact]
	public void PresentListErrorOffersARetryElseTheFatalScreen()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/present/list", "{\"error\":188,\"result\":{}}");
		LogIn(server);

		TapCommonMenu("Button (Present) CommonMenu");
		Assert.NotNull(GameHost.FindObject("UI_Dialog(Clone)/Anchor/Button Yes"));
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");

		Assert.Equal(OutGameManager.Scene.Fatal, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// An icon the tutorial has not opened yet (the arena) shows its hint for a second and opens nothing.
	[Fact]
	public void LockedExtraIconShowsItsHintAndOpensNothing()
	{
		LogIn();
		host.Execute("call UI_ExtraMenu(Clone) ExpandExtraMenu");
		UI_ExtraMenuIcon icon = Singleton<OutGameManager>.I.ExtraMenu.GetComponentsInChildren<UI_ExtraMenuIcon>()[8];
		Assert.Equal("menu_sidebar_8_off", icon.transform.Find("m_MenuButton").GetComponent<UISprite>().spriteName);

		icon.SendMessage("OnButton", icon.gameObject);
		Assert.True(icon.transform.Find("m_DisableDispObj").gameObject.activeSelf);
		Assert.False(Singleton<GlobalDataManager>.I.m_Environment.autoOpenPvp);
		host.Execute("wait 1.5");
		Assert.False(icon.transform.Find("m_DisableDispObj").gameObject.activeSelf);
	}

	// The growth fund needs VIP 2 (below it the buy button is off) and the crystals it costs: with too
	// few the player is offered the purchase screen.
	[Fact]
	public void GrowthFundNeedsVipTwoAndEnoughCrystals()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		LogIn(server);
		TapExtraIcon(7);
		Assert.False(GameHost.FindObject("UI_GrowthFoundation(Clone)/buyButton").GetComponent<UIButton>().isEnabled);
		host.Stop();

		TestServer.Answer(server, "ajax/regist/checkregister", File.ReadAllText(Path.Combine(server, "ajax/regist/checkregister.json")).Replace("\"vipLevel\": 1,", "\"vipLevel\": 2,"));
		LogIn(server);
		TapExtraIcon(7);
		Assert.True(GameHost.FindObject("UI_GrowthFoundation(Clone)/buyButton").GetComponent<UIButton>().isEnabled);
		host.Execute("call UI_GrowthFoundation(Clone) OnButton \"Button Buy Found\"");
		Assert.Equal(Text(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.NotNull(GameHost.FindObject("UI_Purchase(Clone)"));
	}

	// The black market sells nothing the player cannot pay for, and a market above his VIP level
	// sends him to the purchase screen instead.
	[Fact]
	public void BlackMarketChecksTheMoneyAndTheVipLevel()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/market/all", File.ReadAllText(Path.Combine(server, "ajax/market/all.json")).Replace("\"cost\": 2000,", "\"cost\": 20000,"));
		LogIn(server);
		TapExtraIcon(3);

		host.Execute("call UI_BlackMarket(Clone)/m_PanelItemList/UI_ProductItemButton(Clone) OnButton InfoBoard");
		Assert.Equal(CNMarketModel.GetLackCurrencyMsg(CNMarketModel.CheckPurchaseState.LACK_MONEY), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		host.Execute("call UI_BlackMarket(Clone) OnButton TopMarket");
		Assert.Equal(new[] { "Crystal", "Soul" }, Goods("UI_BlackMarket(Clone)"));
		host.Execute("call UI_BlackMarket(Clone)/m_PanelItemList/UI_ProductItemButton(Clone) OnButton InfoBoard");
		Assert.NotNull(GameHost.FindObject("UI_Purchase(Clone)"));
		Assert.Equal(10000, Singleton<GlobalDataManager>.I.m_Player.status.money);
	}

	// A code the server finds invalid is said so, and the list stays open for another try.
	[Fact]
	public void InvalidSerialCodeKeepsTheListOpen()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/serial/input", "{\"error\":" + (int)App.Network.Error.ERR_SERIAL_CODE_IS_INVALID + ",\"result\":{}}");
		LogIn(server);
		TapCommonMenu("Button (Serial) CommonMenu");

		host.Execute("input m_SerialInput/m_ListObject/UI_SerialCodeListItem(Clone)/m_InputSerial WRONG");
		host.Execute("call m_SerialInput/m_ListObject/UI_SerialCodeListItem(Clone) OnButton Button");
		Assert.StartsWith(Text(Message.Common_msg.ERR_SERIAL_CODE_IS_INVALID), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		Assert.NotNull(GameHost.FindObject("m_SerialInput/m_ListObject"));
	}

	// A gift code's rewards are listed in a dialog whose only way out is the present box's entrance,
	// which closes the code list and opens the box.
	[Fact]
	public void GiftCodeLeadsToThePresentBox()
	{
		LogIn();
		TapCommonMenu("Button (Serial) CommonMenu");
		UI_SerialCodeListItem gift = GameHost.FindObject("m_SerialInput/m_ListObject").GetComponentsInChildren<UI_SerialCodeListItem>()[2];
		gift.transform.Find("m_InputSerial").GetComponent<UIInput>().value = "SPRING";
		gift.SendMessage("OnButton", gift.gameObject);
		host.Execute("wait 0.5");
		Assert.Equal("Spring gift: you received\nCrystalx50\nGoldx3000\n", DialogText());
		Assert.Null(GameHost.FindObject("UI_Dialog(Clone)/Anchor/Button OK"));

		host.Execute("call UI_Present_Entrance(Clone) OnButton UI_Present_Entrance(Clone)");

		Assert.Null(GameHost.FindObject("m_SerialInput"));
		Assert.Equal(3, GameHost.FindObject("UI_Present(Clone)/m_PresentList").GetComponentsInChildren<UI_PresentListItem>().Length);
	}

	// With every mission done the task screen says there is none left.
	[Fact]
	public void FinishedMissionsLeaveNoTask()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/checkregister", File.ReadAllText(Path.Combine(server, "ajax/regist/checkregister.json")).Replace("\"allMissionFinished\": false", "\"allMissionFinished\": true"));
		LogIn(server);

		TapExtraIcon(5);

		Assert.NotNull(GameHost.FindObject("UI_Task(Clone)/m_NoTaskPanel"));
		Assert.Null(GameHost.FindObject("UI_Task(Clone)/m_TaskPanel"));
	}

	// The camera's zoom on a hit cannot be changed while the camera zoom is off.
	[Fact]
	public void HitZoomStaysAsItWasWhileTheZoomIsOff()
	{
		LogIn();
		TapCommonMenu("Button (Option) CommonMenu");
		host.Execute("call UI_Option(Clone) OnButton \"Toggle CameraZoom\"");
		host.Execute("call UI_Option(Clone) OnButton \"Toggle CameraAttackHitZoomIn\"");

		Assert.False(Singleton<GlobalDataManager>.I.m_Config.cameraZoom);
		Assert.True(Singleton<GlobalDataManager>.I.m_Config.cameraAttackHitZoomIn);
	}

	// Only a test's own call makes the billing stand-in answer paid: the order is then checked, the
	// player's status comes from the VIP check, and the purchase screen reports the purchase.
	[Fact]
	public void PaidPurchaseIsCheckedAndGranted()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/gold/checkorder", "{\"error\":0,\"result\":{\"success\":1}}");
		TestServer.Answer(server, "ajax/user/checkvip", File.ReadAllText(Path.Combine(server, "ajax/user/checkvip.json")).Replace("\"crystal\": 100,", "\"crystal\": 220,"));
		LogIn(server);
		host.Execute("tap UI_Menu(Clone)/Anchor (TopMenu)/TopMenu/Status/Sprite (header02)/Button Recharge");
		bool? bought = null;
		GameHost.FindObject("UI_Purchase(Clone)").GetComponent<UI_Purchase>().m_OnClose = b => bought = b;
		WcatSdk.WcatPayment.PayResult = 1;
		try
		{
			host.Execute("call UI_Purchase(Clone)/m_PanelItemList/UI_PurchaseListItem(Clone) OnButton \"Button BG\"");
			host.Execute("wait 2");
		}
		finally
		{
			WcatSdk.WcatPayment.PayResult = 0;
		}

		Assert.True(bought);
		Assert.Equal("220", Label("m_TopMenu/m_LabelCrystal"));
	}

	// Logs in from the Host's start and answers the area's first question.
	void LogIn(string server = null)
	{
		host.Start(data, server);
		Play.LogIn(host);
		if (Singleton<UIManager>.I.CommonUI.IsOpenDialog()) host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
	}

	// A tap on the top menu's menu button, then on the button of the common menu it opens.
	void TapCommonMenu(string button)
	{
		host.Execute("tap UI_Menu(Clone)/Anchor (TopMenu)/TopMenu/Button Pouch");
		host.Execute("tap UI_Menu(Clone)/CommonMenu/" + button);
	}

	// A tap on the extra menu's expand button, then on the button of its icon at the index.
	void TapExtraIcon(int index)
	{
		host.Execute("tap UI_ExtraMenu(Clone)/m_ExpandButton");
		host.Execute("tap UI_ExtraMenu(Clone)/m_PanelIconList/UI_ExtraMenuIcon(Clone)#" + (index + 1) + "/m_MenuButton");
		host.Execute("wait 1");
	}

	static string[] PresentTitles()
	{
		return GameHost.FindObject("UI_Present(Clone)/m_PresentList").GetComponentsInChildren<UI_PresentListItem>().Select(i => i.m_Present.name).ToArray();
	}

	// A screen made from its prefab under the system GUI, as the screen that opens it does.
	T Open<T>(string prefab) where T : Component
	{
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;
		go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}

	static UI_FriendListItem[] Friends(string list)
	{
		return GameHost.FindObject("UI_Friend(Clone)/" + list).GetComponentsInChildren<UI_FriendListItem>();
	}

	static string[] Goods(string market)
	{
		return GameHost.FindObject(market + "/m_PanelItemList").GetComponentsInChildren<UI_ProductItemButton>().Select(i => i.transform.Find("m_ProductName").GetComponent<UILabel>().text).ToArray();
	}

	// The VIP page on show (the detail keeps two pages and slides the other one out of sight).
	static UI_VipDetailPage VipPage()
	{
		return GameHost.FindObject("UI_VipDetail(Clone)/m_PagePanel").GetComponentsInChildren<UI_VipDetailPage>().First(p => p.transform.localPosition.x == 0f);
	}

	static string VipPageText()
	{
		return VipPage().transform.Find("m_PowerDescLabel").GetComponent<UILabel>().text;
	}

	static string[] SerialNames()
	{
		return GameHost.FindObject("m_SerialInput/m_ListObject").GetComponentsInChildren<UI_SerialCodeListItem>().Select(i => i.transform.Find("m_LabelName").GetComponent<UILabel>().text).ToArray();
	}

	static string Present(string id, string name)
	{
		return "{\"id\":\"" + id + "\",\"name\":\"" + name + "\",\"type\":5,\"comment\":\"\",\"timeInfo\":\"\",\"expire\":\"\",\"val\":\"50\"}";
	}

	static string Label(string path)
	{
		return GameHost.FindObject("UI_Menu(Clone)/" + path).GetComponent<UILabel>().text;
	}

	static string Text(Message.Common_msg id)
	{
		return Singleton<MessageManager>.I.GetMessage(id);
	}

	static string DialogText()
	{
		UI_Common ui = Singleton<UIManager>.I.CommonUI;
		return ui.IsOpenDialog() ? ui.CurrentDialog.LabelBody.text : null;
	}
}
