using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>The skills of the quest: the attacks each plays, its SP cost, category and touch actions.</summary>
public class ActionSkillTable
{
	public class Data
	{
		public int skillId;
		public Refer.ActionSkillCategory category;
		public int sp;
		public List<int> attackIds = new List<int>();
		public bool isInvincible;
		public bool isSuperArmor;
		public bool Touchable;
		public int TouchActionLength;

		/// <summary>Skills whose hundreds digit is 2 or more are action skills (1234 is, 1134 is not).</summary>
		public bool IsActionSkill()
		{
			return (skillId / 100 % 10) >= 2;
		}
	}

	public static Dictionary<int, Data> Datas = new Dictionary<int, Data>();

	public static void Setup(QuestGenerateModel.Param quest)
	{
		Setup(quest.actionSkills);
	}

	/// <summary>The skills as the server sent them (the quest's, or a PvP fight's).</summary>
	public static void Setup(List<QuestGenerateModel.ActionSkill> skills)
	{
		Datas.Clear();
		if (skills == null)
		{
			return;
		}
		foreach (QuestGenerateModel.ActionSkill skill in skills)
		{
			skill.skillId = skill.id;
			Datas[skill.id] = skill;
		}
	}

	public static void Load(string path)
	{
		Datas.Clear();
		TextAsset text = Resources.Load(path) as TextAsset;
		if (text == null)
		{
			return;
		}
		foreach (Data data in JsonConvert.DeserializeObject<List<Data>>(text.text))
		{
			Datas[data.skillId] = data;
		}
	}

	/// <summary>
	/// What the AI reckons a skill worth: the sum of its hits, each its value or its rate of the
	/// attack value, raised by the buff rate; heals also by the heal-up rate and value.
	/// </summary>
	public static int CalculateAttackValueForAI(int attackValue, float buffRate, Data skill, float healUpRate, int healUpValue)
	{
		float total = 0.0f;
		foreach (int attackId in skill.attackIds)
		{
			AttackTable.Data attack;
			if (!AttackTable.Datas.TryGetValue(attackId, out attack))
			{
				continue;
			}
			foreach (AttackTable.HitData hit in attack.hitDatas)
			{
				switch ((Refer.ValueType)hit.type)
				{
				case Refer.ValueType.Rate:
					total += attackValue * hit.value / 100.0f;
					break;
				case Refer.ValueType.Rate10:
					total += attackValue * hit.value / 1000.0f;
					break;
				default:
					total += hit.value;
					break;
				}
			}
		}
		total *= 1.0f + buffRate;
		if (skill.category == Refer.ActionSkillCategory.Heal)
		{
			total = total * (1.0f + healUpRate) + healUpValue;
		}
		return Mathf.FloorToInt(total);
	}
}
