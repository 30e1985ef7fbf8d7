using System.Collections.Generic;
using UnityEngine;

public class PlayerStateAction : CharacterState
{
	public PlayerStateAction(Player owner) : base(owner)
	{
	}
}

public class PlayerStateDamageBlast : CharacterState
{
	public PlayerStateDamageBlast(Player owner) : base(owner)
	{
	}
}

public class PlayerStateDamageUpper : CharacterState
{
	public PlayerStateDamageUpper(Player owner) : base(owner)
	{
	}
}

public class PlayerStateMove : CharacterState
{
	public PlayerStateMove(Player owner) : base(owner)
	{
	}
}

public class PlayerStateStepIn : CharacterState
{
	public PlayerStateStepIn(Player owner) : base(owner)
	{
	}
}
