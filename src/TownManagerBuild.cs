using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;

/// <summary>
/// 街管理クラス: 一括建設と倉庫への片付け.
/// </summary>
public partial class TownManager : Singleton<TownManager>
{
	/// <summary>
	/// Half the width and depth of the city base's first level, set when the base is built in bulk.
	/// </summary>
	public int[] CityRoadHalf { get; private set; }

	/// <summary>
	/// Builds a batch of the player's buildings at once: each record is matched with its master
	/// entry, all are instantiated, their models made together, and then their records applied.
	/// </summary>
	private IEnumerator BulkBuildImpl(List<TownModel.BuiltBuildingInfo> builtInfos, Action<List<Building>> onComplete)
	{
		Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param> buildParams = new Dictionary<TownModel.BuiltBuildingInfo, BuildingModel.Param>();
		foreach (TownModel.BuiltBuildingInfo info in builtInfos)
		{
			BuildingModel.Param param = Singleton<GlobalDataManager>.I.townMaster.cityBuildingMasterArr.Find(o => o.bId == info.bId);
			// As in Build, a level of 0 or below counts as 1, and a building the master cannot
			// build sends the game to the Fatal scene.
			if (0 >= info.bLevel) info.bLevel = 1;
			if (null == param || null == param.cityBuildlingLevelMasterArr.Find(o => o.bLevel == info.bLevel))
			{
				Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal);
				yield break;
			}
			buildParams.Add(info, param);
		}

		Dictionary<int, Building> built = null;
		yield return StartCoroutine(CreateBuildings(buildParams, (ret) => { built = ret; }));

		List<Building> result = new List<Building>();
		foreach (TownModel.BuiltBuildingInfo info in builtInfos)
		{
			Building building = built[info.ubId];
			// The building keeps a record of its own, apart from the player's list entry.
			SetInfoToBuilding(building, JSONSerializer.Deserialize<TownModel.BuiltBuildingInfo>(JSONSerializer.Serialize(info)));
			result.Add(building);
		}
		if (onComplete != null)
		{
			onComplete(result);
		}
	}

	/// <summary>
	/// The city base carries the move arrows while no building is being moved.
	/// </summary>
	private void Constructing(Building cityBase)
	{
		SetArrows(cityBase.transform, CityRoadHalf[0], CityRoadHalf[1]);
		SetArrowsEnable(false);
	}

	/// <summary>
	/// 建物片付けサーバーリクエストコルーチン.
	/// </summary>
	/// <param name="target">建物データ</param>
	private IEnumerator CoroutineRequestServerStorageBuilding(Building target)
	{
		InRegulateUI();
		yield return StartCoroutine(WaitForRequest());

		TownStorageModel.RequestStorageBuilding requestData = new TownStorageModel.RequestStorageBuilding();
		requestData.ubId = target.Info.ubId;
		SetWaitRequest(true);
		NetworkManager.I.Request<TownStorageModel.RequestStorageBuilding, TownStorageModel>
			(TownStorageModel.RequestStorageBuilding.path, requestData, (TownStorageModel result) =>
			{
				OutRegulateUI();
				switch (result.Error)
				{
					case Error.None:
						{
							GlobalDataManager.I.m_Player.status = result.result.userStatus;
							GlobalDataManager.I.SaveTownMissionAccessToken();
							GlobalDataManager.I.m_Player.addParameter = result.result.addParameter;
							foreach (var item in result.result.cards)
							{
								SyncCardInfo(item);
							}

							// The building leaves the field for the keep list, one more of its
							// type and level.
							TownModel.KeepInfo keepInfo = GlobalDataManager.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
							if (keepInfo == null)
							{
								keepInfo = new TownModel.KeepInfo();
								keepInfo.bId = target.Info.bId;
								keepInfo.bLevel = target.Info.bLevel;
								GlobalDataManager.I.m_Player.town.keepList.Add(keepInfo);
							}
							keepInfo.num++;
							GlobalDataManager.I.m_Player.town.userCityBuildingArr.RemoveAll(o => o.ubId == target.Info.ubId);

							DestroyBuilding(target);
							TownManager.I.RefreshTownInfo();
							PathFindingManager.I.Scan();
							SetWaitRequest(false);
						}
						break;

					default:
						UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
							delegate(Dialog.Result sel)
							{
								SetWaitRequest(false);
								if (sel == Dialog.Result.Yes)
								{
									RequestServerStorageBuilding(target);
								}
								else
								{
									SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
								}
							}
						);
						break;
				}
			});
	}
}

/// <summary>
/// The model step of a bulk build: what Build does for one building after placing it, done for a
/// batch (action voices loaded together, then each model made and the building listed).
/// </summary>
public static class TownBuildImpl
{
	public static IEnumerator UpdateBuildings(IEnumerable<Building> buildings)
	{
		TownManager manager = Singleton<TownManager>.I;
		List<Building> list = new List<Building>(buildings);
		yield return manager.StartCoroutine(Building.UpdateBuildingActionInfo(list));

		foreach (Building building in list)
		{
			BuildingModel.BuildingInfo info = building.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == building.Level);
			yield return manager.StartCoroutine(building.CoroutineCreateModelObject(info.GetModelId(manager.Data.shipThemeOrder), true,
				(GameObject retObj) =>
				{
					manager.Buildings.Add(building);
					building.UpdatePosition(1, true);
				}));
		}
	}
}
