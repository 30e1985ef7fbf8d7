using System.Collections.Generic;
using UnityEngine;

/// <summary>One passive's buff for each kill: what a stack adds, up to BuffCountMax stacks.</summary>
public class KillBuffParamUnit
{
	public int BuffCountMax;
	public int stackCount;
	public float addAtkRateUnit;
	public float addDefRateUnit;
	public float addHitRateUnit;
	public float addAtkValueUnit;
	public float addDefValueUnit;
	public float addHitValueUnit;
	public float addAtkSpeedRateUnit;
	public float addMoveSpeedRateUnit;
	public float addDamageCutRateUnit;
	public float addHealUpRateUnit;
	public float addActionSkillDamageRateUnit;
	public float addActionSkillRateUnit;
	public float addSpOffRateUnit;
	/// <summary>
	/// Each of these arrays needs at least six entries, since Sum reads indexes 0 to 5.
	/// </summary>
	public float[] addElementNormalUpRateUnitArray = new float[6];
	public float[] addElementActionSkillUpRateUnitArray = new float[6];
}

/// <summary>The buffs a player stacks by killing: each kill adds a stack of every unit not yet full.</summary>
public class KillBuffParam
{
	List<KillBuffParamUnit> units = new List<KillBuffParamUnit>();

	public float addAtkRate;
	public float addDefRate;
	public float addHitRate;
	public float addAtkValue;
	public float addDefValue;
	public float addHitValue;
	public float addAtkSpeedRate;
	public float addMoveSpeedRate;
	public float addDamageCutRate;
	public float addHealUpRate;
	public float addActionSkillDamageRate;
	public float addActionSkillRate;
	public float addSpOffRate;
	public float[] addElementNormalUpRateArray = new float[6];
	public float[] addElementActionSkillUpRateArray = new float[6];

	public void Init()
	{
		// Removes the units as well as their stacks, so all totals fall to zero.
		units.Clear();
		Sum();
	}

	public void AddBuffParam(KillBuffParamUnit unit)
	{
		// The totals do not include this unit until the next StackBuff or ClearStack.
		units.Add(unit);
	}

	/// <summary>A kill: true when some stack grew.</summary>
	public bool StackBuff()
	{
		bool updated = false;
		foreach (KillBuffParamUnit unit in units)
		{
			// A full unit stays at its maximum. With a maximum of 3 and 0.05 per stack, five kills
			// leave 3 stacks and add 0.15.
			if (unit.stackCount < unit.BuffCountMax)
			{
				unit.stackCount++;
				updated = true;
			}
		}
		if (updated)
		{
			Sum();
		}
		return updated;
	}

	public void ClearStack()
	{
		foreach (KillBuffParamUnit unit in units)
		{
			unit.stackCount = 0;
		}
		Sum();
	}

	void Sum()
	{
		addAtkRate = addDefRate = addHitRate = addAtkValue = addDefValue = addHitValue = 0.0f;
		addAtkSpeedRate = addMoveSpeedRate = addDamageCutRate = addHealUpRate = 0.0f;
		addActionSkillDamageRate = addActionSkillRate = addSpOffRate = 0.0f;
		// New arrays are made rather than cleared, so an array taken before this call keeps its
		// old values.
		addElementNormalUpRateArray = new float[6];
		addElementActionSkillUpRateArray = new float[6];
		foreach (KillBuffParamUnit u in units)
		{
			int n = u.stackCount;
			addAtkRate += u.addAtkRateUnit * n;
			addDefRate += u.addDefRateUnit * n;
			addHitRate += u.addHitRateUnit * n;
			addAtkValue += u.addAtkValueUnit * n;
			addDefValue += u.addDefValueUnit * n;
			addHitValue += u.addHitValueUnit * n;
			addAtkSpeedRate += u.addAtkSpeedRateUnit * n;
			addMoveSpeedRate += u.addMoveSpeedRateUnit * n;
			addDamageCutRate += u.addDamageCutRateUnit * n;
			addHealUpRate += u.addHealUpRateUnit * n;
			addActionSkillDamageRate += u.addActionSkillDamageRateUnit * n;
			addActionSkillRate += u.addActionSkillRateUnit * n;
			addSpOffRate += u.addSpOffRateUnit * n;
			for (int e = 0; e < 6; ++e)
			{
				addElementNormalUpRateArray[e] += u.addElementNormalUpRateUnitArray[e] * n;
				addElementActionSkillUpRateArray[e] += u.addElementActionSkillUpRateUnitArray[e] * n;
			}
		}
	}
}

/// <summary>When the player is countered, its attack rises by the rate for the time.</summary>
public class CounterBuffParam
{
	public class Param
	{
		public float atkUpRate;
		public float time;
	}

	Player player;
	Param param;

	public void Init(Player player)
	{
		this.player = player;
		param = null;
	}

	public void SetCounterBuff(Param counterBuffParam)
	{
		param = counterBuffParam;
	}

	public void OnBuffStart()
	{
		// Does nothing until Init has been given a player and SetCounterBuff a parameter.
		if (player == null || param == null)
		{
			return;
		}
		AttackTable.HitData hit = new AttackTable.HitData();
		hit.type = (int)Refer.ValueType.Rate;
		// Converts the rate to a percentage: 0.25 gives 25. The time is rounded to whole units
		// with Mathf.RoundToInt, so 2.5 gives 2 and 3.5 gives 4.
		hit.num0 = Mathf.RoundToInt(param.atkUpRate * 100.0f);
		hit.num1 = Mathf.RoundToInt(param.time);
		player.SetupAtkUp(hit);
	}
}

/// <summary>The player's use of its strength: hits during action skills are counted while its status lasts.</summary>
public class MentalUpsageParam
{
	Player player;
	int atkHitCount;

	public void Init(Player player)
	{
		this.player = player;
		atkHitCount = 0;
	}

	public bool IsEnableMentalUpsage()
	{
		return player != null && player.GetStatus(Refer.Status.MentalUpsage) != null;
	}

	public void OnHitAttack(int skillId)
	{
		// Only hits of action skills are counted.
		if (player != null && player.IsActionSkill(skillId))
		{
			atkHitCount++;
		}
	}

	public void ResetMentalUpSageAtkHitCount()
	{
		atkHitCount = 0;
	}
}

/// <summary>Values that rise with each buff the player carries.</summary>
public class ParameterUpBuffNumBoost
{
	public class Param
	{
		public float atkRate;
		public float defRate;
		public float hitRate;
		public float moveSpeedRate;
		public float atkSpeedRate;
	}

	List<Param> parameters = new List<Param>();

	public void AddParamter(Param param)
	{
		if (param != null)
		{
			parameters.Add(param);
		}
	}

	public void CalcParameter(Player player, ref float atk, ref float def, ref float hit, ref float moveSpeed, ref float atkSpeed)
	{
		int buffCount = 0;
		// Counts every status that is not bad, and player must not be null. The results are added
		// onto the values passed in: with atkRate 0.02 and three such statuses, atk rises by 0.06.
		player.ForEachStatus(s => { if (!s.IsBad()) buffCount++; });
		foreach (Param p in parameters)
		{
			atk += p.atkRate * buffCount;
			def += p.defRate * buffCount;
			hit += p.hitRate * buffCount;
			moveSpeed += p.moveSpeedRate * buffCount;
			atkSpeed += p.atkSpeedRate * buffCount;
		}
	}
}

/// <summary>
/// A passive that heals while its condition holds. Its description reads "hpRate,value": below that
/// HP rate the player heals value each second, with its effect shown.
/// </summary>
public class PassiveSkillConditionRegen : MonoBehaviour
{
	public bool isEffectEnabled;
	public EffectController effectController;

	Player player;
	float hpRate;
	int value;
	float tickTime;

	public void Setup(Player player, string description)
	{
		this.player = player;
		// description must not be null. With fewer than two parts, or text that fails to parse,
		// hpRate and value stay 0.
		string[] parts = description.Split(',');
		if (parts.Length >= 2)
		{
			// The invariant culture makes "0.3" parse the same way under any locale.
			float.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out hpRate);
			int.TryParse(parts[1], out value);
		}
	}

	void Update()
	{
		if (player == null || player.IsDead())
		{
			isEffectEnabled = false;
			return;
		}
		isEffectEnabled = player.HpRate < hpRate;
		if (!isEffectEnabled)
		{
			tickTime = 0.0f;
			return;
		}
		// Heals once for every whole second spent below the rate, carrying any leftover time over.
		// Going back above the rate restarts the count. "0.3,50" heals 50 each second below 30%
		// HP.
		tickTime += Time.deltaTime;
		if (tickTime >= 1.0f)
		{
			tickTime -= 1.0f;
			player.Heal(new HealData(value, true, Refer.AttackTarget.Myself));
		}
	}
}
