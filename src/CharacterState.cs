using System.Collections.Generic;
using UnityEngine;

public class CharacterState : StateBase<Character>
{
	public CharacterState(Character owner) : base(owner)
	{
	}
}
