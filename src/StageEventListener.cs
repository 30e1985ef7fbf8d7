/*
 * Runs a stage event script through an AIRuntimeController and provides the checks and tutorial
 * actions that such scripts use. Setup loads an AIController asset from Resources under
 * AISystem/StageEvent, converts it to runtime form, and writes comma-separated arguments into
 * parameters named Arg0, Arg1 and so on. Update enables the controller only while StageManager is
 * in its playing state. The helper methods report whether enemies are defeated, treasure boxes
 * opened or play time used up. OpenTutorialTalkEvent switches on fixed message strings to pause
 * time and show dialogs, replayable movies and talk windows with an animated finger pointer, or to
 * move the player automatically.
 */
using UnityEngine;
using System.Collections.Generic;

using AISystem;

public class StageEventListener : MonoBehaviour
{
    /// <summary>
    /// At most one talk window and one finger exist at a time: each Create method destroys the old
    /// one first, and each Destroy method nulls the field.
    /// </summary>
    private UI_SimpleTalk m_SimpleTalk = null;
    private UI_Finger m_Finger = null;

    //AI
    public AIRuntimeController aiRuntimeController = null;

    //パラメータ
    public int result = 0;

    /// <summary>
    /// Example: args "1.5,,x" gives Arg0 "1.5", Arg1 "" and Arg2 "x"; a token whose parameter is
    /// missing, or whose text fails to parse for a numeric parameter, leaves nothing changed.
    /// </summary>
    public void Setup(string objectPath, string args )
	{
		//AIControllerの初期化
		aiRuntimeController.originalController = null;
		
		string path = "AISystem/StageEvent";
		string fullPath = path + "/" + objectPath;
		aiRuntimeController.originalController = Resources.Load( fullPath ) as AIController;
		
        // ランタイムにコンバートする
        aiRuntimeController.SetAIController();
		
		//引数のセット( powerparam.xls の Args0〜9 )
		
		if (string.IsNullOrEmpty(args))
		{
			// Null or empty args skip parameter setup; the controller has already been converted.
			return;
		}
		string[] listArgs = args.Split(',');
		
		int i = 0;
		foreach (string arg in listArgs)
		{
			// The name is built before the increment, so the first token maps to Arg0, and the
			// index advances even when no parameter matches, keeping positions aligned.
			string paramName = "Arg" + i;
			i++;
			NamedParameter param = aiRuntimeController.GetParameter( paramName );
			
			if (null == param)
			{
				continue;
			}
			
			// Parsing follows the parameter's type: float and int parameters are set only when
			// TryParse succeeds, and string parameters take the raw token.
			if (param as FloatParameter)
			{
				float fcolor = 0;
				if (float.TryParse(arg, out fcolor))
				{
					((FloatParameter)param).Value = fcolor;
				}
			}
			
			if (param as IntParameter)
			{
				int fcolor = 0;
				if (int.TryParse(arg, out fcolor))
				{
					((IntParameter)param).Value = fcolor;
				}
			}
			else if (param as StringParameter)
			{
				((StringParameter)param).Value = arg;
			}
		}
	}
	
	// Use this for initialization
	void Start()
    {
	}
	
	// Update is called once per frame
	void Update()
    {
		
		// Any state other than StageManagerStatePlaying disables the controller, so the event
		// script does not run outside play.
		if ((Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying) != null)
		{
			aiRuntimeController.enabled = true;
		}
		else
		{
			aiRuntimeController.enabled = false;
		}
		
	}

    // クエスト達成用
    protected bool IsDestroyQuestEnemyAll()
    {
        // Returns false when InGameManager has no instance, and true when no enemy in any stage
        // has hp above 0, including when there are no enemies.
        if (!Singleton<InGameManager>.IsValid())
        {
            return false;
        }

        foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages)
        {
            foreach (InGameManager.Enemy enemy in stage.Value.enemies)
            {
                if (enemy.questData.hp > 0)
                {
                    return false;
                }
            }
        }

        return true;
    }
    //ステージ制覇
    protected bool IsDestroyStageEnemyAll()
    {
        // True when CharacterManager lists no live enemies in the current scene.
        return (Singleton<CharacterManager>.I.GetEnemies().Count <= 0);
    }

	public bool IsDestroyEnemyGroup( int groupId )
	{
		// True once CharacterManager reports no living enemy in the given group.
		return (!Singleton<CharacterManager>.I.IsAliveEnemyGroup(groupId));
	}

	private bool IsDestroyEnemy( int stageId, int enemyId )
	{
		// Expects stageId to be a key in stages and enemyId to be an index into that stage's enemy
		// list; the lookups are not guarded.
		List<InGameManager.Enemy> enemies = Singleton<InGameManager>.I.stages[stageId].enemies;
		return (enemies[enemyId].questData.hp <= 0);
	}

	private bool IsQuestPlayingTimeOver( float time )
	{
		if (!Singleton<InGameManager>.IsValid())
		{
            return false;
        }

		// Returns false when InGameManager has no instance, so the time limit can only pass while
		// it exists.
		return (Singleton<InGameManager>.I.playingTimer >= time);
	}

    private bool IsOpenTreasureBoxQuestAll()
    {
        // Assumes an InGameManager instance; true when every box in every stage is opened, or when
        // there are none.
        foreach (KeyValuePair<int, InGameManager.Stage> stage in Singleton<InGameManager>.I.stages)
        {
            foreach (InGameManager.TreasureBox treasure in stage.Value.treasureBoxs)
            {
                if (treasure.isOpened == false)
                {
                    return false;
                }
            }
        }

        return true;
    }
	
	//現在のステージの宝箱をクエスト達成として取得か？
	private bool IsOpenTreasureBoxStageAll()
    {
		// Same rule as above, but limited to the stage StageManager reports as current.
		List<InGameManager.TreasureBox> treasureBoxs = Singleton<StageManager>.I.CurrentStage.treasureBoxs;
		foreach ( InGameManager.TreasureBox treasure in treasureBoxs )
		{
			if (treasure.isOpened == false)
			{
				return false;
			}
		}
        return true;
    }

	private bool IsOpenTreasureBox( int stagetId, int treasureId )
	{
		// Matches by spawnId rather than list index; an unknown treasureId yields false, as does
		// an unopened box.
		List<InGameManager.TreasureBox> treasureBoxs = Singleton<InGameManager>.I.stages[stagetId].treasureBoxs;
		foreach ( InGameManager.TreasureBox treasure in treasureBoxs )
		{
			if (treasure.data.spawnId == treasureId)
			{
				return treasure.isOpened;
			}
		}
		return false;
	}

	public void SetupTutorialMessage( string message )
	{
        OpenTutorialTalkEvent(message);
    }

    public void OpenTutorialTalkEvent(string message)
    {
        // Cancels the local character's charge before any tutorial action; its controller is
        // expected to be a UserController.
        if (Singleton<CharacterManager>.I.myChara != null)
        {
            UserController characterController = Singleton<CharacterManager>.I.myChara.controller as UserController;
            characterController.ResetCharge();
        }

        // Message text must match a case exactly; any other string only does the charge reset
        // above.
        switch (message)
        {
            case "tutorial ingame move":
                {
					// Time stays stopped through the dialog and the movie; it resumes only in the
					// movie's completion callback, after the player declines a replay.
					Singleton<TimeManager>.I.StopTimeScale();
					
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.TUTO_FIRST_TALK_MOVIE_MOVE),
						new System.Action<Dialog.Result>((Dialog.Result sel) =>
                        {
							PlayMovie("tutorial_move.mp4", new System.Action(() => {
								Singleton<GlobalDataManager>.I.SetSleepTimeOutEnable(true, 15f);//スリープタイムアウトを有効化
								Singleton<TimeManager>.I.ResetTimeScaleFromStop();
							}));
						}
                        ), false);
                }
                break;
            case "tutorial ingame skill":
                {
					Singleton<TimeManager>.I.StopTimeScale();
					
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.OK,
                        Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.TUTO_FIRST_TALK_MOVIE_SKILL),
						new System.Action<Dialog.Result>((Dialog.Result sel) =>
						{
							PlayMovie("tutorial_skill.mp4", new System.Action(() => {
								Singleton<TimeManager>.I.ResetTimeScaleFromStop();
								// Set after the skill movie finishes, together with resuming time.
								Singleton<GlobalDataManager>.I.SI_Tutorual = true;
								Singleton<GlobalDataManager>.I.SI_Hiden = false;
							}));
						}
                        ), false);
                }
                break;
            case "tutorial ingame chara change":
                {
                    // Shown at most once, because the InGameManager flag is set before any check
                    // that could skip the display.
                    if (Singleton<InGameManager>.I.tutorial_ingame_chara_change == true)
                        break;
                    Singleton<InGameManager>.I.tutorial_ingame_chara_change = true;

                    // Uses the second player info panel; with fewer than two panels nothing is
                    // shown and time is not stopped, and the flag already set keeps this from
                    // retrying.
                    UI_InGamePlayer member = (Singleton<InGameManager>.I.InGameUI.playerInfos.Length < 2) ? null : Singleton<InGameManager>.I.InGameUI.playerInfos[1];
                    if (member != null && !Singleton<GlobalDataManager>.I.m_IsResetUser) // レビュー用 非常駐の場合出さない
                    {
                        Singleton<TimeManager>.I.StopTimeScale();

                        CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent.gameObject);

                        var openInfo = new UI_SimpleTalk.OpenInfo();

                        var page0 = new UI_SimpleTalk.PageInfo();
                        page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_QUEST_CHANGE_0);
                        page0.SetCharacter(10400010);
                        openInfo.m_PageInfos.Add(page0);

                        var page1 = new UI_SimpleTalk.PageInfo();
                        page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_QUEST_CHANGE_1);
                        page1.SetCharacter(10400010);
                        // Flips the vertical window offset of the second page only.
                        page1.m_WindowPos.y *= -1; // チュート表示は上下反転
                        // Runs when page two starts: the finger moves to a small upward offset
                        // (0.25s), back to the origin (0.25s), then to the second member panel
                        // (0.5s). Every tween ignores the time scale because time is stopped. The
                        // actions are declared in reverse so each can name the next as its
                        // oncomplete.
                        page1.m_OnStart = () =>
                        {
                            var finger = CreateFinger(Singleton<UIManager>.I.SystemGUIParent);

                            var offset = Vector3.up * 0.05f;
                            var basePos = Vector3.zero;
                            var endPos = member.transform.position;
                            finger.transform.position = Vector3.zero;

                            var moveTo = new System.Action(() =>
                            {
                                var hash = iTween.Hash(
                                    "position", endPos,
                                    "time", 0.5f,
                                    "easetype", iTween.EaseType.easeOutQuad,
                                    "ignoretimescale", true);

                                iTween.MoveTo(finger.gameObject, hash);
                            });

                            var moveBase = new System.Action(() =>
                            {
                                var hash = iTween.Hash(
                                    "position", basePos,
                                    "time", 0.25f,
                                    "easetype", iTween.EaseType.easeInQuad,
                                    "ignoretimescale", true,
                                    "oncomplete", moveTo);

                                iTween.MoveTo(finger.gameObject, hash);
                            });

                            System.Action complete = () =>
                            {
                                var hash = iTween.Hash(
                                    "position", offset,
                                    "time", 0.25f,
                                    "easetype", iTween.EaseType.easeOutQuad,
                                    "ignoretimescale", true,
                                    "oncomplete", moveBase);

                                iTween.MoveTo(finger.gameObject, hash);
                            };

                            complete();
                        };
                        openInfo.m_PageInfos.Add(page1);

                        // When the talk closes, it removes the finger, restarts time and then
                        // destroys the talk window itself.
                        m_SimpleTalk.Open(openInfo, () =>
                        {
                            DestroyFinger();
                            Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                            DestroySimpleTalk();
                        });
                    }
                }
                break;
            case "tutorial auto move start":
                {
                    Player player = Singleton<CharacterManager>.I.myChara as Player;
                    if (player == null)
                        break;

                    // With no target it picks the first listed enemy; with no enemies it does
                    // nothing at all.
                    if (player.targetObject == null)
                    {
                        var enemies = Singleton<CharacterManager>.I.GetEnemies();
                        if (enemies.Count > 0)
                        {
                            player.targetObject = enemies[0];
                        }
                        else
                            break;
                    }

                    var controller = player.controller as UserController;
                    if (controller != null)
                    {
                        // Hides the virtual stick while the player is moved by code.
                        controller.virtualStick.SetVirtualStickDisp(false);
                    }

                    player.MovePos(player.targetObject.transform.position, true, true);
                }
                break;
            case "tutorial auto move end":
                {
                    Player player = Singleton<CharacterManager>.I.myChara as Player;
                    if (player == null)
                        break;
                    // Ends the automatic move by putting the local player into idle; nothing
                    // happens without a Player.
                    player.Idle();
                }
                break;

            case "tutorial ingame mini map":
                {
                    // Same once-only pattern and finger sequence as the character change case,
                    // here pointing at the mini map.
                    if (Singleton<InGameManager>.I.tutorial_ingame_minimap == true)
                        break;
                    Singleton<InGameManager>.I.tutorial_ingame_minimap = true;

                    Singleton<TimeManager>.I.StopTimeScale();

                    CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent.gameObject);

                    var openInfo = new UI_SimpleTalk.OpenInfo();

                    var page0 = new UI_SimpleTalk.PageInfo();
                    page0.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_LR_01);
                    page0.SetCharacter(CardModel.Param.NPCIndex.Baron);
                    openInfo.m_PageInfos.Add(page0);

                    var page1 = new UI_SimpleTalk.PageInfo();
                    page1.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_LR_02);
                    page1.SetCharacter(CardModel.Param.NPCIndex.Baron);
                    page1.m_OnStart = () =>
                    {
                        var finger = CreateFinger(Singleton<UIManager>.I.SystemGUIParent);

                        var offset = Vector3.up * 0.05f;
                        var basePos = Vector3.zero;
                        var endPos = Singleton<InGameManager>.I.InGameUI.MiniMap.gameObject.transform.localPosition;
                        // 150 units are added in the parent's local space, then TransformPoint
                        // converts the point to world space so the finger stops above the mini
                        // map.
                        endPos.y += 150;
                        endPos = Singleton<InGameManager>.I.InGameUI.MiniMap.gameObject.transform.parent.TransformPoint(endPos);
                        finger.transform.position = Vector3.zero;

                        var moveTo = new System.Action(() =>
                        {
                            var hash = iTween.Hash(
                                "position", endPos,
                                "time", 0.5f,
                                "easetype", iTween.EaseType.easeOutQuad,
                                "ignoretimescale", true);

                            iTween.MoveTo(finger.gameObject, hash);
                        });

                        var moveBase = new System.Action(() =>
                        {
                            var hash = iTween.Hash(
                                "position", basePos,
                                "time", 0.25f,
                                "easetype", iTween.EaseType.easeInQuad,
                                "ignoretimescale", true,
                                "oncomplete", moveTo);

                            iTween.MoveTo(finger.gameObject, hash);
                        });

                        System.Action complete = () =>
                        {
                            var hash = iTween.Hash(
                                "position", offset,
                                "time", 0.25f,
                                "easetype", iTween.EaseType.easeOutQuad,
                                "ignoretimescale", true,
                                "oncomplete", moveBase);

                            iTween.MoveTo(finger.gameObject, hash);
                        };

                        complete();
                    };
                    openInfo.m_PageInfos.Add(page1);

                    m_SimpleTalk.Open(openInfo, () =>
                    {
                        DestroyFinger();
                        Singleton<TimeManager>.I.ResetTimeScaleFromStop();
                        DestroySimpleTalk();
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Plays the movie full screen, then asks whether to watch again: Yes recurses with the same
    /// callback with no limit, and onComplete runs only after No.
    /// </summary>
    void PlayMovie(string movieName, System.Action onComplete)
    {
        // Util.PlayMovie 非同期だと上手く行かないので
        Util.PlayFullScreenMovie(movieName);

        Singleton<UIManager>.I.CommonUI.OpenDialog(
            Dialog.Type.YesNo,
            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_MOVIE_AGAIN),
            new System.Action<Dialog.Result>((Dialog.Result sel) => {
                if (sel == Dialog.Result.Yes)
                {
                    PlayMovie(movieName, onComplete);
                }
                else
                {
                    if (onComplete != null)
                        onComplete();
                }
            }), false);
    }

    UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Removes any earlier talk window, so only the newly built one is tracked.
        DestroySimpleTalk();

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        obj.transform.parent = parent.transform;
        // Scale is reset after parenting, so the prefab shows at its own scale under the UI
        // parent.
        obj.transform.localScale = Vector3.one;

        m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    void DestroySimpleTalk()
    {
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    UI_Finger CreateFinger(GameObject parent)
    {
        DestroyFinger();

        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        obj.transform.parent = parent.transform;
        obj.transform.localScale = Vector3.one;
        // Unlike the talk window, the finger also starts at the parent's local origin; the
        // tutorial then sets its world position to zero.
        obj.transform.localPosition = Vector3.zero;

        m_Finger = obj.GetComponent<UI_Finger>();
        return m_Finger;
    }

    void DestroyFinger()
    {
        if (m_Finger != null)
        {
            Destroy(m_Finger.gameObject);
            m_Finger = null;
        }
    }
}
