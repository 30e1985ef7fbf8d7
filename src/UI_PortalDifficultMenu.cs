using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 難易度選択: one button a difficulty (初級, 中級, 上級, 超級) for which the chosen mission has
/// quests.
/// </summary>
public class UI_PortalDifficultMenu : MonoBehaviour
{
	/// <summary>
	/// Entry i names difficulty i + 1, in the same order as m_DifficultyButtons.
	/// </summary>
	static readonly Message.Common_msg[] DifficultyNames =
	{
		Message.Common_msg.PORTAL_BEGINNER,
		Message.Common_msg.PORTAL_NORMAL,
		Message.Common_msg.PORTAL_SENIOR,
		Message.Common_msg.PORTAL_ULTIMATE,
	};

	[SerializeField]
	UILabel m_LabelLocationName;

	// The button of difficulty i + 1.
	[SerializeField]
	List<GameObject> m_DifficultyButtons;

	public UI_Portal Owner { get; set; }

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
		m_LabelLocationName.text = name;
		// Quests belong to the mission when their listId equals its locationId.
		List<CoopQuestModel.Quest> quests = Owner.CoopQuest.coopQuests.FindAll(q => q.listId == locationId);
		for (int i = 0; i < m_DifficultyButtons.Count; ++i)
		{
			int difficulty = i + 1;
			GameObject button = m_DifficultyButtons[i];
			// A button shows only if some quest has that difficulty, so a location with no quests
			// hides them all.
			button.SetActive(quests.Any(q => q.difficulty == difficulty));
			UILabel label = button.GetComponentInChildren<UILabel>();
			// Buttons past the end of DifficultyNames keep their own label text.
			if (label != null && i < DifficultyNames.Length)
			{
				label.text = Singleton<MessageManager>.I.GetMessage(DifficultyNames[i]);
			}
		}
	}

	public void Close()
	{
	}

	public void OnButton(GameObject buttonObj)
	{
		if (buttonObj.name == "Button Back")
		{
			Owner.OnSelectCoopTop();
			return;
		}
		// The button's place in m_DifficultyButtons gives the difficulty. Objects not in the list
		// do nothing.
		int index = m_DifficultyButtons.IndexOf(buttonObj);
		if (index < 0)
		{
			return;
		}
		Owner.OnSelectDifficulty(index + 1);
	}
}
