/*
 * Manages a character's status effects as components on its GameObject, with one slot per status
 * id in statusList. Most Setup helpers look up the slot, add a component of the matching type when
 * the slot gives none, and then call Setup on it, so a repeated application refreshes one
 * component instead of stacking new ones. AddStatus and the two RemoveStatus overloads are the
 * only code here that writes statusList. Removing by id destroys the component, while removing by
 * instance only clears the slot. The barrier and rule helpers call End before removing, and
 * ReflectStatusRecovery clears one id or a filtered group of ids and calls ResetHarding on
 * statusAilments.
 */
using System;
using UnityEngine;

public partial class Character : StageObject
{
	/// <summary>
	/// True only when the SkillBan slot holds a CharacterStatusSkillBan. An empty slot, or a
	/// component of another type whose cast gives null, returns false.
	/// </summary>
	public bool IsSkillBanned()
	{
		CharacterStatusSkillBan characterStatusSkillBan = this.GetStatus(Refer.Status.SkillBan) as CharacterStatusSkillBan;
		return characterStatusSkillBan != null;
	}

	/// <summary>
	/// Unlike most helpers below, Setup runs only when a new component is added. Applying darkness
	/// while one is already active returns the existing component unchanged, and the new hit is
	/// ignored.
	/// </summary>
	public CharacterStatusDarkness SetupDarkness(AttackTable.HitData hit)
	{
		CharacterStatusDarkness characterStatusDarkness = this.GetStatus(Refer.Status.Darkness) as CharacterStatusDarkness;
		if (characterStatusDarkness == null)
		{
			// The new component is returned to the caller; this method does not call AddStatus
			// itself.
			characterStatusDarkness = base.gameObject.AddComponent<CharacterStatusDarkness>();
			characterStatusDarkness.Setup(this, hit);
		}
		return characterStatusDarkness;
	}

	/// <summary>
	/// Follows the same add-once rule as the single-argument overload. isFromHit selects the
	/// hit-only Setup; otherwise both weapon parameter values are passed through. Neither branch
	/// runs if a darkness component is already present.
	/// </summary>
	public CharacterStatusDarkness SetupDarkness(AttackTable.HitData hit, bool isFromHit, int weaponParamStatVal1, int weaponParamStatVal2)
	{
		CharacterStatusDarkness characterStatusDarkness = this.GetStatus(Refer.Status.Darkness) as CharacterStatusDarkness;
		if (characterStatusDarkness == null)
		{
			characterStatusDarkness = base.gameObject.AddComponent<CharacterStatusDarkness>();
			if (isFromHit)
			{
				characterStatusDarkness.Setup(this, hit);
			}
			else
			{
				characterStatusDarkness.Setup(this, hit, weaponParamStatVal1, weaponParamStatVal2);
			}
		}
		return characterStatusDarkness;
	}

	/// <summary>
	/// Also add-once: an active stickiness is returned as it is, and hit has no effect on it.
	/// </summary>
	public CharacterStatusStickiness SetupStickiness(AttackTable.HitData hit)
	{
		CharacterStatusStickiness characterStatusStickiness = this.GetStatus(Refer.Status.Stickiness) as CharacterStatusStickiness;
		if (characterStatusStickiness == null)
		{
			characterStatusStickiness = base.gameObject.AddComponent<CharacterStatusStickiness>();
			characterStatusStickiness.Setup(this, hit);
		}
		return characterStatusStickiness;
	}

	/// <summary>
	/// From here on, most helpers fetch the slot, add a component when the cast gives null, and
	/// then always call Setup. Reapplying therefore refreshes the existing component with the new
	/// hit. If the slot holds a component of a different type, the cast yields null and another
	/// component is added to the GameObject.
	/// </summary>
	public CharacterStatusAtkUp SetupAtkUp(AttackTable.HitData hit)
	{
		CharacterStatusAtkUp characterStatusAtkUp = this.GetStatus(Refer.Status.AtkUp) as CharacterStatusAtkUp;
		if (characterStatusAtkUp == null)
		{
			characterStatusAtkUp = base.gameObject.AddComponent<CharacterStatusAtkUp>();
		}
		// Setup runs for both new and reused components, so the latest hit's data is what the buff
		// ends up configured with.
		characterStatusAtkUp.Setup(this, hit);
		return characterStatusAtkUp;
	}

	public CharacterStatusAtkDown SetupAtkDown(AttackTable.HitData hit)
	{
		CharacterStatusAtkDown characterStatusAtkDown = this.GetStatus(Refer.Status.AtkDown) as CharacterStatusAtkDown;
		if (characterStatusAtkDown == null)
		{
			characterStatusAtkDown = base.gameObject.AddComponent<CharacterStatusAtkDown>();
		}
		characterStatusAtkDown.Setup(this, hit);
		return characterStatusAtkDown;
	}

	/// <summary>
	/// Same fetch-add-setup pattern, using the AtkUpTimes slot.
	/// </summary>
	public CharacterStatusAtkUpTimes SetupAtkUpTimes(AttackTable.HitData hit)
	{
		CharacterStatusAtkUpTimes characterStatusAtkUpTimes = this.GetStatus(Refer.Status.AtkUpTimes) as CharacterStatusAtkUpTimes;
		if (characterStatusAtkUpTimes == null)
		{
			characterStatusAtkUpTimes = base.gameObject.AddComponent<CharacterStatusAtkUpTimes>();
		}
		characterStatusAtkUpTimes.Setup(this, hit);
		return characterStatusAtkUpTimes;
	}

	public CharacterStatusRaceKillerAdd SetupRaceKillerAdd(AttackTable.HitData hit)
	{
		CharacterStatusRaceKillerAdd characterStatusRaceKillerAdd = this.GetStatus(Refer.Status.RaceKillerAdd) as CharacterStatusRaceKillerAdd;
		if (characterStatusRaceKillerAdd == null)
		{
			characterStatusRaceKillerAdd = base.gameObject.AddComponent<CharacterStatusRaceKillerAdd>();
		}
		characterStatusRaceKillerAdd.Setup(this, hit);
		return characterStatusRaceKillerAdd;
	}

	public CharacterStatusDefUp SetupDefUp(AttackTable.HitData hit)
	{
		CharacterStatusDefUp characterStatusDefUp = this.GetStatus(Refer.Status.DefUp) as CharacterStatusDefUp;
		if (characterStatusDefUp == null)
		{
			characterStatusDefUp = base.gameObject.AddComponent<CharacterStatusDefUp>();
		}
		characterStatusDefUp.Setup(this, hit);
		return characterStatusDefUp;
	}

	public CharacterStatusDefDown SetupDefDown(AttackTable.HitData hit)
	{
		CharacterStatusDefDown characterStatusDefDown = this.GetStatus(Refer.Status.DefDown) as CharacterStatusDefDown;
		if (characterStatusDefDown == null)
		{
			characterStatusDefDown = base.gameObject.AddComponent<CharacterStatusDefDown>();
		}
		characterStatusDefDown.Setup(this, hit);
		return characterStatusDefDown;
	}

	/// <summary>
	/// Private, but otherwise the same refresh-on-every-call pattern as the public buff helpers.
	/// </summary>
	private CharacterStatusHitUp SetupHitUp(AttackTable.HitData hit)
	{
		CharacterStatusHitUp characterStatusHitUp = this.GetStatus(Refer.Status.HitUp) as CharacterStatusHitUp;
		if (characterStatusHitUp == null)
		{
			characterStatusHitUp = base.gameObject.AddComponent<CharacterStatusHitUp>();
		}
		characterStatusHitUp.Setup(this, hit);
		return characterStatusHitUp;
	}

	public CharacterStatusElementDamageUp SetupElementDamageUp(AttackTable.HitData hit)
	{
		CharacterStatusElementDamageUp characterStatusElementDamageUp = this.GetStatus(Refer.Status.ElementDamageUp) as CharacterStatusElementDamageUp;
		if (characterStatusElementDamageUp == null)
		{
			characterStatusElementDamageUp = base.gameObject.AddComponent<CharacterStatusElementDamageUp>();
		}
		characterStatusElementDamageUp.Setup(this, hit);
		return characterStatusElementDamageUp;
	}

	public CharacterStatusElementUp SetupElementUp(AttackTable.HitData hit)
	{
		CharacterStatusElementUp characterStatusElementUp = this.GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
		if (characterStatusElementUp == null)
		{
			characterStatusElementUp = base.gameObject.AddComponent<CharacterStatusElementUp>();
		}
		characterStatusElementUp.Setup(this, hit);
		return characterStatusElementUp;
	}

	private CharacterStatusHealUp SetupHealUp(AttackTable.HitData hit)
	{
		CharacterStatusHealUp characterStatusHealUp = this.GetStatus(Refer.Status.HealUp) as CharacterStatusHealUp;
		if (characterStatusHealUp == null)
		{
			characterStatusHealUp = base.gameObject.AddComponent<CharacterStatusHealUp>();
		}
		characterStatusHealUp.Setup(this, hit);
		return characterStatusHealUp;
	}

	public CharacterStatusAttackDrain SetupAttackDrain(AttackTable.HitData hit)
	{
		CharacterStatusAttackDrain characterStatusAttackDrain = this.GetStatus(Refer.Status.AttackDrain) as CharacterStatusAttackDrain;
		if (characterStatusAttackDrain == null)
		{
			characterStatusAttackDrain = base.gameObject.AddComponent<CharacterStatusAttackDrain>();
		}
		characterStatusAttackDrain.Setup(this, hit);
		return characterStatusAttackDrain;
	}

	/// <summary>
	/// Same refresh pattern, using the DamageCut slot.
	/// </summary>
	private CharacterStatusDamageCut SetupDamageCut(AttackTable.HitData hit)
	{
		CharacterStatusDamageCut characterStatusDamageCut = this.GetStatus(Refer.Status.DamageCut) as CharacterStatusDamageCut;
		if (characterStatusDamageCut == null)
		{
			characterStatusDamageCut = base.gameObject.AddComponent<CharacterStatusDamageCut>();
		}
		characterStatusDamageCut.Setup(this, hit);
		return characterStatusDamageCut;
	}

	/// <summary>
	/// Ends and then removes every status in relatedBarrierStatuses except exclusionStatus. End is
	/// called first because removing by id destroys the component without ending it. Empty slots
	/// are skipped.
	/// </summary>
	private void RemoveBarrierStatus(Refer.Status exclusionStatus)
	{
		for (int i = 0; i < Character.relatedBarrierStatuses.Length; i++)
		{
			Refer.Status status = Character.relatedBarrierStatuses[i];
			if (status != exclusionStatus)
			{
				CharacterStatus characterStatus = this.GetStatus(status);
				// Uses Unity's overloaded comparison, so a component that is already destroyed is
				// also skipped.
				if (!(null == characterStatus))
				{
					characterStatus.End();
					this.RemoveStatus(status);
				}
			}
		}
	}

	/// <summary>
	/// Sets up a DamageBarrier after every other barrier status in relatedBarrierStatuses has been
	/// ended and removed.
	/// </summary>
	public CharacterStatusDamageBarrier SetupDamageBarrier(AttackTable.HitData hit)
	{
		// This has to run before the lookup. DamageBarrier is passed as the exclusion, so an
		// active one keeps its slot and is refreshed by Setup below rather than being torn down.
		this.RemoveBarrierStatus(Refer.Status.DamageBarrier);
		CharacterStatusDamageBarrier characterStatusDamageBarrier = this.GetStatus(Refer.Status.DamageBarrier) as CharacterStatusDamageBarrier;
		if (characterStatusDamageBarrier == null)
		{
			characterStatusDamageBarrier = base.gameObject.AddComponent<CharacterStatusDamageBarrier>();
		}
		characterStatusDamageBarrier.Setup(this, hit);
		return characterStatusDamageBarrier;
	}

	/// <summary>
	/// Uses the same order as SetupDamageBarrier: the other barriers are cleared first, then this
	/// barrier is fetched or added and set up.
	/// </summary>
	public CharacterStatusDamageBarrierOfDefence SetupDamageBarrierOfDefence(AttackTable.HitData hit)
	{
		this.RemoveBarrierStatus(Refer.Status.DamageBarrierOfDefence);
		CharacterStatusDamageBarrierOfDefence characterStatusDamageBarrierOfDefence = this.GetStatus(Refer.Status.DamageBarrierOfDefence) as CharacterStatusDamageBarrierOfDefence;
		if (null == characterStatusDamageBarrierOfDefence)
		{
			characterStatusDamageBarrierOfDefence = base.gameObject.AddComponent<CharacterStatusDamageBarrierOfDefence>();
		}
		characterStatusDamageBarrierOfDefence.Setup(this, hit);
		return characterStatusDamageBarrierOfDefence;
	}

	/// <summary>
	/// Does not call RemoveBarrierStatus, so setting this up leaves any other barrier statuses in
	/// place.
	/// </summary>
	public CharacterStatusRevengeBarrier SetupRevengeBarrier(AttackTable.HitData hit)
	{
		CharacterStatusRevengeBarrier characterStatusRevengeBarrier = this.GetStatus(Refer.Status.RevengeBarrier) as CharacterStatusRevengeBarrier;
		if (characterStatusRevengeBarrier == null)
		{
			characterStatusRevengeBarrier = base.gameObject.AddComponent<CharacterStatusRevengeBarrier>();
		}
		characterStatusRevengeBarrier.Setup(this, hit);
		return characterStatusRevengeBarrier;
	}

	private CharacterStatusSmart SetupSmart(AttackTable.HitData hit)
	{
		CharacterStatusSmart characterStatusSmart = this.GetStatus(Refer.Status.Smart) as CharacterStatusSmart;
		if (characterStatusSmart == null)
		{
			characterStatusSmart = base.gameObject.AddComponent<CharacterStatusSmart>();
		}
		characterStatusSmart.Setup(this, hit);
		return characterStatusSmart;
	}

	/// <summary>
	/// Regen receives healData alongside hit. The component is reused and set up again on every
	/// call.
	/// </summary>
	public CharacterStatusRegen SetupRegen(HealData healData, AttackTable.HitData hit)
	{
		CharacterStatusRegen characterStatusRegen = this.GetStatus(Refer.Status.Regen) as CharacterStatusRegen;
		if (characterStatusRegen == null)
		{
			characterStatusRegen = base.gameObject.AddComponent<CharacterStatusRegen>();
		}
		characterStatusRegen.Setup(this, healData, hit);
		return characterStatusRegen;
	}

	/// <summary>
	/// partyFlag defaults to false here, unlike SetupOrchestraBuff and SetupStatusBarrier, where it
	/// defaults to true. It is passed straight to Setup.
	/// </summary>
	public CharacterStatusPartyRegen SetupPartyRegen(HealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		CharacterStatusPartyRegen characterStatusPartyRegen = this.GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
		if (characterStatusPartyRegen == null)
		{
			characterStatusPartyRegen = base.gameObject.AddComponent<CharacterStatusPartyRegen>();
		}
		characterStatusPartyRegen.Setup(this, healData, hit, partyFlag);
		return characterStatusPartyRegen;
	}

	/// <summary>
	/// Stored under the PartySPRegen slot, which SetupSimpleSpRegen uses as well.
	/// </summary>
	public CharacterStatusSpPartyRegen SetupPartySpRegen(SpHealData healData, AttackTable.HitData hit, bool partyFlag = false)
	{
		CharacterStatusSpPartyRegen characterStatusSpPartyRegen = this.GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
		if (characterStatusSpPartyRegen == null)
		{
			characterStatusSpPartyRegen = base.gameObject.AddComponent<CharacterStatusSpPartyRegen>();
		}
		characterStatusSpPartyRegen.Setup(this, healData, hit, partyFlag);
		return characterStatusSpPartyRegen;
	}

	/// <summary>
	/// Looks up the same PartyRegen slot and component type as SetupPartyRegen but configures it
	/// through SimpleSetup. Both kinds of regen therefore reach one shared component.
	/// </summary>
	public CharacterStatusPartyRegen SetupSimpleRegen(HealData healData, AttackTable.HitData hit)
	{
		CharacterStatusPartyRegen characterStatusPartyRegen = this.GetStatus(Refer.Status.PartyRegen) as CharacterStatusPartyRegen;
		if (characterStatusPartyRegen == null)
		{
			characterStatusPartyRegen = base.gameObject.AddComponent<CharacterStatusPartyRegen>();
		}
		characterStatusPartyRegen.SimpleSetup(this, healData, hit);
		return characterStatusPartyRegen;
	}

	/// <summary>
	/// SP counterpart of SetupSimpleRegen. It shares the PartySPRegen slot with SetupPartySpRegen
	/// and uses SimpleSetup.
	/// </summary>
	public CharacterStatusSpPartyRegen SetupSimpleSpRegen(SpHealData healData, AttackTable.HitData hit)
	{
		CharacterStatusSpPartyRegen characterStatusSpPartyRegen = this.GetStatus(Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;
		if (characterStatusSpPartyRegen == null)
		{
			characterStatusSpPartyRegen = base.gameObject.AddComponent<CharacterStatusSpPartyRegen>();
		}
		characterStatusSpPartyRegen.SimpleSetup(this, healData, hit);
		return characterStatusSpPartyRegen;
	}

	/// <summary>
	/// Refreshed on every call, unlike the Round and Chase variants further down, which add extra
	/// conditions.
	/// </summary>
	private CharacterStatusShadowClone SetupShadowClone(AttackTable.HitData hit)
	{
		CharacterStatusShadowClone characterStatusShadowClone = this.GetStatus(Refer.Status.ShadowClone) as CharacterStatusShadowClone;
		if (characterStatusShadowClone == null)
		{
			characterStatusShadowClone = base.gameObject.AddComponent<CharacterStatusShadowClone>();
		}
		characterStatusShadowClone.Setup(this, hit);
		return characterStatusShadowClone;
	}

	private CharacterStatusShadowCloneFunnel SetupShadowCloneFunnel(AttackTable.HitData hit)
	{
		CharacterStatusShadowCloneFunnel characterStatusShadowCloneFunnel = this.GetStatus(Refer.Status.ShadowCloneFunnel) as CharacterStatusShadowCloneFunnel;
		if (characterStatusShadowCloneFunnel == null)
		{
			characterStatusShadowCloneFunnel = base.gameObject.AddComponent<CharacterStatusShadowCloneFunnel>();
		}
		characterStatusShadowCloneFunnel.Setup(this, hit);
		return characterStatusShadowCloneFunnel;
	}

	private CharacterStatusShadowCloneFunnelAuto SetupShadowCloneFunnelAuto(AttackTable.HitData hit)
	{
		CharacterStatusShadowCloneFunnelAuto characterStatusShadowCloneFunnelAuto = this.GetStatus(Refer.Status.ShadowCloneFunnelAuto) as CharacterStatusShadowCloneFunnelAuto;
		if (characterStatusShadowCloneFunnelAuto == null)
		{
			characterStatusShadowCloneFunnelAuto = base.gameObject.AddComponent<CharacterStatusShadowCloneFunnelAuto>();
		}
		characterStatusShadowCloneFunnelAuto.Setup(this, hit);
		return characterStatusShadowCloneFunnelAuto;
	}

	private CharacterStatusShadowCloneStand SetupShadowCloneStand(AttackTable.HitData hit)
	{
		CharacterStatusShadowCloneStand characterStatusShadowCloneStand = this.GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
		if (characterStatusShadowCloneStand == null)
		{
			characterStatusShadowCloneStand = base.gameObject.AddComponent<CharacterStatusShadowCloneStand>();
		}
		characterStatusShadowCloneStand.Setup(this, hit);
		return characterStatusShadowCloneStand;
	}

	/// <summary>
	/// Same fetch-add-setup pattern, using the SkillAtkUpTimes slot.
	/// </summary>
	public CharacterStatusSkillAtkUpTimes SetupSkillAtkUpTimes(AttackTable.HitData hit)
	{
		CharacterStatusSkillAtkUpTimes characterStatusSkillAtkUpTimes = this.GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
		if (characterStatusSkillAtkUpTimes == null)
		{
			characterStatusSkillAtkUpTimes = base.gameObject.AddComponent<CharacterStatusSkillAtkUpTimes>();
		}
		characterStatusSkillAtkUpTimes.Setup(this, hit);
		return characterStatusSkillAtkUpTimes;
	}

	public CharacterStatusSkillSpDownTimes SetupSkillSpDownTimes(AttackTable.HitData hit)
	{
		CharacterStatusSkillSpDownTimes characterStatusSkillSpDownTimes = this.GetStatus(Refer.Status.SkillSpDownTimes) as CharacterStatusSkillSpDownTimes;
		if (characterStatusSkillSpDownTimes == null)
		{
			characterStatusSkillSpDownTimes = base.gameObject.AddComponent<CharacterStatusSkillSpDownTimes>();
		}
		characterStatusSkillSpDownTimes.Setup(this, hit);
		return characterStatusSkillSpDownTimes;
	}

	/// <summary>
	/// partyFlag defaults to true and is passed to Setup each time the buff is applied or
	/// refreshed.
	/// </summary>
	public CharacterStatusOrchestraBuff SetupOrchestraBuff(AttackTable.HitData hit, bool partyFlag = true)
	{
		CharacterStatusOrchestraBuff characterStatusOrchestraBuff = this.GetStatus(Refer.Status.OrchestraBuff) as CharacterStatusOrchestraBuff;
		if (characterStatusOrchestraBuff == null)
		{
			characterStatusOrchestraBuff = base.gameObject.AddComponent<CharacterStatusOrchestraBuff>();
		}
		characterStatusOrchestraBuff.Setup(this, hit, partyFlag);
		return characterStatusOrchestraBuff;
	}

	public CharacterStatusResurrection SetupResurrection(AttackTable.HitData hit)
	{
		CharacterStatusResurrection characterStatusResurrection = this.GetStatus(Refer.Status.Resurrection) as CharacterStatusResurrection;
		if (characterStatusResurrection == null)
		{
			characterStatusResurrection = base.gameObject.AddComponent<CharacterStatusResurrection>();
		}
		characterStatusResurrection.Setup(this, hit);
		return characterStatusResurrection;
	}

	/// <summary>
	/// Registers a status component in statusList at the index given by its own statusId. A slot
	/// that already holds a status is overwritten, and the old component is not destroyed. A null
	/// argument is returned as it is. An id at or past statusList.Length destroys the component and
	/// returns null, so callers must check the result.
	/// </summary>
	public virtual CharacterStatus AddStatus(CharacterStatus status)
	{
		if (status == null)
		{
			return status;
		}
		
		if (status.statusId < statusList.Length)
        {
			if(statusAilments != null)
            {
				
				// UpdateAilmentRegist runs only when both statusAilments and stageEnemyData are
				// set and the slot is empty. Refreshing an occupied slot therefore does not call
				// it again.
				if(stageEnemyData != null)
                {
					if (statusList[status.statusId] == null)
					{
						statusAilments.UpdateAilmentRegist(status.statusId);
					}
				}
				
			}
			// The store comes after the ailment check so that the empty-slot test sees the state
			// from before this status was added.
			statusList[status.statusId] = status;
			return status;
		}
		
		// The component is never stored, so no slot refers to it once Unity completes the destroy.
		Destroy(status);
		return null;
	}

	/// <summary>
	/// breakRuleEffectId and hostFlag default to 0 and true and are forwarded to Setup, which runs
	/// on every call.
	/// </summary>
	public CharacterStatusRuleNoSkill SetupRuleNoSkill(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true)
	{
		CharacterStatusRuleNoSkill characterStatusRuleNoSkill = this.GetStatus(Refer.Status.RuleNoSkill) as CharacterStatusRuleNoSkill;
		if (characterStatusRuleNoSkill == null)
		{
			characterStatusRuleNoSkill = base.gameObject.AddComponent<CharacterStatusRuleNoSkill>();
		}
		characterStatusRuleNoSkill.Setup(this, hit, breakRuleEffectId,hostFlag);
		return characterStatusRuleNoSkill;
	}

	/// <summary>
	/// Same shape as SetupRuleNoSkill, using the RuleNoRolling slot.
	/// </summary>
	public CharacterStatusRuleNoRolling SetupRuleNoRolling(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true)
	{
		CharacterStatusRuleNoRolling characterStatusRuleNoRolling = this.GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
		if (characterStatusRuleNoRolling == null)
		{
			characterStatusRuleNoRolling = base.gameObject.AddComponent<CharacterStatusRuleNoRolling>();
		}
		characterStatusRuleNoRolling.Setup(this, hit, breakRuleEffectId,hostFlag);
		
		return characterStatusRuleNoRolling;
	}

	/// <summary>
	/// Same shape as SetupRuleNoSkill, using the RuleNoRun slot.
	/// </summary>
	public CharacterStatusRuleNoRun SetupRuleNoRun(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true)
	{
		CharacterStatusRuleNoRun characterStatusRuleNoRun = this.GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;
		if (characterStatusRuleNoRun == null)
		{
			characterStatusRuleNoRun = base.gameObject.AddComponent<CharacterStatusRuleNoRun>();
		}
		characterStatusRuleNoRun.Setup(this, hit, breakRuleEffectId,hostFlag);
		return characterStatusRuleNoRun;
	}

	/// <summary>
	/// Same shape as SetupRuleNoSkill, using the RuleNoChange slot.
	/// </summary>
	public CharacterStatusRuleNoChange SetupRuleNoChange(AttackTable.HitData hit, int breakRuleEffectId = 0, bool hostFlag = true)
	{
		CharacterStatusRuleNoChange characterStatusRuleNoChange = this.GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
		if (characterStatusRuleNoChange == null)
		{
			characterStatusRuleNoChange = base.gameObject.AddComponent<CharacterStatusRuleNoChange>();
		}
		characterStatusRuleNoChange.Setup(this, hit, breakRuleEffectId,hostFlag);
		return characterStatusRuleNoChange;
	}


	/// <summary>
	/// A new component is always set up. An existing one is set up again only when its own statusId
	/// equals ShadowCloneRound. Otherwise it is left untouched and the method returns null, so
	/// callers must handle a null result even though a component exists.
	/// </summary>
	private CharacterStatusShadowCloneRound SetupShadowCloneRound(AttackTable.HitData hit)
    {
		CharacterStatusShadowCloneRound characterStatusShadowCloneRound = this.GetStatus(Refer.Status.ShadowCloneRound) as CharacterStatusShadowCloneRound;
		if (characterStatusShadowCloneRound == null)
        {
			characterStatusShadowCloneRound = base.gameObject.AddComponent<CharacterStatusShadowCloneRound>();
			characterStatusShadowCloneRound.Setup(this, hit);
		}
        else
        {
			if(characterStatusShadowCloneRound.statusId == (int)Refer.Status.ShadowCloneRound)
            {
				characterStatusShadowCloneRound.Setup(this, hit);
			}
            else
            {
				characterStatusShadowCloneRound = null;
            }
		}
		return characterStatusShadowCloneRound;
    }

	/// <summary>
	/// Follows the same rule as SetupShadowCloneRound: an existing component is set up again only
	/// if its statusId is ShadowCloneChase; otherwise null is returned.
	/// </summary>
	private CharacterStatusShadowCloneChase SetupShadowCloneChase(AttackTable.HitData hit)
    {
		CharacterStatusShadowCloneChase characterStatusShadowCloneChase = this.GetStatus(Refer.Status.ShadowCloneChase) as CharacterStatusShadowCloneChase;
		if (characterStatusShadowCloneChase == null)
		{
			characterStatusShadowCloneChase = base.gameObject.AddComponent<CharacterStatusShadowCloneChase>();
			characterStatusShadowCloneChase.Setup(this, hit);
		}
		else
		{
			if (characterStatusShadowCloneChase.statusId == (int)Refer.Status.ShadowCloneChase)
			{
				characterStatusShadowCloneChase.Setup(this, hit);
			}
			else
			{
				characterStatusShadowCloneChase = null;
			}
		}
		return characterStatusShadowCloneChase;
	}

	/// <summary>
	/// partyFlag defaults to true, as in SetupOrchestraBuff, and is forwarded on every call.
	/// </summary>
	public CharacterStatusStatusBarrier SetupStatusBarrier(AttackTable.HitData hit, bool partyFlag = true)
	{
		CharacterStatusStatusBarrier characterStatusStatusBarrier = this.GetStatus(Refer.Status.StatusBarrier) as CharacterStatusStatusBarrier;
		if (characterStatusStatusBarrier == null)
		{
			characterStatusStatusBarrier = base.gameObject.AddComponent<CharacterStatusStatusBarrier>();
		}
		characterStatusStatusBarrier.Setup(this, hit, partyFlag);
		return characterStatusStatusBarrier;
	}

	/// <summary>
	/// Same refresh pattern, using the Transform slot.
	/// </summary>
	private CharacterStatusTransform SetupTransform(AttackTable.HitData hit)
	{
		CharacterStatusTransform characterStatusTransform = this.GetStatus(Refer.Status.Transform) as CharacterStatusTransform;
		if (characterStatusTransform == null)
		{
			characterStatusTransform = base.gameObject.AddComponent<CharacterStatusTransform>();
		}
		characterStatusTransform.Setup(this, hit);
		return characterStatusTransform;
	}

	public CharacterStatusMentalConcentration SetupMentalConcentration(AttackTable.HitData hit)
	{
		CharacterStatusMentalConcentration characterStatusMentalConcentration = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
		if (characterStatusMentalConcentration == null)
		{
			characterStatusMentalConcentration = base.gameObject.AddComponent<CharacterStatusMentalConcentration>();
		}

		characterStatusMentalConcentration.Setup(this, hit);
		return characterStatusMentalConcentration;
	}

	/// <summary>
	/// Looks up and stores the status under the CounterAttackBuff slot.
	/// </summary>
	public CharacterStatusCounterAttackBuff SetupCounterAttackUp(AttackTable.HitData hit)
	{
		CharacterStatusCounterAttackBuff characterStatusCounterAttackBuff = this.GetStatus(Refer.Status.CounterAttackBuff) as CharacterStatusCounterAttackBuff;
		if (characterStatusCounterAttackBuff == null)
		{
			characterStatusCounterAttackBuff = base.gameObject.AddComponent<CharacterStatusCounterAttackBuff>();
		}
		characterStatusCounterAttackBuff.Setup(this, hit);
		return characterStatusCounterAttackBuff;
	}

	/// <summary>
	/// The caller's statusId chooses which slot is looked up, and the same id is passed to Setup.
	/// Each id therefore checks its own slot for an absorption component.
	/// </summary>
	public CharacterStatusAbsorption SetupAbsorption(AttackTable.HitData hit, int statusId)
	{
		CharacterStatusAbsorption characterStatusAbsorption = this.GetStatus((Refer.Status)statusId) as CharacterStatusAbsorption;
		if (characterStatusAbsorption == null)
		{
			characterStatusAbsorption = base.gameObject.AddComponent<CharacterStatusAbsorption>();
		}
		characterStatusAbsorption.Setup(this, hit, (Refer.Status)statusId);
		return characterStatusAbsorption;
	}

	/// <summary>
	/// Uses the TransAmSystem slot.
	/// </summary>
	private CharacterStatusTransAm SetupTransAm(AttackTable.HitData hit)
	{
		CharacterStatusTransAm characterStatusTransAm = this.GetStatus(Refer.Status.TransAmSystem) as CharacterStatusTransAm;
		if (characterStatusTransAm == null)
		{
			characterStatusTransAm = base.gameObject.AddComponent<CharacterStatusTransAm>();
		}
		characterStatusTransAm.Setup(this, hit);
		return characterStatusTransAm;
	}

	/// <summary>
	/// Same refresh pattern, using the ChangeNormalAttack slot.
	/// </summary>
	private CharacterStatusChangeNormalAttack SetupChangeNormalAttack(AttackTable.HitData hit)
	{
		CharacterStatusChangeNormalAttack characterStatusChangeNormalAttack = this.GetStatus(Refer.Status.ChangeNormalAttack) as CharacterStatusChangeNormalAttack;
		if (null == characterStatusChangeNormalAttack)
		{
			characterStatusChangeNormalAttack = base.gameObject.AddComponent<CharacterStatusChangeNormalAttack>();
		}
		characterStatusChangeNormalAttack.Setup(this, hit);
		return characterStatusChangeNormalAttack;
	}

	public CharacterStatusMentalUpsage SetupMentalUpsage(AttackTable.HitData hit)
	{
		CharacterStatusMentalUpsage characterStatusMentalUpsage = this.GetStatus(Refer.Status.MentalUpsage) as CharacterStatusMentalUpsage;
		if (null == characterStatusMentalUpsage)
		{
			characterStatusMentalUpsage = base.gameObject.AddComponent<CharacterStatusMentalUpsage>();
		}
		characterStatusMentalUpsage.Setup(this, hit);
		return characterStatusMentalUpsage;
	}

	public CharacterStatusShieldLevelBuff SetupShieldLevelBuff(AttackTable.HitData hit)
	{
		CharacterStatusShieldLevelBuff characterStatusShieldLevelBuff = this.GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		
		if (null == characterStatusShieldLevelBuff)
		{
			characterStatusShieldLevelBuff = base.gameObject.AddComponent<CharacterStatusShieldLevelBuff>();
		}
		characterStatusShieldLevelBuff.Setup(this, hit);
		return characterStatusShieldLevelBuff;
	}

	public CharacterStatusNogateAttackBarrier SetupNogateAttackBarrier(AttackTable.HitData hit)
	{
		CharacterStatusNogateAttackBarrier characterStatusNogateAttackBarrier = this.GetStatus(Refer.Status.NogateAttackBarrier) as CharacterStatusNogateAttackBarrier;

		if (null == characterStatusNogateAttackBarrier)
		{
			characterStatusNogateAttackBarrier = base.gameObject.AddComponent<CharacterStatusNogateAttackBarrier>();
		}

		characterStatusNogateAttackBarrier.Setup(this, hit);

		return characterStatusNogateAttackBarrier;
	}

	/// <summary>
	/// Looks up the AbnormalAcumulationGrant slot, not a slot named after the Enchant component
	/// type.
	/// </summary>
	public CharacterStatusAbnormalAcumulationEnchant SetupAbnormalAcumulationEnchant(AttackTable.HitData hit)
	{
		CharacterStatusAbnormalAcumulationEnchant characterStatusAbnormalAcumulationEnchant = this.GetStatus(Refer.Status.AbnormalAcumulationGrant) as CharacterStatusAbnormalAcumulationEnchant;

		if (null == characterStatusAbnormalAcumulationEnchant)
		{
			characterStatusAbnormalAcumulationEnchant = base.gameObject.AddComponent<CharacterStatusAbnormalAcumulationEnchant>();
		}

		characterStatusAbnormalAcumulationEnchant.Setup(this, hit);

		return characterStatusAbnormalAcumulationEnchant;
	}

	/// <summary>
	/// Carrying is refreshed on each call, like the buff helpers.
	/// </summary>
	public CharacterStatusCarrying SetupCarrying(AttackTable.HitData hit)
	{
		CharacterStatusCarrying characterStatusCarrying = this.GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;

		if (null == characterStatusCarrying)
		{
			characterStatusCarrying = base.gameObject.AddComponent<CharacterStatusCarrying>();
		}

		characterStatusCarrying.Setup(this, hit);

		return characterStatusCarrying;
	}

	/// <summary>
	/// Calls End on each rule status that is present, then removes all four ids. End comes first
	/// because removing by id only destroys the component. Removal also runs for ids whose slot is
	/// empty; RemoveStatus returns early for those.
	/// </summary>
	public void RemoveRuleStatus()
    {
		CharacterStatusRuleNoSkill RuleNoSkill = this.GetStatus(Refer.Status.RuleNoSkill) as CharacterStatusRuleNoSkill;
		CharacterStatusRuleNoRolling RuleNoRolling = this.GetStatus(Refer.Status.RuleNoRolling) as CharacterStatusRuleNoRolling;
		CharacterStatusRuleNoChange RuleNoChange = this.GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
		CharacterStatusRuleNoRun RuleNoRun = this.GetStatus(Refer.Status.RuleNoRun) as CharacterStatusRuleNoRun;

		if(RuleNoSkill != null)
        {
			RuleNoSkill.End();
		}
		if (RuleNoRolling != null)
		{
			RuleNoRolling.End();
		}
		if (RuleNoChange != null)
		{
			RuleNoChange.End();
		}
		if (RuleNoRun != null)
		{
			RuleNoRun.End();
		}

		this.RemoveStatus(Refer.Status.RuleNoSkill);
		this.RemoveStatus(Refer.Status.RuleNoRolling);
		this.RemoveStatus(Refer.Status.RuleNoRun);
		this.RemoveStatus(Refer.Status.RuleNoChange);
    }

	/// <summary>
	/// Clears the slot only when it still holds this exact instance, so an older component cannot
	/// wipe a newer status registered under the same id. The component is neither destroyed nor
	/// ended here.
	/// </summary>
	public virtual void RemoveStatus(CharacterStatus status)
    {
		if (status == null)
		{
			return;
		}

		int statusId = status.statusId;

		if(statusId >= statusList.Length)
        {
			return;
        }

		if(statusList[statusId] == null)
        {
			return;
        }

		if(statusList[statusId] == status)
        {
			statusList[statusId] = null;
		}

	}

	/// <summary>
	/// Destroys whatever component sits in the slot and clears it. End is not called, so callers
	/// that need the status to wind down call End first, as RemoveBarrierStatus and
	/// RemoveRuleStatus do. Ids at or past statusList.Length, and empty slots, are ignored.
	/// </summary>
	public void RemoveStatus(Refer.Status statusId)
	{
		if ((int)statusId >= statusList.Length)
		{
			return;
		}

		if (statusList[(int)statusId] == null)
		{
			return;
		}

		Component component = statusList[(int)statusId];
		// Uses Unity's null comparison, so an already destroyed component is not destroyed again,
		// but its slot is still cleared below.
		if (component != null)
		{
			Destroy(component);
		}

		statusList[(int)statusId] = null;
	}

	/// <summary>
	/// Destroys every CharacterStatus component on the GameObject, good or bad, using GetComponents
	/// rather than statusList. Components that were never placed in a slot are destroyed as well.
	/// statusList entries are not cleared here.
	/// </summary>
	public virtual void RecoverAllAbnormalStatus()
	{
		CharacterStatus[] components = base.gameObject.GetComponents<CharacterStatus>();

		foreach (CharacterStatus status in components)
		{
			UnityEngine.Object.Destroy(status);
		}
	}

	/// <summary>
	/// A val in the range 0 to Refer.Status.Num minus one removes that single status and calls
	/// ResetHarding for it. Any other value scans every id and uses val to choose a group. Values
	/// the switch does not match, such as -1 or Num itself, remove nothing and reset nothing.
	/// </summary>
	public void ReflectStatusRecovery(int val)
	{
		if (val >= 0 && val < (int)Refer.Status.Num)
		{
			Refer.Status status = (Refer.Status)val;
			this.RemoveStatus(status);
			if (this.statusAilments != null)
			{
				this.statusAilments.ResetHarding(status);
			}
		}
		else
		{
			// The bound must stay equal to the one in the single-id branch above, or ids past it would
			// be reachable one way but not the other.
			for (int i = 0; i < (int)Refer.Status.Num; i++)
			{
				Refer.Status status = (Refer.Status)i;
				CharacterStatus characterStatus = this.GetStatus((Refer.Status)i);
				bool isRemove = false;
				bool isResetHarding = false;
				// StatusRecovery is skipped in every group mode, so it is never removed or reset
				// by this method.
				if (status == Refer.Status.StatusRecovery)
				{
					continue;
				}
				switch (val)
				{
				// Removes only the nine listed statuses, and only when their component reports
				// IsBad, but ResetHarding still runs for every id. For example, a bad Poison is
				// removed, while a bad Sleep stays because Sleep is not in the list.
				case -5:
					switch (status)
					{
					case Refer.Status.KnockBack:
					case Refer.Status.Burning:
					case Refer.Status.Darkness:
					case Refer.Status.Shock:
					case Refer.Status.Freeze:
					case Refer.Status.Poison:
					case Refer.Status.Stun:
					case Refer.Status.SpeedDown:
					case Refer.Status.DevilFreeze:
						if (characterStatus != null && characterStatus.IsBad())
						{
							isRemove = true;
						}
						break;
					}
					isResetHarding = true;
					break;
				// Removes statuses whose component is not bad and does not call ResetHarding.
				case -4:
					if (characterStatus != null && !characterStatus.IsBad())
					{
						isRemove = true;
					}
					break;
				// Removes any status whose component IsBad, and calls ResetHarding for every id,
				// bad or not.
				case -3:
					if (characterStatus != null && characterStatus.IsBad())
					{
						isRemove = true;
					}
					isResetHarding = true;
					break;
				// Removes every slot except StatusRecovery and resets all of them. Empty slots are
				// ignored by RemoveStatus.
				case -2:
					isRemove = true;
					isResetHarding = true;
					break;
				}
				// Removal goes through RemoveStatus by id, so the component is destroyed without
				// End being called.
				if (isRemove)
				{
					this.RemoveStatus(status);
				}
				// ResetHarding runs even for ids whose slot is empty, as long as statusAilments
				// exists.
				if (isResetHarding && this.statusAilments != null)
				{
					this.statusAilments.ResetHarding(status);
				}
			}
		}
	}

	/// <summary>
	/// Any one of the six listed statuses blocks thinking by itself. SpeedDown blocks it only while
	/// IsThinkDelayActive also returns true.
	/// </summary>
	public virtual bool IsDisableThinkingByBadStatus()
	{
		// These checks use Unity's null comparison, so a destroyed status counts as absent.
		if (this.GetStatus(Refer.Status.Stun) != null ||
			this.GetStatus(Refer.Status.Freeze) != null ||
			this.GetStatus(Refer.Status.DevilFreeze) != null ||
			this.GetStatus(Refer.Status.Shock) != null ||
			this.GetStatus(Refer.Status.Sleep) != null ||
			this.GetStatus(Refer.Status.Stickiness) != null)
		{
			return true;
		}
		if (this.GetStatus(Refer.Status.SpeedDown) != null &&
			this.IsThinkDelayActive())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Thin wrapper over AddStatus that discards the return value, so the caller cannot see whether
	/// an out-of-range id caused the component to be destroyed.
	/// </summary>
	public void SetStatusList(CharacterStatus status)
	{
		if (status != null)
		{
			AddStatus(status);
		}
	}

	/// <summary>
	/// Looks up the attack by statusData.AttackId and takes the hit at statusData.HitId. The status
	/// counts as a debuff when that hit's effect, cast to Refer.Status, appears in debuffStatuses.
	/// An AttackId missing from AttackTable.Datas gives false.
	/// </summary>
	protected bool IsDebuff(StatusData statusData)
	{
		if (AttackTable.Datas.ContainsKey(statusData.AttackId))
		{
			AttackTable.Data data = AttackTable.Datas[statusData.AttackId];
			AttackTable.HitData hitData = data.hitDatas[statusData.HitId];

			return System.Array.Exists(debuffStatuses,
				(Refer.Status n) => n == (Refer.Status)hitData.effect);
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Linear search of buffBoostableStatuses. It returns true when the status appears there at
	/// least once.
	/// </summary>
	public bool IsBuffBoostableStatus(Refer.Status status)
	{
		return System.Array.IndexOf(buffBoostableStatuses, status) >= 0;
	}
}
