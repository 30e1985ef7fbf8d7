/*
 * Extends the guild list entry for the point ranking. After the base Open fills the shared guild
 * fields, it shows the guild's rank and score plus a no-rank or rank-error hint, and hides the
 * inherited join and apply buttons.
 */
using Refer;
using UnityEngine;

public class UI_Point_GuildItem : UI_Guild_Item
{
    [SerializeField] private UI_Rank m_Rank;

    [SerializeField] private UILabel m_PointNum;

    [SerializeField] private GameObject m_Outter;

    [SerializeField] private GameObject m_NoRankHint;

    [SerializeField] private UIDragScrollView m_DragScrollView;
    public UIDragScrollView DragScrollView
    {
        get
        {
            return m_DragScrollView;
        }
    }

    [SerializeField] private GameObject m_RankErrorHint;

    public void Open(GuildInfoModel.Param.MoreInfo guildItem, bool extType = false)
    {
        // Base setup runs first, and everything below overrides what it displays.
        Open(guildItem, null);

        if (m_RankErrorHint != null)
        {
            m_RankErrorHint.SetActive(false);
        }

        // Guilds that have not taken part show the optional no-rank hint instead of a rank.
        if (guildItem.HasParticipateInPointAct)
        {
            m_Rank.gameObject.SetActive(true);
            // extType adds a detail line built from pointRankLead.
            if (extType)
            {
                m_Rank.Open(guildItem.pointRank, true,
                string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.POINT_GUILD_RANK_DETAIL_1), guildItem.pointRankLead));
            }
            else
            {
                m_Rank.Open(guildItem.pointRank);
            }

            if (m_NoRankHint != null)
            {
                m_NoRankHint.SetActive(false);
            }
            // A negative rank swaps the rank widget for the error hint, but only when that hint is
            // assigned; otherwise the rank widget stays visible.
            if (guildItem.pointRank < 0)
            {
                if (m_RankErrorHint != null)
                {
                    m_RankErrorHint.SetActive(true);
                    m_Rank.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            if (m_NoRankHint != null)
            {
                m_NoRankHint.SetActive(true);
            }
            m_Rank.gameObject.SetActive(false);
        }

        m_PointNum.text = guildItem.pointScore.ToString();

        // These buttons are hidden after the base call, so they end up off whatever that call
        // left.
        m_BtnApplied.SetActive(false);
        m_BtnJoin.SetActive(false);
        m_BtnApply.SetActive(false);
    }

    public void EnableOutterLight(bool enable)
    {
        m_Outter.SetActive(enable);
    }
}
