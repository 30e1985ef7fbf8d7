/*
 * Reuses the quest row layout for a talk entry tied to a quest. Open relabels fixed captions by
 * child name, takes the title, talk name and new flag from the before or after talk fields
 * according to ItemType, and hides the clear and gateway icons. Taps pass the row and its talk
 * name to this class's own callback, and ChangeViewMode is overridden to do nothing.
 */
using UnityEngine;
using System;

/// <summary>
/// クエスト一覧（会話）の要素用、スクリプト
/// </summary>
public class UI_QuestListTalkItem : UI_QuestListItem
{
	/// <summary>
	/// Separate from the base class's private callback, which this Open leaves unset; this one also
	/// receives the talk name.
	/// </summary>
	private Action<UI_QuestListTalkItem, string> m_OnButton;

    private string m_TalkName;
	public string TalkName
	{
		get
		{
			return m_TalkName;
		}
	}

    public bool IsNew
	{
		get
		{
			return m_IsNew;
		}
		// Setting the flag neither updates the new badge nor starts the animation; NewAnimation
		// reads it when next called.
		set
		{
			m_IsNew = value;
		}
	}

    void OnEnable()
	{
		NewAnimation();
	}

	/// <summary>
	/// UI設定
	/// </summary>
	/// <param name="quest"></param>
	/// <param name="questCode"></param>
	/// <param name="type"></param>
	/// <param name="onButton"></param>
	public void Open(QuestModel.Param quest, string questCode, UI_QuestListItem.ItemType type, Action<UI_QuestListTalkItem, string> onButton = null)
	{
		// UILabelコンポーネントを持たない要素に、UILabelコンポーネントを関連付けさせる
		// （UI_QuestListTalkItemも汎用的に扱うため）
		for (int i = 0; i < m_PageMainMissionDetail.transform.childCount; i++)
		{
			// Children are matched by exact name; each matching child must carry a UILabel, or
			// GetComponent returns null and setting its text throws.
			var childObj = m_PageMainMissionDetail.transform.GetChild(i).gameObject;
			
			if (childObj.name == "Label MainMission")
			{
				childObj.GetComponent<UILabel>().text =  Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_QuestListTalkItem_MainMission);
			}
			else if (childObj.name == "Label Stamina")
			{
				childObj.GetComponent<UILabel>().text =  Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_QuestListTalkItem_Stamina);	
			}
			else if (childObj.name == "Label Battle Point")
			{
				childObj.GetComponent<UILabel>().text =  Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_FriendListItem_BP);	
			}

		}
		
		for (int i = 0; i < m_PageName.transform.childCount; i++)
		{
			var childObj = m_PageName.transform.GetChild(i).gameObject;
			
			if (childObj.name == "Label Campaign")
			{
				childObj.GetComponent<UILabel>().text =  Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_QuestListTalkItem_Campaign);
				break;	
			}
		}
		

		m_Quest = quest;
		m_QuestCode = questCode;
		m_OnButton = onButton;
		// Uses this class's callback, so the button is disabled when no talk callback is given.
		m_ButtonBG.collider.enabled = m_ButtonBG.isEnabled = m_OnButton != null;
		m_ItemType = type;

		m_LabelQuestCode.text = m_QuestCode;

		// ProgressTalk and Quest fall to the last branch: empty title and talk name, and never
		// new.
		if (type == UI_QuestListItem.ItemType.BeforeTalk)
		{
			m_LabelName.text = quest.beforeTalkEventNameTitle;
			m_TalkName = quest.beforeTalkEventName;
			// A read flag of 0 means unread, which marks the row new.
			m_IsNew =  quest.beforeRead == 0;
		}
		else if (type == UI_QuestListItem.ItemType.AfterTalk)
		{
			m_LabelName.text = quest.afterTalkEventNameTitle;
			m_TalkName = quest.afterTalkEventName;
			m_IsNew =  quest.afterRead == 0;
		}
		else
		{
			m_LabelName.text = string.Empty;
			m_TalkName = string.Empty;	
			m_IsNew =  false;		
		}

		// クリアアイコン
		var is_clear = false;
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);
		m_SpriteClearBG.gameObject.SetActive(is_clear);

		// ゲートウェイアイコンは使わない
		m_SpriteGateway.gameObject.SetActive(false);

		NewAnimation();
	}

	/// <summary>
	/// 表示の変更
	/// </summary>
	public override void ChangeViewMode(ViewMode mode)
	{
	}

	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button BG":
				if (m_OnButton != null)
				{
					m_OnButton(this, m_TalkName);
				}
				break;
		}
	}

}
