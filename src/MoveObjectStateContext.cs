/*
 * Movable stage objects sync four states: lifting, kicking, and the arrow call in and out. All
 * others stay local.
 */
using UnityEngine;

public class MoveObjectStateContext : StateContext<MoveObject>
{
	protected override bool isSyncState(IState state)
	{
		switch ((StageMoveObject.State)state.GetID()) {
			case StageMoveObject.State.LIFTING:	case StageMoveObject.State.KICK:
			case StageMoveObject.State.CALL_ARROW_IN:	case StageMoveObject.State.CALL_ARROW_OUT:
				return (true);

			default:		
				return (false);
		}
	}
}
