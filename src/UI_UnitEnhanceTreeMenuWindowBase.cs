using UnityEngine;

/// <summary>
/// A page of the tree menu (parameters, status blocks, skills): the character's values, and a
/// preview of what a tree item or a limit break adds to them.
/// </summary>
public class UI_UnitEnhanceTreeMenuWindowBase : MonoBehaviour
{
	public UnitModel.Param unit;
	public DeckUserCardDetailModel.CardDetail cardDetail;

	[SerializeField] protected UILabel m_LabelPreview;

	/// <summary>
	/// Shows what the item's skill adds.
	/// </summary>
	public virtual void PreviewOn(UI_UnitEnhanceTreeItem item)
	{
		m_LabelPreview.gameObject.SetActive(true);
		m_LabelPreview.text = string.Format("{0} +{1}", item.m_Skill.effectTypeName, item.m_Skill.baseVal);
	}

	/// <summary>
	/// Shows what the next limit break adds.
	/// </summary>
	public virtual void PreviewOn(int exceedCnt, SkillTreeListModel.ExceedAddParam addParam)
	{
		m_LabelPreview.gameObject.SetActive(true);
		m_LabelPreview.text = string.Format("HP +{0} SP +{1} ATK +{2} DEF +{3} HIT +{4} AGI +{5}",
			addParam.hp, addParam.sp, addParam.atk, addParam.def, addParam.hit, addParam.agi);
	}

	public virtual void PreviewOff()
	{
		m_LabelPreview.gameObject.SetActive(false);
	}
}
