using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// 武器一覧: the weapons to equip, enhance, evolve, sell or trade, one item each. A tap on an item
/// picks its weapon: enhance, evolve and trade-prize lists close on it at once, the equip list
/// marks it until decided; sell and trade-material lists collect several weapons (never one that a
/// deck unit holds) until decide. Back closes with no weapon (the equip list: with the one it holds).
/// </summary>
public class UI_WeaponEditList : MonoBehaviour
{
	public enum MODE
	{
		EQUIPMENT,
		ENHANCE,
		EVOL,
		SELL,
		TRADE_PRIZE,
		TRADE_MATERIAL,
	}

	/// <summary>
	/// 売却で一度に選べる数
	/// </summary>
	public const int SELL_SELECT_MAX = 10;

	public MODE mMode = MODE.EQUIPMENT;

	/// <summary>
	/// 交換素材の数(サーバーが決める)
	/// </summary>
	public int TRADE_SELECT_MAX = 1;

	public Camera cameraPlayer;

	public Action<WeaponModel.Param> m_OnClose;
	public Action m_OnSwitchAccessory;
	public Action<WeaponModel.Param> m_OnUpdateWeapon;
	public Action m_OnClickDescription;

	/// <summary>
	/// 選択中の武器(売却、交換素材)
	/// </summary>
	public List<WeaponModel.Param> m_SelectWeapons = new List<WeaponModel.Param>();

	[SerializeField] private GameObject m_Root;
	[SerializeField] private UIGrid m_Grid;
	[SerializeField] private GameObject m_ModelRoot;
	[SerializeField] private UILabel m_LabelMoney;
	[SerializeField] private UILabel m_LabelGold;
	[SerializeField] private UILabel m_LabelSelectCount;
	[SerializeField] private UILabel m_LabelSelected;
	[SerializeField] private GameObject m_ButtonDecide;
	[SerializeField] private GameObject m_ButtonBack;
	[SerializeField] private GameObject m_ButtonAccessory;
	[SerializeField] private GameObject m_ButtonDescription;

	private List<WeaponModel.Param> m_Weapons = new List<WeaponModel.Param>();
	private List<UnitModel.Param> m_Equipments = new List<UnitModel.Param>();
	private UnitModel.Param m_EditUnit;
	private WeaponModel.Param m_CurrentWeapon;
	private List<UI_WeaponEditListItem> m_Items = new List<UI_WeaponEditListItem>();
	private GameObject m_TutorialFinger;

	public Player Player { get; private set; }

	public void Open(List<WeaponModel.Param> weapons, Vector3 pos, List<UnitModel.Param> equipments = null, UnitModel.Param unit = null)
	{
		ClearList();
		m_Root.SetActive(true);
		m_Root.transform.localPosition = pos;
		m_Weapons = new List<WeaponModel.Param>(weapons);
		m_Equipments = (equipments != null) ? equipments : new List<UnitModel.Param>();
		m_EditUnit = unit;
		m_CurrentWeapon = (unit != null) ? unit.Weapon : null;
		m_SelectWeapons = new List<WeaponModel.Param>();

		bool isMulti = (mMode == MODE.SELL || mMode == MODE.TRADE_MATERIAL);
		m_ButtonDecide.SetActive(isMulti || mMode == MODE.EQUIPMENT);
		m_ButtonAccessory.SetActive((mMode == MODE.EQUIPMENT || mMode == MODE.SELL) && Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory);
		m_ButtonDescription.SetActive(mMode == MODE.TRADE_PRIZE || mMode == MODE.TRADE_MATERIAL);
		UIEventListener.Get(m_ButtonDecide).onClick = (go) => OnDecide();
		UIEventListener.Get(m_ButtonBack).onClick = (go) => OnCancelEvent();
		UIEventListener.Get(m_ButtonAccessory).onClick = (go) => OnSwitchAccessory();
		UIEventListener.Get(m_ButtonDescription).onClick = (go) => { if (m_OnClickDescription != null) m_OnClickDescription(); };

		for (int i = 0; i < m_Weapons.Count; i++)
		{
			var weapon = m_Weapons[i];
			var go = Instantiate(Resources.Load("UI/Prefabs/UI_WeaponEditListItem")) as GameObject;
			go.name = "Weapon " + i;
			go.transform.parent = m_Grid.transform;
			go.transform.localScale = Vector3.one;
			var item = go.GetComponent<UI_WeaponEditListItem>();
			item.Open(weapon, false);
			item.SetEquiped(GetEquipUnit(weapon) != null);
			item.LoadWeaponObject();
			item.m_OnClick = (it) => OnSelect(it.Weapon);
			m_Items.Add(item);
		}
		m_Grid.Reposition();
		RefreshSelected();
	}

	public void ClearList()
	{
		foreach (var item in m_Items)
		{
			Destroy(item.gameObject);
		}
		m_Items.Clear();
		if (m_TutorialFinger != null)
		{
			Destroy(m_TutorialFinger);
			m_TutorialFinger = null;
		}
	}

	/// <summary>
	/// Closes the list; a decided close hands the picked weapon on, else nothing is reported.
	/// </summary>
	public void Close(bool isDecide)
	{
		var weapon = m_CurrentWeapon;
		ClearList();
		gameObject.SetActive(false);
		if (isDecide && m_OnClose != null)
		{
			m_OnClose(weapon);
		}
	}

	/// <summary>
	/// 戻る: the equip list closes on the weapon it holds now, the other lists on none.
	/// </summary>
	public void OnCancelEvent()
	{
		m_SelectWeapons.Clear();
		if (m_OnClose != null)
		{
			m_OnClose(mMode == MODE.EQUIPMENT ? m_CurrentWeapon : null);
		}
	}

	/// <summary>
	/// The unit other than the edited one that holds the picked weapon, which loses it when the
	/// pick is saved; null when none does.
	/// </summary>
	public UnitModel.Param GetSnatchedUnit()
	{
		if (m_CurrentWeapon == null || m_EditUnit == null)
		{
			return null;
		}
		return m_Equipments.FirstOrDefault(u => u.uwId == m_CurrentWeapon.uwId && u.ueId != m_EditUnit.ueId);
	}

	/// <summary>
	/// Takes over the shown character (from the accessory list).
	/// </summary>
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

	/// <summary>
	/// Hides the list until Resume brings it back.
	/// </summary>
	public void ReadyToEaseInUI()
	{
		m_Root.SetActive(false);
	}

	public void Resume()
	{
		m_Root.SetActive(true);
		RefreshSelected();
	}

	/// <summary>
	/// 所持金と売却額
	/// </summary>
	public void UpdateMoney(int money = 0)
	{
		m_LabelMoney.text = money.ToString();
		m_LabelGold.text = Singleton<GlobalDataManager>.I.m_Player.status.gold.ToString();
	}

	/// <summary>
	/// During the weapon enhance tutorial a finger points at the first weapon.
	/// </summary>
	public void UpdateTutorialFinger()
	{
		if (m_TutorialFinger != null)
		{
			Destroy(m_TutorialFinger);
			m_TutorialFinger = null;
		}
		if (!Singleton<GlobalDataManager>.I.m_Tutorial.IsWeaponEnhanceTutorial() || m_Items.Count == 0)
		{
			return;
		}
		m_TutorialFinger = Instantiate(Resources.Load("UI/Prefabs/UI_Finger")) as GameObject;
		m_TutorialFinger.transform.parent = m_Items[0].transform;
		m_TutorialFinger.transform.localScale = Vector3.one;
		m_TutorialFinger.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// メニュー移動: the list is put away before the scene change goes on.
	/// </summary>
	public void menuButtonWeaponUpdate(Action oncomplete)
	{
		ClearList();
		if (oncomplete != null)
		{
			oncomplete();
		}
	}

	private void OnSelect(WeaponModel.Param weapon)
	{
		switch (mMode)
		{
			case MODE.EQUIPMENT:
				m_CurrentWeapon = weapon;
				RefreshSelected();
				break;
			case MODE.SELL:
			case MODE.TRADE_MATERIAL:
				if (m_SelectWeapons.Contains(weapon))
				{
					m_SelectWeapons.Remove(weapon);
				}
				else if (GetEquipUnit(weapon) == null
					&& m_SelectWeapons.Count < (mMode == MODE.SELL ? SELL_SELECT_MAX : TRADE_SELECT_MAX))
				{
					m_SelectWeapons.Add(weapon);
				}
				RefreshSelected();
				break;
			default:
				if (m_OnClose != null)
				{
					m_OnClose(weapon);
				}
				break;
		}
	}

	private void OnDecide()
	{
		if (m_OnClose != null)
		{
			m_OnClose(mMode == MODE.EQUIPMENT ? m_CurrentWeapon : null);
		}
	}

	/// <summary>
	/// 頭装備へ: the equip list saves its weapon first (m_OnUpdateWeapon goes on to the switch),
	/// the sell list switches at once.
	/// </summary>
	private void OnSwitchAccessory()
	{
		if (mMode == MODE.EQUIPMENT)
		{
			if (m_OnUpdateWeapon != null)
			{
				m_OnUpdateWeapon(m_CurrentWeapon);
			}
		}
		else if (m_OnSwitchAccessory != null)
		{
			m_OnSwitchAccessory();
		}
	}

	private UnitModel.Param GetEquipUnit(WeaponModel.Param weapon)
	{
		return m_Equipments.FirstOrDefault(u => u.uwId == weapon.uwId);
	}

	/// <summary>
	/// The picked weapons (the equip list: the weapon it holds now), what they sell for and how many
	/// are picked.
	/// </summary>
	private void RefreshSelected()
	{
		var picked = (mMode == MODE.EQUIPMENT) ? new List<WeaponModel.Param>() { m_CurrentWeapon } : m_SelectWeapons;
		m_LabelSelected.text = string.Join("\n", picked.Where(w => w != null).Select(w => w.name).ToArray());
		if (mMode == MODE.SELL)
		{
			m_LabelMoney.text = m_SelectWeapons.Sum(w => w.sMoney).ToString();
		}
		m_LabelSelectCount.text = m_SelectWeapons.Count.ToString();
	}
}
