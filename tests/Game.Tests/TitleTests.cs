using System;
using System.IO;
using UnityEngine;
using Xunit;

// The title from the Host's start: the SDK login, the zone list, the start's login and the player's
// data, then the title's other screens and rules.
public class TitleTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "title-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		// A static outlives the host in this process (a new start of the program would begin on the title).
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Directory.Delete(data, true);
	}

	[Fact]
	public void StartLogsInAndFillsThePlayersData()
	{
		host.Start(data);
		Assert.Equal(WcatSdk.WcatSignIn.Account, Singleton<WcatSdkObject>.I.loginParam.mtUserID);
		Assert.Contains("UILabel.text=\"Harbour\"", host.Execute("screen"));

		Play.LogIn(host);

		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
		PlayerModel.Param player = Singleton<GlobalDataManager>.I.m_Player;
		Assert.Equal("Player", player.info.name);
		Assert.Equal(3, player.decks[0].HandUnits.Count);
		Assert.Equal("Reichardt", player.decks[0].HandLeaderUnit.Card.name);
		Assert.Equal("Iron Sword", player.decks[0].HandLeaderUnit.Weapon.name);
		Assert.Equal("local-user", Singleton<GlobalDataManager>.I.m_Account.userHash);
		Assert.Equal(1, PlayerPrefs.GetInt("last_server_id", -1));
	}

	// A deck number past the player's decks (a deck since removed) reads the first deck, and the
	// start still lands on the area's map.
	[Fact]
	public void DeckNumberPastTheDecksStillLandsOnTheArea()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/checkregister", File.ReadAllText(Path.Combine(server, "ajax/regist/checkregister.json")).Replace("\"deckNo\": 0", "\"deckNo\": 1"));
		host.Start(data, server);

		Play.LogIn(host);

		Assert.Equal(UI_Area.Place.Map, GameHost.FindObject("UI_Area(Clone)").GetComponent<UI_Area>().CurrentPlace);
	}

	[Fact]
	public void ZoneUnderMaintenanceShowsItsDialogInsteadOfTheLogin()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/gamezone/list", "{\"error\":0,\"result\":{\"newsId\":0,\"gamezones\":[{\"platformServerId\":2,\"id\":2,\"sequence\":2,\"name\":\"Harbour\",\"status\":3,\"server\":\"\",\"imgHost\":\"\",\"publicHost\":\"\",\"hasCharacter\":false}]}}");
		host.Start(data, server);

		host.Execute("call UI_Title(Clone) OnClick UI_Title(Clone)/m_SpriteButtonStart");

		Assert.Contains("Harbour", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		Assert.True(string.IsNullOrEmpty(Singleton<GlobalDataManager>.I.m_Account.token));
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// A login answered "under maintenance": after its dialog the player chooses a zone and starts again.
	[Fact]
	public void LoginUnderMaintenanceLetsTheStartBePressedAgain()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string login = File.ReadAllText(Path.Combine(server, "ajax/regist/login.json"));
		TestServer.Answer(server, "ajax/regist/login", "{\"error\":" + (int)App.Network.Error.ERR_MAINTENANCE + "}");
		host.Start(data, server);

		host.Execute("call UI_Title(Clone) OnClick UI_Title(Clone)/m_SpriteButtonStart");
		Assert.Contains("Local", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		TestServer.Answer(server, "ajax/regist/login", login);

		Play.LogIn(host);
		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The account switch signs the SDK out and starts the game over; the new title signs in again
	// (the SDK stand-in signs the account in at once) and loads the zones before it logs in.
	[Fact]
	public void SwitchedAccountSignsInAgainAtTheStart()
	{
		host.Start(data);
		GameObject title = GameHost.FindObject("UI_Title(Clone)");
		host.Execute("call UI_Title(Clone) OnClick \"Button (btn_advanced)\"");
		// The switch signs out and starts the game over; the new title signs in again at its start.
		Assert.True(title == null);
		Assert.True(Singleton<WcatSdkObject>.I.IsLogin());
		Assert.Contains("UILabel.text=\"Harbour\"", host.Execute("screen"));
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// A new player (the login answers that the account has no player yet) is registered at the start
	// and lands on the area with the starter party; the first quest's talk asks for a name: the terms
	// unagreed, an empty name (the dialog asks for 1 to 10 characters, as the hint says) and one on the
	// server's NG-word list are refused, then the name is taken and shown on the menu, and the talk
	// goes on.
	[Fact]
	public void NewPlayerRegistersAndNamesThemselves()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/login", "{\"error\":" + (int)App.Network.Error.ERR_AUTH_FAILED + ",\"result\":{}}");
		string named = File.ReadAllText(Path.Combine(server, "ajax/user/updatename.json"));
		TestServer.Answer(server, "ajax/user/updatename", "{\"error\":" + (int)App.Network.Error.ERR_NAME_NGWORD + ",\"result\":{}}");
		host.Start(data, server);
		Play.LogIn(host);
		Assert.Equal("Reichardt", Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandLeaderUnit.Card.name);
		Assert.Equal("???", Label("UI_Menu(Clone)/m_TopMenu/m_LabelName"));
		MessageManager texts = Singleton<MessageManager>.I;

		Play.ShowMap(host);
		host.Execute("call UI_AreaLocation(Clone)0 OnButton");
		host.Execute("tap UI_Area(Clone)/Anchor (Location)/Window List/Quest List/UI_QuestListTalkItem(Clone)0/Button BG");
		host.Execute("tap UI_Talk_SD(Clone)");
		host.Execute("tap UI_Talk_SD(Clone)");
		// The suggested name passes the length check (it is checked before the terms); no warning yet.
		Assert.NotEqual("", InputValue("UI_InputUserName(Clone)/m_InputName"));
		Assert.Equal("Up to 10 characters", Label("UI_InputUserName(Clone)/m_InputName/Label"));
		Assert.Null(GameHost.FindObject("UI_InputUserName(Clone)/m_LabelWarning"));
		host.Execute("tap UI_InputUserName(Clone)/Button OK");
		Assert.Equal(texts.GetMessage(Message.Common_msg.SYS_NAME_WARNING_TERMS), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		host.Execute("tap UI_InputUserName(Clone)/Toggle Agreement");
		host.Execute("input UI_InputUserName(Clone)/m_InputName \"\"");
		host.Execute("tap UI_InputUserName(Clone)/Button OK");
		Assert.Equal("Please enter a name of 1 to 10 characters.", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		host.Execute("input UI_InputUserName(Clone)/m_InputName Badword");
		host.Execute("call UI_InputUserName(Clone) OnButton \"Button OK\"");
		Assert.Equal(texts.GetMessage(Message.Common_msg.ERR_NG_WORD), DialogText());
		Assert.Equal("", InputValue("UI_InputUserName(Clone)/m_InputName"));
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		TestServer.Answer(server, "ajax/user/updatename", named);
		host.Execute("input UI_InputUserName(Clone)/m_InputName Aldo");
		host.Execute("call UI_InputUserName(Clone) OnButton \"Button OK\"");

		Assert.Null(GameHost.FindObject("UI_InputUserName(Clone)"));
		Assert.Equal("Aldo", Label("UI_Menu(Clone)/m_TopMenu/m_LabelName"));
		Assert.Equal("Then let us go to the meadow together.", Label("UI_Talk_SD(Clone)/m_LabelText"));
	}

	// The birthday (the shop asks it before a purchase): the month stepped up from the selectors'
	// first numbers, confirmed, sent.
	[Fact]
	public void BirthdayIsChosenConfirmedAndSent()
	{
		host.Start(data);
		bool? registered = null;
		Open<UI_InputBirthday>("UI/Prefabs/UI_InputBirthday").m_OnClose = ok => registered = ok;

		host.Execute("call UI_InputBirthday(Clone)/Month OnButton \"Button Up\"");
		host.Execute("call UI_InputBirthday(Clone) OnButton \"Button OK\"");
		Assert.Equal(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONFIRM_BIRTHDAY), "1990", "2"), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		Assert.True(registered);
		Assert.Equal("1990-05-01", Singleton<GlobalDataManager>.I.m_Player.info.birthday);
	}

	// The parental lock, as the options open it: a password set, then the lock taken off again.
	[Fact]
	public void ParentalLockIsSetAndReset()
	{
		host.Start(data);
		Transform layer = Singleton<UIManager>.I.CommonUI.m_ObjectLayer[(int)UI_Common.Layer.PriorityHigh].transform;
		bool set = false, reset = false;
		UI_ParentalLock screen = Open<UI_ParentalLock>("UI/Prefabs/UI_ParentalLock", layer);
		screen.Open(UI_ParentalLock.Type.Register);
		screen.m_OnClose = (ok, password) => set = ok && password == "1234";
		host.Execute("input UI_ParentalLock(Clone)/m_InputPasswordRegister 1234");
		host.Execute("input UI_ParentalLock(Clone)/m_InputPasswordConfirmRegister 1234");
		host.Execute("call UI_ParentalLock(Clone) OnButton \"Button OK Register\"");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FAMILY_SECURITY_SETTING_ON), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.True(set);

		screen = Open<UI_ParentalLock>("UI/Prefabs/UI_ParentalLock", layer);
		screen.Open(UI_ParentalLock.Type.Unregister);
		screen.m_OnClose = (ok, password) => reset = ok;
		host.Execute("input UI_ParentalLock(Clone)/m_InputPasswordUnregister 1234");
		host.Execute("call UI_ParentalLock(Clone) OnButton \"Button OK Unregister\"");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FAMILY_SECURITY_SETTING_OFF), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.True(reset);
	}

	// The account register of the login menu: mail, password twice, a secret question and its answer;
	// the account becomes an advanced one and the login menu closes.
	[Fact]
	public void AccountRegisterMakesTheAccountAnAdvancedOne()
	{
		host.Start(data);
		bool? closed = null;
		Open<UI_AccountLoginCN>(FeatureBase.UI_PATH_ROOT + "/" + UI_AccountLoginCN.UI_PATH).Open(ok => closed = ok);

		host.Execute("call UI_AccountLoginCN(Clone) OnButton \"Button Menu Register\"");
		host.Execute("input UI_AccountRegister(Clone)/m_InputEmail player@example.com");
		host.Execute("input UI_AccountRegister(Clone)/m_InputPassword secret");
		host.Execute("input UI_AccountRegister(Clone)/m_InputPasswordConfirm secret");
		host.Execute("call UI_AccountRegister(Clone)/m_PopupSecretQuestion set_value " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SECRET_Q_1));
		host.Execute("input UI_AccountRegister(Clone)/m_InputSecretAnswer Rex");
		host.Execute("call UI_AccountRegister(Clone) OnButton \"Button OK\"");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.REGISTER_COMPLETE), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		Assert.True(Singleton<GlobalDataManager>.I.m_Player.info.IsAdvanced);
		Assert.False(closed);
		Assert.Null(GameHost.FindObject("UI_AccountLoginCN(Clone)"));
	}

	// The account login by mail: the hint answered Yes, the mail and password sent; the account's
	// server choice starts afresh.
	[Fact]
	public void AccountLoginByMailForgetsTheChosenZone()
	{
		host.Start(data);
		PlayerPrefs.SetInt("last_server_id", 1);
		bool? closed = null;
		Open<UI_AccountLogin>("UI/Prefabs/UI_AccountLogin").Open(ok => closed = ok);

		host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Menu Wcat\"");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("input UI_AccountLogin(Clone)/m_InputWcatEmail player@example.com");
		host.Execute("input UI_AccountLogin(Clone)/m_InputWcatPassword secret");
		host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Wcat OK\"");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_SUCCESS), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		Assert.True(closed);
		Assert.Null(GameHost.FindObject("UI_AccountLogin(Clone)"));
		Assert.Equal(-1, PlayerPrefs.GetInt("last_server_id"));
	}

	[Fact]
	public void AccountLoginChecksMailAndPasswordBeforeSending()
	{
		host.Start(data);
		Open<UI_AccountLogin>("UI/Prefabs/UI_AccountLogin");
		MessageManager texts = Singleton<MessageManager>.I;
		host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Menu Wcat\"");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Wcat OK\"");
		Assert.Equal(texts.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_USERNAME), DialogText());
		host.Execute("input UI_AccountLogin(Clone)/m_InputWcatEmail \"player @example.com\"");
		host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Wcat OK\"");
		Assert.Equal(texts.GetMessage(Message.Common_msg.REGISTER_ERR_MAIL_INVALID), DialogText());
		host.Execute("input UI_AccountLogin(Clone)/m_InputWcatEmail player@example.com");
		host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Wcat OK\"");
		Assert.Equal(texts.GetMessage(Message.Common_msg.ACCOUNT_LOGIN_FAIL_PASSWORD), DialogText());
	}

	// The reminder of the account login: its form filled, a mail to the support opened, back to the menu.
	[Fact]
	public void AccountReminderWritesTheMailToTheSupport()
	{
		host.Start(data);
		Open<UI_AccountLogin>("UI/Prefabs/UI_AccountLogin");
		string url = null;
		Application.LogCallback opened = (text, trace, type) => { if (text.StartsWith("OpenURL ")) url = text.Substring(8); };
		Application.logMessageReceived += opened;
		try
		{
			host.Execute("call UI_AccountLogin(Clone) OnButton \"Button Menu Remind\"");
			host.Execute("call UI_AccountLogin(Clone)/m_PlaceReminder/mPopupListAccountType set_value " + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCOUNT_REGISTER_SELECT_MAIL));
			host.Execute("input UI_AccountLogin(Clone)/m_PlaceReminder/mInputMail player@example.com");
			host.Execute("input UI_AccountLogin(Clone)/m_PlaceReminder/mInputSecretAnswer Rex");
			host.Execute("input UI_AccountLogin(Clone)/m_PlaceReminder/mInputCharacterName Aldo");
			host.Execute("input UI_AccountLogin(Clone)/m_PlaceReminder/mInputTownRank 12");
			host.Execute("call UI_AccountLogin(Clone)/m_PlaceReminder OnButton \"Button Reminder OK\"");
		}
		finally
		{
			Application.logMessageReceived -= opened;
		}

		Assert.StartsWith("mailto:" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_SUPPORT_LOGIN) + "?subject=", url);
		Assert.Contains("Aldo", url);
		Assert.Null(GameHost.FindObject("UI_AccountLogin(Clone)/m_PlaceReminder"));
		Assert.NotNull(GameHost.FindObject("UI_AccountLogin(Clone)/m_PlaceMenu"));
	}

	// The bind screen: an account that has a player here binds it.
	[Fact]
	public void BindScreenBindsTheAccountsPlayer()
	{
		host.Start(data);
		bool newPlayer = false;
		Open<UI_FENNOTORBindAccount>("UI/Prefabs/UI_FENNOTORBindAccount").Open(() => newPlayer = true, true, WcatSdk.WcatSignIn.Account);
		Assert.Null(GameHost.FindObject("UI_FENNOTORBindAccount(Clone)/Menu/Sprite BG/Button New"));

		host.Execute("call UI_FENNOTORBindAccount(Clone) OnButton \"Button Bind\"");

		Assert.Equal("角色已成功绑定", DialogText());
		Assert.Null(GameHost.FindObject("UI_FENNOTORBindAccount(Clone)"));
		Assert.False(newPlayer);
	}

	// The bind screen's mail button leaves it for the account login.
	[Fact]
	public void BindScreenMailButtonOpensTheAccountLogin()
	{
		host.Start(data);
		Open<UI_FENNOTORBindAccount>("UI/Prefabs/UI_FENNOTORBindAccount").Open(() => { }, true, WcatSdk.WcatSignIn.Account);

		host.Execute("call UI_FENNOTORBindAccount(Clone) OnButton \"Button Mail\"");

		Assert.Null(GameHost.FindObject("UI_FENNOTORBindAccount(Clone)"));
		Assert.NotNull(GameHost.FindObject("UI_AccountLogin(Clone)/m_PlaceMenu"));
	}

	[Fact]
	public void CacheClearAskedAndAnsweredYesStartsTheGameOver()
	{
		host.Start(data);
		PlayerPrefs.SetInt("DL_START", 1);

		host.Execute("call UI_Title(Clone) OnClick \"Button Cache Clear\"");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CACHE_CLEAR_QUESTION), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		Assert.Equal(0, PlayerPrefs.GetInt("DL_START"));
		Assert.Contains("UI_Title(Clone)", host.Execute("screen"));
	}

	// A banned player: the check register's answer shows the BAN notice, whose account link writes a
	// mail naming the player.
	[Fact]
	public void BannedPlayerSeesTheBanNotice()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/checkregister", "{\"error\":" + (int)App.Network.Error.ERR_BAN_USER + ",\"result\":{\"userId\":7,\"userInfo\":{\"id\":7,\"name\":\"Aldo\"},\"userStatus\":{\"level\":3}}}");
		host.Start(data, server);
		string url = null;
		Application.LogCallback opened = (text, trace, type) => { if (text.StartsWith("OpenURL ")) url = text.Substring(8); };
		Application.logMessageReceived += opened;
		try
		{
			Play.LogIn(host);
			Assert.Contains("UI_BAN(Clone)", host.Execute("screen"));
			host.Execute("call UI_BAN(Clone) OnButton \"Label Account\"");
		}
		finally
		{
			Application.logMessageReceived -= opened;
		}

		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.StartsWith("mailto:" + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_ADDRESS), url);
		Assert.Contains(Uri.EscapeDataString(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_BAN_MAIL_SUBJECT), 7)), url);
		Assert.Contains("Name: Aldo\nLevel: 3\nDate: ", Uri.UnescapeDataString(url));
	}

	// A login the server fails, not retried: the fatal screen, whose dialog starts the game over.
	[Fact]
	public void FailedLoginNotRetriedEndsOnTheFatalScreen()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/login", "{\"error\":2,\"result\":{}}");
		host.Start(data, server);
		Play.LogIn(host);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		host.Execute("wait 2");

		Assert.Equal(OutGameManager.Scene.Fatal, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_FATAL_ERROR), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Equal(OutGameManager.Scene.Title, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The download of all the game's data from the menu: its list, the confirmation, the start, the
	// download stage in the game with a lent deck while the files come, the finish and its reward
	// question, back to the world with the player's own deck.
	[Fact]
	public void DownloadOfAllTheDataRunsToItsEnd()
	{
		host.Start(data);
		Play.LogIn(host);

		host.Execute("call UI_Menu(Clone) OnButton \"Button (DL) CommonMenu\"");
		host.Execute("call UI_Download_all(Clone) OnButton btn_voice");
		Assert.Equal("Download all voice data now (1 MB)?", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		host.Execute("call UI_Download_all(Clone) OnButton btn");
		Assert.Equal("Download all game data now (3 MB)?", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Equal(SceneManager.Scene.InGame, SceneManager.CurrentScene);
		Assert.Equal("The download is complete. Leave the download stage for the world?", DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");

		Assert.Equal(OutGameManager.Scene.World, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Equal(1, PlayerPrefs.GetInt("DL_ITEM_all"));
		Assert.Equal(0, PlayerPrefs.GetInt("DL_START"));
		Assert.Equal("a/zip/general_1.zip;a/zip/general_2.zip;", PlayerPrefs.GetString("DL_FILES"));
		Assert.Equal(5, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Count);
	}

	[Fact]
	public void DataAlreadyDownloadedIsNotDownloadedAgain()
	{
		host.Start(data);
		Play.LogIn(host);
		PlayerPrefs.SetInt("DL_ITEM_all", 1);

		host.Execute("call UI_Menu(Clone) OnButton \"Button (DL) CommonMenu\"");
		host.Execute("call UI_Download_all(Clone) OnButton btn");

		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_ALREADY_DOWNLOAD), DialogText());
		Assert.Equal(0, PlayerPrefs.GetInt("DL_START"));
	}

	// The status page from the menu: its name button opens the name update (a name over ten characters
	// refused, a new one confirmed and sent), its comment button the comment update; the page and the
	// menu show what was sent.
	[Fact]
	public void StatusPageChangesTheNameAndTheComment()
	{
		host.Start(data);
		Play.LogIn(host);
		host.Execute("call UI_Menu(Clone) OnButton \"Button Status\"");

		host.Execute("call UI_UserStatus(Clone) OnButton \"Button Name\"");
		Assert.Equal("Player", InputValue("UI_UpdateName(Clone)/m_InputName"));
		host.Execute("input UI_UpdateName(Clone)/m_InputName Aldobrandini");
		host.Execute("tap UI_UpdateName(Clone)/Button OK");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_WARNING_OVER), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		host.Execute("input UI_UpdateName(Clone)/m_InputName Aldo");
		host.Execute("tap UI_UpdateName(Clone)/Button OK");
		Assert.Equal(string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_CONFIRM), "Aldo"), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		Assert.Null(GameHost.FindObject("UI_UpdateName(Clone)"));
		Assert.Equal("Aldo", Label("UI_UserStatus(Clone)/m_LabelName"));
		Assert.Equal("Aldo", Label("UI_Menu(Clone)/m_TopMenu/m_LabelName"));

		host.Execute("call UI_UserStatus(Clone) OnButton \"Button Comment\"");
		host.Execute("input UI_UpdateComment(Clone)/m_InputComment Hello");
		host.Execute("tap UI_UpdateComment(Clone)/Button OK");
		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_UPDATE_COMMENT), DialogText());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		Assert.Null(GameHost.FindObject("UI_UpdateComment(Clone)"));
		Assert.Equal("Hello", Label("UI_UserStatus(Clone)/m_LabelComment"));
	}

	// A screen that another screen (or the prefab of one) opens, opened as its caller does: made from
	// its prefab under the system UI.
	T Open<T>(string prefab, Transform parent = null) where T : Component
	{
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;
		go.transform.parent = parent ?? Singleton<UIManager>.I.SystemGUIParent.transform;
		go.transform.localScale = Vector3.one;
		host.Execute("wait 0.1");
		return go.GetComponent<T>();
	}

	static string Label(string path)
	{
		return GameHost.FindObject(path).GetComponent<UILabel>().text;
	}

	static string InputValue(string path)
	{
		return GameHost.FindObject(path).GetComponent<UIInput>().value;
	}

	static string DialogText()
	{
		UI_Common ui = Singleton<UIManager>.I.CommonUI;
		return ui.IsOpenDialog() ? ui.CurrentDialog.LabelBody.text : null;
	}
}
