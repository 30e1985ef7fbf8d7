using System;
using UnityEngine;

/// <summary>
/// 消費アイテムのタブ: the held consumables; its market button opens the black market.
/// </summary>
public class UI_ConsumptionItemTab : UI_ItemTab
{
	public Action<bool> m_OnOpenBlackMarket;

	protected override bool IsDisplayItem(ItemModel.Param item)
	{
		return item.CategoryGroup_ == ItemModel.Param.CategoryGroup.Consumption;
	}

	private void OnButton(GameObject buttonObj)
	{
		if (buttonObj.name == "Button BlackMarket" && m_OnOpenBlackMarket != null)
		{
			m_OnOpenBlackMarket(true);
		}
	}
}
