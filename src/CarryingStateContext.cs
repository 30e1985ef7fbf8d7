/*
 * The carrying context is typed on Door, and only its DAMAGE state is marked for sync.
 */
using UnityEngine;

public class CarryingStateContext : StateContext<Door>
{
	protected override bool isSyncState(IState state)
	{
		switch ((StageObject.State)state.GetID()) {
			case StageObject.State.DAMAGE:
				return (true);

			default:
				return (false);
		}
	}
}
