using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// ショップの建物リスト. カテゴリの建物 (倉庫なら預けている建物) を並べ, 選ばれた項目を返す.
/// </summary>
public class ShopBuildingList : MonoBehaviour
{
	[SerializeField] private UIGrid grid = null;
	private List<ShopBuildingListItem> items = new List<ShopBuildingListItem>();
	private bool isTutorialEnable = false;

	/// <summary>
	/// 項目を作る. 項目がタップされると onClick にその項目のオブジェクトが渡る.
	/// </summary>
	public void CreateShopBuildingList(GameObject parent, ShopMenu.Category category, List<BuildingModel.Param> buildingParamList, Action<GameObject> onClick)
	{
		// Old items go first, so calling again for another category doesn't stack lists.
		DestroyShopBuildingList();
		if (category == ShopMenu.Category.Storage)
		{
			// Storage lists what the player keeps, not buildingParamList. Each kept entry gets a
			// BuiltBuildingInfo with its id and level so the item can show level and count.
			foreach (TownModel.KeepInfo keep in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
			{
				BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == keep.bId);
				// A kept building with no master entry is left out.
				if (param == null)
				{
					continue;
				}
				TownModel.BuiltBuildingInfo built = new TownModel.BuiltBuildingInfo();
				built.bId = keep.bId;
				built.bLevel = keep.bLevel;
				AddItem(category, param, built, keep.num, onClick);
			}
		}
		else
		{
			// As in the category menu, only shop items are listed while the full shop list is closed.
			bool shopOnly = Singleton<TownManager>.I.Data.enableShopList == 0;
			foreach (BuildingModel.Param param in buildingParamList)
			{
				if (param.category != (int)category || (shopOnly && param.shop == 0))
				{
					continue;
				}
				AddItem(category, param, null, 0, onClick);
			}
		}
		// Laid out once, after every item is parented to the grid.
		grid.Reposition();
	}

	private void AddItem(ShopMenu.Category category, BuildingModel.Param param, TownModel.BuiltBuildingInfo built, int num, Action<GameObject> onClick)
	{
		GameObject obj = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Town/UI_ShopListItem"));
		// Reparenting keeps the world scale, so the local scale is reset to one to fit the grid.
		obj.transform.parent = grid.transform;
		obj.transform.localScale = Vector3.one;
		obj.name = "Item " + items.Count;
		ShopBuildingListItem item = obj.GetComponent<ShopBuildingListItem>();
		item.Setup(category, param, built, num);
		// onClick gets the item's object; its ShopBuildingListItem carries the id and, for
		// storage, the kept building.
		UIEventListener.Get(obj).onClick = (go) => { onClick(go); };
		items.Add(item);
	}

	public void DestroyShopBuildingList()
	{
		foreach (ShopBuildingListItem item in items)
		{
			Destroy(item.gameObject);
		}
		items.Clear();
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void SetTutorial(bool isTutorialEnable)
	{
		this.isTutorialEnable = isTutorialEnable;
	}
}
