using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 建物の合成 (交換) メニュー: 合成先と必要な素材 (配置中の建物, 倉庫の建物, アイテム, GOLD) を出し,
/// 決定なら対象の建物, やめるなら null を返す.
/// </summary>
public class UI_BuildingCompose : MonoBehaviour
{
	[SerializeField] private UILabel titleLabel = null;
	[SerializeField] private UILabel materialLabel = null;
	[SerializeField] private UIButton okButton = null;
	[SerializeField] private UIButton cancelButton = null;

	public UIPanel Panel { get; set; }		// 描画に使う街のパネル
	private Action<Building> onComplete;
	private Building target;
	private List<int> materialBuildingUids = new List<int>();	// 素材にする配置中の建物 (UBID)
	private List<int> materialKeepBuildings = new List<int>();	// 素材にする倉庫の建物 (建物ID, 一つずつ)

	public void Open(Building target, Action<Building> onComplete)
	{
		this.target = target;
		this.onComplete = onComplete;
		// Cleared so a reopened menu holds only this target's materials.
		materialBuildingUids.Clear();
		materialKeepBuildings.Clear();

		TownMasterModel.UnionInfo union = target.UnionInfo;
		BuildingModel.Param after = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == union.bId);
		titleLabel.text = (after == null) ? string.Empty : after.name;
		string text = string.Empty;
		foreach (TownMasterModel.UnionMaterial material in union.build)
		{
			// The building being composed counts as the first of its kind; placed buildings are
			// used before stored ones.
			int need = material.num;
			// E.g. needing 3 of the target's own kind: the target counts as 1, then up to 2 placed
			// buildings, then stored ones.
			if (material.id == target.Info.bId)
			{
				materialBuildingUids.Add(target.Info.ubId);
				need--;
			}
			foreach (Building building in Singleton<TownManager>.I.Buildings)
			{
				// Stop once placed buildings cover the need.
				if (need <= 0) break;
				// The target is never counted twice, and buildings without Info are skipped.
				if (building != target && building.Info != null && building.Info.bId == material.id)
				{
					materialBuildingUids.Add(building.Info.ubId);
					need--;
				}
			}
			foreach (TownModel.KeepInfo keep in Singleton<GlobalDataManager>.I.m_Player.town.keepList)
			{
				// A stored entry gives up to keep.num copies, one id per copy; num 2 adds its id
				// twice.
				for (int i = 0; need > 0 && keep.bId == material.id && i < keep.num; i++)
				{
					materialKeepBuildings.Add(keep.bId);
					need--;
				}
			}
			BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == material.id);
			// Shows found/needed, e.g. 2 found of 3 gives "2/3". Clamping need at zero keeps found
			// from going over needed. A material missing from the master shows its id.
			text += ((param == null) ? material.id.ToString() : param.name) + " " + (material.num - Math.Max(0, need)) + "/" + material.num + "\n";
		}
		// The money cost is the last line.
		text += union.money.ToString();
		materialLabel.text = text;
		// Listeners are replaced on each Open; OK returns the target, cancel returns null.
		UIEventListener.Get(okButton.gameObject).onClick = (go) => Close(this.target);
		UIEventListener.Get(cancelButton.gameObject).onClick = (go) => Close(null);
		gameObject.SetActive(true);
	}

	public List<int> GetMaterialKeepBuildingList()
	{
		// A copy, so callers can't change the menu's list.
		return new List<int>(materialKeepBuildings);
	}

	public List<int> GetMaterialBuildingUidList()
	{
		return new List<int>(materialBuildingUids);
	}

	private void Close(Building result)
	{
		gameObject.SetActive(false);
		if (onComplete != null)
		{
			onComplete(result);
		}
	}
}
