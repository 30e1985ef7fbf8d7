using System.Collections;
using UnityEngine;

public partial class UI_VipDetail
{
	/// <summary>
	/// Fills the reward list of a level-up, one hidden row per new power and per reward of each
	/// reached level, then starts the fly-in of the first eight rows; the rest follow as the root
	/// scrolls (OnLvUpMoveComplete).
	/// </summary>
	IEnumerator ShowLvUpItems_Impl(CheckVipModel.Param info)
	{
		m_IsShowLvUpItems = true;
		m_lvupItemFinishCount = 0;
		m_LvUpItemRoot.SetActive(true);
		m_LvUpItemRoot.transform.localPosition = new Vector3(m_LvUpItemRoot.transform.localPosition.x, 14f, 0f);

		foreach (CheckVipModel.Param.VipLvUpPowerDesc power in info.newVipBonus)
		{
			UI_VipLvUpItem item = CNFeatureManager.I.AppendUI<UI_VipLvUpItem>("UI_VipLvUpItem", m_LvUpItemRoot.transform, null);
			item.Open(power);
			item.gameObject.SetActive(false);
			m_LvUpItems.Add(item);
		}
		foreach (CheckVipModel.Param.VipLvUpRewardInfo reward in info.vipRewards)
		{
			foreach (VipRewardTemplate template in reward.rewards)
			{
				UI_VipLvUpItem item = CNFeatureManager.I.AppendUI<UI_VipLvUpItem>("UI_VipLvUpItem", m_LvUpItemRoot.transform, null);
				item.Open(template);
				item.gameObject.SetActive(false);
				m_LvUpItems.Add(item);
			}
		}
		yield return null;

		for (int i = 0; i < m_LvUpItems.Count && i < 8; i++)
		{
			LvUpItemAnim(i);
		}
	}
}
