using System.Collections.Generic;

/// <summary>
/// The leader skill of a party's leader card as the server gives it (lsId, lsName, lsDesc,
/// lsNum1..4). The id is the kind of bonus; num1 the weapon type that gets it (0: every weapon),
/// num2 the tribe (0: every tribe), num3 the element (0: every element), num4 the amount: a
/// percentage for the rate kinds, a flat value for the fixed kinds.
/// </summary>
public class LeaderSkill
{
	public enum Type
	{
		None = 0,
		HpUp,
		SpUp,
		HitUp,
		AgiUp,
		AttackSpeedUp,
		SpeedUp,
		SpCost,
		HealUp,
		SpHealUp,
		DamageTakenDown,
		BuildingEffectUp,
		ElementUpRate,
		ElementUpFixed,
		ElementNormalUpRate,
		ElementNormalUpFixed,
		ElementActionSkillUpRate,
		ElementActionSkillUpFixed,
	}

	public int id;
	public string name;
	public string desc;
	public int num1;
	public int num2;
	public int num3;
	public int num4;

	public LeaderSkill(int id, string name, string desc, int num1, int num2, int num3, int num4)
	{
		this.id = id;
		this.name = name;
		this.desc = desc;
		this.num1 = num1;
		this.num2 = num2;
		this.num3 = num3;
		this.num4 = num4;
	}

	public Type type
	{
		get { return (Type)id; }
	}

	/// <summary>True when a member with this weapon, tribes and element gets the bonus; a null list of tribes or a negative element is not asked about.</summary>
	public bool IsTarget(Refer.WeaponType weapon, List<int> tribes, int element)
	{
		if (num1 != 0 && num1 != (int)weapon)
		{
			return false;
		}
		if (num2 != 0 && tribes != null && !tribes.Contains(num2))
		{
			return false;
		}
		if (num3 != 0 && element >= 0 && num3 != element)
		{
			return false;
		}
		return true;
	}
}
