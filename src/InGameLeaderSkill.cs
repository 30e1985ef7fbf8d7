using System.Collections.Generic;

/// <summary>
/// The leader skill that holds for one side of a battle: the party members ask it for the bonus of
/// their weapon, tribes and element. With no leader skill set every bonus is 0.
/// </summary>
public class InGameLeaderSkill
{
	private LeaderSkill myLeaderSkill;

	public void SetupMyLeaderSkill(LeaderSkill leaderSkill)
	{
		myLeaderSkill = leaderSkill;
	}

	/// <summary>
	/// The percent as a fraction: a num4 of 25 gives 0.25.
	/// </summary>
	private float Rate(LeaderSkill.Type type, Refer.WeaponType weapon, List<int> tribes, int element)
	{
		return Fixed(type, weapon, tribes, element) / 100f;
	}

	/// <summary>
	/// Returns num4 only when a skill is set, is of this type, and IsTarget accepts the weapon,
	/// tribes and element. Otherwise it returns 0, including when no skill is set.
	/// </summary>
	private int Fixed(LeaderSkill.Type type, Refer.WeaponType weapon, List<int> tribes, int element)
	{
		if (myLeaderSkill == null || myLeaderSkill.type != type || !myLeaderSkill.IsTarget(weapon, tribes, element))
		{
			return 0;
		}
		return myLeaderSkill.num4;
	}

	/// <summary>How much more the town's buildings add to the party's parameters.</summary>
	public float BuildingEffectUpRate
	{
		// Checks the type only and never calls IsTarget, so every member gets the same value.
		get { return myLeaderSkill != null && myLeaderSkill.type == LeaderSkill.Type.BuildingEffectUp ? myLeaderSkill.num4 / 100f : 0f; }
	}

	/// <summary>
	/// The getters that are not about an element pass -1 as the element.
	/// </summary>
	public float GetHpUpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.HpUp, weapon, tribes, -1); }

	public float GetSpUpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.SpUp, weapon, tribes, -1); }

	public float GetHitUpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.HitUp, weapon, tribes, -1); }

	/// <summary>
	/// Agi and SP heal pass null tribes to IsTarget.
	/// </summary>
	public float GetAgiUpRate(Refer.WeaponType weapon) { return Rate(LeaderSkill.Type.AgiUp, weapon, null, -1); }

	public float GetAttackSpeedUpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.AttackSpeedUp, weapon, tribes, -1); }

	public float GetSpeedUpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.SpeedUp, weapon, tribes, -1); }

	/// <summary>The change of the SP a skill costs (negative: cheaper).</summary>
	public float GetSpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.SpCost, weapon, tribes, -1); }

	public float GetHealUpRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.HealUp, weapon, tribes, -1); }

	public float GetSpHealUpRate(Refer.WeaponType weapon) { return Rate(LeaderSkill.Type.SpHealUp, weapon, null, -1); }

	public float GetDamageTakenDownRate(Refer.WeaponType weapon, List<int> tribes) { return Rate(LeaderSkill.Type.DamageTakenDown, weapon, tribes, -1); }

	/// <summary>
	/// This is the only element getter that also passes tribes.
	/// </summary>
	public float GetElementUpRate(Refer.WeaponType weapon, int element, List<int> tribes) { return Rate(LeaderSkill.Type.ElementUpRate, weapon, tribes, element); }

	/// <summary>
	/// The Fixed getters return num4 as it is, not divided by 100: 25 stays 25.
	/// </summary>
	public int GetElementUpFixed(Refer.WeaponType weapon, int element) { return Fixed(LeaderSkill.Type.ElementUpFixed, weapon, null, element); }

	public float GetElementNormalUpRate(Refer.WeaponType weapon, int element) { return Rate(LeaderSkill.Type.ElementNormalUpRate, weapon, null, element); }

	public int GetElementNormalUpFixed(Refer.WeaponType weapon, int element) { return Fixed(LeaderSkill.Type.ElementNormalUpFixed, weapon, null, element); }

	public float GetElementActionSkillUpRate(Refer.WeaponType weapon, int element) { return Rate(LeaderSkill.Type.ElementActionSkillUpRate, weapon, null, element); }

	public int GetElementActionSkillUpFixed(Refer.WeaponType weapon, int element) { return Fixed(LeaderSkill.Type.ElementActionSkillUpFixed, weapon, null, element); }
}
