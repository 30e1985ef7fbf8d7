using System;
using UnityEngine;

/// <summary>
/// 紋章図の一マス: one skill of the tree, its label (the effect and its value), and the item of
/// the skill it follows. A tap hands the item to the tree.
/// </summary>
public class UI_UnitEnhanceTreeItem : MonoBehaviour
{
	/// <summary>
	/// The label over an item: its backing and its text.
	/// </summary>
	public class Label : MonoBehaviour
	{
		public UISprite bg;
		public UILabel text;
	}

	[NonSerialized] public SkillTreeListModel.Skill m_Skill;
	[NonSerialized] public UI_UnitEnhanceTreeItem m_PrevItem;
	public Label m_Label;
	public Action<UI_UnitEnhanceTreeItem> m_OnClick;

	/// <summary>
	/// The page of the menu that the skill changes: skill types 1 to 3 are the parameter, status
	/// block and skill pages.
	/// </summary>
	public UI_UnitEnhanceTreeMenu.MenuType GetMenuType()
	{
		var type = (UI_UnitEnhanceTreeMenu.MenuType)(m_Skill.type - 1);
		return (type >= UI_UnitEnhanceTreeMenu.MenuType.Parameter && type < UI_UnitEnhanceTreeMenu.MenuType.Max) ? type : UI_UnitEnhanceTreeMenu.MenuType.Unknown;
	}

	public void UpdateView()
	{
		m_Label.text.text = string.Format("{0} +{1}", m_Skill.effectTypeName, m_Skill.baseVal);
		m_Label.bg.alpha = m_Skill.IsLearned() ? 0.7529412f : 0.3f;
	}

	private void OnClick()
	{
		if (m_OnClick != null)
		{
			m_OnClick(this);
		}
	}
}
