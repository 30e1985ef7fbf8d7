using System;
using System.IO;
using UnityEngine;
using Xunit;

// The user's control of the quest's leader through the screen's touches and the skill icons.
public class BattleControlTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "battle-control-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	// From the Host's start to the playing quest, its monsters too tough to fall (the stage goes on),
	// the generated quest's text changed by the edit given; each command then returns at once, as the
	// battle never rests. Returns the leader, the character the user drives.
	Player StartQuest(Func<string, string> edit)
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		string generate = File.ReadAllText(Path.Combine(server, "ajax/quest/generate.json")).Replace("\"hp\": 60", "\"hp\": 100000");
		TestServer.Answer(server, "ajax/quest/generate", edit(generate));
		host.Start(data, server);
		Play.LogIn(host);
		Play.StartQuest(host);
		host.IdleCap = 0f;
		for (int i = 0; i < 20 && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying); i++)
			host.Execute("wait 0.5");
		return (Player)Singleton<CharacterManager>.I.myChara;
	}

	// The screen shows the skill icons with the first skill's SP (30); a drag moves the leader,
	// a tap attacks, a quick flick rolls it, and a tap on the skill icon plays the skill and spends its SP.
	[Fact]
	public void TouchesMoveAttackRollAndUseTheSkill()
	{
		Player leader = StartQuest(g => g);
		string screen = host.Execute("screen");
		Assert.Contains("skill1  UISprite.spriteName=\"btn_skill_nearattack\"", screen);
		Assert.Contains("num2  UISprite.spriteName=\"battle_font_3\"", screen);

		Vector3 start = leader.transform.position;
		host.Execute("drag 100 100 300 100 1");
		Assert.True(Vector3.Distance(start, leader.transform.position) > 3f);

		host.Execute("touch 400 300");
		Assert.IsType<PlayerStateAction>(leader.StateContext.CurrentState);
		host.Execute("wait 1");

		host.Execute("drag 100 100 300 100 0.1");
		Assert.True(leader.IsRolling());
		host.Execute("wait 1");

		host.Execute("tap UI_InGame(Clone)/skillIcon/skill1");
		Assert.True(leader.IsSkillPlaying);
		Assert.Equal(90, (int)leader.Sp);
	}

	// A skill that costs more SP than the leader has: its icon shows it short of SP, and a tap on it
	// plays nothing and spends nothing.
	[Fact]
	public void SkillShortOfSpIsNotUsed()
	{
		Player leader = StartQuest(g => g.Replace("\"sp\": 30", "\"sp\": 200"));
		Assert.Matches(@"skill1  UISprite.spriteName=""btn_skill_nearattack""\s+nosp\s", host.Execute("screen"));

		host.Execute("tap UI_InGame(Clone)/skillIcon/skill1");
		Assert.False(leader.IsSkillPlaying);
		Assert.Equal(120, (int)leader.Sp);
	}

	// The continue: the whole party falls before monsters too strong; the continue offered is
	// accepted and confirmed, the server sells it, and the party stands again at full strength, the
	// leader under the user's control, time running and the stage playing on.
	[Fact]
	public void WipedPartyContinuesAndPlayResumes()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/quest/generate", File.ReadAllText(Path.Combine(server, "ajax/quest/generate.json")).Replace("\"atk\": 20", "\"atk\": 100000").Replace("\"hp\": 60", "\"hp\": 100000"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.StartQuest(host);
		for (int i = 0; i < 20 && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue); i++)
			host.Execute("wait 1");

		host.IdleCap = 0f;
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button Yes");
		for (int i = 0; i < 100 && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue; i++)
			host.Execute("wait 0.04");
		Assert.IsType<StageManagerStatePlaying>(Singleton<StageManager>.I.StateContext.CurrentState);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(95, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
		foreach (Player member in Singleton<InGameManager>.I.partyMembers)
		{
			Assert.False(member.IsDead());
			Assert.Equal(member.MaxHp, member.Hp);
		}
		Player leader = (Player)Singleton<CharacterManager>.I.myChara;
		host.Execute("tap UI_InGame(Clone)/skillIcon/skill1");
		Assert.True(leader.IsSkillPlaying);
	}
}
