using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 紋章図(ソウルボード): a character's skill tree. Open asks the server for the tree, lays out one
/// item per skill (each linked to the skill it follows) and opens the menu beside it; a tap on an
/// item opens its detail in the menu, from which the skill is learned.
/// </summary>
public class UI_UnitEnhanceTree : MonoBehaviour
{
	public Action m_OnClose;

	public UnitModel.Param m_Unit;
	public DeckUserCardDetailModel.CardDetail m_CardDetail = new DeckUserCardDetailModel.CardDetail();
	public List<SkillTreeListModel.ExceedCost> m_ExceedCosts = new List<SkillTreeListModel.ExceedCost>();
	public SkillTreeListModel.ExceedAddParam m_ExceedAddParam = new SkillTreeListModel.ExceedAddParam();

	/// <summary>
	/// 一マスの間隔
	/// </summary>
	[SerializeField] private float m_ItemSpace = 120f;
	[SerializeField] private UI_UnitEnhanceTreeMenu m_Menu;
	[SerializeField] private GameObject m_TreeRoot;
	[SerializeField] private Animation m_LimitBreakAnimation;

	private List<UI_UnitEnhanceTreeItem> m_Items = new List<UI_UnitEnhanceTreeItem>();
	private GameObject m_TutorialFinger;

	public void Open(Player chara, UnitModel.Param unit)
	{
		m_Unit = unit;
		transform.localScale = Vector3.one;
		transform.localPosition = Vector3.zero;
		RequestList(chara);
	}

	private void RequestList(Player chara)
	{
		var sendParam = new SkillTreeListSendParam();
		sendParam.ucId = m_Unit.ucId;
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<SkillTreeListSendParam, SkillTreeListModel>(SkillTreeListModel.URL, sendParam, (ret) =>
		{
			if (ret.Error != App.Network.Error.None)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (sel) =>
				{
					if (sel == Dialog.Result.Yes)
					{
						RequestList(chara);
					}
					else
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			m_CardDetail = ret.result.cardDetail;
			m_ExceedCosts = ret.result.exceedCost;
			m_ExceedAddParam = ret.result.exceedAddParam;
			m_Unit.Card += m_CardDetail;
			CreateItems(ret.result.skills);
			m_Menu.gameObject.SetActive(true);
			m_Menu.Open(this, chara, m_Unit);
			TutorialEnhance();
		});
	}

	private void CreateItems(List<SkillTreeListModel.Skill> skills)
	{
		foreach (var item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
		foreach (var skill in skills)
		{
			var go = Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTreeItem")) as GameObject;
			go.name = "Item " + skill.no;
			go.transform.parent = m_TreeRoot.transform;
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = skill.pos * m_ItemSpace;
			var item = go.GetComponent<UI_UnitEnhanceTreeItem>();
			item.m_Skill = skill;
			item.m_OnClick = (i) => m_Menu.OpenDetail(i);
			m_Items.Add(item);
		}
		foreach (var item in m_Items)
		{
			item.m_PrevItem = m_Items.FirstOrDefault(i => i.m_Skill.no == item.m_Skill.prevNo && i != item);
		}
		UpdateViewAll();
	}

	/// <summary>
	/// Shows each item as its skill stands now.
	/// </summary>
	public void UpdateViewAll()
	{
		foreach (var item in m_Items)
		{
			item.UpdateView();
		}
	}

	/// <summary>
	/// Learns a skill: on success the tree, the items, the cards, the player's status and the
	/// card's detail are taken from the answer, and onComplete gets true.
	/// </summary>
	public void RequestLearnSkill(SkillTreeLearnSkillSendParam sendParam, Action<bool> onComplete)
	{
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		Singleton<NetworkManager>.I.Request<SkillTreeLearnSkillSendParam, SkillTreeLearnSkillModel>(SkillTreeLearnSkillModel.URL, sendParam, (ret) =>
		{
			switch (ret.Error)
			{
				case App.Network.Error.None:
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
					var player = Singleton<GlobalDataManager>.I.m_Player;
					player.stockItems = ret.result.items;
					player.status = ret.result.userStatus;
					var card = ret.result.cards.FirstOrDefault(c => c.ucId == m_Unit.ucId);
					if (card != null)
					{
						m_Unit.Card = card;
						player.UpdateCard(card);
					}
					m_CardDetail = ret.result.cardDetail;
					m_Unit.Card += m_CardDetail;
					foreach (var skill in ret.result.skills)
					{
						var item = m_Items.FirstOrDefault(i => i.m_Skill.no == skill.no);
						if (item != null)
						{
							item.m_Skill.learnStatus = skill.learnStatus;
						}
					}
					Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
					onComplete(true);
					break;
				case App.Network.Error.ERR_SKILL_LIMIT_BREAK_TIME_OVER:
				default:
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, (sel) =>
					{
						Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
						onComplete(false);
					});
					break;
			}
		});
	}

	/// <summary>
	/// 限界突破演出
	/// </summary>
	public void PlayLimitBreakScene(Action onComplete)
	{
		StartCoroutine(PlayLimitBreakSceneImpl(onComplete));
	}

	private IEnumerator PlayLimitBreakSceneImpl(Action onComplete)
	{
		m_LimitBreakAnimation.Play("LimitBreak");
		while (m_LimitBreakAnimation != null && m_LimitBreakAnimation.isPlaying)
		{
			yield return null;
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 全体表示: the whole board without the menu's details.
	/// </summary>
	public void FullOpen()
	{
		m_Menu.CloseDetails();
	}

	/// <summary>
	/// During the soul board tutorial a finger points at the first item still to be learned.
	/// </summary>
	public void TutorialEnhance()
	{
		if (m_TutorialFinger != null)
		{
			Destroy(m_TutorialFinger);
			m_TutorialFinger = null;
		}
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsSoulBoardTutorial())
		{
			return;
		}
		var target = m_Items.FirstOrDefault(i => !i.m_Skill.IsLearned());
		if (target == null)
		{
			return;
		}
		m_TutorialFinger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		m_TutorialFinger.transform.parent = target.transform;
		m_TutorialFinger.transform.localScale = Vector3.one;
		m_TutorialFinger.transform.localPosition = Vector3.zero;
	}

	public void Close()
	{
		m_Menu.Close();
		if (m_OnClose != null)
		{
			m_OnClose();
		}
	}
}
