/*
 * Shows a reward preview before a download. Open fills the serialized slots from the reward list.
 * Confirming closes this panel and its UI_DownLoad_All parent, then asks the player to confirm the
 * download size.
 */
using UnityEngine;
using System.Collections.Generic;

public class UI_Download_reward : MonoBehaviour {

	//==============================================================================================
	#region 声明
	private int												m_iAid = 0;											// 资源添加id
	private int												m_iId = 0;											// 物品id

	private UI_DownLoad_All									m_cUIParent = null;									// 父节点

	[SerializeField] private List<UI_Download_RewardItem>	m_lstItem = new List<UI_Download_RewardItem>();		// 奖励物品框
	private List<VipRewardTemplate>							m_ListReward = new List<VipRewardTemplate>();		// 物品列表
	/// <summary>
	/// Size text inserted as given into the confirmation message by BtnDownload.
	/// </summary>
	private string 											m_strSize = string.Empty;							// 大小
	#endregion

	//==============================================================================================
	#region 显示
	public void Open(List<VipRewardTemplate> rewards, int aid, int tmpid, string size, UI_DownLoad_All uiparent = null)
	{
		// 父节点
		m_cUIParent = uiparent;

		m_iId = tmpid;
		m_iAid = aid;

		// 列表
		m_ListReward = rewards;
		m_strSize = size;

		// 赋值
		for(int i = 0; i < m_lstItem.Count; i++)
		{
			// 数据不存在
			if(i >= rewards.Count)
			{
				// Slots beyond the reward count are cleared with null, and rewards beyond the slot
				// count are not shown.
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
				BtnDownload();
				break;

			case "btn_cancel":
				GameObject.Destroy(gameObject);
				break;

		}
	}
	#endregion

	//==============================================================================================
	#region 按钮
	/// <summary>
	/// 下载设置
	/// </summary>
	public void BtnDownload()
	{
		// Destroy takes effect at the end of the frame, so the rest of this method still runs.
		GameObject.Destroy(gameObject);
	
		if(m_cUIParent != null)
		{
			// The parent is null when Open was called without one.
			GameObject.Destroy(m_cUIParent.gameObject);
		}
		m_cUIParent = null;

		// 确定
		string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DL_SURE_DOWNLOAD);
		// m_strSize is used as passed to Open, whereas UI_DownLoad_All builds its size text from
		// bytes.
		msg = string.Format(msg, m_strSize);
		Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.YesNo, msg,
		                                            (sel) => {
													if(sel == Dialog.Result.Yes) {
													}
												}, false);
	}

	#endregion
}
