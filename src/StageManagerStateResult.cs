/*
 * Finishes a quest. It sends the completion to the server, copies the returned player data into
 * the global data, and then shows either the explore result UI or the normal result UI. Both UIs
 * close through a color-out, and when that ends the mission is either retried or the state is
 * cleared. Leaving the state destroys the normal result UI, saves, and picks an out-game scene
 * from the explore flag and the coop game type. Network, UI and transition callbacks drive all
 * progress, since Update does no work in any step. The isRetry and isExploreResult flags are set
 * in those callbacks and later read by OnCompleteFadeOut and OnExit.
 */
using App;
using UnityEngine;

public class StageManagerStateResult : StageManagerStateBase
{
    /// <summary>
    /// Records the phase: Send until the reply and UI setup finish, FadeIn while the screen fades
    /// in, Main while the UI is open, and FadeOut after the player closes it.
    /// </summary>
    private enum Step
    {
        Send,
        FadeIn,
        Main,
        FadeOut
    }

    /// <summary>
    /// Written only from callbacks in Start and OpenExploreResult. Update reads it but does nothing
    /// in any branch.
    /// </summary>
    private Step step = Step.Send;
    /// <summary>
    /// Set when the reply carries explore rewards. OnExit then goes straight to the Explore scene
    /// and skips the coop and area routing.
    /// </summary>
    private bool isExploreResult = false;
    /// <summary>
    /// Set from the normal result UI's close callback. When true, OnCompleteFadeOut retries the
    /// mission and OnExit returns before any scene change.
    /// </summary>
    private bool isRetry = false;
    /// <summary>
    /// Holds only the normal result UI, so OnExit can destroy it. The explore result object is
    /// never stored here.
    /// </summary>
    private GameObject resultGameObject = null;

    public StageManagerStateResult(StageManager sm) : base(sm)
    {
    }

    public override int GetID() { return 9; }

    public override void Start()
    {
        Singleton<SoundManager>.I.StopJingle(); // 結果説予定でストップ

        Singleton<SoundManager>.I.Play(SoundManager.BGM.Title, true);

        // All UI setup runs inside this callback, which RequestQuestComplete invokes only on a
        // successful reply. After an error, choosing to retry calls Start again, which repeats the
        // jingle stop, the BGM and the request.
        RequestQuestComplete((ret) =>
        {
            // Explore rewards take precedence, so in that case the normal result prefab is never
            // loaded.
            if (ret.result.retRewards.exploreRewards != null)
            {
                isExploreResult = true;
                OpenExploreResult(ret.result);
                return;
            }
            GameObject prefab = Resources.Load<GameObject>("UI/Prefabs/UI_Result");
            resultGameObject = UnityEngine.Object.Instantiate(prefab) as GameObject;
            resultGameObject.transform.parent = Singleton<UIManager>.I.UIParent.transform;
            // The scale is reset to one after parenting so the instance does not inherit a changed
            // local scale from the reparent.
            resultGameObject.transform.localScale = Vector3.one;
            UI_Result result = resultGameObject.GetComponent<UI_Result>();
            // Open and the fade-in start only after Setup reports back through this callback.
            result.Setup(ret.result, () =>
            {
                // Runs when the player closes the result. bRetry tells whether retry was chosen.
                result.Open((bRetry) =>
                {
                    isRetry = bRetry;
                    // On retry, each sub-mission not yet cleared locally but reported by the
                    // server with a clear id of 0 or more gets status 3 written directly. For
                    // example, SubMissions[1] uncleared with idx2.id = 0 gives sm2Status = 3,
                    // while idx2.id = -1 leaves it unchanged. Indexes 0, 1 and 2 pair with idx1,
                    // idx2 and idx3.
                    if(isRetry == true)
                    {
                        // カリビドも撃破していた場合、条件が成立済みの可能性があるため
                        // このタイミングでステータス変更しておく
                        if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[0].IsCleared
                            && ret.result.retRewards.subMissionRewards.clearIds.idx1.id >= 0)
                        {
                            Singleton<GlobalDataManager>.I.m_CurrentQuest.sm1Status = 3;
                        }
                        if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[1].IsCleared
                            && ret.result.retRewards.subMissionRewards.clearIds.idx2.id >= 0)
                        {
                            Singleton<GlobalDataManager>.I.m_CurrentQuest.sm2Status = 3;
                        }
                        if (!Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions[2].IsCleared
                            && ret.result.retRewards.subMissionRewards.clearIds.idx3.id >= 0)
                        {
                            Singleton<GlobalDataManager>.I.m_CurrentQuest.sm3Status = 3;
                        }
                    }
                    // Retry versus exit is acted on only in OnCompleteFadeOut, after the color-out
                    // finishes.
                    step = Step.FadeOut;
                    TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
                    info.isShowHint = true;
                    info.onComplete = OnCompleteFadeOut;
                    Singleton<TransitionManager>.I.ColorOut(info);
                });

                // The fade-in starts immediately after Open is called, and step becomes Main only
                // when the fade finishes.
                step = Step.FadeIn;
                Singleton<TransitionManager>.I.FadeIn(0f, 1f, null, () =>
                {
                    step = Step.Main;
                });
            });
        });
    }

    /// <summary>
    /// If there is no InGameManager this returns without ever calling onComplete, so Start's
    /// callback never runs, step stays at Send and no result UI appears.
    /// </summary>
    private void RequestQuestComplete(System.Action<QuestCompleteModel> onComplete)
    {
        if (!Singleton<InGameManager>.IsValid())
        {
            return;
        }
        QuestCompleteSendParam param = new QuestCompleteSendParam(Singleton<InGameManager>.I.result);
        param.qt = Singleton<InGameManager>.I.generate.qt;
        // guildevent is 1 for a point quest, otherwise 0. gt is the coop game type as an int, or
        // -1 when not in coop.
        param.guildevent = Singleton<InGameManager>.I.IsPointQuest ? 1 : 0;
        if (Singleton<CoopManager>.I.IsCoop)
        {
            param.gt = (int)Singleton<CoopManager>.I.gameType;
        }
        else
        {
            param.gt = -1;
        }

        //切断時の処理を追加
        Singleton<NetworkManager>.I.Request<QuestCompleteSendParam, QuestCompleteModel>(QuestCompleteModel.URL, param, (i) =>
        {
            App.Network.Error error = i.Error;
            if (error == App.Network.Error.Success)
            {
                if (i.result.retRewards.subMissionRewards.IsNewSubMissionClear || i.result.retRewards.questRewards.IsValid || i.result.retRewards.listRefresh)
                {
                    // サブミッション、クエストをクリアしたのでクエストリストを再取得するため、キャッシュを削除する
                    // クエストを進められるようになった場合にも、新しいクエストの情報を取得するために同様の対応が必要
                    var questListSendParam = new QuestListSendParam();
                    // The cache key is rebuilt from the last world, area and difficulty in common
                    // save data. Only the entry under that exact key is removed.
                    questListSendParam.wid = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastWorldId;
                    questListSendParam.aid = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastAreaId;
                    questListSendParam.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
                    Singleton<GlobalDataManager>.I.questListModelCache.Remove(questListSendParam);
                }
                if (i.result.isLoveUpped())
                {
                    // メフィラドタウンをタウンハウスで見る時はロード画面を表示させたくないから
                    Singleton<GlobalDataManager>.I.urlLastLoadedDatetime.Remove(TownModel.path);
                }

                // タウンミッションの達成期限情報を更新する
                if (i.result.hasTownMissionClear == 1)
                {
                    Singleton<GlobalDataManager>.I.UpdateTownMissionClearExpire(i.result.townMissionClearExpire.date);
                }

                // The explore flags are copied on every success, whichever result UI is shown
                // afterwards.
                Singleton<GlobalDataManager>.I.isExploreOpen = i.result.isExploreOpen;
                Singleton<GlobalDataManager>.I.exploreTutorial = i.result.exploreTutorial;

                // The status and the stock lists are replaced wholesale by the server's values,
                // not merged.
                Singleton<GlobalDataManager>.I.m_Player.status = i.result.userStatus.after;
                Singleton<GlobalDataManager>.I.m_Player.stockItems = i.result.items;
                Singleton<GlobalDataManager>.I.m_Player.stockCards = i.result.cards;
                Singleton<GlobalDataManager>.I.m_Player.stockWeapons = i.result.weapons;
                Singleton<GlobalDataManager>.I.m_Player.stockAccessories = i.result.accessories;
                Singleton<GlobalDataManager>.I.m_Player.decks = i.result.decks;

                Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = i.result.fragment_info;
                // onComplete runs before achievements are unlocked, so the result UI is built
                // first.
                onComplete(i);
                NetworkNative.unlockAchievements(i.result.achievements);
                return;
            }

            // On failure a Yes/No dialog shows the error. Yes reruns Start. No asks for
            // confirmation, where Yes goes to the Fatal scene and No reruns Start. Nothing caps
            // the number of retries.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, error, (sel) =>
               {
                   if (sel == Dialog.Result.Yes)
                   {
                       Start();
                   }
                   else
                   {
                       Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                                                                  Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CONTINUE_CONFIRMATION),
                                                                  s =>
                                                                  {
                                                                      if (s == Dialog.Result.Yes)
                                                                      {
                                                                          SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                                                      }
                                                                      else
                                                                      {
                                                                          Start();
                                                                      }
                                                                  },
                                                                  false);
                   }
               });
        });
    }

    /// <summary>
    /// Always returns this, so the state never advances itself. It ends through SetState(null) or
    /// RetryMission in OnCompleteFadeOut.
    /// </summary>
    public override IState Update()
    {
        switch (step)
        {
            case Step.Send:
                // 何も処理しない
                break;
            case Step.FadeIn:
                // 何も処理しない
                break;
            case Step.Main:
                // 何も処理しない
                break;
            case Step.FadeOut:
                // 何も処理しない
                break;
        }
        return this;
    }

    /// <summary>
    /// The BGM stops with no fade. Choosing retry hands control to StageManager.RetryMission, while
    /// SetState(null) ends this state and triggers OnExit.
    /// </summary>
    public void OnCompleteFadeOut()
    {
        Singleton<SoundManager>.I.StopBGM(0f);
        if (isRetry)
        {
            Singleton<StageManager>.I.RetryMission();
        }
        else
        {
            owner.StateContext.SetState(null);
            //OnCompleteFadeOut を遅延で呼ぶため、暗転状態のままになる。暗転状態を解除するため、再度FadeInを行う
            Singleton<TransitionManager>.I.FadeIn(0f, 1f, null, null);
        }
    }

    /// <summary>
    /// The order is: destroy the UI, save, then return early on retry. Otherwise explore goes to
    /// Explore. Coop leaves the room and then goes to Area for Single2p, PointEvent for a point 4p
    /// game, or Portal for anything else. Solo goes to Area.
    /// </summary>
    public override void OnExit(IState next)
    {
        if (null != resultGameObject)
        {
            UnityEngine.Object.Destroy(resultGameObject);
            resultGameObject = null;
        }
        SaveData.Save();

        if (isRetry)   //リトライ時は次に進まない
            return;

        // QUEST,MEMORIES (ミッション遷移)
        if (true == isExploreResult)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Explore);
        }
        else if (true == Singleton<CoopManager>.I.IsCoop)
        {
            // The scene change waits for LeaveRoom's callback, and gameType is read only inside
            // it.
            Singleton<CoopManager>.I.LeaveRoom(() =>
            {
                if (Singleton<CoopManager>.I.gameType == CoopManager.GameType.Single2p)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
                }
                else if (Singleton<CoopManager>.I.IsGTPoint4p)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.PointEvent);
                }
                else
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Portal);
                }
            });
        }
        else
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Area);
        }
    }

    /// <summary>
    /// Follows the same step flow as the normal result, but the UI takes a ready callback (open and
    /// fade in) and a close callback (color out). isRetry is never set on this path, so
    /// OnCompleteFadeOut clears the state.
    /// </summary>
    private void OpenExploreResult(QuestCompleteModel.Param result)
    {
        GameObject prefab = Resources.Load<GameObject>("UI/Prefabs/Explore/UI_ExploreResult");
        GameObject exploreResultObj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        exploreResultObj.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        // Unlike the normal result, the local position is also zeroed. The object is not kept in
        // resultGameObject, so OnExit does not destroy it.
        exploreResultObj.transform.localPosition = Vector3.zero;
        exploreResultObj.transform.localScale = Vector3.one;
        UI_ExploreResult exploreResult = exploreResultObj.GetComponent<UI_ExploreResult>();

        System.Action callBack = () =>
        {
            exploreResult.Open();
            step = Step.FadeIn;
            Singleton<TransitionManager>.I.FadeIn(0f, 1f, null, () =>
            {
                step = Step.Main;
            });
        };

        System.Action callBackClose = () =>
        {
            step = Step.FadeOut;
            TransitionManager.TransitionInfo info = new TransitionManager.TransitionInfo();
            info.isShowHint = true;
            info.onComplete = OnCompleteFadeOut;
            Singleton<TransitionManager>.I.ColorOut(info);
        };

        exploreResult.Setup(result.retRewards.exploreRewards, result.userCards, callBack, callBackClose, result.retRewards.drops.getAccessories);
    }
}
