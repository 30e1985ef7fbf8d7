/*
 * A stage trigger tied to two quest sub-missions, defeating all enemies (id 1) and opening the
 * treasure boxes (id 2); Start sets their flags and IsNeedHint reads them. When a player enters
 * during PLAY while a tracked goal is still open, it notifies StageManager. SetupHintMessage
 * builds a logo under the UI camera, and UpdateHintMessage switches it between the enemy, box and
 * combined variants. Update hides the logo while time is stopped or nothing remains, and leaving
 * the trigger or destroying this object removes the logo.
 */
using System;
using UnityEngine;

public class TouchHintBox : StageEvent
{
    /// <summary>
    /// CreateSaveData copies this value into the save data; it is -1 by default.
    /// </summary>
    public int boxId = -1;
    private GameObject logoHint;
    
    //提示ボックスの観察タイプ
    public enum HINT_TYPE
    {
        None = 0,    //全部クリア済み
        Enemy = 1,     //未撃破のエネミーしか存在しない
        TreasureBox = 2, //未取得の宝箱しか存在しない
        All = 3,     //未撃破のエネミーも未取得の宝箱も存在する
    }
    /// <summary>
    /// The type the logo last showed; Update compares it with the current type to decide whether to
    /// rebuild the logo.
    /// </summary>
    private HINT_TYPE lastHintType = HINT_TYPE.None;

    // MISSION #1 == 全滅させろ
    private bool sbHasCondition1;

    // MISSION #2 == 宝箱を開けろ
    private bool sbHasCondition2;

    /// <summary>
    /// Extends the base save data with the box id.
    /// </summary>
    [Serializable]
    public class SaveData : StageEvent.SaveData
    {
        public int boxId = -1;
    }



    /// <summary>
    /// SetParam(this) fills the base fields first, then boxId is added.
    /// </summary>
    public SaveData CreateSaveData()
    {
        SaveData retsbData = new SaveData();
        retsbData.SetParam(this);
        retsbData.boxId = boxId;
        return retsbData;
    }

    //UIの案内プレハブを読む
    //世界の座標ではなく、Cameraの座標です
    public void SetupHintMessage()
    {
        // Builds the logo at most once while it lives, and only when InGameManager exists; a
        // second call while a logo exists does nothing.
        if (logoHint == null && Singleton<InGameManager>.IsValid())
        {
            logoHint = Instantiate(Resources.Load("Resources_CN/Logo/Prefabs/logo_stagehint")) as GameObject;
            logoHint.transform.parent = Singleton<UIManager>.I.UICamera.transform;
            logoHint.transform.localPosition = new Vector3(0f, 0f, -1f);
            logoHint.transform.localRotation = Quaternion.identity;
            // The local scale is 1 divided by the UI root's x scale, so a root x scale of 0.5
            // gives a scale of 2 on every axis.
            logoHint.transform.localScale = (Vector3.one * (1f / Singleton<UIManager>.I.UIRoot.transform.localScale.x));

            //ロゴの内容を更新
            UpdateHintMessage();
        }
    }

    /// <summary>
    /// Requires logoHint to be set and its three named children to exist, because it dereferences
    /// them without checks; it shows exactly one child and restarts that child's fade.
    /// </summary>
    public void UpdateHintMessage()
    {
        HINT_TYPE hintType = IsNeedHint();
        Transform ObjTmp = logoHint.transform.FindChild("logo_stagenotclear");
        Transform ObjTmpB = logoHint.transform.FindChild("boxnotclear");
        Transform ObjTmpE = logoHint.transform.FindChild("enemynotclear");

        Transform ObjParent = null;
        if (hintType == HINT_TYPE.All)
        {
            ObjParent = ObjTmp;
            ObjTmp.gameObject.SetActive(true);
            ObjTmpB.gameObject.SetActive(false);
            ObjTmpE.gameObject.SetActive(false);
        }
        else if (hintType == HINT_TYPE.Enemy)
        {
            ObjParent = ObjTmpE;
            ObjTmp.gameObject.SetActive(false);
            ObjTmpB.gameObject.SetActive(false);
            ObjTmpE.gameObject.SetActive(true);
        }
        else
        {
            // TreasureBox and None both land here, so a call made while the type is None shows the
            // box variant.
            ObjParent = ObjTmpB;
            ObjTmp.gameObject.SetActive(false);
            ObjTmpB.gameObject.SetActive(true);
            ObjTmpE.gameObject.SetActive(false);
        }

        //現在の表示タイプを更新する
        lastHintType = hintType;

        // The fade restarts on the chosen child on every call, with the three arguments passed
        // straight to setFadeArgs.
        AlphaFade Alpha = ObjParent.GetComponent<AlphaFade>();
        Alpha.setFadeArgs(12.0f, 1.4f, 12.0f);
        Alpha.Show();
    }

    protected void OnTriggerExit(Collider collider)
    {
        // Exits are ignored unless the stage state machine is in PLAY.
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.STAGE_MODE.PLAY)
            return;

        //PlayerタグかどうかはTagではなくレイヤーで比較する
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Objects without a StageObject, and mirror or puppet copies, leave the logo in place.
            StageObject stageObject = collider.gameObject.GetComponent<StageObject>();
            if (stageObject == null)
                return;
            //人形鏡内では処理を行わない
            if (stageObject.IsMirror || stageObject.IsPuppet)
                return;
            // Leaving the trigger destroys the logo; a later SetupHintMessage call builds a new
            // one.
            CleanLogo();
        }
    }

    protected override void OnTriggerEnter(Collider collider)
    {
        if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.STAGE_MODE.PLAY)
            return;

        //PlayerタグかどうかはTagではなくレイヤーで比較する
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            StageObject stageObject = collider.gameObject.GetComponent<StageObject>();
            if (stageObject == null)
                return;
            // The cast gives null for a StageObject that is not a Player, so only players are
            // checked for a disabled controller.
            Player p = stageObject as Player;

            // プレイヤーが無効(playerが消えていく演出中)
            if (p != null && !p.controller.enabled)
                return;

            //人形鏡内では処理を行わない
            if (stageObject.IsMirror || stageObject.IsPuppet)
                return;

            //現在の未クリア条件に応じて、ロゴを変更する
            if (IsNeedHint() != HINT_TYPE.None)
            {
                // StageManager is notified only while a tracked goal remains open; the door rule
                // in IsNeedHint can suppress this too.
                Singleton<StageManager>.I.OnTouchHintBox(this);
            }
        }
    }

    //現在のクリアタイプを判定する
    public HINT_TYPE IsNeedHint()
    {
        // Without a current stage there is nothing to count, so the result is None.
        if (Singleton<StageManager>.I.CurrentStage == null)
        {
            return HINT_TYPE.None;
        }
        //宝箱
        HINT_TYPE needTreasureBox = HINT_TYPE.None;
        //敵
        HINT_TYPE needEnemy = HINT_TYPE.None;
        //ロゴの観察タイプ
        var clearType = HINT_TYPE.None;

        //宝箱を取る
        foreach (var treasureBox in Singleton<StageManager>.I.CurrentStage.treasureBoxs)
        {
            // A single unopened box is enough, and once set the value stays; the box count matters
            // only while the id 2 flag is true.
            if (!treasureBox.isOpened)
            {
                if (sbHasCondition2)
                {
                    needTreasureBox = HINT_TYPE.TreasureBox;
                }
            }
        }

        //生きている敵を取る
        foreach (var enemy in Singleton<StageManager>.I.CurrentStage.enemies)
        {
            // As with the boxes, one living enemy is enough, and only while the id 1 flag is true.
            if (enemy.IsAlive)
            {
                if (sbHasCondition1)
                {
                    needEnemy = HINT_TYPE.Enemy;
                }
            }
        }

        // Both goals open gives All; otherwise whichever one is set wins, so living enemies with
        // every box opened gives Enemy, and neither gives None.
        if (needTreasureBox == HINT_TYPE.TreasureBox && needEnemy == HINT_TYPE.Enemy)
        {
            clearType = HINT_TYPE.All;
        }
        else
        {
            clearType = (needTreasureBox != HINT_TYPE.TreasureBox) ? needEnemy : needTreasureBox;
        }

        //まだ開いていない扉が存在してたら、ヒントを出さない(ドア)
        foreach (StageObject stageObject in Singleton<StageManager>.I.stageObjects)
        {
            if (stageObject is WallDoor)
            {
                InGameManager.Door door = stageObject.baseData as InGameManager.Door;
                // Any WallDoor whose door data is closed with a closeCount above 0 forces None,
                // overriding All, Enemy or TreasureBox.
                if (door != null && !door.isOpen && door.closeCount > 0)
                    clearType = HINT_TYPE.None;
            }
        }

        return clearType;
    }

    protected override void Start()
    {
        base.Start();
        // Both flags start false, so until this runs IsNeedHint returns None; each flag becomes
        // true when the current quest has a sub-mission with that id.
        sbHasCondition1 = (Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions.FindAll(
            delegate(QuestModel.Param.SubMission o)
            {
                return o.id == 1;
            }
        )).Count > 0;

        sbHasCondition2 = (Singleton<GlobalDataManager>.I.m_CurrentQuest.SubMissions.FindAll(
            delegate(QuestModel.Param.SubMission o)
            {
                return o.id == 2;
            }
        )).Count > 0;

        // In co-op, both flags are cleared for the GT coop 4 and 2p modes, and for single 2p when
        // this client is not the room owner, so IsNeedHint then always returns None.
        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
        {
			if (Singleton<CoopManager>.I.IsGTCoop4 || Singleton<CoopManager>.I.IsGTCoop2p)
            {
                sbHasCondition1 = sbHasCondition2 = false;
            }
			else if (Singleton<CoopManager>.I.IsGTSingle2p && !Singleton<CoopManager>.I.IsRoomOwner())
            {
                sbHasCondition1 = sbHasCondition2 = false;
            }
        }
    }

    /// <summary>UIにカメラで表示されるヒントの案内を制御するバー==ロゴ</summary>
    protected override void Update()
    {
        // Per-frame checks run only while a logo exists.
        if (logoHint != null)
        {
            HINT_TYPE hintType = IsNeedHint();

            // The logo is hidden while TimeScale is 0 or nothing remains, but the object itself
            // stays alive.
            bool isActive = (Singleton<TimeManager>.I.TimeScale > 0.0f && hintType != HINT_TYPE.None);
            logoHint.gameObject.SetActive(isActive);

            //ロゴ表示の観察形式が変換され、ロゴの表示を表示してください
            if (lastHintType != hintType && hintType != HINT_TYPE.None)
            {
                // The logo rebuilds only when the type changes to a non-None value, so Enemy to
                // None and back to Enemy just reactivates it without a new fade.
                UpdateHintMessage();
            }
        }
        base.Update();
    }


    //ロゴを削除する
    private void CleanLogo()
    {
        // Does nothing without a logo, so it can run both on exit and on destroy.
        if (logoHint != null)
        {
            Destroy(logoHint.gameObject);
            logoHint = null;
        }
    }


    protected override void OnDestroy()
    {
        // The logo is parented to the UI camera rather than to this object, so it has to be
        // destroyed here or it would outlive the box.
        CleanLogo();
        base.OnDestroy();
    }
}
