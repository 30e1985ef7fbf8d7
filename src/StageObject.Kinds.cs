using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An object placed on the stage from its map: its prefab id is in its saved name ("obj_00001234"),
/// it may be a target to break or to defend, and it takes hits from the attack collisions.
/// </summary>
public class PlacementObject : StageEvent
{
	[System.Serializable]
	public new class SaveData : StageEvent.SaveData
	{
		/// <summary>The eight digits after the name's prefix.</summary>
		public int PrefabId
		{
			get { return int.Parse(name.Substring(4, 8)); }
		}
	}

	public bool IsBreakTarget;
	public bool IsDefenceTarget;
	public bool IsHitShadowClone;
	public bool DoesKillShadowClone;

	public virtual bool IsDisableFlying()
	{
		return false;
	}

	/// <summary>Only the other side's attacks strike it.</summary>
	public bool IsValidAttackRelationship(AttackCollision ac)
	{
		return ac.Attacker == null || ac.Attacker.TeamID != TeamID;
	}

	public virtual void BeHurt(AttackCollision ac)
	{
		if (IsDead() || !IsValidAttackRelationship(ac))
		{
			return;
		}
		Damage(ac.CreateDamageData(defence, false));
	}
}

/// <summary>A box of the quest: the user's character opens it by touching it, which counts for the quest.</summary>
public class TreasureBox : PlacementObject
{
	public InGameManager.TreasureBox inGameTreasureBox;
	public int treasureId;

	public bool IsOpened
	{
		get { return inGameTreasureBox != null && inGameTreasureBox.isOpened; }
	}

	public void Open()
	{
		if (inGameTreasureBox != null)
		{
			inGameTreasureBox.isOpened = true;
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!IsOpened && IsTouchPlayer(collider))
		{
			Open();
		}
	}
}

/// <summary>
/// An object a character picks up and carries: the user's character picks it up by touching it when he may carry,
/// it rides on him while carried and is put down where he lets it go (MoveTransformPosition).
/// </summary>
public class CarryableObjectBase : PlacementObject
{
	public int objectId;
	public AttackTable.Data AttackData;
	public bool ForceDamage;
	public Vector3 MoveTransformPosition;
	public bool IsCarried;
	Character carrier;

	protected override void Start()
	{
		base.Start();
		objectId = Singleton<StageManager>.I.GetStageObjectId(this);
		if (AttackData == null)
		{
			AttackData = new AttackTable.Data();
			AttackData.hitDatas.Add(new AttackTable.HitData());
		}
	}

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!IsCarried && IsTouchPlayer(collider))
		{
			Player player = collider.gameObject.GetComponent<Player>();
			if (player.IsValidCarrying())
			{
				carrier = player;
				player.PickUpCarryableObject(this);
			}
		}
	}

	protected override void LateUpdate()
	{
		base.LateUpdate();
		if (IsCarried && carrier != null)
		{
			myTransform.position = carrier.myTransform.position + Vector3.up * carrier.Height;
		}
	}

	public void OnPickedUpObject()
	{
		IsCarried = true;
	}

	public void OnLoseObject()
	{
		IsCarried = false;
		carrier = null;
		myTransform.position = MoveTransformPosition;
	}
}

/// <summary>Something to break; breaking it may be a clear condition.</summary>
public class BreakableObjectBase : PlacementObject
{
}

/// <summary>A breakable thing that lets enemies out when broken.</summary>
public class BreakableSpawnObjectBase : BreakableObjectBase
{
}

/// <summary>A hive whose bees infest the characters they sting.</summary>
public class Beehive : PlacementObject
{
	public CharacterStatus SetupInfestToChara(Character chara, AttackTable.HitData hitData)
	{
		CharacterStatusPoison infest = chara.GetStatus(Refer.Status.Poison) as CharacterStatusPoison;
		if (infest == null)
		{
			infest = chara.gameObject.AddComponent<CharacterStatusPoison>();
			infest.Setup(chara, hitData);
		}
		return infest;
	}
}

/// <summary>
/// A door of the stage: closed, it bars the way; the switches of its event are its locks (closeCount
/// of them are still off), and the last one switched on opens it.
/// </summary>
public class Door : StageEvent
{
	public InGameManager.Door inGameDoor;

	public bool IsOpen
	{
		get { return inGameDoor != null && inGameDoor.isOpen; }
	}

	protected override void Start()
	{
		base.Start();
		if (inGameDoor == null)
		{
			inGameDoor = new InGameManager.Door();
			if (Singleton<StageManager>.I.CurrentStage != null)
			{
				Singleton<StageManager>.I.CurrentStage.doors.Add(inGameDoor);
			}
		}
		baseData = inGameDoor;
		inGameDoor.closeCount = Singleton<StageManager>.I.GetObjects(EventID).FindAll(so => so is PuzzleSwitchBase && !((PuzzleSwitchBase)so).IsOn).Count;
	}

	/// <summary>A switch of the door's event came on.</summary>
	public void Unlock()
	{
		if (inGameDoor == null || inGameDoor.isOpen)
		{
			return;
		}
		inGameDoor.closeCount = Mathf.Max(0, inGameDoor.closeCount - 1);
		if (inGameDoor.closeCount == 0)
		{
			Open();
		}
	}

	/// <summary>The door opens: the way through it is free.</summary>
	public void Open()
	{
		inGameDoor.isOpen = true;
		foreach (Collider c in GetComponents<Collider>())
		{
			c.enabled = false;
		}
	}
}

/// <summary>A door in a wall that opens when its condition is met.</summary>
public class WallDoor : Door
{
}

/// <summary>A switch of a puzzle: the user's character turns it on by touching it, which unlocks the doors of its event.</summary>
public class PuzzleSwitchBase : StageEvent
{
	public bool IsOn;

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!IsOn && IsTouchPlayer(collider))
		{
			SwitchOn();
		}
	}

	public void SwitchOn()
	{
		IsOn = true;
		foreach (StageObject so in Singleton<StageManager>.I.GetObjects(EventID))
		{
			Door door = so as Door;
			if (door != null)
			{
				door.Unlock();
			}
		}
	}
}

/// <summary>A flag switch: valid once a character has touched it.</summary>
public class FlagSwitch : StageEvent
{
	public bool IsValid;

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (IsTouchPlayer(collider))
		{
			IsValid = true;
		}
	}
}

/// <summary>Where the enemies of a spawn id appear.</summary>
public class EnemySpawnPoint : StageEvent
{
}

/// <summary>An object moved along the stage (lifted, kicked, called by arrows).</summary>
public class StageMoveObject : PlacementObject
{
}

public class MoveObject : StageMoveObject
{
}

/// <summary>
/// A stage object the user's character uses by touching it, once: what it gives (Recover) goes to the
/// character who touched it.
/// </summary>
public class RecoverObjectBase : PlacementObject
{
	public bool IsUsed;

	protected override void OnTriggerEnter(Collider collider)
	{
		base.OnTriggerEnter(collider);
		if (!IsUsed && IsTouchPlayer(collider))
		{
			IsUsed = true;
			Recover(collider.gameObject.GetComponent<Player>());
		}
	}

	protected virtual void Recover(Player player)
	{
	}
}

/// <summary>A capsule a character rests in to recover: its HP comes back in full.</summary>
public class RecoverCapsule : RecoverObjectBase
{
	protected override void Recover(Player player)
	{
		EffectManager.I.Create(EffectManager.Effect.RecoverCapsule, player.transform);
		player.Heal(new HealData(player.MaxHp - player.Hp, true, Refer.AttackTarget.Myself));
	}
}

/// <summary>A bell flower; ringing it heals the party: each living member's HP comes back in full.</summary>
public class FlowerBell : RecoverObjectBase
{
	protected override void Recover(Player player)
	{
		foreach (Player member in Singleton<InGameManager>.I.partyMembers)
		{
			if (member != null && !member.IsDead())
			{
				member.Heal(new HealData(member.MaxHp - member.Hp, true, Refer.AttackTarget.Friend));
			}
		}
	}
}

/// <summary>A flower that restores SP: the member's SP comes back in full.</summary>
public class FlowerSpRecovery : RecoverObjectBase
{
	protected override void Recover(Player player)
	{
		player.SpHeal(new SpHealData(player.MaxSp - player.Sp, true, Refer.AttackTarget.Myself, this));
	}
}

/// <summary>A watching camera that calls enemies when it sees a character.</summary>
public class MonitoringCameraObjectBase : PlacementObject
{
}

/// <summary>A point a hook shot pulls its user to.</summary>
public class FookShotTarget : StageObject
{
}
