using System.Collections.Generic;
using UnityEngine;

public class CharacterStateAction : CharacterState
{
	public enum SKILL_TYPE
	{
	}

	public enum SKIP_ACTION_OBJECT_CONDITION
	{
	}

	public CharacterStateAction(Character owner) : base(owner)
	{
	}
}

public class CharacterStateCannonWarp : CharacterState
{
	public CharacterStateCannonWarp(Character owner) : base(owner)
	{
	}
}

public class CharacterStateDamage : CharacterState
{
	public CharacterStateDamage(Character owner) : base(owner)
	{
	}
}

public class CharacterStateDamageBlast : CharacterState
{
	public CharacterStateDamageBlast(Character owner) : base(owner)
	{
	}
}

public class CharacterStateDamageUpper : CharacterState
{
	public CharacterStateDamageUpper(Character owner) : base(owner)
	{
	}
}

public class CharacterStateDead : CharacterState
{
	public CharacterStateDead(Character owner) : base(owner)
	{
	}
}

public class CharacterStateDown : CharacterState
{
	public CharacterStateDown(Character owner) : base(owner)
	{
	}
}

public class CharacterStateGuard : CharacterState
{
	public CharacterStateGuard(Character owner) : base(owner)
	{
	}
}

public class CharacterStateIdle : CharacterState
{
	public CharacterStateIdle(Character owner) : base(owner)
	{
	}
}

public class CharacterStateInCapsule : CharacterState
{
	public CharacterStateInCapsule(Character owner) : base(owner)
	{
	}
}

public class CharacterStateMoveBack : CharacterState
{
	public CharacterStateMoveBack(Character owner) : base(owner)
	{
	}
}

public class CharacterStateMoveToPos : CharacterState
{
	public CharacterStateMoveToPos(Character owner) : base(owner)
	{
	}
}

public class CharacterStateMoveToTarget : CharacterState
{
	public CharacterStateMoveToTarget(Character owner) : base(owner)
	{
	}
}

public class CharacterStateMoveToTargetPaths : CharacterState
{
	public CharacterStateMoveToTargetPaths(Character owner) : base(owner)
	{
	}
}

public class CharacterStateMoveTurning : CharacterState
{
	public CharacterStateMoveTurning(Character owner) : base(owner)
	{
	}
}

public class CharacterStatePredation : CharacterState
{
	public CharacterStatePredation(Character owner) : base(owner)
	{
	}
}

public class CharacterStateResurrection : CharacterState
{
	public CharacterStateResurrection(Character owner) : base(owner)
	{
	}
}

public class CharacterStateStandbyCannonWarp : CharacterState
{
	public CharacterStateStandbyCannonWarp(Character owner) : base(owner)
	{
	}
}
