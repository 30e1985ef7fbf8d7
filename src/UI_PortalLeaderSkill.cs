using UnityEngine;

/// <summary>
/// The leader skill of the co-op room leader's unit: its name and description.
/// </summary>
public class UI_PortalLeaderSkill : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelName			= null;
	[SerializeField]
	private UILabel m_LabelDescription	= null;
	[SerializeField]
	private GameObject m_Root			= null;

	public void Open(UnitModel.Param unit)
	{
		m_LabelName.text		= unit.Card.LeaderSkillName;
		m_LabelDescription.text	= unit.Card.LeaderSkillDescription;
	}

	public void SetShow(bool isShow)
	{
		m_Root.SetActive(isShow);
	}
}
