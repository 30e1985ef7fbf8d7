/*
 * Works out the player's combat numbers and reacts to hits: skill ids from the equipped weapon
 * type, charge mode with its effects and coop sync, stat totals rebuilt by UpdateParameter, and
 * SP, counter and shield handling for incoming damage. UpdateParameter sums additive rates and
 * flat values from every passive and status source into locals, then writes them to fields that
 * the other methods read, such as sprUp, sprMaxUp and tmpAttackSpeedUp. SP gains all pass through
 * AddSp, which clamps Sp to the range 0 to MaxSp. The Update* methods count their timers down or
 * up by TimeManager.DeltaTime3D.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
	/// <summary>
	/// Builds the id as weapon type * 10000 + action base + index. For example, weapon type 2 with
	/// no overriding status and index 3 gives 20103. Without a weapon it falls back to the
	/// Character version.
	/// </summary>
	public override int GetNormalAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			int actionBaseNo = 100;
			CharacterStatusChangeNormalAttack characterStatusChangeNormalAttack = GetStatus(Refer.Status.ChangeNormalAttack) as CharacterStatusChangeNormalAttack;
			CharacterStatusTransform characterStatusTransform = GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
			// The ChangeNormalAttack status wins even when Transform is also active. The rod
			// special base applies only when neither status is present.
			if (characterStatusChangeNormalAttack != null)
			{
				actionBaseNo = characterStatusChangeNormalAttack.NormalAttackActionBaseNo;
			}
			else if (characterStatusTransform != null)
			{
				actionBaseNo = 160;
			}
			else if (EquipWeapon.type == Refer.WeaponType.Rod && Singleton<GlobalDataManager>.I.m_Player.info.isRodSpecialAction)
			{
				actionBaseNo = 130;
			}
			// The weapon type acts as the ten-thousands block, so the action base plus index has
			// to stay below 10000 or ids would run into the next weapon's range.
			return (int)EquipWeapon.type * 10000 + actionBaseNo + index;
		}
		return base.GetNormalAttackSkillId(index);
	}

	/// <summary>
	/// Special attacks use the fixed base 190, so weapon type 1 with index 0 gives 10190.
	/// </summary>
	public override int GetSpecialAttackSkillId(int index)
	{
		if (EquipWeapon != null)
		{
			return (int)EquipWeapon.type * 10000 + 190 + index;
		}
		return base.GetNormalAttackSkillId(index);
	}

	public bool IsJustDodgeAttack(int skillId)
	{
		// This indexes justDodgeSkillIds by weapon type, so with no EquipWeapon it returns
		// false.
		return EquipWeapon != null && skillId == justDodgeSkillIds[(int)EquipWeapon.type];
	}

	/// <summary>
	/// Disabling sets chargeMode to -1 and removes the charge visuals. Enabling stores the mode,
	/// plays the idle charge motion and builds the matching effect. With isSync false the change is
	/// only applied locally, and no packet is sent.
	/// </summary>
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
		// IsValid is checked first, so the CoopManager instance is only touched when one exists.
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop && isSync)
		{
			// The packet carries this player's stage object id, so that receivers can find which
			// character changed its charge state.
			Coop_Model_Charge senddata = new Coop_Model_Charge
			{
				isEnable = isEnable,
				mode = mode,
				dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this)
			};
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(senddata);
		}
	}

	/// <summary>
	/// Plays the generic Charge effect and replaces any earlier m_ChargeEffect, so only one phase
	/// effect stays attached.
	/// </summary>
	private void CreateChargeEffect(int mode)
	{
		PlayEffect(EffectManager.Effect.Charge, base.name, Vector3.zero);
		if (null != m_ChargeEffect)
		{
			Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
			m_ChargeEffect = null;
		}
		SoundManager.SE se = SoundManager.SE.se_as_00050180_0;
		EffectManager.Effect key = EffectManager.Effect.ChargePhase0;
		// Sword, Glove and Rod ignore mode and always pick a fixed sound and effect. Sword and Rod
		// use ChargePhase2 and Glove uses ChargePhase0.
		if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Sword)
		{
			se = SoundManager.SE.se_as_00010180_0;
			key = EffectManager.Effect.ChargePhase2;
		}
		else if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Glove)
		{
			se = SoundManager.SE.se_as_00020180_0;
			key = EffectManager.Effect.ChargePhase0;
		}
		else if (EquipWeapon != null && EquipWeapon.type == Refer.WeaponType.Rod)
		{
			se = SoundManager.SE.se_as_00060180_0;
			key = EffectManager.Effect.ChargePhase2;
		}
		else
		{
			// Any other weapon, or no weapon, picks by mode: 1 gives phase 1 and 2 gives phase 2.
			// Every other value keeps the phase-0 defaults set above.
			int phase = mode;
			if (phase != 1)
			{
				if (phase == 2)
				{
					se = SoundManager.SE.se_as_00050180_2;
					key = EffectManager.Effect.ChargePhase2;
				}
			}
			else
			{
				se = SoundManager.SE.se_as_00050180_1;
				key = EffectManager.Effect.ChargePhase1;
			}
		}
		Singleton<SoundManager>.I.Play(se, false, 0f);
		// The effect is parented at the player's origin with isDependRotation off, so it follows
		// the player's position and is not told to follow its rotation.
		m_ChargeEffect = Singleton<EffectManager>.I.Create(key, myTransform);
		m_ChargeEffect.Parent = myTransform;
		m_ChargeEffect.LocalPosition = Vector3.zero;
		m_ChargeEffect.isDependRotation = false;
	}

	/// <summary>
	/// Undoes both parts of CreateChargeEffect: the tracked phase effect and the generic Charge
	/// effect. When m_ChargeEffect is already null, only the generic effect is stopped.
	/// </summary>
	private void DeleteChargeEffect()
	{
		if (null != m_ChargeEffect)
		{
			Singleton<EffectManager>.I.Destroy(m_ChargeEffect, true);
			m_ChargeEffect = null;
		}
		StopEffect(EffectManager.Effect.Charge);
	}

	/// <summary>
	/// Adds a fixed 100 hate toward this player on the current target and shows the provocation
	/// effect. It does nothing when there is no target or the target is not a Character.
	/// </summary>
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

	/// <summary>
	/// Applies the same 100 hate to every character that the area reports inside it under its owner
	/// filter. It then erases the area and clears effectArea, so a second call does nothing until a
	/// new area is set.
	/// </summary>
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
		EraseAngleArea(effectArea, 0.5f);
		effectArea = null;
	}

	/// <summary>
	/// Counts counterTime down each frame. When it reaches zero it destroys the counter effect,
	/// returns the player to Idle and pins the time at 0, so the expiry runs only once.
	/// </summary>
	private void UpdateCounter()
	{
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

	/// <summary>
	/// The timer grows only while there is no target and the stage accepts user control. A target
	/// or a loss of control resets it, and with no valid StageManager it is left unchanged.
	/// </summary>
	private void UpdateNonTargetingTimer()
	{
		if (TargetObject != null)
		{
			NonTargetingTimer = 0f;
		}
		else if (Singleton<StageManager>.IsValid())
		{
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
	/// Rebuilds the stats from scratch on every call. Atk, def and hit rates start at 1 plus the
	/// stored up-rates, other rates start at 0, and every source adds to these locals. The final
	/// stat is Ftoi(base * rate + flat), plus status up and down values and follower bonuses.
	/// </summary>
	protected override void UpdateParameter()
	{
		InGameLeaderSkill inGameLeaderSkill = null;
		// The in-game leader skill is preferred. In PvP, team 0 takes the own leader skill and
		// team 1 takes the opponent's, and any other team gets none.
		if (Singleton<InGameManager>.IsValid())
		{
			inGameLeaderSkill = Singleton<InGameManager>.I.InGameLeaderSkill;
		}
		else if (Singleton<PvpManager>.IsValid())
		{
			if (TeamID == 0)
			{
				inGameLeaderSkill = Singleton<PvpManager>.I.m_cSelfLeaderSkill;
			}
			else if (TeamID == 1)
			{
				inGameLeaderSkill = Singleton<PvpManager>.I.m_cTargetLeaderSkill;
			}
		}
		// An empty InGameLeaderSkill stands in, so the hit-rate lookup below needs no null check.
		if (inGameLeaderSkill == null)
		{
			inGameLeaderSkill = new InGameLeaderSkill();
		}
		float totalAtkRate = 1f + atkUpRate;
		float totalDefRate = 1f + defUpRate;
		float totalHitRate = 1f + hitUpRate;
		// The leader-skill hit bonus depends on both the weapon type and the card's tribe types,
		// so it is skipped without a weapon or unit.
		if (EquipWeapon != null && unit != null)
		{
			totalHitRate += inGameLeaderSkill.GetHitUpRate(EquipWeapon.type, unit.Card.TribeTypes);
		}
		float totalAtkSpeedRate = 0f;
		float totalMoveSpeedRate = 0f;
		float totalDamageCutRate = 0f;
		float totalAtkValue = atkUpValue;
		float totalDefValue = defUpValue;
		float totalHitValue = hitUpValue;
		int totalSprUp = sprUpValue;
		int totalSprMaxUp = sprMaxUpValue;
		float totalSpRate = 0f;
		float totalAttackDamageRate = 0f;
		float totalActionRate = 0f;
		float totalKillHealRate = 0f;
		float totalKillDamageCutRate = 0f;
		float totalActionSkillDamageRate = 0f;
		// OnKillBuff adds to thirteen totals, but only while IsGainBuffValid reports it active.
		if (IsGainBuffValid())
		{
			totalAtkRate += OnKillBuff.addAtkRate;
			totalDefRate += OnKillBuff.addDefRate;
			totalHitRate += OnKillBuff.addHitRate;
			totalAtkValue += OnKillBuff.addAtkValue;
			totalDefValue += OnKillBuff.addDefValue;
			totalHitValue += OnKillBuff.addHitValue;
			totalMoveSpeedRate += OnKillBuff.addMoveSpeedRate;
			totalAtkSpeedRate += OnKillBuff.addAtkSpeedRate;
			totalActionSkillDamageRate += OnKillBuff.addActionSkillDamageRate;
			totalActionRate += OnKillBuff.addActionSkillRate;
			totalSpRate += OnKillBuff.addSpOffRate;
			totalKillHealRate += OnKillBuff.addHealUpRate;
			totalKillDamageCutRate += OnKillBuff.addDamageCutRate;
		}
		// Conditions stack: each one whose threshold is met adds its boost. With Hp 300 and pinch
		// thresholds of 500 and 200, each boosting by 0.1, only the first applies, adding 0.1 to
		// atk, def and hit.
		if (0 < hpPinchConditions.Count())
		{
			foreach (PassiveSkillCondition hpPinchCondition in hpPinchConditions)
			{
				if (Hp <= hpPinchCondition.invokeHp)
				{
					totalAtkRate += hpPinchCondition.boostRate;
					totalDefRate += hpPinchCondition.boostRate;
					totalHitRate += hpPinchCondition.boostRate;
				}
			}
		}
		// The enough check is inclusive, so Hp exactly at invokeHp counts as meeting it.
		if (0 < hpEnoughConditions.Count())
		{
			foreach (PassiveSkillCondition hpEnoughCondition in hpEnoughConditions)
			{
				if (Hp >= hpEnoughCondition.invokeHp)
				{
					totalAtkRate += hpEnoughCondition.boostRate;
					totalDefRate += hpEnoughCondition.boostRate;
					totalHitRate += hpEnoughCondition.boostRate;
				}
			}
		}
		// The multi variants carry separate atk, def and hit rates, plus attack speed, move speed
		// and SP rates.
		if (0 < multiHpPinchConditions.Count())
		{
			foreach (PassiveSkillMultiCondition multiHpPinchCondition in multiHpPinchConditions)
			{
				if (Hp <= multiHpPinchCondition.invokeHp)
				{
					totalAtkRate += multiHpPinchCondition.atkBoostRate;
					totalDefRate += multiHpPinchCondition.defBoostRate;
					totalHitRate += multiHpPinchCondition.hitBoostRate;
					totalAtkSpeedRate += multiHpPinchCondition.atkSpeedBoostRate;
					totalMoveSpeedRate += multiHpPinchCondition.moveSpeedBoostRate;
					totalSpRate += multiHpPinchCondition.spBoostRate;
				}
			}
		}
		if (0 < multiHpEnoughConditions.Count())
		{
			foreach (PassiveSkillMultiCondition multiHpEnoughCondition in multiHpEnoughConditions)
			{
				if (Hp >= multiHpEnoughCondition.invokeHp)
				{
					totalAtkRate += multiHpEnoughCondition.atkBoostRate;
					totalDefRate += multiHpEnoughCondition.defBoostRate;
					totalHitRate += multiHpEnoughCondition.hitBoostRate;
					totalAtkSpeedRate += multiHpEnoughCondition.atkSpeedBoostRate;
					totalMoveSpeedRate += multiHpEnoughCondition.moveSpeedBoostRate;
					totalSpRate += multiHpEnoughCondition.spBoostRate;
				}
			}
		}
		// The SP conditions compare the truncated integer Sp. They feed the attack damage and
		// action skill rates rather than the base stat rates.
		if (0 < multiSpPinchConditions.Count())
		{
			foreach (PassiveSkillMultiSpCondition multiSpPinchCondition in multiSpPinchConditions)
			{
				if ((int)Sp <= multiSpPinchCondition.invokeSp)
				{
					totalAttackDamageRate += multiSpPinchCondition.attackBoostRate;
					totalActionRate += multiSpPinchCondition.actionBoostRate;
				}
			}
		}
		if (0 < multiSpEnoughConditions.Count())
		{
			foreach (PassiveSkillMultiSpCondition multiSpEnoughCondition in multiSpEnoughConditions)
			{
				if ((int)Sp >= multiSpEnoughCondition.invokeSp)
				{
					totalAttackDamageRate += multiSpEnoughCondition.attackBoostRate;
					totalActionRate += multiSpEnoughCondition.actionBoostRate;
				}
			}
		}
		// Fills are taken as fractions, and Max(1, ...) keeps the divisor at least 1 when MaxSp or
		// MaxHp is 0. IsRunShort uses the missing fraction: Hp 250 of 1000 gives 0.75, so an
		// atkRate of 0.2 adds 0.15.
		if (0 < hpSpRatioUpConditions.Count())
		{
			float ratio = 0f;
			float spRatio = (float)(int)Sp / (float)Mathf.Max(1, (int)MaxSp);
			float hpRatio = (float)Hp / (float)Mathf.Max(1, MaxHp);
			foreach (PassiveSkill.HpSpRatioUpParam hpSpRatioUpCondition in hpSpRatioUpConditions)
			{
				if (hpSpRatioUpCondition.IsSpRate)
				{
					ratio = ((!hpSpRatioUpCondition.IsRunShort) ? spRatio : (1f - spRatio));
				}
				else
				{
					ratio = ((!hpSpRatioUpCondition.IsRunShort) ? hpRatio : (1f - hpRatio));
				}
				totalAtkRate += hpSpRatioUpCondition.atkRate * ratio;
				totalDefRate += hpSpRatioUpCondition.defRate * ratio;
				totalHitRate += hpSpRatioUpCondition.hitRate * ratio;
				totalAtkSpeedRate += hpSpRatioUpCondition.atkSpdRate * ratio;
				totalMoveSpeedRate += hpSpRatioUpCondition.spdRate * ratio;
				totalActionSkillDamageRate += hpSpRatioUpCondition.actionSkillDamageRate * ratio;
			}
		}
		// Each condition applies its bonuses while the player has the named status, tested by
		// CharacterStatus's bool conversion.
		if (statusAilmentCondtions.Any())
		{
			foreach (StatusAilmentCondition statusAilmentCondtion in statusAilmentCondtions)
			{
				CharacterStatus status = GetStatus(statusAilmentCondtion.targetStatus);
				if ((bool)status)
				{
					totalAtkRate += statusAilmentCondtion.atkUpRate;
					totalDefRate += statusAilmentCondtion.defUpRate;
					totalHitRate += statusAilmentCondtion.hitUpRate;
					totalAtkSpeedRate += statusAilmentCondtion.atkSpdRate;
					totalMoveSpeedRate += statusAilmentCondtion.moveSpdRate;
					totalActionRate += statusAilmentCondtion.actionSkillUpRate;
					totalAtkValue += statusAilmentCondtion.atkUpValue;
					totalDefValue += statusAilmentCondtion.defUpValue;
					totalHitValue += statusAilmentCondtion.hitUpValue;
				}
			}
		}
		// A targetStatus of 0 means any bad status, checked with HaveBadStatus. The amounts are
		// subtracted, so atk, def and hit rates can drop below 1.
		if (statusAilmentCondtionsDown.Any())
		{
			foreach (StatusAilmentConditionDown item in statusAilmentCondtionsDown)
			{
				bool hasAilment = false;
				if (item.targetStatus != 0)
				{
					CharacterStatus status = GetStatus(item.targetStatus);
					if ((bool)status)
					{
						hasAilment = true;
					}
				}
				else if (HaveBadStatus())
				{
					hasAilment = true;
				}
				if (hasAilment)
				{
					totalAtkRate -= item.atkDownRate;
					totalDefRate -= item.defDownRate;
					totalHitRate -= item.hitDownRate;
					totalAtkValue -= item.atkDownValue;
					totalDefValue -= item.defDownValue;
					totalHitValue -= item.hitDownValue;
				}
			}
		}
		CharacterStatusOrchestraBuff characterStatusOrchestraBuff = GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
		if (characterStatusOrchestraBuff != null)
		{
			totalAtkRate += characterStatusOrchestraBuff.parameter.AtkUpRate;
			totalDefRate += characterStatusOrchestraBuff.parameter.DefUpRate;
			totalMoveSpeedRate += characterStatusOrchestraBuff.parameter.SpeedUpRate;
			totalAtkSpeedRate += characterStatusOrchestraBuff.parameter.AtkSpeedUpRate;
			totalDamageCutRate += characterStatusOrchestraBuff.parameter.DamageCutRate;
		}
		// The transform status supplies six rates, read by fixed keys through GetRate.
		CharacterStatusTransform characterStatusTransform = GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
		if (characterStatusTransform != null)
		{
			totalAtkRate += characterStatusTransform.GetRate(2);
			totalDefRate += characterStatusTransform.GetRate(3);
			totalHitRate += characterStatusTransform.GetRate(4);
			totalMoveSpeedRate += characterStatusTransform.GetRate(35);
			totalAtkSpeedRate += characterStatusTransform.GetRate(24);
			totalDamageCutRate += characterStatusTransform.GetRate(7);
		}
		// One SPR bonus raises both the per-hit SPR and its cap.
		CharacterStatusMentalConcentration characterStatusMentalConcentration = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
		if (characterStatusMentalConcentration != null)
		{
			totalSprUp += characterStatusMentalConcentration.GetSprUp();
			totalSprMaxUp += characterStatusMentalConcentration.GetSprUp();
		}
		CharacterStatusShieldLevelBuff characterStatusShieldLevelBuff = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if (characterStatusShieldLevelBuff != null)
		{
			totalDamageCutRate += characterStatusShieldLevelBuff.GetDamageCutRatio();
			totalMoveSpeedRate += characterStatusShieldLevelBuff.GetMoveUpRatio();
			totalAtkSpeedRate += characterStatusShieldLevelBuff.GetAtkSpeedUpRatio();
		}
		if (IsFlying())
		{
			totalDamageCutRate += damageTakenOffFlyingRate;
		}
		// Runs after all the other rate contributions so that CalcParameter sees their totals. It
		// can change the five rates passed by ref.
		if (hasParameterUpBuffNumBoost)
		{
			OnParameterUpBuffNumBoost.CalcParameter(this, ref totalAtkRate, ref totalDefRate, ref totalHitRate, ref totalMoveSpeedRate, ref totalAtkSpeedRate);
		}
		// With baseAttackValue 200, totalAtkRate 1.3 and totalAtkValue 10, this is Ftoi(270). The
		// AtkUp and AtkDown status values and FollowerSkillAtkUp are then added on top.
		AttackValue = Util.Ftoi((float)(int)baseAttackValue * totalAtkRate + totalAtkValue);
		AttackValue += GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkUp);
		AttackValue += GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkDown);
		AttackValue += FollowerSkillAtkUp;
		defence.DefenseValue = Util.Ftoi((float)(int)baseDefenseValue * totalDefRate + totalDefValue);
		defence.DefenseValue += GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefUp);
		defence.DefenseValue += GetStatusUpValue((int)baseDefenseValue, Refer.Status.DefDown);
		defence.DefenseValue += FollowerSkillDefUp;
		// Unlike attack and defence, hit takes only the HitUp status value.
		Hit = Util.Ftoi((float)(int)baseHit * totalHitRate + totalHitValue);
		Hit += GetStatusUpValue((int)baseHit, Refer.Status.HitUp);
		Hit += FollowerSkillHitUp;
		// Agility gets no bonuses and is copied from its base.
		Agi = (int)baseAgi;
		// AttackSpeedRate is recomputed only when the passive total differs from the last one
		// applied, which SetHpEnoughAttackSpeedRate stores in tmpAttackSpeedUp.
		if (totalAtkSpeedRate != tmpAttackSpeedUp)
		{
			SetHpEnoughAttackSpeedRate(totalAtkSpeedRate);
		}
		// These fields publish the totals for use elsewhere. Each is overwritten on every call, so
		// none of them accumulates.
		AddHpEnoughSpeedRate = totalMoveSpeedRate;
		spConditionRate = totalSpRate;
		sprUp = totalSprUp;
		sprMaxUp = totalSprMaxUp;
		attackDamageUpRate = totalAttackDamageRate;
		actionUpRateTmp = totalActionRate;
		ActionSkillDamageRate = totalActionSkillDamageRate;
		damageCutRateTmp = totalDamageCutRate;
		killHealUpRate = totalKillHealRate;
		killDamageCutRate = totalKillDamageCutRate;
		// Attribute blocks are the card's value plus the follower bonus, with no passive
		// multiplier.
		defence.AttributeBlock.FireBlock = (int)unit.Card.fireBlock + FollowerSkillFireBlock;
		defence.AttributeBlock.WaterBlock = (int)unit.Card.waterBlock + FollowerSkillWaterBlock;
		defence.AttributeBlock.ThunderBlock = (int)unit.Card.thunderBlock + FollowerSkillThunderBlock;
		bool isBurningInvalid = false;
		bool isSlowInvalid = false;
		bool isShockInvalid = false;
		bool isPoisonInvalid = false;
		bool isDarkInvalid = false;
		bool isFreezeInvalid = false;
		bool isStunInvalid = false;
		// An ailment is blocked when any passive skill prevents all ailments or that particular
		// one. The flags only ever turn on across the loop.
		foreach (PassiveSkill passiveSkill in PassiveSkills)
		{
			isBurningInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsBurningInvalid);
			isSlowInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsSlowInvalid);
			isShockInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsShockInvalid);
			isPoisonInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsPoisonInvalid);
			isDarkInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsDarkInvalid);
			isFreezeInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsFreezeInvalid);
			isStunInvalid |= (passiveSkill.IsPreventStatusAilments || passiveSkill.IsStunInvalid);
		}
		// A blocked ailment gets 0. Otherwise the value is 100 scaled by the card's percentage,
		// plus the follower bonus: a flameBlock of 20 gives (int)(100 * 1.2) = 120, then the bonus
		// is added.
		if (isBurningInvalid || FollowerSkillIsBurningInvalid)
		{
			defence.StatusAilmentsBlock.flame = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.flame = (int)(100f * (1f + (float)(int)unit.Card.flameBlock / 100f)) + FollowerSkillFlameBlock;
		}
		if (isSlowInvalid || FollowerSkillIsSlowInvalid)
		{
			defence.StatusAilmentsBlock.slow = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.slow = (int)(100f * (1f + (float)(int)unit.Card.slowBlock / 100f)) + FollowerSkillSlowBlock;
		}
		if (isShockInvalid || FollowerSkillIsShockInvalid)
		{
			defence.StatusAilmentsBlock.shock = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.shock = (int)(100f * (1f + (float)(int)unit.Card.shockBlock / 100f)) + FollowerSkillShockBlock;
		}
		if (isPoisonInvalid || FollowerSkillIsPoisonInvalid)
		{
			defence.StatusAilmentsBlock.poison = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.poison = (int)(100f * (1f + (float)(int)unit.Card.poisonBlock / 100f)) + FollowerSkillPoisonBlock;
		}
		if (isDarkInvalid || FollowerSkillIsDarkInvalid)
		{
			defence.StatusAilmentsBlock.dark = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.dark = (int)(100f * (1f + (float)(int)unit.Card.darkBlock / 100f)) + FollowerSkillDarkBlock;
		}
		if (isFreezeInvalid || FollowerSkillIsFreezeInvalid)
		{
			defence.StatusAilmentsBlock.freeze = 0;
		}
		else
		{
			defence.StatusAilmentsBlock.freeze = (int)(100f * (1f + (float)(int)unit.Card.freezeBlock / 100f)) + FollowerSkillFreezeBlock;
		}
		if (isStunInvalid || FollowerSkillIsStunInvalid)
		{
			defence.StatusAilmentsBlock.faint = 0;
		}
		else
		{
			// Faint has no card field and starts from a flat 100.
			defence.StatusAilmentsBlock.faint = 100 + FollowerSkillFaintBlock;
		}
	}

	/// <summary>
	/// Drops the status contributions but keeps the passive total saved in tmpAttackSpeedUp.
	/// </summary>
	public override void ResetAttackSpeedRate()
	{
		AttackSpeedRate = DefaultAttackSpeedRate + tmpAttackSpeedUp;
	}

	/// <summary>
	/// Stores the passive total first so that ResetAttackSpeedRate can restore it. It then adds the
	/// AttackSpeedUp status rate and the AttackSpeedDown status rate to the default.
	/// </summary>
	private void SetHpEnoughAttackSpeedRate(float atkSpeedRate)
	{
		tmpAttackSpeedUp = atkSpeedRate;
		CharacterStatusAttackSpeedDown characterStatusAttackSpeedDown = GetStatus(Refer.Status.AttackSpeedDown) as CharacterStatusAttackSpeedDown;
		float statusUpRate = GetStatusUpRate(Refer.Status.AttackSpeedUp);
		float attackSpeedDownRate = 0f;
		if (characterStatusAttackSpeedDown != null)
		{
			attackSpeedDownRate = characterStatusAttackSpeedDown.GetRate();
		}
		AttackSpeedRate = DefaultAttackSpeedRate + atkSpeedRate + statusUpRate + attackSpeedDownRate;
	}

	/// <summary>
	/// With handicapFlag on, handicapSpr is added first and the result is floored at 0, so a gain
	/// of 5 with a handicap of -8 becomes 0. Sp is then clamped to the range 0 to MaxSp.
	/// </summary>
	private void AddSp(int addSp, bool handicapFlag = true, bool drawFontFlag = false)
	{
		if (handicapFlag)
		{
			addSp += handicapSpr;
			addSp = Mathf.Max(addSp, 0);
		}
		Sp = (XorInt)Mathf.Clamp((int)Sp + addSp, 0, (int)MaxSp);
		// The text shows the requested gain, not the clamped change: Sp 95 of 100 plus 10 stores
		// 100 but draws 10.
		if (drawFontFlag)
		{
			DrawSpHealText(addSp);
		}
	}

	/// <summary>
	/// Action skill hits and forced-cut hits give no SP. CanUseSkill is sampled before and after,
	/// so the ready effect plays only on the change from unusable to usable.
	/// </summary>
	public void AddSpByHitDamage(DamageData damage, int damageValue)
	{
		if (IsActionSkill(damage.SkillId) || damage.IsForcedCutSpAdd)
		{
			return;
		}
		int addSpValue = GetAddSpValue(damage.SkillId);
		bool couldUseSkill = CanUseSkill();
		AddSp(addSpValue);
		if (!couldUseSkill && CanUseSkill())
		{
			PlayCanUseSkillEffect();
		}
	}

	/// <summary>
	/// The base class computes the damage. This override then runs counters, voice, PvP scaling,
	/// shield SP, guard counting, shield state and knockback, in that order.
	/// </summary>
	protected override int EvaluateDamageData(DamageData damage)
	{
		int damageValue = base.EvaluateDamageData(damage);
		// The counter sees the value before the PvP multiplier is applied below.
		EvaluateCounter(damageValue, damage);
		// There is no voice for slip damage, barrier hits, or shield blocks that did not break the
		// shield.
		if (!damage.IsSlipDamage && (!damage.IsShield || damage.IsShieldBreak) && !damage.IsBarrier)
		{
			PlayDamageVoice();
		}
		// The attacker's weapon damage rate and the defender's reduce rate are multiplied together
		// and the result is truncated: 1000 with 1.1 and 0.9 gives 990.
		if (Singleton<PvpManager>.IsValid())
		{
			float pvpRate = 1f;
			pvpRate *= PvpCardPropertyManager.GetDamageRate(damage.PvpAttackerWeaponType);
			pvpRate *= PvpCardPropertyManager.GetReduceRate(damage.PvpDefencerWeaponType);
			damageValue = (int)(damageValue * pvpRate);
		}
		if (damage.IsShield)
		{
			shieldHitEffectTimer = shieldHitEffectTimerMax;
		}
		// A normal shield block gives 1 SP plus shieldSPRUpValue. With LancerImproveEnable, the
		// base becomes the SP of normal attack 0 when the attacker is a Character and is shown as
		// text, and 0 otherwise.
		if (damage.IsShield && !damage.IsJustGurd)
		{
			bool couldUseSkill = CanUseSkill();
			int spGain = 1;
			bool drawFontFlag = false;
			if (LancerImproveEnable)
			{
				if (damage.Attacker is Character)
				{
					spGain = GetAddSpValue(GetNormalAttackSkillId(0));
					drawFontFlag = true;
				}
				else
				{
					spGain = 0;
				}
			}
			AddSp(spGain + (int)shieldSPRUpValue, true, drawFontFlag);
			UpdatePunicon();
			if (!couldUseSkill && CanUseSkill())
			{
				PlayCanUseSkillEffect();
			}
		}
		// Every shield hit, just guards included, increments gurdNum, which is not reset here.
		if (LancerImproveEnable)
		{
			if (damage.IsJustGurd)
			{
				SuccessJustGurd(damage);
			}
			if (damage.IsShield)
			{
				gurdNum++;
			}
			int shieldLvUpGurdNum = (int)Singleton<GlobalDataManager>.I.m_Player.info.shieldLvUpGurdNum;
			// && binds tighter than ||, so a just guard always applies the shield level buff. The
			// guard count triggers it only when the threshold is positive and has been reached.
			if (shieldLvUpGurdNum > 0 && gurdNum >= shieldLvUpGurdNum || damage.IsJustGurd)
			{
				SetShieldLevelBuff();
			}
		}
		// The shield value and break flag are copied from every hit, so a hit without a break
		// clears IsShieldBreak.
		ShieldValue = (XorInt)damage.ShieldValue;
		IsShieldBreak = damage.IsShieldBreak;
		if (damage.IsShieldBreak)
		{
			ShieldBreakTime = ShieldBreakTimeMax;
		}
		// PvP overrides the break duration with 6, replacing ShieldBreakTimeMax.
		if (Singleton<PvpManager>.IsValid() && damage.IsShieldBreak)
		{
			ShieldBreakTime = (XorFloat)6f;
		}
		// Only the original or a standalone instance applies the knockback. The direction is
		// horizontal, pointing away from the attacker. If the two positions match horizontally,
		// Normalize leaves a zero vector.
		if ((IsOriginal || IsStandalone) && damage.IsShieldBreak)
		{
			Vector3 knockBackDirection = myTransform.position - damage.AttackerPosition;
			knockBackDirection.y = 0f;
			knockBackDirection.Normalize();
			KnockBack(StatusAilments.KnockBackType.KnockBack, knockBackDirection);
		}
		return damageValue;
	}

	/// <summary>
	/// Only a UserController is told to refresh, and other controller types are skipped.
	/// </summary>
	private void UpdatePunicon()
	{
		UserController userController = controller as UserController;
		if (userController != null)
		{
			userController.UpdatePunicon();
		}
	}

	/// <summary>
	/// Base SP is Ftoi(3% of MaxSp). The per-weapon extra, the per-attack extra and sprUp are added
	/// to it. The sum is clamped between 1 and the cap (sprCap plus sprMaxUp, or no cap), and after
	/// that the counter, just-dodge and shield-level bonuses are added.
	/// </summary>
	private int GetAddSpValue(int skillId)
	{
		int spValue = 0;
		int minSp = 1;
		int maxSp = int.MaxValue;
		if (Singleton<GlobalDataManager>.I.m_Player.info.sprCap != null && EquipWeapon != null)
		{
			int type = (int)EquipWeapon.type;
			if (type < Singleton<GlobalDataManager>.I.m_Player.info.sprCap.Count)
			{
				// The cap exists only when sprCap has an entry for this weapon type. Otherwise
				// maxSp stays int.MaxValue.
				maxSp = (int)Singleton<GlobalDataManager>.I.m_Player.info.sprCap[type] + sprMaxUp;
			}
		}
		spValue = Util.Ftoi((float)(int)MaxSp * 0.03f);
		if (Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR != null && EquipWeapon != null)
		{
			int type = (int)EquipWeapon.type;
			if (type < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR.Count)
			{
				spValue += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPR[type];
			}
			if (Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack != null)
			{
				// additionalSPRAttack is indexed by weapon type minus one, and then by the normal
				// attack index derived from the skill id.
				type--;
				if (type < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack.Count)
				{
					int normalAttackSkillIndex = GetNormalAttackSkillIndex(skillId);
					if (0 <= normalAttackSkillIndex && normalAttackSkillIndex < Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[type].spr.Count)
					{
						spValue += (int)Singleton<GlobalDataManager>.I.m_Player.info.additionalSPRAttack[type].spr[normalAttackSkillIndex];
					}
				}
			}
		}
		spValue += sprUp;
		// Bonuses added after this clamp can push the result past the cap. With MaxSp 100 (3),
		// plus an extra of 2, under a cap of 4 the value is 4, and a counter bonus of 2 then makes
		// it 6.
		spValue = Mathf.Clamp(spValue, minSp, maxSp);
		if (counterSPRUpValue.ContainsKey(skillId))
		{
			spValue += (int)counterSPRUpValue[skillId];
		}
		if (IsJustDodgeAttack(skillId))
		{
			CharacterStatusCounterAttackBuff characterStatusCounterAttackBuff = GetStatus(Refer.Status.CounterAttackBuff) as CharacterStatusCounterAttackBuff;
			if (characterStatusCounterAttackBuff != null)
			{
				spValue += characterStatusCounterAttackBuff.GetSprUpValue();
			}
		}
		CharacterStatusShieldLevelBuff characterStatusShieldLevelBuff = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if (characterStatusShieldLevelBuff != null)
		{
			spValue += characterStatusShieldLevelBuff.GetSprByShieldLevelBuff();
		}
		return spValue;
	}

	/// <summary>
	/// Only non-destruct hits with a known attacker and positive damage count. The reflected damage
	/// is Ftoi(damage * CounterRate), so 400 at 0.25 sends 100 back, built as a fresh Attack
	/// against the attacker's defence.
	/// </summary>
	private void EvaluateCounter(int damageValue, DamageData damage)
	{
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
			// The counter SP recovery respects the forced cut, and the ready effect plays only
			// when the skill becomes usable.
			if (CounterSpRecoverValue > 0f && !damage.IsForcedCutSpAdd)
			{
				bool couldUseSkill = CanUseSkill();
				AddSp(Util.Ftoi(CounterSpRecoverValue));
				if (!couldUseSkill && CanUseSkill())
				{
					PlayCanUseSkillEffect();
				}
			}
		}
	}

	/// <summary>
	/// The CanSkill effect is parented to the player when creation returns one.
	/// </summary>
	private void PlayCanUseSkillEffect()
	{
		EffectController effectController = Singleton<EffectManager>.I.Create(EffectManager.Effect.CanSkill, myTransform);
		if (effectController != null)
		{
			effectController.Parent = myTransform;
		}
	}

	/// <summary>
	/// Range(0, 100) on integers excludes 100, so the split is 33 rolls for Damage1, 33 for Damage2
	/// and 34 for Damage3.
	/// </summary>
	private void PlayDamageVoice()
	{
		int roll = UnityEngine.Random.Range(0, 100);
		if (roll < 33)
		{
			PlayVoice(SoundManager.VoiceType.Damage1);
		}
		else if (roll < 66)
		{
			PlayVoice(SoundManager.VoiceType.Damage2);
		}
		else
		{
			PlayVoice(SoundManager.VoiceType.Damage3);
		}
	}

	/// <summary>
	/// Heals once the accumulated time passes 5. The timer resets to 0, which drops any overshoot.
	/// The heal is the flat value plus Ftoi(MaxHp * rate): MaxHp 2000 at 0.01 with a flat 5 gives
	/// 25. Totals of 0 or less heal nothing.
	/// </summary>
	private void UpdateHpRegeneration()
	{
		hpRegenerationRateTimer += Singleton<TimeManager>.I.DeltaTime3D;
		if (hpRegenerationRateTimer > 5f)
		{
			hpRegenerationRateTimer = 0f;
			int healValue = hpRegenerationValue + Util.Ftoi((float)MaxHp * (hpRegenerationRate + FollowerSkillHpRegenerationRate));
			if (healValue > 0)
			{
				HealData healData = new HealData(healValue);
				Heal(healData);
			}
		}
	}

	/// <summary>
	/// The countdown in UpdateNoDamage runs only while NoDamageTimer is positive. A time of zero or
	/// less therefore sets IsNoDamage with nothing counting it down.
	/// </summary>
	public void SetNoDamage(float time)
	{
		IsNoDamage = true;
		NoDamageTimer = time;
	}

	/// <summary>
	/// When the timer drops below 0, it is pinned at 0 and invulnerability ends.
	/// </summary>
	private void UpdateNoDamage()
	{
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
