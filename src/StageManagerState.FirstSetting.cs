/*
 * First stage-manager state. Start hides the virtual stick and, in coop, opens the coop status
 * dialog. It then starts an asynchronous stage data load. Update does nothing, so the state waits
 * until the load callback moves to StageManagerStateSetting.
 */
using UnityEngine;

public class StageManagerStateFirstSetting : StageManagerStateBase
{
	public StageManagerStateFirstSetting(StageManager sm) : base(sm)
	{
	}

	public override int GetID()
	{
		return ((int)StageManager.State.FIRST_SETTING);
	}

	public override void Start()
	{
		if (InGameManager.IsValid()) {
			InGameManager.I.virtualStick.SetVirtualStickDisp(false);
		}

		bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
		if (isCoop) {
			UIManager.I.CommonUI.OpenCoopStatusDialog();
		}
		
		// The state change happens only in this completion callback, never in Update.
		owner.LoadAsyncStageDataRequest(() => {
			OnCompleteSetting();
		});
	}

	public override IState Update()
	{
		return (this);
	}
	
	public void OnCompleteSetting()
	{
		owner.StateContext.SetState(new StageManagerStateSetting(owner));
	}
}
