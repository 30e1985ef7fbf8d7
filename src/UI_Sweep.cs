/*
 * Displays the player's maximum and remaining auto-battle counts, read from the player status held
 * by GlobalDataManager, and switches to a no-times hint when the remaining count is zero.
 * AppendFeature stores the parent, fills the labels and then shows the panel with a fade. Every
 * frame, LateUpdate compares the cached remaining count with the status, refreshes on any change
 * and raises m_OnRefreshNotifier. When the remaining count reaches zero, every UI_SweepQuest under
 * the stored parent is hidden. CheckTimeAndRefreshIfNeed refetches the user status and quest list
 * once the calendar day changes.
 */
using UnityEngine;
using System.Collections;
using ReprintTables;
using Common.Enum;
using Message;


public class UI_Sweep : FeatureBase {
    public const string UI_PATH = "UI_Sweep";
    public event System.Action m_OnRefreshNotifier;

    #region SERIALIZE_FIELD
    [SerializeField]
    UILabel m_TotalTimes;
    [SerializeField]
    UILabel m_LeftTimes;
    [SerializeField]
    GameObject m_NoTimeHint;
    [SerializeField]
    GameObject m_SweepTimesObj;
    [SerializeField]
    GameObject m_SweepVipTipsObj;
    [SerializeField]
    UILabel m_SweepVipAdd;
    #endregion
    #region PROPERTY
    /// <summary>
    /// The value is read back by parsing the label text, so the label must hold a plain integer or
    /// int.Parse throws.
    /// </summary>
    int TotalTimes {
        get { return int.Parse(m_TotalTimes.text); }
        set { m_TotalTimes.text = value.ToString(); }
    }

    private int _LeftTimes;
    int LeftTimes {
        get { return _LeftTimes; }
        set {
            _LeftTimes = value;
            m_LeftTimes.text = _LeftTimes.ToString();
            // Each assignment re-evaluates the hint, and only a value of zero also hides the quest
            // entries.
            ShowNoSweepTimesHint(value == 0 ? true : false);
            if (value == 0) {
                DisableAllSweepUIWhenExhaust();
            }
        }
    }
    #endregion
    Transform m_Parent;
    #region UNITY_FUNCTION
    void Awake() {
        this.gameObject.SetActive(false);
    }

    void LateUpdate() {
        // RefreshSweepTimes assigns the status value to LeftTimes, so this stays false until the
        // status changes again.
        if (LeftTimes != GlobalDataManager.I.m_Player.status.autoBattleTimes) {
            NotifyRefreshSweepTimes();
        }
    }

    void NotifyRefreshSweepTimes() {
        RefreshSweepTimes();
        if (m_OnRefreshNotifier != null) {
            m_OnRefreshNotifier();
        }
    }
    #endregion

    void ShowSweepUI() {
        this.gameObject.SetActive(true);

        UIRect rect = this.GetComponentInChildren<UIRect>();
        // Without a UIRect child the panel stays active but skips the fade.
        if (rect == null) {            
            return;
        }

        iTween.FadeFrom(this.gameObject, 0, 0.5f);
    }

    void RequestSweepTimes(System.Action onComplete) {
        if (GlobalDataManager.I.m_Player.status.hasExtraAutoBattleTimes) {
            // Nothing shown here resets this color once it is set.
            m_TotalTimes.color = new Color(1f, 0f, 0f, 1f);
        }

        RefreshSweepTimes();
        if (null != onComplete) {
            onComplete();
        }
    }

    void ShowNoSweepTimesHint(bool show) {

            m_SweepTimesObj.SetActive(!show);
            m_NoTimeHint.SetActive(show);
            // The VIP tip appears only when the no-times hint is shown and a next VIP level above
            // zero exists.
            m_SweepVipTipsObj.SetActive(GlobalDataManager.I.m_Player.status.NextAutoBattleTimesVipLevel <= 0 ? false : show);

            if (GlobalDataManager.I.m_Player.status.NextAutoBattleTimesVipLevel > 0) {

                m_SweepVipAdd.text = 
                    string.Format(MessageManager.I.GetMessage(Common_msg.HINT_SWEEP_VIP_ADD),
                    GlobalDataManager.I.m_Player.status.NextAutoBattleTimesVipLevel,
                    GlobalDataManager.I.m_Player.status.NextAutoBattleAddTimes
                    );
            }
    }
    public override void AppendFeature(Transform parent, Hashtable ht = null) {
        m_Parent = parent;
        transform.localPosition = new Vector3(225, 137, 0);
        // ShowSweepUI runs right after the labels are filled, so the panel never appears with
        // stale counts.
        RequestSweepTimes(ShowSweepUI);
        sLastCheckRefreshTime = System.DateTime.Now;
    }

    public void RefreshSweepTimes() {
            TotalTimes = GlobalDataManager.I.m_Player.status.maxAutoBattleTimes;
            LeftTimes = GlobalDataManager.I.m_Player.status.autoBattleTimes;
        }

    /// <summary>
    /// The field is static, so it is shared by all instances, and before any AppendFeature it holds
    /// the default DateTime.
    /// </summary>
    private static System.DateTime sLastCheckRefreshTime;
    public void DisableAllSweepUIWhenExhaust() {
        if (m_Parent != null) {
            // Passing true includes inactive children in the search.
            UI_SweepQuest[] uis = m_Parent.GetComponentsInChildren<UI_SweepQuest>(true);

            int uiCount = uis.Length;
            if (null != uis && uiCount > 0) {
                for (int i = 0; i < uiCount; ++i) {
                    UI_SweepQuest ui = uis[i];
                    if (null != ui) {
                        ui.gameObject.SetActive(false);
                    }
                }
            }
        }
    }



    public void CheckTimeAndRefreshIfNeed(){
		    System.DateTime now = System.DateTime.Now;
            // Only the day of the month is compared, so a check at 23:59 on the 5th and the next
            // at 00:01 on the 6th triggers a refresh.
            if (now.Day != sLastCheckRefreshTime.Day) { 
            Singleton<NetworkManager>.I.Request<CheckRegisterModel>(CheckRegisterModel.URL, (ret) =>
            {
				if(ret.Error != App.Network.Error.NONE){
                	// Whichever dialog button is chosen leads to the fatal scene, and the status
                	// is left unchanged.
                	Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, ret.Error, 
            	    (Dialog.Result sel) => 
                	{
                    	SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                	} );
            	    return;
				}
                // The whole status object is replaced, and the labels are refreshed from it
                // immediately.
                GlobalDataManager.I.m_Player.status = ret.result.userStatus;
				RefreshSweepTimes();
            } );
                int areaId = GlobalDataManager.I.m_CurrentArea.areaId;

                int difficulty = 0;
                // The difficulty stays 0 unless the current area is cleared.
                if (GlobalDataManager.I.m_CurrentArea.AreaStatus == AreaModel.Param.Status.Cleared) {
                    difficulty = GlobalDataManager.I.m_CommonSaveData.lastQuestDifficultyValue;
                }


                QuestListSendParam sendParam = new QuestListSendParam();
                sendParam.wid = GlobalDataManager.I.m_CurrentWorld.worldId;
                sendParam.aid = areaId;
                sendParam.hard = difficulty;

                Singleton<NetworkManager>.I.Request<QuestListSendParam,QuestListModel>(QuestListModel.URL, sendParam, (r) =>
                {
                    GlobalDataManager.I.questListModelCache[sendParam] = r;
                });
            }
			
			// The timestamp advances even if the requests later fail, because they complete
			// asynchronously, so no retry happens that day.
			sLastCheckRefreshTime = now;
    }

}
