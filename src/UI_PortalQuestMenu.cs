using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クエスト選択: the co-op quests of the chosen mission at the chosen difficulty, one under the
/// other; a tapped quest becomes the current quest and goes on to creating or joining a room.
/// </summary>
public class UI_PortalQuestMenu : MonoBehaviour
{
	[SerializeField]
	UILabel m_LabelLocationName;

	[SerializeField]
	GameObject m_QuestList;

	public UI_Portal Owner { get; set; }

	List<UI_QuestListItem> m_QuestListItems = new List<UI_QuestListItem>();

	public void Open(CoopQuestModel.Mission mission)
	{
		Open(mission.locationId, mission.name);
	}

	public void Open(CoopQuestModel.EventMission eventMission)
	{
		Open(eventMission.locationId, eventMission.name);
	}

	void Open(int locationId, string name)
	{
		Close();
		m_LabelLocationName.text = name;
		float y = 0f;
		foreach (CoopQuestModel.Quest quest in Owner.CoopQuest.coopQuests.FindAll(q => q.listId == locationId && q.difficulty == Owner.SelectDifficult))
		{
			var itemObj = Instantiate(Resources.Load("UI/Prefabs/UI_QuestListItem")) as GameObject;
			itemObj.transform.parent = m_QuestList.transform;
			itemObj.transform.localScale = Vector3.one;
			itemObj.transform.localPosition = Vector3.down * y;
			var item = itemObj.GetComponent<UI_QuestListItem>();
			item.Open(quest, OnQuestListItem);
			y += item.GetHeight();
			m_QuestListItems.Add(item);
		}
	}

	public void Close()
	{
		foreach (UI_QuestListItem item in m_QuestListItems)
		{
			Destroy(item.gameObject);
		}
		m_QuestListItems.Clear();
	}

	public void OnButton(GameObject buttonObj)
	{
		if (buttonObj.name == "Button Back")
		{
			Owner.ChangePlace(UI_Portal.Place.Difficulty);
		}
	}

	void OnQuestListItem(UI_QuestListItem item)
	{
		Singleton<GlobalDataManager>.I.m_CurrentQuest = item.m_Quest;
		Owner.OnSelectCoopQuest(item.m_CoopQuest);
	}
}
