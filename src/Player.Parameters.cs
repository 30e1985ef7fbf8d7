using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
	public override int GetNormalAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			int num = 100;
			CharacterStatusChangeNormalAttack characterStatusChangeNormalAttack = GetStatus(Refer.Status.ChangeNormalAttack) as CharacterStatusChangeNormalAttack;
			CharacterStatusTransform characterStatusTransform = GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
			// Precedence runs from changed normal attack, to transform, to the rod special action,
			// to the default base of 100.
			if (characterStatusChangeNormalAttack != null)
			{
				num = characterStatusChangeNormalAttack.NormalAttackActionBaseNo;
			}
			else if (characterStatusTransform != null)
			{
				num = 160;
			}
			else if (EquipWeapon.type == Refer.WeaponType.Rod && Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction)
			{
				num = 130;
			}
			// The skill id is the weapon type times 10000, plus a base number, plus the index. For
			// example, a type of 3 with the default base of 100 and index 2 gives 30102.
			return (int)EquipWeapon.type * 10000 + num + index;
		}
		return base.GetNormalAttackSkillId(index);
	}

	public override int GetSpecialAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			return (int)EquipWeapon.type * 10000 + 190 + index;
		}
		// With no weapon, this falls back to the base normal attack id, not a special one.
		return base.GetNormalAttackSkillId(index);
	}

	public bool IsJustDodgeAttack(int skillId)
	{
		// This indexes justDodgeSkillIds by weapon type, so with no EquipWeapon it returns
		// false.
		return EquipWeapon != null && skillId == justDodgeSkillIds[(int)EquipWeapon.type];
	}

	public void SetChargeAttackMode(bool isEnable, int mode = 0, bool isSync = true)
	{
		if (!isEnable)
		{
			chargeMode = -1;
			DeleteChargeEffect();
		}
		else
		{
			chargeMode = mode;
			PlayMotionIdleCharge();
			CreateChargeEffect(mode);
		}
		bool flag = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		// Setting isSync to false stops the change being re-broadcast, for example when the change
		// came from a received packet.
		if (flag && isSync)
		{
			Coop_Model_Charge senddata = new Coop_Model_Charge
			{
				isEnable = isEnable,
				mode = mode,
				dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this)
			};
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(senddata);
		}
	}

	private void CreateChargeEffect(int mode)
	{
		PlayEffect(EffectManager.Effect.Charge, base.name, Vector3.zero);
		// Any previous charge effect is destroyed first, so only one charge effect ever exists at
		// a time.
		if (null != m_ChargeEffect)
		{
			Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
			m_ChargeEffect = null;
		}
		SoundManager.SE sE = SoundManager.SE.se_as_00050180_0;
		EffectManager.Effect key = EffectManager.Effect.ChargePhase0;
		if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Sword)
		{
			sE = SoundManager.SE.se_as_00010180_0;
			key = EffectManager.Effect.ChargePhase2;
		}
		else if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Glove)
		{
			sE = SoundManager.SE.se_as_00020180_0;
			key = EffectManager.Effect.ChargePhase0;
		}
		else if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Rod)
		{
			sE = SoundManager.SE.se_as_00060180_0;
			key = EffectManager.Effect.ChargePhase2;
		}
		else
		{
			// The charge mode picks the sound and effect only for weapons not listed above. Modes
			// other than 1 and 2 keep the phase 0 defaults.
			int num = mode;
			if (num != 1)
			{
				if (num == 2)
				{
					sE = SoundManager.SE.se_as_00050180_2;
					key = EffectManager.Effect.ChargePhase2;
				}
			}
			else
			{
				sE = SoundManager.SE.se_as_00050180_1;
				key = EffectManager.Effect.ChargePhase1;
			}
		}
		Singleton<SoundManager>.I.Play(sE, false, 0f);
		m_ChargeEffect = Singleton<EffectManager>.I.Create(key, myTransform);
		m_ChargeEffect.Parent = myTransform;
		m_ChargeEffect.LocalPosition = Vector3.zero;
		m_ChargeEffect.isDependRotation = false;
	}

	private void DeleteChargeEffect()
	{
		if (null != m_ChargeEffect)
		{
			Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
			m_ChargeEffect = null;
		}
		StopEffect(EffectManager.Effect.Charge);
	}

	private void ProvocationSingle()
	{
		if (TargetObject == null)
		{
			return;
		}
		Character target = TargetObject as Character;
		if (target == null)
		{
			return;
		}
		target.AddHate(this, 100f, 0f);
		Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, target.statusTransform);
	}

	private void ProvocationArea()
	{
		if (effectArea == null)
		{
			return;
		}
		List<Character> charactersInside = effectArea.GetCharactersInside(effectArea.FilterOwner);
		foreach (Character item in charactersInside)
		{
			item.AddHate(this, 100f, 0f);
			Singleton<EffectManager>.I.Create(EffectManager.Effect.Provocation, item.statusTransform);
		}
		// The area is erased and cleared after one use, so every taunt needs a new area.
		EraseAngleArea(effectArea, 0.5f);
		effectArea = null;
	}

	private void UpdateCounter()
	{
		// A counterTime of zero or less means no counter is active. When the timer expires, the
		// counter effect is removed and the player returns to idle.
		if (!(counterTime > 0f))
		{
			return;
		}
		counterTime -= Singleton<TimeManager>.I.DeltaTime3D;
		if (counterTime <= 0f)
		{
			if (counterEffect != null)
			{
				Singleton<EffectManager>.I.Destroy(counterEffect, true);
				counterEffect = null;
			}
			Idle();
			counterTime = 0f;
		}
	}

	private void UpdateNonTargetingTimer()
	{
		if (TargetObject != null)
		{
			NonTargetingTimer = 0f;
		}
		else if (Singleton<StageManager>.IsValid())
		{
			// The timer only counts while stage input is enabled. Otherwise it resets, so
			// cutscenes and menus never add to it.
			if (Singleton<StageManager>.I.IsUserControlable())
			{
				NonTargetingTimer += Singleton<TimeManager>.I.DeltaTime3D;
			}
			else
			{
				NonTargetingTimer = 0f;
			}
		}
	}

	/// <summary>
	/// Stats are rebuilt from base values each call. Rates start at 1 plus the stored up rate, and
	/// every buff, passive and ailment adds to or subtracts from these sums.
	/// </summary>
	protected override void UpdateParameter()
	{
		InGameLeaderSkill inGameLeaderSkill = null;
		if (Singleton<InGameManager>.IsValid())
		{
			inGameLeaderSkill = Singleton<InGameManager>.I.InGameLeaderSkill;
		}
		else if (Singleton<PvpManager>.IsValid())
		{
			// In PvP, team 0 uses its own leader skill and team 1 uses the opponent's. With no
			// manager, a default leader skill keeps the later calls valid.
			if (TeamID == 0)
			{
				inGameLeaderSkill = Singleton<PvpManager>.I.m_cSelfLeaderSkill;
			}
			else if (TeamID == 1)
			{
				inGameLeaderSkill = Singleton<PvpManager>.I.m_cTargetLeaderSkill;
			}
		}
		if (inGameLeaderSkill == null)
		{
			inGameLeaderSkill = new InGameLeaderSkill();
		}
		float num = 1f + atkUpRate;
		float num2 = 1f + defUpRate;
		float num3 = 1f + hitUpRate;
		if (EquipWeapon != null && unit != null)
		{
			num3 += inGameLeaderSkill.GetHitUpRate(EquipWeapon.type, unit.Card.TribeTypes);
		}
		float num4 = 0f;
		float num5 = 0f;
		float num6 = 0f;
		float num7 = atkUpValue;
		float num8 = defUpValue;
		float num9 = hitUpValue;
		int num10 = sprUpValue;
		int num11 = sprMaxUpValue;
		float num12 = 0f;
		float num13 = 0f;
		float num14 = 0f;
		float num15 = 0f;
		float num16 = 0f;
		float num17 = 0f;
		if (IsGainBuffValid())
		{
			num += OnKillBuff.addAtkRate;
			num2 += OnKillBuff.addDefRate;
			num3 += OnKillBuff.addHitRate;
			num7 += OnKillBuff.addAtkValue;
			num8 += OnKillBuff.addDefValue;
			num9 += OnKillBuff.addHitValue;
			num5 += OnKillBuff.addMoveSpeedRate;
			num4 += OnKillBuff.addAtkSpeedRate;
			num17 += OnKillBuff.addActionSkillDamageRate;
			num14 += OnKillBuff.addActionSkillRate;
			num12 += OnKillBuff.addSpOffRate;
			num15 += OnKillBuff.addHealUpRate;
			num16 += OnKillBuff.addDamageCutRate;
		}
		if (0 < hpPinchConditions.Count())
		{
			foreach (PassiveSkillCondition hpPinchCondition in hpPinchConditions)
			{
				if (Hp <= hpPinchCondition.invokeHp)
				{
					num += hpPinchCondition.boostRate;
					num2 += hpPinchCondition.boostRate;
					num3 += hpPinchCondition.boostRate;
				}
			}
		}
		if (0 < hpEnoughConditions.Count())
		{
			foreach (PassiveSkillCondition hpEnoughCondition in hpEnoughConditions)
			{
				if (Hp >= hpEnoughCondition.invokeHp)
				{
					num += hpEnoughCondition.boostRate;
					num2 += hpEnoughCondition.boostRate;
					num3 += hpEnoughCondition.boostRate;
				}
			}
		}
		if (0 < multiHpPinchConditions.Count())
		{
			foreach (PassiveSkillMultiCondition multiHpPinchCondition in multiHpPinchConditions)
			{
				if (Hp <= multiHpPinchCondition.invokeHp)
				{
					num += multiHpPinchCondition.atkBoostRate;
					num2 += multiHpPinchCondition.defBoostRate;
					num3 += multiHpPinchCondition.hitBoostRate;
					num4 += multiHpPinchCondition.atkSpeedBoostRate;
					num5 += multiHpPinchCondition.moveSpeedBoostRate;
					num12 += multiHpPinchCondition.spBoostRate;
				}
			}
		}
		if (0 < multiHpEnoughConditions.Count())
		{
			foreach (PassiveSkillMultiCondition multiHpEnoughCondition in multiHpEnoughConditions)
			{
				if (Hp >= multiHpEnoughCondition.invokeHp)
				{
					num += multiHpEnoughCondition.atkBoostRate;
					num2 += multiHpEnoughCondition.defBoostRate;
					num3 += multiHpEnoughCondition.hitBoostRate;
					num4 += multiHpEnoughCondition.atkSpeedBoostRate;
					num5 += multiHpEnoughCondition.moveSpeedBoostRate;
					num12 += multiHpEnoughCondition.spBoostRate;
				}
			}
		}
		if (0 < multiSpPinchConditions.Count())
		{
			foreach (PassiveSkillMultiSpCondition multiSpPinchCondition in multiSpPinchConditions)
			{
				if ((int)Sp <= multiSpPinchCondition.invokeSp)
				{
					num13 += multiSpPinchCondition.attackBoostRate;
					num14 += multiSpPinchCondition.actionBoostRate;
				}
			}
		}
		if (0 < multiSpEnoughConditions.Count())
		{
			foreach (PassiveSkillMultiSpCondition multiSpEnoughCondition in multiSpEnoughConditions)
			{
				if ((int)Sp >= multiSpEnoughCondition.invokeSp)
				{
					num13 += multiSpEnoughCondition.attackBoostRate;
					num14 += multiSpEnoughCondition.actionBoostRate;
				}
			}
		}
		if (0 < hpSpRatioUpConditions.Count())
		{
			float num18 = 0f;
			// The ratio divisors are at least 1, so a max HP or max SP of zero cannot divide by
			// zero.
			float num19 = (float)(int)Sp / (float)Mathf.Max(1, (int)MaxSp);
			float num20 = (float)Hp / (float)Mathf.Max(1, MaxHp);
			foreach (PassiveSkill.HpSpRatioUpParam hpSpRatioUpCondition in hpSpRatioUpConditions)
			{
				if (hpSpRatioUpCondition.IsSpRate)
				{
					// IsRunShort flips the ratio, so the boost grows as the resource runs low. For
					// example, 30% SP gives a factor of 0.7.
					num18 = ((!hpSpRatioUpCondition.IsRunShort) ? num19 : (1f - num19));
				}
				else
				{
					num18 = ((!hpSpRatioUpCondition.IsRunShort) ? num20 : (1f - num20));
				}
				num += hpSpRatioUpCondition.atkRate * num18;
				num2 += hpSpRatioUpCondition.defRate * num18;
				num3 += hpSpRatioUpCondition.hitRate * num18;
				num4 += hpSpRatioUpCondition.atkSpdRate * num18;
				num5 += hpSpRatioUpCondition.spdRate * num18;
				num17 += hpSpRatioUpCondition.actionSkillDamageRate * num18;
			}
		}
		if (statusAilmentCondtions.Any())
		{
			foreach (StatusAilmentCondition statusAilmentCondtion in statusAilmentCondtions)
			{
				CharacterStatus status = GetStatus(statusAilmentCondtion.targetStatus);
				if ((bool)status)
				{
					num += statusAilmentCondtion.atkUpRate;
					num2 += statusAilmentCondtion.defUpRate;
					num3 += statusAilmentCondtion.hitUpRate;
					num4 += statusAilmentCondtion.atkSpdRate;
					num5 += statusAilmentCondtion.moveSpdRate;
					num14 += statusAilmentCondtion.actionSkillUpRate;
					num7 += statusAilmentCondtion.atkUpValue;
					num8 += statusAilmentCondtion.defUpValue;
					num9 += statusAilmentCondtion.hitUpValue;
				}
			}
		}
		if (statusAilmentCondtionsDown.Any())
		{
			foreach (StatusAilmentConditionDown item in statusAilmentCondtionsDown)
			{
				bool flag = false;
				// A targetStatus of 0 means any bad status triggers the penalty.
				if (item.targetStatus != 0)
				{
					CharacterStatus status2 = GetStatus(item.targetStatus);
					if ((bool)status2)
					{
						flag = true;
					}
				}
				else if (HaveBadStatus())
				{
					flag = true;
				}
				if (flag)
				{
					num -= item.atkDownRate;
					num2 -= item.defDownRate;
					num3 -= item.hitDownRate;
					num7 -= item.atkDownValue;
					num8 -= item.defDownValue;
					num9 -= item.hitDownValue;
				}
			}
		}
		CharacterStatusOrchestraBuff characterStatusOrchestraBuff = GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
		if (characterStatusOrchestraBuff != null)
		{
			num += characterStatusOrchestraBuff.parameter.AtkUpRate;
			num2 += characterStatusOrchestraBuff.parameter.DefUpRate;
			num5 += characterStatusOrchestraBuff.parameter.SpeedUpRate;
			num4 += characterStatusOrchestraBuff.parameter.AtkSpeedUpRate;
			num6 += characterStatusOrchestraBuff.parameter.DamageCutRate;
		}
		CharacterStatusTransform characterStatusTransform = GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
		if (characterStatusTransform != null)
		{
			num += characterStatusTransform.GetRate(2);
			num2 += characterStatusTransform.GetRate(3);
			num3 += characterStatusTransform.GetRate(4);
			num5 += characterStatusTransform.GetRate(35);
			num4 += characterStatusTransform.GetRate(24);
			num6 += characterStatusTransform.GetRate(7);
		}
		CharacterStatusMentalConcentration characterStatusMentalConcentration = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
		if (characterStatusMentalConcentration != null)
		{
			num10 += characterStatusMentalConcentration.GetSprUp();
			num11 += characterStatusMentalConcentration.GetSprUp();
		}
		CharacterStatusShieldLevelBuff characterStatusShieldLevelBuff = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if (characterStatusShieldLevelBuff != null)
		{
			num6 += characterStatusShieldLevelBuff.GetDamageCutRatio();
			num5 += characterStatusShieldLevelBuff.GetMoveUpRatio();
			num4 += characterStatusShieldLevelBuff.GetAtkSpeedUpRatio();
		}
		if (IsFlying())
		{
			num6 += damageTakenOffFlyingRate;
		}
		if (hasParameterUpBuffNumBoost)
		{
			OnParameterUpBuffNumBoost.CalcParameter(this, ref num, ref num2, ref num3, ref num5, ref num4);
		}
		// Each stat is base times the summed rate, plus flat values, plus status and follower
		// bonuses. For example, 100 * 1.25 + 10 = 135.
		AttackValue = Util.Ftoi((float)(int)baseAttackValue * num + num7);
		AttackValue += GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkUp);
		AttackValue += GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkDown);
		AttackValue += FollowerSkillAtkUp;
		defence.DefenseValue = Util.Ftoi((float)(int)baseDefenseValue * num2 + num8);
		defence.DefenseValue += GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefUp);
		defence.DefenseValue += GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefDown);
		defence.DefenseValue += FollowerSkillDefUp;
		Hit = Util.Ftoi((float)(int)baseHit * num3 + num9);
		Hit += GetStatusUpValue((int)baseHit, Refer.Status.HitUp);
		Hit += FollowerSkillHitUp;
		Agi = (int)baseAgi;
		// The attack speed rate is only recomputed when the summed attack speed bonus changes.
		if (num4 != tmpAttackSpeedUp)
		{
			SetHpEnoughAttackSpeedRate(num4);
		}
		AddHpEnoughSpeedRate = num5;
		spConditionRate = num12;
		sprUp = num10;
		sprMaxUp = num11;
		attackDamageUpRate = num13;
		actionUpRateTmp = num14;
		ActionSkillDamageRate = num17;
		damageCutRateTmp = num6;
		killHealUpRate = num15;
		killDamageCutRate = num16;
		// This dereferences unit without the null check used earlier in the method.
		defence.AttributeBlock.FireBlock = (int)unit.Card.fireBlock + FollowerSkillFireBlock;
		defence.AttributeBlock.WaterBlock = (int)unit.Card.waterBlock + FollowerSkillWaterBlock;
		defence.AttributeBlock.ThunderBlock = (int)unit.Card.thunderBlock + FollowerSkillThunderBlock;
		bool flag2 = false;
		bool flag3 = false;
		bool flag4 = false;
		bool flag5 = false;
		bool flag6 = false;
		bool flag7 = false;
		bool flag8 = false;
		foreach (PassiveSkill passiveSkill in PassiveSkills)
		{
			flag2 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsBurningInvalid);
			flag3 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsSlowInvalid);
			flag4 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsShockInvalid);
			flag5 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsPoisonInvalid);
			flag6 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsDarkInvalid);
			flag7 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsFreezeInvalid);
			flag8 |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsStunInvalid);
		}
		if (flag2 || FollowerSkillIsBurningInvalid)
		{
			defence.StatusAilmentsBlock.flame = 0;
		}
		else
		{
			// Ailment block is 100 scaled by the card's percentage. For example, a card value of
			// 20 gives 120, plus the follower bonus. Immunity forces 0.
			defence.StatusAilmentsBlock.flame = (int)(100f * (1f + (float)(int)unit.Card.flameBlock / 100f)) + FollowerSkillFlameBlock;
		}
		if (flag3 || FollowerSkillIsSlowInvalid)
		{
			defence.StatusAilmentsBlock.slow = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.slow = (int)(100f * (1f + (float)(int)unit.Card.slowBlock / 100f)) + FollowerSkillSlowBlock;
		}
		if (flag4 || FollowerSkillIsShockInvalid)
		{
			defence.StatusAilmentsBlock.shock = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.shock = (int)(100f * (1f + (float)(int)unit.Card.shockBlock / 100f)) + FollowerSkillShockBlock;
		}
		if (flag5 || FollowerSkillIsPoisonInvalid)
		{
			defence.StatusAilmentsBlock.poison = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.poison = (int)(100f * (1f + (float)(int)unit.Card.poisonBlock / 100f)) + FollowerSkillPoisonBlock;
		}
		if (flag6 || FollowerSkillIsDarkInvalid)
		{
			defence.StatusAilmentsBlock.dark = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.dark = (int)(100f * (1f + (float)(int)unit.Card.darkBlock / 100f)) + FollowerSkillDarkBlock;
		}
		if (flag7 || FollowerSkillIsFreezeInvalid)
		{
			defence.StatusAilmentsBlock.freeze = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.freeze = (int)(100f * (1f + (float)(int)unit.Card.freezeBlock / 100f)) + FollowerSkillFreezeBlock;
		}
		if (flag8 || FollowerSkillIsStunInvalid)
		{
			defence.StatusAilmentsBlock.faint = 0;
		}
		else
		{
			// Faint block ignores the card and is always 100 plus the follower bonus.
			defence.StatusAilmentsBlock.faint = 100 + FollowerSkillFaintBlock;
		}
	}

	public override void ResetAttackSpeedRate()
	{
		// tmpAttackSpeedUp keeps the passive bonus in place across resets.
		AttackSpeedRate = DefaultAttackSpeedRate + tmpAttackSpeedUp;
	}

	private void SetHpEnoughAttackSpeedRate(float atkSpeedRate)
	{
		tmpAttackSpeedUp = atkSpeedRate;
		CharacterStatusAttackSpeedDown characterStatusAttackSpeedDown = GetStatus(Refer.Status.AttackSpeedDown) as CharacterStatusAttackSpeedDown;
		float statusUpRate = GetStatusUpRate(Refer.Status.AttackSpeedUp);
		float num = 0f;
		if (characterStatusAttackSpeedDown != null)
		{
			num = characterStatusAttackSpeedDown.GetRate();
		}
		AttackSpeedRate = DefaultAttackSpeedRate + atkSpeedRate + statusUpRate + num;
	}

	private void AddSp(int addSp, bool handicapFlag = true, bool drawFontFlag = false)
	{
		if (handicapFlag)
		{
			// The handicap may be negative, but the gain never goes below zero when it applies.
			// The total is clamped to the range 0 to MaxSp.
			addSp += handicapSpr;
			addSp = Mathf.Max(addSp, 0);
		}
		int num = (int)Sp + addSp;
		Sp = (XorInt)Mathf.Clamp(num, 0, (int)MaxSp);
		if (drawFontFlag)
		{
			DrawSpHealText(addSp);
		}
	}

	public void AddSpByHitDamage(DamageData damage, int damageValue)
	{
		// Action skills and hits flagged to cut SP gain grant no SP.
		if (IsActionSkill(damage.SkillId) || damage.IsForcedCutSpAdd)
		{
			return;
		}
		int addSpValue = GetAddSpValue(damage.SkillId);
		bool flag = CanUseSkill();
		AddSp(addSpValue);
		// The ready effect plays only on the transition from unable to able to use the skill.
		if (!flag && CanUseSkill())
		{
			PlayCanUseSkillEffect();
		}
	}

	protected override int EvaluateDamageData(DamageData damage)
	{
		int num = base.EvaluateDamageData(damage);
		// The counter is evaluated on the damage before PvP scaling, so the reflected damage and
		// SP recovery use the unscaled value.
		EvaluateCounter(num, damage);
		if (!damage.IsSlipDamage && (!damage.IsShield || damage.IsShieldBreak) && !damage.IsBarrier)
		{
			PlayDamageVoice();
		}
		if (Singleton<PvpManager>.IsValid())
		{
			float num2 = 1f;
			num2 *= PvpCardPropertyManager.GetDamageRate(damage.PvpAttackerWeaponType);
			num2 *= PvpCardPropertyManager.GetReduceRate(damage.PvpDefencerWeaponType);
			num = (int)(num * num2);
		}
		if (damage.IsShield)
		{
			shieldHitEffectTimer = shieldHitEffectTimerMax;
		}
		if (damage.IsShield && !damage.IsJustGurd)
		{
			bool flag = CanUseSkill();
			int num3 = 1;
			bool drawFontFlag = false;
			if (LancerImproveEnable)
			{
				// With lancer improve, blocking a character grants a normal attack's worth of SP
				// and shows the number. Blocking anything else grants none, apart from
				// shieldSPRUpValue.
				if (damage.Attacker is Character)
				{
					num3 = GetAddSpValue(GetNormalAttackSkillId(0));
					drawFontFlag = true;
				}
				else
				{
					num3 = 0;
				}
			}
			int num4 = num3 + (int)shieldSPRUpValue;
			AddSp(num4, true, drawFontFlag);
			UpdatePunicon();
			if (!flag && CanUseSkill())
			{
				PlayCanUseSkillEffect();
			}
		}
		if (LancerImproveEnable)
		{
			if (damage.IsJustGurd)
			{
				// LancerImproveEnable is checked twice, so SP gain from a shield hit is applied
				// before the guard count and shield level buff are updated.
				SuccessJustGurd(damage);
			}
			if (damage.IsShield)
			{
				gurdNum++;
			}
			int num5 = (int)Singleton<GlobalDataManager>.I.m_Player.info.shieldLvUpGurdNum;
			// Reaching the guard count only levels the shield when the configured threshold is
			// above zero. A just guard levels it regardless of the count.
			if (num5 > 0 && gurdNum >= num5 || damage.IsJustGurd)
			{
				SetShieldLevelBuff();
			}
		}
		ShieldValue = (XorInt)damage.ShieldValue;
		IsShieldBreak = damage.IsShieldBreak;
		if (damage.IsShieldBreak)
		{
			ShieldBreakTime = ShieldBreakTimeMax;
		}
		if (Singleton<PvpManager>.IsValid() && damage.IsShieldBreak)
		{
			ShieldBreakTime = (XorFloat)6f;
		}
		if ((IsOriginal || IsStandalone) && damage.IsShieldBreak)
		{
			Vector3 vector = myTransform.position - damage.AttackerPosition;
			vector.y = 0f;
			vector.Normalize();
			KnockBack(StatusAilments.KnockBackType.KnockBack, vector);
		}
		return num;
	}

	private void UpdatePunicon()
	{
		UserController userController = controller as UserController;
		if (userController != null)
		{
			userController.UpdatePunicon();
		}
	}

	private int GetAddSpValue(int skillId)
	{
		int num = 0;
		int num2 = 1;
		int num3 = int.MaxValue;
		if (Singleton<GlobalDataManager>.I.m_Player.info.sprCap != null && EquipWeapon != null)
		{
			int type = (int)EquipWeapon.type;
			if (type < Singleton<GlobalDataManager>.I.m_Player.info.sprCap.Count)
			{
				num3 = (int)Singleton<GlobalDataManager>.I.m_Player.info.sprCap[type] + sprMaxUp;
			}
		}
		// Base gain is 3% of max SP, truncated by Ftoi. For example, a max SP of 1000 gives 30.
		num = Util.Ftoi((float)(int)MaxSp * 0.03f);
		if (Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR != null && EquipWeapon != null)
		{
			int type2 = (int)EquipWeapon.type;
			if (type2 < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR.Count)
			{
				num += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR[type2];
			}
			if (Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack != null)
			{
				// The index into additionalSPRAttack is the weapon type minus one, while sprCap
				// and additionalSPR are indexed by the type itself.
				type2--;
				if (type2 < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack.Count)
				{
					int normalAttackSkillIndex = GetNormalAttackSkillIndex(skillId);
					// Skill ids whose normal attack index is negative or out of range get no
					// per-attack bonus.
					if (0 <= normalAttackSkillIndex && normalAttackSkillIndex < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[type2].spr.Count)
					{
						num += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[type2].spr[normalAttackSkillIndex];
					}
				}
			}
		}
		num += sprUp;
		// The result is clamped between 1 and the weapon's cap plus sprMaxUp. With no cap data the
		// upper bound is int.MaxValue.
		num = Mathf.Clamp(num, num2, num3);
		// Counter SPR bonuses, just dodge bonuses and shield level bonuses are added after the
		// clamp, so they can push the gain past the per-weapon cap.
		if (counterSPRUpValue.ContainsKey(skillId))
		{
			num += (int)counterSPRUpValue[skillId];
		}
		if (IsJustDodgeAttack(skillId))
		{
			CharacterStatusCounterAttackBuff characterStatusCounterAttackBuff = GetStatus(Refer.Status.CounterAttackBuff) as CharacterStatusCounterAttackBuff;
			if (characterStatusCounterAttackBuff != null)
			{
				num += characterStatusCounterAttackBuff.GetSprUpValue();
			}
		}
		CharacterStatusShieldLevelBuff characterStatusShieldLevelBuff = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if (characterStatusShieldLevelBuff != null)
		{
			num += characterStatusShieldLevelBuff.GetSprByShieldLevelBuff();
		}
		return num;
	}

	private void EvaluateCounter(int damageValue, DamageData damage)
	{
		// Destruct hits, attacker-less hits and zero damage never trigger a counter. The reflected
		// damage is the damage times CounterRate, truncated.
		if (!damage.IsDestruct && damage.Attacker != null && damageValue > 0)
		{
			if (CounterRate > 0f)
			{
				AttackCollision.Attack attack = new AttackCollision.Attack();
				attack.AttackValue = Util.Ftoi((float)damageValue * CounterRate);
				DamageData damageData = new DamageData();
				damageData.Setup(attack, null, -1, damage.Attacker.defence, null);
				damage.Attacker.Damage(damageData);
			}
			if (CounterSpRecoverValue > 0f && !damage.IsForcedCutSpAdd)
			{
				bool flag = CanUseSkill();
				AddSp(Util.Ftoi(CounterSpRecoverValue));
				if (!flag && CanUseSkill())
				{
					PlayCanUseSkillEffect();
				}
			}
		}
	}

	private void PlayCanUseSkillEffect()
	{
		EffectController effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanSkill, myTransform);
		if (effectController != null)
		{
			effectController.Parent = myTransform;
		}
	}

	private void PlayDamageVoice()
	{
		// Each of the three voices is chosen with about a one in three chance, at cut points 33
		// and 66.
		int num = UnityEngine.Random.Range(0, 100);
		if (num < 33)
		{
			PlayVoice(SoundManager.VoiceType.Damage1);
		}
		else if (num < 66)
		{
			PlayVoice(SoundManager.VoiceType.Damage2);
		}
		else
		{
			PlayVoice(SoundManager.VoiceType.Damage3);
		}
	}

	private void UpdateHpRegeneration()
	{
		hpRegenerationRateTimer += Singleton<TimeManager>.I.DeltaTime3D;
		// Regeneration ticks every 5 seconds, healing a flat value plus a share of max HP. For
		// example, 5 + 1000 * 0.02 = 25. Totals of zero or less are skipped.
		if (hpRegenerationRateTimer > 5f)
		{
			hpRegenerationRateTimer = 0f;
			int num = hpRegenerationValue + Util.Ftoi((float)MaxHp * (hpRegenerationRate + FollowerSkillHpRegenerationRate));
			if (num > 0)
			{
				HealData healData = new HealData(num);
				Heal(healData);
			}
		}
	}

	public void SetNoDamage(float time)
	{
		IsNoDamage = true;
		NoDamageTimer = time;
	}

	private void UpdateNoDamage()
	{
		// A time of zero or less set through SetNoDamage leaves IsNoDamage true, because the timer
		// never counts down.
		if (IsNoDamage && NoDamageTimer > 0f)
		{
			NoDamageTimer -= Singleton<TimeManager>.I.DeltaTime3D;
			if (NoDamageTimer < 0f)
			{
				NoDamageTimer = 0f;
				IsNoDamage = false;
			}
		}
	}
}
