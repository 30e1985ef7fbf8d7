using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A status effect on a character: a buff, an ailment or a stage rule. It is a component of the
/// character, registered in the character's status slot of its id while it lasts. The hit that lays it
/// gives its amount (Num0, a flat value for type 0, a percent for the rate types) and its length in
/// seconds (num1; 0 lasts until it is ended).
/// </summary>
public class CharacterStatus : MonoBehaviour
{
	public int statusId;
	public AttackTable.HitData hit;
	[System.NonSerialized]
	public EffectController effect;

	protected Character character;
	protected float remainTime;
	protected bool isTimeLimited;

	/// <summary>Ailments and debuffs; buffs and rules are not bad.</summary>
	public virtual bool IsBad()
	{
		return false;
	}

	/// <summary>The amount as a rate: Num0 50 is 0.5.</summary>
	public virtual float GetRate()
	{
		return hit != null ? hit.Num0 / 100.0f : 0.0f;
	}

	protected void SetupStatus(Character owner, AttackTable.HitData hit, Refer.Status id)
	{
		SetupStatus(owner, hit, id, hit != null ? hit.num1 : 0);
	}

	protected void SetupStatus(Character owner, AttackTable.HitData hit, Refer.Status id, float seconds)
	{
		character = owner;
		this.hit = hit ?? new AttackTable.HitData();
		statusId = (int)id;
		remainTime = seconds;
		isTimeLimited = seconds > 0.0f;
		owner.AddStatus(this);
	}

	/// <summary>An ailment laid by a weapon's parameters: val1 its amount, val2 its length.</summary>
	protected static AttackTable.HitData WeaponHit(AttackTable.HitData hit, int val1, int val2)
	{
		AttackTable.HitData weaponHit = new AttackTable.HitData();
		if (hit != null)
		{
			weaponHit.effect = hit.effect;
			weaponHit.stat = hit.stat;
		}
		weaponHit.num0 = val1;
		weaponHit.num1 = val2;
		return weaponHit;
	}

	/// <summary>Damage that wears the character down, unblocked and uncritical: MaxHp times rate, at least 1.</summary>
	protected void SlipDamage(float rate)
	{
		AttackCollision.Attack info = new AttackCollision.Attack();
		info.AttackValue = Mathf.Max(1, Mathf.FloorToInt(character.MaxHp * rate));
		DamageData damage = new DamageData();
		damage.Setup(info, null, -1, character.defence, null, false, true, false, DamageFont.ColorType.ToUser, true);
		character.Damage(damage);
	}

	protected float DeltaTime
	{
		get { return Singleton<TimeManager>.IsValid() ? Singleton<TimeManager>.I.DeltaTime3D : Time.deltaTime; }
	}

	protected virtual void Update()
	{
		if (character == null)
		{
			return;
		}
		float delta = DeltaTime;
		OnTick(delta);
		if (isTimeLimited)
		{
			remainTime -= delta;
			if (remainTime <= 0.0f)
			{
				End();
			}
		}
	}

	/// <summary>Each frame while the status lasts.</summary>
	protected virtual void OnTick(float deltaTime)
	{
	}

	/// <summary>Takes the status off: its effect goes, its slot is emptied and the component removed.</summary>
	public virtual void End()
	{
		if (effect != null)
		{
			Destroy(effect.gameObject);
			effect = null;
		}
		if (character != null)
		{
			character.RemoveStatus(this);
		}
		Destroy(this);
	}

	public virtual void OnActionSkillFinish()
	{
	}

	public virtual void OnActionSkillRestart()
	{
	}

	public virtual void OnStartWarpEffect()
	{
	}

	public virtual void OnCompleteWarpEffect()
	{
	}

	public virtual void OnStartCannonWarp()
	{
	}

	public virtual void OnCompleteCannonWarp()
	{
	}

	public virtual void OnCompleteCharaChangeApper()
	{
	}
}
