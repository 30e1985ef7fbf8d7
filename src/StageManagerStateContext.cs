/*
 * State context for the stage manager. In coop, a client that is not the room owner drops
 * requested changes to the synced game-flow states, and those states then change only through the
 * owner. Every other SetState goes to the base context.
 */
using UnityEngine;

public class StageManagerStateContext : StateContext<StageManager>
{
	public override void SetState(IState state, bool isRequiredSync = true)
	{
		if (isIgnoreState(state, isRequiredSync)) {
			return;
		}
		
		base.SetState(state, isRequiredSync);
	}

	protected override bool isSyncState(IState state)
	{
		// Five states are synced: SETTING, PLAYING, CONTINUE, TRANSITIONING and STAGE_FAIL.
		// FIRST_SETTING and others stay local.
		switch ((StageManager.State)state.GetID()) {
			case StageManager.State.SETTING:	case StageManager.State.PLAYING:
			case StageManager.State.CONTINUE:		case StageManager.State.TRANSITIONING:
			case StageManager.State.STAGE_FAIL:
				return (true);
	
			default:
				return (false);
		}
	}

	/// <summary>
	/// StateContextのセットステートを無視するかどうか
	/// マルチプレイ時で、クライアント側ならばゲーム管理関連火苗態は保持か
	/// 変更は無視する
	/// </summary>
	private bool isIgnoreState(IState state, bool isRequiredSync)
	{
		// With no coop manager nothing is ignored. A null state is also passed on to the base.
		if (!CoopManager.IsValid()) {
			return false;
		}
		
		if (state == null) {
			return false;
		}
		
		// For example, a client calling SetState with a new Playing state is dropped, but the same
		// call with isRequiredSync false goes through.
		if (CoopManager.I.IsCoop &&
			!CoopManager.I.IsRoomOwner() &&
			this.isSyncState(state) == true &&
			isRequiredSync == true) {
			return true;
		}
		return false;
	}	
}
