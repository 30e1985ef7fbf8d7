using System.Collections.Generic;
using UnityEngine;

/// <summary>A player's action: a skill with its charge, the SP it had and the power it is raised by.</summary>
public class PlayerStateAction : CharacterStateAction
{
	public int ActionChargeMode = -1;
	public float ActionUpRate;
	public float ActionUpRateToTheEnd;
	public bool FunnelAttackEnable;
	public int SpBeforeSkill;

	public PlayerStateAction(Player owner) : base(owner)
	{
	}

	public override int GetID()
	{
		// A plain attack has no skill type; any set skill type makes the action report the Skill
		// state instead of Attack.
		return (int)(SkillType == SKILL_TYPE.NONE ? Player.StateID.Attack : Player.StateID.Skill);
	}

	/// <summary>The rest of that action is skipped.</summary>
	public void SkipCurrentActionObject(int targetActionId)
	{
		SkipAction(targetActionId);
	}
}

/// <summary>The player moves by the controls: along its direction at its speed, until they stop.</summary>
public class PlayerStateMove : CharacterState
{
	float moveSpeed;
	Vector3 moveDirection;
	bool isWalk;

	public PlayerStateMove(Player owner) : base(owner)
	{
	}

	public void Setup(float moveSpeed, Vector3 moveDirection, bool isWalk)
	{
		this.moveSpeed = moveSpeed;
		this.moveDirection = moveDirection;
		this.isWalk = isWalk;
	}

	public override int GetID()
	{
		return (int)Character.StateID.Move;
	}

	public override void Start()
	{
		if (isWalk)
		{
			owner.PlayMotionWalk();
		}
		else
		{
			owner.PlayMotionRun();
		}
	}

	public override IState Update()
	{
		// Speed and direction are read from the owner every frame, so the values given to Setup
		// only matter for picking the walk or run motion in Start.
		elapsedTime += DeltaTime;
		moveSpeed = owner.MoveSpeed;
		moveDirection = owner.MoveDirection;
		// Zero speed or no direction ends the move and falls back to idle.
		if (moveSpeed <= 0.0f || moveDirection == Vector3.zero)
		{
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		// Only the horizontal part of the direction turns the character, so it never tilts up or
		// down.
		owner.TargetRotate = Quaternion.LookRotation(new Vector3(moveDirection.x, 0.0f, moveDirection.z));
		owner.UpdatePosition();
		return this;
	}
}

/// <summary>A quick step toward Forward.</summary>
public class PlayerStateStepIn : CharacterState
{
	public Vector3 Forward = Vector3.forward;
	const float StepTime = 0.2f;

	public PlayerStateStepIn(Player owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.StepIn;
	}

	public override void Start()
	{
		owner.PlayMotionStepIn();
	}

	public override IState Update()
	{
		elapsedTime += DeltaTime;
		// Direction and speed are set again every frame because UpdatePosition moves by the
		// owner's values; the step runs at twice the run speed.
		owner.MoveDirection = Forward.normalized;
		owner.MoveSpeed = owner.GetRunSpeed() * 2.0f;
		owner.UpdatePosition();
		// The frame that reaches StepTime (0.2 s) still moves, then the speed is reset to zero so
		// the idle state starts standing still.
		if (elapsedTime >= StepTime)
		{
			owner.MoveSpeed = 0.0f;
			CharacterStateIdle idle = new CharacterStateIdle(owner);
			idle.Setup(false);
			return idle;
		}
		return this;
	}
}

public class PlayerStateDamageBlast : CharacterStateDamageBlast
{
	public PlayerStateDamageBlast(Player owner) : base(owner)
	{
	}
}

public class PlayerStateDamageUpper : CharacterStateDamageUpper
{
	public PlayerStateDamageUpper(Player owner) : base(owner)
	{
	}
}
