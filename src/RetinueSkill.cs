/*
 * Computes passive skill values for a retinue card from one database skill record. The constructor
 * turns up to four property slots of the record into sub-skills, then sorts the
 * condition-triggered ones into four ConditionBuff holders (HP, SP, combo, chance). Stat
 * properties sum the unconditional sub-skills of one category on every read. Each sub-skill's rate
 * grows with a skill level of 0–10, derived from the owner card's level of 1–100. The same level
 * drives the display text and the next upgrade threshold.
 */
using System.Collections.Generic;

/** 從者技能資訊 */
public class RetinueSkill
{
	/// <summary>
	/// Database rates are stored in ten-thousandths: a stored 2500 becomes 0.25.
	/// </summary>
	private const float PERCENT_BASE = 10000f; // 萬分比基數
	/// <summary>
	/// Matches the four prop/value slot groups in the skill record, which SetupSubSkills reads one
	/// by one.
	/// </summary>
	private const int MAX_MIXED_SKILL = 4; // 最大混合技能數

	// 技能資訊 from DB
	public RetinueSkillInfo mSkillInfo;

	/** 所屬者 */
	protected CardModel.Param owner;
	/** 子技能資料數量 */
	private int mSubSkillCount = 0;
	/** 子技能 */
	private List<SubRetinueSkill> mSubSkills = new List<SubRetinueSkill>(MAX_MIXED_SKILL);

	// 常駐技能
	// ========
	public float GoldUpRate { get { return 0f; } }
	/// <summary>
	/// These return a constant 0 and read no sub-skill, whatever the record holds.
	/// </summary>
	public float SoulUpRate { get { return 0f; } }
	public float AgiUpRate { get { return 0f; } }

	// 被動技能 - 模式成長
	/** 血量提昇 */
	public float HpUpRate { get { return GetSkillGain(Refer.RetinueSkillCategory.HpUp); } }
	/** SP提昇 */
	public float SpUpRate { get { return GetSkillGain(Refer.RetinueSkillCategory.SpUp); } }
	/** 攻擊力提昇 */
	public float AtkUpRate { get { return GetSkillGain(Refer.RetinueSkillCategory.AtkUp); } }
	/** 防禦力提昇 */
	public float DefUpRate { get { return GetSkillGain(Refer.RetinueSkillCategory.DefUp); } }
	/** 命中精度提升 */
	public float HitUpRate { get { return GetSkillGain(Refer.RetinueSkillCategory.HitUp); } }
	/** 回復效果提昇 */
	public float HealUpRate { get { return GetSkillGain(Refer.RetinueSkillCategory.HealUp); } }


	// 被動技能 - 戰鬥成長
	/** 物理傷害提昇 */
	public float DamageUp { get { return GetSkillGain(Refer.RetinueSkillCategory.DamageUp); } }
	/** 物理傷害減輕 */
	public float DamageTakenDownRate { get { return GetSkillGain(Refer.RetinueSkillCategory.DamageTakenDown); } }
	/** HP吸收提昇 */
	public float HpAbsorptionRate { get { return GetSkillGain(Refer.RetinueSkillCategory.Absorption); } }
	/** 反擊技能提昇 */
	public float CounterRate { get { return GetSkillGain(Refer.RetinueSkillCategory.Counter); } }
	/** SP消耗減少 */
	public float SpCostOffRate { get { return GetSkillGain(Refer.RetinueSkillCategory.SpCostOff); } }
	/** 攻擊技能強化 */
	public float AttackSkillBuffRate { get { return GetSkillGain(Refer.RetinueSkillCategory.AttackSkillBuff); } }
	/** 火屬性傷害減少 */
	public float FireBlockRate { get { return GetSkillGain(Refer.RetinueSkillCategory.FireBlock); } }
	/** 水屬性傷害減少 */
	public float WaterBlockRate { get { return GetSkillGain(Refer.RetinueSkillCategory.WaterBlock); } }
	/** 雷屬性傷害減少 */
	public float ThunderBlockRate { get { return GetSkillGain(Refer.RetinueSkillCategory.ThunderBlock); } }

	// 被動技能 - 特殊效果
	/** 能否重生 */
	public bool HasPatience { get { return ( PatienceRate > 0f ); } }
	/** 重生時的HP比率 */
	public float PatienceRate { get { return GetSkillGain(Refer.RetinueSkillCategory.Patience); } }
	/** 持續回復HP比率 */
	public float HpRegenerationRate { get { return GetSkillGain(Refer.RetinueSkillCategory.Regeneration); } }

	// 條件發動類技能
	private ConditionBuff mHpConditionBuff;
	/** HP條件發動Buff */
	public ConditionBuff HpConditionBuff {
		get {
			// The holder is built on first read, so this getter never returns null. With a null
			// record the constructor returns early, and the holder is then empty and never filled.
			if ( mHpConditionBuff == null ) mHpConditionBuff = new ConditionBuff(Refer.BuffCondition.HP);
			return mHpConditionBuff;
		}
	}

	private ConditionBuff mSpConditionBuff;
	/** SP條件發動Buff */
	public ConditionBuff SpConditionBuff {
		get {
			if ( mSpConditionBuff == null ) mSpConditionBuff = new ConditionBuff(Refer.BuffCondition.SP);
			return mSpConditionBuff;
		}
	}

	private ConditionBuff mComboConditionBuff;
	/** 連續攻擊條件發動Buff */
	public ConditionBuff ComboConditionBuff {
		get {
			if ( mComboConditionBuff == null ) mComboConditionBuff = new ConditionBuff(Refer.BuffCondition.Combo);
			return mComboConditionBuff;
		}
	}

	private ConditionBuff mChanceConditionBuff;
	/** 發動機會條件發動Buff */
	public ConditionBuff ChanceConditionBuff {
		get {
			if ( mChanceConditionBuff == null ) mChanceConditionBuff = new ConditionBuff(Refer.BuffCondition.Chance);
			return mChanceConditionBuff;
		}
	}

	/** 建構 */
	public RetinueSkill(RetinueSkillInfo skillInfo, CardModel.Param owner)
	{
		this.owner = owner;
		this.mSkillInfo = skillInfo;

		// With a null record there are no sub-skills: every gain reads 0, and IsSkillEfficient and
		// IsValidWeaponType return false. GetLv still works because it reads only the owner.
		if ( mSkillInfo == null ) return;

		SetupSubSkills();
		// The count must be cached before the condition buffs are set up. SetupConditionBuff,
		// GetSkillGain and GetBlockGain loop up to it, and with the initial 0 they would find
		// nothing.
		mSubSkillCount = mSubSkills.Count;
		SetupConditionBuff(HpConditionBuff);
		SetupConditionBuff(SpConditionBuff);
		SetupConditionBuff(ComboConditionBuff);
		SetupConditionBuff(ChanceConditionBuff);
	}

	/** 建立子技能 */
	private void SetupSubSkills()
	{
		SetupSubSkill(mSkillInfo.prop1, mSkillInfo.valueType1, mSkillInfo.iniValue1, mSkillInfo.parama1, mSkillInfo.paramb1, mSkillInfo.paramc1, mSkillInfo.paramd1);
		SetupSubSkill(mSkillInfo.prop2, mSkillInfo.valueType2, mSkillInfo.iniValue2, mSkillInfo.parama2, mSkillInfo.paramb2, mSkillInfo.paramc2, mSkillInfo.paramd2);
		SetupSubSkill(mSkillInfo.prop3, mSkillInfo.valueType3, mSkillInfo.iniValue3, mSkillInfo.parama3, mSkillInfo.paramb3, mSkillInfo.paramc3, mSkillInfo.paramd3);
		SetupSubSkill(mSkillInfo.prop4, mSkillInfo.valueType4, mSkillInfo.iniValue4, mSkillInfo.parama4, mSkillInfo.paramb4, mSkillInfo.paramc4, mSkillInfo.paramd4);
	}
	private void SetupSubSkill(int propId, int valueType, int iniValue, int num1, int num2, int num3, int num4)
	{
		// Skips slots whose id is not a defined category, so a record yields between zero and four
		// sub-skills. valueType is passed on, but SubRetinueSkill does not store it.
		if ( !System.Enum.IsDefined(typeof(Refer.RetinueSkillCategory), propId) ) return;
		mSubSkills.Add(new SubRetinueSkill(propId, valueType, iniValue, num1, num2, num3, num4));
	}

	/** 查詢 指定技能類型 的總提昇比率 */
	private float GetSkillGain(Refer.RetinueSkillCategory category)
	{
		var rRate = 0f;
		for ( var i = 0; i < mSubSkillCount; i++ ) {
			var data = mSubSkills[i];
			// Skips condition-triggered sub-skills (num2 not -1); their values live in the
			// ConditionBuff holders instead.
			if ( !category.Equals(data.sCategory) || data.IsConditionBuff ) continue;
			rRate += GetRateUp(data); //計算技能補正值
		}
		// The sum is rounded up to four decimals by FormatFloat, unlike GetBlockGain, which
		// returns its sum unrounded.
		return FormatFloat(rRate);
	}

	/** 算出子技能的 技能提昇比率 */
	private float GetRateUp(SubRetinueSkill subSkill)
	{
		// Worked example with iniValue 2000 and num1 10000: at skill level 2 the result is (0.2 +
		// 2*0.8/10) * 1.0 = 0.36. At skill level 10 the base reaches 1, so the full num1/10000
		// applies.
		var rateBase = subSkill.sParams[0] / PERCENT_BASE;
		var rateLv = subSkill.sParams[1] / PERCENT_BASE;
		return ( rateBase + GetLv() * ( 1f - rateBase ) / 10f ) * rateLv;
	}

	/** 查詢 無效化指定技能類型 */
	public bool IsDebuffInValid(Refer.RetinueSkillCategory category)
	{
		foreach ( var skill in mSubSkills ) {
			if ( skill == null || !skill.IsDebuffBlock(category) ) continue;
			// A block sub-skill with num1 equal to 0 gives unconditional invalidation. A matching
			// sub-skill with any other num1 does not make this return true.
			if ( skill.sParams[1] == 0 ) return true; // num1=抵消回數
		}
		return false;
	}

	/** 查詢 指定技能類型 的總阻擋比率 */
	public float GetBlockGain(Refer.RetinueSkillCategory category)
	{
		var rRate = 0f;
		for ( var i = 0; i < mSubSkillCount; i++ ) {
			var data = mSubSkills[i];
			if ( !category.Equals(data.sCategory) || data.IsConditionBuff ) continue;
			rRate += GetBlockUp(data); //計算技能補正值
		}
		return rRate;
	}

	/** 算出子技能的 技能阻擋比率 */
	private float GetBlockUp(SubRetinueSkill subSkill)
	{
		var rateBase = subSkill.sParams[0] / PERCENT_BASE;
		// Unlike GetRateUp, num1 is used as a raw multiplier. With iniValue 5000 and num1 3 at
		// skill level 0, the result is 0.5 * 3 = 1.5.
		var rateLv = (float)subSkill.sParams[1];
		return ( rateBase + GetLv() * ( 1f - rateBase ) / 10f ) * rateLv;
	}

    /** 取得 當前等級 (等級/10) */
	public int GetLv() { return owner.level != 100 ? (owner.level - 1) / 10 : 10; }

	/** 取得 當前等級的顯示文字 */
	public string GetLvString()
	{
		// GetLv maps card levels 1–10 to 0, 11–20 to 1, and so on up to 91–99 to 9; only level 100
		// gives 10. IsSkillEfficient is false for a null record or when prop1 is 99.
		var skillLv = GetLv();
		if ( !IsSkillEfficient() ) return "- -";
		// The display is 1-based: skill level 0 shows "1", level 9 shows "10", level 10 shows
		// "Max".
		return ( skillLv == 10 ) ? "Max" : string.Format("{0}", GetLv() + 1);
	}

	/** 取得 技能是否可以升等 */
	public bool CanSkillUp() { return owner.level < 100; }
	/** 取得 技能下次可提昇等級 */
	public int GetNextSkillUpLevel()
	{
		// Skill level 0 (card level 1–10) gives 11, and level 8 gives 91. Level 9 gives 101 and
		// level 10 gives 111, and both are capped to 100.
		var nextLevel = ( GetLv() + 1 ) * 10 + 1;
		return ( nextLevel < 100 ) ? nextLevel : 100;
	}

	/** 初始化條件發動用Buff */
	void SetupConditionBuff(ConditionBuff conditionBuff)
	{
		// Clears any existing entries first, so the holder ends up with only this record's
		// entries.
		conditionBuff.ClearData();
		for ( var i = 0; i < mSubSkillCount; i++ ) {
			var data = mSubSkills[i];
			// Only condition sub-skills whose num2 equals this holder's condition enum value are
			// added.
			if ( !data.IsConditionBuff || data.sParams[2] != (int)conditionBuff.condition ) continue;  // num2=條件
			SetupConditionRateUp(conditionBuff, data);
		}
	}

	/** 設定條件發動用Buff提昇比率 */
	void SetupConditionRateUp(ConditionBuff buff, SubRetinueSkill skill)
	{
		var data = new ConditionBuff.BuffData(buff);
		// The value is computed once, with the owner's level at construction time. The stat
		// properties instead call GetRateUp on every read, so they follow later level changes.
		data.value			= GetRateUp(skill);
		data.condition		= skill.sParams[3];
		// Converts num4 from ten-thousandths, so a stored 3000 becomes a threshold of 0.3.
		data.thresholdRate	= skill.sParams[4] / PERCENT_BASE;
		data.category		= skill.sCategory;
		buff.datas.Add(data);
	}

	/** 格式化浮點數 */
	private float FormatFloat(float value)
	{
		// Zero and negative values pass through unchanged. Positive values round up to four
		// decimals: 0.12341 becomes 1234.1, ceils to 1235, and returns 0.1235.
		if ( value <= 0 ) return value;
		value = UnityEngine.Mathf.CeilToInt(value * PERCENT_BASE);
		value /= PERCENT_BASE;
		return value;
	}

	/** 查詢武器類型是否屬於技能對象之一 */
	public bool IsValidWeaponType(Refer.WeaponType type)
	{
		var rTarget = Refer.RetinueSkillTargetType.None;
		// Weapon types not listed here leave the target as None.
		switch ( type ) {
		case Refer.WeaponType.Axe:		rTarget = Refer.RetinueSkillTargetType.Axeman; break;
		case Refer.WeaponType.Bow:		rTarget = Refer.RetinueSkillTargetType.Archer; break;
		case Refer.WeaponType.Glove:	rTarget = Refer.RetinueSkillTargetType.Boxer; break;
		case Refer.WeaponType.Rod:		rTarget = Refer.RetinueSkillTargetType.Sorcerer; break;
		case Refer.WeaponType.Spear:	rTarget = Refer.RetinueSkillTargetType.Spearman; break;
		case Refer.WeaponType.Sword:	rTarget = Refer.RetinueSkillTargetType.Swordsman; break;
		case Refer.WeaponType.DoubleSword:		rTarget = Refer.RetinueSkillTargetType.DoubleSwordsman; break;
		case Refer.WeaponType.RiderLance:	rTarget = Refer.RetinueSkillTargetType.RiderLance; break;
		}
		var bit = (int)rTarget;
		// The record's weaponType is used as a bit mask of target types; a weapon counts as valid
		// when its target bit is set in the mask.
		return ( mSkillInfo != null && ( bit & mSkillInfo.weaponType ) > 0 );
	}

	/** 技能是否有效 */
	public bool IsSkillEfficient() { return ( mSkillInfo == null || mSkillInfo.prop1 == 99 ) ? false : true; }

	/** 子技能 資料 */
	public class SubRetinueSkill
	{
		/** 技能類型 */
		public Refer.RetinueSkillCategory sCategory;
		/** 技能用參數 from DB */
		public int[] sParams = new int[5]; // iniValue, num1, num2, num3, num4

		/** 建構 */
		public SubRetinueSkill(int propId, int valueType, int iniValue, int num1,
                                     int num2, int num3, int num4)
		{
			// The id is cast directly; SetupSubSkill has already checked that it is a defined
			// category.
			sCategory = (Refer.RetinueSkillCategory)propId;
			sParams[0] = iniValue;	// 技能迭代參數
			sParams[1] = num1;		// 計算方式
			// A num2 of -1 marks an unconditional sub-skill. Any other value is a condition id,
			// which SetupConditionBuff matches against each holder.
			sParams[2] = num2;		// 條件
			sParams[3] = num3;		// 條件發動
			sParams[4] = num4;		// threshold

		}

		/** 條件發動 */
		public bool IsConditionBuff { get { return ( sParams[2] != -1 ); } }

		/** 查詢 Debuff無效化 */
		public bool IsDebuffBlock(Refer.RetinueSkillCategory category) {
			// Returns true only when the queried category is one of the seven debuff-block
			// categories and equals this sub-skill's own category.
			switch ( category ) {
			case Refer.RetinueSkillCategory.FlameDebuffBlock:
			case Refer.RetinueSkillCategory.SlowDeBuffBlock:
			case Refer.RetinueSkillCategory.ShockDebuffBlock:
			case Refer.RetinueSkillCategory.PoisionDebuffBlock:
			case Refer.RetinueSkillCategory.DarkDebuffBlock:
			case Refer.RetinueSkillCategory.FreezeDebuffBlock:
			case Refer.RetinueSkillCategory.StunDebuffBlock:
				return sCategory.Equals(category);
			default:
				return false;
			}
		}
	}
}
