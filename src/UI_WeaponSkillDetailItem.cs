using UnityEngine;

/// <summary>
/// One skill row of a detail window: the skill's name and description. Set up with no skill, the
/// row is blank, and hidden when asked.
/// </summary>
public class UI_WeaponSkillDetailItem : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName	= null;
	[SerializeField]
	private UILabel m_LabelDesc	= null;
	[SerializeField]
	private UIWidget m_Widget	= null;

	public int ItemHeight
	{
		get { return m_Widget.height; }
	}

	public void Setup(UI_WeaponSkillDetail.Skill skill, bool isHide = false)
	{
		m_LabelName.text = skill != null ? skill.Name : string.Empty;
		m_LabelDesc.text = skill != null ? skill.Desc : string.Empty;
		if (isHide)
			gameObject.SetActive(false);
	}
}
