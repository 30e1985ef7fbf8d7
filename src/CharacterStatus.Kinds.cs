using System.Collections.Generic;
using UnityEngine;

// The status effects of the game, each under its Refer.Status slot. See CharacterStatus for the
// amount (Num0) and length (num1) a hit gives them.

public class CharacterStatusAtkUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.AtkUp);
	}
}

public class CharacterStatusDefUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DefUp);
	}
}

public class CharacterStatusHitUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.HitUp);
	}
}

public class CharacterStatusElementDamageUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ElementDamageUp);
	}
}

public class CharacterStatusHealUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.HealUp);
	}
}

public class CharacterStatusAttackDrain : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.AttackDrain);
	}
}

public class CharacterStatusDamageCut : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DamageCut);
	}
}

public class CharacterStatusSmart : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Smart);
	}
}

public class CharacterStatusAttackSpeedUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.AttackSpeedUp);
	}
}

public class CharacterStatusDamageDown : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DamageDown);
	}
}

public class CharacterStatusDamageReflection : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DamageReflection);
	}
}

public class CharacterStatusInvincible : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Invincible);
	}
}

public class CharacterStatusSpeedUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.SpeedUp);
	}
}

public class CharacterStatusAbnormalAcumulationEnchant : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.AbnormalAcumulationGrant);
	}
}

public class CharacterStatusTransAm : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.TransAmSystem);
	}
}

public class CharacterStatusStickiness : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Stickiness);
	}
}

public class CharacterStatusAtkDown : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.AtkDown);
	}
}

public class CharacterStatusDefDown : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DefDown);
	}
}

public class CharacterStatusDebuffSpeedDown : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DebuffSpeedDown);
	}
}

public class CharacterStatusAttackSpeedDown : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.AttackSpeedDown);
	}
}

public class CharacterStatusSkillBan : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.SkillBan);
	}
}

public class CharacterStatusStun : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Stun);
	}
}

/// <summary>Ailments that hold the character (Freeze, DevilFreeze, Sleep, Shock, Confusion, ...) until they run out.</summary>
public class CharacterStatusAilment : CharacterStatus
{
	protected virtual Refer.Status AilmentId
	{
		get { return Refer.Status.None; }
	}

	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, AilmentId);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		SetupStatus(owner, WeaponHit(hit, weaponParamStatVal1, weaponParamStatVal2), AilmentId);
	}
}

/// <summary>Ailments that wear HP away each second: Num0 percent of MaxHp a tick.</summary>
public class CharacterStatusSlipAilment : CharacterStatusAilment
{
	float tickTime;

	protected override void OnTick(float deltaTime)
	{
		tickTime += deltaTime;
		if (tickTime >= 1.0f)
		{
			tickTime -= 1.0f;
			if (!character.IsDead())
			{
				SlipDamage(GetRate());
			}
		}
	}
}

public class CharacterStatusPoison : CharacterStatusSlipAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Poison; }
	}
}

public class CharacterStatusBurning : CharacterStatusSlipAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Burning; }
	}
}

public class CharacterStatusFreeze : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Freeze; }
	}
}

/// <summary>A freeze that also breaks after as many hits as num2 says (none: only time ends it).</summary>
public class CharacterStatusDevilFreeze : CharacterStatusAilment
{
	int damageCount;

	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.DevilFreeze; }
	}

	public void OnDamageCount()
	{
		damageCount++;
		if (hit.num2 > 0 && damageCount >= hit.num2)
		{
			End();
		}
	}
}

public class CharacterStatusShock : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Shock; }
	}
}

public class CharacterStatusSleep : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Sleep; }
	}
}

public class CharacterStatusConfusion : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Confusion; }
	}
}

public class CharacterStatusChocolateCovered : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.ChocolateCovered; }
	}
}

public class CharacterStatusDarkness : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.Darkness; }
	}
}

/// <summary>Slows the character; its thinking is delayed by num2 tenths of a second.</summary>
public class CharacterStatusSpeedDown : CharacterStatusAilment
{
	protected override Refer.Status AilmentId
	{
		get { return Refer.Status.SpeedDown; }
	}

	public float ThinkDelayTime
	{
		get { return hit.num2 / 10.0f; }
	}
}

/// <summary>Drains Num0 SP each second.</summary>
public class CharacterStatusSpPoison : CharacterStatus
{
	float tickTime;

	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.SpPoison);
	}

	public void Setup(Character owner, AttackTable.HitData hit, int weaponParamStatVal1)
	{
		SetupStatus(owner, WeaponHit(hit, weaponParamStatVal1, hit != null ? hit.num1 : 0), Refer.Status.SpPoison);
	}

	protected override void OnTick(float deltaTime)
	{
		tickTime += deltaTime;
		if (tickTime >= 1.0f)
		{
			tickTime -= 1.0f;
			character.SpDamage(new SpDamageData(hit.Num0, true, Refer.AttackTarget.Myself));
		}
	}
}

/// <summary>The character fights for the attacker's side while it lasts.</summary>
public class CharacterStatusConversion : CharacterStatus
{
	[System.NonSerialized]
	public Character attacker;

	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit, Character attacker)
	{
		this.attacker = attacker;
		SetupStatus(owner, hit, Refer.Status.Conversion);
	}
}

/// <summary>Heals the character by its heal each second.</summary>
public class CharacterStatusRegen : CharacterStatus
{
	protected HealData healData;
	float tickTime;

	public void Setup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		this.healData = healData;
		SetupStatus(owner, hit, Refer.Status.Regen);
	}

	protected override void OnTick(float deltaTime)
	{
		tickTime += deltaTime;
		if (tickTime >= 1.0f)
		{
			tickTime -= 1.0f;
			if (!character.IsDead())
			{
				character.Heal(healData);
			}
		}
	}
}

/// <summary>A regen spread over the party (IsAll) or, set up simply, over the character alone.</summary>
public class CharacterStatusPartyRegen : CharacterStatus
{
	public bool IsAll;
	HealData healData;
	float tickTime;

	public void Setup(Character owner, HealData healData, AttackTable.HitData hit, bool partyFlag)
	{
		this.healData = healData;
		IsAll = partyFlag;
		SetupStatus(owner, hit, Refer.Status.PartyRegen);
		// In PvP the manager ticks it, one a team.
		if (Singleton<PvpManager>.IsValid())
		{
			Singleton<PvpManager>.I.SetupPartyRegenHeal(owner, healData, remainTime, 1.0f);
		}
	}

	public void SimpleSetup(Character owner, HealData healData, AttackTable.HitData hit)
	{
		this.healData = healData;
		IsAll = false;
		SetupStatus(owner, hit, Refer.Status.SimpleRegen);
	}

	protected override void OnTick(float deltaTime)
	{
		// In PvP the manager ticks the party regens itself.
		if (!Singleton<PvpManager>.IsValid())
		{
			UpdatePartyRegen();
		}
	}

	/// <summary>Heals each second of the regen.</summary>
	public void UpdatePartyRegen()
	{
		tickTime += DeltaTime;
		if (tickTime >= 1.0f)
		{
			tickTime -= 1.0f;
			if (!character.IsDead())
			{
				character.Heal(healData);
			}
		}
	}
}

/// <summary>The SP counterpart of the party regen.</summary>
public class CharacterStatusSpPartyRegen : CharacterStatus
{
	public bool IsAll;
	SpHealData healData;
	float tickTime;

	public void Setup(Character owner, SpHealData healData, AttackTable.HitData hit, bool partyFlag)
	{
		this.healData = healData;
		IsAll = partyFlag;
		SetupStatus(owner, hit, Refer.Status.PartySPRegen);
		// In PvP the manager ticks it, one a team.
		if (Singleton<PvpManager>.IsValid())
		{
			Singleton<PvpManager>.I.SetupPartySpRegenHeal(owner, healData, remainTime, 1.0f);
		}
	}

	public void SimpleSetup(Character owner, SpHealData healData, AttackTable.HitData hit)
	{
		this.healData = healData;
		IsAll = false;
		SetupStatus(owner, hit, Refer.Status.SimpleSPRegen);
	}

	protected override void OnTick(float deltaTime)
	{
		// In PvP the manager ticks the party regens itself.
		if (!Singleton<PvpManager>.IsValid())
		{
			UpdatePartyRegen();
		}
	}

	/// <summary>Heals each second of the regen.</summary>
	public void UpdatePartyRegen()
	{
		tickTime += DeltaTime;
		if (tickTime >= 1.0f)
		{
			tickTime -= 1.0f;
			if (!character.IsDead())
			{
				character.SpHeal(healData);
			}
		}
	}
}

/// <summary>Drains a share of the damage dealt back as HP: Num0 percent for action skills, Num1 for normal attacks.</summary>
public class CharacterStatusAbsorption : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit, Refer.Status id)
	{
		SetupStatus(owner, hit, id);
	}

	public float GetActionSkillAbsorptionRate()
	{
		return hit.Num0 / 100.0f;
	}

	public float GetNormalAttackAbsorptionRate()
	{
		return hit.Num1 / 100.0f;
	}
}

/// <summary>The attack value goes up for a number of attacks (num2), during the skills of a category (value, -1 any).</summary>
public class CharacterStatusAtkUpTimes : CharacterStatus
{
	int attackCount;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		attackCount = 0;
		SetupStatus(owner, hit, Refer.Status.AtkUpTimes);
	}

	public int GetCategoty()
	{
		return hit.value;
	}

	public void OnAttack()
	{
		attackCount++;
		if (hit.num2 > 0 && attackCount >= hit.num2)
		{
			End();
		}
	}
}

/// <summary>The next action skills hit harder (GetRate), for num2 skills.</summary>
public class CharacterStatusSkillAtkUpTimes : CharacterStatus
{
	public bool isActivate;
	int skillCount;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		skillCount = 0;
		isActivate = false;
		SetupStatus(owner, hit, Refer.Status.SkillAtkUpTimes);
	}

	public void OnActionSkillStart()
	{
		isActivate = true;
	}

	public override void OnActionSkillFinish()
	{
		if (!isActivate)
		{
			return;
		}
		isActivate = false;
		skillCount++;
		if (hit.num2 > 0 && skillCount >= hit.num2)
		{
			End();
		}
	}
}

/// <summary>Action skills cost less SP (GetRate).</summary>
public class CharacterStatusSkillSpDownTimes : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.SkillSpDownTimes);
	}
}

/// <summary>Raises the character's element and its element attack.</summary>
public class CharacterStatusElementUp : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ElementUp);
	}

	public Refer.ElementType GetElement()
	{
		return (Refer.ElementType)hit.elem;
	}

	public int GetElementAttack()
	{
		return hit.elemAtk;
	}
}

/// <summary>Extra damage to the races of a group (Num0).</summary>
public class CharacterStatusRaceKillerAdd : CharacterStatus
{
	public int GroupId;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.RaceKillerAdd);
		GroupId = this.hit.Num0;
	}
}

/// <summary>The normal attack is replaced by the attacks numbered from num2.</summary>
public class CharacterStatusChangeNormalAttack : CharacterStatus
{
	public int NormalAttackActionBaseNo;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ChangeNormalAttack);
		NormalAttackActionBaseNo = this.hit.num2;
	}
}

/// <summary>After a counter the skill gauge fills faster by Num0.</summary>
public class CharacterStatusCounterAttackBuff : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.CounterAttackBuff);
	}

	public int GetSprUpValue()
	{
		return hit.Num0;
	}
}

/// <summary>
/// Concentration: the gauge fills faster (num2) until an action skill, which then hits harder
/// (GetRate); the skill or a barrier hit uses it up.
/// </summary>
public class CharacterStatusMentalConcentration : CharacterStatus
{
	public bool isActivate;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		isActivate = false;
		SetupStatus(owner, hit, Refer.Status.MentalConcentration);
	}

	public float GetActionSkillUpRate()
	{
		return GetRate();
	}

	public int GetSprUp()
	{
		return hit.num2;
	}

	public void OnActionSkillStart()
	{
		isActivate = true;
	}

	public override void OnActionSkillFinish()
	{
		if (isActivate)
		{
			End();
		}
	}
}

/// <summary>Each action skill while it lasts hits harder by GetRate.</summary>
public class CharacterStatusMentalUpsage : CharacterStatus
{
	bool isActivate;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.MentalUpsage);
	}

	public float GetMentalUpsageActionSkillUpRate()
	{
		return GetRate();
	}

	public void OnActionSkillStart()
	{
		isActivate = true;
	}
}

/// <summary>
/// The shield's level lends the character its ratios: damage cut, move and attack speed, skill
/// power (Num0 percent each) and gauge speed (num2).
/// </summary>
public class CharacterStatusShieldLevelBuff : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShieldLevelBuff);
	}

	public float GetActionSkillUpRatio()
	{
		return GetRate();
	}

	public float GetAtkSpeedUpRatio()
	{
		return GetRate();
	}

	public float GetDamageCutRatio()
	{
		return GetRate();
	}

	public float GetMoveUpRatio()
	{
		return GetRate();
	}

	public int GetSprByShieldLevelBuff()
	{
		return hit.num2;
	}

	public void OnActionSkillStart()
	{
	}
}

/// <summary>Takes hits whole: the next Num0 hits do nothing.</summary>
public class CharacterStatusDamageBarrier : CharacterStatus
{
	int restCount;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DamageBarrier);
		restCount = Mathf.Max(1, this.hit.Num0);
	}

	public void OnDamage(DamageData damage)
	{
		restCount--;
		if (restCount <= 0)
		{
			End();
		}
	}
}

/// <summary>Takes up to Num0 damage in all; false when the barrier broke on this hit.</summary>
public class CharacterStatusDamageBarrierOfDefence : CharacterStatus
{
	int restValue;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.DamageBarrierOfDefence);
		restValue = this.hit.Num0;
	}

	public bool OnDamage(DamageData damage)
	{
		restValue -= damage.DamageValue;
		if (restValue <= 0)
		{
			End();
			return false;
		}
		return true;
	}
}

/// <summary>Takes the hit and strikes back at the attacker with Num0 percent of it.</summary>
public class CharacterStatusRevengeBarrier : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.RevengeBarrier);
	}

	public void OnDamage(DamageData damage)
	{
		StageObject attacker = damage.Attacker;
		if (attacker == null || attacker.IsDead())
		{
			return;
		}
		AttackCollision.Attack info = new AttackCollision.Attack();
		info.AttackValue = Mathf.Max(1, Mathf.FloorToInt(damage.DamageValue * GetRate()));
		DamageData revenge = new DamageData();
		revenge.Setup(info, character, -1, attacker.defence, null, false, true, false, DamageFont.ColorType.ToEnemy, true);
		attacker.Damage(revenge);
	}
}

/// <summary>Hits of the attacks it names hold back to Num0 damage.</summary>
public class CharacterStatusNogateAttackBarrier : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.NogateAttackBarrier);
	}

	public bool OnDamage(int result)
	{
		return result > hit.Num0;
	}

	public int GetDamage()
	{
		return hit.Num0;
	}
}

/// <summary>Turns away the next ailment.</summary>
public class CharacterStatusStatusBarrier : CharacterStatus
{
	public bool IsAll;

	public void Setup(Character owner, AttackTable.HitData hit, bool partyFlag)
	{
		IsAll = partyFlag;
		SetupStatus(owner, hit, Refer.Status.StatusBarrier);
	}

	public void OnBarriered()
	{
		End();
	}
}

/// <summary>The songs of the party lift its values by their kinds.</summary>
public class CharacterStatusOrchestraBuff : CharacterStatus
{
	public class Parameter
	{
		public float AtkUpRate;
		public float DefUpRate;
		public float SpeedUpRate;
		public float AtkSpeedUpRate;
		public float DamageCutRate;
	}

	public Parameter parameter = new Parameter();
	public bool IsAll;

	public void Setup(Character owner, AttackTable.HitData hit, bool partyFlag)
	{
		IsAll = partyFlag;
		SetupStatus(owner, hit, Refer.Status.OrchestraBuff);
		float rate = GetRate();
		switch ((Refer.Status)this.hit.effect)
		{
		case Refer.Status.OrchestraAtkBuff:
			parameter.AtkUpRate = rate;
			break;
		case Refer.Status.OrchestraDefBuff:
			parameter.DefUpRate = rate;
			break;
		case Refer.Status.OrchestraSpeedBuff:
			parameter.SpeedUpRate = rate;
			break;
		case Refer.Status.OrchestraAtkSpeedBuff:
			parameter.AtkSpeedUpRate = rate;
			break;
		case Refer.Status.OrchestraDamageCutBuff:
			parameter.DamageCutRate = rate;
			break;
		default:
			parameter.AtkUpRate = rate;
			parameter.DefUpRate = rate;
			break;
		}
	}

	/// <summary>While a player carries the buff the stage keeps its music; nothing changes otherwise.</summary>
	public static void CheckBGM(Player player)
	{
	}
}

/// <summary>The character takes another form: its values rise by the rate for each kind (0 attack, 1 defence, 2 hit, 3 speed).</summary>
public class CharacterStatusTransform : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Transform);
	}

	public float GetRate(int kind)
	{
		return kind == 0 || kind == 1 ? hit.Num0 / 100.0f : hit.Num1 / 100.0f;
	}
}

/// <summary>Rises again after a fatal hit, as often as the hit's Num0 says, with HpRate of the HP.</summary>
public class CharacterStatusResurrection : CharacterStatus
{
	public int ResurrectionCount;
	public float HpRate;

	public static int GetResurrectionCount(AttackTable.HitData hitData)
	{
		return Mathf.Max(1, hitData.Num0);
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Resurrection);
		ResurrectionCount = GetResurrectionCount(this.hit);
		HpRate = this.hit.Num1 > 0 ? this.hit.Num1 / 100.0f : 1.0f;
	}
}

/// <summary>Enemies lose sight of the character while it lasts.</summary>
public class CharacterStatusStealth : CharacterStatus
{
	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Stealth);
	}
}

/// <summary>Enemies aim at the character while it lasts.</summary>
public class CharacterStatusForceTarget : CharacterStatus
{
	public override bool IsBad()
	{
		return true;
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ForceTarget);
	}
}

/// <summary>The character carries a stage object: no running, no skills, no rolls while it does.</summary>
public class CharacterStatusCarrying : CharacterStatus
{
	public bool EnableCarrying = true;
	public bool FoceDamage;
	public bool FoceIdleMotion;
	public bool IsKeepCarry;
	public int ObjectId = -1;

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.Carrying, 0);
	}

	public void setCarryableObject(int objectId)
	{
		ObjectId = objectId;
	}

	/// <summary>The status taken off: the character lets the object go.</summary>
	void OnDestroy()
	{
		if (character != null)
		{
			character.LoseCarryableObject(ObjectId, FoceIdleMotion, FoceDamage);
		}
	}
}

/// <summary>A rule of the stage that forbids something while it stands; breaking it shows its effect.</summary>
public class CharacterStatusRule : CharacterStatus
{
	public int breakRuleEffectId;
	public bool hostFlag;

	protected void SetupRule(Character owner, AttackTable.HitData hit, Refer.Status id, int breakRuleEffectId, bool hostFlag)
	{
		this.breakRuleEffectId = breakRuleEffectId;
		this.hostFlag = hostFlag;
		SetupStatus(owner, hit, id, 0);
	}
}

public class CharacterStatusRuleNoSkill : CharacterStatusRule
{
	public void Setup(Character owner, AttackTable.HitData hit, int breakRuleEffectId, bool hostFlag)
	{
		SetupRule(owner, hit, Refer.Status.RuleNoSkill, breakRuleEffectId, hostFlag);
	}
}

public class CharacterStatusRuleNoRolling : CharacterStatusRule
{
	public void Setup(Character owner, AttackTable.HitData hit, int breakRuleEffectId, bool hostFlag)
	{
		SetupRule(owner, hit, Refer.Status.RuleNoRolling, breakRuleEffectId, hostFlag);
	}
}

public class CharacterStatusRuleNoRun : CharacterStatusRule
{
	public void Setup(Character owner, AttackTable.HitData hit, int breakRuleEffectId, bool hostFlag)
	{
		SetupRule(owner, hit, Refer.Status.RuleNoRun, breakRuleEffectId, hostFlag);
	}
}

/// <summary>No changing of characters; a change breaks it.</summary>
public class CharacterStatusRuleNoChange : CharacterStatusRule
{
	public bool isChanged;

	public void Setup(Character owner, AttackTable.HitData hit, int breakRuleEffectId, bool hostFlag)
	{
		SetupRule(owner, hit, Refer.Status.RuleNoChange, breakRuleEffectId, hostFlag);
	}

	public void setChanged()
	{
		isChanged = true;
	}
}

/// <summary>Clones of the character that repeat its attacks at AttackScale of their power.</summary>
public class CharacterStatusShadowClone : CharacterStatus
{
	public List<ShadowClone> ShadowClones = new List<ShadowClone>();

	public float AttackScale
	{
		get { return GetRate() > 0.0f ? GetRate() : 1.0f; }
	}

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShadowClone);
	}

	public bool IsCloneableSkillType(CharacterStateAction.SKILL_TYPE skillType)
	{
		return skillType != CharacterStateAction.SKILL_TYPE.NONE;
	}

	public void DestroyShadowClone(int bodyId)
	{
		ShadowClone clone = ShadowClones.Find(c => c != null && c.id == bodyId);
		if (clone != null)
		{
			ShadowClones.Remove(clone);
			Destroy(clone.gameObject);
		}
		if (ShadowClones.Count == 0)
		{
			End();
		}
	}

	public override void End()
	{
		foreach (ShadowClone clone in ShadowClones)
		{
			if (clone != null)
			{
				Destroy(clone.gameObject);
			}
		}
		ShadowClones.Clear();
		base.End();
	}
}

public class CharacterStatusShadowCloneFunnel : CharacterStatusShadowClone
{
	public new void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShadowCloneFunnel);
	}
}

public class CharacterStatusShadowCloneFunnelAuto : CharacterStatusShadowClone
{
	public new void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShadowCloneFunnelAuto);
	}
}

/// <summary>Mines that circle the character and burst on enemies.</summary>
public class CharacterStatusShadowCloneRound : CharacterStatusShadowClone
{
	public new void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShadowCloneRound);
	}

	public void DestroyMine(int bodyId, bool isBurst, bool isChase, bool isSync)
	{
		DestroyShadowClone(bodyId);
	}
}

public class CharacterStatusShadowCloneChase : CharacterStatusShadowCloneRound
{
	public new void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShadowCloneChase);
	}
}

/// <summary>A stand that fights beside the character with the attacks of an action skill (value).</summary>
public class CharacterStatusShadowCloneStand : CharacterStatus
{
	List<Coop_Model_ShadowCloneStandCrush> reservedPackets = new List<Coop_Model_ShadowCloneStandCrush>();

	public void Setup(Character owner, AttackTable.HitData hit)
	{
		SetupStatus(owner, hit, Refer.Status.ShadowCloneStand);
	}

	public int GetActionSkillId()
	{
		return hit.value;
	}

	/// <summary>The hit comes from one of the stand's attacks.</summary>
	public bool IsStandAttack(int attackId, int hitId)
	{
		ActionSkillTable.Data skill;
		if (!ActionSkillTable.Datas.TryGetValue(GetActionSkillId(), out skill))
		{
			return false;
		}
		return skill.attackIds.Contains(attackId);
	}

	public void ReservePacket(Coop_Model_ShadowCloneStandCrush model)
	{
		reservedPackets.Add(model);
	}
}
