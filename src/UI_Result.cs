using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The result of a quest (also of a sweep, which steps its rewards in): the experience, gold and
/// souls won, the drops, the love of the cards that went (a point event quest's points counted up
/// after them), then its bonus cards, the rewards and the buildings opened. "Button Next" goes on;
/// "Button Retry" (or the sweep's retry) plays the quest again.
/// </summary>
public class UI_Result : MonoBehaviour
{
	[SerializeField]
	private UIButton	m_ButtonPlayerNext	= null;
	[SerializeField]
	private UIButton	m_ButtonRetry		= null;
	[SerializeField]
	private UILabel		m_LabelExp			= null;
	[SerializeField]
	private UILabel		m_LabelGold			= null;
	[SerializeField]
	private UILabel		m_LabelSoul			= null;
	[SerializeField]
	private GameObject	m_DropItemRoot		= null;
	[SerializeField]
	private GameObject	m_LoveListRoot		= null;

	public QuestCompleteModel.Param m_Result;
	/// <summary>1 while the result is a sweep's.</summary>
	public int m_SweepFlag;
	public UIButton m_ButtonRetrySweep;

	public UIButton ButtonPlayerNext
	{
		get { return m_ButtonPlayerNext; }
	}

	private Action<bool> m_OnClose;
	// A point event quest's own result: its points, the gold, souls and drops counted up.
	private UI_Result_Point m_ResultPoint;
	private List<UI_ResultDropItem>		m_DropItems	= new List<UI_ResultDropItem>();
	private List<UI_ResultLoveListItem>	m_LoveItems	= new List<UI_ResultLoveListItem>();

	public void Setup(QuestCompleteModel.Param result, Action onComplete)
	{
		m_Result = result;
		ShowStatus(result);
		CreateDropItems(result.retRewards.drops);
		CreateLoveItems(result.userCards);
		if (Singleton<GlobalDataManager>.I.m_CommonSaveData.isLastPointQuestEvent)
		{
			m_ResultPoint = CNFeatureManager.I.AppendUI<UI_Result_Point>(UI_Result_Point.UI_PATH, transform);
			m_ResultPoint.InitUI();
		}
		if (onComplete != null)
			onComplete();
	}

	public void Open(Action<bool> onClose)
	{
		StartCoroutine(OpenImp(onClose));
	}

	public IEnumerator OpenImp(Action<bool> onClose)
	{
		m_OnClose = onClose;
		gameObject.SetActive(true);
		m_ButtonRetry.gameObject.SetActive(m_SweepFlag == 0);
		foreach (UI_ResultLoveListItem item in m_LoveItems)
		{
			bool isOpened = false;
			item.Open(() => isOpened = true);
			while (!isOpened)
				yield return null;
		}
		if (m_ResultPoint != null)
			yield return StartCoroutine(m_ResultPoint.Open(this));
	}

	/// <summary>
	/// A sweep shows its rewards step by step: each step shows the status and the drops won so far.
	/// </summary>
	public void StepSweepReward(QuestCompleteModel.Param result)
	{
		ShowStatus(result);
		CreateDropItems(result.retRewards.drops);
	}

	// The sweep has ended: all it won, and the love of the cards that went.
	public void OnSweepFinished()
	{
		ShowStatus(m_Result);
		CreateDropItems(m_Result.retRewards.drops);
		foreach (UI_ResultLoveListItem item in m_LoveItems)
			item.Open(null);
	}

	private void OnButton(GameObject gObj)
	{
		OnButton_Name(gObj.name);
	}

	public void OnButton_Name(string name)
	{
		switch (name)
		{
			case "Button Next":
				ShowRewards(false);
				break;
			case "Button Retry":
			case "Button Retry Sweep":
				ShowRewards(true);
				break;
		}
	}

	private void ShowStatus(QuestCompleteModel.Param result)
	{
		UserStatusModel.Param before = result.userStatus.before;
		UserStatusModel.Param after = result.userStatus.after;
		m_LabelExp.text		= (after.exp - before.exp).ToString();
		m_LabelGold.text	= (after.money - before.money).ToString();
		m_LabelSoul.text	= (after.soul - before.soul).ToString();
	}

	private void CreateDropItems(QuestCompleteModel.Drop drops)
	{
		foreach (UI_ResultDropItem old in m_DropItems)
			Destroy(old.gameObject);
		m_DropItems.Clear();
		List<UI_ResultDropItem.DropItemInfo> infos = new List<UI_ResultDropItem.DropItemInfo>();
		foreach (IGrouping<int, int> item in (drops.getItems ?? new List<int>()).GroupBy(id => id))
			infos.Add(NewDropItemInfo(UI_ResultDropItem.DropItemInfo.Type.Item, item.Key, item.Count(), ItemModel.GetImagePath(item.Key)));
		foreach (string ucId in drops.getCards ?? new List<string>())
		{
			CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.FirstOrDefault(c => c.ucId == ucId);
			infos.Add(NewDropItemInfo(UI_ResultDropItem.DropItemInfo.Type.Card, card == null ? 0 : card.cId, 1, card == null ? string.Empty : card.GetImagePath(CardModel.Param.ImageKind.Icon)));
		}
		foreach (string uwId in drops.getWeapons ?? new List<string>())
		{
			WeaponModel.Param weapon = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.FirstOrDefault(w => w.uwId == uwId);
			infos.Add(NewDropItemInfo(UI_ResultDropItem.DropItemInfo.Type.Weapon, weapon == null ? 0 : weapon.wId, 1, weapon == null ? string.Empty : weapon.GetImagePath()));
		}

		foreach (UI_ResultDropItem.DropItemInfo info in infos)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultDropItem")) as GameObject;
			obj.transform.parent = m_DropItemRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.right * 100f * m_DropItems.Count;
			UI_ResultDropItem item = obj.GetComponent<UI_ResultDropItem>();
			item.Open(info);
			m_DropItems.Add(item);
		}
	}

	private static UI_ResultDropItem.DropItemInfo NewDropItemInfo(UI_ResultDropItem.DropItemInfo.Type type, int id, int num, string path)
	{
		UI_ResultDropItem.DropItemInfo info = new UI_ResultDropItem.DropItemInfo();
		info.type = type;
		info.iId = id;
		info.num = num;
		info.texturePath = path;
		return info;
	}

	private void CreateLoveItems(List<QuestCompleteModel.UserCard> userCards)
	{
		foreach (QuestCompleteModel.UserCard uc in userCards)
		{
			CardModel.Param card = Singleton<GlobalDataManager>.I.m_Player.stockCards.FirstOrDefault(c => c.ucId == uc.after.ucId);
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultLoveListItem")) as GameObject;
			obj.transform.parent = m_LoveListRoot.transform;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.down * 120f * m_LoveItems.Count;
			UI_ResultLoveListItem item = obj.GetComponent<UI_ResultLoveListItem>();
			if (card == null)
				item.SetupNobody();
			else
				item.SetupCard(card, uc, null, uc.IsRetinueCard);
			m_LoveItems.Add(item);
		}
	}

	// The rewards of the quest, its sub-missions and the area come first, then the buildings the
	// rank opened; the result closes after them.
	private void ShowRewards(bool isRetry)
	{
		m_ButtonPlayerNext.isEnabled = false;
		// A point event quest's bonus cards come first: one is chosen, then the rewards.
		if (m_Result.retRewards.bonusCards.Count > 0 && m_ResultPoint != null)
		{
			UI_ResultBonusExt bonus = CNFeatureManager.I.AppendUI<UI_ResultBonusExt>(UI_ResultBonusExt.UI_PATH, transform);
			bonus.Open(m_Result, () =>
			{
				Destroy(bonus.gameObject);
				ShowQuestRewards(isRetry);
			});
			return;
		}
		ShowQuestRewards(isRetry);
	}

	private void ShowQuestRewards(bool isRetry)
	{
		QuestCompleteModel.ResultReward rewards = m_Result.retRewards;
		if (rewards.questRewards.IsValid || rewards.areaRewards.IsValid || rewards.subMissionRewards.IsNewSubMissionClear || rewards.subMissionAllClearRewards.IsValid)
		{
			GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultRewardDialog")) as GameObject;
			obj.transform.parent = transform;
			obj.transform.localScale = Vector3.one;
			obj.GetComponent<UI_ResultRewardDialog>().Open(rewards, null, (retry) =>
			{
				Destroy(obj);
				ShowOpenBuildings(isRetry || retry);
			});
			return;
		}
		ShowOpenBuildings(isRetry);
	}

	private void ShowOpenBuildings(bool isRetry)
	{
		if (m_Result.openBuildList.Count <= 0)
		{
			Close(isRetry);
			return;
		}
		List<UI_ResultOpenBuildingListItem.OpenBuildingInfo> infos = m_Result.openBuildList.Select(b =>
		{
			UI_ResultOpenBuildingListItem.OpenBuildingInfo info = new UI_ResultOpenBuildingListItem.OpenBuildingInfo();
			info.modelId = b.modelId;
			info.message = b.message;
			return info;
		}).ToList();
		GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_ResultOpenBuildingDialog")) as GameObject;
		obj.transform.parent = transform;
		obj.transform.localScale = Vector3.one;
		obj.GetComponent<UI_ResultOpenBuildingDialog>().Open(infos, () =>
		{
			Destroy(obj);
			Close(isRetry);
		});
	}

	private void Close(bool isRetry)
	{
		Action<bool> onClose = m_OnClose;
		m_OnClose = null;
		if (onClose != null)
			onClose(isRetry);
	}
}
