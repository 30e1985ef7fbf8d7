using System;
using System.IO;
using AISystem;
using AISystem.AI;
using AISystem.Actions;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// The AI the stage's characters act by (AISystem): a state's actions run in turn, and a transition is
// taken only once its conditions hold, evaluated each frame on the AI's own parameters.
public class BattleTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "battle-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	// The clear: a quest started from the area plays; the party (its AI members) beats the
	// stage's monsters, the mission script (all enemies) clears the stage, the clear's logo and fade
	// lead to the quest's result screen; retried from there, the quest plays again from its start
	// (its monsters and party anew) to another result, and past it the player is back on the area.
	[Fact]
	public void QuestPlaysToItsClearAndTheResult()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.StartQuest(host);

		for (int i = 0; i < 30 && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateResult); i++)
			host.Execute("wait 1");
		host.Execute("wait 2");
		Assert.Contains("Label Exp  UILabel.text=\"120\"", host.Execute("screen"));

		host.Execute("tap UI_Result(Clone)/Buttons/Button Retry");
		host.Execute("call UI_Result(Clone)/UI_ResultRewardDialog(Clone) OnButton \"Button OK\"");
		host.Execute("call UI_Result(Clone)/UI_ResultOpenBuildingDialog(Clone) OnButton \"Button OK\"");
		for (int i = 0; i < 30 && !(Singleton<StageManager>.IsValid() && Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateResult); i++)
			host.Execute("wait 1");
		host.Execute("wait 2");
		Assert.Contains("Label Exp  UILabel.text=\"120\"", host.Execute("screen"));

		host.Execute("tap UI_Result(Clone)/Buttons/Button Next");
		host.Execute("call UI_Result(Clone)/UI_ResultRewardDialog(Clone) OnButton \"Button OK\"");
		host.Execute("call UI_Result(Clone)/UI_ResultOpenBuildingDialog(Clone) OnButton \"Button OK\"");
		host.Execute("wait 3");
		Assert.Equal(SceneManager.Scene.OutGame, SceneManager.CurrentScene);
		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
		Assert.Single(Singleton<UIManager>.I.SystemGUIParent.GetComponentsInChildren<UI_Menu>());
	}

	// The failure: against monsters too strong, the whole party falls; the stage offers a
	// continue (time stopped under the dialog); refused, the stage fails, the quest is retired and the
	// player is back on the area.
	[Fact]
	public void WipedPartyIsOfferedAContinueAndRefusedItRetires()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/quest/generate", File.ReadAllText(Path.Combine(server, "ajax/quest/generate.json")).Replace("\"atk\": 20", "\"atk\": 100000").Replace("\"hp\": 60", "\"hp\": 100000"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.StartQuest(host);

		for (int i = 0; i < 20 && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateContinue); i++)
			host.Execute("wait 1");
		Assert.Equal("Your party has fallen. Continue?", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		Assert.Equal(0f, Time.timeScale);

		host.Execute("tap UI_Dialog(Clone)/Anchor/Button No");
		host.Execute("wait 2");
		Assert.Equal(SceneManager.Scene.OutGame, SceneManager.CurrentScene);
		Assert.Equal(OutGameManager.Scene.Area, Singleton<OutGameManager>.I.GetCurrentScene());
	}

	// The quest's opening messages show one after another, each once the one before is closed.
	[Fact]
	public void OpeningMessagesShowOneAfterAnother()
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		TestServer.Answer(server, "ajax/quest/generate", File.ReadAllText(Path.Combine(server, "ajax/quest/generate.json")).Replace("\"hp\": 60", "\"hp\": 100000").Replace("\"startingDialogs\": []", "\"startingDialogs\": [\"First\", \"Second\"]"));
		host.Start(data, server);
		Play.LogIn(host);
		Play.StartQuest(host);
		host.IdleCap = 0f;
		for (int i = 0; i < 20 && !Singleton<UIManager>.I.CommonUI.IsOpenDialog(); i++)
			host.Execute("wait 0.5");

		Assert.Equal("First", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		host.Execute("wait 0.5");
		Assert.Equal("Second", Singleton<UIManager>.I.CommonUI.CurrentDialog.LabelBody.text);
		host.Execute("tap UI_Dialog(Clone)/Anchor/Button OK");
		host.Execute("wait 0.5");
		Assert.False(Singleton<UIManager>.I.CommonUI.IsOpenDialog());
	}

	// The hits: in the quest, a party member's attack row (the quest's first attack) struck at
	// a monster takes off its HP the damage the game computes from the member's status and the row,
	// shows that figure, and the monster whose HP reaches 0 dies.
	[Fact]
	public void PartyHitTakesTheComputedDamageShowsItAndKillsAtZero()
	{
		host.Start(data);
		Play.LogIn(host);
		Play.StartQuest(host);

		Character monster = Singleton<CharacterManager>.I.characters.Find(c => c != null && c.IsEnemy() && !c.IsDead());
		Character member = Singleton<CharacterManager>.I.characters.Find(c => c is Player && !c.IsEnemy() && !c.IsDead());
		AttackCollision ac = new GameObject("Party Hit").AddComponent<AttackCollision>();
		ac.SetupAttacker(member);
		ac.hit = AttackTable.Datas[101000].hitDatas[0];
		ac.SetCollisionData(1f, member.GetAttackValue(ac.hit), member.Hit);

		for (int i = 0; i < 20 && monster.Hp > 0; i++)
		{
			int hp = monster.Hp;
			DamageData damage = ac.CreateDamageData(monster.defence, false);
			int computed = monster.GetDamageDataValue(damage);
			Assert.True(computed > 0);
			monster.Damage(damage);
			Assert.Equal(Math.Max(0, hp - computed), monster.Hp);
			Assert.Contains(Singleton<InGameManager>.I.InGameUI.damageFontRoot.GetComponentsInChildren<DamageFont>(), f => f.gameObject.activeSelf && f.value == damage.DamageValue);
		}
		Assert.Equal(0, monster.Hp);
		Assert.True(monster.IsDead());
	}

	[Fact]
	public void AiTakesItsTransitionOnlyOnceItsConditionHolds()
	{
		Engine.Reset();
		AIController asset = (AIController)ScriptableObject.CreateInstance(typeof(AIController));
		FloatParameter lastRoll = (FloatParameter)ScriptableObject.CreateInstance(typeof(FloatParameter));
		lastRoll.Name = "LastRoll";
		lastRoll.Value = Time.time;
		asset.parameters.Add(lastRoll);

		AIState wait = new AIState { name = "Wait" };
		wait.actions.Add(new SetParameterInt { store = "Phase", value = 1 });
		AITransition toRoll = new AITransition { to = "Roll" };
		toRoll.conditions.Add(new IsRollTime { LastRollTime = "LastRoll", IntervalTime = 1f });
		wait.transitions.Add(toRoll);
		AIState roll = new AIState { name = "Roll" };
		roll.actions.Add(new SetParameterInt { store = "Phase", value = 2 });
		asset.states.Add(wait);
		asset.states.Add(roll);

		AIRuntimeController ai = new GameObject("Monster").AddComponent<AIRuntimeController>();
		ai.originalController = asset;
		ai.SetAIController();

		Engine.RunFor(0.5f);
		Assert.Equal("Wait", ai.CurrentState.name);
		Assert.Equal(1, ai.GetInt("Phase"));

		Engine.RunFor(1f);
		Assert.Equal("Roll", ai.CurrentState.name);
		Assert.Equal(2, ai.GetInt("Phase"));
	}
}
