using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// カード交換の交換先一覧: the characters to be had by trade, one unit item each, with the number
/// of materials a trade takes and the trade's description. A tap on an item picks its character;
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

	private List<UI_UnitListItem> m_Items = new List<UI_UnitListItem>();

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
			var go = Instantiate(Resources.Load(UI_UnitListItem.UI_PATH_RAW)) as GameObject;
			go.name = "Prize " + i;
			go.transform.parent = m_Grid.transform;
			go.transform.localScale = Vector3.one;
			var item = go.GetComponent<UI_UnitListItem>();
			item.Open(units[i], UI_UnitListItem.ParamShowType.Name);
			item.m_OnClick = (it) => onClick(it.m_Unit);
			m_Items.Add(item);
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
		foreach (var item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
	}
}
