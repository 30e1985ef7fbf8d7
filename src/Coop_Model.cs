using System.Collections.Generic;
using UnityEngine;

/// <summary>A packet of a co-op game: its kind and the stage object it is for.</summary>
public class Coop_Model_Base
{
	public PACKET_TYPE packet_type;
	/// <summary>
	/// Stays -1 until the sender sets it.
	/// </summary>
	public int dest_object_id = -1;

	public Coop_Model_Base(PACKET_TYPE type)
	{
		packet_type = type;
	}
}

public class Coop_Model_ACK : Coop_Model_Base
{
	public Coop_Model_ACK() : base(PACKET_TYPE.ACK) { }
}

public class Coop_Model_Position : Coop_Model_Base
{
	public Vector3 position;
	public float direction;

	public Coop_Model_Position() : base(PACKET_TYPE.POSITION) { }
}

public class Coop_Model_Target : Coop_Model_Base
{
	public int TargetObjectId = -1;

	public Coop_Model_Target() : base(PACKET_TYPE.TARGET) { }
}

public class Coop_Model_Hate : Coop_Model_Base
{
	public List<Character.HateWrapper> HateMap = new List<Character.HateWrapper>();

	public Coop_Model_Hate() : base(PACKET_TYPE.HATE) { }
}

/// <summary>A hit's outcome, replayed on the other side as the same damage.</summary>
public class Coop_Model_Damage : Coop_Model_Base
{
	public DamageData damage;

	public Coop_Model_Damage(DamageData damage) : base(PACKET_TYPE.DAMAGE)
	{
		// Keeps the caller's DamageData itself, and ConvertToDamageData hands back that same
		// object rather than a copy.
		this.damage = damage;
	}

	public DamageData ConvertToDamageData()
	{
		return damage;
	}
}

public class Coop_Model_Heal : Coop_Model_Base
{
	public int healValue;
	public bool isDrawFont;
	public Refer.AttackTarget targetType;
	public bool HealReserves;

	public Coop_Model_Heal(HealData healData, bool healReserves) : base(PACKET_TYPE.HEAL)
	{
		// Only these plain values are carried. HealReserves is not part of the HealData that
		// ConvertToHealData makes, so it must be read from the packet.
		healValue = healData.HealValue;
		isDrawFont = healData.IsDrawFont;
		targetType = healData.TargetType;
		HealReserves = healReserves;
	}

	public HealData ConvertToHealData()
	{
		return new HealData(healValue, isDrawFont, targetType);
	}
}

public class Coop_Model_Sp : Coop_Model_Base
{
	public XorInt SP;

	public Coop_Model_Sp(int sp) : base(PACKET_TYPE.SP)
	{
		// The int is stored as an XorInt through its conversion from int.
		SP = sp;
	}
}

public class Coop_Model_SpHeal : Coop_Model_Base
{
	public int healValue;
	public bool isDrawFont;
	public Refer.AttackTarget targetType;
	public bool HealReserves;

	public Coop_Model_SpHeal(SpHealData healData, bool healReserves) : base(PACKET_TYPE.SP_HEAL)
	{
		healValue = healData.HealValue;
		isDrawFont = healData.IsDrawFont;
		targetType = healData.TargetType;
		HealReserves = healReserves;
	}

	public SpHealData ConvertToSpHealData()
	{
		// The fourth argument is not carried, so it always comes back null.
		return new SpHealData(healValue, isDrawFont, targetType, null);
	}
}

public class Coop_Model_SpDamage : Coop_Model_Base
{
	public int damageValue;
	public bool isDrawFont;
	public Refer.AttackTarget targetType;
	public Vector3 attackerPosition;
	public bool DamageReserves;

	public Coop_Model_SpDamage(SpDamageData data, bool damageReserves) : this(PACKET_TYPE.SP_DAMAGE, data, damageReserves)
	{
	}

	/// <summary>
	/// Lets a subclass send the same fields under its own packet type, as Coop_Model_SpDistribute
	/// does with SP_DISTRIBUTE.
	/// </summary>
	protected Coop_Model_SpDamage(PACKET_TYPE type, SpDamageData data, bool damageReserves) : base(type)
	{
		damageValue = data.DamageValue;
		isDrawFont = data.IsDrawFont;
		targetType = data.TargetType;
		attackerPosition = data.AttackerPosition;
		DamageReserves = damageReserves;
	}

	public SpDamageData ConvertToSpDamageData()
	{
		return new SpDamageData(damageValue, isDrawFont, targetType, attackerPosition);
	}
}

/// <summary>SP handed from one party member to another (the slot of the giver).</summary>
public class Coop_Model_SpDistribute : Coop_Model_SpDamage
{
	public int oldPlayerSlotNo;

	public Coop_Model_SpDistribute(SpDamageData data, bool damageReserves, int slotNo) : base(PACKET_TYPE.SP_DISTRIBUTE, data, damageReserves)
	{
		oldPlayerSlotNo = slotNo;
	}
}

public class Coop_Model_Status : Coop_Model_Base
{
	public StatusData status;

	public Coop_Model_Status(StatusData status) : base(PACKET_TYPE.STATUS)
	{
		this.status = status;
	}

	public StatusData ConvertToStatusData()
	{
		return status;
	}
}

public class Coop_Model_StatusEnd : Coop_Model_Base
{
	public Refer.Status Status;

	public Coop_Model_StatusEnd() : base(PACKET_TYPE.STATUS_END) { }
}

public class Coop_Model_Shield : Coop_Model_Base
{
	public bool isShield;

	public Coop_Model_Shield() : base(PACKET_TYPE.SHIELD) { }
}

public class Coop_Model_Charge : Coop_Model_Base
{
	public bool isEnable;
	public int mode;

	public Coop_Model_Charge() : base(PACKET_TYPE.CHARGE) { }
}

public class Coop_Model_SkillTouch : Coop_Model_Base
{
	public int index;
	public float invalidTime;
	public int version;

	public Coop_Model_SkillTouch() : base(PACKET_TYPE.SKILL_TOUCH) { }
}

public class Coop_Model_Collide : Coop_Model_Base
{
	public int anotherObjectId = -1;

	public Coop_Model_Collide() : base(PACKET_TYPE.COLLIDE) { }
}

public class Coop_Model_RemoveCarrying : Coop_Model_Base
{
	public Vector3 CarryableObjectPos;

	public Coop_Model_RemoveCarrying() : base(PACKET_TYPE.REMOVE_CARRYING) { }
}

/// <summary>The move of an action skill, to be made the same on the other side.</summary>
public class Coop_Model_ActionSkillMove : Coop_Model_Base
{
	public Vector3 position;
	public Quaternion rotation;

	public Coop_Model_ActionSkillMove() : base(PACKET_TYPE.ACTION_SKILL_MOVE) { }

	public void ConvertToActionSkillMoveData(Character chara)
	{
		// Sets chara's transform to the received pose and returns nothing. chara must not be null.
		chara.myTransform.position = position;
		chara.myTransform.rotation = rotation;
	}
}

public class Coop_Model_PumpkinBomCrush : Coop_Model_Base
{
	public int bodyId;
	public int bulletId;

	public Coop_Model_PumpkinBomCrush() : base(PACKET_TYPE.PUMPKINBOM_CRUSH) { }
}

public class Coop_Model_ShadowCloneCrush : Coop_Model_Base
{
	public int bodyId;

	public Coop_Model_ShadowCloneCrush() : base(PACKET_TYPE.SHADOW_CLONE_CRUSH) { }
}

public class Coop_Model_ShadowCloneFunnelCrush : Coop_Model_Base
{
	public int bodyId;

	public Coop_Model_ShadowCloneFunnelCrush() : base(PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH) { }
}

public class Coop_Model_ShadowCloneRoundCrush : Coop_Model_Base
{
	public int bodyId;
	public bool isBurst;
	public bool isChase;

	public Coop_Model_ShadowCloneRoundCrush() : base(PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH) { }
}

public class Coop_Model_ShadowCloneStandCrush : Coop_Model_Base
{
	public int bodyId;

	public Coop_Model_ShadowCloneStandCrush() : base(PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH) { }
}

public class Coop_Model_FailQuest : Coop_Model_Base
{
	public Coop_Model_FailQuest() : base(PACKET_TYPE.FAIL_QUEST) { }
}
