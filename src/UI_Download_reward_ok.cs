/*
 * Shows received rewards in its serialized slots, clearing the slots past the end of the list, and
 * destroys itself when the OK button is pressed.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Download_reward_ok : MonoBehaviour {

	//==============================================================================================
	#region 声明

	[SerializeField] private List<UI_Download_RewardItem> m_lstItem = new List<UI_Download_RewardItem>();		// 奖励物品框
	private List<VipRewardTemplate> m_ListReward = new List<VipRewardTemplate>();								// 物品列表

	#endregion

	//==============================================================================================
	#region 显示
	public void Open(List<VipRewardTemplate> rewards)
	{
		// 列表
		m_ListReward = rewards;

		// 赋值
		for(int i = 0; i < m_lstItem.Count; i++)
		{
			// 数据不存在
			if(i >= rewards.Count)
			{
				// Extra slots are hidden through SetReward(null), and rewards past the last slot
				// are not shown.
				m_lstItem[i].SetReward(null);
			}
			// 存在
			else
			{
				m_lstItem[i].SetReward(rewards[i]);
			}
		}

		return;
	}
	#endregion

	//==============================================================================================
	#region OnButton
	void OnButton(GameObject obj)
	{
		switch(obj.name) {
			case "btn_ok":
				GameObject.Destroy(gameObject);
				break;
		}
	}
	#endregion
}
