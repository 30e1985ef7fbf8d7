/*
 * Renders one reward tier of a ranking popup. It shows a title for the rank or rank range, a flag
 * when the player's own rank falls inside that tier, and a grid of reward icons four to a row.
 * Open stores the group and the player's rank info, sets the title and flag, then calls
 * SetupBonusTable, which rebuilds the grid from scratch. UI_Point_Bonus reads Row after Open to
 * stack the next group below this one.
 */
using Refer;
using UnityEngine;

public class UI_Point_BonusGroup : MonoBehaviour
{
    public const int COLUMN_NUM = 4;

    [SerializeField]
    private UILabel m_LabelName;
    [SerializeField]
    private UISprite m_SpriteName;
    [SerializeField]
    private GameObject m_Flag;
    [SerializeField]
    private GameObject m_BonusRoot;

    private PointBonusGroupModel m_BonusGroupModel;
    private SimplePointModel m_PointRank;

    /// <summary>
    /// Number of grid rows the rewards fill, rounded up: 5 rewards over 4 columns gives ceil(1.25)
    /// = 2. It reads m_BonusGroupModel, so it only has a value after Open.
    /// </summary>
    public int Row
    {
        get
        {
            return Mathf.CeilToInt(m_BonusGroupModel.rewards.Count / (COLUMN_NUM * 1.0f));
        }
    }

    public void Open(PointBonusGroupModel bonusGroup, SimplePointModel pointRank)
    {
        m_BonusGroupModel = bonusGroup;
        m_PointRank = pointRank;

        m_LabelName.gameObject.SetActive(false);
        m_SpriteName.gameObject.SetActive(false);
        m_Flag.gameObject.SetActive(false);
        // Equal min and max mean a single rank. Ranks 1 to 3 get a dedicated sprite named after
        // the rank number, and any other rank gets a formatted label.
        if (bonusGroup.min == bonusGroup.max)
        {
            if (bonusGroup.min <= 3)
            {
                m_SpriteName.gameObject.SetActive(true);
                m_SpriteName.spriteName = "points_rank_" + bonusGroup.min;
            }
            else
            {
                m_LabelName.gameObject.SetActive(true);
                m_LabelName.text =
                    string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_BONUS_GROUP_TITLE_1),
                        bonusGroup.min);
            }
            // For a single rank the flag shows only when the player's rank matches exactly.
            m_Flag.gameObject.SetActive(m_PointRank.pointRank == bonusGroup.min);
        }
        else
        {
            m_LabelName.gameObject.SetActive(true);
            // A max of zero or below is treated as open-ended: the title takes only min, and the
            // flag tests only pointRank >= min.
            if (bonusGroup.max <= 0)
            {
                m_LabelName.text =
                    string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_BONUS_GROUP_TITLE_3),
                        bonusGroup.min);
                m_Flag.gameObject.SetActive(m_PointRank.pointRank >= bonusGroup.min);
            }
            else
            {
                m_LabelName.text =
                    string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_BONUS_GROUP_TITLE_2),
                        bonusGroup.min,
                        bonusGroup.max);
                // The flag is on when min <= pointRank <= max; for example, min 4 and max 10 light
                // it for ranks 4 through 10.
                m_Flag.gameObject.SetActive(m_PointRank.pointRank >= bonusGroup.min &&
                                            !(m_PointRank.pointRank > bonusGroup.max));
            }
        }

        SetupBonusTable();
    }

    private void SetupBonusTable()
    {
        // Existing cells are destroyed first so that reopening the group does not stack a second
        // grid on top of the old one.
        foreach (Transform child in m_BonusRoot.transform)
        {
            Destroy(child.gameObject);
        }

        if (m_BonusGroupModel == null)
        {
            return;
        }

        if (m_BonusGroupModel.rewards == null || m_BonusGroupModel.rewards.Count <= 0)
        {
            return;
        }

        // The grid is padded to full rows: 5 rewards give 2 rows and 8 cells, and the last 3 cells
        // are opened empty.
        int row = Mathf.CeilToInt(m_BonusGroupModel.rewards.Count / (COLUMN_NUM * 1.0f));
        int totalNum = row * COLUMN_NUM;

        for (int num = 0; num < totalNum; num++)
        {
            UI_VipIcon bonusItem = CNFeatureManager.I.AppendUI<UI_VipIcon>("UI_VipIcon", m_BonusRoot.transform);
            Util.SetLayerInChildren(bonusItem.gameObject.transform, "SystemGUI");
            bonusItem.SetBg("vip_privilege_itembg");
            if (num < m_BonusGroupModel.rewards.Count)
            {
                PointBonusItem pItem = m_BonusGroupModel.rewards[num];
                bonusItem.m_UseIconNum = true;
                bonusItem.Open(pItem, true, null, 1.3f);
            }
            else
            {
                // Padding cells have their press scale and colour effects turned off so they do
                // not react like reward icons.
                bonusItem.GetComponent<UIButtonScale>().enabled = false;
                bonusItem.GetComponent<UIButtonColor>().enabled = false;
                bonusItem.OpenEmpty();
            }
            // The cell index maps to column num % 4 and row num / 4, so cell 6 lands at column 2,
            // row 1.
            PositionItem(bonusItem.transform, num % COLUMN_NUM, Mathf.FloorToInt(num / COLUMN_NUM));
        }
    }

    private void PositionItem(Transform item, int x, int y)
    {
        const float ITEM_DISTANCE = 140.0f;

        // Rows go downward in local space, so cell 6 sits at (280, -140). This 140 spacing matches
        // the row height UI_Point_Bonus uses when stacking groups.
        item.localPosition = new Vector3(x * ITEM_DISTANCE, -y * ITEM_DISTANCE, 0);
    }
}
