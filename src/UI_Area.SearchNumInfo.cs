/*
 * Fills a co-op quest info panel and slides the parts of a number-search screen in and out.
 * SetQuestInfo shows one difficulty sprite for non-event quests, then fills the labels from the
 * global current quest when this client owns the room, or from the room's quest info otherwise;
 * only the owner path shows sub-mission crowns and names. OnConfirm closes an open unit detail
 * before showing the waiting message. SearchNumInfo moves its header, panel and footer with iTween
 * and waits for all three tweens before calling back, while OnJoin and OnBack close the search
 * menu and set the co-op flag.
 */
#pragma warning disable 1591

using UnityEngine;
using System;
using System.Linq;

public partial class UI_Area : UIController
{
	public partial class CoopInfo
	{
		/// <summary>
		/// All three sprites are hidden first, so at most one ends up visible; event quests show
		/// none.
		/// </summary>
		public virtual void SetQuestInfo(string questCode)
		{
			m_NormalSprite.SetActive(false);
			m_HardSprite.SetActive(false);
			m_NightMareSprite.SetActive(false);

			if (!isEventQuests)
			{
				switch (QuestDifficulty)
				{
					case AreaModel.Param.Difficulty.Normal:
						m_NormalSprite.SetActive(true);
						break;
					case AreaModel.Param.Difficulty.Hard:
						m_HardSprite.SetActive(true);
						break;
					case AreaModel.Param.Difficulty.Nightmare:
						m_NightMareSprite.SetActive(true);
						break;
				}
			}

			// The owner reads the global current quest and gets the sub-mission widgets, while
			// other members read the room's quest info and have those widgets hidden.
			if (CoopManager.I.IsRoomOwner())
			{
				var questParam = GlobalDataManager.I.m_CurrentQuest;
				var subQuest = questParam.SubMissions;

				// Only the owner path prefixes the code with "Quest "; the other path shows
				// questCode as given.
				m_QuestLabel.text = "Quest " + questCode;
				m_QuestTitle.text = questParam.name;
				m_QuestClearCondition.text = questParam.clearRequirement;

				// クエスト制限
				if (questParam.restrict != null && !string.IsNullOrEmpty(questParam.restrict.text))
				{
					m_QuestRestrict.gameObject.SetActive(true);
					// The restriction label appears only when restrict is non-null and its text is
					// non-empty; the common message template is formatted with that text.
					m_QuestRestrict.text = String.Format(MessageManager.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), questParam.restrict.text);
				}
				else
				{
                    m_QuestRestrict.gameObject.SetActive(false);
				}

				// サブクリア画像
				foreach (var j in m_Crown.Select((v, i) => { return new { v, i }; }))
				{
					// Select pairs each widget with its index i, which reads subQuest[i], so
					// SubMissions needs an entry for every widget in each of these arrays.
					j.v.gameObject.SetActive(true);
                    j.v.spriteName = subQuest[j.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
				}

				foreach (var j in m_CrownShine.Select((v, i) => { return new { v, i }; }))
				{
					// Crowns stay visible and only swap between the on and off sprites, while a
					// shine is shown only when its sub-mission is cleared.
					j.v.gameObject.SetActive(subQuest[j.i].IsCleared);
				}

				// サブクリア詳細画像
				foreach (var j in m_CrownDetail.Select((v, i) => { return new { v, i }; }))
				{
					j.v.gameObject.SetActive(true);
					j.v.spriteName = subQuest[j.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
				}
                foreach (var j in m_CrownDetailShaines.Select((v, i) => { return new { v, i }; }))
                {
                    j.v.gameObject.SetActive(subQuest[j.i].IsCleared);
                }

				// サブクリア詳細文章
				foreach (var j in m_LabelSubMissions.Select((v, i) => { return new { v, i }; }))
				{
					j.v.gameObject.SetActive(true);
					j.v.text = subQuest[j.i].name.Replace("\n", string.Empty); // \nで行数が変わってしまうため削除
				}
			}
			else
			{
				var quest = CoopManager.I.RoomInfo.questInfo;
				
				m_QuestLabel.text = questCode;
				m_QuestTitle.text = quest.name;
				m_QuestClearCondition.text = quest.clearRequirement;

				// クエスト制限
				if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
				{
					m_QuestRestrict.gameObject.SetActive(true);
					m_QuestRestrict.text = String.Format(MessageManager.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text);
				}
				else
				{
					m_QuestRestrict.gameObject.SetActive(false);
				}

				// This path has no sub-mission data, so every crown, shine, detail and sub-mission
				// label is hidden.
				foreach (var j in m_Crown)
				{
					j.gameObject.SetActive(false);
				}

				foreach (var j in m_CrownShine)
				{
					j.gameObject.SetActive(false);
				}

				foreach (var j in m_CrownDetail)
				{
					j.gameObject.SetActive(false);
				}
                foreach (var j in m_CrownDetailShaines)
                {
                    j.gameObject.SetActive(false);
                }
				foreach (var j in m_LabelSubMissions)
				{
					j.gameObject.SetActive(false);
				}
			}
		}

        public void SetQuestRestricted(int deckNo)
        {
        }

		protected virtual void OnConfirm()
		{
			// Any open unit detail is closed before the waiting message is shown.
			if (OutGameManager.I.Menu.IsUnitDetailOpen)
			{
				OutGameManager.I.Menu.CloseUnitDetail();
			}

			UI_WaitStatusDialog.ShowConfirmWaitingMessage();
		}
	}

	/// <summary>
	/// Serializable lets Unity store and edit these fields in the inspector.
	/// </summary>
	[Serializable]
	public class SearchNumInfo
	{
		public UI_PortalSearchNumMenu m_SearchNum = null;

		/// <summary>
		/// The Out type and time settings drive AnimateToForward, and the In settings drive
		/// AnimateToBackWard.
		/// </summary>
		public iTween.EaseType m_EaseTypeHeaderOut;
		public iTween.EaseType m_EaseTypePanelOut;
		public iTween.EaseType m_EaseTypeFooterOut;
		public iTween.EaseType m_EaseTypeHeaderIn;
		public iTween.EaseType m_EaseTypePanelIn;
		public iTween.EaseType m_EaseTypeFooterIn;

		public float m_EaseTimeHeaderOut;
		public float m_EaseTimePanelOut;
		public float m_EaseTimeFooterOut;
		public float m_EaseTimeHeaderIn;
		public float m_EaseTimePanelIn;
		public float m_EaseTimeFooterIn;

		/// <summary>
		/// The header moves along negative x, the panel along positive x and the footer along
		/// negative y, each by its offset.
		/// </summary>
		public float m_EaseHeaderOffset;
		public float m_EasePanelOffset;
		public float m_EaseFooterOffset;

		public GameObject m_HeaderInfo;
		public GameObject m_NumPanel;
		public GameObject m_FooterInfo;

		public void AnimateToBackWard(Action onComplete)
		{
			// Each part jumps to its off-screen spot before tweening back to 0; with a header
			// offset of 200, the header starts at x -200 and ends at x 0. This also sets the other
			// local axes to 0.
			this.m_HeaderInfo.transform.localPosition = Vector3.left * this.m_EaseHeaderOffset;
			this.m_NumPanel.transform.localPosition = Vector3.right * this.m_EasePanelOffset;
			this.m_FooterInfo.transform.localPosition = Vector3.down * this.m_EaseFooterOffset;

			// The three tweens share this counter through the closure, so onComplete runs once,
			// after the third tween finishes.
			int remainTweenCount = 3;
			var callBack = new Action(() =>
			{
				remainTweenCount--;
				if (remainTweenCount == 0)
				{
					onComplete.Invoke();
				}
			});

			iTween.MoveTo(this.m_HeaderInfo, iTween.Hash("x", 0, "islocal", true, "time", this.m_EaseTimeHeaderIn, "easetype", this.m_EaseTypeHeaderIn, "oncomplete", callBack));
			iTween.MoveTo(this.m_NumPanel, iTween.Hash("x", 0, "islocal", true, "time", this.m_EaseTimePanelIn, "easetype", this.m_EaseTypePanelIn, "oncomplete", callBack));
			iTween.MoveTo(this.m_FooterInfo, iTween.Hash("y", 0, "islocal", true, "time", this.m_EaseTimeFooterIn, "easetype", this.m_EaseTypeFooterIn, "oncomplete", callBack));
		}

		public void AnimateToForward(Action onComplete)
		{
			int remainTweenCount = 3;
			var callBack = new Action(() =>
			{
				remainTweenCount--;
				if (remainTweenCount == 0)
				{
					onComplete.Invoke();
				}
			});
			// No start position is set here; each part tweens from where it is to the spot that
			// AnimateToBackWard starts from.
			iTween.MoveTo(this.m_HeaderInfo, iTween.Hash("x", -1.0f * this.m_EaseHeaderOffset, "islocal", true, "time", this.m_EaseTimeHeaderOut, "easetype", this.m_EaseTypeHeaderOut, "oncomplete", callBack));
			iTween.MoveTo(this.m_NumPanel, iTween.Hash("x", this.m_EasePanelOffset, "islocal", true, "time", this.m_EaseTimePanelOut, "easetype", this.m_EaseTypePanelOut, "oncomplete", callBack));
			iTween.MoveTo(this.m_FooterInfo, iTween.Hash("y", -1.0f * this.m_EaseFooterOffset, "islocal", true, "time", this.m_EaseTimeFooterOut, "easetype", this.m_EaseTypeFooterOut, "oncomplete", callBack));
		}

		public void OnJoin()
		{
			this.m_SearchNum.Close();
			// OnJoin sets IsCoop to true and OnBack sets it to false, after each closes the search
			// menu.
			CoopManager.I.IsCoop = true;
		}

		public void OnBack()
		{
			this.m_SearchNum.Close();
            CoopManager.I.IsCoop = false;
		}
	}

}
