/*
 * Stage-manager state shown when the player may continue. Start hides the virtual stick. Update
 * waits until time is running and then opens the continue dialog a single time, which stops the
 * time scale. The dialog callback restarts time and switches either to Playing, with player 0
 * brought back, or to StageFail. In coop the dialog is skipped and the state sits idle in Dialog.
 */
using UnityEngine;

public class StageManagerStateContinue : StageManagerStateBase
{
	private enum Step
	{
		Wait,
		Dialog,
		FadeOut,
	}

	/// <summary>
	/// The default value Wait makes the first Update decide what to do. Dialog and FadeOut do
	/// nothing in Update.
	/// </summary>
	private Step step;

	public StageManagerStateContinue(StageManager sm) : base(sm)
	{
	}
	
	public override void Start()
	{
		if (InGameManager.IsValid()) {
			InGameManager.I.virtualStick.SetVirtualStickDisp(false);
		}
	}
	
	private void CallRootDialog()
	{
		// Setting the step first keeps Update from opening a second dialog on the next frame.
		step = Step.Dialog;
		
		int playerId = 0;
		// The cost is the quest's continueCostList.one value.
		int cost = GlobalDataManager.I.m_CurrentGeneratedQuest.continueCostList.one;

		string name = MessageManager.I.GetMessage(Message.Common_msg.CONTINUE_TARGET);
		string msg = string.Format(
									MessageManager.I.GetMessage(Message.Common_msg.CONTINUE_QUESTION_SINGLE),
									name);
		string confirmation2 = MessageManager.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION);
		TimeManager.I.StopTimeScale();
		
		if (InGameManager.IsValid()) {
			// The callback must undo StopTimeScale on both answers, otherwise the game stays
			// frozen.
			InGameManager.I.ShowContinueWithConfirmationDialog(playerId, msg, cost, name, confirmation2, (ret) => {
				TimeManager.I.ResetTimeScaleFromStop();
				if (ret && InGameManager.IsValid()) {
					// The local character is pointed back at player 0 before it reappears.
					CharacterManager.I.myChara = InGameManager.I.players[playerId];
					InGameManager.I.AppearPlayer(playerId, null);
					// StageManagerStatePlaying sees this state as its previous one and skips
					// KeepTime.
					owner.StateContext.SetState(new StageManagerStatePlaying(owner));
				}
				else {
					owner.StateContext.SetState(new StageManagerStateStageFail(owner));
				}
			});
		}
	}
	
	public override IState Update()
	{
		switch (step) {
			case Step.Wait:
				bool isCoop = CoopManager.IsValid() && CoopManager.I.IsCoop;
				if (isCoop) {
					step = Step.Dialog; // 知らせない
				}
				else if (TimeManager.I.TimeScale > 0f) {
					CallRootDialog();
				}
				break;
				
			case Step.Dialog:
				break;
				
			case Step.FadeOut:
				break;
		}
		
		return (this);
	}
}
