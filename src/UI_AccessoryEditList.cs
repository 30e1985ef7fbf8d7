using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 頭装備の売却一覧: the player's accessories, one row each. Taps collect up to ten accessories
/// that no deck unit wears; decide closes with them (GetSelectedList), back closes with none; the
/// weapon button goes back to the weapon sell list.
/// </summary>
public class UI_AccessoryEditList : MonoBehaviour
{
	public const int SELL_SELECT_MAX = 10;

	public Action<AccessoryModel.Param> m_OnClose;
	public Action m_OnSwitchWeapon;
	public Action<AccessoryModel.Param> m_OnUpdateAccessory;

	[SerializeField] private GameObject m_Root;
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private UILabel m_LabelGold;
	[SerializeField] private UILabel m_LabelMoney;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;
	[SerializeField] private GameObject m_ButtonWeapon;

	private List<AccessoryModel.Param> m_Accessories = new List<AccessoryModel.Param>();
	private List<AccessoryModel.Param> m_Selected = new List<AccessoryModel.Param>();
	private List<GameObject> m_Rows = new List<GameObject>();

	/// <summary>
	/// One row per accessory under the grid, named "Accessory i", showing its name; a tap hands
	/// the accessory to onSelect.
	/// </summary>
	public static List<GameObject> CreateRows(UIGrid grid, List<AccessoryModel.Param> accessories, Action<AccessoryModel.Param> onSelect)
	{
		var rows = new List<GameObject>();
		for (int i = 0; i < accessories.Count; i++)
		{
			var accessory = accessories[i];
			var row = new GameObject("Accessory " + i);
			row.transform.parent = grid.transform;
			row.transform.localScale = Vector3.one;
			row.AddComponent<UILabel>().text = accessory.name;
			row.AddComponent<BoxCollider>();
			UIEventListener.Get(row).onClick = (go) => onSelect(accessory);
			rows.Add(row);
		}
		grid.Reposition();
		return rows;
	}

	public void Setup()
	{
		m_Selected.Clear();
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => Close();
		UIEventListener.Get(m_ButtonBack).onClick = (go) =>
		{
			m_Selected.Clear();
			Close();
		};
		UIEventListener.Get(m_ButtonWeapon).onClick = (go) =>
		{
			if (m_OnSwitchWeapon != null)
			{
				m_OnSwitchWeapon();
			}
		};
	}

	/// <summary>
	/// Shows the list again (from the weapon sell list).
	/// </summary>
	public void Resume()
	{
		ClearList();
		m_Root.SetActive(true);
		m_Accessories = new List<AccessoryModel.Param>(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
		m_Rows = CreateRows(m_Grid, m_Accessories, OnSelect);
		RefreshRows();
		UpdateGoldLabel();
	}

	/// <summary>
	/// Opens again after a declined sale, with nothing selected.
	/// </summary>
	public void ReOpen()
	{
		m_Selected.Clear();
		Resume();
	}

	public void ClearList()
	{
		foreach (var row in m_Rows)
		{
			Destroy(row);
		}
		m_Rows.Clear();
	}

	public List<AccessoryModel.Param> GetSelectedList()
	{
		return new List<AccessoryModel.Param>(m_Selected);
	}

	public void UpdateGoldLabel()
	{
		m_LabelGold.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString();
	}

	/// <summary>
	/// メニュー移動: the list is put away before the scene change goes on.
	/// </summary>
	public void menuButtonAccessoryUpdate(Action oncomplete)
	{
		ClearList();
		if (oncomplete != null)
		{
			oncomplete();
		}
	}

	private void OnSelect(AccessoryModel.Param accessory)
	{
		if (m_Selected.Contains(accessory))
		{
			m_Selected.Remove(accessory);
		}
		else if (!IsEquipped(accessory) && m_Selected.Count < SELL_SELECT_MAX)
		{
			m_Selected.Add(accessory);
		}
		RefreshRows();
	}

	private bool IsEquipped(AccessoryModel.Param accessory)
	{
		return Singleton<GlobalDataManager>.I.m_Player.decks.Any(d => d.units.Any(u => u.uaId == accessory.uaId));
	}

	private void Close()
	{
		if (m_OnClose != null)
		{
			m_OnClose(null);
		}
	}

	private void RefreshRows()
	{
		int money = 0;
		for (int i = 0; i < m_Rows.Count; i++)
		{
			bool isSelected = m_Selected.Contains(m_Accessories[i]);
			m_Rows[i].GetComponent<UILabel>().text = (isSelected ? "* " : string.Empty) + m_Accessories[i].name;
			if (isSelected)
			{
				money += m_Accessories[i].sMoney;
			}
		}
		m_LabelMoney.text = money.ToString();
	}
}
