/*
 * Loads the current stage asynchronously and then moves to the stage-in state. In solo play it
 * moves on as soon as loading finishes. In coop, finishing the load only marks this client's
 * setting as complete. Update then waits until coop reports every player complete. Failing that,
 * after 90 seconds of UI time it stops matching, processes a loopback room-leave for the local
 * player, and moves on anyway.
 */
using UnityEngine;

public class StageManagerStateSetting : StageManagerStateBase
{
    /// <summary>
    /// Measured in seconds against elapsedTimer, which accumulates DeltaTimeUI.
    /// </summary>
    private const float COOP_SETTING_TIME_OUT = 90f;
    private float elapsedTimer;
    /// <summary>
    /// Makes sure StopMatch is requested only once, because Update keeps running every frame while
    /// it is pending.
    /// </summary>
    private bool isStoppingMatch;

    public StageManagerStateSetting(StageManager sm) : base(sm)
    {
    }

    public override int GetID() { return 1; }

    public override void Start()
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }

        if (Singleton<InGameManager>.IsValid())
        {
            Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);
        }
        if (Singleton<StageManager>.IsValid())
        {
            Singleton<StageManager>.I.StopWarp();
        }

        owner.ClearKeepTime();

        ////////////////////////////////
        //  最初のステージへ
        int stageId = Singleton<InGameManager>.I.currentStageId;
        // A stage id missing from stages sends the game to the Fatal scene instead of loading.
        if (!Singleton<InGameManager>.I.stages.ContainsKey(stageId))
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            return;
        }
        // OnCompleteSetting runs when the async stage load finishes.
        owner.CreateAsyncStageRequest(Singleton<InGameManager>.I.stages[stageId], OnCompleteSetting);
    }

    public override IState Update()
    {
        // The base result is what gets returned. The transitions below go through SetState
        // instead.
        IState nextState = base.Update();

        bool isCoop = Singleton<CoopManager>.IsValid() ? Singleton<CoopManager>.I.IsCoop : false;
        if (isCoop)
        {
            if (Singleton<CoopManager>.I.IsValidPlayersSettingCompleteStatus())
            {
                owner.StateContext.SetState(new StageManagerStateStageIn(owner));
            }
            else if (!isStoppingMatch && COOP_SETTING_TIME_OUT <= elapsedTimer)
            {
                isStoppingMatch = true;
                Singleton<CoopManager>.I.StopMatch(() =>
                {
                    // The loopback leave packet for the local access id goes to the lobby or
                    // in-game handler, depending on where coop reports the client to be.
                    Coop_Model_RoomLeave leaveRoomInfo = Singleton<CoopManager>.I.CreateLoopBackRoomLeavePacket(Singleton<CoopManager>.I.GetLocalAccessId());
                    if (Singleton<CoopManager>.I.IsInLobby())
                    {
                        Singleton<CoopManager>.I.ProcessRoomRoomLeavePacket(leaveRoomInfo);
                    }
                    else if (Singleton<CoopManager>.I.IsInGame())
                    {
                        Singleton<CoopManager>.I.ProcessInGameRoomLeavePacket(leaveRoomInfo);
                    }
                    owner.StateContext.SetState(new StageManagerStateStageIn(owner));
                }); 
            }
        }

        // Grows every frame, solo included, but is read only on the coop path.
        elapsedTimer += Singleton<TimeManager>.I.DeltaTimeUI;
        return nextState;
    }

    private void OnCompleteSetting()
    {
        bool isCoop = Singleton<CoopManager>.IsValid() ? Singleton<CoopManager>.I.IsCoop : false;
        if (isCoop)
        {
            // ローディング完了状態を設定
            Singleton<CoopManager>.I.SetSettingCompleteStatus();
        }
        else
        {
            owner.StateContext.SetState(new StageManagerStateStageIn(owner));
        }
    }
}
