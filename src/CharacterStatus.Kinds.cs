using System.Collections.Generic;
using UnityEngine;

public class CharacterStatusAbnormalAcumulationEnchant : CharacterStatus
{
}

public class CharacterStatusAbsorption : CharacterStatus
{
}

public class CharacterStatusAtkDown : CharacterStatus
{
}

public class CharacterStatusAtkUp : CharacterStatus
{
}

public class CharacterStatusAtkUpTimes : CharacterStatus
{
}

public class CharacterStatusAttackDrain : CharacterStatus
{
}

public class CharacterStatusAttackSpeedDown : CharacterStatus
{
}

public class CharacterStatusAttackSpeedUp : CharacterStatus
{
}

public class CharacterStatusBurning : CharacterStatus
{
}

public class CharacterStatusCarrying : CharacterStatus
{
}

public class CharacterStatusChangeNormalAttack : CharacterStatus
{
}

public class CharacterStatusChocolateCovered : CharacterStatus
{
}

public class CharacterStatusConfusion : CharacterStatus
{
}

public class CharacterStatusConversion : CharacterStatus
{
}

public class CharacterStatusCounterAttackBuff : CharacterStatus
{
}

public class CharacterStatusDamageBarrier : CharacterStatus
{
}

public class CharacterStatusDamageBarrierOfDefence : CharacterStatus
{
}

public class CharacterStatusDamageCut : CharacterStatus
{
}

public class CharacterStatusDamageDown : CharacterStatus
{
}

public class CharacterStatusDamageReflection : CharacterStatus
{
}

public class CharacterStatusDarkness : CharacterStatus
{
}

public class CharacterStatusDebuffSpeedDown : CharacterStatus
{
}

public class CharacterStatusDefDown : CharacterStatus
{
}

public class CharacterStatusDefUp : CharacterStatus
{
}

public class CharacterStatusDevilFreeze : CharacterStatus
{
}

public class CharacterStatusElementDamageUp : CharacterStatus
{
}

public class CharacterStatusElementUp : CharacterStatus
{
}

public class CharacterStatusForceTarget : CharacterStatus
{
}

public class CharacterStatusFreeze : CharacterStatus
{
}

public class CharacterStatusHealUp : CharacterStatus
{
}

public class CharacterStatusHitUp : CharacterStatus
{
}

public class CharacterStatusInvincible : CharacterStatus
{
}

public class CharacterStatusMentalConcentration : CharacterStatus
{
}

public class CharacterStatusMentalUpsage : CharacterStatus
{
}

public class CharacterStatusNogateAttackBarrier : CharacterStatus
{
}

public class CharacterStatusOrchestraBuff : CharacterStatus
{
}

public class CharacterStatusPartyRegen : CharacterStatus
{
}

public class CharacterStatusPoison : CharacterStatus
{
}

public class CharacterStatusRaceKillerAdd : CharacterStatus
{
}

public class CharacterStatusRegen : CharacterStatus
{
}

public class CharacterStatusResurrection : CharacterStatus
{
}

public class CharacterStatusRevengeBarrier : CharacterStatus
{
}

public class CharacterStatusRuleNoChange : CharacterStatus
{
}

public class CharacterStatusRuleNoRolling : CharacterStatus
{
}

public class CharacterStatusRuleNoRun : CharacterStatus
{
}

public class CharacterStatusRuleNoSkill : CharacterStatus
{
}

public class CharacterStatusShadowClone : CharacterStatus
{
}

public class CharacterStatusShadowCloneChase : CharacterStatus
{
}

public class CharacterStatusShadowCloneFunnel : CharacterStatus
{
}

public class CharacterStatusShadowCloneFunnelAuto : CharacterStatus
{
}

public class CharacterStatusShadowCloneRound : CharacterStatus
{
}

public class CharacterStatusShadowCloneStand : CharacterStatus
{
}

public class CharacterStatusShieldLevelBuff : CharacterStatus
{
}

public class CharacterStatusShock : CharacterStatus
{
}

public class CharacterStatusSkillAtkUpTimes : CharacterStatus
{
}

public class CharacterStatusSkillBan : CharacterStatus
{
}

public class CharacterStatusSkillSpDownTimes : CharacterStatus
{
}

public class CharacterStatusSleep : CharacterStatus
{
}

public class CharacterStatusSmart : CharacterStatus
{
}

public class CharacterStatusSpPartyRegen : CharacterStatus
{
}

public class CharacterStatusSpPoison : CharacterStatus
{
}

public class CharacterStatusSpeedDown : CharacterStatus
{
}

public class CharacterStatusSpeedUp : CharacterStatus
{
}

public class CharacterStatusStatusBarrier : CharacterStatus
{
}

public class CharacterStatusStealth : CharacterStatus
{
}

public class CharacterStatusStickiness : CharacterStatus
{
}

public class CharacterStatusStun : CharacterStatus
{
}

public class CharacterStatusTransAm : CharacterStatus
{
}

public class CharacterStatusTransform : CharacterStatus
{
}
