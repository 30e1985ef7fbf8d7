using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The result of an exploration: its points, its rewards and the cards' gains (the result's love
/// items). Set up, it tells its caller it is ready; opened, it shows them; its close button (bound in
/// its view) removes it and hands back to the caller.
/// </summary>
public class UI_ExploreResult : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelPoint;
	[SerializeField]
	GameObject m_RewardListRoot;
	[SerializeField]
	GameObject m_CardListRoot;

	public ExploreCompleteModel.ExploreReward rewards;
	public List<QuestCompleteModel.UserCard> userCards;
	public List<string> getAccessories;

	Action onClose;

	public void Setup(ExploreCompleteModel.ExploreReward exploreRewards, List<QuestCompleteModel.UserCard> userCards, Action callBack, Action callBackClose, List<string> getAccessories)
	{
		rewards = exploreRewards;
		this.userCards = userCards;
		this.getAccessories = getAccessories;
		onClose = callBackClose;
		gameObject.SetActive(false);
		if (callBack != null)
		{
			callBack();
		}
	}

	public void Open()
	{
		gameObject.SetActive(true);
		m_LabelPoint.text = rewards.explorePoint.ToString();
		for (int i = 0; i < rewards.rewards.Count; i++)
		{
			UI_ResultRewardDialog.ListItemData data = new UI_ResultRewardDialog.ListItemData();
			data.message = rewards.rewards[i].name;
			data.iconInfo = UI_PresentIcon.ToIconInfo(rewards.rewards[i]);
			AddItem("UI/Prefabs/UI_ResultRewardListItem", m_RewardListRoot, i).GetComponent<UI_ResultRewardListItem>().SetItem(data);
		}
		for (int i = 0; i < userCards.Count; i++)
		{
			QuestCompleteModel.UserCard uc = userCards[i];
			CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.FirstOrDefault(c => c.ucId == uc.after.ucId);
			UI_ResultLoveListItem item = AddItem("UI/Prefabs/UI_ResultLoveListItem", m_CardListRoot, i).GetComponent<UI_ResultLoveListItem>();
			if (card == null)
			{
				item.SetupNobody();
			}
			else
			{
				item.SetupCard(card, uc, null, uc.IsRetinueCard);
				item.Open(null);
			}
		}
	}

	GameObject AddItem(string path, GameObject root, int index)
	{
		GameObject obj = Instantiate(Resources.Load(path)) as GameObject;
		obj.transform.parent = root.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.down * 120f * index;
		return obj;
	}

	/// <summary>The close button.</summary>
	public void OnClickClose()
	{
		Destroy(gameObject);
		if (onClose != null)
		{
			onClose();
		}
	}
}
