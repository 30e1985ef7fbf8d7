/*
 * Drives the area map screen of UI_Area: tutorial pointing fingers on the map, location, friend
 * and deck panels, short talk popups, camera zoom tweens between a near and a far view, scrolling
 * the map to a location, walking the player character along linked locations, deck page selection,
 * and two talk-driven popups for name input and a reward character. The zoom methods share
 * m_hasCompletedZoom, so a zoom requested while another runs is dropped. MapInAnimationFirst
 * expects SetupMapInAnimationFirst to have set m_doesNeedMapInAnimation and the far starting pose
 * beforehand. Camera rotation tweens report back through OnUpdateCameraMove, which fades the
 * sunlight with the camera tilt. WalkCharacter builds its node list from GetLocationPath, which
 * follows each location's prevLocationId links to find a shared branch point.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// エリア画面（ワールドマップ）UI
/// </summary>
public partial class UI_Area : UIController
{
    /// <summary>
    /// UI操りフィンガー作成
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="pos"></param>
    /// <returns></returns>
    private GameObject CreateFinger(GameObject parent, Vector3 pos)
    {
        // Loads the finger prefab from Resources on each call and parents it under the given
        // object, so the finger moves and is destroyed with that object unless the caller removes
        // it first; pos is in the parent's local space.
        var UI_FingerObj = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
        UI_FingerObj.transform.parent = parent.transform;
        UI_FingerObj.transform.localScale = Vector3.one;
        UI_FingerObj.transform.localPosition = pos;
        return UI_FingerObj;
    }

    /// <summary>
    /// エリアで進めるフィンガー誘導
    /// </summary>
    private void TutorialMapFinger()
    {
        // Fingers are shown during the quest tutorial, or during the go-to-world tutorial while
        // the newest location, the last entry of m_AreaLocations, is not yet completed.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() ||
            (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial() && !IsLocationCompleted(m_AreaLocations[m_AreaLocations.Count - 1].m_Location.locationId)))
        {
            // 町のチュートリアル未消化なら、場所は指さない。
            if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownTutorial() &&
                (!Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial("town_build_complete")))
            {
                // While the town tutorial is active and the "town_build_complete" flag is not
                // saved, the map shows no location finger at all.
                return;
            }

            // Only the newest location gets the finger; the 5 is passed straight to
            // CreateTutorialFinger along with the map's button container.
            if (m_AreaLocations.Count > 0)
            {
                // 新規場所には場所フィンガー表示
                m_AreaLocations[m_AreaLocations.Count - 1].CreateTutorialFinger(m_MapInfo.m_Buttons, 5);
            }
        }
    }

    /// <summary>
    /// ロケーションで進めるフィンガー誘導
    /// </summary>
    private void TutorialLocationFinger()
    {
        // Same gate as TutorialMapFinger; the PvP finger call at the end of this method runs
        // whether or not this gate passes.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial() ||
            (Singleton<GlobalDataManager>.I.m_Tutorial.IsGoToWorldTutorial() && !IsLocationCompleted(m_AreaLocations[m_AreaLocations.Count - 1].m_Location.locationId)))
        {
            // フィンガー処理
            if (m_FingerObjLocation != null)
            {
                // Removing the previous finger first keeps at most one location finger alive when
                // this is called again after the quest list is rebuilt.
                Destroy(m_FingerObjLocation);
                m_FingerObjLocation = null;
            }
            // With an empty quest list there is nothing to point at, so the location panel is left
            // without a finger.
            if (m_LocationInfo.m_QuestListItems.Count > 0)
            {
                // 前の場所を選択中はもどるボタンにフィンガーを表示
                if (m_CurrentLocationNo == m_AreaLocations.Count - 1)
                {
                    // On the newest location the player is guided to its first quest; on any older
                    // location the finger points at the back button so they return toward the
                    // newest one.
                    m_FingerObjLocation = CreateFinger(m_LocationInfo.m_QuestListItems[0].gameObject);
                }
                else
                {
                    m_FingerObjLocation = CreateFinger(m_LocationInfo.m_BtnBack.gameObject);
                }
            }
        }

        // PVPチュートリアルフィンガー
        TutorialPvpLocationFinger();
    }

    /// <summary>
    /// PvPチュートリアルフィンガー表示
    /// </summary>
    public void TutorialPvpLocationFinger()
    {
        // Collects the quests whose locationId equals the globally current location, keeping their
        // order in m_Quests, so index 0 is the first such quest.
        var questDataList = m_LocationInfo.m_Quests
           .Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId)
           .ToList();
        // The finger appears only when that first quest has id 31, its beforeRead value is 0, and
        // the last chosen difficulty is Normal; all three must hold.
        if (questDataList.Count > 0 && questDataList[0].questId == 31
            && questDataList[0].beforeRead == 0 && Singleton<GlobalDataManager>.I.m_CommonSaveData.LastQuestDifficulty == AreaModel.Param.Difficulty.Normal)
        {
            // フィンガー処理
            CreatePvpTutoFinger(m_LocationInfo.m_QuestListItems[0].gameObject);
        }
    }

    /// <summary>
    /// フレンド選択時に進めるフィンガー誘導
    /// </summary>
    private void TutorialFriendFinger()
    {
        // Friend selection fingers are limited to the quest tutorial, and any earlier friend
        // finger is destroyed before a new one is made.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial())
        {
            // フィンガー処理
            if (m_FingerObjFriend != null)
            {
                Destroy(m_FingerObjFriend);
                m_FingerObjFriend = null;
            }
            // An empty friend list leaves no finger. Otherwise the first friend is pointed at,
            // shifted 50 units right in local space, when the player is on the newest location and
            // the current quest is the first quest of the current location; in any other case the
            // back button gets the finger.
            if (m_FriendInfo.m_FriendListItems.Count > 0)
            {
                var questDataList = m_LocationInfo.m_Quests.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId).ToList();
                // 前の場所を選択中はもどるボタンにフィンガーを表示
                if (m_CurrentLocationNo == m_AreaLocations.Count - 1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == questDataList[0].questId)
                {
                    // ヘルプチャラ変更時のフィンガー位置修正
                    m_FingerObjFriend = CreateFinger(m_FriendInfo.m_FriendListItems[0].gameObject, new Vector3(50, 0, 0));
                }
                else
                {
                    m_FingerObjFriend = CreateFinger(m_FriendInfo.m_BtnBack.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// デッキ編成時に進めるフィンガー誘導
    /// </summary>
    private void TutorialDeckFinger()
    {
        // Like the friend step, only the quest tutorial shows a deck finger, and any earlier one
        // is destroyed before a new one is made.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsQuestTutorial())
        {
            // フィンガー処理
            if (m_FingerObjDeck != null)
            {
                Destroy(m_FingerObjDeck);
                m_FingerObjDeck = null;
            }
            var questDataList = m_LocationInfo.m_Quests.Where(q => q.locationId == Singleton<GlobalDataManager>.I.m_CurrentLocation.locationId).ToList();
            // クエストに行く前はOKボタン押してねの誘導
            if (m_CurrentLocationNo == m_AreaLocations.Count - 1 && Singleton<GlobalDataManager>.I.m_CurrentQuest.questId == questDataList[0].questId)
            {
                // For the newest location's first quest the finger points at OK to start it;
                // otherwise it points at the back button.
                m_FingerObjDeck = CreateFinger(m_DeckInfo.m_ButtonOK.gameObject);
            }
            else
            {
                m_FingerObjDeck = CreateFinger(m_DeckInfo.m_BtnBack.gameObject);
            }
        }
    }

    /// <summary>
    /// エリアエキストラメニュー表記切替時に使う。割愛
    /// </summary>
    /// <param name="difficult"></param>
    private void ChangeLocationDifficult(Difficult difficult)
    {
    }

    /// <summary>
    /// UI_SimpleTalkの作成
    /// </summary>
    /// <param name="parent"></param>
    /// <returns></returns>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
    {
        // Only one non-static talk is kept in m_SimpleTalk, so any earlier one is destroyed before
        // the new instance replaces it.
        DestroySimpleTalk();

        var ui_simpletalk = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        ui_simpletalk.transform.parent = parent.transform;
        ui_simpletalk.transform.localScale = Vector3.one;

        // The returned talk is not opened here; the caller fills in its pages and opens it.
        m_SimpleTalk = ui_simpletalk.GetComponent<UI_SimpleTalk>();
        return m_SimpleTalk;
    }

    /// <summary>
    /// UI_SimpleTalkの作成
    /// </summary>
    /// <param name="content"></param>
    /// <param name="shift"></param>
    /// <returns></returns>
    public static UI_SimpleTalk CreatePvpSimpleTalk(string content, float shift = 0f)
    {
        // Static, and shares m_PvpSimpleTalk with CreateExtraMenuSimpleTalk, so opening either one
        // destroys whichever of the two is still on screen.
        if (m_PvpSimpleTalk != null)
        {
            Destroy(m_PvpSimpleTalk.gameObject);
            m_PvpSimpleTalk = null;
        }
        var ui_simpletalk = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        // Parented to the system GUI layer instead of this screen, which lets the static method
        // work without a UI_Area instance.
        ui_simpletalk.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        ui_simpletalk.transform.localScale = Vector3.one;
        // shift moves the popup vertically from the parent's origin; the default 0 leaves it
        // there.
        ui_simpletalk.transform.localPosition = new Vector3(0f, shift, 0f);

        // Builds a single-page talk that shows content with a fixed character id.
        UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
        UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
        pageInfo.m_Body = content;
        pageInfo.SetCharacter(50100010);
        openInfo.m_PageInfos.Add(pageInfo);

        m_PvpSimpleTalk = ui_simpletalk.GetComponent<UI_SimpleTalk>();
        // Closing the talk destroys its GameObject through the static field.
        m_PvpSimpleTalk.Open(openInfo, () => { Destroy(m_PvpSimpleTalk.gameObject); });
        return m_PvpSimpleTalk;
    }

    /// <summary>
    /// エキストラメニュー表記切替時に使う。割愛
    /// </summary>
    /// <param name="content"></param>
    /// <returns></returns>
    public static UI_SimpleTalk CreateExtraMenuSimpleTalk(string content)
    {
        // Same replacement rule as CreatePvpSimpleTalk, but the popup keeps the prefab's own
        // position and its single page shows the Helena NPC character.
        if (m_PvpSimpleTalk != null)
        {
            Destroy(m_PvpSimpleTalk.gameObject);
            m_PvpSimpleTalk = null;
        }
        var ui_simpletalk = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
        ui_simpletalk.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        ui_simpletalk.transform.localScale = Vector3.one;

        UI_SimpleTalk.OpenInfo openInfo = new UI_SimpleTalk.OpenInfo();
        UI_SimpleTalk.PageInfo pageInfo = new UI_SimpleTalk.PageInfo();
        pageInfo.m_Body = content;
        pageInfo.SetCharacter(CardModel.Param.NPCIndex.Helena);
        openInfo.m_PageInfos.Add(pageInfo);

        m_PvpSimpleTalk = ui_simpletalk.GetComponent<UI_SimpleTalk>();
        m_PvpSimpleTalk.Open(openInfo, () => { Destroy(m_PvpSimpleTalk.gameObject); });
        return m_PvpSimpleTalk;
    }
    /// <summary>
    /// UI_SimpleTalkのDestory
    /// </summary>
    private void DestroySimpleTalk()
    {
        // Does nothing when no talk exists; clearing the field lets later null checks see the
        // removal.
        if (m_SimpleTalk != null)
        {
            Destroy(m_SimpleTalk.gameObject);
            m_SimpleTalk = null;
        }
    }

    /// <summary>
    /// エキストラ系
    /// </summary>
    /// <param name="modeIndex"></param>
    protected int ChangeQuestViewMode(int modeIndex)
    {
         // The index is folded with % 2, so 0, 2 and 4 give mode 0 and 1 and 3 give mode 1; in C#
         // a negative index keeps its sign, so -1 gives -1.
         UI_QuestListItem.ViewMode listItemMode = (UI_QuestListItem.ViewMode)(modeIndex % 2);

        foreach (var item in m_LocationInfo.m_QuestListItems)
        {
            item.ChangeViewMode(listItemMode);
        }
        // Returns the folded mode so the caller can store the value actually applied to the list
        // items.
        return (int)listItemMode;
    }
    /// <summary>
    /// ピンチイベント受け取ったら
    /// </summary>
    /// <param name="info"></param>
    protected void OnPinch(PinchInfo info)
    {
        // A positive magnitude beyond the threshold zooms out and a negative one beyond it zooms
        // in; with a threshold of 10, 15 zooms out, -15 zooms in, and anything from -10 to 10 does
        // nothing.
        float pinchValue = info.magnitude;
        if (pinchValue > m_MapInfo.m_PinchThreshold) 
        {
            MapOutAnimation();
        }
        else if (pinchValue < -m_MapInfo.m_PinchThreshold) 
        {
            MapInAnimation();
        }
    }


    /// <summary>
    /// MapInAnimationFirstの前に加工
    /// </summary>
    private void SetupMapInAnimationFirst()
    {
        // 最初はアニメーションする
        m_doesNeedMapInAnimation = true;

        //--並行図法の時の3DObjectCameraの初期位置を遠目にする--
        var localpos = m_MapInfo.m_3DCamera.transform.localPosition;
        // Starts the camera 1000 units back with no rotation and the horizon raised to 128, a far
        // pose that MapInAnimationFirst then tweens from.
        Vector3 _cameraPos = new Vector3(localpos.x, 0f, -1000);
        Quaternion _cameraRot = Quaternion.Euler(Vector3.zero);
        var localholizon = m_MapInfo.m_Holizon.transform.localPosition;
        Vector3 _holizonPos = new Vector3(localholizon.x, 128, m_MapInfo.m_Holizon.transform.localPosition.z);

        m_MapInfo.m_3DCamera.transform.localPosition = _cameraPos;
        m_MapInfo.m_3DCamera.transform.localRotation = _cameraRot;
        m_MapInfo.m_Holizon.transform.localPosition = _holizonPos;
    }

    /// <summary>
    /// マップのカメライン初回アニメーションを開始
    /// </summary>
    private void MapInAnimationFirst(float sec = 3f, float delay = 0f, Action onComplete = null)
    {
        // 既にアニメーションをしているかどうか
        if (!m_doesNeedMapInAnimation)
        {
            // After the first run this still calls onComplete right away, so callers can chain on
            // it whether or not the animation plays.
            if (onComplete != null) { onComplete(); }
            return;
        }
        // Cleared before starting so a repeat call never replays the intro.
        m_doesNeedMapInAnimation = false;

        // The intro uses a 3-second ease-in-out by default instead of the 1-second linear zoom
        // used by pinching.
        MapInAnimation(sec, delay, iTween.EaseType.easeInOutSine, onComplete);
    }

    /// <summary>
    /// マップのカメラインアニメーションを開始
    /// </summary>
    private void MapInAnimation(float sec = 1f, float delay = 0f, iTween.EaseType easetype = iTween.EaseType.linear, Action onComplete = null)
    {
        // カメラの位置調整中
        if (!m_hasCompletedZoom)
        {
            // While a zoom tween is still running the request is dropped entirely, including its
            // onComplete.
            return;
        }
        // Cleared here and set back only by the camera move tween's oncomplete, so the end of that
        // move marks the end of the zoom.
        m_hasCompletedZoom = false;

        // 移動終了時の処理
        Action _onComplete = () =>
        {
            if (onComplete != null)
            {
                onComplete();
            }
            m_hasCompletedZoom = true;
        };
        
        // ワールドマップだったら↓
        int y_defaultCameraPos = -450;   // 視点が近い時のYカメラ位置
        int z_defaultCameraPos = -400;   // 視点が近い時のZカメラ位置
        int x_defaultCameraRot = -45;    // 視点が近い時のXカメラ回転
        // 地方マップだったら↓
        int y_specifyCameraPos = -250;   // 視点が近い時のYカメラ位置
        int z_specifyCameraPos = -520;   // 視点が近い時のZカメラ位置
        int x_specifyCameraRot = 340;    // 視点が近い時のXカメラ回転

        // Near-view defaults differ for the world map and for a specific area map; for example the
        // world map uses y -450, z -400 and a -45 degree X tilt.
        bool IsSpecifyArea = m_MapInfo.IsSpecifyArea;
        float _X_place = 0; // 場所の値だからマップ位置を直接考慮しない
        float _Y_place = !IsSpecifyArea ? y_defaultCameraPos : y_specifyCameraPos;
        float _Z_place = !IsSpecifyArea ? z_defaultCameraPos : z_specifyCameraPos;

        // カメラ回転
        float _R_X = !IsSpecifyArea ? x_defaultCameraRot : x_specifyCameraRot;
        float _R_Y = 0;
        float _R_Z = 0;

        // 外部データを参照して角度調整する
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle != null)
        {
            // When the current area has cameraAngle data, its nearCamera position and rotation
            // replace every default, including the X position that is otherwise 0.
            var near3DRawCamera = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.nearCamera;
            Vector3 _nearCameraPos = near3DRawCamera.pos;
            Vector3 _nearCameraRot = near3DRawCamera.rot;
            _X_place = _nearCameraPos.x;
            _Y_place = _nearCameraPos.y;
            _Z_place = _nearCameraPos.z;
            _R_X = _nearCameraRot.x;
            _R_Y = _nearCameraRot.y;
            _R_Z = _nearCameraRot.z;
        }

        // Position, rotation and horizon tweens share the same delay, duration and ease, so they
        // start and end together.
        iTween.MoveTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash
        (
            "x", _X_place, "y", _Y_place, "z", _Z_place,
            "islocal", true,
            "easetype", easetype,
            "delay", delay,
            "time", sec,
            "oncomplete", _onComplete
        ));

        // onupdate names a method called on this GameObject at every step, so the sunlight follows
        // the tilt while the rotation is under way.
        iTween.RotateTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash
        (
            "x", _R_X, "y", _R_Y, "z", _R_Z,
            "islocal", true,
            "easetype", easetype,
            "delay", delay,
            "time", sec,
            "onupdate", "OnUpdateCameraMove",
            "onupdatetarget", this.gameObject
        ));

        // Zooming in lowers the horizon to y 0; MapOutAnimation raises it to 256.
        iTween.MoveTo(m_MapInfo.m_Holizon.gameObject, iTween.Hash
        (
            "y", 0,
            "islocal", true,
            "easetype", easetype,
            "delay", delay,
            "time", sec

        ));
    }


    /// <summary>
    /// マップのカメラアウトアニメーションを開始
    /// </summary>
    private void MapOutAnimation(float sec = 1f, float delay = 0f, iTween.EaseType easetype = iTween.EaseType.linear)
    {
        // カメラの位置調整中
        if (!m_hasCompletedZoom)
        {
            return;
        }
        // Same guard as MapInAnimation; out and in zooms share m_hasCompletedZoom, so they cannot
        // overlap.
        m_hasCompletedZoom = false;

        // 移動終了時の処理
        Action _onComplete = () =>
        {
            m_hasCompletedZoom = true;
        };

        float _X = 0;
        float _Y = 0;
        // The far default looks straight on from 800 units back with no rotation; area cameraAngle
        // data replaces it with distantCamera.
        float _Z = -800;

        float _R_X = 0;
        float _R_Y = 0;
        float _R_Z = 0;

        // 外部データを参照して角度調整する
        if (Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle != null)
        {
            var far3DRawCamera = Singleton<GlobalDataManager>.I.m_CurrentArea.cameraAngle.distantCamera;
            Vector3 _farCameraPos = far3DRawCamera.pos;
            Vector3 _farCameraRot = far3DRawCamera.rot;
            _X = _farCameraPos.x;
            _Y = _farCameraPos.y;
            _Z = _farCameraPos.z;
            _R_X = _farCameraRot.x;
            _R_Y = _farCameraRot.y;
            _R_Z = _farCameraRot.z;
        }

        iTween.MoveTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash
        (
            "x", _X, "y", _Y, "z", _Z,
            "islocal", true,
            "easetype", easetype,
            "delay", delay,
            "time", sec,
            "oncomplete", _onComplete
        ));

        iTween.RotateTo(m_MapInfo.m_3DCamera.gameObject, iTween.Hash
        (
            "x", _R_X, "y", _R_Y, "z", _R_Z,
            "islocal", true,
            "easetype", easetype,
            "delay", delay,
            "time", sec,
            "onupdate", "OnUpdateCameraMove",
            "onupdatetarget", this.gameObject
        ));

        iTween.MoveTo(m_MapInfo.m_Holizon.gameObject, iTween.Hash
        (
            "y", 256,
            "islocal", true,
            "easetype", easetype,
            "delay", delay,
            "time", sec

        ));
    }


    /// <summary>
    /// ロケーションのテクスチャ読み込みを待つコルーチン。コールバック付き
    /// </summary>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    public IEnumerator WaitLocationTextureLoad(Action onComplete)
    {
        // Polls at the end of each frame until the location texture has been assigned, then calls
        // onComplete once; it keeps waiting as long as the texture stays null.
        while (m_LocationInfo.m_TextureImage.mainTexture == null)
        {
            yield return new WaitForEndOfFrame();
        }
        onComplete();
    }

    /// <summary>
    /// 三角形モーフが描画されたのを待つコールチン
    /// </summary>
    /// <param name="onComplete"></param>
    /// <returns></returns>
    protected IEnumerator WaitOneFrame(Action onComplete)
    {
        // Yields until the end of the current frame so onComplete runs after that frame has been
        // drawn.
        yield return new WaitForEndOfFrame();
        onComplete();
    }

    /// <summary>
    /// 現在位置にカメラを移動させる
    /// </summary>
    private void MoveCameraToCurrentLocation(Action onComplete)
    {
        // Scrolls the map root opposite to the location: the target is -(pos - m_Ofs), so a
        // location at (300, 100, 0) with m_Ofs (100, 0, 0) moves the root to (-200, -100, 0).
        StartCoroutine(
            MoveCameraToPosition(m_AreaLocations[m_CurrentLocationNo].transform.localPosition, onComplete)
            );
    }

    /// <summary>
    /// インタフェースマップの座標を指定秒かけて移動させる
    /// </summary>
    /// <param name="pos"></param>
    private IEnumerator MoveCameraToPosition(Vector3 pos, Action onComplete = null)
    {
        // Ofsは初期値として引いておかなくてはならない
        Vector3 tpos = (pos - m_Ofs) * -1;
        // 指定のポジションへカメラを移動させる（補正込み）
        iTween.MoveTo(m_MapInfo.m_3DRoot.gameObject, iTween.Hash("position", tpos, "islocal", true,
            "time", m_CameraTime, "delay", m_CameraDelay,
            "onupdate", (Action<float>)((rate) =>
            {
                // Each step sets the clip offset to the negated root position so the clipped view
                // stays aligned with the moving content.
                m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
            }),
            "oncomplete", (Action)(() =>
            {
                // Set once more at the end so the final offset matches the resting position.
                m_MapInfo.m_3DRoot.clipOffset = -m_MapInfo.m_3DRoot.transform.localPosition;
            })));
        // onComplete fires after a fixed wait of m_CameraTime plus m_CameraDelay, not from the
        // tween's own completion.
        yield return new WaitForSeconds(m_CameraTime + m_CameraDelay);
        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// カメラの移動イベントを受け取って画像側で補正するやつ
    /// </summary>
    private void OnUpdateCameraMove()
    {
        // Without a sunlight object there is nothing to fade.
        if (m_Sunlight == null)
        {
            return;
        }

        // DeltaAngle maps the euler X angle into -180..180 so tilts below horizontal count as
        // negative: 340 becomes -20.
        float angle = Mathf.DeltaAngle(0F, m_MapInfo.m_3DCamera.transform.localRotation.eulerAngles.x);
        // Alpha grows with the tilt and reaches 1 at 45 degrees either way: -20 gives about 0.44,
        // 315 gives 1, and tilts past 45 give values above 1.
        m_Sunlight.GetComponent<Sunlight>().alpha = Mathf.Abs(angle) / 45.0f;
    }

    /// <summary>
    /// 場所までのパスを取得する
    /// </summary>
    /// <param name="startNo"></param>
    /// <param name="endNo"></param>
    private IList GetLocationPath(int startNo, int endNo)
    {
        // Two chains are built by following prevLocationId back from each end: SN starts at
        // startNo and NES at endNo.
        List<int> SNsideLocationNoList = new List<int>();
        List<int> NESsideLocationNoList = new List<int>();
        Dictionary<int, int> idToIndexDic = new Dictionary<int, int>();

        // 高速化のためにロケーションIDとUIリスト番号を混同するのを減らす
        foreach (var item in m_AreaLocations
            .Select((v, i) => new { v, i }))
        {
            if (item.v.m_Location == null)
            {
                continue;
            }
            // Maps locationId to index in m_AreaLocations, skipping entries without a location;
            // ids must be unique because Dictionary.Add throws on a duplicate key.
            idToIndexDic.Add(item.v.m_Location.locationId, item.i);
        }

        // Pに向かう為の列挙分岐
        {
            int scanID = startNo;
            // Each chain holds at most startNo + 1 entries, which bounds the walk even if the
            // links form a loop; it stops early at an entry without a location or one whose
            // prevLocationId is not on this map.
            for (int i = 0; i <= startNo; i++)
            {
                SNsideLocationNoList.Add(scanID);

                if (m_AreaLocations[scanID].m_Location == null)
                {
                    break;
                }

                int prevLocaionId = m_AreaLocations[scanID].m_Location.prevLocationId;
                if (idToIndexDic.ContainsKey(prevLocaionId))
                {
                    scanID = idToIndexDic[prevLocaionId];
                }
                else
                {
                    break;
                }
            }
        }
        // Nに向かう為の列挙分岐
        {
            // Same walk from endNo, capped at endNo + 1 entries.
            int scanID = endNo;
            for (int i = 0; i <= endNo; i++)
            {
                NESsideLocationNoList.Add(scanID);

                if (m_AreaLocations[scanID].m_Location == null)
                {
                    break;
                }

                int prevLocaionId = m_AreaLocations[scanID].m_Location.prevLocationId;
                if (idToIndexDic.ContainsKey(prevLocaionId))
                {
                    scanID = idToIndexDic[prevLocaionId];
                }
                else
                {
                    break;
                }
            }
        }

        // Nサイドの逆をむく
        NESsideLocationNoList.Reverse();

        // Once reversed, NES runs from the far end of its chain toward endNo. These defaults take
        // the whole start chain and the whole end chain when the two never meet.
        int startScanIndex = 0;
        int startIndexResult = SNsideLocationNoList.Count - 1;
        int endScanIndex = 0;
        int endIndexResult = 0;

        // 自分がまともな共通部分に分岐あるところにいないかもしれないので
        // 必ず合流を探さなくてはならない
        foreach (var SNNo in SNsideLocationNoList)
        {
            // The first start-chain entry that is also in the end chain is the nearest shared
            // branch point; its positions in both lists cut the route there.
            if (NESsideLocationNoList.Contains(SNNo))
            {
                startIndexResult = SNsideLocationNoList.IndexOf(SNNo);
                endIndexResult = NESsideLocationNoList.IndexOf(SNNo);
                break;
            }
        }

        // Example where 1 leads to 0 and both 2 and 3 lead to 1: start 2 and end 3 give SN [2,1,0]
        // and reversed NES [0,1,3]; meeting at 1 gives [2,1] plus [1,3], and Distinct drops the
        // repeated 1 to return [2,1,3].
        return SNsideLocationNoList.GetRange(startScanIndex, startIndexResult - startScanIndex + 1)
            .Concat(NESsideLocationNoList.GetRange(endIndexResult, NESsideLocationNoList.Count - endIndexResult))
            .Distinct()
            .ToList();
    }

    /// <summary>
    /// 指定のロケーション場所にキャラクターを歩かせる
    /// </summary>
    /// <param name="startNo"></param>
    /// <param name="endNo"></param>
    private void WalkCharacter(int startNo, int endNo)
    {
        // Same start and end means no walk and no change of motion.
        if (startNo == endNo)
        {
            return;
        }
        // The path's nodes are replaced on every walk.
        m_MapInfo.m_TweenPath.nodes = new List<Vector3>();

        //--開幕歩行発生--
        if (startNo < 0)
        {
            // A negative startNo starts the walk at the destination: both nodes are the adjusted
            // endNo position.
            m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
            m_MapInfo.m_TweenPath.nodes.Add(m_AreaLocations[endNo].transform.localPosition + m_MapInfo.m_TestCharaPosAdjust);
        }
        else
        {
            // Otherwise the character passes through every location on the route between the two
            // ends, in order.
            var locationList = GetLocationPath(startNo, endNo);
            foreach (int locationNo in locationList)
            {
                Vector3 pos = m_AreaLocations[locationNo].transform.localPosition;
                // Only the two ends get m_TestCharaPosAdjust; intermediate nodes use the raw
                // location positions.
                if (locationNo == startNo || locationNo == endNo)
                {
                    pos += m_MapInfo.m_TestCharaPosAdjust;
                }

                m_MapInfo.m_TweenPath.nodes.Add(pos);
            }
        }

        // 前回の場所かた今の場所まで計算（回転用の角度を得るため）
        Vector3 oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;

        // 移動開始
        iTween.MoveTo(m_MapInfo.m_CharacterAdjust.gameObject,
            iTween.Hash("path", iTweenPath.GetPath("Path"),
            "speed", m_TestCharaWalkSpeed,
            "islocal", true,
            "movetopath", false,
            "easetype", iTween.EaseType.linear,
            "onstart", (Action)(() =>
            {
                // The walk uses a fixed speed instead of a duration, so longer routes take longer;
                // the run motion starts as the tween begins.
                Motion.CrossFadeRun(m_MapInfo.m_Character.animation,
                    (int)m_MapInfo.m_Character.unit.Card.motionType,
                    m_MapInfo.m_Character.EquipWeapon.type,
                    m_MapInfo.m_Character.jobStyleScene,
                    ref m_MapInfo.m_Character.currentAnimationName);
            }),
            "onupdate", (Action)(() =>
            {
                // The heading comes from the movement since the previous update, tracked in
                // oldPosition.
                var newPos = m_MapInfo.m_CharacterAdjust.transform.localPosition - oldPosition;
                if (newPos.sqrMagnitude <= 0)
                {
                    // 座標が一緒だと atan2がエラずってしまうので回避
                    return;
                }

                // 道なりに回転を補正する
                float lookAtRotation = Mathf.Atan2(newPos.y, newPos.x) * Mathf.Rad2Deg;
                // Atan2 gives the direction of movement in the map plane, and subtracting 90 turns
                // it into a facing: moving along +y gives 90 - 90 = 0, and moving along +x gives 0
                // - 90 = -90.
                float forwardCorrect = lookAtRotation - 90;
                // The facing is combined with the fixed m_CharaSlant tilt about the X axis.
                m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(forwardCorrect, Vector3.down);
                oldPosition = m_MapInfo.m_CharacterAdjust.transform.localPosition;
            }),
            "oncomplete", (Action)(() =>
            {
                // On arrival the character turns to 180 and switches to the idle motion, whichever
                // direction it came from.
                float forwardCorrect = 180;
                m_MapInfo.m_Character.TargetRotate = Quaternion.AngleAxis(m_MapInfo.m_CharaSlant, Vector3.right) * Quaternion.AngleAxis(forwardCorrect, Vector3.down);
                Motion.CrossFadeIdleForInn(0,
                    m_MapInfo.m_Character.animation,
                    (int)m_MapInfo.m_Character.unit.Card.motionType,
                    m_MapInfo.m_Character.EquipWeapon.type,
                    m_MapInfo.m_Character.jobStyleScene,
                    ref m_MapInfo.m_Character.currentAnimationName);
            }))
        );
    }

    /// <summary>
    /// 各リスト項目が中央に表示された際に、プレイヤーデータを更新する
    /// </summary>
    /// <param name="centeredObject"></param>
    private void OnCenterOfChild(GameObject centeredObject)
    {
        // Deck items are named "UI_DeckListItem" followed by their deck number; "UI_DeckListItem2"
        // gives deck 2, and a remainder that is not a number changes nothing.
        if (centeredObject.name.Contains("UI_DeckListItem"))
        {
            string value = centeredObject.name.Replace("UI_DeckListItem", string.Empty);
            int deckNo = 0;
            if (int.TryParse(value, out deckNo))
            {
                // The centred deck becomes the saved selection as well as the panel's current
                // deck.
                Singleton<GlobalDataManager>.I.m_CommonSaveData.deckNo = deckNo;
                m_DeckInfo.m_CurrentDeckNo = deckNo;

                // ページボタン位置揃えの処理
                iTween.StopByName(m_DeckInfo.m_SpriteArrowL.gameObject, "ArrowLAnimation");

                // 最初のページ
                if (deckNo <= 0)
                {
                    // The named looping tween is stopped before deciding, so re-centring never
                    // stacks a second loop; the first deck hides the left arrow.
                    m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(false);
                }
                else
                {
                    m_DeckInfo.m_SpriteArrowL.gameObject.SetActive(true);

                    // The arrow loops from 10 units outward back to its place every 2 seconds.
                    Vector3[] path = { new Vector3(-10, 0), new Vector3(0, 0) };
                    iTween.MoveTo(
                        m_DeckInfo.m_SpriteArrowL.gameObject,
                        iTween.Hash(
                            "name", "ArrowLAnimation",
                            "path", path,
                            "islocal", true,
                            "time", 2.0f,
                            "easetype", iTween.EaseType.linear,
                            "looptype", iTween.LoopType.loop));
                }

                // ページボタン位置揃えの処理
                iTween.StopByName(m_DeckInfo.m_SpriteArrowR.gameObject, "ArrowRAnimation");
                // 最終ページ
                if (deckNo >= m_DeckInfo.m_SpritePageIcons.Count - 1)
                {
                    // The last deck, index m_SpritePageIcons.Count - 1, hides the right arrow;
                    // with 3 icons that is deck 2.
                    m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(false);
                }
                else
                {
                    m_DeckInfo.m_SpriteArrowR.gameObject.SetActive(true);


                    Vector3[] path = { new Vector3(10, 0), new Vector3(0, 0) };
                    iTween.MoveTo(
                        m_DeckInfo.m_SpriteArrowR.gameObject,
                        iTween.Hash(
                            "name", "ArrowRAnimation",
                            "path", path,
                            "islocal", true,
                            "time", 2.0f,
                            "easetype", iTween.EaseType.linear,
                            "looptype", iTween.LoopType.loop));
                }

                // ページ数表示を切り替える
                foreach (var item in m_DeckInfo.m_SpritePageIcons
                    .Select((v, i) => new { v, i }))
                {
                    // Only the icon at the deck's index is lit; with 3 icons and deck 1 they read
                    // off, on, off.
                    item.v.spriteName = (item.i == deckNo) ? "quest_deck_on" : "quest_deck_off";
                }

                //クエスト制限の表示をここで分ける
                m_DeckInfo.SetQuestRestricted(deckNo);
            }
        }
    }

    /// <summary>
    /// ユーザー名再変更を確認させる。
    /// </summary>
    private void InputUserName(UI_Talk talk)
    {
        // A name that has already been changed skips the input and moves the talk to its next
        // page.
        if (Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName)
        {
            talk.Next();
            return;
        }

        if (m_InputUserName != null)
        {
            Destroy(m_InputUserName.gameObject);
            m_InputUserName = null;
        }

        // The input popup sits on the system GUI layer; a leftover one is destroyed first so only
        // one exists.
        var userNameResource = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_InputUserName")) as GameObject;
        userNameResource.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        userNameResource.transform.localScale = Vector3.one;
        userNameResource.transform.position = Vector3.zero;

        m_InputUserName = userNameResource.GetComponent<UI_InputUserName>();
        // Closing destroys the popup and then advances the talk, so the conversation resumes in
        // either branch.
        m_InputUserName.m_OnClose = () =>
        {
            if (m_InputUserName != null)
            {
                Destroy(m_InputUserName.gameObject);
                m_InputUserName = null;
            }
            talk.Next();
        };
    }

    /// <summary>
    /// エリア画面内での仲間ガチャの演出
    /// </summary>
    /// <param name="request"></param>
    private void OpenRewardChara(UI_Talk.OpenRewardCharaRequest request)
    {
        // Builds a unit from the rewarded card alone, with no weapon, for display.
        UnitModel.Param unit = new UnitModel.Param();
        unit.Card = request.card;
        unit.Weapon = null;
        string message = request.message;

        var resource = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_AreaRewardChara")) as GameObject;
        resource.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        resource.transform.localPosition = Vector3.zero;
        resource.transform.localScale = Vector3.one;
        resource.transform.localRotation = Quaternion.identity;

        UI_AreaRewardChara area_rewardChara = resource.GetComponent<UI_AreaRewardChara>();

        var talk = request.talk;
        // Without a talk there is nothing to return to, so the reward screen is not opened.
        if (talk == null)
        {
            return;
        }
        // Hides the talk, background, place display and both menus so the reward screen stands
        // alone.
        talk.gameObject.SetActive(false);
        m_CommonBG.SetActive(false);
        m_PlaceLocation.SetActive(false);
        Singleton<OutGameManager>.I.Menu.CloseTopMenu();
        Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

        // Closing destroys the popup, restores everything hidden above, and advances the talk.
        area_rewardChara.Open(unit, message, () =>
        {
            GameObject.Destroy(resource);
            m_CommonBG.SetActive(true);
            m_PlaceLocation.SetActive(true);
            Singleton<OutGameManager>.I.Menu.OpenTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
            talk.gameObject.SetActive(true);
            talk.Next();
        });
    }
}
