using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Internal;
using Xunit;

// Combat in a quest: the hits of the quest's attack table lay ailments and buffs that
// tick and end, heal, and the AI of the stage's characters acts; a stage's boss dies and clears it.
public class CombatTests : IDisposable
{
	readonly GameHost host = new GameHost();
	readonly string data = Path.Combine(Path.GetTempPath(), "combat-tests-" + Path.GetRandomFileName());

	public void Dispose()
	{
		host.Stop();
		OutGameManager.m_DefaultScene = OutGameManager.Scene.Title;
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	// From the Host's start, logs in and starts the quest whose generated data (the answer of
	// ajax/quest/generate) the test has edited.
	void StartQuest(Action<JToken> edit)
	{
		string server = TestServer.Copy(Path.Combine(data, "server"));
		JObject answer = JObject.Parse(File.ReadAllText(Path.Combine(server, "ajax/quest/generate.json")));
		edit(answer["result"]);
		TestServer.Answer(server, "ajax/quest/generate", answer.ToString());
		host.Start(data, server);
		Play.LogIn(host);
		Play.StartQuest(host);
	}

	// A row of the quest's attack table with one hit.
	static void AddAttack(JToken quest, int id, JObject hit)
	{
		((JArray)quest["attacks"]).Add(new JObject { ["id"] = id, ["actionId"] = "mon_attack", ["effectIds"] = new JArray(), ["hitDatas"] = new JArray(hit) });
	}

	// The stage's monsters: tough, and standing still (no AI), so they neither fall nor strike.
	static void StillMonsters(JToken quest)
	{
		quest["stageDatas"][0]["smons"][0]["hp"] = 100000;
		quest["stageDatas"][0]["smons"][0]["ai"] = -1;
	}

	// A hit of the attacker's row striking the character, as an attack collision strikes what enters it.
	static void Strike(Character attacker, int attackId, Character struck)
	{
		AttackCollision ac = new GameObject("Hit").AddComponent<AttackCollision>();
		ac.SetupAttacker(attacker);
		ac.hit = AttackTable.Datas[attackId].hitDatas[0];
		ac.SetCollisionData(1f, attacker.GetAttackValue(ac.hit), attacker.Hit);
		struck.BeHurt(struck.gameObject, ac);
	}

	static bool FontShown<T>(int value) where T : DamageFont
	{
		return Array.Exists(Singleton<InGameManager>.I.InGameUI.damageFontRoot.GetComponentsInChildren<T>(), f => f.gameObject.activeSelf && f.value == value);
	}

	// A monster's row carrying poison (its gain fills the member's poison block of 100) poisons the
	// user's character: each second the poison takes 10% of its max HP, shown as a damage figure,
	// and after its 3 seconds it ends and takes no more.
	[Fact]
	public void PoisonFromAMonsterRowTicksShowsItsDamageAndEnds()
	{
		StartQuest(q =>
		{
			StillMonsters(q);
			AddAttack(q, 902000, new JObject { ["type"] = 1, ["value"] = 100, ["stat"] = (int)Refer.AbnormalState.Poison, ["num0"] = 10, ["num1"] = 3, ["num2"] = 100 });
		});
		Character monster = Singleton<CharacterManager>.I.characters.Find(c => c != null && c.IsEnemy());
		Character me = Singleton<CharacterManager>.I.myChara;

		Strike(monster, 902000, me);
		Assert.IsType<CharacterStatusPoison>(me.GetStatus(Refer.Status.Poison));
		int hp = me.Hp;
		int tick = me.MaxHp / 10;

		Engine.RunFor(1.5f);
		Assert.Equal(hp - tick, me.Hp);
		Assert.True(FontShown<DamageFont>(tick));

		Engine.RunFor(2f);
		Assert.Equal(hp - 3 * tick, me.Hp);
		Assert.Null(me.GetStatus(Refer.Status.Poison));
		Engine.RunFor(1.5f);
		Assert.Equal(hp - 3 * tick, me.Hp);
	}

	// A monster's row that slows (num1 seconds; num2 tenths of a second of think delay) strikes the
	// user's character: it is slowed, and after its 2 seconds the slow ends.
	[Fact]
	public void SlowFromAMonsterRowLastsItsTimeAndEnds()
	{
		StartQuest(q =>
		{
			StillMonsters(q);
			AddAttack(q, 905000, new JObject { ["type"] = 1, ["value"] = 0, ["effect"] = (int)Refer.Status.SpeedDown, ["num0"] = 50, ["num1"] = 2, ["num2"] = 5 });
		});
		Character monster = Singleton<CharacterManager>.I.characters.Find(c => c != null && c.IsEnemy());
		Character me = Singleton<CharacterManager>.I.myChara;

		Strike(monster, 905000, me);
		Assert.IsType<CharacterStatusSpeedDown>(me.GetStatus(Refer.Status.SpeedDown));
		Engine.RunFor(2.5f);
		Assert.Null(me.GetStatus(Refer.Status.SpeedDown));
	}

	// A party member's support rows struck at the user's character: the heal row restores 30% of
	// the healer's attack, shown as a heal figure; the attack-up row raises the character's attack
	// by half for 2 seconds, so its strikes take more HP, and then ends.
	[Fact]
	public void HealIsComputedAndShownAndAttackUpRaisesTheDamageUntilItEnds()
	{
		StartQuest(q =>
		{
			StillMonsters(q);
			AddAttack(q, 903000, new JObject { ["type"] = 1, ["value"] = 30, ["effect"] = (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_HEAL, ["target"] = (int)Refer.AttackTarget.Friend });
			AddAttack(q, 904000, new JObject { ["type"] = 1, ["value"] = 0, ["effect"] = (int)Refer.Status.AtkUp, ["target"] = (int)Refer.AttackTarget.Friend, ["num0"] = 50, ["num1"] = 2 });
		});
		Character monster = Singleton<CharacterManager>.I.characters.Find(c => c != null && c.IsEnemy());
		Character me = Singleton<CharacterManager>.I.myChara;
		Character healer = Singleton<CharacterManager>.I.characters.Find(c => c != null && !c.IsEnemy() && c != me);
		int attack = me.AttackValue;

		me.Hp = 100;
		Strike(healer, 903000, me);
		int heal = healer.AttackValue * 30 / 100;
		Assert.Equal(100 + heal, me.Hp);
		Assert.True(FontShown<HealFont>(heal));

		Strike(healer, 904000, me);
		Engine.RunFor(0.1f);
		Assert.Equal(attack * 3 / 2, me.AttackValue);
		int hp = monster.Hp;
		Strike(me, 101000, monster);
		int buffed = hp - monster.Hp;

		Engine.RunFor(2f);
		Assert.Null(me.GetStatus(Refer.Status.AtkUp));
		Assert.Equal(attack, me.AttackValue);
		hp = monster.Hp;
		Strike(me, 101000, monster);
		Assert.True(buffed > hp - monster.Hp);
	}

	// A monster whose AI (AISystem/Monster/2) waits until its condition holds (it is hurt) stands
	// idle with no target while the party comes; once struck, its action picks the nearest party
	// member and the monster attacks: the party loses HP. The other monster, not hurt, still waits.
	[Fact]
	public void MonsterAiActsOnlyOnceItsConditionHolds()
	{
		StartQuest(q =>
		{
			q["stageDatas"][0]["smons"][0]["hp"] = 100000;
			q["stageDatas"][0]["smons"][0]["ai"] = 2;
		});
		Character monster = Singleton<CharacterManager>.I.characters.Find(c => c != null && c.IsEnemy());
		Character other = Singleton<CharacterManager>.I.characters.FindLast(c => c != null && c.IsEnemy());
		Func<int> partyHp = () => Singleton<CharacterManager>.I.characters.FindAll(c => c != null && !c.IsEnemy()).ConvertAll(c => c.Hp).Sum();
		int hp = partyHp();

		Engine.RunFor(1f);
		Assert.Null(monster.TargetObject);
		Assert.IsType<CharacterStateIdle>(monster.StateContext.CurrentState);

		for (int i = 0; i < 40 && monster.Hp == monster.MaxHp; i++)
			Engine.RunFor(0.1f);
		Engine.RunFor(1f);
		Character target = monster.TargetObject as Character;
		Assert.True(target != null && !target.IsEnemy());
		Assert.True(partyHp() < hp);
		Assert.Null(other.TargetObject);
		Assert.Equal(other.MaxHp, other.Hp);
	}

	// A stage enemy marked boss whose monster is of the large size stands as a BossMonster; the
	// party beats it, it dies, and with the stage's enemies all down the stage clears to the result.
	[Fact]
	public void BossDiesAndTheStageClears()
	{
		StartQuest(q =>
		{
			JToken boss = q["monsters"][0].DeepClone();
			boss["id"] = 30010010;
			((JArray)q["monsters"]).Add(boss);
			JToken smon = q["stageDatas"][0]["smons"][0].DeepClone();
			smon["smonId"] = 2;
			smon["monsterId"] = 30010010;
			smon["hp"] = 300;
			((JArray)q["stageDatas"][0]["smons"]).Add(smon);
			q["stageDatas"][0]["enemies"][1]["smonId"] = 2;
			q["stageDatas"][0]["enemies"][1]["boss"] = 1;
		});
		BossMonster boss = (BossMonster)Singleton<CharacterManager>.I.characters.Find(c => c is BossMonster);
		Assert.Equal(new Character[] { boss }, Singleton<CharacterManager>.I.GetBossEnemies());

		for (int i = 0; i < 30 && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStateResult); i++)
			host.Execute("wait 1");
		Assert.True(boss.IsDead());
		Assert.IsType<StageManagerStateResult>(Singleton<StageManager>.I.StateContext.CurrentState);
	}
}
