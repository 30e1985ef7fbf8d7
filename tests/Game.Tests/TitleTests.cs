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
}
