using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 頭装備の装備枠: the player's accessories to put on the edited unit, one row each. A tap marks
/// an accessory; decide or back closes on the marked one; the weapon button saves it and goes back
/// to the weapon list.
/// </summary>
public class UI_AccessoryEquipList : MonoBehaviour
{
	public Camera m_CameraPlayer;

	public Action<AccessoryModel.Param> m_OnClose;
	public Action m_OnSwitchWeapon;
	public Action<AccessoryModel.Param> m_OnUpdateAccessory;

	[SerializeField] private GameObject m_Root;
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_ModelRoot;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;
	[SerializeField] private GameObject m_ButtonWeapon;

	private UnitModel.Param m_EditUnit;
	private AccessoryModel.Param m_CurrentAccessory;
	private List<AccessoryModel.Param> m_Accessories = new List<AccessoryModel.Param>();
	private List<GameObject> m_Rows = new List<GameObject>();

	public Player Player { get; private set; }

	public void Setup(UnitModel.Param unit)
	{
		m_EditUnit = unit;
		m_CurrentAccessory = unit.Accessory;
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => Close(m_CurrentAccessory);
		UIEventListener.Get(m_ButtonBack).onClick = (go) => ChancelEvent();
		UIEventListener.Get(m_ButtonWeapon).onClick = (go) =>
		{
			if (m_OnUpdateAccessory != null)
			{
				m_OnUpdateAccessory(m_CurrentAccessory);
			}
		};
	}

	/// <summary>
	/// Shows the list again (from the weapon list).
	/// </summary>
	public void Resume()
	{
		ClearList();
		m_Root.SetActive(true);
		m_Accessories = new List<AccessoryModel.Param>(Singleton<GlobalDataManager>.I.m_Player.stockAccessories);
		m_Rows = UI_AccessoryEditList.CreateRows(m_Grid, m_Accessories, (accessory) =>
		{
			m_CurrentAccessory = accessory;
			RefreshRows();
		});
		RefreshRows();
	}

	public void ClearList()
	{
		foreach (var row in m_Rows)
		{
			Destroy(row);
		}
		m_Rows.Clear();
	}

	/// <summary>
	/// 戻る: closes on the accessory marked now.
	/// </summary>
	public void ChancelEvent()
	{
		Close(m_CurrentAccessory);
	}

	public void SetModelParent(Player player, Vector3 pos)
	{
		Player = player;
		if (player == null)
		{
			return;
		}
		player.transform.parent = m_ModelRoot.transform;
		player.transform.localPosition = pos;
	}

	private void Close(AccessoryModel.Param accessory)
	{
		if (m_OnClose != null)
		{
			m_OnClose(accessory);
		}
	}

	private void RefreshRows()
	{
		for (int i = 0; i < m_Rows.Count; i++)
		{
			bool isSelected = m_CurrentAccessory != null && m_Accessories[i].uaId == m_CurrentAccessory.uaId;
			m_Rows[i].GetComponent<UILabel>().text = (isSelected ? "* " : string.Empty) + m_Accessories[i].name;
		}
	}
}
