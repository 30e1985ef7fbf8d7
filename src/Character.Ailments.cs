/*
 * Turns an attack-table hit into a status component on this character and registers it.
 * SetupStatusImpl looks up the hit by attack id and hit index. It filters out blocked statuses and
 * checks the defence settings, then hands off to a per-status helper. Most helpers reuse a
 * component already found by GetStatus, or else add a new one to the game object. SetupStatus and
 * SetupStatusFromAilments then let an active StatusBarrier destroy the result before AddStatus
 * registers it, and count bad statuses. Several helpers keep statuses apart: the speed group,
 * Stealth against ForceTarget and ChocolateCovered, and DevilFreeze against Freeze.
 */
using System;
using Elements;
using UnityEngine;

public partial class Character : StageObject
{
	/// <summary>
	/// Builds, but does not register, the status described by hitDatas[hitId] of the given attack.
	/// It returns null when the attack id is not in AttackTable.Datas, when badStatusBlock filters
	/// the effect out, when a defence check fails, or when the effect has no case below. The hitId
	/// is not range-checked, so an index past the end of hitDatas throws. The upRate argument is
	/// only used by the heal and SP-heal cases.
	/// </summary>
	protected CharacterStatus SetupStatusImpl(StageObject attacker, float upRate, int attackId, int hitId, bool badStatusBlock)
	{
		AttackTable.HitData hitData = null;
		if (AttackTable.Datas.ContainsKey(attackId))
		{
			hitData = AttackTable.Datas[attackId].hitDatas[hitId];
		}
		else
		{
			return null;
		}
		// This filter runs before any defence check. It rejects every bad status and also the five
		// debuffs listed in IsBlockedStatus, so a buff hit is never filtered by it.
		if (badStatusBlock && IsBlockedStatus((Refer.Status)hitData.effect))
		{
			return null;
		}
		switch ((Refer.Status)hitData.effect)
		{
		case Refer.Status.Stun:
			// The ailment cases all follow one shape. They apply only when the defence is not
			// preventing ailments and the matching StatusAilmentsBlock field is non-zero.
			// Otherwise they break out and the method ends at the final return null.
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.faint != 0)
			{
				return Stun(hitData);
			}
			break;
		case Refer.Status.Freeze:
			// Freeze is refused while DevilFreeze is active, and DevilFreeze removes Freeze when
			// it lands, so this path never leaves both on the character.
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.freeze != 0 && GetStatus(Refer.Status.DevilFreeze) == null)
			{
				return Freeze(hitData);
			}
			break;
		case Refer.Status.DevilFreeze:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.freeze != 0)
			{
				return DevilFreeze(hitData);
			}
			break;
		case Refer.Status.Shock:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.shock != 0)
			{
				return Shock(hitData);
			}
			break;
		case Refer.Status.Poison:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.poison != 0)
			{
				return Poison(hitData);
			}
			break;
		case Refer.Status.SpPoison:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.spPoison != 0)
			{
				return SpPoison(hitData);
			}
			break;
		case Refer.Status.SpeedDown:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.slow != 0)
			{
				return SpeedDown(hitData);
			}
			break;
		case Refer.Status.Sleep:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.sleep != 0)
			{
				return Sleep(hitData);
			}
			break;
		case Refer.Status.Confusion:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.confusion != 0)
			{
				return Confusion(hitData);
			}
			break;
		case Refer.Status.ChocolateCovered:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.chocolateCovered != 0)
			{
				return ChocolateCovered(hitData);
			}
			break;
		case Refer.Status.DebuffSpeedDown:
			// The speed and attack-speed cases skip the defence checks entirely and always reach
			// their helper.
			return SetupDebuffSpeedDown(hitData);
		case Refer.Status.SpeedUp:
			return SpeedUp(hitData);
		case Refer.Status.AttackSpeedUp:
			return AttackSpeedUp(hitData);
		case Refer.Status.AttackSpeedDown:
			return AttackSpeedDown(hitData);
		case Refer.Status.Conversion:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.conversion != 0)
			{
				// This is a direct cast, so a Conversion hit from an attacker that is not a
				// Character throws InvalidCastException instead of returning null.
				Character character = (Character)attacker;
				return Conversion(character, hitData);
			}
			break;
		case Refer.Status.BeeInfest:
		{
			// The infest status is built by the attacking Beehive itself; a non-Beehive attacker
			// makes this cast throw.
			Beehive beehive = (Beehive)attacker;
			return beehive.SetupInfestToChara(this, hitData);
		}
		case Refer.Status.DamageDown:
			return SetupDamageDown(hitData);
		case Refer.Status.DamageReflection:
			return SetupDamageReflection(hitData);
		case Refer.Status.Invincible:
			return SetupInvincible(hitData);
		case Refer.Status.Stealth:
			return SetupStealth(hitData);
		case Refer.Status.ForceTarget:
			return SetupForceTarget(hitData);
		case Refer.Status.Burning:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.flame != 0)
			{
				return SetupBurning(hitData);
			}
			break;
		case Refer.Status.Darkness:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.dark != 0)
			{
				return SetupDarkness(hitData);
			}
			break;
		case Refer.Status.Stickiness:
			// Stickiness checks only the general prevention flag; no StatusAilmentsBlock field
			// gates it.
			if (!defence.IsPreventStatusAilments)
			{
				return SetupStickiness(hitData);
			}
			break;
		case Refer.Status.AtkUp:
			return SetupAtkUp(hitData);
		case Refer.Status.AtkDown:
			return SetupAtkDown(hitData);
		case Refer.Status.DefUp:
			return SetupDefUp(hitData);
		case Refer.Status.DefDown:
			return SetupDefDown(hitData);
		case Refer.Status.HitUp:
			return SetupHitUp(hitData);
		case Refer.Status.ElementDamageUp:
			return SetupElementDamageUp(hitData);
		case Refer.Status.HealUp:
			return SetupHealUp(hitData);
		case Refer.Status.AtkUpTimes:
			return SetupAtkUpTimes(hitData);
		case Refer.Status.RaceKillerAdd:
			return SetupRaceKillerAdd(hitData);
		case Refer.Status.AttackDrain:
			return SetupAttackDrain(hitData);
		case Refer.Status.DamageCut:
			return SetupDamageCut(hitData);
		case Refer.Status.Smart:
			return SetupSmart(hitData);
		case Refer.Status.Regen:
		{
			// The heal amount comes from the attacker's CreateHealData, scaled by upRate. When the
			// attacker is not a Character, the case breaks and the method returns null.
			Character character = attacker as Character;
			if (character != null)
			{
				HealData healData = character.CreateHealData(hitData, upRate, true);
				return SetupRegen(healData, hitData);
			}
			break;
		}
		case Refer.Status.PartyRegen:
		{
			Character character = attacker as Character;
			if (character != null)
			{
				HealData healData = character.CreateHealData(hitData, upRate, true);
				return SetupPartyRegen(healData, hitData, true);
			}
			break;
		}
		case Refer.Status.ShadowClone:
			return SetupShadowClone(hitData);
		case Refer.Status.ShadowCloneFunnel:
			return SetupShadowCloneFunnel(hitData);
		case Refer.Status.ShadowCloneStand:
			return SetupShadowCloneStand(hitData);
		case Refer.Status.SkillBan:
			if (!defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.skillBan != 0)
			{
				return SetupSkillBan(hitData);
			}
			break;
		case Refer.Status.ElementUp:
			return SetupElementUp(hitData);
		case Refer.Status.DamageBarrier:
			return SetupDamageBarrier(hitData);
		case Refer.Status.DamageBarrierOfDefence:
			return SetupDamageBarrierOfDefence(hitData);
		case Refer.Status.RevengeBarrier:
			return SetupRevengeBarrier(hitData);
		case Refer.Status.RuleNoSkill:
			return SetupRuleNoSkill(hitData, 0, true);
		case Refer.Status.RuleNoRolling:
			return SetupRuleNoRolling(hitData, 0, true);
		case Refer.Status.RuleNoChange:
			return SetupRuleNoChange(hitData, 0, true);
		case Refer.Status.RuleNoRun:
			return SetupRuleNoRun(hitData, 0, true);
		case Refer.Status.PartySPRegen:
		{
			Character character = attacker as Character;
			if (character != null)
			{
				SpHealData spHealData = character.CreateSpHealData(hitData, upRate, true, attacker);
				return SetupPartySpRegen(spHealData, hitData, true);
			}
			break;
		}
		case Refer.Status.SkillAtkUpTimes:
			return SetupSkillAtkUpTimes(hitData);
		case Refer.Status.SkillSpDownTimes:
			return SetupSkillSpDownTimes(hitData);
		// All six orchestra variants share one setup routine, which receives the hit data and so
		// can still tell them apart.
		case Refer.Status.OrchestraBuff:
		case Refer.Status.OrchestraAtkBuff:
		case Refer.Status.OrchestraDefBuff:
		case Refer.Status.OrchestraSpeedBuff:
		case Refer.Status.OrchestraAtkSpeedBuff:
		case Refer.Status.OrchestraDamageCutBuff:
			return SetupOrchestraBuff(hitData, true);
		case Refer.Status.Resurrection:
			// Resurrection lands only while this character's resurrectionCount is below the limit
			// read from the hit. With a limit of 2, counts 0 and 1 pass; at 2 the case breaks and
			// null is returned.
			if (resurrectionCount < CharacterStatusResurrection.GetResurrectionCount(hitData))
			{
				return SetupResurrection(hitData);
			}
			break;
		case Refer.Status.SimpleRegen:
		{
			Character character = attacker as Character;
			if (character != null)
			{
				HealData healData = character.CreateHealData(hitData, upRate, true);
				return SetupSimpleRegen(healData, hitData);
			}
			break;
		}
		case Refer.Status.SimpleSPRegen:
		{
			Character character = attacker as Character;
			if (character != null)
			{
				SpHealData spHealData = character.CreateSpHealData(hitData, upRate, true, attacker);
				return SetupSimpleSpRegen(spHealData, hitData);
			}
			break;
		}
		case Refer.Status.ShadowCloneRound:
			return SetupShadowCloneRound(hitData);
		case Refer.Status.ShadowCloneChase:
			return SetupShadowCloneChase(hitData);
		case Refer.Status.StatusBarrier:
		{
			// The barrier is marked multi only when the hit targets friends; any other target
			// value gives a single-target barrier.
			bool multi = hitData.target == (int)Refer.AttackTarget.Friend;
			return SetupStatusBarrier(hitData, multi);
		}
		case Refer.Status.Transform:
			return SetupTransform(hitData);
		case Refer.Status.MentalConcentration:
			return SetupMentalConcentration(hitData);
		case Refer.Status.CounterAttackBuff:
			return SetupCounterAttackUp(hitData);
		case Refer.Status.Absorption:
		case Refer.Status.GenericAbsorption:
			// Both absorption kinds share one setup and pass the raw effect id so the routine can
			// distinguish them.
			return SetupAbsorption(hitData, hitData.effect);
		case Refer.Status.TransAmSystem:
			return SetupTransAm(hitData);
		case Refer.Status.ChangeNormalAttack:
			return SetupChangeNormalAttack(hitData);
		case Refer.Status.ShadowCloneFunnelAuto:
			return SetupShadowCloneFunnelAuto(hitData);
		case Refer.Status.MentalUpsage:
			return SetupMentalUpsage(hitData);
		case Refer.Status.ShieldLevelBuff:
			return SetupShieldLevelBuff(hitData);
		case Refer.Status.NogateAttackBarrier:
			return SetupNogateAttackBarrier(hitData);
		case Refer.Status.AbnormalAcumulationGrant:
			return SetupAbnormalAcumulationEnchant(hitData);
		}
		// This is reached by ailment cases whose defence check failed, by attackers of the wrong
		// type in the regen cases, and by any effect without a case.
		return null;
	}

	/// <summary>
	/// This is the public entry point for applying a hit's status. The order is: build, let a
	/// StatusBarrier veto, register through AddStatus, update counters, and sync effects. A null
	/// return means nothing was applied.
	/// </summary>
	public CharacterStatus SetupStatus(StageObject attacker, float upRate, int attackId, int hitId, bool badStatusBlock)
	{
		CharacterStatus characterStatus = null;
		characterStatus = SetupStatusImpl(attacker, upRate, attackId, hitId, badStatusBlock);
		if (characterStatus != null)
		{
			// The barrier check must come before AddStatus so that a vetoed status is destroyed
			// without ever being registered.
			if (BarrierStatus(characterStatus))
			{
				return null;
			}
			// The value returned by AddStatus replaces the built component and is null-checked, so
			// counting and effect sync use what was actually registered.
			characterStatus = AddStatus(characterStatus);
			if (characterStatus != null)
			{
				if (controller != null)
				{
					// The in-game bad-status total counts only user-controlled characters. The PvP
					// count covers any character with a controller while a PvpManager is valid,
					// and uses that character's own PvP result.
					if (controller.IsUser() && CheckCharacterBadStates((Refer.Status)characterStatus.statusId))
					{
						InGameManager.Result result = Singleton<InGameManager>.I.result;
						result.TotalBadStatusNum++;
					}
					if (Singleton<PvpManager>.IsValid() && CheckCharacterBadStates((Refer.Status)characterStatus.statusId))
					{
						PvpManager.Result pvpResult = Singleton<PvpManager>.I.getPvpResult(this);
						pvpResult.TotalBadStatusCount++;
					}
				}
				// The visual effect is synced for every registered status, whether or not the
				// character has a controller.
				CharacterEffect.SyncEffect(this, (Refer.Status)characterStatus.statusId);
			}
		}
		return characterStatus;
	}

	/// <summary>
	/// This runs the same build, barrier and AddStatus pipeline as SetupStatus, but the status
	/// comes from SetupStatusImplFromAilments. It updates only the in-game bad-status total, with
	/// no PvP count and no CharacterEffect sync.
	/// </summary>
	public CharacterStatus SetupStatusFromAilments(StageObject attacker, int attackId, int hitId, bool isFaint, bool isFromeHit)
	{
		CharacterStatus characterStatus = null;
		characterStatus = SetupStatusImplFromAilments(attacker, attackId, hitId, isFaint, isFromeHit);
		if (characterStatus != null)
		{
			if (BarrierStatus(characterStatus))
			{
				return null;
			}
			characterStatus = AddStatus(characterStatus);
			if (characterStatus != null && controller != null && controller.IsUser() && CheckCharacterBadStates((Refer.Status)characterStatus.statusId))
			{
				InGameManager.Result result = Singleton<InGameManager>.I.result;
				result.TotalBadStatusNum++;
			}
		}
		return characterStatus;
	}

	/// <summary>
	/// Returns true and consumes the status when an active StatusBarrier covers it. Only statuses
	/// that IsBlockedStatus accepts are stopped, so a buff passes through a barrier untouched.
	/// </summary>
	private bool BarrierStatus(CharacterStatus st)
	{
		CharacterStatusStatusBarrier characterStatusStatusBarrier = GetStatus(Refer.Status.StatusBarrier) as CharacterStatusStatusBarrier;
		if (characterStatusStatusBarrier != null && st != null && IsBlockedStatus((Refer.Status)st.statusId))
		{
			// Unity's Destroy removes the component at the end of the frame, which is why callers
			// must also drop their reference by returning null.
			UnityEngine.Object.Destroy(st);
			// The barrier is notified so it can react to the block, and the barrier sound is
			// played after that.
			characterStatusStatusBarrier.OnBarriered();
			Singleton<SoundManager>.I.Play(SoundManager.SE.status_barrier, false, 0f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Does a linear search of the shared badStatuses array; a status is bad exactly when it
	/// appears there.
	/// </summary>
	public static bool CheckCharacterBadStates(Refer.Status status)
	{
		return Array.IndexOf(badStatuses, status) >= 0;
	}

	/// <summary>
	/// The blocked set is every bad status plus five debuffs: AtkDown, DefDown, AttackSpeedDown,
	/// DebuffSpeedDown and BeeInfest. The badStatusBlock filter and BarrierStatus both use this
	/// set.
	/// </summary>
	public static bool IsBlockedStatus(Refer.Status status)
	{
		if (CheckCharacterBadStates(status))
		{
			return true;
		}
		switch (status)
		{
		case Refer.Status.AtkDown:
		case Refer.Status.DefDown:
		case Refer.Status.AttackSpeedDown:
		case Refer.Status.DebuffSpeedDown:
		case Refer.Status.BeeInfest:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// This is the weapon-parameter variant. isFromHit chooses between the hit-only Setup and the
	/// one that takes the two weapon values. An existing Poison is returned as is, with no new
	/// Setup, so a repeated hit neither refreshes nor stacks it.
	/// </summary>
	public CharacterStatusPoison Poison(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusPoison characterStatusPoison = GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (characterStatusPoison == null)
		{
			characterStatusPoison = base.gameObject.AddComponent<CharacterStatusPoison>();
			if (isFromHit)
			{
				characterStatusPoison.Setup(this, hit);
			}
			else
			{
				characterStatusPoison.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}
		return characterStatusPoison;
	}

	/// <summary>
	/// Follows the same rules as the Poison weapon overload, but takes a single weapon value.
	/// </summary>
	public CharacterStatusSpPoison SpPoison(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1)
	{
		CharacterStatusSpPoison characterStatusSpPoison = GetStatus(Refer.Status.SpPoison) as CharacterStatusSpPoison;
		if (characterStatusSpPoison == null)
		{
			characterStatusSpPoison = base.gameObject.AddComponent<CharacterStatusSpPoison>();
			if (isFromHit)
			{
				characterStatusSpPoison.Setup(this, hit);
			}
			else
			{
				characterStatusSpPoison.Setup(this, hit, weaponParamStatVal1);
			}
		}
		return characterStatusSpPoison;
	}

	/// <summary>
	/// Poison applies once: Setup runs only when the component is first added, and later hits
	/// return the existing one.
	/// </summary>
	public CharacterStatusPoison Poison(AttackTable.HitData hit)
	{
		CharacterStatusPoison characterStatusPoison = GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (characterStatusPoison == null)
		{
			characterStatusPoison = base.gameObject.AddComponent<CharacterStatusPoison>();
			characterStatusPoison.Setup(this, hit);
		}
		return characterStatusPoison;
	}

	public CharacterStatusSpPoison SpPoison(AttackTable.HitData hit)
	{
		CharacterStatusSpPoison characterStatusSpPoison = GetStatus(Refer.Status.SpPoison) as CharacterStatusSpPoison;
		if (characterStatusSpPoison == null)
		{
			characterStatusSpPoison = base.gameObject.AddComponent<CharacterStatusSpPoison>();
			characterStatusSpPoison.Setup(this, hit);
		}
		return characterStatusSpPoison;
	}

	/// <summary>
	/// Stun forces the character to idle when it first lands, except in the predation state, where
	/// Idle is skipped so that state is not interrupted. This method is virtual, so subclasses can
	/// change both steps.
	/// </summary>
	public virtual CharacterStatusStun Stun(AttackTable.HitData hit)
	{
		CharacterStatusStun characterStatusStun = GetStatus(Refer.Status.Stun) as CharacterStatusStun;
		if (characterStatusStun == null)
		{
			characterStatusStun = base.gameObject.AddComponent<CharacterStatusStun>();
			characterStatusStun.Setup(this, hit);
			if (!(StateContext.CurrentState is CharacterStatePredation))
			{
				Idle(false);
			}
		}
		return characterStatusStun;
	}

	/// <summary>
	/// Freeze, Shock, Sleep and Confusion share one pattern. Only a new component gets Setup and
	/// Idle(false); a repeat hit returns the existing component and leaves timing untouched.
	/// </summary>
	public CharacterStatusFreeze Freeze(AttackTable.HitData hit)
	{
		CharacterStatusFreeze characterStatusFreeze = GetStatus(Refer.Status.Freeze) as CharacterStatusFreeze;
		if (characterStatusFreeze == null)
		{
			characterStatusFreeze = base.gameObject.AddComponent<CharacterStatusFreeze>();
			characterStatusFreeze.Setup(this, hit);
			Idle(false);
		}
		return characterStatusFreeze;
	}

	public CharacterStatusFreeze Freeze(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusFreeze characterStatusFreeze = GetStatus(Refer.Status.Freeze) as CharacterStatusFreeze;
		if (characterStatusFreeze == null)
		{
			characterStatusFreeze = base.gameObject.AddComponent<CharacterStatusFreeze>();
			if (isFromHit)
			{
				characterStatusFreeze.Setup(this, hit);
			}
			else
			{
				characterStatusFreeze.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle(false);
		}
		return characterStatusFreeze;
	}

	/// <summary>
	/// DevilFreeze removes a plain Freeze first. Unlike Freeze, it reruns Setup and Idle on every
	/// call, so a repeat hit refreshes it.
	/// </summary>
	public CharacterStatusDevilFreeze DevilFreeze(AttackTable.HitData hit)
	{
		RemoveStatus(Refer.Status.Freeze);
		CharacterStatusDevilFreeze characterStatusDevilFreeze = GetStatus(Refer.Status.DevilFreeze) as CharacterStatusDevilFreeze;
		if (characterStatusDevilFreeze == null)
		{
			characterStatusDevilFreeze = base.gameObject.AddComponent<CharacterStatusDevilFreeze>();
		}
		characterStatusDevilFreeze.Setup(this, hit);
		Idle(false);
		return characterStatusDevilFreeze;
	}

	/// <summary>
	/// Like the hit-only DevilFreeze, this refreshes on every call. isFromHit decides whether the
	/// two weapon values reach Setup.
	/// </summary>
	public CharacterStatusDevilFreeze DevilFreeze(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		RemoveStatus(Refer.Status.Freeze);
		CharacterStatusDevilFreeze characterStatusDevilFreeze = GetStatus(Refer.Status.DevilFreeze) as CharacterStatusDevilFreeze;
		if (characterStatusDevilFreeze == null)
		{
			characterStatusDevilFreeze = base.gameObject.AddComponent<CharacterStatusDevilFreeze>();
		}
		if (isFromHit)
		{
			characterStatusDevilFreeze.Setup(this, hit);
		}
		else
		{
			characterStatusDevilFreeze.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
		}
		Idle(false);
		return characterStatusDevilFreeze;
	}

	public CharacterStatusShock Shock(AttackTable.HitData hit)
	{
		CharacterStatusShock characterStatusShock = GetStatus(Refer.Status.Shock) as CharacterStatusShock;
		if (characterStatusShock == null)
		{
			characterStatusShock = base.gameObject.AddComponent<CharacterStatusShock>();
			characterStatusShock.Setup(this, hit);
			Idle(false);
		}
		return characterStatusShock;
	}

	public CharacterStatusShock Shock(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusShock characterStatusShock = GetStatus(Refer.Status.Shock) as CharacterStatusShock;
		if (characterStatusShock == null)
		{
			characterStatusShock = base.gameObject.AddComponent<CharacterStatusShock>();
			if (isFromHit)
			{
				characterStatusShock.Setup(this, hit);
			}
			else
			{
				characterStatusShock.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle(false);
		}
		return characterStatusShock;
	}

	public CharacterStatusSleep Sleep(AttackTable.HitData hit)
	{
		CharacterStatusSleep characterStatusSleep = GetStatus(Refer.Status.Sleep) as CharacterStatusSleep;
		if (characterStatusSleep == null)
		{
			characterStatusSleep = base.gameObject.AddComponent<CharacterStatusSleep>();
			characterStatusSleep.Setup(this, hit);
			Idle(false);
		}
		return characterStatusSleep;
	}

	/// <summary>
	/// This private weapon overload keeps the once-only rule: a Sleep that is already present is
	/// returned unchanged.
	/// </summary>
	private CharacterStatusSleep Sleep(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusSleep characterStatusSleep = GetStatus(Refer.Status.Sleep) as CharacterStatusSleep;
		if (characterStatusSleep == null)
		{
			characterStatusSleep = base.gameObject.AddComponent<CharacterStatusSleep>();
			if (isFromHit)
			{
				characterStatusSleep.Setup(this, hit);
			}
			else
			{
				characterStatusSleep.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle(false);
		}
		return characterStatusSleep;
	}

	public CharacterStatusConfusion Confusion(AttackTable.HitData hit)
	{
		CharacterStatusConfusion characterStatusConfusion = GetStatus(Refer.Status.Confusion) as CharacterStatusConfusion;
		if (characterStatusConfusion == null)
		{
			characterStatusConfusion = base.gameObject.AddComponent<CharacterStatusConfusion>();
			characterStatusConfusion.Setup(this, hit);
			Idle(false);
		}
		return characterStatusConfusion;
	}

	private CharacterStatusConfusion Confusion(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusConfusion characterStatusConfusion = GetStatus(Refer.Status.Confusion) as CharacterStatusConfusion;
		if (characterStatusConfusion == null)
		{
			characterStatusConfusion = base.gameObject.AddComponent<CharacterStatusConfusion>();
			if (isFromHit)
			{
				characterStatusConfusion.Setup(this, hit);
			}
			else
			{
				characterStatusConfusion.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			Idle(false);
		}
		return characterStatusConfusion;
	}

	/// <summary>
	/// Covering always ends an active Stealth, even when the character is already covered. Because
	/// SetupStealth refuses while covered, the two cannot hold at the same time.
	/// </summary>
	public CharacterStatusChocolateCovered ChocolateCovered(AttackTable.HitData hit)
	{
		CharacterStatusChocolateCovered characterStatusChocolateCovered = GetStatus(Refer.Status.ChocolateCovered) as CharacterStatusChocolateCovered;
		if (characterStatusChocolateCovered == null)
		{
			characterStatusChocolateCovered = base.gameObject.AddComponent<CharacterStatusChocolateCovered>();
			characterStatusChocolateCovered.Setup(this, hit);
		}
		CharacterStatusStealth characterStatusStealth = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (characterStatusStealth != null)
		{
			characterStatusStealth.End();
		}
		return characterStatusChocolateCovered;
	}

	/// <summary>
	/// Keeps the same once-only Setup and Stealth ending as the hit-only version, with isFromHit
	/// choosing which Setup receives the weapon values.
	/// </summary>
	public CharacterStatusChocolateCovered ChocolateCovered(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusChocolateCovered characterStatusChocolateCovered = GetStatus(Refer.Status.ChocolateCovered) as CharacterStatusChocolateCovered;
		if (characterStatusChocolateCovered == null)
		{
			characterStatusChocolateCovered = base.gameObject.AddComponent<CharacterStatusChocolateCovered>();
			if (isFromHit)
			{
				characterStatusChocolateCovered.Setup(this, hit);
			}
			else
			{
				characterStatusChocolateCovered.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}
		CharacterStatusStealth characterStatusStealth = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (characterStatusStealth != null)
		{
			characterStatusStealth.End();
		}
		return characterStatusChocolateCovered;
	}

	/// <summary>
	/// Ends every other speed-related status first, then reruns Setup on its own component, so a
	/// repeat hit refreshes SpeedUp.
	/// </summary>
	public CharacterStatusSpeedUp SpeedUp(AttackTable.HitData hit)
	{
		RemoveSpeedRelatedStatus(Refer.Status.SpeedUp);
		CharacterStatusSpeedUp characterStatusSpeedUp = GetStatus(Refer.Status.SpeedUp) as CharacterStatusSpeedUp;
		if (characterStatusSpeedUp == null)
		{
			characterStatusSpeedUp = base.gameObject.AddComponent<CharacterStatusSpeedUp>();
		}
		characterStatusSpeedUp.Setup(this, hit);
		return characterStatusSpeedUp;
	}

	/// <summary>
	/// m_ThinkDelayTimeMax is cleared, then set from the component's ThinkDelayTime. If SpeedDown
	/// was already present, it is not set up again, but its existing delay is read back.
	/// </summary>
	private CharacterStatusSpeedDown SpeedDown(AttackTable.HitData hit)
	{
		RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
		m_ThinkDelayTimeMax = 0f;
		CharacterStatusSpeedDown characterStatusSpeedDown = GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
		if (characterStatusSpeedDown == null)
		{
			characterStatusSpeedDown = base.gameObject.AddComponent<CharacterStatusSpeedDown>();
			characterStatusSpeedDown.Setup(this, hit);
		}
		if (characterStatusSpeedDown != null)
		{
			m_ThinkDelayTimeMax = characterStatusSpeedDown.ThinkDelayTime;
		}
		return characterStatusSpeedDown;
	}

	/// <summary>
	/// Here the delay is read back only inside the new-component branch. When a SpeedDown already
	/// exists, m_ThinkDelayTimeMax is left at the 0 set above.
	/// </summary>
	public CharacterStatusSpeedDown SpeedDown(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		RemoveSpeedRelatedStatus(Refer.Status.SpeedDown);
		m_ThinkDelayTimeMax = 0f;
		CharacterStatusSpeedDown characterStatusSpeedDown = GetStatus(Refer.Status.SpeedDown) as CharacterStatusSpeedDown;
		if (characterStatusSpeedDown == null)
		{
			characterStatusSpeedDown = base.gameObject.AddComponent<CharacterStatusSpeedDown>();
			if (isFromHit)
			{
				characterStatusSpeedDown.Setup(this, hit);
			}
			else
			{
				characterStatusSpeedDown.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
			if (characterStatusSpeedDown != null)
			{
				m_ThinkDelayTimeMax = characterStatusSpeedDown.ThinkDelayTime;
			}
		}
		return characterStatusSpeedDown;
	}

	/// <summary>
	/// DebuffSpeedDown joins the speed group's mutual exclusion and reruns Setup on every call.
	/// </summary>
	public CharacterStatusDebuffSpeedDown SetupDebuffSpeedDown(AttackTable.HitData hit)
	{
		RemoveSpeedRelatedStatus(Refer.Status.DebuffSpeedDown);
		CharacterStatusDebuffSpeedDown characterStatusDebuffSpeedDown = GetStatus(Refer.Status.DebuffSpeedDown) as CharacterStatusDebuffSpeedDown;
		if (characterStatusDebuffSpeedDown == null)
		{
			characterStatusDebuffSpeedDown = base.gameObject.AddComponent<CharacterStatusDebuffSpeedDown>();
		}
		characterStatusDebuffSpeedDown.Setup(this, hit);
		return characterStatusDebuffSpeedDown;
	}

	/// <summary>
	/// Ends each status in relatedSpeedStatuses except the one being applied, skipping any that are
	/// not present. For example, with SpeedUp and SpeedDown in the list, applying SpeedUp ends an
	/// active SpeedDown and leaves SpeedUp to be refreshed by its caller.
	/// </summary>
	private void RemoveSpeedRelatedStatus(Refer.Status exclusionStatus)
	{
		for (int i = 0; i < relatedSpeedStatuses.Length; i++)
		{
			Refer.Status status = relatedSpeedStatuses[i];
			if (status != exclusionStatus)
			{
				CharacterStatus characterStatus = GetStatus(status);
				if (!(characterStatus == null))
				{
					characterStatus.End();
				}
			}
		}
	}

	/// <summary>
	/// AttackSpeedUp and AttackSpeedDown both refresh on every call, and neither ends the other.
	/// </summary>
	public CharacterStatusAttackSpeedUp AttackSpeedUp(AttackTable.HitData hit)
	{
		CharacterStatusAttackSpeedUp characterStatusAttackSpeedUp = GetStatus(Refer.Status.AttackSpeedUp) as CharacterStatusAttackSpeedUp;
		if (characterStatusAttackSpeedUp == null)
		{
			characterStatusAttackSpeedUp = base.gameObject.AddComponent<CharacterStatusAttackSpeedUp>();
		}
		characterStatusAttackSpeedUp.Setup(this, hit);
		return characterStatusAttackSpeedUp;
	}

	public CharacterStatusAttackSpeedDown AttackSpeedDown(AttackTable.HitData hit)
	{
		CharacterStatusAttackSpeedDown characterStatusAttackSpeedDown = GetStatus(Refer.Status.AttackSpeedDown) as CharacterStatusAttackSpeedDown;
		if (characterStatusAttackSpeedDown == null)
		{
			characterStatusAttackSpeedDown = base.gameObject.AddComponent<CharacterStatusAttackSpeedDown>();
		}
		characterStatusAttackSpeedDown.Setup(this, hit);
		return characterStatusAttackSpeedDown;
	}

	/// <summary>
	/// The converting attacker is recorded only on first application. While Conversion lasts, later
	/// hits keep the original attacker.
	/// </summary>
	private CharacterStatusConversion Conversion(Character attacker, AttackTable.HitData hit)
	{
		CharacterStatusConversion characterStatusConversion = GetStatus(Refer.Status.Conversion) as CharacterStatusConversion;
		if (characterStatusConversion == null)
		{
			characterStatusConversion = base.gameObject.AddComponent<CharacterStatusConversion>();
			characterStatusConversion.Setup(this, hit, attacker);
		}
		return characterStatusConversion;
	}

	/// <summary>
	/// DamageDown, DamageReflection and Invincible reuse their component if present and always
	/// rerun Setup, so each hit restarts them from the new hit data.
	/// </summary>
	private CharacterStatusDamageDown SetupDamageDown(AttackTable.HitData hit)
	{
		CharacterStatusDamageDown characterStatusDamageDown = GetStatus(Refer.Status.DamageDown) as CharacterStatusDamageDown;
		if (characterStatusDamageDown == null)
		{
			characterStatusDamageDown = base.gameObject.AddComponent<CharacterStatusDamageDown>();
		}
		characterStatusDamageDown.Setup(this, hit);
		return characterStatusDamageDown;
	}

	private CharacterStatusDamageReflection SetupDamageReflection(AttackTable.HitData hit)
	{
		CharacterStatusDamageReflection characterStatusDamageReflection = GetStatus(Refer.Status.DamageReflection) as CharacterStatusDamageReflection;
		if (characterStatusDamageReflection == null)
		{
			characterStatusDamageReflection = base.gameObject.AddComponent<CharacterStatusDamageReflection>();
		}
		characterStatusDamageReflection.Setup(this, hit);
		return characterStatusDamageReflection;
	}

	public CharacterStatusInvincible SetupInvincible(AttackTable.HitData hit)
	{
		CharacterStatusInvincible characterStatusInvincible = GetStatus(Refer.Status.Invincible) as CharacterStatusInvincible;
		if (characterStatusInvincible == null)
		{
			characterStatusInvincible = base.gameObject.AddComponent<CharacterStatusInvincible>();
		}
		characterStatusInvincible.Setup(this, hit);
		return characterStatusInvincible;
	}

	/// <summary>
	/// Stealth is refused with null while ChocolateCovered is active, and it ends any ForceTarget
	/// before refreshing itself, so only one of the two targeting statuses is on at a time.
	/// </summary>
	public CharacterStatusStealth SetupStealth(AttackTable.HitData hit)
	{
		CharacterStatusChocolateCovered characterStatusChocolateCovered = GetStatus(Refer.Status.ChocolateCovered) as CharacterStatusChocolateCovered;
		if (characterStatusChocolateCovered != null)
		{
			return null;
		}
		CharacterStatusForceTarget characterStatusForceTarget = GetStatus(Refer.Status.ForceTarget) as CharacterStatusForceTarget;
		if (characterStatusForceTarget != null)
		{
			characterStatusForceTarget.End();
		}
		CharacterStatusStealth characterStatusStealth = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (characterStatusStealth == null)
		{
			characterStatusStealth = base.gameObject.AddComponent<CharacterStatusStealth>();
		}
		characterStatusStealth.Setup(this, hit);
		return characterStatusStealth;
	}

	/// <summary>
	/// This mirrors SetupStealth: ForceTarget ends Stealth first, then reuses or adds its own
	/// component and reruns Setup.
	/// </summary>
	public CharacterStatusForceTarget SetupForceTarget(AttackTable.HitData hit)
	{
		CharacterStatusStealth characterStatusStealth = GetStatus(Refer.Status.Stealth) as CharacterStatusStealth;
		if (characterStatusStealth != null)
		{
			characterStatusStealth.End();
		}
		CharacterStatusForceTarget characterStatusForceTarget = GetStatus(Refer.Status.ForceTarget) as CharacterStatusForceTarget;
		if (characterStatusForceTarget == null)
		{
			characterStatusForceTarget = base.gameObject.AddComponent<CharacterStatusForceTarget>();
		}
		characterStatusForceTarget.Setup(this, hit);
		return characterStatusForceTarget;
	}

	/// <summary>
	/// The character counts as a high-hate target when either ForceTarget or ChocolateCovered is
	/// active; with neither, the result is false.
	/// </summary>
	public override bool IsHighHateTarget()
	{
		if (GetStatus(Refer.Status.ForceTarget) == null && !IsChocolateCovered())
		{
			return false;
		}
		return true;
	}

	public override bool IsChocolateCovered()
	{
		if (GetStatus(Refer.Status.ChocolateCovered) == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Does nothing when no Stealth is active; otherwise it asks the status to end itself through
	/// End.
	/// </summary>
	public void EndStealth()
	{
		CharacterStatus status = GetStatus(Refer.Status.Stealth);
		if (status != null)
		{
			status.End();
		}
	}

	/// <summary>
	/// Wakes the character by ending Sleep through the status's own End; does nothing when not
	/// asleep.
	/// </summary>
	public void BreakSleep()
	{
		CharacterStatus status = GetStatus(Refer.Status.Sleep);
		if (status != null)
		{
			status.End();
		}
	}

	/// <summary>
	/// Burning applies once. A repeat hit returns the existing component without rerunning Setup.
	/// </summary>
	public CharacterStatusBurning SetupBurning(AttackTable.HitData hit)
	{
		CharacterStatusBurning characterStatusBurning = GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (characterStatusBurning == null)
		{
			characterStatusBurning = base.gameObject.AddComponent<CharacterStatusBurning>();
			characterStatusBurning.Setup(this, hit);
		}
		return characterStatusBurning;
	}

	/// <summary>
	/// isFromHit picks the Setup that receives the weapon values; an existing Burning is returned
	/// untouched.
	/// </summary>
	private CharacterStatusBurning SetupBurning(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusBurning characterStatusBurning = GetStatus(Refer.Status.Burning) as CharacterStatusBurning;
		if (characterStatusBurning == null)
		{
			characterStatusBurning = base.gameObject.AddComponent<CharacterStatusBurning>();
			if (isFromHit)
			{
				characterStatusBurning.Setup(this, hit);
			}
			else
			{
				characterStatusBurning.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}
		return characterStatusBurning;
	}

	/// <summary>
	/// SkillBan keeps the once-only rule through an early return: while banned, further hits
	/// neither refresh nor replace the ban.
	/// </summary>
	public CharacterStatusSkillBan SetupSkillBan(AttackTable.HitData hit)
	{
		CharacterStatusSkillBan characterStatusSkillBan = GetStatus(Refer.Status.SkillBan) as CharacterStatusSkillBan;
		if (null != characterStatusSkillBan)
		{
			return characterStatusSkillBan;
		}
		characterStatusSkillBan = base.gameObject.AddComponent<CharacterStatusSkillBan>();
		characterStatusSkillBan.Setup(this, hit);
		return characterStatusSkillBan;
	}
}
