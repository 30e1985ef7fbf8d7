/*
 * Shows one guild join application as a list row. Open stores the model, writes its creation date
 * as month-day into the date label and fills the member panel from the model's common info. When
 * onButton is given, Open also routes the panel's background button to it with this row. The list
 * reads CurDate and IsShowDate to decide which rows show a date and how far apart they sit.
 */
using System;
using UnityEngine;

public class UI_Guild_ApplicationItem : MonoBehaviour
{
    [SerializeField]
    private UILabel                 m_LabelData;                // 日付ラベル(MM-dd)
    [SerializeField]
    private UI_Guild_MemberItem     m_MemberItem;               // メンバーリストパネル

    public GuildApplicationModel    m_ApplicationModel;         // 申請リスト模型

    private string                  m_Date = string.Empty;      // 現在日付

    public string CurDate { get { return m_Date; } }
    public bool IsShowDate { get { return m_LabelData.gameObject.active; } }
    
    /// <summary>
    /// アイテム描画
    /// </summary>
    /// <param name="data">ユーザーデータモデル</param>
    public void Open(GuildApplicationModel data, bool showDate = true, Action<UI_Guild_ApplicationItem> onButton = null,
        Action onShowUnitDetail = null, Action onShowUnitDetailComplete = null )
    {
        m_ApplicationModel = data;
        // Returns before the date is recomputed, so CurDate keeps whatever value the row had
        // before.
        if (m_ApplicationModel == null) return;

        m_Date = TownManager.GetDateTimeFromString(m_ApplicationModel.createdAt.date).ToString("MM-dd");
        m_LabelData.text = m_Date;
        m_LabelData.gameObject.SetActive(showDate);
        m_MemberItem.CreateApplicationItem(m_ApplicationModel.commonInfo, onShowUnitDetail, onShowUnitDetailComplete );
        // Without onButton, the panel's existing m_OnButtonBG handler is left in place.
        if (onButton != null)
        {
            m_MemberItem.m_OnButtonBG = (friendItem) =>
            {
                onButton(this);
            };
        }
    }

    /// <summary>
    /// 日付表示するかどうかを設定する
    /// </summary>
    /// <param name="enable"></param>
    public void ShowDate(bool enable = true)
    {
        m_LabelData.gameObject.SetActive(enable);
    }

    /// <summary>
    /// 表示状況変更
    /// </summary>
    public void ChangeInfoType()
    {
        m_MemberItem.ChangeInfoType();
    }
}
