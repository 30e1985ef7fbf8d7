using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 紋章図のマスの詳細: the skill of a tree item and, with it, the skills it follows that are not
/// learned yet: their effects and what learning them all costs. Learn (with soul and items) or
/// learn with crystals; close.
/// </summary>
public class UI_UnitEnhanceDetail : MonoBehaviour
{
	public enum ResultType
	{
		Normal,
		Crystal,
	}

	[NonSerialized] public UIPanel panel;
	[NonSerialized] public UI_UnitEnhanceTreeItem treeItem;
	public Action<ResultType, UI_UnitEnhanceDetail> m_OnClick;

	[SerializeField] private UILabel m_LabelEffect;
	[SerializeField] private UILabel m_LabelSoul;
	[SerializeField] private UILabel m_LabelCrystal;
	[SerializeField] private UILabel m_LabelItems;
	[SerializeField] private GameObject m_ButtonNormal;
	[SerializeField] private GameObject m_ButtonCrystal;
	[SerializeField] private GameObject m_ButtonClose;

	public void Setup(UnitModel.Param unit, UI_UnitEnhanceTreeItem item, out int totalCostCrystal, out string totalEffectNames)
	{
		treeItem = item;
		totalCostCrystal = 0;
		int totalSoul = 0;
		var names = new List<string>();
		var items = new List<string>();
		// The item and the items it follows, up to the first one already learned.
		for (var i = item; i != null && !i.m_Skill.IsLearned(); i = i.m_PrevItem)
		{
			var cost = i.m_Skill.learnCost;
			totalCostCrystal += cost.crystalNum;
			totalSoul += cost.soul;
			names.Add(string.Format("{0} +{1}", i.m_Skill.effectTypeName, i.m_Skill.baseVal));
			foreach (var need in cost.items)
			{
				items.Add(string.Format("{0} x{1}", need.name, need.num));
			}
		}
		totalEffectNames = string.Join("\n", names.ToArray());
		m_LabelEffect.text = totalEffectNames;
		m_LabelSoul.text = totalSoul.ToString();
		m_LabelCrystal.text = totalCostCrystal.ToString();
		m_LabelItems.text = string.Join("\n", items.ToArray());
		UIEventListener.Get(m_ButtonNormal).onClick = (go) => OnClick(ResultType.Normal);
		UIEventListener.Get(m_ButtonCrystal).onClick = (go) => OnClick(ResultType.Crystal);
		UIEventListener.Get(m_ButtonClose).onClick = (go) => Close(() => Destroy(gameObject));
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close(Action onComplete)
	{
		gameObject.SetActive(false);
		if (onComplete != null)
		{
			onComplete();
		}
	}

	private void OnClick(ResultType type)
	{
		if (m_OnClick != null)
		{
			m_OnClick(type, this);
		}
	}
}
