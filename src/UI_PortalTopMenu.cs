using UnityEngine;

/// <summary>
/// ポータルのトップ: the list of co-op missions and event missions.
/// </summary>
public class UI_PortalTopMenu : MonoBehaviour
{
	[SerializeField]
	UI_PortalMissionListMenu m_MissionList;

	public UI_Portal Owner { get; set; }

	public void Open()
	{
		m_MissionList.Owner = gameObject;
		m_MissionList.Portal = Owner;
		m_MissionList.Open();
	}

	public void Close()
	{
		m_MissionList.Close();
	}
}
