using UnityEngine;

/// <summary>
/// A banner on the area map (the event banner, the recharge banner): shown and answering taps only
/// while enabled.
/// </summary>
public class UI_EventBanner : MonoBehaviour
{
	[SerializeField]
	private Collider m_Collider = null;

	public void SetEnable(bool isEnable)
	{
		gameObject.SetActive(isEnable);
		if (m_Collider != null)
			m_Collider.enabled = isEnable;
	}
}
