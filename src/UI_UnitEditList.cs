/*
 * Runs the party/deck editing screen on top of the unit selection list. Awake localizes the fixed
 * labels, puts a list item prefab into each party slot and creates a hidden unit menu. Each
 * selection update sums the SP and cost of the selected units, checks the cost against the
 * player's max cost and turns off the OK button when it is over. Deck switching and cancelling
 * compare the selection with the saved deck's hand units (the PvP deck in the Pvpdeck scene) and
 * ask for confirmation. Clicking an item opens the unit menu, whose buttons pass the unit and a
 * resume action to callbacks assigned from outside.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニット編集リスト.
/// </summary>
public class UI_UnitEditList : UI_UnitSelectList
{
	/// <summary>
	/// パーティ番号.
	/// </summary>
	[SerializeField]
	protected UILabel m_LabelParty;

	/// <summary>
	/// パーティの合計SP.
	/// </summary>
	[SerializeField]
	protected UILabel m_LabelTotalSP;

	[SerializeField]
	protected UILabel m_LabelTotalCost = null;

	[SerializeField]
	protected UILabel m_LabelMaxCost = null;

	/// <summary>
	/// キャラクターメニュー.
	/// </summary>
	[SerializeField]
	protected UI_UnitMenu m_UnitMenu;

	/// <summary>
	/// Assigned from outside and called when the menu's m_OnClickShowEnhanceTree fires. The resume
	/// action it receives reactivates the unit menu.
	/// </summary>
	public System.Action<UnitModel.Param, System.Action> m_OpenSoulTree;
	/// <summary>
	/// Called when the menu's m_OnClickWeaponChange fires, with the clicked unit and the same
	/// resume action.
	/// </summary>
	public System.Action<UnitModel.Param, System.Action> m_OpenWeaponEdit;

	public bool m_EnableClick = true;

	/// <summary>
	/// Looks up a direct child named "Camera". If there is no such child, FindChild returns null
	/// and the .gameObject access throws.
	/// </summary>
	public Camera GetCamera()
	{
		Transform childCameraTran = transform.FindChild("Camera");
		Camera cam = childCameraTran.gameObject.GetComponent<Camera>();
		return cam;
	}

	protected override void Awake()
	{
		base.Awake();

		// ストック
		Transform parent = m_LabelUnitNum.transform.parent;
		GameObject obj = parent.FindChild("TextStock").gameObject;
		obj.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_UnitCoopList);

		// コスト
		parent = m_LabelMaxCost.transform.parent;
		obj = parent.FindChild("Lavel Cost").gameObject;
		obj.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_UnitEditList_Cost);

		// パーティ
		parent = m_LabelTotalSP.transform.parent.parent;
		// The PARTY message is used only in the Pvpdeck scene. If OutGameManager is not valid, the
		// TEAM message is used.
		if (
			Singleton<OutGameManager>.IsValid() &&
			Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck
			)
		{

			obj = parent.FindChild("Label Party").gameObject;
			obj.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_UnitEditList_PARTY);
		}
		else
		{
			obj = parent.FindChild("Label Party").gameObject;
			obj.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_UnitEditList_TEAM);
		}

		// SP
		parent = m_LabelTotalSP.transform.parent;
		obj = parent.FindChild("TextSP").gameObject;
		obj.GetComponent<UILabel>().text = Singleton<MessageManager>.I.GetLocallizeMessage(Message.Localize_msg.UI_UnitEditList_SP);


		// パーティ用のユニットリストのアイテムを作成.
		foreach (var unit in m_SlotUnits.Select((v, i) => new { v, i }))
		{
			// Slot 0 gets the UI_UnitListItemMM prefab and every other slot gets UI_UnitListItemM.
			// Each instance is parented to its slot with unit scale.
			var path = unit.i == 0 ? "UI/Prefabs/UI_UnitListItemMM" : "UI/Prefabs/UI_UnitListItemM";
			GameObject obj_item = Instantiate(Resources.Load(path)) as GameObject;
			obj_item.transform.parent = m_SlotUnits[unit.i].transform;
			obj_item.transform.localScale = Vector3.one;
			obj_item.transform.localPosition = Vector3.back;

			var listItem = obj_item.GetComponent<UI_UnitListItem>();
			// Slot i and list item i share an index, so m_SelectUnitListItems must be at least as
			// long as m_SlotUnits.
			m_SelectUnitListItems[unit.i] = listItem;
		}

		// キャラクターメニュー.
		{
			GameObject obj_menu = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
			obj_menu.transform.parent = this.transform;
			obj_menu.transform.localScale = Vector3.one;
			obj_menu.transform.localPosition = Vector3.zero;

			m_UnitMenu = obj_menu.GetComponent<UI_UnitMenu>();
			// The menu starts hidden; OnClickItem's coroutine activates it later.
			m_UnitMenu.gameObject.SetActive(false);
		}
	}

	protected override void SetDeckNo(int deckNo)
	{
		base.SetDeckNo(deckNo);

		if (
			Singleton<OutGameManager>.IsValid() &&
			Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck
			)
		{
			// The Pvpdeck scene shows no number. Elsewhere the zero-based deckNo is shown
			// one-based, so deckNo 2 displays "3".
			m_LabelParty.text = string.Empty;
		}
		else
		{
			m_LabelParty.text = (deckNo + 1).ToString();
		}
	}

	protected override void ChangeDeck(int deckNo)
	{
		if (!EnableChangeDeck)
		{
			return;
		}

		// When the selection differs from the saved deck, base.ChangeDeck runs only if the user
		// answers Yes; No keeps the current edit on screen.
		var changed = IsDeckChanged();
		if (changed)
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_SWITCH_CHANGE_CONFIRM), (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					base.ChangeDeck(deckNo);
				}
			}, false);
		}
		else
		{
			base.ChangeDeck(deckNo);
		}
	}

	/// <summary>
	/// パーティを更新.
	/// </summary>
	protected override void UpdateSelectItems()
	{
		base.UpdateSelectItems();

		// Empty slots are skipped. Example: selected costs 10 and 15 with maxCost 20 give
		// totalCost 25, so the label turns red and OK is disabled. A total of exactly 20 stays
		// white.
		var totalSp = 0;
		var totalCost = 0;
		var maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
		foreach (var select in m_SelectUnits)
		{
			if (select != null)
			{
				totalSp += (int)select.Card.sp;
				totalCost += select.Card.cost;
			}
		}

		// ラベル
		m_LabelTotalSP.text = totalSp.ToString();
		m_LabelTotalCost.text = totalCost.ToString();
		m_LabelMaxCost.text = maxCost.ToString();
		bool isParty = totalCost <= maxCost;
		m_LabelTotalCost.color = isParty ? Color.white : Color.red;

		// 決定
		{
			var isEnable = isParty;
			// The base update's enabled state acts as a gate: OK ends up enabled only if base left
			// it enabled and the cost fits. This method never re-enables a button that base
			// disabled.
			if (!m_ButtonOK.isEnabled)
			{
				isEnable = false;
			}

			m_ButtonOK.collider.enabled = isEnable;
			m_ButtonOK.isEnabled = isEnable;
		}
	}

	protected bool IsValidCost()
	{
		// Uses the same cost sum and the same "at or below max" rule as UpdateSelectItems, but
		// changes no labels.
		var totalCost = 0; // SP→cost
		var maxCost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;
		foreach (var select in m_SelectUnits)
		{
			if (select != null)
			{
				totalCost += select.Card.cost;
			}
		}

		var isParty = totalCost <= maxCost;
		return isParty;
	}

	/// <summary>
	/// 選択可能かチェック.
	/// </summary>
	/// <param name="item"></param>
	/// <returns>チェック結果</returns>
	protected override UI_UnitSelectList.Error IsSelectableItem(UI_UnitListItem item)
	{
		if (IsSelectedUnitItem(item))
		{
			return UI_UnitSelectList.Error.AlreadySelected;
		}

		// Units in exploration are rejected in every scene. In Pvpdeck, units flagged
		// IsInExploreDeck are also rejected, with the same error.
		if (item.m_Unit.Card.IsInExplore)
		{
			return UI_UnitSelectList.Error.IsInExplore;
		}

		// 探索中 前衛・後衛チェック.
		if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
		{
			if (item.m_Unit.Card.IsInExploreDeck)
			{
				return UI_UnitSelectList.Error.IsInExplore;
			}
		}

		return UI_UnitSelectList.Error.None;
	}

	// return true ... 変更ありの確認ダイアログ、　false ... なしの確認ダイアログ
	private bool IsDeckChanged()
	{
		// Compares slot by slot against the saved hand units. Example: saved [A,B] and selection
		// [A,null] is a change, because slot 1 is empty while 1 < 2. A filled slot past the saved
		// count, or a slot whose ucId differs, is also a change. An empty selection array returns
		// false.
		var changed = false;
		if (m_SelectUnits.Length > 0)
		{
			var units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
			{
				units = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
			}
			foreach (var select in m_SelectUnits.Select((v, i) => new { v, i }))
			{
				if (select.v == null)
				{
					if (select.i < units.Count)
					{
						changed = true;
						break;
					}
				}
				else
				{
					if (select.i >= units.Count)
					{
						changed = true;
						break;
					}
					else if (select.v.ucId != units[select.i].ucId)
					{
						changed = true;
						break;
					}
				}
			}
		}
		return changed;
	}

	/// <summary>
	/// キャンセルクリック.
	/// </summary>
	public void OnCancelEvent()
	{
		// The checks run in order: cost over max, then empty selection, then unsaved changes. In
		// the first two cases only Yes closes the screen, without deciding; No leaves the screen
		// open.
		if (!IsValidCost())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_COSTOVER_BACK), (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					this.Close(false);
				}
			}, false);
		}
		else
		if (IsEmptySelectUnits())
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_EMPTY_BACK), (sel) =>
			{
				if (sel == Dialog.Result.Yes)
				{
					this.Close(false);
				}
			}, false);
		}
		else
		{
			var changed = IsDeckChanged();
			if (changed)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.INN_DECK_CHANGE_CONFIRM), (sel) =>
				{
					// Yes closes with isDecide true, so the edited deck is committed; No closes
					// and discards it.
					this.Close(sel == Dialog.Result.Yes);
				}, false);
			}
			else
			{
				this.Close(false);
			}
		}
	}

	public override void Close(bool isDecide)
	{
		// Hides the unit menu first so it does not stay visible after the list closes. The null
		// check covers a menu that was never created.
		if (m_UnitMenu != null)
		{
			// ユニットメニュー非表示.
			m_UnitMenu.gameObject.SetActive(false);
		}

		base.Close(isDecide);
	}


	/// <summary>
	/// ボタンウィジェットイベント.
	/// </summary>
	/// <param name="message"></param>
	public override void OnButtonEvent(string message)
	{
		switch (message)
		{
			// Cancel goes through the confirmation flow. Every other button message goes to the
			// base handler.
			case "Button Cancel":
				OnCancelEvent();
				break;
			default:
				base.OnButtonEvent(message);
				break;
		}
	}

	/// <summary>
	/// アイテムクリック.
	/// </summary>
	/// <param name="item"></param>
	protected override void OnClickItem(UI_UnitListItem item)
	{
		// Passed to the external screen so that returning from it shows the unit menu again.
		var resume = new System.Action(() =>
		{
			m_UnitMenu.gameObject.SetActive(true);
		});
		System.Action<UI_UnitMenu> onClose = (menu) =>
		{
			menu.gameObject.SetActive(false);
		};
		// The handler is hidden before the callback runs, and nothing happens while the matching
		// callback is unassigned.
		System.Action<UI_UnitMenu> onOpenEnhanceTree = (menu) =>
		{
			if (m_OpenWeaponEdit != null)
			{
				menu.gameObject.SetActive(false);
				// シーン切り替え前にオブジェクトを消しておく.
				this.HideObjects();
				m_OpenWeaponEdit(item.m_Unit, resume);
			}
		};
		System.Action<UI_UnitMenu> onOpenWeaponEdit = (menu) =>
		{
			if (m_OpenSoulTree != null)
			{
				menu.gameObject.SetActive(false);
				// シーン切り替え前にオブジェクトを消しておく.
				this.HideObjects();
				m_OpenSoulTree(item.m_Unit, resume);
			}
		};

		m_UnitMenu.m_OnClickWeaponChange = onOpenEnhanceTree;
		m_UnitMenu.m_OnClickShowEnhanceTree = onOpenWeaponEdit;
		m_UnitMenu.m_OnClose = onClose;
		m_UnitMenu.Open(item.m_Unit, m_DisableSoulAndWeapon);
		// Set after Open on each click, so the menu gets the current click permission for this
		// unit.
		m_UnitMenu.m_EnableClickUnitMenu = EnableClickUnitMenu;

		// 1Frame後にActivateさせる
		StartCoroutine(ActivateUnitMane());
	}

	/// <summary>
	/// Waits until the end of the current frame before activating the menu opened in OnClickItem.
	/// </summary>
	private System.Collections.IEnumerator ActivateUnitMane()
	{
		// Frame待機
		yield return new WaitForEndOfFrame();
		m_UnitMenu.gameObject.SetActive(true);
	}

	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		// Sort and filter settings are read from and written to the unitEdit-specific fields of
		// the common save data.
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value; }
	}

	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
	}

	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
	}

	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{
		// Selected party items show the ALL parameter set.
		get { return UI_UnitListItem.ParamShowType.ALL; }
	}

	protected override void UpdateStockItems(bool bChange, float delay = 0.0f)
	{
		// 探索にいける状態の制御
		if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
		{
			foreach (var item in m_StockUnitListItems)
			{
				UI_UnitListItem_Valet valet = item.GetComponent<UI_UnitListItem_Valet>();
				valet.EnableExplore = true;
			}
		}

		// ベース
		base.UpdateStockItems(bChange, delay);

		// 探索中マスク処理
		foreach (var item in m_StockUnitListItems)
		{
			// Inactive items, and items without a unit or valet component, are skipped. Units
			// following others get the retinue mask after the base update.
			if (!item.gameObject.active)
			{
				continue;
			}

			UnitModel.Param unitParam = item.m_Unit;
			UI_UnitListItem_Valet valet = item.GetComponent<UI_UnitListItem_Valet>();
			if (unitParam == null || valet == null)
			{
				continue;
			}

			if (unitParam.FollowersInfo.IsFollowOthers)
			{
				// フォロワーフラグ
				valet.ShowIsRetinueMask();
			}
		}
	}

	protected override void OnPress(UI_UnitListItem item)
	{
		// Units that follow others ignore presses, matching the mask applied in UpdateStockItems.
		if (item.m_Unit.FollowersInfo.IsFollowOthers)
		{
			return;
		}

		base.OnPress(item);
	}

	protected override void OnDrop(UI_UnitListItem item)
	{
		// Drops of units that follow others are ignored in the same way.
		if (item.m_Unit.FollowersInfo.IsFollowOthers)
		{
			return;
		}

		base.OnDrop(item);
	}
}
