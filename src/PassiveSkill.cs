using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A passive skill of a card, a weapon or an accessory: what its kind (type) raises, by num1 to
/// num6, as a flat value or a rate (ValueType). The player sums the passives of its unit
/// (Player.SetupPassiveSkill); kinds the game does not list here raise nothing.
/// </summary>
public class PassiveSkill
{
	/// <summary>The kinds of passive skills by their type number.</summary>
	public enum Kind
	{
		/// <summary>
		/// These values must equal the type numbers in the data, because the constructor casts type
		/// straight to this enum.
		/// </summary>
		None = 0,
		HpUp = 1,
		SpUp = 2,
		AtkUp = 3,
		DefUp = 4,
		HitUp = 5,
		HealUp = 6,
		AttackSpeedUp = 7,
		MoveSpeedUp = 8,
		DamageOff = 9,
		SpOff = 10,
		HpRegeneration = 11,
		BackAttackDamageUp = 12,
		Guard = 13,
		Pinch = 14,
		HpEnough = 15,
		KillGain = 16,
		KillBuff = 17,
		InstantDeath = 18,
		Penetrate = 19,
		ElementUp = 20,
	}

	public enum PenetrateType
	{
		NONE = 0,
		/// <summary>
		/// NONE and None are two names for 0, and ALWAYS continues from 1.
		/// </summary>
		None = NONE,
		ALWAYS,
		ONCRITICAL,
		ALWAYS_IGNORE_REGIST,
		ONCRITICAL_IGNORE_REGIST,
	}

	public class ChargeUpInfo
	{
		/// <summary>
		/// Stays -1 until a charge mode is set.
		/// </summary>
		public int chargeMode = -1;
		public float damageUpRate;
		public float sencerUpRate;
		public float actionSencerUpRate;

		/// <summary>
		/// Copies field by field, so later changes to source do not reach this object.
		/// </summary>
		public void Set(ChargeUpInfo source)
		{
			chargeMode = source.chargeMode;
			damageUpRate = source.damageUpRate;
			sencerUpRate = source.sencerUpRate;
			actionSencerUpRate = source.actionSencerUpRate;
		}
	}

	public class HpSpRatioUpParam
	{
		public bool IsSpRate;
		public bool IsRunShort;
		public float atkRate;
		public float defRate;
		public float hitRate;
		public float spdRate;
		public float atkSpdRate;
		public float actionSkillDamageRate;
	}

	public class ActionSkillCategoryBuff
	{
		public float atkUpRate;
		public float elementAtkUpRate;
	}

	public class BadStatusKillerParam
	{
		public bool IsActive;
		public int TargetStatus;
		public float Ratio;
	}

	public class MultiBadStatusKillerParam
	{
		public bool IsActive;
		public List<int> TargetStatuses = new List<int>();
		public float Ratio;
	}

	public class CounterTimeUp
	{
		public int actionId;
		public float justTouchTimeUpRate;
		public float justDodgeColliderSizeUpRate;
	}

	public class KillBuff
	{
		public int buffLimitCount;
		public float atkUpRate;
		public float defUpRate;
		public float hitUpRate;
		public float atkUpValue;
		public float defUpValue;
		public float hitUpValue;
		public float atkSpeedUpRate;
		public float moveSpeedUpRate;
	}

	public class KillSpecialBuff
	{
		public int buffLimitCount;
		public float damageCutRate;
		public float healUpRate;
		public float actionSkillDamageRate;
		public float actionSkillRate;
		public float spOffRate;
	}

	public class KillElementParam
	{
		public int buffLimitCount;
		public float[] ElementNormalUpRateArray = new float[6];
		public float[] ElementActionSkillUpRateArray = new float[6];
	}

	public int Id;
	public string Name;
	public string Desc;
	public int Type;
	public int[] Nums = new int[6];
	public int ValueType;

	public int CounterSPRUpActionId = -1;
	public PenetrateType penetrateType = PenetrateType.NONE;
	public ChargeUpInfo ChargeUp;
	public CounterTimeUp counterTimeUp = new CounterTimeUp();
	public HpSpRatioUpParam OnHpSpRatioUp = new HpSpRatioUpParam();
	public KillBuff OnKillBuff;
	public KillSpecialBuff OnKillSpecialBuff;
	public KillElementParam OnKillElementParam;
	public BadStatusKillerParam BadStatusKiller;
	public MultiBadStatusKillerParam MultiBadStatusKiller;
	public CounterBuffParam.Param counterBuffParam;
	public ParameterUpBuffNumBoost.Param parameterUpBuffNumBoostParam;
	public string ConditionRegenDescription;
	public int statusSkillUp = -1;
	public float statusSKillUpRate;
	public Refer.Status StatusAilmentUpTarget;
	public Refer.Status StatusAilmentDownTarget;
	/// <summary>
	/// Every element array holds six entries, and ElementUp checks num1 against this length.
	/// </summary>
	public float[] ElementUpRateArray = new float[6];
	public int[] ElementUpFixedArray = new int[6];
	public float[] ElementActionSkillUpRateArray = new float[6];
	public int[] ElementActionSkillUpFixedArray = new int[6];
	public float[] ElementNormalUpRateArray = new float[6];
	public int[] ElementNormalUpFixedArray = new int[6];
	public int TribeGroupUpHp;
	public int TribeGroupUpSp;
	public int TribeGroupUpAtk;
	public int TribeGroupUpDef;
	public int TribeGroupUpHit;
	public int JobGroupUpHp;
	public int JobGroupUpSp;
	public int JobGroupUpAtk;
	public int JobGroupUpDef;
	public int JobGroupUpHit;
	public int StatusAilmentUpAttack;
	public int StatusAilmentUpDef;
	public int StatusAilmentUpHit;
	public int StatusAilmentUpAtkSpeed;
	public int StatusAilmentUpMoveSpeed;
	public int StatusAilmentDownAttack;
	public int StatusAilmentDownDef;
	public int StatusAilmentDownHit;
	/// <summary>
	/// One buff per action skill category, sized by the enum's count. The constructor fills every
	/// slot.
	/// </summary>
	ActionSkillCategoryBuff[] actionSkillCategoryBuffs = new ActionSkillCategoryBuff[System.Enum.GetValues(typeof(Refer.ActionSkillCategory)).Length];

	public float ActionSkillBuffRate;
	public float AtkUpRate;
	public float AtkUpValue;
	public float AttackSpeedUp;
	public float AttackSprMaxUpValue;
	public float AttackSprUpValue;
	public float BackAttackDamageUpRate;
	public float BackAttackDamageUpValue;
	public float BuffBoostRate;
	public float BuffTimeUpRate;
	public float BuffTimeUpValue;
	public float CounterAttackDamageUpRate;
	public float CounterAttackElementUpRate;
	public float CounterRate;
	public float CounterSPRUpValue;
	public float CounterSpRecoverValue;
	public float DamageOffRate;
	public float DamageOffWhileFlyingRate;
	public float DefUpRate;
	public float DefUpValue;
	public int EPCTActionSkillUp;
	public int EPCTAttackSpeedUp;
	public int EPCTDamageCut;
	public int EPCTMoveSpeedUp;
	public int EPCTSpCut;
	public int EPCTType;
	public bool EnableSpreadBuff;
	public float EnoughHpRate;
	public float EnoughStatusBoostRate;
	public float GuardRate;
	public float HPKillGainRate;
	public float HPKillGainValue;
	public bool HasCounterBuff;
	public bool HasEffectPerCharacterType;
	public bool HasGuard;
	public bool HasHpEnough;
	public bool HasHpSpRatioUp;
	public bool HasInstantDeath;
	public bool HasJobGroupUp;
	public bool HasKillBuff;
	public bool HasKillElementParam;
	public bool HasKillGain;
	public bool HasKillSpecialBuff;
	public bool HasLoneWolfUp;
	public bool HasMultiHpEnough;
	public bool HasMultiPinch;
	public bool HasMultiSpEnough;
	public bool HasMultiSpPinch;
	public bool HasParameterUpBuffNumBoost;
	public bool HasParameterUpWithChara;
	public bool HasPatience;
	public bool HasPinch;
	public bool HasRaceKiller;
	public bool HasReduceChargeTime;
	public bool HasStatusAilmentDown;
	public bool HasStatusAilmentUp;
	public bool HasTribeGroupUp;
	public float HateAddRate;
	public float HateAddValue;
	public float HealUpRate;
	public float HealUpValue;
	public float HitUpRate;
	public float HitUpValue;
	public float HpAbsorptionRate;
	public float HpRegenerationRate;
	public int HpRegenerationValue;
	public float HpUpRate;
	public float HpUpValue;
	public float InstantDeathRate;
	public bool IsBurningInvalid;
	public bool IsChocolateCoveredInvalid;
	public bool IsConfusionInvalid;
	public bool IsConversionInvalid;
	public bool IsDarkInvalid;
	public bool IsFireInvalid;
	public bool IsFreezeInvalid;
	public bool IsPoisonInvalid;
	public bool IsPreventStatusAilments;
	public bool IsShockInvalid;
	public bool IsSkillBanInvalid;
	public bool IsSlowInvalid;
	public bool IsSpPoisonInvalid;
	public bool IsStunInvalid;
	public bool IsThunderInvalid;
	public bool IsWaterInvalid;
	public float JustGuardHpRecoverRate;
	public float JustGuardSpRecoverRate;
	public float LoneWolfUpAtk;
	public float LoneWolfUpDef;
	public float LoneWolfUpHit;
	public float LoneWolfUpHp;
	public float LoneWolfUpSp;
	public float MoveSpeedUp;
	public float MultiEnoughAtkBoostRate;
	public float MultiEnoughAtkSpeedBoostRate;
	public float MultiEnoughDefBoostRate;
	public float MultiEnoughHitBoostRate;
	public float MultiEnoughHpRate;
	public float MultiEnoughMoveSpeedBoostRate;
	public float MultiEnoughSpBoostRate;
	public float MultiEnoughSpRate;
	public float MultiEnoughStatusBoostRate;
	public float MultiPinchAtkBoostRate;
	public float MultiPinchAtkSpeedBoostRate;
	public float MultiPinchDefBoostRate;
	public float MultiPinchHitBoostRate;
	public float MultiPinchHpRate;
	public float MultiPinchMoveSpeedBoostRate;
	public float MultiPinchSpBoostRate;
	public float MultiPinchSpRate;
	public float MultiPinchStatusBoostRate;
	public float MultiSpEnoughActionBoostRate;
	public float MultiSpEnoughAttackBoostRate;
	public float MultiSpPinchActionBoostRate;
	public float MultiSpPinchAttackBoostRate;
	public float OrchestraBuffBoostRate;
	public float ParameterUpWithCharaAtk;
	public float ParameterUpWithCharaAtkSpd;
	public float ParameterUpWithCharaDef;
	public float ParameterUpWithCharaHit;
	public int ParameterUpWithCharaID1;
	public int ParameterUpWithCharaID2;
	public float PatienceRate;
	public float PinchHpRate;
	public float PinchStatusBoostRate;
	public int RaceKillerGroupId;
	public float SPKillGainRate;
	public float SPKillGainValue;
	public float SensorUpRate;
	public float SensorUpValue;
	public float ShieldSPRUpValue;
	public float ShieldUpRate;
	public float ShieldUpValue;
	public float SpDistributeRate;
	public float SpLeakRate;
	public float SpOffRate;
	public float SpUpRate;
	public float SpUpValue;
	public int TribeGroupUpTribe;
	public float reduceChargeTimeRate;

	public PassiveSkill(int id, string name, string desc, int type, int num1, int num2, int num3, int num4, int num5, int num6, int dtype)
	{
		Id = id;
		Name = name;
		Desc = desc;
		Type = type;
		// Keeps all six raw numbers, while Apply reads only num1 to num3.
		Nums = new int[] { num1, num2, num3, num4, num5, num6 };
		ValueType = dtype;
		// Filled here so GetActionSkillCategoryBuffArray never hands out a null entry.
		for (int i = 0; i < actionSkillCategoryBuffs.Length; ++i)
		{
			actionSkillCategoryBuffs[i] = new ActionSkillCategoryBuff();
		}
		// Must run after ValueType is set, because Apply reads it to choose rate or flat value.
		// Kinds outside the switch leave every field at its default.
		Apply((Kind)type, num1, num2, num3);
	}

	/// <summary>A value of the kind's first number: a rate in percent, or a flat value.</summary>
	void Apply(Kind kind, int num1, int num2, int num3)
	{
		bool isRate = ValueType == (int)Refer.ValueType.Rate;
		// Percent to fraction: a num1 of 25 gives 0.25.
		float rate = num1 / 100.0f;
		switch (kind)
		{
		case Kind.HpUp: if (isRate) HpUpRate = rate; else HpUpValue = num1; break;
		case Kind.SpUp: if (isRate) SpUpRate = rate; else SpUpValue = num1; break;
		case Kind.AtkUp: if (isRate) AtkUpRate = rate; else AtkUpValue = num1; break;
		case Kind.DefUp: if (isRate) DefUpRate = rate; else DefUpValue = num1; break;
		case Kind.HitUp: if (isRate) HitUpRate = rate; else HitUpValue = num1; break;
		case Kind.HealUp: if (isRate) HealUpRate = rate; else HealUpValue = num1; break;
		// Attack speed, move speed, damage cut and SP cut always take num1 as a rate, whatever
		// ValueType says.
		case Kind.AttackSpeedUp: AttackSpeedUp = rate; break;
		case Kind.MoveSpeedUp: MoveSpeedUp = rate; break;
		case Kind.DamageOff: DamageOffRate = rate; break;
		case Kind.SpOff: SpOffRate = rate; break;
		// num1 is a flat amount and num2 a percent: 50 and 10 give 50 and 0.1.
		case Kind.HpRegeneration: HpRegenerationValue = num1; HpRegenerationRate = num2 / 100.0f; break;
		case Kind.BackAttackDamageUp: if (isRate) BackAttackDamageUpRate = rate; else BackAttackDamageUpValue = num1; break;
		case Kind.Guard: HasGuard = true; GuardRate = rate; break;
		// num1 goes to PinchHpRate and num2 to PinchStatusBoostRate, both divided by 100: 30 and
		// 20 give 0.3 and 0.2.
		case Kind.Pinch: HasPinch = true; PinchHpRate = rate; PinchStatusBoostRate = num2 / 100.0f; break;
		case Kind.HpEnough: HasHpEnough = true; EnoughHpRate = rate; EnoughStatusBoostRate = num2 / 100.0f; break;
		// The HP gain is a rate taken from num1, and the SP gain is a flat num2.
		case Kind.KillGain: HasKillGain = true; HPKillGainRate = rate; SPKillGainValue = num2; break;
		case Kind.KillBuff:
			HasKillBuff = true;
			OnKillBuff = new KillBuff();
			// This is the only kind that reads num3.
			OnKillBuff.buffLimitCount = num3;
			OnKillBuff.atkUpRate = rate;
			OnKillBuff.defUpRate = num2 / 100.0f;
			break;
		case Kind.InstantDeath: HasInstantDeath = true; InstantDeathRate = rate; break;
		// num1 is the PenetrateType number itself: 2 means ONCRITICAL. A number past the listed
		// ones becomes an unnamed value.
		case Kind.Penetrate: penetrateType = (PenetrateType)num1; break;
		case Kind.ElementUp:
			// num1 picks element slot 0 to 5, and any other value sets nothing. num2 is the
			// amount, a percent when ValueType is Rate: 3 and 15 give ElementUpRateArray[3] =
			// 0.15.
			if (num1 >= 0 && num1 < ElementUpRateArray.Length)
			{
				if (isRate) ElementUpRateArray[num1] = num2 / 100.0f; else ElementUpFixedArray[num1] = num2;
			}
			break;
		}
	}

	/// <summary>
	/// Returns the array itself, so changes made by callers reach this skill's buffs.
	/// </summary>
	public ActionSkillCategoryBuff[] GetActionSkillCategoryBuffArray()
	{
		return actionSkillCategoryBuffs;
	}
}
