using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// アイテム一覧のタブ: the held items of the tab's kind, one row each with its name and number; a
/// tap hands the item on. This tab shows the items that are neither runes nor consumables.
/// </summary>
public class UI_ItemTab : MonoBehaviour
{
	[SerializeField] protected UILabel m_LabelItemNotFound;
	[SerializeField] protected UIGrid m_Grid;

	public Action<ItemModel.Param> OnPushItem;

	protected List<ItemModel.Param> m_Items = new List<ItemModel.Param>();
	private List<GameObject> m_Rows = new List<GameObject>();

	protected virtual bool IsDisplayItem(ItemModel.Param item)
	{
		return item.CategoryGroup_ != ItemModel.Param.CategoryGroup.Rune
			&& item.CategoryGroup_ != ItemModel.Param.CategoryGroup.Consumption;
	}

	public void Open(List<ItemModel.Param> items)
	{
		RefreshItems(items);
	}

	public void RefreshItems(List<ItemModel.Param> items)
	{
		foreach (var row in m_Rows)
		{
			Destroy(row);
		}
		m_Rows.Clear();
		m_Items = items.Where(i => i.num > 0 && IsDisplayItem(i)).ToList();
		m_LabelItemNotFound.gameObject.SetActive(m_Items.Count == 0);
		for (int i = 0; i < m_Items.Count; i++)
		{
			var item = m_Items[i];
			var row = new GameObject("Item " + i);
			row.transform.parent = m_Grid.transform;
			row.transform.localScale = Vector3.one;
			row.AddComponent<UILabel>().text = string.Format("{0} x{1}", item.name, item.num);
			row.AddComponent<BoxCollider>();
			UIEventListener.Get(row).onClick = (go) =>
			{
				if (OnPushItem != null)
				{
					OnPushItem(item);
				}
			};
			m_Rows.Add(row);
		}
		m_Grid.Reposition();
	}
}
