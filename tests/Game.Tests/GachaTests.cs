using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The gacha from the Host's start: after the login the menu's gacha button opens the draws on offer;
// character, weapon and fragment draws run from their buttons to their results; the terms. Then the
// rules the draws rest on: the crystal checks, the server's refusals, the pity count, the present box.
public class GachaTests : IDisposable
{
	const string CharaButton = "buttonRoot/UI_GachaCharaButtons(Clone)/NorBtn";
	const string WeaponButton = "buttonRoot/UI_GachaWeaponButtons(Clone)/NorBtn";

	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "gacha-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		Directory.Delete(data, true);
	}

	// Logs in and opens the gacha from the menu's bottom button; returns the screen.
	string Open(string server = null)
	{
		host.Start(data, server);
		Play.LogIn(host);
		host.Execute("call UI_Menu(Clone) OnButton \"Button (btn_bottom_gacha)\"");
		host.Execute("wait 3");
		return host.Execute("screen");
	}

	// A copy of the server's data in which the paths given answer the test's own files (GachaAnswers).
	string Server(params string[] pathsAndFiles)
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string answers = Path.Combine(GameHost.FindRoot(), "tests", "Game.Tests", "GachaAnswers");
		for (int i = 0; i + 1 < pathsAndFiles.Length; i += 2)
		{
			string json = pathsAndFiles[i + 1].StartsWith("{") ? pathsAndFiles[i + 1] : File.ReadAllText(Path.Combine(answers, pathsAndFiles[i + 1]));
			TestServer.Answer(server, pathsAndFiles[i], json);
		}
		return server;
	}

	static string DialogText()
	{
		return Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text;
	}

	static string Message(Message.Common_msg id)
	{
		return Singleton<MessageManager>.I.GetMessage(id);
	}

	static int Crystal
	{
		get { return Singleton<GlobalDataManager>.I.m_Player.status.crystal; }
	}

	static int Count(string text, string part)
	{
		return text.Split('\n').Count(l => l.Trim() == part);
	}

	[Fact]
	public void TopListsTheDrawsAndTheEventBanners()
	{
		string screen = Open();

		// The event draw's banner heads the list; the ten's banner stands right above its own draw.
		string[] lines = screen.Split('\n').Select(l => l.Trim()).ToArray();
		int[] banners = Enumerable.Range(0, lines.Length).Where(i => lines[i] == "UI_GachaEventBanner(Clone)").ToArray();
		int[] draws = Enumerable.Range(0, lines.Length).Where(i => lines[i] == "UI_GachaCharaCrystal(Clone)").ToArray();
		Assert.Equal(2, banners.Length);
		Assert.Equal(3, draws.Length);
		Assert.True(banners[0] < draws[0] && draws[0] < banners[1] && banners[1] < draws[1]);
		Assert.Contains("m_LabelDescription  UILabel.text=\"Spring festival: Celica and Alvin appear more often.\"", screen);
		Assert.Contains("m_LabelDescription  UILabel.text=\"Ten characters at once, one of four stars or more.\"", screen);
		Assert.Contains("m_LabelDescription  UILabel.text=\"One character for 10 crystals.\"", screen);
		// The event draw shows its first featured character with her parameters.
		Assert.Contains("labelName  UILabel.text=\"Celica\"", screen);
		Assert.Contains("atk  UILabel.text=\"260\"", screen);
		Assert.Equal(OutGameManager.Scene.Gacha, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	[Fact]
	public void SingleCharacterDrawRevealsThenShowsTheCharacter()
	{
		Open();
		host.Execute("tap UI_GachaCharaCrystal(Clone)/" + CharaButton);
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GACHA_CONFIRM), 10, 100), DialogText());
		float start = Time.time;
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		// The reveal ran over simulated time and waits for a tap on the acting page.
		Assert.True(Time.time - start >= 0.5f);
		Assert.DoesNotContain("UI_GachaCharaResult(Clone)", host.Execute("screen"));
		host.Execute("tap UI_Gacha(Clone)/Page Acting");
		string screen = host.Execute("screen");

		Assert.Contains("Label Name  UILabel.text=\"Celica\"", screen);
		Assert.Equal(5, screen.Split('\n').Count(l => l.Trim().StartsWith("Star") && l.Contains("\"icn_raritystar_05\"")));
		Assert.Contains("Label HP  UILabel.text=\"1200\"", screen);
		Assert.Contains("Label LeaderSkill  UILabel.text=\"Blazing Heart\"", screen);
		Assert.Contains("m_LabelCrystalNum  UILabel.text=\"Crystals: 90\"", screen);
		Assert.Equal(90, Crystal);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.stockCards, c => c.name == "Celica");

		// Back asks the draws again and lists them.
		host.Execute("tap UI_GachaCharaResult(Clone)/m_ButtonBack");
		screen = host.Execute("screen");
		Assert.DoesNotContain("UI_GachaCharaResult(Clone)", screen);
		Assert.Equal(3, Count(screen, "UI_GachaCharaCrystal(Clone)"));
	}

	[Fact]
	public void TenAtOnceRevealsEachDrawThenShowsThemAll()
	{
		Open(Server("ajax/gacha/exe", "exe_ten.json"));
		host.Execute("tap UI_GachaCharaCrystal(Clone)#2/" + CharaButton);
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GACHA_CONFIRM), 100, 100), DialogText());
		float start = Time.time;
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		Assert.True(Time.time - start >= 1f);
		string screen = host.Execute("screen");
		Assert.Contains("UI_GachaCharaResultMulti(Clone)", screen);
		string[] names = screen.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("Label Name ")).ToArray();
		Assert.Equal(new[] { "Celica", "Nina", "Reichardt", "Bruno", "Red Rune", "Alvin", "Reichardt", "Nina", "Red Rune", "Bruno" },
			names.Select(l => l.Substring(l.IndexOf('"') + 1).TrimEnd('"')));
		Assert.Contains("Label Text  UILabel.text=\"A rune of fire, sent to the present box.\"", screen);
		Assert.Contains("Label HP  UILabel.text=\"1500\"", screen);
		Assert.Equal(0, Crystal);
	}

	[Fact]
	public void DrawThatCostsMoreThanTheCrystalsHeldGivesTheShortageDialog()
	{
		Open();
		// The goddess draw (300) on the draw's second button; the player holds 100.
		host.Execute("tap UI_GachaCharaCrystal(Clone)/buttonRoot/UI_GachaCharaButtons(Clone)/GodBtn");
		Assert.Equal(Message(global::Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), DialogText());

		// Yes opens the crystal shop; nothing is bought there and no draw is sent.
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Contains("UI_Purchase(Clone)", host.Execute("screen"));
		Assert.Equal(100, Crystal);
		Assert.Null(Singleton<UIManager>.I.UIParent.GetComponentInChildren<UI_Gacha>().CurrentGachaMaster);
	}

	[Fact]
	public void WeaponDrawSingleShowsTheWeapon()
	{
		Open();
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Weapon Gacha");
		host.Execute("tap UI_GachaWeaponCrystal(Clone)/" + WeaponButton);
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GACHA_CONFIRM), 5, 100), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Gacha(Clone)/Page Acting");
		string screen = host.Execute("screen");

		Assert.Contains("UI_GachaWeaponResult(Clone)", screen);
		Assert.Contains("Label Name  UILabel.text=\"Battle Axe\"", screen);
		Assert.Contains("Star4  UISprite.spriteName=\"icn_raritystar_04\"", screen);
		Assert.DoesNotContain("Star5  UISprite", screen);
		Assert.Contains("Label ATK  UILabel.text=\"150\"", screen);
		Assert.Contains("Label Skill1  UILabel.text=\"Cleave\"", screen);
		Assert.Equal(95, Crystal);
		Assert.Contains(Singleton<GlobalDataManager>.I.m_Player.stockWeapons, w => w.uwId == "2011");
	}

	[Fact]
	public void WeaponDrawOfTenShowsTheTenAndEachOnesDetail()
	{
		Open(Server("ajax/gacha/weaponexe", "weaponexe_ten.json"));
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Weapon Gacha");
		Assert.Contains("Sprite Renzoku  UISprite.spriteName=\"gacha_icn_10ren\"", host.Execute("screen"));
		host.Execute("tap UI_GachaWeaponCrystal(Clone)#3/" + WeaponButton);
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GACHA_CONFIRM), 50, 100), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		string screen = host.Execute("screen");
		Assert.Contains("UI_GachaWeaponResultMulti(Clone)", screen);
		Assert.Equal(10, screen.Split('\n').Count(l => l.Trim().StartsWith("Label Name ")));
		Assert.Equal(4, Count(screen, "Label Name  UILabel.text=\"Iron Sword\""));
		Assert.Equal(10, Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Count(w => int.Parse(w.uwId) >= 2020));

		host.Execute("tap UI_GachaWeaponResultMulti(Clone)/Weapon List/Weapon8");
		screen = host.Execute("screen");
		Assert.Contains("UI_GachaWeaponResult(Clone)", screen);
		Assert.Contains("Label Name  UILabel.text=\"Twin Fangs\"", screen);
		Assert.Contains("Label Skill1  UILabel.text=\"Double Bite\"", screen);
	}

	[Fact]
	public void FragmentExchangeGivesTheShardsAndTheirResult()
	{
		Open();
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Fragment Gacha");
		string screen = host.Execute("screen");
		Assert.Equal(2, Count(screen, "UI_GachaFragmentCrystal(Clone)"));
		Assert.Contains("labelName  UILabel.text=\"Celica\"", screen);

		host.Execute("tap UI_GachaFragmentButton(Clone)/m_GodBtn");
		Assert.Equal(string.Format(Message(global::Message.Common_msg.VIPCARDGACHA_CONFIRM), 50, 10, 100), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Gacha(Clone)/Page Acting");
		screen = host.Execute("screen");

		Assert.Contains("UI_GachaFragmentResult(Clone)", screen);
		Assert.Contains("item_009701(Clone)", screen);
		Assert.Contains("item1Label  UILabel.text=\"x10\"", screen);
		Assert.Contains("itemDescLabel  UILabel.text=\"Gather shards to awaken Reichardt.\"", screen);
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GOD_GACHA_FRAGMENT_DIALOG), 10, "Reichardt's Shard", 50), DialogText());
		Assert.Equal(50, Crystal);
	}

	[Fact]
	public void TermsShowUnderTheDraws()
	{
		string screen = Open();
		Assert.Contains("labelTerms  UILabel.text=\"Runes\nA draw may give a rune in place of a character.\nRunes go to the present box.\"", screen);
	}

	// A banner's link: the event draw's banner asks for its draw, the news banner opens the news page.
	[Fact]
	public void EventBannersLinkToTheirDrawAndToTheNews()
	{
		Open();
		host.Execute("tap UI_GachaEventBanner(Clone)/Texture Banner/Collider");
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GACHA_CONFIRM), 10, 100), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");

		string url = null;
		Application.LogCallback opened = (text, trace, type) => { if (text.StartsWith("OpenURL ")) url = text.Substring(8); };
		Application.logMessageReceived += opened;
		try { host.Execute("tap UI_GachaEventBanner(Clone)#2/Texture Banner/Collider"); }
		finally { Application.logMessageReceived -= opened; }
		Assert.Equal(Singleton<NotificationManager>.I.ReplaceUrl(GlobalDataManager.NotificationUrl_News), url);
		Assert.Equal(100, Crystal);
	}

	// The server's own crystal check: its refusal gives the same dialog; No leaves the draws as they were.
	[Fact]
	public void ServerFindingTooFewCrystalsGivesTheShortageDialog()
	{
		Open(Server("ajax/gacha/exe", "{\"error\":" + (int)App.Network.Error.ERR_CRYSTAL_NOT_ENOUGH + ",\"result\":{}}"));
		host.Execute("tap UI_GachaCharaCrystal(Clone)/" + CharaButton);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(Message(global::Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), DialogText());

		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		Assert.False(Singleton<UIManager>.I.CommonUI.FrontalCollider);
		Assert.Equal("no object: UI_Gacha(Clone)/Page Acting", host.Execute("tap UI_Gacha(Clone)/Page Acting").Trim());
		Assert.Contains("UI_GachaCharaCrystal(Clone)", host.Execute("screen"));
		Assert.Equal(100, Crystal);
	}

	// A draw the server says has ended: its notice, then the gacha opens afresh.
	[Fact]
	public void DrawThatHasEndedReopensTheGacha()
	{
		Open(Server("ajax/gacha/exe", "{\"error\":" + (int)App.Network.Error.ERR_GACHA_EXE_OUT_OF_DATE + ",\"result\":{}}"));
		UI_Gacha first = Singleton<UIManager>.I.UIParent.GetComponentInChildren<UI_Gacha>();
		host.Execute("tap UI_GachaCharaCrystal(Clone)/" + CharaButton);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.StartsWith(Message(global::Message.Common_msg.ERR_GACHA_EXE_OUT_OF_DATE), DialogText());

		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		host.Execute("wait 3");
		UI_Gacha second = Singleton<UIManager>.I.UIParent.GetComponentInChildren<UI_Gacha>();
		Assert.True(first == null);
		Assert.NotNull(second);
		Assert.Equal(OutGameManager.Scene.Gacha, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The count of draws left to a sure four stars falls by the draws made, and starts over when
	// four stars or more come out; the result's draw again draws the same offer.
	[Fact]
	public void PityCountFallsByEachDrawAndRestartsOnFourStars()
	{
		string server = Server("ajax/gacha/exe", "exe_two_stars.json");
		Open(server);
		UI_Gacha gacha = Singleton<UIManager>.I.UIParent.GetComponentInChildren<UI_Gacha>();
		host.Execute("tap UI_GachaCharaCrystal(Clone)#3/" + CharaButton);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Gacha(Clone)/Page Acting");
		Assert.Contains("Label Name  UILabel.text=\"Bruno\"", host.Execute("screen"));
		Assert.Equal("Crystal Draw", gacha.CurrentGachaMaster.name);
		Assert.Equal(7, gacha.CurrentGachaMaster.timesTo4Stars);

		File.Copy(Path.Combine(GameHost.FindRoot(), "stubs", "GameServer", "data", "ajax", "gacha", "exe.json"), Path.Combine(server, "ajax", "gacha", "exe.json"), true);
		host.Execute("tap UI_GachaCharaResult(Clone)/m_ButtonOnceMore");
		Assert.Equal(string.Format(Message(global::Message.Common_msg.GACHA_CONFIRM), 10, 90), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Gacha(Clone)/Page Acting");
		Assert.Contains("Label Name  UILabel.text=\"Celica\"", host.Execute("screen"));
		Assert.Equal(0, gacha.CurrentGachaMaster.timesTo4Stars);
	}

	// Weapons over what the stock holds go to the present box: the last presentCnt of the draw are
	// left out of the stock, and the result tells so.
	[Fact]
	public void WeaponsBeyondTheStockGoToThePresentBoxWithANotice()
	{
		string ten = File.ReadAllText(Path.Combine(GameHost.FindRoot(), "tests", "Game.Tests", "GachaAnswers", "weaponexe_ten.json"));
		Open(Server("ajax/gacha/weaponexe", ten.Replace("\"presentCnt\": 0", "\"presentCnt\": 3").Replace("\"presentNum\": 0", "\"presentNum\": 3")));
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Weapon Gacha");
		host.Execute("tap UI_GachaWeaponCrystal(Clone)#3/" + WeaponButton);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		Assert.Equal(Message(global::Message.Common_msg.GACHA_WEAPON_OVER), DialogText());
		string[] stocked = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => int.Parse(w.uwId) >= 2020).Select(w => w.uwId).ToArray();
		Assert.Equal(new[] { "2020", "2021", "2022", "2023", "2024", "2025", "2026" }, stocked);
		Assert.Equal(3, Singleton<GlobalDataManager>.I.m_Player.status.presentNum);
	}

	// Back from the fragment page reached from the character draws leads to the weapon draws.
	[Fact]
	public void FragmentPageBackLeadsToTheWeaponDraws()
	{
		Open();
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Fragment Gacha");
		host.Execute("tap UI_GachaFragmentPage(Clone)/m_ButtonBack");

		string screen = host.Execute("screen");
		Assert.DoesNotContain("UI_GachaFragmentPage(Clone)", screen);
		Assert.Equal(3, Count(screen, "UI_GachaWeaponCrystal(Clone)"));
		Assert.Equal(UI_Gacha.CurrentPageType.Weapon, Singleton<UIManager>.I.UIParent.GetComponentInChildren<UI_Gacha>().PageType);
	}

	// An exchange the server answers as not new (type other than 5) takes only the cost less the
	// shards' worth, and shows no reveal.
	[Fact]
	public void FragmentExchangeNotNewTakesTheCostLessTheShards()
	{
		string exe = File.ReadAllText(Path.Combine(GameHost.FindRoot(), "stubs", "GameServer", "data", "ajax", "gachaany", "exe.json"));
		Open(Server("ajax/gachaany/exe", exe.Replace("\"type\": 5", "\"type\": 4")));
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Fragment Gacha");
		host.Execute("tap UI_GachaFragmentButton(Clone)/m_GodBtn");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		Assert.Equal(100 - (50 - 10), Crystal);
		Assert.Equal("no object: UI_Gacha(Clone)/Page Acting", host.Execute("tap UI_Gacha(Clone)/Page Acting").Trim());
		Assert.Contains("UI_GachaFragmentPage(Clone)", host.Execute("screen"));
	}

	// An exchange that gives a rune (not a shard) of a character in none of the decks still
	// reveals it, held by that character, to the result.
	[Fact]
	public void FragmentExchangeRuneOfACharacterInNoDeckShowsItsResult()
	{
		string exe = File.ReadAllText(Path.Combine(GameHost.FindRoot(), "stubs", "GameServer", "data", "ajax", "gachaany", "exe.json"));
		Open(Server("ajax/gachaany/exe", exe.Replace("\"itemType\": 97", "\"itemType\": 1").Replace("\"cardId\": 10100000", "\"cardId\": 10200100")));
		host.Execute("tap UI_GachaTop(Clone)/Button Switch Fragment Gacha");
		host.Execute("tap UI_GachaFragmentButton(Clone)/m_GodBtn");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Gacha(Clone)/Page Acting");

		Assert.Contains("UI_GachaFragmentResult(Clone)", host.Execute("screen"));
	}

	// A draw with no featured characters takes the simple layout with its description.
	[Fact]
	public void DrawWithNoFeaturedCharactersShowsItsDescription()
	{
		Newtonsoft.Json.Linq.JObject info = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(GameHost.FindRoot(), "stubs", "GameServer", "data", "ajax", "gacha", "info.json")));
		info["result"]["gachaMasterList"][1]["cardAds"] = new Newtonsoft.Json.Linq.JArray();
		string screen = Open(Server("ajax/gacha/info", info.ToString()));

		Assert.Contains("m_LabelDescription  UILabel.text=\"Ten characters at once, one of four stars or more.\"", screen);
	}
}
