/*
 * Moves play from one stage to the next. OnEnter copies the target stage id, event id and coop
 * values into the managers, decides whether the BGM stops, and checks whether the target is a boss
 * stage. Start hands pending drops to the player and raises IsWhileStageChange. Update fades out
 * over time for a boss stage, or captures a crossfade and continues at once otherwise. It then
 * idles characters, cleans up, and returns a Setting state that loads the new stage. OnExit lowers
 * the flag again.
 */
using UnityEngine;

public class StageManagerStateStageChange : StageManagerStateBase
{
    private enum Step
    {
        Crossfade,
        Fading,
        PlayerIdle,
        Destroy,
        Max
    }

    /// <summary>
    /// Reset to Crossfade in Start. OnCompleteFadeOut advances it to PlayerIdle.
    /// </summary>
    private Step step = Step.Crossfade;
    private bool isNextBossStage = false;

    /// <summary>
    /// Set by the caller before entry. OnEnter writes it to currentStageId, which the Setting state
    /// later loads.
    /// </summary>
    public int StageId { get; set; }
    public int EventId { get; set; }
    public int MaxStageObjectsId { get; set; }      // CO-OPのみ有効な、ルームオーナーのステージが作成したStageObjectの最大数。子クライアントは独自にstageObjectIdを勝手にインクリメントさせていくので、ルームオーナーのStageObjectIdと合わせる必要がある。だからwavesの何番目のIDまでのステージオブジェクトをルームオーナーが生成させているかをルームオーナーから子クライアントに告げるため。子クライアントはステージを作るごとにこれを参照して、自分が参照渡しのルームオーナーのstageLoaderから受け取る値と一致するまでstageObjectIdをインクリメントさせる、というのをやる。ステージをまたがるとstageLoaderのstageObjectIdの値はリセットされるからね。

    /// <summary>
    /// Passed to EnableCrossFadePlane on the non-boss path only.
    /// </summary>
    public Vector3 Direction { get; set; }

    /// <summary>
    /// Applied only by coop clients that are not the room owner.
    /// </summary>
    public float TimeAttackRestTime { get; set; }

    public StageManagerStateStageChange(StageManager sm) : base(sm)
    {
    }

    public override int GetID() { return 5; }

    public override void OnEnter(IState prev_state)
    {
        Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

        Singleton<InGameManager>.I.currentStageId = StageId;
        owner.StartEventId = EventId;

        // For example, a client given MaxStageObjectsId 12 calls ForceFixStageObjectIds(12), while
        // a value of 0 skips the fix.
        if (Singleton<CoopManager>.I.IsCoop && Singleton<StageManager>.IsValid() && !Singleton<CoopManager>.I.IsRoomOwner() && MaxStageObjectsId > 0) // ルームオーナー以外でステージを別のとこで作る開始をするので、stageObjectIdが0にリセットされるので、その前にステージオブジェクトのIDを最大値にセットしておく
        {
            Singleton<StageManager>.I.ForceFixStageObjectIds(MaxStageObjectsId);
        }

        if (Singleton<CharacterManager>.I.myChara != null)
        {
            Singleton<CharacterManager>.I.myChara.characterController.enabled = false;
			// The normal attack index is reset only when the controller is a UserController.
			var uc = Singleton<CharacterManager>.I.myChara.controller as UserController;
			if (uc != null)
			{
				uc.NormalAttackIndex = 0;
			}
        }

        // The BGM stays None if the stage is missing or its id fails to parse, because any
        // exception is swallowed. None then differs from the last BGM unless that was also None,
        // so the current BGM fades out over 0.5 seconds.
        SoundManager.BGM nextBgm = SoundManager.BGM.None;
        try
        {
            if (Singleton<InGameManager>.I.IsHardMode())
            {

                nextBgm = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM),
                                                              Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID2);
            }
            else
            {
                nextBgm = (SoundManager.BGM)System.Enum.Parse(typeof(SoundManager.BGM),
                                                              Singleton<InGameManager>.I.stages[StageId].map.DefaultBgmID);
            }
        }
        catch
        {
            //nop
        }

        //ステージ遷移した時に、直前のステージのSEがもしまだ鳴ってたら止める
        //同じ曲なら止めない
        if (nextBgm != Singleton<SoundManager>.I.m_LastBgmIndex)
        {
            Singleton<SoundManager>.I.StopBGM(.5f);
        }

        // ボスステージなのかどうかの判定
        isNextBossStage = false;
        // A missing stage or a null map leaves isNextBossStage false.
        if (Singleton<InGameManager>.I.stages.ContainsKey(StageId))
        {
            InGameManager.Stage stage = Singleton<InGameManager>.I.stages[StageId];
            if (stage.map != null)
            {
                isNextBossStage = stage.map.IsBoss;
            }
        }

        // 子クライアントはロード前にtimeAttackRestTimeの値をセットしておかないとダメ
        if (Singleton<CoopManager>.I.IsCoop && (!Singleton<CoopManager>.I.IsRoomOwner()))
        {
            Singleton<InGameManager>.I.TimeAttackRestTime = TimeAttackRestTime;
        }
    }

    public override void Start()
    {
        // ステージ遷移を行う前に、現状の取得しているアイテムをプレイヤーに送ってしまう(チュートリアル終了後、最初の街遷移でのアイテム取得バグ確認用)
        foreach(DropItem item in owner.dropItems)
        {
            item.ItemGet();
        }
        // Cleared after granting so the same drops are not granted again.
        owner.dropItems.Clear();

        Singleton<InGameManager>.I.virtualStick.SetVirtualStickDisp(false);

        // Lowered again in OnExit.
        owner.IsWhileStageChange = true;

        step = Step.Crossfade;
    }

    public override IState Update()
    {
        switch (step)
        {
            case Step.Crossfade:
                // A boss stage fades out over 0.4 seconds and waits in Fading for the callback.
                // Otherwise OnCompleteFadeOut is called directly, so PlayerIdle runs on the next
                // Update.
                if (isNextBossStage)
                {
                    Singleton<TransitionManager>.I.FadeOut(0, .4f, null, OnCompleteFadeOut);
                    step = Step.Fading;
                }
                else
                {
                    // 入る前に暗転させておく
                    Singleton<TransitionManager>.I.CaptureCrossFade();
                    Singleton<TransitionManager>.I.EnableCrossFadePlane(Direction);
                    OnCompleteFadeOut();
                }
                break;

            case Step.Fading:
                // 何も処理しない
                break;

            case Step.PlayerIdle:
                // Gravity is turned off and bullets are destroyed for every non-null character,
                // dead ones included. Only living characters are sent to Idle.
                foreach (Character chara in Singleton<CharacterManager>.I.GetCharas())
                {
                    if (chara == null)
                    {
                        continue;
                    }

                    chara.IsGravity = false;
                    foreach (GameObject bullet in chara.bullets)
                    {
                        if (bullet == null)
                        {
                            continue;
                        }

                        //今後実装する予定の、ビームやブレードの投げる遠距離攻撃用の武器だが
                        //あっていの武器を使えるようになってから入れるので修正予定
                        UnityEngine.Object.Destroy(bullet.gameObject);
                    }
                    chara.bullets.Clear();

                    // 生きているキャラのみが対象！
                    // このタイミングで更新をかけないと、演出やカメラがおかしくなる
                    if (chara.IsDead())
                    {
                        continue;
                    }
                    chara.Idle(false);
                }

                step = Step.Destroy;
                break;

            case Step.Destroy:
                // The returned Setting state then loads stages[currentStageId], using the id
                // written in OnEnter.
                owner.Cleanup();
                //////////////////////////////////
                // ステージ破棄
                // エフェクトマネージャを全削除

                return new StageManagerStateSetting(owner);
        }

        return this;
    }

    /// <summary>
    /// フェードアウト完了後に実行される
    /// </summary>
    private void OnCompleteFadeOut()
    {
        step = Step.PlayerIdle;
    }

    public override void OnExit(IState next_state)
    {
        owner.IsWhileStageChange = false;
    }
}
