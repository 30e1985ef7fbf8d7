using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A mine-like clone that circles its owner: it starts at an angle (rot) and goes round at its speed,
/// and bursts with its hit on the enemies within its range.
/// </summary>
public class ShadowCloneRound : ShadowClone
{
	protected float range = 1.0f;
	protected float speed = 90.0f;
	protected AttackTable.HitData hit;
	public int skillId = -1;
	public Coop_Model_ShadowCloneRoundCrush lastPacket;
	protected int burstEffectId;

	float angle;
	const float Radius = 1.5f;

	public void Setup(int id, Character owner, EffectController effect, int burstEffectId, AttackTable.HitData hit, float rot)
	{
		this.id = id;
		this.owner = owner;
		this.effectController = effect;
		this.burstEffectId = burstEffectId;
		this.hit = hit;
		angle = rot;
	}

	/// <summary>The characters of the other teams within range of the clone.</summary>
	protected List<Character> GetCharactersInside(int teamId, float range)
	{
		List<Character> result = new List<Character>();
		if (!Singleton<CharacterManager>.IsValid())
		{
			return result;
		}
		foreach (Character chara in Singleton<CharacterManager>.I.characters)
		{
			if (chara != null && !chara.IsDead() && chara.TeamID != teamId
				&& Vector3.Distance(chara.myTransform.position, transform.position) <= range)
			{
				result.Add(chara);
			}
		}
		return result;
	}

	/// <summary>The clone's end, told to the other side of a co-op game (burst or not).</summary>
	protected void SendPacket(bool isBurst)
	{
		Coop_Model_ShadowCloneRoundCrush packet = new Coop_Model_ShadowCloneRoundCrush();
		packet.bodyId = id;
		packet.isBurst = isBurst;
		packet.isChase = this is ShadowCloneChase;
		if (owner != null && Singleton<StageManager>.IsValid())
		{
			packet.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
		}
		lastPacket = packet;
	}

	/// <summary>An enemy is within the clone's range.</summary>
	protected bool IsHitCheck()
	{
		return owner != null && GetCharactersInside(owner.TeamID, range).Count > 0;
	}

	void LateUpdate()
	{
		if (owner == null)
		{
			return;
		}
		angle += speed * Time.deltaTime;
		transform.position = owner.myTransform.position + Quaternion.Euler(0.0f, angle, 0.0f) * Vector3.forward * Radius;
	}
}
