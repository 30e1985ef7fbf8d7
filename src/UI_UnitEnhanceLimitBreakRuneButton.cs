using System;
using UnityEngine;

/// <summary>
/// 限界突破のルーン: one way to break the limit, the rune (item) it takes and how many; a tap hands
/// the button to the limit break detail.
/// </summary>
public class UI_UnitEnhanceLimitBreakRuneButton : MonoBehaviour
{
	public SkillTreeListModel.ExceedCost cost;
	public Action<UI_UnitEnhanceLimitBreakRuneButton> m_OnClick;

	[SerializeField] private UILabel m_LabelName;
	[SerializeField] private UILabel m_LabelNum;
	[SerializeField] private UILabel m_LabelTime;

	public void Setup(SkillTreeListModel.ExceedCost exceedCost)
	{
		cost = exceedCost;
		m_LabelName.text = cost.name;
		m_LabelNum.text = string.Format("{0}/{1}", Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum(cost.iId), cost.num);
		m_LabelTime.text = cost.timeInfo;
	}

	private void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
