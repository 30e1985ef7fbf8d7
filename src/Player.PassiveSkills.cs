/*
 * Folds the player's passive skills into the player's combat parameters. It runs any init helpers,
 * then walks every skill once. Along the way it adds flat values or rates into fields, appends
 * condition objects to lists for later checks, and sets immunity flags. Party-dependent bonuses
 * count the units of the current party, which is found one way for 2-player coop, 4-player coop,
 * PvP and other play. Three totals are built as floats and converted once at the end, and the SP
 * cost reduction is capped last.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
	//==パッシブスキル用パラメータセットアップ
	private void SetupParameterFromPassiveSkill ()
	{
		// 自身を診る系のパラメータアップを設定
		if (this.PassiveSkills == null) {
			// With no skill list the method returns before any of the init calls below, so none of
			// the init work or accumulation happens in that case.
			return;
		}

		// The loop below only adds onto these fields and lists (+=, Add), so whatever these init
		// calls leave behind is the base that skill values are stacked on.
		this.InitParameterFromPassiveSkill();	// 初期設定
		// ステータス異常異常スキルのタイプ別設定初期化
		this.InitBadStatusKiller ();
		// Kill時効果系の初期化
		this.InitKillGainParams();
		// Kill時Buff系の初期化
		this.InitKillBuff ();
		// 被反撃時Buff系の初期化
		this.OnCounterBuff.Init(this);
		
		// 体力消費の増減率
		this.InitMentalUpsage();

		// パッシブスキルをもとに各種設定
		float totalHealUp = 0;
		// These three totals are summed as floats across all skills and converted once after the
		// loop, so fractions combine first: two skills giving 0.5 heal each reach Ftoi as 1.0.
		float totalSprUp = 0;
		float totalSprMaxUp = 0;

		// Every skill goes through the whole loop body, so one skill can feed many unrelated
		// sections at once.
		foreach ( var passive in this.PassiveSkills ) {
			// ValueType decides whether this skill's numbers are flat additions (Value) or rates
			// (Rate); a skill of any other type adds nothing in this switch.
			switch ( (Refer.ValueType)passive.ValueType )
			{
			case Refer.ValueType.Value:
				this.hpUpValue               += passive.HpUpValue;
				this.spUpValue               += passive.SpUpValue;
				this.atkUpValue              += passive.AtkUpValue;
				this.defUpValue              += passive.DefUpValue;
				this.hitUpValue              += passive.HitUpValue;
				totalSprUp                   += passive.AttackSprUpValue;
				totalSprMaxUp                += passive.AttackSprMaxUpValue;
				this.BuffTimeUpValue         += passive.BuffTimeUpValue;
				totalHealUp                  += passive.HealUpValue;
				this.sensorUpValue           += passive.SensorUpValue;
				this.shieldUpValue           += passive.ShieldUpValue;
				this.shieldSPRUpValue        += passive.ShieldSPRUpValue;
				this.BackAttackDamageUpValue += passive.BackAttackDamageUpValue;
				// Counter SPR bonuses are kept per action id: the first skill for an id creates
				// the entry and later ones add to it, e.g. ids 7→10 and 7→5 give 15. Every
				// Value-type skill writes under whatever id it carries, even with a zero value.
				if(!this.counterSPRUpValue.ContainsKey(passive.CounterSPRUpActionId)) {
					this.counterSPRUpValue.Add(passive.CounterSPRUpActionId, passive.CounterSPRUpValue);
				}
				else {
					this.counterSPRUpValue[passive.CounterSPRUpActionId] += passive.CounterSPRUpValue;
				}
				break;
			// Rate-type skills feed the rate counterparts, plus several rates that have no
			// Value-type branch at all (buff boost, counter damage, just-touch and just-dodge
			// sizes, SP distribution).
			case Refer.ValueType.Rate:
				this.hpUpRate                   += passive.HpUpRate;
				this.spUpRate                   += passive.SpUpRate;
				this.atkUpRate                  += passive.AtkUpRate;
				this.defUpRate                  += passive.DefUpRate;
				this.hitUpRate                  += passive.HitUpRate;
				this.BuffTimeUpRate             += passive.BuffTimeUpRate;
				this.BuffBoostRate              += passive.BuffBoostRate;
				this.OrchestraBuffBoostRate		+= passive.OrchestraBuffBoostRate;
				this.HealUpRate                 += passive.HealUpRate;
				this.sensorUpRate               += passive.SensorUpRate;
				this.shieldUpRate               += passive.ShieldUpRate;
				this.BackAttackDamageUpRate     += passive.BackAttackDamageUpRate;
				this.CounterAttackDamageUpRate  += passive.CounterAttackDamageUpRate;
				this.CounterAttackElementUpRate += passive.CounterAttackElementUpRate;
				this.JustTouchTimeUpRate        += passive.counterTimeUp.justTouchTimeUpRate;
				this.JustDodgeColliderSizeUpRate+= passive.counterTimeUp.justDodgeColliderSizeUpRate;
				this.spDistributeRate			+= passive.SpDistributeRate;
				break;
			}

			// A nonzero action id replaces the previous one, so when several skills carry one, the
			// last skill in the list decides rollingActionId.
			if(passive.counterTimeUp.actionId != 0) {
				this.rollingActionId = passive.counterTimeUp.actionId;
			}

			// These lines run for every skill whatever its ValueType. SpOffRate lowers SP cost and
			// SpLeakRate raises it back, so the net can go below zero; only the upper side is
			// capped after the loop.
			this.SpCostReductionRate     += passive.SpOffRate;
			this.SpCostReductionRate     -= passive.SpLeakRate;
			this.damageTakenOffRate      += passive.DamageOffRate;
			this.damageTakenOffFlyingRate      += passive.DamageOffWhileFlyingRate;
			this.DamageHpAbsorptionRate  += passive.HpAbsorptionRate;
			this.CounterRate             += passive.CounterRate;
			this.CounterSpRecoverValue   += passive.CounterSpRecoverValue;

			// Hate is split by the same ValueType rule: Value skills add a flat amount, Rate
			// skills add to the ratio.
			switch ( (Refer.ValueType)passive.ValueType )
			{
			case Refer.ValueType.Value:
				this.AddHatePlus  += passive.HateAddValue;
				break;
			case Refer.ValueType.Rate:
				this.AddHateRatio += passive.HateAddRate;
				break;
			}

			// Regeneration follows the same split: a flat value for Value skills, a rate for Rate
			// skills.
			switch ( (Refer.ValueType)passive.ValueType )
			{
			case Refer.ValueType.Value:
				this.hpRegenerationValue += passive.HpRegenerationValue;
				break;
			case Refer.ValueType.Rate:
				this.hpRegenerationRate  += passive.HpRegenerationRate;
				break;
			}

			this.ActionSkillBuffRate += passive.ActionSkillBuffRate;
			this.AttackSpeedRate     += passive.AttackSpeedUp;
			// DefaultAttackSpeedRate is re-copied every time AttackSpeedRate changes in this loop,
			// so after the last skill it equals the final accumulated attack speed.
			this.DefaultAttackSpeedRate = this.AttackSpeedRate;

			this.AddSpeedRate        += passive.MoveSpeedUp;

			if ( passive.HasReduceChargeTime )
				this.ReduceChargeTimeRate += passive.reduceChargeTimeRate;

			// A chargeMode of -1 marks an unused charge-up. Each valid one is copied into its own
			// ChargeUpInfo and appended, so several charge-ups coexist in the list instead of
			// being merged.
			if(passive.ChargeUp != null && passive.ChargeUp.chargeMode != -1) {
				var chargeUpInfo = new PassiveSkill.ChargeUpInfo();
				chargeUpInfo.Set(passive.ChargeUp);
				this.chargeUpInfoArray.Add(chargeUpInfo);
			}

			// Only positive just-guard recovery rates are added; zero or negative values are
			// skipped.
			if(passive.JustGuardHpRecoverRate > 0.0f) {
				this.justGuardHpRecoverRate += passive.JustGuardHpRecoverRate;
			}
			if(passive.JustGuardSpRecoverRate > 0.0f) {
				this.justGuardSpRecoverRate += passive.JustGuardSpRecoverRate;
			}

			// One guarding skill is enough to set the flag; the guard rates of all guarding skills
			// are summed.
			if(passive.HasGuard) {
				this.hasGuard = true;
				this.guardRate += passive.GuardRate;
			}

			// Instant death works the same way: the flag turns on once, and the rates add up.
			if(passive.HasInstantDeath) {
				this.HasInstantDeath = true;
				this.InstantDeathRate += passive.InstantDeathRate;
			}

			if(passive.EnableSpreadBuff) {
				this.m_EnableSpreadReinforcement |= passive.EnableSpreadBuff;
			}

			// Penetration is handled by UpdatePassiveSkillPenetrate, and only for skills whose
			// type is not None.
			if(passive.penetrateType != PassiveSkill.PenetrateType.None) {
				this.UpdatePassiveSkillPenetrate(passive);
			}

			// Each pinch skill adds its own condition (HP threshold plus boost) rather than
			// merging with others, so two pinch skills stay as two entries.
			if ( passive.HasPinch ) {
				var pinch = new PassiveSkillCondition();
				pinch.invokeHpRate = passive.PinchHpRate;
				pinch.boostRate	= passive.PinchStatusBoostRate;
				this.hpPinchConditions.Add( pinch );
			}

			// The multi-pinch version carries separate boost rates per stat, again one entry per
			// skill.
			if ( passive.HasMultiPinch ) {
				var multiPinch = new PassiveSkillMultiCondition();
				multiPinch.invokeHpRate = passive.MultiPinchHpRate;
				multiPinch.boostRate	= passive.MultiPinchStatusBoostRate;
				multiPinch.atkBoostRate = passive.MultiPinchAtkBoostRate;
				multiPinch.defBoostRate = passive.MultiPinchDefBoostRate;
				multiPinch.hitBoostRate = passive.MultiPinchHitBoostRate;
				multiPinch.atkSpeedBoostRate = passive.MultiPinchAtkSpeedBoostRate;
				multiPinch.moveSpeedBoostRate = passive.MultiPinchMoveSpeedBoostRate;
				multiPinch.spBoostRate = passive.MultiPinchSpBoostRate;
				this.multiHpPinchConditions.Add( multiPinch );
			}

			// The SP-based multi-pinch keys on an SP rate threshold instead of HP.
			if(passive.HasMultiSpPinch) {
				var multiSpPinch = new PassiveSkillMultiSpCondition();
				multiSpPinch.invokeSpRate = passive.MultiPinchSpRate;
				multiSpPinch.attackBoostRate = passive.MultiSpPinchAttackBoostRate;
				multiSpPinch.actionBoostRate = passive.MultiSpPinchActionBoostRate;
				this.multiSpPinchConditions.Add( multiSpPinch );
			}

			// Ailment up and ailment down conditions are built from the whole skill object and
			// kept in separate lists.
			if ( passive.HasStatusAilmentUp ) {
				var statusAilment = new StatusAilmentCondition(passive);
				this.statusAilmentCondtions.Add(statusAilment);
			}

			if (passive.HasStatusAilmentDown) {
				var statusAilment = new StatusAilmentConditionDown(passive);
				this.statusAilmentCondtionsDown.Add(statusAilment);
			}

			// Only the group id is recorded for each race-killer skill.
			if(passive.HasRaceKiller) {
				var raceKiller = new RaceKillerSkillData();
				raceKiller.groupId = passive.RaceKillerGroupId;
				psRaceKillerSkillData.Add(raceKiller);
            }

			// A target status must be below 105 before it is used as a BadStatusKiller slot.
			// Ratios stack per slot, e.g. two skills targeting status 3 with 0.2 each give 0.4.
			if ( passive.BadStatusKiller != null && passive.BadStatusKiller.IsActive ) {
				int targetStatus = passive.BadStatusKiller.TargetStatus;
				if(targetStatus < 105) {
					HasBadStatusKiller = true;
					BadStatusKiller[targetStatus] += passive.BadStatusKiller.Ratio;
				}
			}
			// The multi version adds the same ratio to every listed status and shares the slots of
			// the single version, so both kinds stack on one status.
			if(passive.MultiBadStatusKiller != null && passive.MultiBadStatusKiller.IsActive) {
				foreach(var targetStatus in passive.MultiBadStatusKiller.TargetStatuses) {
					if(targetStatus < 105) {
						HasBadStatusKiller = true;
						BadStatusKiller[targetStatus] += passive.MultiBadStatusKiller.Ratio;
					}
				}
			}

			// Kill-gain HP/SP rates and flat values from every kill-gain skill are summed into
			// shared fields.
			if(passive.HasKillGain) {
				hasKIllGain |= true;
				hpKillGainRate += passive.HPKillGainRate;
				hpKillGainValue += passive.HPKillGainValue;
				spKillGainRate += passive.SPKillGainRate;
				spKillGainValue += passive.SPKillGainValue;
			}
			
			// The kill buff blocks run only when OnKillBuff exists; with it null, kill buff skills
			// are passed over.
			if ( null != OnKillBuff ) {
				// ステータスアップ
				if ( passive.HasKillBuff && passive.OnKillBuff != null) {
					hasKillBuff =  true;
					KillBuffParam kp = OnKillBuff;
					// Each kill stat buff becomes its own unit with its own BuffCountMax, so
					// skills with different limits are not merged.
					KillBuffParamUnit kpu = new KillBuffParamUnit();
					kpu.BuffCountMax		= passive.OnKillBuff.buffLimitCount;
					kpu.addAtkRateUnit		= passive.OnKillBuff.atkUpRate;
					kpu.addDefRateUnit		= passive.OnKillBuff.defUpRate;
					kpu.addHitRateUnit		= passive.OnKillBuff.hitUpRate;
					kpu.addAtkValueUnit		= passive.OnKillBuff.atkUpValue;
					kpu.addDefValueUnit		= passive.OnKillBuff.defUpValue;
					kpu.addHitValueUnit		= passive.OnKillBuff.hitUpValue;
					kpu.addAtkSpeedRateUnit	= passive.OnKillBuff.atkSpeedUpRate;
					kpu.addMoveSpeedRateUnit= passive.OnKillBuff.moveSpeedUpRate;
					
					kp.AddBuffParam ( kpu );
				}
				// 効果系アップ
				if ( passive.HasKillSpecialBuff && passive.OnKillSpecialBuff != null ) {
					hasKillBuff =  true;
					KillBuffParam kp = OnKillBuff;
					// Special kill buffs (damage cut, heal, action skill, SP cost) are added as a
					// separate unit from the stat buff, even for the same skill.
					KillBuffParamUnit kpu = new KillBuffParamUnit();
					kpu.BuffCountMax						= passive.OnKillSpecialBuff.buffLimitCount;
					kpu.addDamageCutRateUnit				= passive.OnKillSpecialBuff.damageCutRate;
					kpu.addHealUpRateUnit					= passive.OnKillSpecialBuff.healUpRate;
					kpu.addActionSkillDamageRateUnit		= passive.OnKillSpecialBuff.actionSkillDamageRate;
					kpu.addActionSkillRateUnit				= passive.OnKillSpecialBuff.actionSkillRate;
					kpu.addSpOffRateUnit					= passive.OnKillSpecialBuff.spOffRate;
					
					kp.AddBuffParam ( kpu );
				}
				// 属性系アップ
				if ( passive.HasKillElementParam && passive.OnKillElementParam != null ) {
					hasKillBuff =  true;
					KillBuffParamUnit kpu = new KillBuffParamUnit();
					kpu.BuffCountMax						= passive.OnKillElementParam.buffLimitCount;
					// Six element slots are copied index by index for both the normal and the
					// action-skill element rates.
					for(int element = 0; element < 6; element++) {
						kpu.addElementNormalUpRateUnitArray[element]		= passive.OnKillElementParam.ElementNormalUpRateArray[element];
						kpu.addElementActionSkillUpRateUnitArray[element]	= passive.OnKillElementParam.ElementActionSkillUpRateArray[element];
					}
					OnKillBuff.AddBuffParam( kpu );
				}
			}

			// Counter buff parameters are handed to OnCounterBuff, which was initialised before
			// the loop.
			if(passive.HasCounterBuff) {
				hasCounterBuff = true;
				OnCounterBuff.SetCounterBuff(passive.counterBuffParam);
			}

			// バフ回数に応じたパラメータUP
			if(passive.HasParameterUpBuffNumBoost) {
				// Buff-count-based parameter boosts are accumulated through
				// OnParameterUpBuffNumBoost.
				hasParameterUpBuffNumBoost = true;
				OnParameterUpBuffNumBoost.AddParamter(passive.parameterUpBuffNumBoostParam);
			}

			// Enough conditions are the high-HP counterpart of the pinch entries and are built the
			// same way, one entry per skill.
			if ( passive.HasHpEnough ) {
				var enough = new PassiveSkillCondition();
				enough.invokeHpRate = passive.EnoughHpRate;
				enough.boostRate	= passive.EnoughStatusBoostRate;
				this.hpEnoughConditions.Add( enough );
			}

			if ( passive.HasMultiHpEnough ) {
				var multiEnough = new PassiveSkillMultiCondition();
				multiEnough.invokeHpRate = passive.MultiEnoughHpRate;
				multiEnough.boostRate	= passive.MultiEnoughStatusBoostRate;
				multiEnough.atkBoostRate = passive.MultiEnoughAtkBoostRate;
				multiEnough.defBoostRate = passive.MultiEnoughDefBoostRate;
				multiEnough.hitBoostRate = passive.MultiEnoughHitBoostRate;
				multiEnough.atkSpeedBoostRate = passive.MultiEnoughAtkSpeedBoostRate;
				multiEnough.moveSpeedBoostRate = passive.MultiEnoughMoveSpeedBoostRate;
				multiEnough.spBoostRate = passive.MultiEnoughSpBoostRate;
				this.multiHpEnoughConditions.Add( multiEnough );
			}

			if(passive.HasMultiSpEnough) {
				var multiSpEnough = new PassiveSkillMultiSpCondition();
				multiSpEnough.invokeSpRate = passive.MultiEnoughSpRate;
				multiSpEnough.attackBoostRate = passive.MultiSpEnoughAttackBoostRate;
				multiSpEnough.actionBoostRate = passive.MultiSpEnoughActionBoostRate;
				this.multiSpEnoughConditions.Add( multiSpEnough );
			}

			// Patience keeps the lowest rate seen: starting from whatever patienceRate held
			// before, skills with 0.5 and 0.2 leave 0.2.
			if ( passive.HasPatience ) {
				HasPatience = true;
				if ( passive.PatienceRate < this.patienceRate ) {
					this.patienceRate = passive.PatienceRate;
				}
			}

			if ( passive.HasHpSpRatioUp ) {
				// A fresh HpSpRatioUpParam is filled field by field from the skill's settings and
				// appended, one per skill.
				PassiveSkill.HpSpRatioUpParam p = new PassiveSkill.HpSpRatioUpParam ();
				p.IsSpRate = passive.OnHpSpRatioUp.IsSpRate;
				p.IsRunShort = passive.OnHpSpRatioUp.IsRunShort;
				p.atkRate = passive.OnHpSpRatioUp.atkRate;
				p.defRate = passive.OnHpSpRatioUp.defRate;
				p.hitRate = passive.OnHpSpRatioUp.hitRate;
				p.spdRate = passive.OnHpSpRatioUp.spdRate;
				p.atkSpdRate = passive.OnHpSpRatioUp.atkSpdRate;
				p.actionSkillDamageRate = passive.OnHpSpRatioUp.actionSkillDamageRate;
				this.hpSpRatioUpConditions.Add ( p );
			}

			if ( passive.HasTribeGroupUp ) {
				// grNum counts the party units of the skill's tribe. Which units make up the party
				// depends on the mode branches below, and each stat is then scaled by this count.
				int grNum = 0;
				//2pcoopの場合は、作っている側が　カード　のパラメータ情報にボディを反映するようにしている.
				//そのため、上側の共通処理だと 二重にパラメータ加算 が行われてしまっているため、
				//一度、このプレイヤーで提供されたユニットなのかを判定して処理を振り分ける
				if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
					// Whether this unit's card is among the local player's stock cards decides
					// whose units are counted: the local deck's hand units, or the buddy's units.
					bool isStockCard = 0 < Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == unit.Card.ucId).Count();
					if(isStockCard) {
						//2pの場合、デッキの中に含まっていれば計算
						foreach(UnitModel.Param p in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits) {
							if(p.Card.IsTribe(passive.TribeGroupUpTribe) == true) {
								grNum++;
							}
						}
					}
					else {
						//1pの場合、全部なので反映
						foreach(UnitModel.Param p in Singleton<CoopManager>.I.buddyInfo.UnitParams) {
							if(p.Card.IsTribe(passive.TribeGroupUpTribe) == true) {
								grNum++;
							}
						}
					}
				}
				else if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {
					// In 4-player coop each APPLIED slot gives at most one unit. Slots with no
					// client info or no unit param are skipped.
					for(int i = 0 ; i < 4 ; i++) {
						if(CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED) { continue; }

						CoopManager.ClientInfo info = CoopManager.I.SlotList[i].clientInfo;
						if(info == null) { continue; }

						UnitModel.Param p = info.UnitParam;
						if(p == null) { continue; }
						if(p.Card.IsTribe(passive.TribeGroupUpTribe) == true) {
							grNum++;
						}
					}
				}
				else if(Singleton<PvpManager>.IsValid()) {
                    // In PvP the player's own PvP deck is used if it contains this unit (matched
                    // by UeId); otherwise the opponent's deck is counted. An empty or null deck
                    // leaves grNum at 0.
                    DeckModel.Param pvp_deck = GlobalDataManager.I.m_Player.pvp_deck;
                    if(GlobalDataManager.I.m_Player.pvp_deck.HandUnits.Find(u => u.UeId == unit.UeId) == null)
                    {
                        pvp_deck = GlobalDataManager.I.m_Player.opp_pvp_deck;
                    }
                    if (pvp_deck != null && pvp_deck.HandUnits.Count > 0)
                    {
                        foreach (UnitModel.Param p in pvp_deck.HandUnits)
                        {
                            if (p.Card.IsTribe(passive.TribeGroupUpTribe) == true)
                            {
                                grNum++;
                            }
                        }
                    }
                }
				else {
					//足りない場合、元のカードを含んでいる中で計算
					foreach(UnitModel.Param p in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits) {
						if(p.Card.IsTribe(passive.TribeGroupUpTribe) == true) {
							grNum++;
						}
					}
					//加えて、 助っ人ユニットの計算を行う.
					//この時の条件は別に4人編成じゃなくてもいい.
					//coopの場合、helperを持っていないため、undefが返ってくる
					//マニュアルの表記で対象が非coopと明記されているため、スキル対象として使わない
					//スキルに関わらず 編成に含んでいて助っ人されている状態のカードのパラメータアップ
					//同じキャラでパラメータ上昇が乗るため、注意が必要
					UnitModel.Param helper = GlobalDataManager.I.m_Helper;
					if(helper != null && helper.Card.IsTribe(passive.TribeGroupUpTribe) == true) {
						grNum++;
					}
				}


				// Value skills add the per-unit amount times grNum. Rate skills treat the amount
				// as a percent: TribeGroupUpAtk 5 with 3 matching units adds 0.15 to atkUpRate, or
				// 15 to atkUpValue under Value.
				switch ( passive.ValueType )
				{
				case (int)Refer.ValueType.Value:
					this.hpUpValue    += passive.TribeGroupUpHp * grNum;
					this.spUpValue    += passive.TribeGroupUpSp * grNum;
					this.atkUpValue   += passive.TribeGroupUpAtk * grNum;
					this.defUpValue   += passive.TribeGroupUpDef * grNum;
					this.hitUpValue   += passive.TribeGroupUpHit * grNum;
					break;
				case (int)Refer.ValueType.Rate:
					this.hpUpRate     += passive.TribeGroupUpHp / 100f * grNum;
					this.spUpRate     += passive.TribeGroupUpSp / 100f * grNum;
					this.atkUpRate    += passive.TribeGroupUpAtk / 100f * grNum;
					this.defUpRate    += passive.TribeGroupUpDef / 100f * grNum;
					this.hitUpRate    += passive.TribeGroupUpHit / 100f * grNum;
					break;
				}
			}
			
			//ステータス　自身からみて　クラス内の違うキャラクターにつき
			//イーズ　装備をかんがえて.
			//計算にキャラクター種類を加算する
			if(passive.HasEffectPerCharacterType) {
				// Effects per character type are applied only to Rate skills, and unlike the tribe
				// bonus they are not divided by 100; each amount is multiplied by the count
				// CountOfCharacterType returns.
				int countCharacter = CountOfCharacterType(passive.EPCTType);
				if(passive.ValueType == (int)Refer.ValueType.Rate) {
					this.SpCostReductionRate += passive.EPCTSpCut * countCharacter;
					this.ActionSkillBuffRate += passive.EPCTActionSkillUp * countCharacter;
					this.AttackSpeedRate += passive.EPCTAttackSpeedUp * countCharacter;
					this.DefaultAttackSpeedRate = this.AttackSpeedRate;
					this.AddSpeedRate += passive.EPCTMoveSpeedUp * countCharacter;
					this.damageTakenOffRate += passive.EPCTDamageCut * countCharacter;
				}
			}

			if(passive.HasJobGroupUp) {
				// A HashSet counts each weapon type once, so a party of sword, sword and bow plus
				// a bow helper gives a count of 2.
				var calcWeaponFilter = new HashSet<Refer.WeaponType>();

				//2pcoopの場合は、作っている側が　カード　のパラメータ情報にボディを反映するようにしている.
				//そのため、上側の共通処理だと 二重にパラメータ加算 が行われてしまっているため、
				//一度、このプレイヤーで提供されたユニットなのかを判定して処理を振り分ける
				if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
					// The 2-player split matches the tribe bonus: the local deck's hand units if
					// this card is a stock card, the buddy's units otherwise.
					bool isStockCard = 0 < Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == unit.Card.ucId).Count();
					if(isStockCard) {
						//2pの場合、デッキの中に含まっていれば計算
						foreach(UnitModel.Param param in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits) {
							calcWeaponFilter.Add(param.Card.WeaponType);
						}
					}
					else {
						//1pの場合、全部なので反映
						foreach(UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams) {
							calcWeaponFilter.Add(param.Card.WeaponType);
						}
					}
				}
				else if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {
					// 4-player coop collects one weapon type per APPLIED slot that has both client
					// info and a unit param.
					for(int i = 0 ; i < 4 ; i++) {
						if(CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED) { continue; }

						CoopManager.ClientInfo info = CoopManager.I.SlotList[i].clientInfo;
						if(info == null) { continue; }

						UnitModel.Param param = info.UnitParam;
						if(param == null) { continue; }
						calcWeaponFilter.Add(param.Card.WeaponType);
					}
				}
				else {
					//無い場合は、元に戻して反映
					foreach(UnitModel.Param param in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits) {
						calcWeaponFilter.Add(param.Card.WeaponType);
					}

					//加えて、 助っ人ユニットの計算を行う.
					//この時の条件は別に4人編成じゃなくてもいい.
					//coopの場合、helperを持っていないため、undefが返ってくる
					//マニュアルの表記で対象が非coopと明記されているため、スキル対象として使わない
					//スキルに関わらず 編成に含んでいて助っ人されている状態のカードのパラメータアップ
					//同じキャラでパラメータ上昇が乗るため、注意が必要
					UnitModel.Param helper = GlobalDataManager.I.m_Helper;
					if(helper != null) {
						calcWeaponFilter.Add(helper.Card.WeaponType);
					}
				}

				// The scaling matches the tribe bonus, with the number of distinct weapon types in
				// place of the unit count, and percent values divided by 100 for Rate skills.
				switch ( passive.ValueType )
				{
				case (int)Refer.ValueType.Value:
					this.hpUpValue    += passive.JobGroupUpHp  * calcWeaponFilter.Count;
					this.spUpValue    += passive.JobGroupUpSp  * calcWeaponFilter.Count;
					this.atkUpValue   += passive.JobGroupUpAtk * calcWeaponFilter.Count;
					this.defUpValue   += passive.JobGroupUpDef * calcWeaponFilter.Count;
					this.hitUpValue   += passive.JobGroupUpHit * calcWeaponFilter.Count;
					break;
				case (int)Refer.ValueType.Rate:
					this.hpUpRate     += passive.JobGroupUpHp  / 100f * calcWeaponFilter.Count;
					this.spUpRate     += passive.JobGroupUpSp  / 100f * calcWeaponFilter.Count;
					this.atkUpRate    += passive.JobGroupUpAtk / 100f * calcWeaponFilter.Count;
					this.defUpRate    += passive.JobGroupUpDef / 100f * calcWeaponFilter.Count;
					this.hitUpRate    += passive.JobGroupUpHit / 100f * calcWeaponFilter.Count;
					break;
				}
		
			}

			if(passive.HasParameterUpWithChara) {
				//特定のキャラがいればパラメータ上昇
				bool isActivateParameterUpWithChara = false;

				//2pcoopの場合は、作っている側が　カード　のパラメータ情報にボディを反映するようにしている.
				//そのため、上側の共通処理だと 二重にパラメータ加算 が行われてしまっているため、
				//一度、このプレイヤーで提供されたユニットなのかを判定して処理を振り分ける
				if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop2p) {
					// In 2-player coop the local deck is searched first, and the buddy's units
					// only if there was no match and buddy info exists.
					foreach(UnitModel.Param param in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits) {
						if(isEnableParameterUpWithCharaCardId(passive,param.Card.cardId)){
							isActivateParameterUpWithChara = true;
							break;
						}
					}
					if (isActivateParameterUpWithChara == false && Singleton<CoopManager>.I.buddyInfo != null) {
						foreach(UnitModel.Param param in Singleton<CoopManager>.I.buddyInfo.UnitParams) {
							if(isEnableParameterUpWithCharaCardId(passive,param.Card.cardId)){
								isActivateParameterUpWithChara = true;
								break;
							}
						}
					}
				}
				else if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4) {
					for(int i = 0 ; i < 4 ; i++) {
						if(CoopManager.I.SlotList[i].status != RoomModel.SlotInfo.Status.APPLIED) { continue; }

						CoopManager.ClientInfo info = CoopManager.I.SlotList[i].clientInfo;
						if(info == null) { continue; }

						UnitModel.Param param = info.UnitParam;
						if(param == null) { continue; }
						if(isEnableParameterUpWithCharaCardId(passive,param.Card.cardId)){
							isActivateParameterUpWithChara = true;
							break;
						}
					}
				}
				else {
					//2pcoopでなかった場合は、全部なので反映
					foreach(UnitModel.Param param in GlobalDataManager.I.m_Player.CurrentDeck.HandUnits) {
						if(isEnableParameterUpWithCharaCardId(passive,param.Card.cardId)){
							isActivateParameterUpWithChara = true;
							break;
						}
					}
					if(isActivateParameterUpWithChara == false) {
						UnitModel.Param helper = GlobalDataManager.I.m_Helper;
						if(helper != null && isEnableParameterUpWithCharaCardId(passive,helper.Card.cardId)) {
							isActivateParameterUpWithChara = true;
						}
					}
				}

				// The Rate branch also raises attack speed and re-syncs DefaultAttackSpeedRate;
				// the Value branch has no attack speed part.
				if(isActivateParameterUpWithChara){
					switch ( passive.ValueType )
					{
					case (int)Refer.ValueType.Value:
						this.atkUpValue   += passive.ParameterUpWithCharaAtk;
						this.defUpValue   += passive.ParameterUpWithCharaDef;
						this.hitUpValue   += passive.ParameterUpWithCharaHit;
						break;
					case (int)Refer.ValueType.Rate:
						this.atkUpRate    += passive.ParameterUpWithCharaAtk /	100f;
						this.defUpRate    += passive.ParameterUpWithCharaDef /	100f;
						this.hitUpRate    += passive.ParameterUpWithCharaHit /	100f;
						this.AttackSpeedRate    += passive.ParameterUpWithCharaAtkSpd /	100f;
						this.DefaultAttackSpeedRate = this.AttackSpeedRate;
						break;
					}
				}		

			}

			if(passive.HasLoneWolfUp) {
				// Lone-wolf bonuses are handled by AddLoneWolfUp.
				AddLoneWolfUp(passive);
			}

			// Each immunity sets the matching StatusAilmentsBlock entry to 0, one entry per
			// ailment flag.
			if(passive.IsBurningInvalid) {
				this.defence.StatusAilmentsBlock.flame = 0;
			}
			if(passive.IsSlowInvalid) {
				this.defence.StatusAilmentsBlock.slow = 0;
			}
			if(passive.IsShockInvalid) {
				this.defence.StatusAilmentsBlock.shock = 0;
			}
			if(passive.IsPoisonInvalid) {
				this.defence.StatusAilmentsBlock.poison = 0;
			}
			if(passive.IsDarkInvalid) {
				this.defence.StatusAilmentsBlock.dark = 0;
			}
			if(passive.IsFreezeInvalid) {
				this.defence.StatusAilmentsBlock.freeze = 0;
			}
			if(passive.IsStunInvalid) {
				this.defence.StatusAilmentsBlock.faint = 0;
			}
			if(passive.IsSpPoisonInvalid) {
				this.defence.StatusAilmentsBlock.spPoison = 0;
			}
			if(passive.IsSkillBanInvalid) {
				this.defence.StatusAilmentsBlock.skillBan = 0;
			}
			if(passive.IsConversionInvalid) {
				this.defence.StatusAilmentsBlock.conversion = 0;
			}
			if(passive.IsConfusionInvalid) {
				this.defence.StatusAilmentsBlock.confusion = 0;
			}
			if(passive.IsChocolateCoveredInvalid) {
				this.defence.StatusAilmentsBlock.chocolateCovered = 0;
			}
			//状態異常かからなくなる
			if(passive.IsPreventStatusAilments) {
				// Full prevention zeroes all twelve block entries listed above and also sets
				// IsPreventStatusAilments on the defence.
				this.defence.StatusAilmentsBlock.flame = 0;
				this.defence.StatusAilmentsBlock.slow = 0;
				this.defence.StatusAilmentsBlock.shock = 0;
				this.defence.StatusAilmentsBlock.poison = 0;
				this.defence.StatusAilmentsBlock.dark = 0;
				this.defence.StatusAilmentsBlock.freeze = 0;
				this.defence.StatusAilmentsBlock.faint = 0;
				this.defence.StatusAilmentsBlock.spPoison = 0;
				this.defence.StatusAilmentsBlock.skillBan = 0;
				this.defence.StatusAilmentsBlock.conversion = 0;
				this.defence.StatusAilmentsBlock.confusion = 0;
				this.defence.StatusAilmentsBlock.chocolateCovered = 0;
				this.defence.IsPreventStatusAilments = true;
			}

			// Element immunities are plain flags on the defence; nothing here sets them back to
			// false.
			if(passive.IsFireInvalid) {
				this.defence.ElementInvalid.IsFireInvalid = true;
			}
			if(passive.IsWaterInvalid) {
				this.defence.ElementInvalid.IsWaterInvalid = true;
			}
			if(passive.IsThunderInvalid) {
				this.defence.ElementInvalid.IsThunderInvalid = true;
			}

			// The element and action-skill category arrays of every skill are handed to these
			// helpers, whatever the skill's ValueType.
			this.AddElementUpRate(passive.ElementUpRateArray);
			this.AddElementUpFixed(passive.ElementUpFixedArray);
			this.AddElementActionSkillUpRate(passive.ElementActionSkillUpRateArray);
			this.AddElementActionSkillUpFixed(passive.ElementActionSkillUpFixedArray);
			this.AddElementNormalUpRate(passive.ElementNormalUpRateArray);
			this.AddElementNormalUpFixed(passive.ElementNormalUpFixedArray);
			this.SetActionSkillCategoryBuff(passive.GetActionSkillCategoryBuffArray());
			
			//コンディション変化を見る
			if(Singleton<InGameManager>.IsValid()) {
				if(passive.ConditionRegenDescription != null) {
					var conditionRegen = this.gameObject.AddComponent<PassiveSkillConditionRegen>();
					conditionRegen.Setup(this, passive.ConditionRegenDescription);
				}
			}

			// A negative statusSkillUp means no such entry, while 0 is accepted. The entry goes
			// into the same list as the ailment up conditions built from whole skills.
			if(0 <= passive.statusSkillUp) {
				var statusAilment = new StatusAilmentCondition(passive.statusSkillUp, passive.statusSKillUpRate);
				this.statusAilmentCondtions.Add(statusAilment);
			}
		}

		// The float totals gathered in the loop are converted to the integer-valued fields only
		// here, after every skill has been added.
		this.HealUpValue   = Util.Ftoi(totalHealUp);
		this.sprUpValue    = Util.Ftoi(totalSprUp);
		this.sprMaxUpValue = Util.Ftoi(totalSprMaxUp);

		// The cap applies to the final net rate after all offs, leaks and per-character-type cuts;
		// values below zero are left as they are.
		if ( this.SpCostReductionRate > 1f )
			this.SpCostReductionRate = 1f;	// 消費しなくなることはない
	}
}
