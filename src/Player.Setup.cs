/*
 * Sets up a Player's combat parameters and handles its hand-over between user control and friend
 * control. The three SetupParameterFrom* entry points fill HP, SP, attack, defence, shield and
 * resistance values from a unit model, a bare card or enemy data, and then derive the HP and SP
 * threshold values from the results. The character-change callbacks run in pairs: the appear side
 * gives this player a UserController, the Player layer and the camera, and makes it leader of the
 * other friends; the return side reverses this and deactivates the GameObject. Both sides, and the
 * puppet packet handler, clear the MentalUpsage and ShieldLevelBuff statuses so these do not carry
 * across a swap.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PacketHandler;

public partial class Player : Character {
	/// <summary>
	/// Clears both action up rates and re-enables telepo mode before the base handler runs.
	/// Attracted(false, ...) and EndTapOnSkill2 run only when a skill is actually given.
	/// </summary>
	public override void OnActionEnd(ActionSkillTable.Data skill)
	{
		ActionUpRate = 0f;
		ActionUpRateToTheEnd = 0f;

		SetTelepoMode(true);

		base.OnActionEnd(skill);

		if (skill != null)
		{
			Attracted(false, 0.0f, 5.0f, Vector3.zero);
			EndTapOnSkill2();
		}
	}

	/// <summary>
	/// Fills the weapon action-skill slots from the weapon's two skills, keeping only Action-type
	/// ones. If only the second skill is Action, it moves into slot 1. For example, wsType1 =
	/// passive and wsType2 = Action gives weaponActionSkill1 = wsId2 and leaves slot 2 untouched. A
	/// null unit or weapon leaves both fields as they were.
	/// </summary>
	private void InitWeaponActionSkill(UnitModel.Param unit)
	{
		if (unit == null)
		{
			return;
		}

		if (unit.Weapon == null)
		{
			return;
		}

		if (unit.Weapon.wsType1 == (int)Refer.SkillType.Action)
		{
			weaponActionSkill1 = unit.Weapon.wsId1;

			if (unit.Weapon.wsType2 == (int)Refer.SkillType.Action)
			{
				weaponActionSkill2 = unit.Weapon.wsId2;
			}
		}
		else if (unit.Weapon.wsType2 == (int)Refer.SkillType.Action)
		{
			weaponActionSkill1 = unit.Weapon.wsId2;
		}
	}

	/// <summary>
	/// Strips the outgoing player's MentalUpsage and ShieldLevelBuff statuses; a null player is
	/// ignored.
	/// </summary>
	public void OnPuppetCharaChangePacket(Player oldPlayer)
	{
		if (oldPlayer != null)
		{
			oldPlayer.RemoveAllMentalUpsage();
            oldPlayer.RemoveShieldLevelBuff();
		}
	}

	/// <summary>
	/// Completes the swap-in of this player as the user-controlled character. The AI component is
	/// removed and UserController added, and input, camera, layer and friend leadership all move to
	/// this player. The outgoing character loses MentalConcentration, MentalUpsage and
	/// ShieldLevelBuff, and may hand SP over. IsAppearing is cleared only at the end, after every
	/// step has run.
	/// </summary>
	public void OnCompleteCharaChangeApper(Character oldPlayer)
	{
		if (IsGainBuffValid())
		{
			// The on-kill buff stack resets on each swap-in, but only while the gain buff is
			// valid.
			OnKillBuff.ClearStack();
		}

		IsFirstAttack = true;
		characterController.enabled = true;
		FriendAIController fai = gameObject.GetComponent<FriendAIController>();
		if (fai != null)
		{
			GameObject.Destroy(fai);
		}

        RemoveAllMentalUpsage();
        RemoveShieldLevelBuff();

		if (oldPlayer != null)
		{
			// End() is called before RemoveStatus so the status can run its own teardown.
			CharacterStatus mentalConcStatus = oldPlayer.GetStatus(Refer.Status.MentalConcentration);
			if (mentalConcStatus != null)
			{
				mentalConcStatus.End();
				oldPlayer.RemoveStatus(Refer.Status.MentalConcentration);
			}

			Player oldInGamePlayer = oldPlayer as Player;
			if (oldInGamePlayer != null)
			{
				oldInGamePlayer.RemoveAllMentalUpsage();
                oldInGamePlayer.RemoveShieldLevelBuff();
			}

			Player oldPvpPlayer = oldPlayer as Player;
			if (oldPvpPlayer != null)
			{
				// SP is handed to this player only when the outgoing player's spDistributeRate is
				// above zero.
				if(oldPvpPlayer.spDistributeRate > 0)
				{
					SpDistribute(oldPvpPlayer);
				}
			}
		}

		UserController c = gameObject.AddComponent<UserController>();
		if (InGameManager.IsValid())
		{
			// The virtual stick is wired only inside the normal in-game mode; elsewhere the
			// controller keeps its default.
			c.virtualStick = InGameManager.I.virtualStick;
		}

		gameObject.layer = LayerMask.NameToLayer("Player");
		Singleton<StageManager>.I.mainCamera.TargetCharacter = this;
		PlayVoice(SoundManager.VoiceType.Appear);
		LostTarget();
		Idle();
		// The appear effect is spawned only in Quality graphics mode and is parented to this
		// transform so it follows the character.
		if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality)
		{
			var effect = Singleton<EffectManager>.I.Create(EffectManager.Effect.PlayerAppear, myTransform);
			effect.Parent = myTransform;
			effect.PlayDefault();
		}

		// Every other friend that has a controller is told that this player is now its leader.
		foreach (Player other in Singleton<CharacterManager>.I.GetFriends(null))
		{
			if (other == this)
			{
				continue;
			}

			if (other.controller == null)
			{
				continue;
			}

			other.controller.SetLeaderCharacter(this);
		}

		if (InGameManager.IsValid())
		{
			// The player slot number is mapped to a UI slot index before the panel is flagged as
			// changeable again.
			int uiSlotNo = InGameManager.I.InGameUI.GetUISlotNo(PlayerSlotNo);
			Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = true;
		}

		IsAppearing = false;

		// Each status is notified last, after the swap-in state has been fully set.
		ForEachStatus(s => s.OnCompleteCharaChangeApper());
	}

	/// <summary>
	/// A carried object is dropped before the character leaves, so it is not kept by a character
	/// that is about to be deactivated.
	/// </summary>
	public void OnBeforeCharaChangeReturn()
	{
		if (isCarrying())
		{
			RemoveCarrying();
		}
	}

	/// <summary>
	/// Reverses the appear step: user input, target and the Player layer are removed, and the
	/// GameObject is deactivated. A moving state is forced to Idle so the character does not come
	/// back mid-move. ResetDamageFlag is stopped and isDamage is cleared by hand so the flag is not
	/// left set.
	/// </summary>
	public void OnCompleteCharaChangeReturn()
	{
		ResetColor();

		// User（Player）が対象のコンポーネントを即座に削除する
		GameObject.Destroy(gameObject.GetComponent<UserController>());

		LostTarget();

		gameObject.layer = LayerMask.NameToLayer("Friend");
		if (StateContext.CurrentState is PlayerStateMove)
		{
			Idle();
		}

		StopCoroutine("ResetDamageFlag");
		isDamage = false;

		gameObject.SetActive(false);

		if (InGameManager.IsValid())
		{
			int uiSlotNo = InGameManager.I.InGameUI.GetUISlotNo(PlayerSlotNo);
			Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = true;
		}

		IsReturning = false;
	}

	/// <summary>
	/// Builds every combat stat from a unit model. Passive skills and the weapon are set up first
	/// because the formulas below read the up-rate and up-value fields and EquipWeapon. The
	/// leader-skill source depends on the mode: the in-game manager, or the PvP manager's self or
	/// target leader skill chosen by TeamID. Otherwise no leader bonus applies.
	/// </summary>
	public virtual void SetupParameterFromUnitModel(UnitModel.Param unit)
	{
		this.unit = unit;
		unit.SetupPassiveSkill();
		PassiveSkills = unit.m_passiveSkills;

		SetupDefaultDefenceParam();
		SetupParameterFromPassiveSkill();

		SetupWeapon(this.unit.Weapon);

		if (InGameManager.IsValid())
		{
			// In-game HP: (hp + addHp) × (1 + TownAddHPRate × (1 + BuildingEffectUpRate)), then
			// the own and leader rates and the flat value are added. Example: 1200 × (1 + 0.1 ×
			// 1.5) = 1380; with hpUpRate 0.2 and hpUpValue 50 this gives 1380 + 276 + 50 = 1706.
			// The result is clamped to at least 1.
			int maxHpValue = Util.DtoI(((int)unit.Card.hp + (int)unit.Card.addHp) * (1.0 + (unit.TownAddHPRate * (1.0 + InGameManager.I.InGameLeaderSkill.BuildingEffectUpRate))));
			int totalMaxHpValue = maxHpValue + Util.DtoI((maxHpValue * ((double)this.hpUpRate + (double)InGameManager.I.InGameLeaderSkill.GetHpUpRate(EquipWeapon.type, unit.Card.TribeTypes))) + this.hpUpValue);

			int maxHp = Mathf.Max(1, totalMaxHpValue);
			this.MaxHp = maxHp;
			Hp = maxHp;
		}
		else if (PvpManager.IsValid())
		{
			// PvP uses no leader HP rate. Team 0 takes the building rate from the self leader
			// skill and team 1 from the target leader skill.
			if (TeamID == 0)
			{
				int maxHpValue = Util.DtoI(((int)unit.Card.hp + (int)unit.Card.addHp) * (1.0 + unit.TownAddHPRate * (1.0 + Singleton<PvpManager>.I.m_cSelfLeaderSkill.BuildingEffectUpRate)));
				int totalMaxHpValue = maxHpValue + Util.DtoI(maxHpValue * (double)this.hpUpRate + (double)this.hpUpValue);

				int maxHp = Mathf.Max(1, totalMaxHpValue);
				this.MaxHp = maxHp;
				Hp = maxHp;
			}
			else if (TeamID == 1)
			{
				int maxHpValue = Util.DtoI(((int)unit.Card.hp + (int)unit.Card.addHp) * (1.0 + unit.TownAddHPRate * (1.0 + Singleton<PvpManager>.I.m_cTargetLeaderSkill.BuildingEffectUpRate)));
				int totalMaxHpValue = maxHpValue + Util.DtoI(maxHpValue * (double)this.hpUpRate + (double)this.hpUpValue);

				int maxHp = Mathf.Max(1, totalMaxHpValue);
				this.MaxHp = maxHp;
				Hp = maxHp;
			}

			float HPRate = 1.0f;
			if (EquipWeapon != null)
			{
				Refer.WeaponType weaponType = EquipWeapon.type;
				HPRate = PvpCardPropertyManager.GetHPRate((int)weaponType);
			}

			// The weapon-type PvP HP rate scales the result with truncation: 1706 × 0.9 = 1535.4
			// becomes 1535.
			int ratedMaxHp = (int)(this.MaxHp * HPRate);
			this.MaxHp = ratedMaxHp;
			Hp = ratedMaxHp;
		}
		else
		{
			int maxHpValue = Util.DtoI(((int)unit.Card.hp + (int)unit.Card.addHp) * (1.0 + unit.TownAddHPRate));
			int totalMaxHpValue = maxHpValue + Util.DtoI(((double)maxHpValue * hpUpRate) + hpUpValue);

			int maxHp = Mathf.Max(1, totalMaxHpValue);
			this.MaxHp = maxHp;
			Hp = maxHp;
		}

		// The patience value and every HP threshold are taken from the Hp just computed, so they
		// must stay after the HP branches. For example, an invokeHpRate of 0.3 on 1706 HP gives
		// about 512.
		PatienceHp = (XorInt)Util.Ftoi(Hp * patienceRate);

		foreach (var condition in hpPinchConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}
		foreach (var condition in hpEnoughConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}

		foreach (var condition in multiHpPinchConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}
		foreach (var condition in multiHpEnoughConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}

		// Weapon types are numbered from 1 and the speed tables from 0, hence the minus one. If
		// the index is past the end of a table, that base speed keeps its previous value.
		int moveIndex = (int)unit.Card.WeaponType - 1;
        if (Singleton<GlobalDataManager>.I.m_Player.info.walkSpeed.Count > moveIndex)
        {
            this.baseWalkSpeed = Singleton<GlobalDataManager>.I.m_Player.info.walkSpeed[moveIndex];
        }

        if (Singleton<GlobalDataManager>.I.m_Player.info.runSpeed.Count > moveIndex)
        {
            this.baseRunSpeed = Singleton<GlobalDataManager>.I.m_Player.info.runSpeed[moveIndex];
        }

		ComboNum = (int)unit.Card.comboNum;

		InGameLeaderSkill inGameLeaderSkillManager = null;

		if (InGameManager.IsValid())
		{
			inGameLeaderSkillManager = InGameManager.I.InGameLeaderSkill;

		}
		else if (PvpManager.IsValid() )
		{
			if(TeamID == 0)
			{
				inGameLeaderSkillManager = PvpManager.I.m_cSelfLeaderSkill;
			}
			else if(TeamID == 1)
			{
				inGameLeaderSkillManager = PvpManager.I.m_cTargetLeaderSkill;
			}
		}

		// Without a leader-skill source, the building rate and every leader rate below fall back
		// to zero.
		float townBuildingEffectUpRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.BuildingEffectUpRate : 0f;
		double leaderUpRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.GetSpUpRate(EquipWeapon.type, unit.Card.TribeTypes) : 0;

		// SP follows the HP pattern, using the chosen building rate and the leader SP rate, and is
		// also clamped to at least 1.
		int sp = Util.DtoI(((int)unit.Card.sp + (int)unit.Card.addSp) * (1.0 + unit.TownAddSPRate * (1.0 + townBuildingEffectUpRate)));
		int totalMaxSp = sp + Util.DtoI((sp * (this.spUpRate + leaderUpRate)) + this.spUpValue);
		totalMaxSp = Mathf.Max(1, totalMaxSp);

		MaxSp = (XorInt)totalMaxSp;
		Sp = (XorInt)totalMaxSp;

		// Attack, defence, shield, hit, agility and attack speed are set only when a weapon is
		// equipped; weapon stats are added to the card stats before scaling.
		if (EquipWeapon != null)
		{
			baseAttackValue = (XorInt)Util.DtoI(((int)unit.Card.atk + (int)unit.Card.addAtk + unit.Weapon.attack) * (1.0 + unit.TownAddAtkRate * (1.0 + townBuildingEffectUpRate)));
			this.AttackValue = Util.DtoI((int)this.baseAttackValue * (1.0 + this.atkUpRate) + this.atkUpValue);
			baseDefenseValue = (XorInt)Util.DtoI(((int)unit.Card.def + (int)unit.Card.addDef + unit.Weapon.defense) * (1.0 + unit.TownAddDefRate * (1.0 + townBuildingEffectUpRate)));
			this.defence.DefenseValue = Util.DtoI((int)baseDefenseValue * (1.0 + this.defUpRate) + this.defUpValue);

			// This table is indexed by the weapon type itself, without the minus one used for the
			// speed tables. The shield is set only for a positive rate. Example: defence 500, rate
			// 0.4, shield up rate 1.0 and up value 20 give 220.
			List<float> vitalRateList = Singleton<GlobalDataManager>.I.m_Player.info.shieldVitalRate;
			if (vitalRateList != null && vitalRateList.Count > (int)EquipWeapon.type)
			{
				float vitalRate = vitalRateList[(int)EquipWeapon.type];
				if (vitalRate > 0f)
				{
					ShieldValue = ShieldValueMax = (XorInt)(int)(this.defence.DefenseValue * vitalRate * GetShieldUpRate() + shieldUpValue);
				}
			}

			float hitBleedingRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.GetHitUpRate(EquipWeapon.type, unit.Card.TribeTypes) : 0f;
			float agiBleedingRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.GetAgiUpRate(EquipWeapon.type) : 0f;
			float attackSpeedBleedRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.GetAttackSpeedUpRate(EquipWeapon.type, unit.Card.TribeTypes) : 0f;

			baseHit = (XorInt)Util.DtoI(((int)unit.Card.hit + (int)unit.Card.addHit + unit.Weapon.hit) * (1.0 + unit.TownAddHitRate * (1.0 + townBuildingEffectUpRate)));
			Hit = Util.DtoI((int)this.baseHit * (1.0 + (double)hitBleedingRate + this.hitUpRate) + this.hitUpValue);
			baseAgi = (XorInt)Util.DtoI(((int)unit.Card.agi + (int)unit.Card.addAgi + unit.Weapon.agi) * (1.0 + unit.TownAddAgiRate * (1.0 + townBuildingEffectUpRate)));
			this.Agi = Util.DtoI((int)this.baseAgi * (1.0 + (double)agiBleedingRate));
			// The leader bonus is added to whatever AttackSpeedRate already holds, and that sum
			// becomes the default rate.
			AttackSpeedRate += attackSpeedBleedRate;
			DefaultAttackSpeedRate = AttackSpeedRate;
		}

		float spRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.GetSpRate(EquipWeapon.type, unit.Card.TribeTypes) : 0f;
		float speedRate = inGameLeaderSkillManager != null ? inGameLeaderSkillManager.GetSpeedUpRate(EquipWeapon.type, unit.Card.TribeTypes) : 0f;

		spLeaderSkillRate = spRate;
		AddSpeedRate += speedRate;

		// Sp equals MaxSp at this point, so the SP thresholds are fractions of full SP.
		foreach (var condition in multiSpPinchConditions)
		{
			condition.invokeSp = Util.Ftoi((int)Sp * condition.invokeSpRate);
		}
		foreach (var condition in multiSpEnoughConditions)
		{
			condition.invokeSp = Util.Ftoi((int)Sp * condition.invokeSpRate);
		}

		defence.WeaponAttributeBlock.SlashBlock   = (int)unit.Card.slashBlock;
		defence.WeaponAttributeBlock.BeatBlock    = (int)unit.Card.beatBlock;
		defence.WeaponAttributeBlock.StabBlock    = (int)unit.Card.stabBlock;
		defence.WeaponAttributeBlock.MagicBlock   = (int)unit.Card.magicBlock;
		defence.AttributeBlock.FireBlock       = (int)unit.Card.fireBlock;
		defence.AttributeBlock.WaterBlock      = (int)unit.Card.waterBlock;
		defence.AttributeBlock.ThunderBlock    = (int)unit.Card.thunderBlock;
		defence.AttributeBlock.DarkBlock       = (int)unit.Card.darkBlock;
		defence.AttributeBlock.LightBlock      = (int)unit.Card.lightBlock;

		// Created after SetupDefaultDefenceParam has filled the resistance block, so it sees those
		// values.
		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);

		InitWeaponActionSkill(unit);
		SetupParameterFromRetinueSkill();
		SetupHandicap();

		// SetHpInfo runs after all the setup calls above.
		SetHpInfo();

		if (PvpManager.IsValid() )
		{
			// PvP starts with empty SP while MaxSp and the SP thresholds keep their full-SP
			// values.
			Sp = (XorInt)0;
		}
	}

	/// <summary>
	/// Knockback thresholds are fixed at 10, 30 and 100, and faint at 100. Every other resistance
	/// starts from 100 and is scaled by the card's block percentage: a block of 50 gives 150, and
	/// -20 gives 80. It reads the unit field, which SetupParameterFromUnitModel assigns before
	/// calling it.
	/// </summary>
	protected void SetupDefaultDefenceParam()
	{
		defence.StatusAilmentsBlock.knockBack[0] = 10;
		defence.StatusAilmentsBlock.knockBack[1] = 30;
		defence.StatusAilmentsBlock.knockBack[2] = 100;
		defence.StatusAilmentsBlock.faint = 100;
		defence.StatusAilmentsBlock.flame = (int)(100 * (1 + (((int)unit.Card.flameBlock) / 100f)));
		defence.StatusAilmentsBlock.slow = (int)(100 * (1 + (((int)unit.Card.slowBlock) / 100f)));
		defence.StatusAilmentsBlock.shock = (int)(100 * (1 + (((int)unit.Card.shockBlock) / 100f)));
		defence.StatusAilmentsBlock.poison = (int)(100 * (1 + (((int)unit.Card.poisonBlock) / 100f)));
		defence.StatusAilmentsBlock.spPoison = (int)(100 * (1 + (((int)unit.Card.spPoisonBlock) / 100f)));
		defence.StatusAilmentsBlock.skillBan = (int)(100 * (1 + (((int)unit.Card.skillBanBlock) / 100f)));
		defence.StatusAilmentsBlock.conversion = (int)(100 * (1 + (((int)unit.Card.conversionBlock) / 100f)));
		defence.StatusAilmentsBlock.dark = (int)(100 * (1 + (((int)unit.Card.darkBlock) / 100f)));
		defence.StatusAilmentsBlock.freeze = (int)(100 * (1 + (((int)unit.Card.freezeBlock) / 100f)));
		defence.StatusAilmentsBlock.sleep = (int)(100 * (1 + (((int)unit.Card.sleepBlock) / 100f)));
		defence.StatusAilmentsBlock.confusion = (int)(100 * (1 + (((int)unit.Card.confusionBlock) / 100f)));
		defence.StatusAilmentsBlock.chocolateCovered = (int)(100 * (1 + (((int)unit.Card.chocolateCoveredBlock) / 100f)));
	}

	/// <summary>
	/// A minimal setup from a card: the default weapon for its type and raw card HP, with no
	/// bonuses, clamp or SP.
	/// </summary>
	public void SetupParameterFromCardModel(CardModel.Param card)
	{
		SetupWeapon(WeaponModel.GetDefaultWeapon(card.WeaponType));
		int hp = (int)card.hp;

		this.MaxHp = hp;
		this.Hp = hp;
		skill2category = card.extraSkillCategory;

		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		SetHpInfo();
	}

	/// <summary>
	/// Enemy setup. A NONE weapon id falls back to the default weapon for a type taken from the
	/// monster's modelId: 1203456 / 100000 = 12, then % 10 = 2. The HP thresholds are recomputed
	/// after the base setup, which they follow.
	/// </summary>
	public override void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
	{
		this.SetupDefaultDefenceParam();

		if((int)enemy.param.weaponId == (int)WeaponModel.WEAPON_ID.NONE)
		{
			SetupWeapon(WeaponModel.GetDefaultWeapon((Refer.WeaponType)((MonsterTable.Datas[(int)enemy.param.monsterId].modelId / 100000) % 10)));
		}else{
			SetupWeapon((int)enemy.param.weaponId);
		}

		base.SetupParameterFromEnemyData(enemy);

		PatienceHp = (XorInt)Util.Ftoi(Hp * patienceRate);

		foreach (var condition in hpPinchConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}
		foreach (var condition in hpEnoughConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}

		foreach (var condition in multiHpPinchConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}
		foreach (var condition in multiHpEnoughConditions)
		{
			condition.invokeHp = Util.Ftoi(Hp * condition.invokeHpRate);
		}

		// Enemy-controlled players always get a combo count of 1.
		ComboNum = 1;

		statusAilments = new StatusAilments(defence.StatusAilmentsBlock);
		SetHpInfo();
	}

	/// <summary>
	/// Resets the penetrate type to NONE and clears the action-skill category buffs.
	/// </summary>
	void InitParameterFromPassiveSkill()
	{
		m_penetrateType = PassiveSkill.PenetrateType.NONE;

		InitActionSkillCategoryBuff();
	}

	/// <summary>
	/// The parameter object is created once and re-initialised on later calls; the enabled flag is
	/// cached from it after Init.
	/// </summary>
	void InitMentalUpsage()
	{
		if (paramMentalUpsage == null)
		{
			paramMentalUpsage = new MentalUpsageParam();
		}

		paramMentalUpsage.Init(this);

		isEnableMentalUpsage = paramMentalUpsage.IsEnableMentalUpsage();
	}

	public void ResetMentalUpsageAtkHitCount()
	{
		if (paramMentalUpsage != null)
		{
			paramMentalUpsage.ResetMentalUpSageAtkHitCount();
		}
	}

	/// <summary>
	/// Ends and removes the status when it is present; the attack hit count is reset either way.
	/// </summary>
	public void RemoveAllMentalUpsage()
	{
		CharacterStatus mentalUpsageStatus = GetStatus(Refer.Status.MentalUpsage);
		if (mentalUpsageStatus != null)
		{
			mentalUpsageStatus.End();
			RemoveStatus(Refer.Status.MentalUpsage);
		}

		ResetMentalUpsageAtkHitCount();
	}

    public void RemoveShieldLevelBuff()
    {
        CharacterStatus shieldLevelBuffStatus = GetStatus(Refer.Status.ShieldLevelBuff);
        if (shieldLevelBuffStatus != null)
        {
            shieldLevelBuffStatus.End();
            RemoveStatus(Refer.Status.ShieldLevelBuff);
        }
    }
}
