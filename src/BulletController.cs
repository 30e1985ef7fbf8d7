using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shot projectile: it flies forward at its speed for the weapon's life time, striking with its
/// attack collision; a weapon with bursts bursts at the end instead, each burst (or those of
/// burstIndexs) striking around it with the hit of its order.
/// </summary>
public class BulletController : MonoBehaviour
{
	[System.NonSerialized]
	public AttackCollision attackCollision;
	public int AttackId = -1;
	public int SkillId = -1;
	public int bulletId;
	public List<int> burstIndexs;
	public GlobalDataManager.ProjectileWeapon weaponData;

	protected StageObject shooter;
	protected float speed;
	protected int attackValue;
	protected AttackTable.HitData hitData;
	protected float lifeTime;
	protected float elapsed;

	/// <summary>How long after the shot a dodge still counts as just in time.</summary>
	const float JustTime = 0.5f;

	public bool IsBursted { get; protected set; }

	public bool IsMoving
	{
		get { return !IsBursted && speed > 0.0f; }
	}

	public bool IsValidJustTime()
	{
		return elapsed <= JustTime;
	}

	public void SetupBulletController(StageObject shooter, float speed, int attackValue, AttackTable.HitData hitData)
	{
		this.shooter = shooter;
		this.speed = speed;
		this.attackValue = attackValue;
		this.hitData = hitData;
	}

	public virtual void Setup(GlobalDataManager.ProjectileWeapon projWeapon, Transform startTransform)
	{
		weaponData = projWeapon;
		bulletId = projWeapon.burretId;
		lifeTime = projWeapon.lifeTime;
	}

	protected virtual void Update()
	{
		float delta = Time.deltaTime;
		elapsed += delta;
		if (IsBursted)
		{
			return;
		}
		Move(delta);
		if (lifeTime > 0.0f && elapsed >= lifeTime)
		{
			if (weaponData != null && weaponData.Bursts.Count > 0)
			{
				Burst();
			}
			else
			{
				Destroy(gameObject);
			}
		}
	}

	protected virtual void Move(float deltaTime)
	{
		transform.position += transform.forward * speed * deltaTime;
	}

	/// <summary>Each burst strikes around the bullet with the hit of its order; the bullet then goes.</summary>
	public virtual void Burst()
	{
		if (IsBursted)
		{
			return;
		}
		IsBursted = true;
		float longest = 0.0f;
		AttackTable.Data attack;
		AttackTable.Datas.TryGetValue(AttackId, out attack);
		List<GlobalDataManager.ProjectileWeapon.Burst> bursts = weaponData != null ? weaponData.Bursts : new List<GlobalDataManager.ProjectileWeapon.Burst>();
		for (int i = 0; i < bursts.Count; ++i)
		{
			if (burstIndexs != null && !burstIndexs.Contains(i))
			{
				continue;
			}
			GlobalDataManager.ProjectileWeapon.Burst burst = bursts[i];
			if (attack == null || burst.OrderId >= attack.hitDatas.Count)
			{
				continue;
			}
			GameObject area = new GameObject("Burst");
			area.transform.position = transform.position + Vector3.up * burst.Height;
			SphereCollider sphere = area.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			sphere.radius = burst.Range;
			AttackCollision ac = area.AddComponent<AttackCollision>();
			ac.SetupAttacker(shooter);
			ac.hit = attack.hitDatas[burst.OrderId];
			ac.skillId = SkillId;
			ac.SetCollisionData(burst.LifeTime, attackValue, shooter != null ? shooter.Hit : 0);
			Destroy(area, burst.LifeTime);
			longest = Mathf.Max(longest, burst.LifeTime);
		}
		Destroy(gameObject, longest);
	}
}

/// <summary>A shell that lands on a mark: it flies from its start to the mark at the mark's speed.</summary>
public class BulletCannonShellController : BulletController
{
	Vector3 startPosition;
	Vector3 endPosition;
	float arriveTime;

	/// <summary>The landing point kept within the height and Y angle the shell may reach.</summary>
	public Vector3 SetEndPositionYAngleLimit(float tidemarkHeight, float yangleLimit, Vector3 position)
	{
		Vector3 from = transform.position;
		Vector3 diff = position - from;
		float horizontal = new Vector2(diff.x, diff.z).magnitude;
		float maxDrop = Mathf.Tan(yangleLimit * Mathf.Deg2Rad) * horizontal;
		if (yangleLimit > 0.0f && Mathf.Abs(diff.y) > maxDrop)
		{
			position.y = from.y + Mathf.Sign(diff.y) * maxDrop;
		}
		position.y += tidemarkHeight;
		return position;
	}

	public void SetupTidemark(float arriveDelayTime, Vector3 position)
	{
		startPosition = transform.position;
		endPosition = position;
		arriveTime = Mathf.Max(0.01f, arriveDelayTime);
	}

	protected override void Move(float deltaTime)
	{
		if (arriveTime <= 0.0f)
		{
			base.Move(deltaTime);
			return;
		}
		transform.position = Vector3.Lerp(startPosition, endPosition, elapsed / arriveTime);
		if (elapsed >= arriveTime)
		{
			Burst();
		}
	}
}

/// <summary>A shell thrown in an arc to its end point (or along a direction for a distance).</summary>
public class BulletParabolaController : BulletController
{
	Vector3 startPosition;
	Vector3 endPosition;
	Vector3 direction = Vector3.forward;
	float distance;
	float heightOffset;
	float topHeight;
	bool hasEnd;
	float flightTime;

	public void SetEndPosition(Vector3 position)
	{
		endPosition = position;
		hasEnd = true;
	}

	public void SetDirection(Vector3 dir)
	{
		direction = dir.normalized;
	}

	public void SetDistance(float dist)
	{
		distance = dist;
	}

	public void SetHeightOffset(float heightOffset)
	{
		this.heightOffset = heightOffset;
	}

	public void Setup(float speed, float topsAngleY)
	{
		this.speed = speed;
		startPosition = transform.position;
		if (!hasEnd)
		{
			endPosition = startPosition + direction * distance + Vector3.up * heightOffset;
		}
		float length = Vector3.Distance(startPosition, endPosition);
		flightTime = speed > 0.0f ? length / speed : 0.0f;
		topHeight = Mathf.Tan(topsAngleY * Mathf.Deg2Rad) * length * 0.25f;
	}

	protected override void Move(float deltaTime)
	{
		if (flightTime <= 0.0f)
		{
			return;
		}
		float t = Mathf.Clamp01(elapsed / flightTime);
		Vector3 position = Vector3.Lerp(startPosition, endPosition, t);
		position.y += topHeight * 4.0f * t * (1.0f - t);
		transform.position = position;
		if (t >= 1.0f)
		{
			Burst();
		}
	}
}

/// <summary>A bullet that hovers at its distance from the shooter until its life ends.</summary>
public class HoveringBulletController : BulletController
{
	public float defaultDistance;

	protected override void Move(float deltaTime)
	{
		if (shooter == null || defaultDistance <= 0.0f)
		{
			base.Move(deltaTime);
			return;
		}
		Vector3 offset = transform.position - shooter.transform.position;
		if (offset.magnitude < defaultDistance)
		{
			base.Move(deltaTime);
		}
	}
}

/// <summary>A bomb that lies where it lands until it is burst (by a hit or a packet).</summary>
public class PumpkinBomb : BulletController
{
	public int Id;

	protected override void Move(float deltaTime)
	{
	}
}

/// <summary>A bomb whose burst heals; it does nothing before it bursts.</summary>
public class PumpkinBombHeal : PumpkinBomb
{
}
