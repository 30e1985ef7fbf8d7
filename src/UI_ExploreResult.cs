using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result of an exploration: its rewards and the cards' gains. Set up, it tells its caller it
/// is ready; opened, it shows; its close button hands back to the caller.
/// </summary>
public class UI_ExploreResult : MonoBehaviour
{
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
	}

	/// <summary>The close button.</summary>
	public void OnClickClose()
	{
		gameObject.SetActive(false);
		if (onClose != null)
		{
			onClose();
		}
	}
}
