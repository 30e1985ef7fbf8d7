/*
 * Drives one row of the quest list: Open fills it from either a normal quest or a co-op quest,
 * picks one of three layout sizes from whether restriction and handicap texts exist, and sets
 * submission, new and clear icons. The co-op overload builds a small quest record, so m_Quest is
 * set after either Open. While the row is marked new, a looping scale animation runs on the new
 * badge, started by Open and by OnEnable. ChangeViewMode switches between the name page and the
 * submission detail page, and a background tap is passed to the callback given to Open.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using QuestParam = QuestModel.Param;
using SubMission = QuestModel.Param.SubMission;

/// <summary>
/// クエスト一覧の要素用、スクリプト
/// </summary>
public class UI_QuestListItem : MonoBehaviour
{
	public enum ItemType
	{
		Quest,
		BeforeTalk,
		AfterTalk,
		ProgressTalk,
	}
	
	/// <summary>
	/// Max selects no page: ChangeViewMode hides all four pages for it.
	/// </summary>
	public enum ViewMode
	{
		Name,
		SubMission,
		Max,
	}

	[SerializeField]
	protected UIButton m_ButtonBG;
	[SerializeField]
	protected UISprite m_SpriteBG;
	[SerializeField]
	protected UISprite m_SpriteNewBG;
	[SerializeField]
	protected UISpriteAnimation m_SpriteNewShine;
	[SerializeField]
	protected UISprite m_SpriteClearBG;
	[SerializeField]
	protected UISprite m_SpriteClearQuestionBG;
	[SerializeField]
	protected UISprite m_SpriteRequirementBG;
	[SerializeField]
	protected UISprite m_SpriteRestrictBG;
	[SerializeField]
	protected UISprite m_SpriteHandicapBG;
	[SerializeField]
	protected UISprite m_SpriteGateway;
	[SerializeField]
	protected GameObject m_PageName;
	[SerializeField]
	protected GameObject m_PageSubMissionIcon;
	[SerializeField]
	protected GameObject m_PageSubMissionDetail;
	[SerializeField]
	protected GameObject m_PageMainMissionDetail;
	[SerializeField]
	protected UILabel m_LabelQuestCodeHeader;
	[SerializeField]
	protected UILabel m_LabelQuestCode;
	[SerializeField]
	protected UILabel m_LabelDifficulty;
	[SerializeField]
	protected UILabel m_LabelName;
	[SerializeField]
	protected UILabel m_LabelBattlePoint;
	[SerializeField]
	protected UILabel m_LabelMainMission;
	[SerializeField]
	protected UILabel m_LabelMissionRestrict;
	[SerializeField]
	protected UILabel m_LabelHandicapText;
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissions;
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissionsShines;	// クリアしているサブミッション
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissionsFromSubMissionDetail;
	[SerializeField]
	protected List<UISprite> m_SpriteSubMissionsFromSubMissionDetailShaines;
	[SerializeField]
	protected List<UILabel> m_LabelSubMissions;
	[SerializeField]
	protected UILabel m_LabelCampaign;
	[SerializeField]
	protected UISprite m_SpriteLocked;
	[SerializeField]
	protected UILabel m_LabelRecommendedLevel;

	/// <summary>
	/// Three preset geometries chosen in Open: XLarge when restriction and handicap text both
	/// exist, Large when only one does, Small otherwise.
	/// </summary>
	[SerializeField]
	protected LayoutInfo m_LayoutXLarge;
	[SerializeField]
	protected LayoutInfo m_LayoutLarge;
	[SerializeField]
	protected LayoutInfo m_LayoutSmall;

	public ItemType m_ItemType;

	public bool m_hasOpen;

	public QuestParam m_Quest;
	public CoopQuestModel.Quest m_CoopQuest;

	/// <summary>
	/// クエスト名称
	/// </summary>
	public string m_QuestCode;

	/// <summary>
	/// Open disables the background button and its collider when this is null.
	/// </summary>
	private Action<UI_QuestListItem> m_OnButton;

	protected bool m_IsNew;

	// P9QuestのSコイン報酬時には、Sコイン報酬サブミッションが来てしまうので、
	// それを防ぐための処置
	private bool m_DisableSubMissionIcon4PQ = false;

	[System.Serializable]
	public class LayoutInfo
	{
		public int SpriteBGHeight;
		public Vector3 NamePosition;
		public Vector3 SubmissionPosition;
		public Vector3 SubmissionDetailPosition;
	}

	/// <summary>
	/// Restarts the badge loop each time the row becomes active, but only while it is still marked
	/// new.
	/// </summary>
	void OnEnable()
	{
		NewAnimation();
	}

	#region 設定メソッド

	/// <summary>
	/// ロックしているかを設定
	/// </summary>
	/// <param name="bLocked">true = ロック状態、false = ロック解除状態</param>
	public void SetLockedQuest(bool bLocked)
	{
		//グレーアウトする色
		Color _DisabledColor = new Color(0.7f, 0.7f, 0.7f);
		// A locked row uses the same 0.7 grey for normal, hover and disabled states; unlocking
		// restores white to all three.
		if (m_ButtonBG != null)
		{
			m_ButtonBG.disabledColor = bLocked == true ? _DisabledColor : Color.white;
			m_ButtonBG.defaultColor = bLocked == true ? _DisabledColor : Color.white;
			m_ButtonBG.hover = bLocked == true ? _DisabledColor : Color.white;

			//色、スプライトの反映
			m_ButtonBG.UpdateColor(false, true);
    	}

		if (m_SpriteLocked != null)
		{
			m_SpriteLocked.gameObject.SetActive(bLocked);
		}
	}


	/// <summary>
	/// 推奨レベルを設定
	/// </summary>
	public void SetRecommendedLevel()
	{
		if (m_LabelRecommendedLevel != null)
		{
			// Hidden when no quest is set or its recommendation text is null or empty; otherwise
			// the text is shown unchanged.
			if (m_Quest == null || string.IsNullOrEmpty(m_Quest.recommend) == true)
			{
				m_LabelRecommendedLevel.gameObject.SetActive(false);
			}
			else
			{
				m_LabelRecommendedLevel.gameObject.SetActive(true);
				m_LabelRecommendedLevel.text = m_Quest.recommend;
			}
		}
	}
	#endregion // 設定メソッド


	#region 主要メソッド


	public void Open(QuestParam quest, string questCode, Action<UI_QuestListItem> onButton = null)
	{
		m_Quest         = quest;
		m_QuestCode     = questCode;
		m_OnButton      = onButton;
		// Button and collider are both switched off when no callback is passed, so the row is
		// display-only.
		m_ButtonBG.collider.enabled = m_ButtonBG.isEnabled = m_OnButton != null;

		m_LabelQuestCode.text = m_QuestCode;
		m_LabelName.text = quest.name;

		// メイン条件
		m_LabelMainMission.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);
		m_LabelCampaign.text = quest.campaignDesc;

		// Writes the localized battle-point caption onto the UILabel of the battle point label's
		// parent, not onto m_LabelBattlePoint itself.
		m_LabelBattlePoint.transform.parent.gameObject.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_FriendListItem_BP);

		SetRecommendedLevel();
		// This overload always leaves the row unlocked; a lock has to be applied by calling
		// SetLockedQuest afterwards.
		SetLockedQuest(false);

		// アサルト制限条件
		m_SpriteRestrictBG.gameObject.SetActive(false);
		m_SpriteHandicapBG.gameObject.SetActive(false);
		if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text))
		{
			m_SpriteRestrictBG.gameObject.SetActive(true);
			m_LabelMissionRestrict.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text);
		}
		if (string.IsNullOrEmpty(quest.hcText) == false)
		{
			m_SpriteHandicapBG.gameObject.SetActive(true);
			m_LabelHandicapText.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_HANDIDCAP_DESCRIPTION), quest.hcText);
		}
		// Both texts present gives XLarge, exactly one gives Large, neither gives Small. The
		// else-if binds as (restriction with text) || handicap text, and since the both case is
		// taken first it catches exactly one.
		if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text) && !string.IsNullOrEmpty(quest.hcText))
		{
			// 制限、ハンデがあるクエストを持っている場合のレイアウト
			m_SpriteBG.height						= m_LayoutXLarge.SpriteBGHeight;
			m_LabelName.transform.localPosition 	= m_LayoutXLarge.NamePosition;
			m_PageSubMissionIcon.transform.localPosition 		= m_LayoutXLarge.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition 		= m_LayoutXLarge.SubmissionDetailPosition;
			// Shifts the handicap panel up 29 units from its current local position, in the
			// tallest layout only.
			m_SpriteHandicapBG.gameObject.transform.localPosition += Vector3.up * 29f;
		}
		else if (quest.restrict != null && !string.IsNullOrEmpty(quest.restrict.text) || !string.IsNullOrEmpty(quest.hcText))
		{
			// 制限、ハンデがある場合のレイアウト
			m_SpriteBG.height						= m_LayoutLarge.SpriteBGHeight;
			m_LabelName.transform.localPosition 	= m_LayoutLarge.NamePosition;
			m_PageSubMissionIcon.transform.localPosition 		= m_LayoutLarge.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition 		= m_LayoutLarge.SubmissionDetailPosition;
		}
		else
		{
			// 何もない場合のレイアウト
			m_SpriteBG.height						= m_LayoutSmall.SpriteBGHeight;
			m_LabelName.transform.localPosition 	= m_LayoutSmall.NamePosition;
			m_PageSubMissionIcon.transform.localPosition 		= m_LayoutSmall.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition 		= m_LayoutSmall.SubmissionDetailPosition;
		}

		// サブミッション
		var submissions = quest.SubMissions;
		// Each sprite and label list is matched to submissions by index, so submissions must have
		// at least as many entries as every list here; a cleared submission gets the on icon and
		// an active shine, otherwise the off icon and no shine.
		foreach (var v in m_SpriteSubMissions.Select((v, i) => new { v, i }))
		{
			v.v.spriteName = submissions[v.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
		}
		foreach (var v in m_SpriteSubMissionsShines.Select((v, i) => new { v, i }))
		{
			v.v.gameObject.SetActive(submissions[v.i].IsCleared);
		}
		foreach (var v in m_SpriteSubMissionsFromSubMissionDetail.Select((v, i) => new { v, i }))
		{
			v.v.spriteName = submissions[v.i].IsCleared ? "icn_bonus_s_on" : "icn_bonus_s_off";
		}
		foreach (var v in m_SpriteSubMissionsFromSubMissionDetailShaines.Select((v, i) => new { v, i }))
		{
			v.v.gameObject.SetActive(submissions[v.i].IsCleared);
		}
		foreach (var v in m_LabelSubMissions.Select((v, i) => new { v, i }))
		{
			// Line breaks are removed before display, so "A\nB" becomes "AB".
			v.v.text = submissions[v.i].name.Replace("\n", string.Empty);
		}

		// NEWアイコン
		m_IsNew = quest.QuestStatus == QuestModel.Param.Status.New;
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);

		// クリアアイコン
		m_SpriteClearBG.gameObject.SetActive(quest.IsClearedComplete);
		// Complete and halfway clears have separate icons, each driven by its own quest property.
		m_SpriteClearQuestionBG.gameObject.SetActive(quest.IsClearedHalfway);

		// ゲートウェイアイコンは消しておく
		m_SpriteGateway.gameObject.SetActive(false);

		NewAnimation();
	}


	public void Open(CoopQuestModel.Quest quest, Action<UI_QuestListItem> onButton = null)
	{
		// The co-op quest is copied into a fresh QuestModel.Param holding only id, list id as
		// location id, name and clear requirement, so m_Quest is set after either Open.
		var quest_param = new QuestModel.Param();
		quest_param.questId 		= quest.questId;
		quest_param.locationId 		= quest.listId;
		quest_param.name 			= quest.name;
		quest_param.clearRequirement = quest.clearRequirement;
		m_Quest 		= quest_param;
		m_CoopQuest    		= quest;
		m_OnButton          = onButton;
		m_ButtonBG.collider.enabled = m_ButtonBG.isEnabled = m_OnButton != null;

		m_LabelName.text    = quest.name;
		// Unlike the normal overload, this one shows the team battle point value and clears the
		// campaign text.
		m_LabelBattlePoint.transform.parent.gameObject.SetActive(true);
		m_LabelBattlePoint.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_BATTLE_POINT), quest.teamBp.ToString());
		m_LabelMainMission.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_CLEAR_CONDITION), quest.clearRequirement);
		m_LabelCampaign.text = string.Empty;
		SetRecommendedLevel();

		// No handicap text is read here, so only Large (restriction text present) or Small layouts
		// are used; the restriction is also copied into a QuestRestrict on m_Quest.
		if (quest.restrict != null && quest.restrict.text != null && quest.restrict.text.Length > 0)
		{
			m_SpriteRestrictBG.gameObject.SetActive(true);
			m_LabelMissionRestrict.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_RESTRICT_CONDITION), quest.restrict.text);
			m_SpriteBG.height = m_LayoutLarge.SpriteBGHeight;
			m_LabelName.transform.localPosition = m_LayoutLarge.NamePosition;
			m_PageSubMissionIcon.transform.localPosition = m_LayoutLarge.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition = m_LayoutLarge.SubmissionDetailPosition;
			var questRestrict = new QuestRestrict();
			questRestrict.id = quest.restrict.id;
			questRestrict.mainType = quest.restrict.mainType;
			questRestrict.subType = quest.restrict.subType;
			questRestrict.checkVal = quest.restrict.checkVal;
			questRestrict.text = quest.restrict.text;
			m_Quest.restrict = questRestrict;
		}
		else
		{
			m_SpriteRestrictBG.gameObject.SetActive(false);
			m_SpriteBG.height = m_LayoutSmall.SpriteBGHeight;
			m_LabelName.transform.localPosition = m_LayoutSmall.NamePosition;
			m_PageSubMissionIcon.transform.localPosition = m_LayoutSmall.SubmissionPosition;
			m_PageSubMissionDetail.transform.localPosition = m_LayoutSmall.SubmissionDetailPosition;
		}

		// サブミッションは表示できないので、何もサブミッションが無い扱いとする
		m_PageSubMissionIcon.gameObject.SetActive(false);

		// コード表示は無い
		m_LabelQuestCodeHeader.gameObject.SetActive(false);
		m_LabelQuestCode.gameObject.SetActive(false);

		// 難易度
		var difficulty_strings = string.Empty;
		// One star message is appended per difficulty point: difficulty 3 gives three copies, and
		// 0 or less leaves the label empty.
		for (var i = 0; i < quest.difficulty; ++ i)
		{
			difficulty_strings += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.QUEST_DIFFICULTY_STAR);
		}
		m_LabelDifficulty.gameObject.SetActive(true);
		m_LabelDifficulty.text = difficulty_strings;

		// ゲートウェイアイコンを表示する
		m_SpriteGateway.gameObject.SetActive(true);

		// NEWアイコン
		m_IsNew = quest.QuestStatus == QuestModel.Param.Status.New;
		// Halfway and complete both count as cleared and the question icon stays off, so co-op
		// rows show only the full clear icon.
		var is_clear = quest.QuestStatus == QuestModel.Param.Status.ClearedHalfway ||
			quest.QuestStatus == QuestModel.Param.Status.ClearedComplete;
		m_SpriteNewBG.gameObject.SetActive(m_IsNew);

		// クリアアイコン
		m_SpriteClearBG.gameObject.SetActive(is_clear);
		m_SpriteClearQuestionBG.gameObject.SetActive(false);

		NewAnimation();
	}


	/// <summary>
	/// 高さ設定
	/// </summary>
	/// <returns></returns>
	public int GetHeight()
	{
		// Returns the background height set by the layout the last Open chose.
		return m_SpriteBG.height;
	}

	/// <summary>
	/// New アニメーション
	/// </summary>
	public void NewAnimation()
	{
		// Does nothing when not new; it does not stop a loop that is already running.
		if (m_IsNew)
		{
			NewAnimation(m_SpriteNewBG.gameObject, m_SpriteNewShine);
		}
	}

	/// <summary>
	/// アニメーション
	/// </summary>
	public void NewAnimation(GameObject obj, UISpriteAnimation spriteAnimation)
	{
		// Stopping the tween by name first keeps a restart from stacking a second loop on the same
		// object.
		iTween.StopByName(obj, "NewAnimation");

		var startScale = new Vector3(1.25f, 0.5f, 1f);

		// One cycle: snap to a squashed 1.25 x 0.5 scale, spring elastically to full size over
		// 0.75 s, reset the sprite animation, wait 2 s, snap back to the squashed scale in 0.01 s,
		// then call this method again, so the loop repeats until stopped by name.
		var blinkingStart = new System.Action(delegate()
		{
			// 点滅するボスのふち
			spriteAnimation.Reset();

			System.Action oncomplete = () => NewAnimation(obj, spriteAnimation);

			// スケール元に戻す
			iTween.ScaleTo(obj, iTween.Hash(
						"name", "NewAnimation",
						"scale", startScale,
						"islocal", true,
						"time", 0.01f,
						"delay", 2.0f,
						"oncomplete", oncomplete));
		});

		obj.transform.localScale = startScale;
		// 箱が飛び出るように
		iTween.ScaleTo(obj, iTween.Hash(
					"name", "NewAnimation",
					"scale", Vector3.one,
					"islocal", true,
					"time", 0.75f,
					"easetype", iTween.EaseType.easeOutElastic,
					"oncomplete", blinkingStart));
	}

	/// <summary>
	/// 表示の変更
	/// </summary>
	public virtual void ChangeViewMode(ViewMode mode)
	{
		// Name shows the name, main mission and submission icon pages; SubMission shows only the
		// submission detail page.
		m_PageName.gameObject.SetActive(mode == ViewMode.Name);
		m_PageMainMissionDetail.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionIcon.gameObject.SetActive(mode == ViewMode.Name);
		m_PageSubMissionDetail.gameObject.SetActive(mode == ViewMode.SubMission);

		// The flag overrides the mode, so the icon page stays hidden once DisableSubMissionIcon
		// has run; nothing in this class clears it.
		if (m_DisableSubMissionIcon4PQ)
		{
			m_PageSubMissionIcon.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only an object named "Button BG" forwards to the callback; any other name is ignored.
	/// </summary>
	void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button BG":
				if (m_OnButton != null)
				{
					m_OnButton(this);
				}
				break;
		}
	}

	public void DisableSubMissionIcon()
	{
		m_DisableSubMissionIcon4PQ = true;
		m_PageSubMissionIcon.gameObject.SetActive(false);
	}

	#endregion // 主要メソッド
}
