using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The inn from the Host's start (login, the area, the inn's bottom button), on the stand-in server's
// player of five characters, six weapons, two accessories, runes and items: what it does, then the rules
// they rest on.
public class InnTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "inn-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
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

	// Runs a command that must find its object.
	string Do(string command)
	{
		string output = host.Execute(command);
		Assert.DoesNotContain("no object", output);
		return output;
	}

	// Logs in as a new user would, answers the area's first question (the recommended graphics) and
	// opens the inn from the bottom menu.
	void OpenInn(string server = null)
	{
		host.Start(data, server);
		Play.LogIn(host);
		if (DialogText != null) Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("call UI_Menu(Clone) OnButton \"Button (btn_bottom_deck)\"");
		Do("wait 5");
		Assert.Equal(OutGameManager.Scene.Inn, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The inn, then the blacksmith and one of its four menus (Enhance, Evolution, Sell, Trade).
	void OpenBlacksmith(string menu)
	{
		OpenInn();
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (btn_town_buki)\"");
		Do("wait 3");
		Do("call UI_InnWeaponTopMenu(Clone) OnButton \"Button (" + menu + ") WeaponTop\"");
		Do("wait 3");
	}

	static WeaponModel.Param Weapon(string uwId)
	{
		return Player.stockWeapons.FirstOrDefault(w => w.uwId == uwId);
	}

	// A weapon is enhanced from its detail, after the question; the shop shows the result.
	[Fact]
	public void WeaponIsEnhanced()
	{
		OpenBlacksmith("Enhance");
		Do("tap m_PlaceWeaponCreate/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 0");
		Do("wait 2");
		Assert.Contains("m_LabelLevel  UILabel.text=\"5 > 6\"", Do("screen"));
		Do("tap UI_WeaponEnhanceDetail(Clone)/m_ButtonDecide");
		Assert.Equal("Enhance Iron Sword?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");

		Assert.Equal(6, Weapon("2001").level);
		Assert.Equal(9900, Player.status.gold);
		// The shop's result stands on the 3D shop, not under the UI.
		Assert.Equal("6", GameHost.FindObject("weaponshop_v3(Clone)/Result/Label Level").GetComponent<UILabel>().text);
		Do("tap weaponshop_v3(Clone)/Result/Button Close");
		Do("wait 3");
		Do("tap m_PlaceWeaponCreate/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 5");
		Do("wait 2");
		Assert.Contains("m_LabelLevel  UILabel.text=\"6 > 7\"", Do("screen"));
	}

	// A weapon at its level limit evolves into its next form, for gold and a seal stone.
	[Fact]
	public void WeaponEvolves()
	{
		OpenBlacksmith("Evolution");
		Do("tap m_PlaceWeaponCreate/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 3");
		Do("wait 2");
		Do("tap UI_WeaponEvolutionDetail(Clone)/m_ButtonDecide");
		Assert.Equal("Evolve Knight Sword?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");
		Do("tap weaponshop_v3(Clone)/Result/Button Close");
		Do("wait 3");

		Assert.Equal("Royal Sword", Weapon("2004").name);
		Assert.Equal(9500, Player.status.gold);
		Assert.Contains("UILabel.text=\"Royal Sword\"", Do("screen"));
	}

	// A weapon that is not equipped is sold for its price; the equipped one is refused.
	[Fact]
	public void WeaponIsSold()
	{
		OpenBlacksmith("Sell");
		Do("tap m_PlaceWeaponSell/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 4");
		Do("tap m_PlaceWeaponSell/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 0");
		Do("tap m_PlaceWeaponSell/UI_WeaponEditList_v3(Clone)/m_ButtonDecide");
		Do("wait 2");
		Assert.Equal("Sell Wooden Sword for 50 gold?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");

		Assert.Equal("Sold Wooden Sword for 50 gold.", DialogText);
		Assert.Equal(10050, Player.status.gold);
		Assert.Null(Weapon("2005"));
		Assert.NotNull(Weapon("2001"));
	}

	// The weapon trade: the smith's talk, a prize, the material, the trade; the prize joins the stock.
	[Fact]
	public void WeaponIsTraded()
	{
		OpenBlacksmith("Trade");
		for (int i = 0; i < 3; i++) Do("tap UI_SimpleTalk(Clone)");
		Do("wait 2");
		Do("tap m_PlaceWeaponTrade/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 0");
		Do("wait 2");
		Do("tap m_PlaceWeaponTrade/UI_WeaponEditList_v3(Clone)/m_Grid/Weapon 0");
		Do("tap m_PlaceWeaponTrade/UI_WeaponEditList_v3(Clone)/m_ButtonDecide");
		Do("wait 2");
		Assert.Contains("UI_WeaponTradeDetail_v2(Clone)", Do("screen"));
		Do("tap UI_WeaponTradeDetail_v2(Clone)/m_ButtonDecide");
		Do("wait 3");
		Do("tap weaponshop_v3(Clone)/Result/Button Close");
		Do("wait 3");

		Assert.Equal("Dragon Blade", Weapon("2007").name);
		Assert.Null(Weapon("2006"));
	}

	// The card trade: the trader's talk, a prize, a material character, the trade's result.
	[Fact]
	public void CardIsTraded()
	{
		OpenInn();
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (CharaTrade) Inn\"");
		Do("wait 3");
		for (int i = 0; i < 5; i++) Do("tap UI_SimpleTalk(Clone)");
		Do("wait 2");
		Press("UI_CardTradePrizeList(Clone)/m_Grid/Prize 0");
		Do("wait 2");
		Press("UI_CardTradeMaterialList(Clone)/m_Grid/Card 2");
		Do("tap UI_CardTradeMaterialList(Clone)/m_ButtonDecide");
		Do("wait 2");
		Assert.Contains("UI_CardTradeDetail(Clone)", Do("screen"));
		Do("tap UI_CardTradeDetail(Clone)/m_ButtonDecide");
		Do("wait 3");

		Assert.Contains("m_LabelName  UILabel.text=\"Selene\"", Do("screen"));
		Assert.Contains(Player.stockCards, c => c.name == "Selene");
		Assert.DoesNotContain(Player.stockCards, c => c.name == "Lyra");
	}

	// A list item of the unit lists takes a press, then its button.
	void Press(string item)
	{
		Do("call " + item + " OnPressButton " + item);
		Do("call " + item + " OnButton " + item);
	}

	// The enhance tree of the leader: a skill that follows a learned one is learned for soul.
	[Fact]
	public void TreeSkillIsLearned()
	{
		OpenInn();
		Do("call UI_UnitBar(Clone) OnButton \"Button Show Enhance Tree\"");
		Do("wait 3");
		Do("tap UI_UnitEnhanceTree(Clone)/Tree/Item 2");
		Do("wait 2");
		Assert.Contains("m_LabelEffect  UILabel.text=\"ATK +10\"", Do("screen"));
		Do("tap UI_UnitEnhanceTree(Clone)/Menu/m_UI_UnitEnhanceDetail/m_ButtonNormal");
		Assert.Equal("Open this using ATK +10?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");

		Assert.Equal(4800, Player.status.soul);
		Assert.Contains("m_LabelSoul  UILabel.text=\"4,800\"", Do("screen"));
	}

	// The limit break of the leader, from the tree's menu: a rune is offered, asked for and spent.
	[Fact]
	public void LimitIsBroken()
	{
		OpenInn();
		Do("call UI_UnitBar(Clone) OnButton \"Button Show Enhance Tree\"");
		Do("wait 3");
		Do("tap UI_UnitEnhanceTree(Clone)/Menu/limitBreakButton");
		Do("wait 2");
		Assert.Contains("m_LabelExceed  UILabel.text=\"0/4\"", Do("screen"));
		Do("tap UI_UnitEnhanceLimitBreakDetail(Clone)/m_Grid/Rune 0");
		Assert.Equal("Break the limit using 1 Seal Stone? (you hold 5)", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");

		Assert.Equal(1, (int)Player.stockCards.First(c => c.ucId == "1001").exceedCnt);
		Assert.Equal(1, (int)Player.decks[0].HandLeaderUnit.Card.exceedCnt);
		Assert.Equal(4, Player.GetStockItemNum(301));
		Assert.DoesNotContain("UI_UnitEnhanceLimitBreakDetail(Clone)", Do("screen"));
	}

	// A limit break the server turns down as timed out: its message, then the screen takes input again.
	[Fact]
	public void LimitBreakTimeOverLeavesTheScreenUsable()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/deck/exceed", "{\"error\":" + (int)App.Network.Error.ERR_SKILL_LIMIT_BREAK_TIME_OVER + ",\"result\":{}}");
		OpenInn(server);
		Do("call UI_UnitBar(Clone) OnButton \"Button Show Enhance Tree\"");
		Do("wait 3");
		Do("tap UI_UnitEnhanceTree(Clone)/Menu/limitBreakButton");
		Do("wait 2");
		Do("tap UI_UnitEnhanceLimitBreakDetail(Clone)/m_Grid/Rune 0");
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");
		Assert.Equal("The limit break time is over.", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button OK");

		Assert.False(Singleton<UIManager>.I.CommonUI.FrontalCollider);
	}

	// The blacksmith's back button leaves the shop for the inn's top.
	[Fact]
	public void BlacksmithIsLeft()
	{
		OpenInn();
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (btn_town_buki)\"");
		Do("wait 3");
		Assert.Contains("m_PlaceWeaponTop", Do("screen"));
		Do("call UI_InnWeaponTopMenu(Clone) OnButton \"Button (btn_back) WeaponTop\"");
		Do("wait 3");

		string screen = Do("screen");
		Assert.Contains("m_PlaceInnTop", screen);
		Assert.DoesNotContain("m_PlaceWeaponTop", screen);
	}

	static string Label(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	// The stock items of the unit list, in their order on the screen.
	static UI_UnitListItem[] Stock()
	{
		Transform units = GameHost.FindObject("UI_UnitEditList(Clone)/Stock/Units").transform;
		return Enumerable.Range(0, units.childCount).Select(i => units.GetChild(i))
			.Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<UI_UnitListItem>()).ToArray();
	}

	static string[] StockLevels()
	{
		return Stock().Select(i => i.transform.Find("m_LabelLevel").GetComponent<UILabel>().text).ToArray();
	}

	static string[] StockNames()
	{
		return Stock().Select(i => i.m_Unit.Name).ToArray();
	}

	// The unit list: sorted by level and the fifth rarity filtered out (its button shows it
	// off), a unit chosen (its menu), then its detail: parameters, skills and description.
	[Fact]
	public void UnitListSortsAndShowsAUnitsDetail()
	{
		OpenInn();
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (CardEdit) Inn\"");
		Do("wait 3");
		Do("call UI_UnitEditList(Clone) OnButton \"Button Rotation\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Sort Level\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Order Asc\"");
		Do("tap UI_UnitSortList(Clone)/Filter Rarity/Button Filter Rarity5");
		Assert.NotNull(GameHost.FindObject("UI_UnitSortList(Clone)/Filter Rarity/Button Filter Rarity5/Label OFF"));
		Do("call UI_UnitSortList(Clone) OnButton \"Button OK\"");
		Do("wait 1");
		Assert.Equal("Level", Label("UI_UnitEditList(Clone)/m_LabelSort"));
		Assert.Equal(new[] { "5", "12", "15", "20" }, StockLevels());
		Assert.Equal(new[] { "Morris", "Gilbert", "Ann", "Reichardt" }, StockNames());

		Do("tap UI_UnitEditList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone)");
		Do("wait 1");
		Assert.Equal("Morris", Label("UI_UnitMenu(Clone)/m_NameLabel"));
		Do("tap UI_UnitMenu(Clone)/m_ParentUnitListItem/UI_UnitListItem_Valet(Clone)");
		Do("wait 2");

		const string pages = "UI_UnitDetail_China(Clone)/Scroll View/Pages/";
		Assert.Equal("400", Label(pages + "Page Param/Parameter Window/HP/baseValue"));
		Assert.Equal("70", Label(pages + "Page Param/Parameter Window/Atk/totalValue"));
		Assert.Equal("Border Guard", Label(pages + "Page Skill/Skill Window/leaderSkillName"));
		Assert.Equal("Power Strike", Label(pages + "Page Skill/Skill Window/actionSkillName1"));
		Assert.Equal("A knight of the border guard.", Label(pages + "Page Description/Description Window/m_LabelDescription"));
	}

	// The detail of a character with four talk events (six at most) fills in as one with six does.
	[Fact]
	public void DetailOfACharacterWithFourTalkEventsFillsIn()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string register = Path.Combine(server, "ajax", "regist", "checkregister.json");
		Newtonsoft.Json.Linq.JObject answer = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(register));
		Newtonsoft.Json.Linq.JToken morris = answer["result"]["cards"].First(c => (string)c["name"] == "Morris");
		morris["talkEventName4"] = "";
		morris["talkEventName5"] = "";
		File.WriteAllText(register, answer.ToString());
		OpenInn(server);
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (CardEdit) Inn\"");
		Do("wait 3");
		Assert.Equal("Morris", StockNames()[0]);
		Do("tap UI_UnitEditList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone)");
		Do("wait 1");
		Do("tap UI_UnitMenu(Clone)/m_ParentUnitListItem/UI_UnitListItem_Valet(Clone)");
		Do("wait 2");

		Assert.Equal("400", Label("UI_UnitDetail_China(Clone)/Scroll View/Pages/Page Param/Parameter Window/HP/baseValue"));
	}

	// The sort list's Back hands back the sort it opened with: the stock keeps its order.
	[Fact]
	public void SortListBackKeepsTheOrder()
	{
		OpenInn();
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (CardEdit) Inn\"");
		Do("wait 3");
		string[] before = StockNames();
		Do("call UI_UnitEditList(Clone) OnButton \"Button Rotation\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Sort Level\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Order Desc\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Back\"");
		Do("wait 1");

		Assert.Equal(before, StockNames());
		Assert.NotEqual(new[] { "Reichardt", "Ann", "Gilbert", "Lyra", "Morris" }, before);
		Assert.Equal(ConfigModel.Param.SortTypeCharacter.Favorite, Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType);
	}

	// The leader's weapon changed from the unit bar: the list of swords, another chosen and kept.
	[Fact]
	public void LeaderIsEquippedWithAnotherWeapon()
	{
		OpenInn();
		Do("call UI_UnitBar(Clone) OnButton \"Button Weapon Change\"");
		Do("wait 3");
		Assert.Equal("Iron Sword", Label("UI_WeaponEditListEq_v3(Clone)/m_LabelSelected"));
		Assert.Equal("Knight Sword", Label("UI_WeaponEditListEq_v3(Clone)/m_Grid/Weapon 2/m_LabelName"));
		Do("tap UI_WeaponEditListEq_v3(Clone)/m_Grid/Weapon 2");
		Do("tap UI_WeaponEditListEq_v3(Clone)/m_ButtonDecide");
		Do("wait 3");

		Assert.Equal("2004", Player.decks[0].HandLeaderUnit.uwId);
		Assert.Equal("Knight Sword", Label("UI_UnitBar(Clone)/m_WeaponLabel"));
		Assert.Contains("m_PlaceInnTop", Do("screen"));
	}

	// The leader's accessory changed from the weapon list's accessory button.
	[Fact]
	public void LeaderIsGivenAnotherAccessory()
	{
		OpenInn();
		Do("call UI_UnitBar(Clone) OnButton \"Button Weapon Change\"");
		Do("wait 3");
		Do("tap UI_WeaponEditListEq_v3(Clone)/m_ButtonAccessory");
		Do("wait 2");
		Assert.Equal("* Bronze Circlet", Label("UI_AccessoryEquipList(Clone)/m_Grid/Accessory 0"));
		Do("tap UI_AccessoryEquipList(Clone)/m_Grid/Accessory 1");
		Assert.Equal("* Silver Circlet", Label("UI_AccessoryEquipList(Clone)/m_Grid/Accessory 1"));
		Do("tap UI_AccessoryEquipList(Clone)/m_ButtonDecide");
		Do("wait 3");

		Assert.Equal("3002", Player.decks[0].HandLeaderUnit.uaId);
		Assert.Contains("m_PlaceInnTop", Do("screen"));
	}

	// A unit of the stock dragged onto the hand's empty fourth slot, then the hand decided.
	[Fact]
	public void HandTakesAStockUnitIntoItsEmptySlot()
	{
		OpenInn();
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (CardEdit) Inn\"");
		Do("wait 3");
		Assert.Equal("Morris", StockNames()[0]);
		Do("drag UI_UnitEditList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone) UI_UnitEditList(Clone)/Slots/Slot3/Empty3");
		Do("wait 2");
		Assert.Equal("Morris", GameHost.FindObject("UI_UnitEditList(Clone)/Slots/Slot3/Unit3/UI_UnitListItemM(Clone)").GetComponent<UI_UnitListItem>().m_Unit.Name);
		Do("call UI_UnitEditList(Clone) OnButton \"Button Decide\"");
		Do("wait 3");

		Assert.Equal(new[] { "4001", "4002", "4003", "4005" }, Player.decks[0].HandUnits.Select(u => u.ueId).ToArray());
		Assert.Contains("m_PlaceInnTop", Do("screen"));
	}

	// The follower screen with the strongest unit (Reichardt) dragged onto the base slot.
	void OpenFollowersOfReichardt(string server = null)
	{
		OpenInn(server);
		Do("call UI_InnTopMenu(Clone) OnButton \"Button (btn_follow_entry)\"");
		Do("wait 3");
		SortFollowerStock("Desc");
		Do("drag UI_UnitFollowerEditList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone) UI_UnitFollowerEditList(Clone)/BaseSlot/Empty0");
		Do("wait 3");
	}

	void SortFollowerStock(string order)
	{
		Do("call UI_UnitFollowerEditList(Clone) OnButton \"Button Rotation\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Sort Level\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button Order " + order + "\"");
		Do("call UI_UnitSortList(Clone) OnButton \"Button OK\"");
		Do("wait 1");
	}

	// A follower: the weakest unit (Morris) dragged under Reichardt, its weapon warning
	// accepted, then decided.
	[Fact]
	public void FollowerIsSetUnderTheBaseUnit()
	{
		OpenFollowersOfReichardt();
		SortFollowerStock("Asc");
		Do("drag UI_UnitFollowerEditList(Clone)/Stock/Units/UI_UnitListItem_Valet(Clone) UI_UnitFollowerEditList(Clone)/FollowerSlots/FollowerSlot0/FollowerEmpty0");
		Do("wait 2");
		Assert.Equal("This follower's skill does not work with this weapon. Set it anyway?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 1");
		Do("call UI_UnitFollowerEditList(Clone) OnButton \"Button Decide\"");
		Do("wait 3");

		UnitModel.Param reichardt = Player.CurrentDeck.units.First(u => u.ueId == "4001");
		Assert.Equal(1, reichardt.FollowersInfo.RetinuesCount);
		Assert.Equal("1005", Player.retinues.First(r => r.id == "5001").retinueCardId);
		Assert.Contains("m_PlaceInnTop", Do("screen"));
	}

	// A follower slot upgraded for crystals from its button under the base unit.
	[Fact]
	public void FollowerSlotIsUpgradedForCrystals()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string register = Path.Combine(server, "ajax", "regist", "checkregister.json");
		Newtonsoft.Json.Linq.JObject answer = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(register));
		answer["result"]["userStatus"]["crystal"] = 600;
		File.WriteAllText(register, answer.ToString());
		OpenFollowersOfReichardt(server);
		const string button = "UI_UnitFollowerEditList(Clone)/FollowerSlots/FollowerSlot1/FollowerSoltUpgradeButton1";
		Assert.NotNull(GameHost.FindObject(button));
		Do("call UI_UnitFollowerEditList(Clone) OnButton FollowerSoltUpgradeButton1");
		Do("wait 1");
		Assert.Equal("500", Label("UI_FollowerUpgradeSlotDialog(Clone)/m_crystalLabel"));
		Do("call UI_FollowerUpgradeSlotDialog(Clone) OnYes");
		Do("wait 6");

		Assert.Equal(3, Player.retinues.First(r => r.id == "5002").rarity);
		Assert.Null(GameHost.FindObject(button));
	}

	// A slot upgrade whose request fails is sent again when the retry is chosen.
	[Fact]
	public void FollowerSlotUpgradeIsSentAgainOnTheRetry()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string register = Path.Combine(server, "ajax", "regist", "checkregister.json");
		Newtonsoft.Json.Linq.JObject answer = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(register));
		answer["result"]["userStatus"]["crystal"] = 600;
		File.WriteAllText(register, answer.ToString());
		string upgrade = Path.Combine(server, "ajax", "retinue", "upgrade.json");
		string upgraded = File.ReadAllText(upgrade);
		File.Delete(upgrade);
		OpenFollowersOfReichardt(server);
		Do("call UI_UnitFollowerEditList(Clone) OnButton FollowerSoltUpgradeButton1");
		Do("wait 1");
		Do("call UI_FollowerUpgradeSlotDialog(Clone) OnYes");
		Do("wait 3");
		Assert.NotNull(DialogText);
		File.WriteAllText(upgrade, upgraded);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 6");

		Assert.Equal(3, Player.retinues.First(r => r.id == "5002").rarity);
	}

	// The fragment screen, from the extra menu beside the inn's bottom menu, on one of its three pages.
	void OpenDebris(string page)
	{
		OpenInn();
		Do("call UI_ExtraMenu(Clone) OnClickParticleIcon");
		Do("wait 5");
		Assert.Equal(OutGameManager.Scene.Debris, Singleton<OutGameManager>.I.GetCurrentScene());
		Do("call UI_Debris(Clone) OnButton \"Button " + page + "\"");
		Do("wait 3");
	}

	// A character made of its fragments: the synthesis panel, its costs, the new character.
	[Fact]
	public void CharacterIsMadeOfFragments()
	{
		OpenDebris("Character");
		const string page = "UI_Debris(Clone)/m_CharaDebrisPage/";
		Assert.Equal("12", Label(page + "m_ItemParent/UI_DebrisCharaItem(Clone)/m_DebrisNum"));
		Do("tap " + page + "m_ItemParent/UI_DebrisCharaItem(Clone)");
		Do("wait 3");
		Assert.Equal("Selene", Label(page + "m_CharaDebrisSynthesis/m_CharaterName"));
		Assert.Equal("x1000", Label(page + "m_CharaDebrisSynthesis/m_GoldCost/m_LabelRequire"));
		Do("call " + page + "m_CharaDebrisSynthesis OnButton \"Button OK\"");
		Do("wait 3");

		Assert.Equal("Selene joined you!", Label(page + "m_SynthesisResult/m_LabelNewPartner"));
		Assert.Contains(Player.stockCards, c => c.name == "Selene");
		Assert.Equal(2, Player.GetStockItemNum(9001));
		Assert.Equal(9000, Player.status.gold);
	}

	// A weapon made of its fragments, shown on the shop, then the page again.
	[Fact]
	public void WeaponIsMadeOfFragments()
	{
		OpenDebris("Weapon");
		const string page = "UI_Debris(Clone)/m_WeaponDebrisPage/";
		Do("tap " + page + "m_ItemParent/UI_DebrisWeaponItem(Clone)");
		Do("wait 2");
		Do("call UI_Debris(Clone)/m_WeaponDebrisPage OnButton \"Button Decide\"");
		Do("wait 2");
		Assert.Equal("Dragon Blade", Label(page + "m_WeaponSynthesisDetail/m_LabelWeaponName"));
		Assert.Equal("x5", Label(page + "m_WeaponSynthesisDetail/m_LabelDebrisCost/m_LabelRequire"));
		Do("call " + page + "m_WeaponSynthesisDetail OnButton \"Button OK\"");
		Do("wait 5");
		Assert.Equal("Dragon Blade", GameHost.FindObject("weaponshop_v2(Clone)/Result/Label Name").GetComponent<UILabel>().text);
		Do("tap weaponshop_v2(Clone)/Result/Button Close");
		Do("wait 5");

		Assert.Equal("Dragon Blade", Weapon("2007").name);
		Assert.Equal(3, Player.GetStockItemNum(9101));
		Assert.Equal("8000", Label(page + "m_GoldOwned"));
	}

	// A rune made of character fragments of one rarity, three put in by taps.
	[Fact]
	public void RuneIsMadeOfFragments()
	{
		OpenDebris("Rune");
		const string page = "UI_Debris(Clone)/m_RuneDebrisPage/m_RuneSynthesis/";
		Do("call UI_Debris(Clone)/m_RuneDebrisPage OnButton \"Rune 3\"");
		Do("wait 3");
		Assert.Equal("/3", Label(page + "m_DebrisCostNeed"));
		Assert.Equal("Takes character fragments of rarity 4", Label(page + "m_DebrisCostLabel"));
		for (int i = 0; i < 3; i++) Do("tap " + page + "m_ItemParent/UI_DebrisCharaItem_Rune(Clone)");
		Assert.Equal("3", Label(page + "m_DebrisCostSet"));
		Do("call UI_Debris(Clone)/m_RuneDebrisPage/m_RuneSynthesis OnButton \"Button Synthesis\"");
		Do("wait 5");
		Assert.NotNull(GameHost.FindObject(page + "m_RuneModeParent/item_200040(Clone)"));
		Do("call UI_Debris(Clone)/m_RuneDebrisPage/m_RuneSynthesis OnButton \"Rune Display Close\"");
		Do("wait 3");

		Assert.Equal(1, Player.GetStockItemNum(107));
		Assert.Equal(1, Player.GetStockItemNum(9003));
		Assert.Equal(2000, Player.status.soul);
		Assert.Equal("1", Label(page + "m_ItemParent/UI_DebrisCharaItem_Rune(Clone)/m_DebrisNum"));
	}

	// A fragment put in past the rune's need is refused: the count stays at the need.
	[Fact]
	public void RuneTakesNoMoreFragmentsThanItNeeds()
	{
		OpenDebris("Rune");
		const string page = "UI_Debris(Clone)/m_RuneDebrisPage/m_RuneSynthesis/";
		Do("call UI_Debris(Clone)/m_RuneDebrisPage OnButton \"Rune 3\"");
		Do("wait 3");
		Assert.Null(GameHost.FindObject(page + "m_ButtonSynthesis"));
		Assert.NotNull(GameHost.FindObject(page + "m_ButtonSynthesisDisable"));
		for (int i = 0; i < 4; i++) Do("tap " + page + "m_ItemParent/UI_DebrisCharaItem_Rune(Clone)");

		Assert.Equal("3", Label(page + "m_DebrisCostSet"));
		Assert.NotNull(GameHost.FindObject(page + "m_ButtonSynthesis"));
		Assert.Null(GameHost.FindObject(page + "m_ButtonSynthesisDisable"));
	}

	const string RuneButton = "UI_ItemList(Clone)/m_PlaceRuneList/UI_RuneTab(Clone)/m_PanelItemList/UI_RuneListRow(Clone)/m_RowsTrans/UI_ItemListItemButton(Clone)";

	// The item list, from the top menu's item button.
	void OpenItems()
	{
		OpenInn();
		Do("call UI_Menu(Clone) OnButtonPouch m_TopMenuItemButton");
		Do("wait 3");
	}

	// The item list opens on the runes; a rune is sold after the question.
	[Fact]
	public void RuneIsSoldFromTheItemList()
	{
		OpenItems();
		Assert.Equal("x10", Label(RuneButton + "/m_LabelNum"));
		Do("call " + RuneButton + " OnButton \"Button Item\"");
		Do("wait 1");
		Assert.Equal("Red Rune", Label("UI_ItemList(Clone)/m_ItemSale/m_LabelName"));
		Assert.Equal("100", Label("UI_ItemList(Clone)/m_ItemSale/m_LabelPrice"));
		Do("call UI_ItemList(Clone)/m_ItemSale OnButton \"Button Sell\"");
		Assert.Equal("Sell 1 Red Rune for 100 gold?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");

		Assert.Equal("Sold 1 Red Rune for 100 gold.", DialogText);
		Assert.Equal(9, Player.GetStockItemNum(101));
		Assert.Equal(10100, Player.status.gold);
		Assert.Equal("x9", Label(RuneButton + "/m_LabelNum"));
	}

	// The sale window counts up to what is held: Max sells them all, Plus stops there.
	[Fact]
	public void SaleCountStaysWithinWhatIsHeld()
	{
		OpenItems();
		Do("call " + RuneButton + " OnButton \"Button Item\"");
		Do("call UI_ItemList(Clone)/m_ItemSale OnButton \"Button Max\"");
		Do("call UI_ItemList(Clone)/m_ItemSale OnButton \"Button Plus\"");
		Assert.Equal("10", Label("UI_ItemList(Clone)/m_ItemSale/m_LabelSellNum"));
		Assert.Equal("1000", Label("UI_ItemList(Clone)/m_ItemSale/m_LabelPrice"));
		for (int i = 0; i < 12; i++) Do("call UI_ItemList(Clone)/m_ItemSale OnButton \"Button Minus\"");
		Assert.Equal("1", Label("UI_ItemList(Clone)/m_ItemSale/m_LabelSellNum"));
	}

	// A boost used from the consumption tab.
	[Fact]
	public void BoostIsUsedFromTheItemList()
	{
		OpenItems();
		Do("call UI_ItemList(Clone) OnButton \"Button Consumption\"");
		Do("wait 2");
		Assert.Equal("x3", Label("UI_ConsumptionItemTab(Clone)/m_Grid/Item 0/m_LabelNum"));
		Do("call UI_ConsumptionItemTab(Clone)/m_Grid/Item 0 OnButton \"Button Item\"");
		Do("wait 1");
		Assert.Equal("Doubles the experience won for an hour.", Label("UI_ItemList(Clone)/m_ItemUse/m_LabelDesc"));
		Do("call UI_ItemList(Clone)/m_ItemUse OnButton \"Button Use\"");
		Assert.Equal("Use EXP Boost?", DialogText);
		Do("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Do("wait 3");

		Assert.Equal("EXP Boost is now in effect.", DialogText);
		Assert.Equal(2, Player.GetStockItemNum(201));
		Assert.Equal("x2", Label("UI_ConsumptionItemTab(Clone)/m_Grid/Item 0/m_LabelNum"));
	}

	// The main character's rank up. Nothing in the game's code opens this screen (no caller of
	// UI_MainCharaRankUp.Open), so the test opens it on the leader as its prefab would be: the logo and
	// the message, a tap for the parameters, a tap to close.
	[Fact]
	public void MainCharacterRankUpShowsItsMessageThenItsParameters()
	{
		OpenInn();
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_MainCharaRankUp")) as GameObject;
		go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		UI_MainCharaRankUp rankUp = go.GetComponent<UI_MainCharaRankUp>();
		bool closed = false;
		rankUp.Open(Player.decks[0].HandLeaderUnit, () => closed = true);
		Do("wait 3");

		Assert.Equal("Reichardt's rank rose to 3!", Label("UI_MainCharaRankUp(Clone)/messageLabel"));
		Do("call UI_MainCharaRankUp(Clone) OnButton");
		Do("wait 1");
		Assert.NotNull(GameHost.FindObject("UI_MainCharaRankUp(Clone)/pageParam"));
		Assert.Null(GameHost.FindObject("UI_MainCharaRankUp(Clone)/messageObject"));
		Do("call UI_MainCharaRankUp(Clone) OnButton");
		Do("wait 1");
		Assert.True(closed);
	}

	// The rebirth result. Nothing in the game's code calls UI_Common.OpenRebirthDialog, so the
	// test calls it: the result lays out its grid of drop items, three rows of eight.
	[Fact]
	public void RebirthResultLaysOutItsDropItems()
	{
		OpenInn();
		Singleton<UIManager>.I.CommonUI.OpenRebirthDialog(r => { });
		Do("wait 1");

		Transform place = GameHost.FindObject("UI_RebirthResult(Clone)/m_PlaceCard").transform;
		Assert.Equal(24, place.childCount);
		Assert.Equal(new Vector3(560, -160, 0), place.GetChild(23).localPosition);
	}
}
