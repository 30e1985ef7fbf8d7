/*
 * Doors sync only their LIFTING and KICK states. All other states stay local.
 */
using UnityEngine;

public class DoorStateContext : StateContext<Door>
{
	protected override bool isSyncState(IState state)
	{
		switch ((StageObject.State)state.GetID()) {
			case StageObject.State.LIFTING:	case StageObject.State.KICK:
				return (true);

			default:
				return (false);
		}
	}
}
