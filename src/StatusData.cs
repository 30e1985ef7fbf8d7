using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The status a hit lays on its target: the ailment gains it adds to the target's store (StatusAilments),
/// the ailments it forces, and the status effect of the hit itself (AttackId/HitId, an enchant of the
/// attacker's weapon or a skill).
/// </summary>
public class StatusData
{
	public StageObject Attacker;
	public Vector3 AttackerPosition;
	public int AttackId = -1;
	public int HitId = -1;
	public int SkillId = -1;
	public int EnchantAttackId = -1;
	public int EnchantHitId = -1;
	public float ActionUpRate;

	public int FlameGain;
	public int SlowGain;
	public int ShockGain;
	public int PoisonGain;
	public int DarkGain;
	public int FreezeGain;
	public int SpPoisonGain;
	public int SleepGain;
	public int DevilFreezeGain;
	public int ConfusionGain;
	public int ChocolateGain;
	public int FaintGain;
	public int KnockBackGain;

	public bool IsFlameForceHit;
	public bool IsSlowForceHit;
	public bool IsShockForceHit;
	public bool IsPoisonForceHit;
	public bool IsDarkForceHit;
	public bool IsFreezeForceHit;
	public bool IsSpPoisonForceHit;
	public bool IsSleepForceHit;
	public bool IsDevilFreezeForceHit;
	public bool IsConfusionForceHit;
	public bool IsChocolateForceHit;

	public bool IsBadStatusBlock;
	public bool IsIgnoreDamage;
	public bool IsStatusKnockBack;

	/// <summary>The attacker's weapon lays its own status on the hit.</summary>
	public bool IsAttackEnchant()
	{
		return EnchantAttackId >= 0 && EnchantHitId >= 0;
	}

	/// <summary>The hit adds to some ailment store.</summary>
	public bool IsGainStatus()
	{
		return FlameGain > 0 || SlowGain > 0 || ShockGain > 0 || PoisonGain > 0 || DarkGain > 0 || FreezeGain > 0
			|| SpPoisonGain > 0 || SleepGain > 0 || DevilFreezeGain > 0 || ConfusionGain > 0 || ChocolateGain > 0
			|| FaintGain > 0 || KnockBackGain > 0;
	}
}

/// <summary>Resistance to each element, in percent of the element damage taken away.</summary>
public class AttributeBlock
{
	public int FireBlock;
	public int WaterBlock;
	public int ThunderBlock;
	public int DarkBlock;
	public int LightBlock;
}

/// <summary>Resistance to each weapon attribute, in percent.</summary>
public class WeaponAttributeBlock
{
	public int SlashBlock;
	public int StabBlock;
	public int BeatBlock;
	public int MagicBlock;
}

/// <summary>Elements whose damage does not reach the defender at all.</summary>
public class ElementInvalid
{
	public bool IsFireInvalid;
	public bool IsWaterInvalid;
	public bool IsThunderInvalid;
	public bool IsDarkInvalid;
	public bool IsLightInvalid;
}

/// <summary>
/// How much of each ailment a defender's store takes before it falls into it (0: no limit given,
/// Refer.DefenceBlockAilmentsFlag.IGNORE: never), and the three thresholds of knock-back.
/// </summary>
public class StatusAilmentsBlock
{
	public int faint;
	public int flame;
	public int slow;
	public int shock;
	public int poison;
	public int dark;
	public int freeze;
	public int spPoison;
	public int sleep;
	public int confusion;
	public int chocolateCovered;
	public int conversion;
	public int skillBan;
	public int[] knockBack = new int[3];
}
