using System.Collections.Generic;
using UnityEngine;

/// <summary>The character stands; after an action it remembers which skill it came from and how long it took.</summary>
public class CharacterStateIdle : CharacterState
{
	public int PrevSkillId = -1;
	public float PrevActionTime;
	bool isSkillWaitingMode;

	public CharacterStateIdle(Character owner) : base(owner)
	{
	}

	public void Setup(bool isSkillWaitingMode)
	{
		this.isSkillWaitingMode = isSkillWaitingMode;
	}

	public override int GetID()
	{
		return (int)(isSkillWaitingMode ? Character.StateID.SkillWaiting : Character.StateID.Idle);
	}

	public override void Start()
	{
		if (isSkillWaitingMode)
		{
			owner.PlayMotionSkillWaiting();
		}
		else
		{
			owner.PlayMotionIdle();
		}
	}

	public override IState Update()
	{
		Stay();
		return this;
	}
}

/// <summary>The character goes to its target and idles once within StopDistance of it.</summary>
public class CharacterStateMoveToTarget : CharacterState
{
	public bool IsUsePathFinding;
	public bool IsForcedRun;
	public float StopDistance = 1.0f;

	public CharacterStateMoveToTarget(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToTarget;
	}

	public override void Start()
	{
		if (IsForcedRun)
		{
			owner.PlayMotionRun();
		}
		else
		{
			owner.PlayMotionWalk();
		}
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		if (owner.TargetObject == null || owner.TargetObject.IsDead())
		{
			return Arrive();
		}
		float stop = StopDistance + owner.GetRadius() + owner.TargetObject.GetRadius();
		if (MoveTowards(owner.GetTargetPosition(), stop, IsForcedRun))
		{
			return Arrive();
		}
		return this;
	}

	IState Arrive()
	{
		CharacterStateIdle idle = new CharacterStateIdle(owner);
		idle.Setup(false);
		return idle;
	}
}

/// <summary>The character goes to a point.</summary>
public class CharacterStateMoveToPos : CharacterState
{
	public Vector3 goalPosition;
	public bool IsUsePathFinding;
	public bool IsForcedRun;

	public CharacterStateMoveToPos(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToPos;
	}

	public override void Start()
	{
		owner.PlayMotionRun();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		if (MoveTowards(goalPosition, 0.2f, IsForcedRun))
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

/// <summary>The character goes through its points in turn.</summary>
public class CharacterStateMoveToTargetPaths : CharacterState
{
	public List<Vector3> paths = new List<Vector3>();

	public CharacterStateMoveToTargetPaths(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveToPaths;
	}

	public override void Start()
	{
		owner.PlayMotionRun();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		while (paths.Count > 0 && MoveTowards(paths[0], 0.2f, true))
		{
			paths.RemoveAt(0);
		}
		if (paths.Count == 0)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

/// <summary>The character circles its target for a while, keeping its distance.</summary>
public class CharacterStateMoveTurning : CharacterState
{
	const float TurnTime = 2.0f;

	public CharacterStateMoveTurning(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveTurning;
	}

	public override void Start()
	{
		owner.PlayMotionWalk();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		if (owner.TargetObject == null || elapsedTime >= TurnTime)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		Vector3 toTarget = owner.GetTargetPosition() - owner.myTransform.position;
		toTarget.y = 0.0f;
		owner.TargetRotate = Quaternion.LookRotation(toTarget);
		owner.MoveDirection = Vector3.Cross(Vector3.up, toTarget).normalized;
		owner.MoveSpeed = owner.GetWalkSpeed();
		owner.UpdatePosition();
		return this;
	}
}

/// <summary>The character backs away from its target for a while, facing it.</summary>
public class CharacterStateMoveBack : CharacterState
{
	const float BackTime = 1.0f;

	public CharacterStateMoveBack(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.MoveBack;
	}

	public override void Start()
	{
		owner.PlayMotionWalk();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		if (owner.TargetObject == null || elapsedTime >= BackTime)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		Vector3 toTarget = owner.GetTargetPosition() - owner.myTransform.position;
		toTarget.y = 0.0f;
		owner.TargetRotate = Quaternion.LookRotation(toTarget);
		owner.MoveDirection = -toTarget.normalized;
		owner.MoveSpeed = owner.GetWalkSpeed();
		owner.UpdatePosition();
		return this;
	}
}

/// <summary>A hit: the character is pushed along moveDirection for moveTime, then recovers.</summary>
public class CharacterStateDamage : CharacterState
{
	public float moveTime;
	public float moveSpeed;
	public Vector3 moveDirection;
	const float RecoverTime = 0.5f;

	public CharacterStateDamage(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Damage;
	}

	public override void Start()
	{
		owner.PlayMotionDamage();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		if (elapsedTime < moveTime)
		{
			owner.MoveDirection = moveDirection;
			owner.MoveSpeed = moveSpeed;
		}
		else
		{
			owner.MoveSpeed = 0.0f;
		}
		owner.UpdatePosition();
		if (elapsedTime >= moveTime + RecoverTime)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

/// <summary>A blast: the character flies with Velocity under gravity and falls down where it lands.</summary>
public class CharacterStateDamageBlast : CharacterState
{
	public Vector3 Velocity;
	Vector3 start;
	const float FlyTime = 0.6f;

	public CharacterStateDamageBlast(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageBlast;
	}

	public override void Start()
	{
		start = owner.myTransform.position;
		owner.PlayMotionDamage();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		float t = Mathf.Min(elapsedTime, FlyTime);
		Vector3 flat = new Vector3(Velocity.x, 0.0f, Velocity.z) * t;
		float height = Mathf.Max(0.0f, Velocity.y * t + 0.5f * Physics.gravity.y * t * t);
		owner.myTransform.position = start + flat + Vector3.up * height;
		if (elapsedTime >= FlyTime)
		{
			owner.myTransform.position = start + flat;
			return new CharacterStateDown(owner);
		}
		return this;
	}
}

/// <summary>Thrown upward: the character rises, falls and lies down.</summary>
public class CharacterStateDamageUpper : CharacterStateDamageBlast
{
	public CharacterStateDamageUpper(Character owner) : base(owner)
	{
		Velocity = Vector3.up * 6.0f;
	}

	public override int GetID()
	{
		return (int)Character.StateID.DamageUpper;
	}
}

/// <summary>The character lies down for a while and stands up.</summary>
public class CharacterStateDown : CharacterState
{
	const float DownTime = 1.5f;

	public CharacterStateDown(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Down;
	}

	public override void Start()
	{
		owner.PlayMotionDown();
	}

	public override IState Update()
	{
		Stay();
		if (elapsedTime >= DownTime)
		{
			owner.PlayMotionStandUp();
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

/// <summary>The character dies: after its dying motion it is completely dead and the character is told so once.</summary>
public class CharacterStateDead : CharacterState
{
	const float DieTime = 1.5f;

	public bool IsCompleteDead { get; private set; }

	public CharacterStateDead(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Dead;
	}

	public override void Start()
	{
		owner.PlayMotionDie();
	}

	public override IState Update()
	{
		Stay();
		if (!IsCompleteDead && elapsedTime >= DieTime)
		{
			IsCompleteDead = true;
			owner.PlayMotionDieLoop();
			owner.OnCompleteDead();
		}
		return this;
	}
}

/// <summary>The character guards for its time.</summary>
public class CharacterStateGuard : CharacterState
{
	public float time = 1.0f;

	public CharacterStateGuard(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Guard;
	}

	public override void Start()
	{
		owner.PlayMotionGuard();
	}

	public override IState Update()
	{
		Stay();
		if (elapsedTime >= time)
		{
			owner.PlayMotionGuardEnd();
			owner.OnGuardEnd();
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

/// <summary>A state that holds the character still for a time (or, with none, until it is changed).</summary>
public class CharacterStateTimed : CharacterState
{
	protected float holdTime;
	Character.StateID id;

	public CharacterStateTimed(Character owner, Character.StateID id, float holdTime) : base(owner)
	{
		this.id = id;
		this.holdTime = holdTime;
	}

	public override int GetID()
	{
		return (int)id;
	}

	public override IState Update()
	{
		Stay();
		if (holdTime > 0.0f && elapsedTime >= holdTime)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

/// <summary>The character is caught by a predator and held.</summary>
public class CharacterStatePredation : CharacterStateTimed
{
	public CharacterStatePredation(Character owner) : base(owner, Character.StateID.Predation, 0.0f)
	{
	}
}

/// <summary>The character rests in a recover capsule.</summary>
public class CharacterStateInCapsule : CharacterStateTimed
{
	public CharacterStateInCapsule(Character owner) : base(owner, Character.StateID.InCapsule, 0.0f)
	{
	}
}

/// <summary>The character waits at a cannon to be shot.</summary>
public class CharacterStateStandbyCannonWarp : CharacterStateTimed
{
	public CharacterStateStandbyCannonWarp(Character owner) : base(owner, Character.StateID.StandbyCannonWarp, 0.0f)
	{
	}
}

/// <summary>The character is shot by a cannon and lands after a while.</summary>
public class CharacterStateCannonWarp : CharacterStateTimed
{
	public CharacterStateCannonWarp(Character owner) : base(owner, Character.StateID.CannonWarp, 1.0f)
	{
	}
}

/// <summary>The character rises again with HpRate of its HP.</summary>
public class CharacterStateResurrection : CharacterStateTimed
{
	float hpRate;

	public CharacterStateResurrection(Character owner, float hpRate) : base(owner, Character.StateID.Resurrection, 1.0f)
	{
		this.hpRate = hpRate;
	}

	public override void Start()
	{
		owner.Hp = Mathf.Max(1, Mathf.FloorToInt(owner.MaxHp * hpRate));
		owner.PlayMotionStandUp();
	}
}
