using UnityEngine;

/// <summary>
/// The reward window of a world map area: the area's name and the character its clear gives.
/// </summary>
public class UI_WorldReward : MonoBehaviour
{
	[SerializeField]
	private UILabel		m_LabelAreaName	= null;
	[SerializeField]
	private UILabel		m_LabelReward	= null;

	private AreaModel.Param m_Area;

	public void Open(AreaModel.Param area)
	{
		m_Area = area;
		m_LabelAreaName.text = area.name;
		QuestListModel.AreaClear clear = area.questList != null ? area.questList.areaClear : null;
		m_LabelReward.text = (clear != null && clear.card != null) ? clear.card.name : string.Empty;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		m_Area = null;
		gameObject.SetActive(false);
	}

	public void CleanUpAssets()
	{
		m_Area = null;
	}

	private void OnClick()
	{
		Close();
	}
}
