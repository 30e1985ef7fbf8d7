using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カード交換の交換先一覧: the characters to be had by trade, one row each, with the number of
/// materials a trade takes and the trade's description. A tap on a row picks its character;
/// back picks none.
/// </summary>
public class UI_CardTradePrizeList : MonoBehaviour
{
	public Action m_OnClickDescription;

	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UILabel m_LabelMaterialCount;
	[SerializeField] private UILabel m_LabelDescription;
	[SerializeField] private GameObject m_ButtonBack;
	[SerializeField] private GameObject m_ButtonDescription;

	private List<GameObject> m_Rows = new List<GameObject>();

	public int TradeMaterialCount
	{
		set { m_LabelMaterialCount.text = value.ToString(); }
	}

	public string TradeDescription
	{
		set { m_LabelDescription.text = value; }
	}

	public void Open(List<UnitModel.Param> units, Action<UnitModel.Param> onClick)
	{
		Clear();
		for (int i = 0; i < units.Count; i++)
		{
			var unit = units[i];
			var row = new GameObject("Prize " + i);
			row.transform.parent = m_Grid.transform;
			row.transform.localScale = Vector3.one;
			row.AddComponent<UILabel>().text = unit.Card.name;
			row.AddComponent<BoxCollider>();
			UIEventListener.Get(row).onClick = (go) => onClick(unit);
			m_Rows.Add(row);
		}
		m_Grid.Reposition();
		UIEventListener.Get(m_ButtonBack).onClick = (go) => onClick(null);
		UIEventListener.Get(m_ButtonDescription).onClick = (go) =>
		{
			if (m_OnClickDescription != null)
			{
				m_OnClickDescription();
			}
		};
	}

	public void Clear()
	{
		foreach (var row in m_Rows)
		{
			Destroy(row);
		}
		m_Rows.Clear();
	}
}
