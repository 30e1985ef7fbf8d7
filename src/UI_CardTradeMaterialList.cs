using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カード交換の素材一覧: the characters and items that may be given, one unit item each. Taps pick
/// up to MaterialCount of them: a character once (a tap again puts it back), an item once a tap
/// while any is held (a tap when none can be added puts its picks back). Decide hands the picks on,
/// back hands on none.
/// </summary>
public class UI_CardTradeMaterialList : MonoBehaviour
{
	public int MaterialCount = 1;

	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UILabel m_LabelSelectCount;
	[SerializeField] private UILabel m_LabelSelected;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;

	private List<CardTradeMaterial> m_Selected = new List<CardTradeMaterial>();
	private List<UI_UnitListItem> m_Items = new List<UI_UnitListItem>();

	public void Open(List<UnitModel.Param> units, List<ItemModel.Param> items, Action<List<CardTradeMaterial>> onClick)
	{
		Clear();
		foreach (var unit in units)
		{
			AddItem("Card " + m_Items.Count).Open(unit, UI_UnitListItem.ParamShowType.Name);
		}
		foreach (var item in items)
		{
			AddItem("Item " + m_Items.Count).Open(item, UI_UnitListItem.ParamShowType.Name);
		}
		m_Grid.Reposition();
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => onClick(new List<CardTradeMaterial>(m_Selected));
		UIEventListener.Get(m_ButtonBack).onClick = (go) => onClick(null);
		RefreshSelected();
	}

	private UI_UnitListItem AddItem(string name)
	{
		var go = Instantiate(Resources.Load(UI_UnitListItem.UI_PATH_RAW)) as GameObject;
		go.name = name;
		go.transform.parent = m_Grid.transform;
		go.transform.localScale = Vector3.one;
		var listItem = go.GetComponent<UI_UnitListItem>();
		listItem.m_OnClick = OnSelect;
		m_Items.Add(listItem);
		return listItem;
	}

	public void Clear()
	{
		foreach (var item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
		m_Selected.Clear();
	}

	/// <summary>
	/// A character that stands in a deck's hand is not given away.
	/// </summary>
	private void OnSelect(UI_UnitListItem listItem)
	{
		if (listItem.Type == UI_UnitListItem.UnitType.ItemAsUnit)
		{
			if (m_Selected.Count < MaterialCount && listItem.ItemStockNum > 0)
			{
				m_Selected.Add(new CardTradeMaterial(listItem.m_Item));
				listItem.ItemStockMinusNum++;
			}
			else
			{
				m_Selected.RemoveAll(m => m.Item == listItem.m_Item);
				listItem.ItemStockMinusNum = 0;
			}
			listItem.UpdateItemNumLabel();
		}
		else
		{
			var picked = m_Selected.FirstOrDefault(m => m.Unit == listItem.m_Unit);
			if (picked != null)
			{
				m_Selected.Remove(picked);
			}
			else if (m_Selected.Count < MaterialCount && !listItem.m_Unit.Card.IsInDeckMember)
			{
				m_Selected.Add(new CardTradeMaterial(listItem.m_Unit));
			}
		}
		RefreshSelected();
	}

	private void RefreshSelected()
	{
		m_LabelSelected.text = string.Join("\n", m_Selected.Select(m => m.Name).ToArray());
		m_LabelSelectCount.text = string.Format("{0}/{1}", m_Selected.Count, MaterialCount);
	}
}
