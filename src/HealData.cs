using UnityEngine;

/// <summary>
/// The value a hit's heal or SP effect comes to. A hit of type Value gives its value, of type Rate
/// its value in percent of the healer's attack value (Rate10: per mille); raises are added on top.
/// </summary>
public static class HealValueCalculator
{
	public static int Calculate(int attackValue, AttackTable.HitData hit, float upRate, int upValue)
	{
		float value;
		switch ((Refer.ValueType)hit.type)
		{
		case Refer.ValueType.Rate:
			value = attackValue * hit.value / 100.0f;
			break;
		case Refer.ValueType.Rate10:
			value = attackValue * hit.value / 1000.0f;
			break;
		default:
			value = hit.value;
			break;
		}
		return Mathf.Max(0, Mathf.FloorToInt(value * (1.0f + upRate)) + upValue);
	}
}

/// <summary>An HP heal: how much, whether its figure shows, and who of the party it reaches.</summary>
public class HealData
{
	public int HealValue;
	public bool IsDrawFont = true;
	public Refer.AttackTarget TargetType = Refer.AttackTarget.Myself;

	public HealData(int healValue)
	{
		HealValue = healValue;
	}

	public HealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
	}

	public HealData(int attackValue, AttackTable.HitData hit, float buffRate, bool isDrawFont, float healUpRate, int healUpValue)
	{
		HealValue = HealValueCalculator.Calculate(attackValue, hit, buffRate + healUpRate, healUpValue);
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
	}
}

/// <summary>An SP heal, with the character it comes from.</summary>
public class SpHealData
{
	public int HealValue;
	public bool IsDrawFont = true;
	public Refer.AttackTarget TargetType = Refer.AttackTarget.Myself;
	public StageObject Attacker;

	public SpHealData(int healValue, bool isDrawFont, Refer.AttackTarget targetType, StageObject attacker)
	{
		HealValue = healValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
		Attacker = attacker;
	}

	public SpHealData(int attackValue, AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
	{
		HealValue = HealValueCalculator.Calculate(attackValue, hit, upRate, 0);
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
		Attacker = attacker;
	}
}

/// <summary>SP taken away, with where it came from.</summary>
public class SpDamageData
{
	public int DamageValue;
	public bool IsDrawFont = true;
	public Refer.AttackTarget TargetType = Refer.AttackTarget.Myself;
	public Vector3 AttackerPosition;

	public SpDamageData(int damageValue, bool isDrawFont, Refer.AttackTarget targetType)
	{
		DamageValue = damageValue;
		IsDrawFont = isDrawFont;
		TargetType = targetType;
	}

	public SpDamageData(int damageValue, bool isDrawFont, Refer.AttackTarget targetType, Vector3 attackerPosition)
		: this(damageValue, isDrawFont, targetType)
	{
		AttackerPosition = attackerPosition;
	}

	public SpDamageData(int attackValue, AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		DamageValue = HealValueCalculator.Calculate(attackValue, hit, upRate, 0);
		IsDrawFont = isDrawFont;
		TargetType = (Refer.AttackTarget)hit.target;
		AttackerPosition = attackerPosition;
	}
}
