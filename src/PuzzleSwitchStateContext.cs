/*
 * Puzzle switches sync LIFTING, KICK and DAMAGE. All remaining states are left unsynced.
 */
using UnityEngine;

public class PuzzleSwitchStateContext : StateContext<PuzzleSwitchBase>
{
	protected override bool isSyncState(IState state)
	{
		switch ((StageObject.State)state.GetID()) {
			case StageObject.State.LIFTING:	case StageObject.State.KICK:
			case StageObject.State.DAMAGE:
				return (true);

			default:
				return (false);
		}
	}
}
