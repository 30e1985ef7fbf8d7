using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The explore screen (OutGameManager.Scene.Explore), opened by the area's explore button, the town's
/// explore entrance and an explore quest's result: the player's explores, each with its place, status,
/// rest time and deck's leader. An explore's deck is changed to the hand of the player's deck
/// (UpdateExploreDeck); an explore that has a quest starts it with the explore's deck, and its result
/// comes back here. The explores come with the area's quest list, the answer that carries their rest
/// times (exLeftTime).
/// </summary>
public class UI_Explore : UIController
{
	[SerializeField]
	GameObject m_ListRoot;

	List<GameObject> m_Items = new List<GameObject>();

	public override void Open(Action<bool> onComplete)
	{
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
		QuestListSendParam sendParam = new QuestListSendParam();
		sendParam.wid = Singleton<GlobalDataManager>.I.m_CurrentWorld.worldId;
		sendParam.aid = Singleton<GlobalDataManager>.I.m_CurrentArea.areaId;
		sendParam.hard = Singleton<GlobalDataManager>.I.m_CommonSaveData.lastQuestDifficultyValue;
		Singleton<NetworkManager>.I.Request<QuestListSendParam, QuestListModel>(QuestListModel.URL, sendParam, (QuestListModel ret) =>
		{
			bool isSuccess = ret.Error == App.Network.Error.None;
			if (isSuccess)
			{
				CreateList(ret.result.userExplores);
			}
			onComplete(isSuccess);
		});
	}

	void CreateList(List<UserExploreModel.Param> explores)
	{
		foreach (GameObject old in m_Items)
		{
			Destroy(old);
		}
		m_Items.Clear();
		foreach (UserExploreModel.Param explore in explores)
		{
			UserExploreModel.Param target = explore;
			GameObject item = Instantiate(Resources.Load("UI/Prefabs/Explore/UI_ExploreListItem")) as GameObject;
			item.transform.parent = m_ListRoot.transform;
			item.transform.localScale = Vector3.one;
			item.transform.localPosition = Vector3.down * 120f * m_Items.Count;
			m_Items.Add(item);

			TimeSpan rest = TimeSpan.FromSeconds(Math.Max(0, Math.Ceiling(explore.GetRestTime().TotalSeconds)));
			UnitModel.Param leader = explore.deck.HandLeaderUnit;
			CardModel.Param card = leader == null ? null : Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(c => c.ucId == leader.ucId);
			item.transform.Find("Label Place").GetComponent<UILabel>().text = explore.locInfo.name;
			item.transform.Find("Label Status").GetComponent<UILabel>().text = explore.CurrentStatus.ToString();
			item.transform.Find("Label Rest").GetComponent<UILabel>().text = string.Format("{0:00}:{1:00}:{2:00}", (int)rest.TotalHours, rest.Minutes, rest.Seconds);
			item.transform.Find("Label Deck").GetComponent<UILabel>().text = card == null ? string.Empty : card.name;
			UIEventListener.Get(item.transform.Find("Button Deck").gameObject).onClick = go => RequestUpdateDeck(target);
			GameObject buttonQuest = item.transform.Find("Button Quest").gameObject;
			buttonQuest.SetActive(explore.HasQuest);
			UIEventListener.Get(buttonQuest).onClick = go => StartQuest(target);
		}
	}

	/// <summary>
	/// Sends the hand of the player's deck as the explore's deck; the answer's explores and cards
	/// replace those shown and held, a refusal shows its error.
	/// </summary>
	void RequestUpdateDeck(UserExploreModel.Param explore)
	{
		UpdateExploreDeckSendParam sendParam = new UpdateExploreDeckSendParam();
		sendParam.dn = explore.deckNo;
		sendParam.SetUeids(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.ToArray());
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<UpdateExploreDeckSendParam, UpdateExploreDeck>(UpdateExploreDeck.URL, sendParam, (UpdateExploreDeck ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<GlobalDataManager>.I.m_Player.stockCards = ret.result.cards;
			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			CreateList(ret.result.userExplores);
		});
	}

	/// <summary>
	/// Starts the explore's quest, with no helper, on the explore's deck: while isExploreQuest the
	/// player's current deck is that deck, and the quest's result comes back to this screen.
	/// </summary>
	void StartQuest(UserExploreModel.Param explore)
	{
		Singleton<GlobalDataManager>.I.m_CurrentQuest = explore.questInfo;
		Singleton<GlobalDataManager>.I.m_HelperInfo = null;
		Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest = explore.deck;
		Singleton<GlobalDataManager>.I.RefreshExploreDeck();
		Singleton<NetworkManager>.I.m_IsOnlineMode = false;

		QuestGenerateModel.RequestSendForm sendParam = new QuestGenerateModel.RequestSendForm();
		sendParam.qt = QuestGenerateModel.CreateQuestToken();
		sendParam.qid = explore.questId;
		sendParam.did = explore.deckNo;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<QuestGenerateModel.RequestSendForm, QuestGenerateModel>(QuestGenerateModel.addres, sendParam, (QuestGenerateModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, null);
				return;
			}
			Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest = ret.result;
			Singleton<CoopManager>.I.Clear();
			Singleton<GlobalDataManager>.I.isExploreQuest = true;
			Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.GoToInGame, true);
		});
	}
}
