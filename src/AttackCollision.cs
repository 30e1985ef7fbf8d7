using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The striking part of an attack: the hit it deals, the attacker's values at the time and how long
/// it stays. Each stage object whose body enters its collider is hurt by it once, as a trigger would.
/// </summary>
public class AttackCollision : MonoBehaviour
{
	/// <summary>The attacker's values the hit is worked out from.</summary>
	public class Attack
	{
		public int AttackValue;
		public int HitValue;
		public int TeamId = -1;
		public bool IsFlying;
		public bool IsSurehit;
		public bool IsIgnoreDamage;
		public float DamageUpRate;
		public float SkillDamageUpRate;
		public float ActionUpRate;

		public float GetActionUpRate()
		{
			return ActionUpRate;
		}
	}

	public Attack attack = new Attack();
	[System.NonSerialized]
	public StageObject Attacker;
	public AttackTable.HitData hit;
	public int skillId = -1;
	public bool isForcedCutSpAdd;

	float lifeTime = -1.0f;
	int divergenceNumber = 1;
	int simultaneousAtkNumber = 1;
	List<StageObject> hitObjects = new List<StageObject>();

	public void SetupAttacker(StageObject attacker)
	{
		Attacker = attacker;
		if (attacker != null)
		{
			attack.TeamId = attacker.TeamID;
		}
	}

	public void SetCollisionData(float acLifeTime, int attackValue, int hitValue)
	{
		lifeTime = acLifeTime;
		attack.AttackValue = attackValue;
		attack.HitValue = hitValue;
	}

	/// <summary>The hit's damage is shared among this many targets.</summary>
	public void SetDivergenceNumber(int divergence)
	{
		divergenceNumber = Mathf.Max(1, divergence);
	}

	/// <summary>This many targets were struck at once.</summary>
	public void SetSimultaneousAtkNumber(int simultaneousNum)
	{
		simultaneousAtkNumber = Mathf.Max(1, simultaneousNum);
	}

	public DamageData CreateDamageData(StageObject.Defence defence, bool isBackAttack)
	{
		DamageData damage = new DamageData();
		DamageFont.ColorType color = (Attacker is Player) ? DamageFont.ColorType.ToEnemy : DamageFont.ColorType.ToUser;
		damage.Setup(attack, Attacker, skillId, defence, hit, isBackAttack, false, isForcedCutSpAdd, color, true);
		if (divergenceNumber > 1)
		{
			damage.DamageValue = Mathf.Max(1, damage.DamageValue / divergenceNumber);
		}
		return damage;
	}

	public HealData CreateHealData(bool isDrawFont)
	{
		if (Attacker != null)
		{
			return Attacker.CreateHealData(hit, 0.0f, isDrawFont);
		}
		return new HealData(attack.AttackValue, hit, 0.0f, isDrawFont, 0.0f, 0);
	}

	public SpHealData CreateSpHealData(bool isDrawFont)
	{
		if (Attacker != null)
		{
			return Attacker.CreateSpHealData(hit, 0.0f, isDrawFont, Attacker);
		}
		return new SpHealData(attack.AttackValue, hit, 0.0f, isDrawFont, null);
	}

	public SpDamageData CreateSpDamageData(bool isDrawFont)
	{
		Vector3 position = Attacker != null ? Attacker.transform.position : transform.position;
		if (Attacker != null)
		{
			return Attacker.CreateSpDamageData(hit, 0.0f, isDrawFont, position);
		}
		return new SpDamageData(attack.AttackValue, hit, 0.0f, isDrawFont, position);
	}

	/// <summary>
	/// The status the hit lays: its own effect (AttackId/HitId) and the gain its ailment (stat) adds
	/// to the target's store, num2 of it; a hit with no ailment knocks back by num2.
	/// </summary>
	public StatusData CreateStatusData()
	{
		StatusData status = new StatusData();
		status.Attacker = Attacker;
		status.AttackerPosition = Attacker != null ? Attacker.transform.position : transform.position;
		status.SkillId = skillId;
		status.ActionUpRate = attack.GetActionUpRate();
		status.IsIgnoreDamage = attack.IsIgnoreDamage;
		if (hit == null)
		{
			return status;
		}
		status.AttackId = hit.attackId;
		status.HitId = hit.orderId;
		int gain = hit.num2;
		switch ((Refer.AbnormalState)hit.stat)
		{
		case Refer.AbnormalState.Dark: status.DarkGain = gain; break;
		case Refer.AbnormalState.Flame: status.FlameGain = gain; break;
		case Refer.AbnormalState.Freeze: status.FreezeGain = gain; break;
		case Refer.AbnormalState.DevilFreeze: status.DevilFreezeGain = gain; break;
		case Refer.AbnormalState.Poison: status.PoisonGain = gain; break;
		case Refer.AbnormalState.SpPoison: status.SpPoisonGain = gain; break;
		case Refer.AbnormalState.Shock: status.ShockGain = gain; break;
		case Refer.AbnormalState.Slow: status.SlowGain = gain; break;
		case Refer.AbnormalState.Sleep: status.SleepGain = gain; break;
		case Refer.AbnormalState.Confusion: status.ConfusionGain = gain; break;
		case Refer.AbnormalState.ChocolateCovered: status.ChocolateGain = gain; break;
		default: status.KnockBackGain = gain; break;
		}
		return status;
	}

	/// <summary>The collision stops striking and goes.</summary>
	public void Release()
	{
		hitObjects.Clear();
		Destroy(this);
	}

	/// <summary>A box that strikes with the hit of an attack at a place, for a while.</summary>
	public static AttackCollision CreateAttackBoxCollision(StageObject attacker, GameObject parent, AttackTable.Data attackData, int hitIndex, Vector3 position, Vector3 size, string name, float lifeTime)
	{
		GameObject box = new GameObject(string.IsNullOrEmpty(name) ? "AttackBox" : name);
		if (parent != null)
		{
			box.transform.parent = parent.transform;
		}
		box.transform.position = position;
		BoxCollider collider = box.AddComponent<BoxCollider>();
		collider.isTrigger = true;
		collider.size = size;
		AttackCollision ac = box.AddComponent<AttackCollision>();
		ac.SetupAttacker(attacker);
		if (attackData != null && hitIndex < attackData.hitDatas.Count)
		{
			ac.hit = attackData.hitDatas[hitIndex];
		}
		ac.lifeTime = lifeTime;
		Destroy(box, lifeTime);
		return ac;
	}

	void Update()
	{
		Collider[] colliders = GetComponents<Collider>();
		Collider own = colliders.Length > 0 ? colliders[0] : null;
		if (own != null && own.enabled && hit != null && Singleton<CharacterManager>.IsValid())
		{
			Bounds bounds = own.bounds;
			foreach (Character character in Singleton<CharacterManager>.I.characters)
			{
				if (character == null || character == Attacker || hitObjects.Contains(character))
				{
					continue;
				}
				if (bounds.Contains(character.GetCenterPosition()))
				{
					hitObjects.Add(character);
					character.BeHurt(character.gameObject, this);
				}
			}
		}
		if (lifeTime >= 0.0f)
		{
			lifeTime -= Time.deltaTime;
			if (lifeTime < 0.0f)
			{
				Release();
			}
		}
	}
}
