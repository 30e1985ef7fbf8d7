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

	// A new player (the login answers that the account has no player yet) is registered at the start;
	// then the area's first talk asks for a name.
	[Fact]
	public void NewPlayerRegistersAndNamesThemselves()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/regist/login", "{\"error\":15,\"result\":{}}");
		host.Start(data, server);
		Play.LogIn(host);
		Assert.False(Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName);

		bool closed = false;
		Open<UI_InputUserName>("UI/Prefabs/UI_InputUserName").m_OnClose = () => closed = true;
		Assert.NotEqual("", InputValue("UI_InputUserName(Clone)/m_InputName"));
		host.Execute("call UI_InputUserName(Clone) OnButton \"Toggle Agreement\"");
		host.Execute("input UI_InputUserName(Clone)/m_InputName Aldo");
		host.Execute("call UI_InputUserName(Clone) OnButton \"Button OK\"");

		Assert.True(closed);
		Assert.Equal("Aldo", Singleton<GlobalDataManager>.I.m_Player.info.name);
	}

	[Fact]
	public void NameIsCheckedForTermsAndLengthBeforeItIsSent()
	{
		host.Start(data);
		Open<UI_InputUserName>("UI/Prefabs/UI_InputUserName");
		MessageManager texts = Singleton<MessageManager>.I;

		host.Execute("input UI_InputUserName(Clone)/m_InputName Aldo");
		host.Execute("call UI_InputUserName(Clone) OnButton \"Button OK\"");
		Assert.Equal(texts.GetMessage(Message.Common_msg.SYS_NAME_WARNING_TERMS), DialogText());

		host.Execute("call UI_InputUserName(Clone) OnButton \"Toggle Agreement\"");
		host.Execute("input UI_InputUserName(Clone)/m_InputName Aldobrandini");
		host.Execute("call UI_InputUserName(Clone) OnButton \"Button OK\"");
		Assert.Equal(texts.GetMessage(Message.Common_msg.SYS_NAME_WARNING_OVER), DialogText());
		Assert.Equal("", Singleton<GlobalDataManager>.I.m_Player.info.name);
	}

	[Fact]
	public void NameTheServerFindsOnItsNgWordListIsCleared()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/user/updatename", "{\"error\":67,\"result\":{}}");
		host.Start(data, server);
		Open<UI_InputUserName>("UI/Prefabs/UI_InputUserName");

		host.Execute("call UI_InputUserName(Clone) OnButton \"Toggle Agreement\"");
		host.Execute("input UI_InputUserName(Clone)/m_InputName Badword");
		host.Execute("call UI_InputUserName(Clone) OnButton \"Button OK\"");

		Assert.Equal(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ERR_NG_WORD), DialogText());
		Assert.Equal("", InputValue("UI_InputUserName(Clone)/m_InputName"));
	}

	// A screen that another screen (or the prefab of one) opens, opened as its caller does: made from
	// its prefab under the system UI.
	T Open<T>(string prefab) where T : Component
	{
		GameObject go = UnityEngine.Object.Instantiate(Resources.Load(prefab)) as GameObject;
		go.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
		go.transform.localScale = Vector3.one;
		host.Execute("wait 0.1");
		return go.GetComponent<T>();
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
