/*
 * Only the DAMAGE state of breakable spawn objects counts as a sync state.
 */
using UnityEngine;

public class BreakableSpawnObjectStateContext : StateContext<BreakableSpawnObjectBase>
{
	protected override bool isSyncState(IState state)
	{
		// The ID is read as a StageObject.State, so the cast must match the IDs this object's
		// states return.
		switch ((StageObject.State)state.GetID()) {
			case StageObject.State.DAMAGE:
				return (true);

			default:
				return (false);
		}
	}
}
