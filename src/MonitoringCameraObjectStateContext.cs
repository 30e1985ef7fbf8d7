/*
 * Monitoring camera objects sync only their LIFTING and KICK states. Every other state is not
 * synced.
 */
using UnityEngine;

public class MonitoringCameraObjectStateContext : StateContext<MonitoringCameraObjectBase>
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
