using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カード交換の確認: the prize character and the materials given for it; decide or back.
/// </summary>
public class UI_CardTradeDetail : MonoBehaviour
{
	/// <summary>
	/// Set by the owner; the panel passes itself and whether decide was pressed.
	/// </summary>
	public Action<UI_CardTradeDetail, bool> m_OnButton;

	[SerializeField] private UILabel m_LabelPrizeName;
	[SerializeField] private UILabel m_LabelMaterials;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;

	public void Open(CardModel.Param prize, List<CardTradeMaterial> materials)
	{
		m_LabelPrizeName.text = prize.name;
		var names = new List<string>();
		foreach (var material in materials)
		{
			names.Add(material.Name);
		}
		// One material per line; no materials give an empty label.
		m_LabelMaterials.text = string.Join("\n", names.ToArray());
		// Listeners are replaced on each Open, so they never stack.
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
