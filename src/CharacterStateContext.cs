/*
 * Character states are marked for sync, but DAMAGE is rate-limited so that at most one DAMAGE sync
 * gets through in each 0.2 second window.
 */
using UnityEngine;

public class CharacterStateContext<T> : StateContext<T> where T : Character
{
	private const float	SYNC_STATE_INTERVAL	= 0.2f;
	/// <summary>
	/// This starts at the full interval, so the first DAMAGE is synced at once.
	/// </summary>
	private float		elapsedTime			= SYNC_STATE_INTERVAL;
	
	protected override bool isSyncState(IState state)
	{
		bool	ret	= true;
		
		// The timer grows on every call, whatever the state, so time spent in other states also
		// counts toward the interval.
		elapsedTime	+= TimeManager.I.DeltaTime3D;
		
		switch ((Character.State)state.GetID()) {
			case Character.State.DAMAGE:
				if (elapsedTime < SYNC_STATE_INTERVAL) {
					ret	= false;
				}
				else {
					// The timer resets only when a DAMAGE sync is let through. For example, calls
					// 0.1 s apart after a sync give 0.1, which is dropped, and then 0.2, which
					// passes.
					elapsedTime	= 0.0f;
				}
				break;
		}
		
		return (ret);
	}
}
