/*
 * Recover capsules sync only LIFTING, read through their own RecoverCapsule.State enum.
 */
using UnityEngine;

public class RecoverCapsuleStateContext : StateContext<RecoverCapsule>
{
	protected override bool isSyncState(IState state)
	{
		switch ((RecoverCapsule.State)state.GetID()) {
			case RecoverCapsule.State.LIFTING:
				return (true);

			default:
				return (false);
		}
	}
}
