/*
 * Builds the area map's location icons from the current area's quest list, plays the reveal
 * animation for newly appearing icons, and runs the one-time tutorial talks shown on the map.
 * AreaLocationEventUpdate fills m_AreaLocations and queues a MapInfo.MapEvent for each icon that
 * must be revealed. Each event holds an index into m_AreaLocations, so that list must not be
 * reordered between the build and the playback. AreaLocationSpawnStart then walks the queue
 * through OnAreaLocationSpawnNext, which moves on from one iTween completion callback to the next,
 * and OnAreaLocationSpawnEnd restores the menus and empties the queue. Each tutorial method pairs
 * a tutorial stage check with a save-data flag and sets that flag only when its talk closes;
 * DoesNeedBackToMap tests the same pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// uIAreaMap.prefabに付けているコンポーネントです.
/// </summary>
public partial class UI_Area : UIController
{
    /// <summary>
    /// Rebuilds every location icon for the current area and decides whether each one is shown at
    /// once, queued for the reveal animation, or dropped, recording first reveals in save data per
    /// difficulty.
    /// </summary>
    private void AreaLocationEventUpdate()
    {
        // The area is read once here, so every icon in one call comes from the same area record.
        AreaModel.Param area = Singleton<GlobalDataManager>.I.m_CurrentArea;
        int area_id = area.areaId;
        // Yields null for a null or empty icon name and for any path missing from
        // m_Resources.results, so icons must already be loaded before this runs. The `as` cast
        // also yields null when the loaded asset is not a Texture2D.
        Func<string, Texture2D> findIcon = (iconName) => {
            if (!String.IsNullOrEmpty(iconName))
            {
                string n = AreaModel.GetImageIconPath(area_id, iconName);
                if (m_Resources.results.ContainsKey(n))
                    return m_Resources.results[n].asset as Texture2D;
            }
            return null;
        };

        // 地域のアイコンを削除する.
        
        m_AreaLocations.ForEach((location) =>
        {
            // Icons flagged as event locations are not destroyed: m_ChapterTitleInfo.m_EventIcon
            // keeps them, and the chapter title hides and shows them.
            if (!location.IsEventLocation)
                Destroy(location.gameObject);
        });
        // The list is emptied even though event icons survive the destroy pass, so those objects
        // stay reachable only through the chapter title info.
        m_AreaLocations.Clear();
        
        

        //クエストが無い地域リストを地域情報のリストに追加する.
        for (int num_location = 0; num_location < area.questList.locations.Count; num_location++)
        {
            // num_location counts source locations, while location_no below counts icons actually
            // kept; the two drift apart once an icon is dropped.
            LocationModel.Param location = area.questList.locations[num_location];

            //クエストが無い地域のアイコンを取得する.

  

            Texture2D icon = findIcon(location.iconName);

            // This is the index the new icon will take in m_AreaLocations, and MapEvent stores it.
            // Example: if the icon for location 1 is dropped, location 2 gets location_no 1.
            int location_no = m_AreaLocations.Count;

            // A location with no quests gets empty lists here, which gives status ClearedComplete
            // (0 cleared >= 0 quests and 0 incomplete) and area_completed true.
            List<QuestModel.Param> _child_quests = area.questList.quests.FindAll(q => q.locationId == location.locationId);

            List<QuestModel.Param> _quest_new = _child_quests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.New);
            // IsCleared and IsComplete are separate tests, so "cleared" and "not incomplete" are
            // checked independently in the status choice below.
            List<QuestModel.Param> _quest_completed = _child_quests.FindAll(q => q.IsCleared);
            List<QuestModel.Param> _quest_completed_but_show = _child_quests.FindAll(q => q.QuestStatus == QuestModel.Param.Status.ClearedHalfway);
            List<QuestModel.Param> _quest_incomplate = _child_quests.FindAll(q => !q.IsComplete);

            // Status precedence: any New quest makes the icon New; otherwise, when every quest is
            // cleared and none is incomplete, it is ClearedHalfway if any quest has that status
            // and ClearedComplete if not; anything else is Normal. A Count is never negative, so the first
            // branch never selects 0.
            QuestModel.Param.Status status = _child_quests.Count < 0 ? 0
                : (_quest_new.Count > 0 ? QuestModel.Param.Status.New
                : _quest_completed.Count >= _child_quests.Count && _quest_incomplate.Count <= 0 ? (_quest_completed_but_show.Count > 0 ? QuestModel.Param.Status.ClearedHalfway : QuestModel.Param.Status.ClearedComplete)
                : QuestModel.Param.Status.Normal);

            // True when every child quest has its sub-mission complete. Example: 3 quests with 2
            // complete gives 2 == 3, which is false; 0 quests gives 0 == 0, which is true.
            bool area_completed = _child_quests.FindAll(q => q.IsSubMissionComplete).Count == _child_quests.Count;


            // The icon is created and added before the event checks, so a dropped icon is created
            // and then destroyed in the same pass.
            var locationModel = CreateAreaLocation(location.Pos, location_no, location, status, area_completed,
                location.IsSecret(), icon, location.iconScale);
            
            m_AreaLocations.Add(locationModel);
            
            // True when save data has not yet recorded a spawn for this location at the last
            // played difficulty. A difficulty not listed in the switch leaves it false, so no
            // reveal is queued.
            var event_location = false;
            switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
            {
                case AreaModel.Param.Difficulty.Normal:
                    event_location = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawn(location.locationId);
                    break;
                case AreaModel.Param.Difficulty.Hard:
                    event_location = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawnHard(location.locationId);
                    break;
                case AreaModel.Param.Difficulty.Nightmare:
                    event_location = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationSpawnNightMare(location.locationId);
                    break;
            }

            // Only locations after the first qualify, and only when they have at least one quest
            // and all of them are New. Example: 3 quests, all New, gives 3 == 3 and enters; 3
            // quests with 2 New does not.
            if (num_location > 0 && _quest_new.Count > 0 && _quest_new.Count == _child_quests.Count)
            {
                if (event_location)
                {
                    bool hasAlived = false;
                    bool isStoryUnlocked = false;

                    // Sets hasAlived when any child quest is not New.
                    _child_quests.ForEach(child =>
                    {
                        if (child.QuestStatus != QuestModel.Param.Status.New)
                            hasAlived = true;
                    });

                    if (!hasAlived)
                    {
                        // 見えないイベントのため、表示するかどうかはクエストの出現条件を見る
                        _child_quests.ForEach(child =>
                        {
                            // Looks up the quest whose questId equals the child's appear id. When
                            // that quest exists and is not complete, the location stays hidden;
                            // when no such quest exists, the location counts as visible.
                            var appearQuest = from q in area.questList.quests where q.questId == child.appear select q;
                            List<QuestModel.Param> questsAppear = appearQuest.ToList();
                            if (questsAppear.Count > 0)
                            {
                                QuestModel.Param questAppear = questsAppear.First();
                                if (!questAppear.IsComplete)
                                    isStoryUnlocked = true;
                            }
                        });
                    }

                    // When the location counts as visible, the spawn is recorded for this
                    // difficulty before the icon is queued. A later call then finds event_location
                    // false and shows the icon directly, without animating it again.
                    if (!isStoryUnlocked)
                    {
                        // 次の地域も前の地域と同じイベントを共有しているのでイベント生成の事前チェックをする
                        // 出現条件のない要素は無条件で見えている扱いとする
                        switch (Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty)
                        {
                            case AreaModel.Param.Difficulty.Normal:
                                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawn(location.locationId);
                                break;
                            case AreaModel.Param.Difficulty.Hard:
                                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawnHard(location.locationId);
                                break;
                            case AreaModel.Param.Difficulty.Nightmare:
                                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetLocationSpawnNightMare(location.locationId);
                                break;
                        }
                        // The queued index must match this icon's slot in m_AreaLocations. The
                        // icon starts inactive, and OnAreaLocationSpawnNext activates it and
                        // scales it in.
                        m_MapInfo.m_Events.Add(new MapInfo.MapEvent(location_no));
                        locationModel.gameObject.SetActive(false);
                    }
                    else
                    {
                        // The icon removed here is always the last one added, so earlier indexes
                        // stored in MapEvents stay valid and the next location reuses this
                        // location_no.
                        m_AreaLocations.Remove(locationModel);
                        Destroy(locationModel.gameObject);
                    }
                    
                }
            }
            
            
        }


    }

    /// <summary>
    /// 地域リストを表示する.
    /// </summary>
    public void OpenQuestListOfArea(int questId)
    {
        //クエストが無い地域リストを地域情報のリストに追加する.
        if (questId == 0) return;
        // Matches on locationId even though the parameter is called questId. Every matching icon
        // receives "OnButton" with this map's GameObject as the argument, and a questId of 0
        // returns before any search.
        foreach (UI_AreaLocation area_location in m_AreaLocations)
        {
            if (area_location.m_Location.locationId == questId)
            {
                // Uses Unity's SendMessage with default options, which logs an error when no
                // component on the target has an OnButton method.
                area_location.gameObject.SendMessage("OnButton", gameObject);
            }
        }
    }
    /// <summary>
    /// 地域アイコン生成演出(他オブジェクトから呼ばれる)のスタート.
    /// </summary>
    private void AreaLocationSpawnStart(Action onComplete)
    {
        // 演出が無い場合は何もしない
        if (m_MapInfo.m_Events.Count <= 0)
        {
            // With an empty queue the callback runs at once and menus and buttons are left
            // untouched.
            if (onComplete != null)
                onComplete();
            return;
        }

		// チュートリアルの場合は何もしない
		if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial() ||
			Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEquipTutorial() ||
			Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial())
		{
			// During these three tutorials the callback runs at once, and m_MapInfo.m_Events keeps
			// its queued entries.
			if (onComplete != null)
				onComplete();
			return;
		}

        //ヘッダーフッター等等の不要です表示を消す.
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        // The menus, the frontal collider and the map buttons set here stay that way for the whole
        // animation; OnAreaLocationSpawnEnd reverses all four.
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
        // The collider is switched on while the map buttons are switched off.
        m_MapInfo.m_FrontalCollider.gameObject.SetActive(true);
        m_MapInfo.m_Buttons.gameObject.SetActive(false);

        // 演出.
        OnAreaLocationSpawnNext(0, onComplete);
    }
    /// <summary>
    /// Plays queued event number `no` and then calls itself with no + 1 from the icon tween's
    /// completion, not from the call stack. It ends through OnAreaLocationSpawnEnd once `no`
    /// reaches the queue length.
    /// </summary>
    private void OnAreaLocationSpawnNext(int no, Action onComplete)
    {
        if (no < m_MapInfo.m_Events.Count)
        {
            MapInfo.MapEvent info = m_MapInfo.m_Events[no];
            // The stored location number indexes m_AreaLocations directly, so the list must be
            // unchanged since AreaLocationEventUpdate queued the event.
            UI_AreaLocation location = m_AreaLocations[info.m_LocationNo];

            Action onUpdate = () =>
            {
                // Keeps clipOffset equal to the negated local position on every tween update and
                // at the end, so the clipping follows the moving root.
                m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
            };
            // Moves the root opposite to the icon so the icon ends up at m_Ofs. Example: icon at
            // (300,100,0) with m_Ofs (50,0,0) gives pos (-250,-100,0).
            Vector3 pos = (location.transform.localPosition - m_Ofs) * -1;
            // The camera tween and the icon tween run at the same time with their own times and
            // delays; only the icon tween's completion moves on to the next event.
            iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash(
                "position", pos, "islocal", true,
                "time", m_CameraTime, "delay", m_CameraDelay,
                "onupdate", onUpdate, "oncomplete", onUpdate
            ));

            // Runs when the icon tween starts, that is after m_IconDelay, so the sound lines up
            // with the scale-in rather than with the call.
            Action onIconStart = () =>
            {
                Singleton<SoundManager>.I.Play(SoundManager.SE.result_star, false, 0);
            };
            Action onIconComplte = () =>
            {
                OnAreaLocationSpawnNext(no + 1, onComplete);
            };
            location.gameObject.SetActive(true);
            // Starting at zero scale with easeOutBack makes the icon overshoot past full size
            // before settling at Vector3.one.
            location.transform.localScale = Vector3.zero;
            iTween.ScaleTo(location.gameObject, iTween.Hash(
                "scale", Vector3.one, "islocal", true,
                "time", m_IconTime, "delay", m_IconDelay,
                "easetype", iTween.EaseType.easeOutBack,
                "onstart", onIconStart, "oncomplete", onIconComplte
            ));
        }
        else
        {
            // Reached once every queued event has played.
            OnAreaLocationSpawnEnd(onComplete);
        }
    }
    /// <summary>
    /// Restores the menus, collider and buttons that AreaLocationSpawnStart changed, then empties
    /// the event queue.
    /// </summary>
    private void OnAreaLocationSpawnEnd(Action onComplete)
    {
        // The lambda is built and then invoked straight away, so the work runs synchronously
        // within this call.
        Action onSkip = ()=> {
            //ヘッダー.
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            //フッター.
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            m_MapInfo.m_FrontalCollider.gameObject.SetActive(false);
            m_MapInfo.m_Buttons.gameObject.SetActive(true);
            // The queue is cleared before the callback runs, so the callback and any later
            // AreaLocationSpawnStart see no pending events.
            m_MapInfo.m_Events.Clear();
            // コールバック.
            if (onComplete != null)
                onComplete();
        };
        onSkip();
    }

    // 演出必要かチェック
    private bool DoesNeedBackToMap()
    {
        //Chapter Tute Check
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsLocationSelectTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.quest_location.ToString()))
            return true;

        // Each tutorial check here pairs the same stage test and save tag as the matching block in
        // TutorialMapTalkEvent.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.goto_gacha_chara.ToString()))
            return true;

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.goto_soul_board.ToString()))
            return true;

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.goto_gacha_weapon.ToString()))
            return true;

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.join_airis.ToString()))
            return true;

        if (HaveToOccurChapterTitle())
            return true;
        
        // Find returns the first quest with AreaEndFlag, or null when none has it, and the null
        // case falls through to false.
        QuestModel.Param link_quest_param = m_LocationInfo.m_Quests.Find(q => q.AreaEndFlag);
        if (link_quest_param != null && link_quest_param.IsComplete)
        {
            // A null areaClear or an empty talk name skips the read check and ends in false.
            if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null)
            {
                string _location_talk = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
                if (!String.IsNullOrEmpty(_location_talk))
                {
                    // Only an unread talk name returns true here; once the talk is marked read,
                    // this branch no longer asks for a return to the map.
                    if (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsLocationTalk(_location_talk))
                    {
                        return true;
                    }
                }
            }
        }

        
        return false;
    }

    /// <summary>
    /// エリア内のロケーションを再生成するか
    /// </summary>
    /// <returns></returns>
    private bool IsNeedReloadEventAreaInfo()
    {
        // イベントエリアじゃない
        if (!Singleton<GlobalDataManager>.I.m_CurrentArea.IsEvent)
        {
            return false;
        }

        // 全クリ済みエリア
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared)
        {
            return false;
        }

        // エリアのクリアかエリア内のクエストが完了
        QuestModel.Param link_quest_param = m_LocationInfo.m_Quests.Find(q => q.AreaEndFlag);
        // Unlike DoesNeedBackToMap, any non-empty talk name blocks the reload here, whether or not
        // the talk has been read.
        if (link_quest_param != null && link_quest_param.IsComplete)
        {
            // エリアクリア時のストーリーがあるときはエリア再生成しない
            if (Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear != null)
            {
                string _location_talk = Singleton<GlobalDataManager>.I.m_CurrentArea.questList.areaClear.areaTalkEventName;
                if (!String.IsNullOrEmpty(_location_talk))
                {
                    return false;
                }
            }
            

            return true;
        }
        
        return false;
    }

    /// <summary>
    /// シンプルトークを表示する
    /// </summary>
    public void ShowSimpleTalke(Message.Common_msg msg, Action onComplete)
    {
        // Builds a one-page talk under the system GUI parent. onComplete goes straight to Open and
        // this method does not call DestroySimpleTalk itself.
        var simpleUI = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
        var openInfo = new UI_SimpleTalk.OpenInfo();
        var pageInfo = new UI_SimpleTalk.PageInfo();
        pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(msg);
        pageInfo.SetCharacter(10400010); // ガザニア
        openInfo.m_PageInfos.Add(pageInfo);
        simpleUI.Open(openInfo, onComplete);
    }

    /// <summary>
    /// 拡張メニューが開かれた際のヘレナトークを表示する
    /// </summary>
    public void ShowTASK_TUTO_EXTRA_MENU_OPENED()
    {
        //一回は隠すメニュー無視する.
        Singleton<OutGameManager>.I.ExtraMenu.SetExtraMenuResistHideOnce(true);

        var simpleUI = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
        var openInfo = new UI_SimpleTalk.OpenInfo();
        var pageInfo = new UI_SimpleTalk.PageInfo();
        pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TASK_TUTO_EXTRA_MENU_OPENED);
        pageInfo.SetCharacter(CardModel.Param.NPCIndex.Helena); // ヘレナ
        openInfo.m_PageInfos.Add(pageInfo);
        simpleUI.Open(openInfo, () =>
        {
            // 元に戻す.
            DestroySimpleTalk();
        });
    }

    /// <summary>
    /// Shows the map tutorial talks whose stage is active and whose save tag is unset. The blocks
    /// are separate ifs, so more than one talk can be created in a single call.
    /// </summary>
    private void TutorialMapTalkEvent()
    {
        // The forced town tutorial changes scene and returns before current_ui_area is set and
        // before any other talk is checked.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsForceTownTutorial())
        {

            // 街に行くチュートリアル
            SceneManager.ChangeOutGame(OutGameManager.Scene.Town);
            return;

        }

        // Assigned before any talk opens.
        current_ui_area = this;

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsLocationSelectTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.quest_location.ToString()))
        {
            //--チュートリアル: 地域選択.
            UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_ICON);
            pageInfo.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo);
            // The tutorial tag is saved only in the close callback, so a talk left unclosed is
            // shown again on the next call.
            ui.Open(openInfo, () =>
            {
                //チュートリアル進展.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.quest_location.ToString());

                // 元に戻す.
                DestroySimpleTalk();
            });
        }

        // The bottom menu is opened before the talk is created.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsUnitEnahnaceTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.goto_soul_board.ToString()))
        {
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            //--チュートリアル: 神格ボードへ行くように指示する.
            UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_SOUL_GOTO_SOUL);
            pageInfo.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo);
            ui.Open(openInfo, () =>
            {
                //チュートリアル進展.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.goto_soul_board.ToString());

                // 元に戻す.
                DestroySimpleTalk();
            });
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaCharaExecTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.goto_gacha_chara.ToString()))
        {
            // Turns off the button and the tutorial finger on every location icon, so only the
            // bottom-menu finger guides the player.
            foreach (UI_AreaLocation l in m_AreaLocations)
            {
                l.SetButtonEnable(false);
                l.SetTutorialFingerEnable(false);
            }

            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            //--チュートリアル: ガチャへ行くように指示する.
            Vector3 finger_pos = Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position;
            Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position = Vector3.up * 100;
            UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
			// The background is given an alpha of 0.01.
			openInfo.m_ColorBG = new Color (0,0,0,0.01f);
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_0);
            pageInfo.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo);
            UI_SimpleTalk.PageInfo pageInfo2 = new UI_SimpleTalk.PageInfo();
            pageInfo2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_CHARA_GACHA_1);
            pageInfo2.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo2);
            ui.Open(openInfo, () =>
            {
                //チュートリアル進展.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.goto_gacha_chara.ToString());

                // 元に戻す.
                DestroySimpleTalk();

                // After the talk closes, the finger jumps to the world origin and is chained
                // through three tweens via oncomplete. It goes up to (0,0.05,0) in 0.25s, back to
                // zero in 0.25s, then to the saved position in 0.5s.
                Vector3 v0 = Vector3.up * 0.05f;
                Vector3 v1 = Vector3.zero;
                Vector3 v2 = finger_pos;
                Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position = Vector3.zero;
                Action callback2 = () =>
                {
                    iTween.MoveTo(Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash("position", v2, "time", 0.50f, "easetype", iTween.EaseType.easeOutQuad));
                };
                Action callback1 = () =>
                {
                    iTween.MoveTo(Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash("position", v1, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", callback2));
                };
                Action callback = () =>
                {
                    iTween.MoveTo(Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash("position", v0, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", callback1));
                };
                callback();
            });
        }

        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsGachaWeaponTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.goto_gacha_weapon.ToString()))
        {
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            //--チュートリアル: ガチャへ行くように指示する.
            Vector3 finger_pos = Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position;
            // This is the same parking and tween chain as the character gacha block, but the
            // location icons are not disabled here.
            Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position = Vector3.up * 100;
            UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_GACHA_GOTO_WEAPON_GACHA);
            pageInfo.SetCharacter(CardModel.Param.NPCIndex.Baron);
            openInfo.m_PageInfos.Add(pageInfo);
            ui.Open(openInfo, () =>
            {
                //チュートリアル進展.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.goto_gacha_weapon.ToString());

                // 元に戻す.
                DestroySimpleTalk();

                Vector3 v0 = Vector3.up * 0.05f;
                Vector3 v1 = Vector3.zero;
                Vector3 v2 = finger_pos;
                Singleton<OutGameManager>.I.Menu.m_TutorialFinger.transform.position = Vector3.zero;
                Action callback2 = () =>
                {
                    iTween.MoveTo(Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash("position", v2, "time", 0.50f, "easetype", iTween.EaseType.easeOutQuad));
                };
                Action callback1 = () =>
                {
                    iTween.MoveTo(Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash("position", v1, "time", 0.25f, "easetype", iTween.EaseType.easeInQuad, "oncomplete", callback2));
                };
                Action callback = () =>
                {
                    iTween.MoveTo(Singleton<OutGameManager>.I.Menu.m_TutorialFinger.gameObject, iTween.Hash("position", v0, "time", 0.25f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", callback1));
                };
                callback();
            });
        }

        // Runs in a fixed order: the join logo, then the talk, then a deck reload from the server,
        // and only after that succeeds is the join tag saved and the talk destroyed.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsAirisFirstMeet() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.join_airis.ToString()))
        {
            //--チュートリアル: アイリス登場演出.
            PlayPartyJoinLogo_Airis(() =>
            {
                UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
                UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
                UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
                pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_JOIN_AIRIS);
                pageInfo.SetCharacter(20600000);                          // アイリス
                openInfo.m_PageInfos.Add(pageInfo);
                ui.Open(openInfo, () =>
                {
                    Action read_to_party_selection = () =>
                    {
                        //チュートリアル進展.
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.join_airis.ToString());
                        // 元に戻す.
                        DestroySimpleTalk();
                    };
                    // サーバの更新チェックのため強制に読み込む.
                    RequestDeckAllList(read_to_party_selection);
                });
            });

        }
    }

    /// <summary>
    /// Requests the full deck list. On success it replaces the player's stock cards, weapons, items
    /// and decks, refreshes the decks and then calls onComplete, which must not be null.
    /// </summary>
    void RequestDeckAllList(Action onComplete)
    {
        Singleton<NetworkManager>.I.Request<DeckAllListModel>(DeckAllListModel.URL, (ret) =>
        {
            App.Network.Error error = ret.Error;
            switch (error)
            {
                case App.Network.Error.None:
                    Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
                    Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
                    Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;
                    Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;
                    Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                    onComplete();
                    break;
                default:
                    // On any error a Yes/No dialog opens. Yes retries with the same callback, as
                    // often as the player chooses; No switches to the Fatal scene, and onComplete
                    // is never called.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, sel =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestDeckAllList(onComplete);
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }
        });
    }

    /// <summary>
    /// Looks for the first stock card with this cId and, if one is found, plays the party-join logo
    /// for it.
    /// </summary>
    private void PlayPartyJoinLogo_Airis(Action onComplete)
    {
        var cards = new List<CardModel.Param>();
        foreach (CardModel.Param _card in Singleton<GlobalDataManager>.I.m_Player.stockCards)
        {
            if (_card.cId == 20600000)
            {
                cards.Add(_card);
                // The loop stops at the first match, so `cards` holds at most one entry.
                break;
            }
        }
        // 演出.
        if (cards.Count > 0)
        {

            // The menus are closed and SetOverAll(true) is set for the whole logo, and
            // logo.onComplete undoes all three.
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
            SetOverAll(true);

            // The logo is created only after the coroutine has loaded the card models, and the
            // coroutine runs on this component.
            this.StartCoroutine(Singleton<CharacterManager>.I.LoadJoinCardModels(cards, () => {

                // Loads the prefab from Resources, then parents it under the logo root and sets
                // its local transform after instantiation.
                var logo = ((GameObject)GameObject.Instantiate(Resources.Load("Logo/Prefabs/logo_party_join"))).GetComponent<LogoPartyJoin>();
                logo.transform.parent = Singleton<UIManager>.I.UILogoRoot.transform;
                logo.transform.localPosition = new Vector3(0, -400, 0);
                logo.transform.localRotation = Quaternion.identity;
                logo.transform.localScale = Vector3.one * 800;
                logo.card = cards[0];
                // This branch calls onComplete without a null check, so callers that reach it must
                // pass a callback.
                logo.onComplete = () => {
                    Singleton<OutGameManager>.I.Menu.OpenTopMenu();
                    Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
                    SetOverAll(false);
                    onComplete();
                };
            }));

            
        }
        else
        {
            // アイリスがパーティに入っていない場合は演出せず、常に完了タイミングにする
            if (onComplete != null)
            {
                // With no matching card the callback runs at once, so the following talk still
                // opens.
                onComplete();
            }
        }
    }

    private void TutorialLocationTalkEvent()
    {
    }

    /// <summary>
    /// Shows the two-page helper-select talk once, when the reduced-stage helper tutorial is active
    /// and the quest_helper tag is unset; the tag is saved when the talk closes.
    /// </summary>
    private void TutorialFriendTalkEvent()
    {
        //もしチュートリアルならばトークを行う.
		bool for_help_select_tutorial = Singleton<GlobalDataManager>.I.m_Tutorial.IsHelperSelectTutorialStageReduced();
        bool show_help_select_tutorial = !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.quest_helper.ToString());

        if(for_help_select_tutorial && show_help_select_tutorial)
        {
            UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_0);
            pageInfo.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo);
            UI_SimpleTalk.PageInfo pageInfo2 = new UI_SimpleTalk.PageInfo();
            pageInfo2.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_HELPER_1);
            pageInfo2.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo2);
            ui.Open(openInfo, () =>
            {
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.quest_helper.ToString());

                // 元に戻す.
                DestroySimpleTalk();
            });
        }
    }

    /// <summary>
    /// Shows the deck tutorial talk when its stage is active and the quest_deck tag is unset,
    /// saving the tag on close.
    /// </summary>
    private void TutorialDeckTalkEvent()
    {
        //もしチュートリアルならばトークを行う.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsDeckSelectTutorial() && !Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(TutorialManager.TutorialTag.quest_deck.ToString()))
        {
            UI_SimpleTalk ui = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
            UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
            pageInfo.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TUTO_TALK_AREA_GOTO_QUEST);
            pageInfo.SetCharacter(10400010);                          // ガザニア
            openInfo.m_PageInfos.Add(pageInfo);
            ui.Open(openInfo, () =>
            {
                //チュートリアル進展.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(TutorialManager.TutorialTag.quest_deck.ToString());

                // 元に戻す.
                DestroySimpleTalk();
            });
        }
    }

    /// <summary>
    /// Keeps one PvP finger in the static m_FingerUIPvp and destroys any previous instance before
    /// creating the new one. Unity's Destroy takes effect at the end of the frame, so the old
    /// finger can still exist briefly.
    /// </summary>
    public static GameObject CreatePvpTutoFinger(GameObject parent)
    {
        if (m_FingerUIPvp != null)
        {
            UnityEngine.Object.Destroy(m_FingerUIPvp);
        }
        // The new finger is parented to `parent` and given unit scale and zero local position, and
        // the static field is overwritten with it.
        m_FingerUIPvp = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        m_FingerUIPvp.transform.parent = parent.transform;
        m_FingerUIPvp.transform.localScale = Vector3.one;
        m_FingerUIPvp.transform.localPosition = Vector3.zero;
        return m_FingerUIPvp;

    }

    /// <summary>
    /// Forwards to the overload with a zero offset.
    /// </summary>
    private GameObject CreateFinger(GameObject parent)
    {
        return CreateFinger(parent, Vector3.zero);
    }
}
