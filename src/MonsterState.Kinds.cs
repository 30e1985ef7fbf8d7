using System.Collections.Generic;
using UnityEngine;

public class MonsterStateCautionIdle : CharacterState
{
	public MonsterStateCautionIdle(Monster owner) : base(owner)
	{
	}
}

public class MonsterStateWarp : CharacterState
{
	public MonsterStateWarp(Monster owner) : base(owner)
	{
	}
}
