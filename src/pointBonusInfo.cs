/*
 * Holds two point-event widgets. UI_PointQuestTimes re-reads the current event location every
 * frame and shows the remaining daily battles, a buy count, or a run-out message. UI_Point_Bonus
 * fills a reward popup for one ranking type from the player's stored rank info and a list of
 * reward tiers. It creates one UI_Point_BonusGroup per tier and stacks each below the previous
 * according to its row count. Closing hides the popup and calls the callback given to Open.
 */
using System;
using System.Collections.Generic;
using Refer;
using UnityEngine;

public class UI_PointQuestTimes : FeatureBase
{
    public static string PATH = "Point/UI_PointQuestTimes";

    [SerializeField]
    public GameObject buyBlock;
    [SerializeField]
    public GameObject timesBlock;
    [SerializeField]
    public UILabel buyLabel;
    [SerializeField]
    public UIButton buyButton;
    [SerializeField]
    public UILabel timesLabel;
    /// <summary>
    /// Drives the buy branch in Update when no daily limit applies.
    /// </summary>
    protected int buytimes;

    /// <summary>
    /// Runs each frame, so the labels follow changes to the location's counters without an explicit
    /// refresh.
    /// </summary>
    public void Update()
    {
        LocationEventModel.Param param = Singleton<GlobalDataManager>.I.m_CurrentLocation as LocationEventModel.Param;
        // A positive daily limit shows what is left: 5 daily with 2 used displays 3.
        if (param.dailyBattleTimes > 0)
        {
            buyBlock.SetActive(false);
            timesBlock.SetActive(true);
            timesLabel.text =
                string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_QUEST_TIMES),
                    param.dailyBattleTimes - param.userUsedBattleTimes);
        }
        else if (buytimes > 0)
        {
            buyBlock.SetActive(true);
            timesBlock.SetActive(false);
            buyLabel.text =
                string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_QUEST_TIMES),
                    buytimes);
        }
        else
        {
            buyBlock.SetActive(false);
            timesBlock.SetActive(true);
            timesLabel.text =
                string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_QUEST_TIMES_OVER));
        }
    }

    public void OnBuy(GameObject obj)
    {
    }
}

public class UI_Point_Bonus : MonoBehaviour
{
    [SerializeField] public UILabel m_LabelName;
    [SerializeField] public UILabel m_LabelDescType;
    [SerializeField] public UILabel m_LabelDescName;
    [SerializeField] public UILabel m_LabelRank;
    [SerializeField] public UILabel m_LabelRankName;

    [SerializeField] public GameObject m_RankDependencyObj;

    [SerializeField] public UILabel m_LabelRankDependencyName;
    [SerializeField] public UILabel m_LabelRankDependency;

    [SerializeField] public UILabel m_LabelRankDetail1;
    [SerializeField] public UILabel m_LabelRankDetail2;

    [SerializeField] public GameObject m_RankGuildPercentObj;
    [SerializeField] public UILabel m_LabelRankGuildPercent;

    [SerializeField] public GameObject m_BonusRoot;

    private RankListType m_Type;
    private List<PointBonusGroupModel> m_BonusModel;
    private SimplePointModel m_PointRankInfo;

    private Action m_OnClose;

    /// <summary>
    /// The player's point infos must hold an entry for type, because it is read with a plain
    /// indexer. An empty bonus list returns after the fields are stored but before any label is
    /// set.
    /// </summary>
    public void Open(List<PointBonusGroupModel> bonusModel, RankListType type, Action onClose)
    {
        m_Type = type;
        m_BonusModel = bonusModel;
        m_OnClose = onClose;
        m_PointRankInfo = Singleton<GlobalDataManager>.I.m_Player.userPointInfos.pointInfos[m_Type];

        if (m_BonusModel.Count <= 0)
        {
            return;
        }

        m_LabelName.text =
            string.Format(
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_BONUS_TITLE),
                UI_Point.GetRankNameByType(type));

        m_LabelDescType.text = UI_Point.GetRankDescByType(type);

        // The date comes from the first tier's datetime, and NORMAL_RUSH uses a different date
        // message from the other types.
        m_LabelDescName.text = string.Format(
            Singleton<MessageManager>.I.GetMessage(type == RankListType.NORMAL_RUSH ? Message.Common_msg.POINT_DATETIME_30 : Message.Common_msg.POINT_DATETIME_31),
            m_BonusModel[0].datetime.date);

        // An unreliable rank is replaced by a hint message instead of the number.
        m_LabelRank.text = m_PointRankInfo.IsRankReliable ? m_PointRankInfo.pointRank.ToString() : Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_HINT_3);

        m_LabelRankDetail1.text = Singleton<MessageManager>.I.GetMessage(
            type == RankListType.NORMAL_RUSH ? Message.Common_msg.POINT_RANK_DETAIL_2 : Message.Common_msg.POINT_RANK_DETAIL_4);

        // NORMAL_RUSH shows a guild bonus percentage and the guild member lead. Other types show
        // the score they rank on and the player's own lead.
        if (type == RankListType.NORMAL_RUSH)
        {
            m_RankDependencyObj.gameObject.SetActive(false);
            m_RankGuildPercentObj.gameObject.SetActive(true);

            // bonusPercent is divided by 100 before display, so 1250 shows as 12.5%.
            m_LabelRankGuildPercent.text = m_PointRankInfo.bonusPercent / 100.0f + "%";
            m_LabelRankName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_RANK_NAME_2);
            m_LabelRankDetail2.text = string.Format(Singleton<MessageManager>.I.GetMessage(type == RankListType.NORMAL_RUSH ? Message.Common_msg.POINT_RANK_DETAIL_3 : Message.Common_msg.POINT_RANK_DETAIL_5),
                m_PointRankInfo.guildMemberLead);
        }
        else
        {
            m_RankDependencyObj.gameObject.SetActive(true);
            m_RankGuildPercentObj.gameObject.SetActive(false);

            m_LabelRankDependencyName.text = UI_Point.GetRankDependencyByType(m_Type);
            // TIME_COST scores are milliseconds formatted as mm'ss"cc, the same way UI_Point_Item
            // does it.
            if (type == RankListType.TIME_COST)
            {
                TimeSpan timeSpan = new TimeSpan(0, 0, 0, 0, m_PointRankInfo.pointNum);
                m_LabelRankDependency.text = timeSpan.Minutes.ToString("00") + "'"
                                             + timeSpan.Seconds.ToString("00") + "\""
                                             + Mathf.FloorToInt(timeSpan.Milliseconds / 10).ToString("00");
            }
            else
            {
                m_LabelRankDependency.text = m_PointRankInfo.pointNum.ToString();
            }

            m_LabelRankName.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_RANK_NAME_1);
            m_LabelRankDetail2.text =
                string.Format(
                    Singleton<MessageManager>.I.GetMessage(type == RankListType.NORMAL_RUSH ? Message.Common_msg.POINT_RANK_DETAIL_3 : Message.Common_msg.POINT_RANK_DETAIL_5),
                    m_PointRankInfo.pointLead);
        }

        SetupBonusGroup();
    }

    private void SetupBonusGroup()
    {
        if (m_BonusModel == null)
        {
            return;
        }

        if (m_BonusModel == null || m_BonusModel.Count <= 0)
        {
            return;
        }

        UI_Point_BonusGroup preGroup = null;
        // The prefab is loaded once and instantiated for each tier in list order.
        UnityEngine.Object prefabGroup = Resources.Load("Resources_CN/UI/Prefabs/Point/UI_Point_BonusGroup");
        foreach (PointBonusGroupModel bonusGroup in m_BonusModel)
        {
            GameObject item = Instantiate(prefabGroup) as GameObject;
            // localScale is reset after reparenting, because assigning parent keeps the world
            // scale.
            item.transform.parent = m_BonusRoot.transform;
            item.transform.localScale = Vector3.one;
            UI_Point_BonusGroup group = item.GetComponent<UI_Point_BonusGroup>();
            group.Open(bonusGroup, m_PointRankInfo);
            // Positioning runs after Open because it reads the previous group's Row, which needs
            // that group's model to be set.
            PositeGroupItem(group, preGroup);
            preGroup = group;
        }
    }

    private void PositeGroupItem(UI_Point_BonusGroup group, UI_Point_BonusGroup preGroup)
    {
        if (preGroup == null)
        {
            group.transform.localPosition = Vector3.zero;
        }
        else
        {
            // Each group starts Row × 140 + 55 below the previous one. A previous group at y 0
            // with 5 rewards (2 rows) puts the next at y -335.
            group.transform.localPosition = preGroup.transform.localPosition +
                                            new Vector3(0, preGroup.Row * -140.0f - 55,
                                                0);
        }
    }

    /// <summary>
    /// Only the Button Close name is handled; other button names do nothing.
    /// </summary>
    private void OnButton(GameObject gObj)
    {
        switch (gObj.name)
        {
            case "Button Close":
                Close();
                break;
        }
    }

    /// <summary>
    /// The popup is hidden before the callback runs, and the callback is optional.
    /// </summary>
    private void Close()
    {
        gameObject.SetActive(false);
        if (m_OnClose != null)
        {
            m_OnClose();
        }
    }
}
