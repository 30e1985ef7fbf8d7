using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A monster of the stage. The size class and type come from the monster id; its AI is the asset
/// named by its AI number.
/// </summary>
public class Monster : Character
{
	public enum SizeType
	{
		None = 0,
		Small = 1,
		Middle = 2,
		Large = 3,
	}

	public new enum State
	{
		ATTACK = StageObject.State.ATTACK,
	}

	protected SizeType sizeType = SizeType.Small;

	public int MonsterId;
	public int MonsterType;
	public int MonsterAi;

	/// <summary>A monster starts idle, its states kept by a monster's state machine.</summary>
	protected override void Awake()
	{
		base.Awake();
		StateContext = new MonsterStateContext();
		StateContext.SetState(new CharacterStateIdle(this), true);
	}

	/// <summary>A monster attacks with its skills in turn (its table's), where it has any.</summary>
	public override int GetNormalAttackSkillId(int index)
	{
		if (monsterData != null && monsterData.skills.Count > 0)
		{
			return monsterData.skills[index % monsterData.skills.Count];
		}
		return base.GetNormalAttackSkillId(index);
	}

	/// <summary>Debuffs reach this monster (bosses turn them away).</summary>
	public virtual bool IsDebuffEnabled
	{
		get { return true; }
	}

	/// <summary>Monsters whose id ends in 9 are shown by the stage itself and have no model of their own.</summary>
	public static bool IsCreateModel(int monsterId)
	{
		return monsterId % 10 != 9;
	}

	/// <summary>The AI asset this monster runs.</summary>
	public string GetAIPath()
	{
		return "AISystem/Monster/" + MonsterAi;
	}

	/// <summary>The effects the monsters of the quest may play: those of their skills' attacks.</summary>
	public static List<int> GetEffectIds(QuestGenerateModel.Param quest)
	{
		List<int> ids = new List<int>();
		foreach (MonsterTable.Data monster in MonsterTable.Datas.Values)
		{
			foreach (int skillId in monster.skills)
			{
				ActionSkillTable.Data skill;
				if (!ActionSkillTable.Datas.TryGetValue(skillId, out skill))
				{
					continue;
				}
				foreach (int attackId in skill.attackIds)
				{
					AttackTable.Data attack;
					if (!AttackTable.Datas.TryGetValue(attackId, out attack))
					{
						continue;
					}
					foreach (int id in attack.effectIds)
					{
						if (!ids.Contains(id))
						{
							ids.Add(id);
						}
					}
				}
			}
		}
		return ids;
	}

	/// <summary>A trigger on the Telepo layer, by which warps and warp boxes find the monster.</summary>
	protected void CreateTelepoCollision()
	{
		GameObject telepo = new GameObject("TelepoCollision");
		telepo.layer = LayerMask.NameToLayer("Telepo");
		telepo.transform.parent = transform;
		telepo.transform.localPosition = Vector3.zero;
		SphereCollider collider = telepo.AddComponent<SphereCollider>();
		collider.isTrigger = true;
		collider.radius = 0.5f;
	}
}
