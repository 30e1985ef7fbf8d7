using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 限界突破ボタン: one rainbow star for each limit break done; a tap opens the limit break
/// detail of the tree menu it stands in.
/// </summary>
public class UI_UnitEnhanceTreeMenuLimitBreakButton : MonoBehaviour
{
	[SerializeField] private List<RainbowStarIcon> m_Rainbows;

	/// <summary>
	/// Lights the index-th star.
	/// </summary>
	public void SetupRainbow(int index)
	{
		if (index < 0 || index >= m_Rainbows.Count)
		{
			return;
		}
		m_Rainbows[index].gameObject.SetActive(true);
		m_Rainbows[index].StartRainbow();
	}

	private void OnClick()
	{
		var menu = NGUITools.FindInParents<UI_UnitEnhanceTreeMenu>(gameObject);
		if (menu != null)
		{
			menu.DispLimitBreakDetail();
		}
	}
}
