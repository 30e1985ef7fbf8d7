using System;
using UnityEngine;

/// <summary>
/// The daily bonus window: the day's login count and the bonus got; tapping it closes it.
/// </summary>
public class UI_DailyBonus : MonoBehaviour
{
	[SerializeField]
	private UILabel m_LabelDay		= null;
	[SerializeField]
	private UILabel m_LabelBonus	= null;

	private Action m_OnClose;

	public void Open(DailyBonusModel.Param bonus, Action onClose)
	{
		m_OnClose = onClose;
		m_LabelDay.text		= bonus.loginBonus.dayNumber.ToString();
		m_LabelBonus.text	= bonus.loginBonus.getLoginBonus.name;
	}

	private void OnClick()
	{
		Action onClose = m_OnClose;
		m_OnClose = null;
		if (onClose != null)
			onClose();
	}
}
