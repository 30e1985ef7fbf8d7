using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 武器交換の確認: the weapon to receive and the weapons given for it; decide or back.
/// </summary>
public class UI_WeaponTradeDetail : MonoBehaviour
{
	public Action<UI_WeaponTradeDetail, bool> m_OnButton;

	[SerializeField] private UILabel m_LabelPrizeName;
	[SerializeField] private UILabel m_LabelMaterials;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;

	public void Open(WeaponModel.Param prize, List<WeaponModel.Param> materials)
	{
		m_LabelPrizeName.text = prize.name;
		var names = new List<string>();
		foreach (var weapon in materials)
		{
			names.Add(weapon.name);
		}
		// One material name per line; an empty list gives an empty label.
		m_LabelMaterials.text = string.Join("\n", names.ToArray());
		// Assigning replaces the handlers from an earlier Open, so one click is reported only
		// once.
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => OnButton(true);
		UIEventListener.Get(m_ButtonBack).onClick = (go) => OnButton(false);
	}

	private void OnButton(bool isDecide)
	{
		if (m_OnButton != null)
		{
			m_OnButton(this, isDecide);
		}
	}
}
