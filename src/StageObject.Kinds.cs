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

/// <summary>A box of the quest; opening it counts for the quest.</summary>
public class TreasureBox : PlacementObject
{
	public InGameManager.TreasureBox inGameTreasureBox;
	public int treasureId;

	public void Open()
	{
		if (inGameTreasureBox != null)
		{
			inGameTreasureBox.isOpened = true;
		}
	}
}

/// <summary>An object a character picks up and carries (and may throw).</summary>
public class CarryableObjectBase : PlacementObject
{
	public int objectId;
	public AttackTable.Data AttackData;
	public bool ForceDamage;
	public Vector3 MoveTransformPosition;
	public bool IsCarried;

	public void OnPickedUpObject()
	{
		IsCarried = true;
	}

	public void OnLoseObject()
	{
		IsCarried = false;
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

/// <summary>A door of the stage, open or closed.</summary>
public class Door : StageEvent
{
	public InGameManager.Door inGameDoor;
}

/// <summary>A door in a wall that opens when its condition is met.</summary>
public class WallDoor : Door
{
}

/// <summary>A switch of a puzzle.</summary>
public class PuzzleSwitchBase : StageEvent
{
}

/// <summary>A flag switch: valid once a character has touched it.</summary>
public class FlagSwitch : StageEvent
{
	public bool IsValid;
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

/// <summary>A capsule a character rests in to recover.</summary>
public class RecoverCapsule : PlacementObject
{
}

/// <summary>A bell flower; ringing it heals the party.</summary>
public class FlowerBell : PlacementObject
{
}

/// <summary>A flower that restores SP.</summary>
public class FlowerSpRecovery : PlacementObject
{
}

/// <summary>A watching camera that calls enemies when it sees a character.</summary>
public class MonitoringCameraObjectBase : PlacementObject
{
}

/// <summary>A point a hook shot pulls its user to.</summary>
public class FookShotTarget : StageObject
{
}
