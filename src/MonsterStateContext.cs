/*
 * Monsters sync only ATTACK, and it must also pass the timed character check.
 */
using UnityEngine;

public class MonsterStateContext : CharacterStateContext<Monster>
{
	protected override bool isSyncState(IState state)
	{
		bool	ret	= false;

		switch ((Monster.State)state.GetID()) {
			case Monster.State.ATTACK:
				ret	= true;
				break;
		}
		
		// The non-short-circuit & still calls the base on every state, so its DAMAGE timer keeps
		// advancing.
		return (ret & base.isSyncState(state));
	}
}
