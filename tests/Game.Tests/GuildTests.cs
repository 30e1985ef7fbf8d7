using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The guild from the Host's start, as the extra menu's guild icon opens it: without a guild (the list,
// search, join, create), in a guild (home, log, members, rank) and managing it (applications, settings,
// the hand-over, quit); then the rules the pages rest on.
public class GuildTests : IDisposable
{
	/// <summary>
	/// Answers for the player's status. InGuild puts the player in guild 1 at position 1. NoGuild
	/// has guildId 0, which the tests read as being in no guild.
	/// </summary>
	const string InGuild = "{\"error\":0,\"result\":{\"id\":10,\"userId\":1,\"guildId\":1,\"position\":1}}";
	const string NoGuild = "{\"error\":0,\"result\":{\"id\":0,\"userId\":1,\"guildId\":0,\"position\":0}}";

	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "guild-tests-" + Path.GetRandomFileName());
	string server;

	public void Dispose()
	{
		host.Stop();
		// m_DefaultScene is static, so it outlives this instance. It goes back to Title so the
		// next test's host boots as usual.
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		Directory.Delete(data, true);
	}

	// Logs in (the player's status as the server answers it), answers the area's first question, opens
	// the menus as the area's map entry does (here the area leaves them closed), and the guild as the
	// extra menu's guild icon does.
	void OpenGuild(string status = null)
	{
		// Each test works on its own copy of the server, so an Answer here reaches no other test.
		server = TestServer.Copy(Path.Combine(data, "server"));
		// The status answer is set before Start, so the status asked for at login already gets it.
		if (status != null) TestServer.Answer(server, "ajax/guild/updateuserinfo", status);
		host.Start(data, server);
		Play.LogIn(host);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("call UI_ExtraMenu(Clone) OnClickGuildIcon");
		host.Execute("wait 1");
	}

	static UI_Guild_Item Row(string guild)
	{
		// First throws when no row carries that name, so a missing guild fails the test here.
		return UnityEngine.Object.FindObjectsOfType<UI_Guild_Item>().First(i => i.m_GuildData.name == guild);
	}

	// A tap on a button of a row the Host's paths cannot tell apart from its like.
	void Press(MonoBehaviour row, string button)
	{
		// The row's OnButton tells buttons apart by the GameObject's name, so a throwaway object
		// named like the button stands in for it.
		GameObject pressed = new GameObject(button);
		row.SendMessage("OnButton", pressed);
		UnityEngine.Object.Destroy(pressed);
		// Unity destroys the object only at the end of the frame. The wait also lets the row's
		// answer show.
		host.Execute("wait 0.1");
	}

	static T[] Live<T>() where T : Component
	{
		return UnityEngine.Object.FindObjectsOfType<T>();
	}

	static string GuildDialog()
	{
		// Single throws on none or on more than one, so this also checks that exactly one guild
		// dialog is open.
		return Live<UI_Guild_Dialog>().Single().LabelBody.text;
	}

	string CommonDialog()
	{
		return Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text;
	}

	[Fact]
	public void WithoutAGuildTheListSearchAndJoin()
	{
		OpenGuild();
		string list = host.Execute("screen");
		Assert.True(list.IndexOf("Harbour Guard") < list.IndexOf("Lighthouse Keepers") && list.IndexOf("Lighthouse Keepers") < list.IndexOf("Tide Runners"));

		host.Execute("tap UI_Guild_Join(Clone)/Tabs/Tab Search/Off");
		// The search takes a guild id: 1 finds only Harbour Guard.
		host.Execute("input UI_Guild_Join(Clone)/Search/Anchor Input/Input 1");
		host.Execute("tap UI_Guild_Join(Clone)/Search/Anchor Input/Button Search");
		Assert.Equal("Harbour Guard", Live<UI_Guild_Item>().Single().m_GuildData.name);

		// The guild is open: the server takes the player in at once.
		TestServer.Answer(server, "ajax/guild/apply", InGuild);
		// The status refresh after joining must see guild 1 too, or the page would stay on the
		// list.
		TestServer.Answer(server, "ajax/guild/updateuserinfo", InGuild);
		Press(Row("Harbour Guard"), "Button Join");
		Assert.Equal("You joined Harbour Guard!", GuildDialog());
		host.Execute("tap UI_Guild_Dialog(Clone)/Anchor/Button(OK)");
		host.Execute("wait 2");

		Assert.Contains("name  UILabel.text=\"Harbour Guard\"", host.Execute("screen"));
		Assert.Equal(1, Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId);
	}

	[Fact]
	public void InAGuildTheHomeLogMembersAndRank()
	{
		OpenGuild(InGuild);
		Assert.Contains("sign  UILabel.text=\"We guard the harbour together.\"", host.Execute("screen"));

		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (log)\"");
		host.Execute("wait 1");
		string log = host.Execute("screen");
		Assert.Contains("\"Guild quest on Sunday evening.\"", log);
		// Log lines follow their date header: 12/12 comes above the removal and 11/2 above the
		// founding.
		Assert.True(log.IndexOf("\"12/12\"") < log.IndexOf("\"19:15 Player removed Ivo from the guild.\"") && log.IndexOf("\"11/2\"") < log.IndexOf("\"10:00 Player founded the guild.\""));
		host.Execute("call UI_Guild_InfoPage(Clone) OnButton \"Button Back\"");
		host.Execute("wait 1");

		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (member)\"");
		host.Execute("wait 1");
		// Sorted by height, highest first, so the list reads top to bottom: members[1] is Mira.
		UI_Guild_MemberItem[] members = Live<UI_Guild_MemberItem>().OrderByDescending(m => m.transform.localPosition.y).ToArray();
		Assert.Equal(new[] { "Player", "Mira", "Tomas" }, members.Select(m => m.m_FriendInfo.userInfo.name));
		Press(members[1], "Root");
		Assert.Contains("Label Name  UILabel.text=\"Mira\"", host.Execute("screen"));
		host.Execute("tap Anchor (MemberDialog)/Anchor/Button (Close)");
		host.Execute("call UI_Guild_MemberList(Clone) OnButton \"Button Back\"");
		host.Execute("wait 1");

		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (rank)\"");
		host.Execute("wait 2");
		Assert.Equal(OutGameManager.Scene.Point, Singleton<OutGameManager>.I.GetCurrentScene());
		host.Execute("tap UI_Point(Clone)/Tabs/Rank Guild Points/Off");
		UI_Point_GuildItem[] ranks = GameHost.FindObject("UI_Point(Clone)/Guild Rank/Scroll/Grid").GetComponentsInChildren<UI_Point_GuildItem>();
		// The ranks are sorted first, so the order of the items in the grid does not matter.
		Assert.Equal(new[] { 1, 2, 3 }, ranks.Select(r => r.m_GuildData.pointRank).OrderBy(r => r));
		Assert.Equal(1200, ranks.Single(r => r.m_GuildData.id == 1).m_GuildData.pointScore);
	}

	[Fact]
	public void ManagingApplicationsSettingsHandOverAndQuit()
	{
		OpenGuild(InGuild);
		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (manage)\"");
		// The badge counts the two applications handled below: one accepted, Kai's refused.
		Assert.Contains("Label  UILabel.text=\"2\"", host.Execute("screen"));

		host.Execute("tap Anchor (ManageDialog)/Anchor/Button (apply)");
		host.Execute("wait 1");
		host.Execute("call UI_Guild_ApplicationItem(Clone)/m_MemberItem OnButton Root");
		host.Execute("tap Anchor (MemberApplicationDialog)/Anchor/Button (Yes)");
		host.Execute("wait 1");
		Assert.Equal("Kai", Live<UI_Guild_ApplicationItem>().Single().m_ApplicationModel.commonInfo.userInfo.name);
		host.Execute("call UI_Guild_ApplicationItem(Clone)/m_MemberItem OnButton Root");
		host.Execute("tap Anchor (MemberApplicationDialog)/Anchor/Button (No)");
		host.Execute("wait 1");
		Assert.Empty(Live<UI_Guild_ApplicationItem>());
		host.Execute("call Anchor (ApplicationDialog) OnButton \"Button Close\"");
		host.Execute("wait 1");

		host.Execute("tap Anchor (ManageDialog)/Anchor/Button (setting)");
		host.Execute("tap Anchor (SettingDialog)/Anchor/Button (msign)");
		host.Execute("input Anchor (SettingDialog)/Anchor/Sign/Input Friends welcome");
		host.Execute("tap Anchor (SettingDialog)/Anchor/Button (msign)");
		// The spinner's right arrow sets openFlag to 1, as checked after the confirm.
		host.Execute("tap Anchor (SettingDialog)/Anchor/Spinner Open/Right Arror");
		host.Execute("tap Anchor (SettingDialog)/Anchor/Button (confirm)");
		host.Execute("wait 1");
		Assert.Contains("sign  UILabel.text=\"Friends welcome\"", host.Execute("screen"));
		Assert.Equal(1, Singleton<GlobalDataManager>.I.guildInfoModel.result.userGuild.openFlag);
		host.Execute("tap Anchor (ManageDialog)/Anchor/Button (Close)");

		host.Execute("call UI_Guild_HomePage(Clone) OnButton \"Button (member)\"");
		host.Execute("wait 1");
		Press(Live<UI_Guild_MemberItem>().Single(m => m.m_FriendInfo.userInfo.name == "Mira"), "Root");
		host.Execute("tap Anchor (MemberDialog)/Anchor/Bottom/Button (left)");
		Assert.Equal("Make Mira the guild master?", GuildDialog());
		host.Execute("tap UI_Guild_Dialog(Clone)/Anchor/Button(Yes)");
		host.Execute("wait 1");
		// The hand-over swaps positions: the player drops to MEMBER and Mira becomes CHAIRMAN.
		Assert.Equal(GuildModel.Info.GUILD_POSITION.MEMBER, Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.GuildPosition);
		Assert.Equal(GuildModel.Info.GUILD_POSITION.CHAIRMAN, Live<UI_Guild_MemberItem>().Single(m => m.m_FriendInfo.userInfo.name == "Mira").m_MemberInfo.guildInfo.GuildPosition);

		Press(Live<UI_Guild_MemberItem>().Single(m => m.m_FriendInfo.userInfo.name == "Player"), "Root");
		host.Execute("tap Anchor (MemberDialog)/Anchor/Bottom/Button (center)");
		Assert.Equal("Leave the guild?", GuildDialog());
		// The refresh after leaving must see no guild, so the join page comes back.
		TestServer.Answer(server, "ajax/guild/updateuserinfo", NoGuild);
		host.Execute("tap UI_Guild_Dialog(Clone)/Anchor/Button(Yes)");
		host.Execute("wait 2");
		Assert.Contains("UI_Guild_Join(Clone)", host.Execute("screen"));
	}

	// The code's own check: an empty search asks for the guild's id and sends nothing (a request would
	// have answered the guild info).
	[Fact]
	public void EmptySearchAsksForTheIdAndSendsNothing()
	{
		OpenGuild();
		host.Execute("tap UI_Guild_Join(Clone)/Tabs/Tab Search/Off");
		host.Execute("tap UI_Guild_Join(Clone)/Search/Anchor Input/Button Search");
		Assert.Equal("Enter a guild ID.", CommonDialog());
		Assert.Empty(Live<UI_Guild_Item>());
	}

	[Fact]
	public void SearchForNoSuchGuildSaysSoAndClearsTheInput()
	{
		OpenGuild();
		// The server answers only with the not-exist error code and no result.
		TestServer.Answer(server, "ajax/guild/guildinfo", "{\"error\":" + (int)App.Network.Error.ERR_GUILD_GUILD_NOT_EXIST + "}");
		host.Execute("tap UI_Guild_Join(Clone)/Tabs/Tab Search/Off");
		host.Execute("input UI_Guild_Join(Clone)/Search/Anchor Input/Input 99");
		host.Execute("tap UI_Guild_Join(Clone)/Search/Anchor Input/Button Search");
		Assert.Equal("No guild was found.", GuildDialog());
		host.Execute("tap UI_Guild_Dialog(Clone)/Anchor/Button(OK)");
		Assert.Contains("Input  UIInput.text=\"\"", host.Execute("screen"));
	}

	// A guild that wants approval takes an application: the row then shows it as applied.
	[Fact]
	public void ApplyingToAGuildThatApprovesMarksItApplied()
	{
		OpenGuild();
		Press(Row("Lighthouse Keepers"), "Button Apply");
		Assert.Equal("Your request to join was sent.", GuildDialog());
		Assert.True(Row("Lighthouse Keepers").m_GuildData.applied);
		// An application to a guild that approves leaves the player outside it, with guildId still
		// 0.
		Assert.Equal(0, Singleton<GlobalDataManager>.I.m_Player.guildData.userGuildStatus.guildId);
	}

	// Create asks for an emblem, then a name, then confirms; founding costs the crystals the server
	// counts and lands on the new guild.
	[Fact]
	public void CreateAsksForEmblemAndNameThenFoundsTheGuild()
	{
		OpenGuild();
		host.Execute("tap UI_Guild_Join(Clone)/Tabs/Tab Create/Off");
		host.Execute("tap UI_Guild_Join(Clone)/Create/Button Create Guild");
		Assert.Equal("Please choose a guild emblem.", CommonDialog());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		host.Execute("tap UI_Guild_Join(Clone)/Create/Button Select Icon");
		host.Execute("tap UI_Guild_IconList(Clone)/m_Grid/Icon 03");
		host.Execute("call UI_Guild_IconList(Clone) OnButton \"Button (OK)\"");
		host.Execute("tap UI_Guild_Join(Clone)/Create/Button Create Guild");
		Assert.Equal("Please enter a guild name.", CommonDialog());
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");

		host.Execute("input UI_Guild_Join(Clone)/Create/Input Name Sea Wolves");
		host.Execute("tap UI_Guild_Join(Clone)/Create/Button Create Guild");
		Assert.Equal("Create a guild with these settings?", GuildDialog());
		// The status after founding puts the player in the new guild 4 as position 1.
		TestServer.Answer(server, "ajax/guild/updateuserinfo", "{\"error\":0,\"result\":{\"guildId\":4,\"position\":1}}");
		host.Execute("tap UI_Guild_Dialog(Clone)/Anchor/Button(Yes)");
		host.Execute("wait 2");

		Assert.Equal(50, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		Assert.Contains("m_LabelCrystal  UILabel.text=\"50\"", host.Execute("screen"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<UI_Guild_HomePage>());
	}

	// The create button is covered while the crystals are short of the guild's cost, and uncovered as
	// soon as they suffice again.
	[Fact]
	public void ShortOfCrystalsTheCreateButtonIsCovered()
	{
		OpenGuild();
		host.Execute("tap UI_Guild_Join(Clone)/Tabs/Tab Create/Off");
		Assert.Null(GameHost.FindObject("UI_Guild_Join(Clone)/Create/Shadow"));

		// The cover shows at 49 crystals and goes at 50, so 50 is the least count that allows a
		// guild to be created.
		Singleton<GlobalDataManager>.I.m_Player.status.crystal = 49;
		// The short wait lets the page see the new count before the cover is checked.
		host.Execute("wait 0.1");
		Assert.NotNull(GameHost.FindObject("UI_Guild_Join(Clone)/Create/Shadow"));

		Singleton<GlobalDataManager>.I.m_Player.status.crystal = 50;
		host.Execute("wait 0.1");
		Assert.Null(GameHost.FindObject("UI_Guild_Join(Clone)/Create/Shadow"));
	}
}
