/*
 * Sends building actions in the town to the server and applies the answers to the scene and the
 * player's saved data. The actions are level-up, crystal build, construction complete, demolish,
 * cancel, rotate, move or place from storage, and gold and soul collection. Most request
 * coroutines run in the same order: InRegulateUI, wait in WaitForRequest, set
 * SetWaitRequest(true), send, then call OutRegulateUI when the answer arrives. On success a
 * coroutine updates the Building, GlobalDataManager.I.m_Player and its userCityBuildingArr entry,
 * then refreshes the town and often rescans path finding. On an error a Yes/No dialog either
 * reruns the same public request or switches to the Fatal out-game scene. Gold and soul collection
 * go into queues of building ids, so several taps can be sent as one request.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App.Network;

/// <summary>
/// タウン管理管理クラス.<br />
/// シーンにアタッチして使用する.
/// </summary>
public partial class TownManager : Singleton<TownManager>
{
    /// <summary>
    /// 建物レベルアップリクエストコルーチン.
    /// </summary>
    /// <param name="target">対象の建物</param>
    private IEnumerator CoroutineRequestServerLevelupBuilding(Building target)
    {
        // UI input is held back first. The yield then waits until WaitForRequest finishes, so this
        // request does not overlap one already in flight.
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        // The master entry is looked up at the current level, before the increment below, so its
        // crystal value decides the branch. For example, at Level 2 the bLevel 2 entry is read; if
        // its crystal is above 0, the crystal request is sent.
        BuildingModel.BuildingInfo info =
            target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

        // The level is raised locally before any request is sent, and the failure paths here
        // lower it again.
        target.Level += 1;

        // Action info is refreshed right after the increment, so it reflects the new level while
        // the request is pending.
        target.UpdateBuildingActionInfo();
        // A positive crystal value takes the crystal path, which finishes the level-up at once.
        // Otherwise a timed level-up is started on the server.
        if (info.crystal > 0)
        {
            // The request carries the building's ubId and the client's current crystal count.
            BuiltBUildingCrystalModel.RequestLevelupComplete requestData = new BuiltBUildingCrystalModel.RequestLevelupComplete();
            requestData.ubId = target.Info.ubId;
            requestData.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
            SetWaitRequest(true);
            NetworkManager.I.Request<BuiltBUildingCrystalModel.RequestLevelupComplete, BuiltBUildingCrystalModel>
            (BuiltBUildingCrystalModel.RequestLevelupComplete.path, requestData, (BuiltBUildingCrystalModel result) =>
            {
                OutRegulateUI();
                switch (result.Error)
                {
                    case Error.None:
                    // ERR_CRYSTAL_USED_ERR is handled the same way as success in this crystal path
                    // and in the other crystal paths below.
                    case Error.ERR_CRYSTAL_USED_ERR:
                        {
                            // Level has already been raised, so this finds the master entry for
                            // the new level. Continuing the example above, that is bLevel 3, and
                            // its model replaces the old one.
                            BuildingModel.BuildingInfo goBuilding =
                                target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

                            // Idle state, the completion effect and applying the server result
                            // through OnCompleteCristalConstruct all wait until the new model has
                            // loaded. The path scan and the release of the wait flag below run
                            // right away and do not wait for that load.
                            target.CreateModelObjectAsync(goBuilding.GetModelId(Data.shipThemeOrder), true, retObj =>
                            {
                                target.OnIdle();
                                target.PlayCompleteEffect();
                                TownManager.I.OnCompleteCristalConstruct(target, result.result);
                            });
                            PathFindingManager.I.Scan();
                            SetWaitRequest(false);
                            break;
                        }
                    default:
                        // The local level goes back down by one before the dialog opens, so the
                        // building shows its previous level again while the user chooses.
                        target.Level -= 1;
                        UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
                            delegate(Dialog.Result sel)
                            {
                                // The wait flag is released before either choice, so a retry can
                                // pass WaitForRequest.
                                SetWaitRequest(false);
                                if (sel == Dialog.Result.Yes)
                                {
                                    RequestServerLevelupBuilding(target);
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
        else
        {
            // The building is marked as under level-up locally before the timed request is sent:
            // startup flag set, remaining build time cleared, status set to LevelUp.
            target.isStartup = true;
            target.Info.buildRestTime = string.Empty;
            target.Info.status = (int)Refer.TownBuildingStatus.LevelUp;
            BuiltBuildingModel.RequestLevelupBuilding requestData = new BuiltBuildingModel.RequestLevelupBuilding();
            requestData.ubId = target.Info.ubId;
            NetworkManager.I.Request<BuiltBuildingModel.RequestLevelupBuilding, BuiltBuildingModel>
                (BuiltBuildingModel.RequestLevelupBuilding.path, requestData, (BuiltBuildingModel result) =>
                {
                    OutRegulateUI();
                    switch (result.Error)
                    {
                        case Error.None:
                            {
                                // On success, construction display starts and its start time comes
                                // from the server's updatedTime. Info is then replaced by the
                                // server's building record.
                                target.OnConstruction(false);
                                target.ConstructStartTime = result.result.updatedTime;
                                target.Info = result.result;
                                // The player's status and stock items are both replaced by the
                                // server's copies, since the level-up cost is taken on the server.
                                GlobalDataManager.I.m_Player.status = result.result.userStatus;
                                GlobalDataManager.I.m_Player.stockItems = result.result.items;
                                GlobalDataManager.I.SaveTownMissionAccessToken();

                                // Production restarts from now with nothing accumulated, and spent
                                // time is written as a zero TimeSpan string.
                                target.ProductionStartTime = GetNowDateTime();
                                target.ProductionValue = 0;
                                target.Info.spendTime = TimeSpan.Zero.ToString();
                                TownManager.I.RefreshTownInfo();

                                // The player's saved list entry for this ubId is overwritten with
                                // the new Info, so the saved town matches the scene.
                                int index = GlobalDataManager.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
                                GlobalDataManager.I.m_Player.town.userCityBuildingArr[index].Copy(target.Info);

                            }
                            break;

                        default:
                            // Failure lowers the local level again. The dialog offers a retry or
                            // the Fatal scene.
                            target.Level -= 1;
                            UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, result.Error,
                                delegate(Dialog.Result sel)
                                {
                                    if (sel == Dialog.Result.Yes)
                                    {
                                        RequestServerLevelupBuilding(target);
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
    /// 結晶建設サーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestServerConstructCrystalBuilding(Building target)
    {
        // Starts the crystal construction coroutine; the result arrives later through the network
        // callback.
        StartCoroutine(CoroutineRequestServerConstructCrystalBuilding(target));
    }

    /// <summary>
    /// 結晶建設サーバーリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    private IEnumerator CoroutineRequestServerConstructCrystalBuilding(Building target)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        // The new building has no ubId yet. It is identified by its master bId and grid position,
        // with the client's crystal count included.
        BuiltBUildingCrystalModel.RequestBuildComplete requestData = new BuiltBUildingCrystalModel.RequestBuildComplete();
        requestData.bId = target.Data.bId;
        requestData.posX = target.PosX;
        requestData.posZ = target.PosZ;
        requestData.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
        SetWaitRequest(true);
        NetworkManager.I.Request<BuiltBUildingCrystalModel.RequestBuildComplete, BuiltBUildingCrystalModel>
        (BuiltBUildingCrystalModel.RequestBuildComplete.path, requestData, (BuiltBUildingCrystalModel ret) =>
        {
            OutRegulateUI();
            switch (ret.Error)
            {
                case Error.None:
                case Error.ERR_CRYSTAL_USED_ERR:
                    // OnCompleteCristalConstruct applies the server's building record. The path
                    // scan then takes the new footprint into account.
                    OnCompleteCristalConstruct(target, ret.result);
                    PathFindingManager.I.Scan();
                    SetWaitRequest(false);
                    break;
                default:
                    // On failure nothing was changed locally, so the dialog only offers a retry or
                    // the Fatal scene.
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        delegate(Dialog.Result sel)
                        {
                            SetWaitRequest(false);
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestServerConstructCrystalBuilding(target);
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

    /// <summary>
    /// Applies a finished crystal build or level-up. It stores the server's building record and
    /// crystal count, refreshes the town, and adds the building to the player's list or updates it
    /// there. A new ubId is added and its owned count for this bId is saved; a known ubId has its
    /// entry overwritten. Construction-complete handling runs last.
    /// </summary>
    public void OnCompleteCristalConstruct(Building target, BuiltBUildingCrystalModel.Param completeData)
    {
        target.Info = completeData.userCityBuilding;
        GlobalDataManager.I.m_Player.status.crystal = completeData.crystal;
        RefreshTownInfo();
        int buildingIndex = GlobalDataManager.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == completeData.userCityBuilding.ubId);
        // FindIndex returns -1 when the ubId is not yet in the player's list, which is the case
        // for a newly built building.
        if (-1 == buildingIndex)
        {
            GlobalDataManager.I.m_Player.town.userCityBuildingArr.Add(target.Info);
            // The count is read after the Add above, so it already includes the new building.
            var buildingCount = TownManager.I.GetBuildingCount(target.Info.bId);
            GlobalDataManager.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, buildingCount);
        }
        else
        {
            GlobalDataManager.I.m_Player.town.userCityBuildingArr[buildingIndex].Copy(target.Info);
        }
        target.OnConstructionComplete(false);
    }

    /// <summary>
    /// 建物完成サーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestServerConstructCompleteBuilding(Building target, bool bUseCrystal)
    {
        // The flag is passed on to the request, where it is sent as 1 or 0 in bUseCrystal.
        StartCoroutine(CoroutineRequestServerConstructCompleteBuilding(target, bUseCrystal));
    }

    /// <summary>
    /// 建物完成サーバーリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    private IEnumerator CoroutineRequestServerConstructCompleteBuilding(Building target, bool bUseCrystal)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        BuildingCompleteModel.RequestCompleteBuilding requestData = new BuildingCompleteModel.RequestCompleteBuilding();
        requestData.ubId = target.Info.ubId;
        // The server expects an integer here, so true becomes 1 and false becomes 0.
        requestData.bUseCrystal = (bUseCrystal ? 1 : 0);
        requestData.nowCrystal = GlobalDataManager.I.m_Player.status.crystal;
        

        SetWaitRequest(true);
        NetworkManager.I.Request<BuildingCompleteModel.RequestCompleteBuilding, BuildingCompleteModel>
        (BuildingCompleteModel.RequestCompleteBuilding.path, requestData, (BuildingCompleteModel ret) =>
        {
            OutRegulateUI();
            switch (ret.Error)
            {
                case Error.None:
                case Error.ERR_CRYSTAL_USED_ERR:
                    {
                        // A building in Destroy status is being demolished, so the completion
                        // effect and the list status update are skipped for it. Any other status
                        // becomes Complete and the completion effect starts.
                        if (target.Info.status == (int)Refer.TownBuildingStatus.Destroy)
                        {
                        }
                        else
                        {
                            target.Info.status = (int)Refer.TownBuildingStatus.Complete;
                            StartCoroutine(CoroutineProcessConstructCompleteActing(target));
                            TownModel.BuiltBuildingInfo findinfo = GlobalDataManager.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId);
                            findinfo.status = (int)Refer.TownBuildingStatus.Complete;
                        }

                        // Level and region are captured before the server's status and regionId
                        // overwrite them below. This lets the later comparisons detect a rank-up
                        // or a region change.
                        int prevLevel = GlobalDataManager.I.m_Player.status.level;
                        int prevTownRegionID = GlobalDataManager.I.m_Player.town.regionId;
                        // Status is Destroy here only when it was Destroy before this response,
                        // because every other status was just set to Complete. So isDestroy marks
                        // a finished demolition.
                        bool isDestroy = target.Info.status == (int)Refer.TownBuildingStatus.Destroy;
                        target.Info.buildRestTime = TimeSpan.Zero.ToString();
                        // Status is set to Complete for both cases; a demolished building is
                        // removed afterwards by DestroyObstructBuilding.
                        target.Info.status = (int)Refer.TownBuildingStatus.Complete;
                        target.ProductionValue = 0;
                        GlobalDataManager.I.m_Player.status = ret.result.userStatus;
                        GlobalDataManager.I.SaveTownMissionAccessToken();
                        GlobalDataManager.I.m_Player.addParameter = ret.result.addParameter;
                        GlobalDataManager.I.m_Player.town.regionId = ret.result.regionId;
                        TownManager.I.RefreshTownInfo();
                        // Each card returned with the result is synced into the client's card
                        // data.
                        foreach (var item in ret.result.cards)
                        {
                            SyncCardInfo(item);
                        }
                        if (isDestroy)
                        {
                            // 撤去
                            DestroyObstructBuilding(target);
                        }
                        // A change in player level plays the rank-up effect with the server's list
                        // of opened buildings. For example, a level going from 9 to 10 triggers
                        // it.
                        if (GlobalDataManager.I.m_Player.status.level != prevLevel)
                        {
                            // ランクアップ演出
                            StartCoroutine(CoroutineProcessRankupActing(string.Empty, ret.result.openBuildList));
                        }
                        // A change in regionId starts the castle upgrade effect.
                        if (prevTownRegionID != GlobalDataManager.I.m_Player.town.regionId)
                        {
                            // 城の改装演出
                            StartRegionUpgradeActing();
                        }
                        // The owned count for this bId is saved again after any removal, so a
                        // demolition lowers it.
                        var buildingCount = TownManager.I.GetBuildingCount(target.Info.bId);
                        GlobalDataManager.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, buildingCount);
                        PathFindingManager.I.Scan();
                        SetWaitRequest(false);
                    }
                    break;
                default:
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        delegate(Dialog.Result sel)
                        {
                            SetWaitRequest(false);
                            if (sel == Dialog.Result.Yes)
                            {
                                // The retry sends the same bUseCrystal choice as the first
                                // attempt.
                                RequestServerConstructCompleteBuilding(target, bUseCrystal);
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

    /// <summary>
    /// 建物解体サーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestServerDestroyBuilding(Building target)
    {
        StartCoroutine(CoroutineRequestServerDestroyBuilding(target));
    }

    /// <summary>
    /// 建物解体サーバーリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    private IEnumerator CoroutineRequestServerDestroyBuilding(Building target)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        BuiltBuildingModel.RequestDestroyBuilding requestData = new BuiltBuildingModel.RequestDestroyBuilding();
        // Only the ubId is sent; nothing local changes until the server answers.
        requestData.ubId = target.Info.ubId;
        SetWaitRequest(true);
        NetworkManager.I.Request<BuiltBuildingModel.RequestDestroyBuilding, BuiltBuildingModel>
            (BuiltBuildingModel.RequestDestroyBuilding.path, requestData, (BuiltBuildingModel result) =>
            {
                OutRegulateUI();
                switch (result.Error)
                {
                    case Error.None:
                        {
                            // Demolition is shown as construction: startup flag set, status
                            // Destroy, construction display started, and the start time taken from
                            // the server's updatedTime.
                            target.isStartup = true;
                            target.Info.buildRestTime = string.Empty;
                            target.Info.status = (int)Refer.TownBuildingStatus.Destroy;
                            target.OnConstruction(false);
                            target.ConstructStartTime = result.result.updatedTime;
                            target.ProductionStartTime = GetNowDateTime();
                            target.ProductionValue = 0;
                            // Info is then replaced by the server's building record, and the
                            // player's status by the server's status.
                            target.Info = result.result;

                            GlobalDataManager.I.m_Player.status = result.result.userStatus;

                            GlobalDataManager.I.SaveTownMissionAccessToken();
                            TownManager.I.RefreshTownInfo();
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
                                    RequestServerDestroyBuilding(target);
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
    
    /// <summary>
    /// 建物撤去実行.
    /// </summary>
    /// <param name="target">撤去したい建物</param>
    public void DestroyObstructBuilding(Building target)
    {
        // Starts the removal coroutine, which plays an effect and deletes the building after a
        // delay.
        StartCoroutine(CoroutineDestroyObstructBuilding(target));
    }

    /// <summary>
    /// 建物撤去実行コルーチン.
    /// </summary>
    /// <param name="target">撤去したい建物</param>
    protected IEnumerator CoroutineDestroyObstructBuilding(Building target)
    {
        // The building is removed from the player's saved list if it is still there. A missing
        // ubId (-1) is skipped, so repeated calls do not remove a wrong entry.
        int index = GlobalDataManager.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
        if (-1 != index)
        {
            GlobalDataManager.I.m_Player.town.userCityBuildingArr.RemoveAt(index);
        }
        // The removal effect is placed on the building's model when it can be created; if Create
        // returns null, only the delayed deletion runs.
        EffectController effect = EffectManager.I.Create(EffectManager.Effect.DestroyObstruct, target.transform);
        if (effect != null)
        {
            effect.Parent = target.ModelObject.transform; ;
            effect.Position = target.ModelObject.transform.position;
            effect.PlayDefault();
        }
        // The one-second wait lets the effect play before DestroyBuilding removes the object.
        yield return new WaitForSeconds(1.0f);
        DestroyBuilding(target);
    }

    /// <summary>
    /// 建物完成キャンセルサーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestServerConstructCancelBuilding(Building target)
    {
        StartCoroutine(CoroutineRequestServerConstructCancelBuilding(target));
    }

    /// <summary>
    /// 建物完成サーバーリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    private IEnumerator CoroutineRequestServerConstructCancelBuilding(Building target)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        TownCancelModel.RequestCancel requestData = new TownCancelModel.RequestCancel();
        requestData.ubId = target.Info.ubId;

        // When the level would drop to 0, as for a building on its first construction at Level 1,
        // the carpenter character is sent back to the city base and detached before the request is
        // sent.
        if ((target.Level - 1) <= 0)
        {
            TownCarpenterController controller = (TownCarpenterController)target.Character.controller;
            controller.ReturnBackCityBase();
            target.SetCharacter(null);
        }

        SetWaitRequest(true);
        NetworkManager.I.Request<TownCancelModel.RequestCancel, TownCancelModel>
        (TownCancelModel.RequestCancel.path, requestData, (TownCancelModel ret) =>
        {
            OutRegulateUI();
            switch (ret.Error)
            {
                case Error.None:
                    {
                        // On success, progress display and selection are cleared, the player's
                        // status is replaced, and the building returns to idle with its startup
                        // flag cleared.
                        target.Info.buildRestTime = string.Empty;
                        target.ProgressObject.SetActive(false);
                        TownManager.I.CancelSelectBuilding(target);
                        GlobalDataManager.I.m_Player.status = ret.result.userStatus;
                        GlobalDataManager.I.SaveTownMissionAccessToken();
                        TownManager.I.RefreshTownInfo();
                        target.isStartup = false;
                        target.OnIdle();

                        // Cancelling a demolition only restores Complete status and keeps the
                        // level. Any other cancel undoes one level.
                        if (target.Info.status == (int)Refer.TownBuildingStatus.Destroy)
                        {
                            target.Info.status = (int)Refer.TownBuildingStatus.Complete;
                        }
                        else
                        {
                            // After the decrement, a level above 0 means an upgrade was cancelled.
                            // For example, Level 3 goes back to 2, bLevel in both the saved entry
                            // and Info drops by one, and the level-2 model is loaded again.
                            target.Level -= 1;
                            if (0 < target.Level)
                            {
                                int buildingIndex = GlobalDataManager.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
                                if (-1 != buildingIndex)
                                {
                                    GlobalDataManager.I.m_Player.town.userCityBuildingArr[buildingIndex].bLevel--;
                                }
                                target.Info.bLevel--;
                                target.Info.status = (int)Refer.TownBuildingStatus.Complete;
                                BuildingModel.BuildingInfo prevBuilding =
                                    target.Data.cityBuildlingLevelMasterArr.Find(o => o.bLevel == target.Level);

                                // The carpenter is released only after the previous model has
                                // finished loading.
                                target.CreateModelObjectAsync(prevBuilding.GetModelId(Data.shipThemeOrder), true, retObj =>
                                {
                                    TownCarpenterController controller = (TownCarpenterController)target.Character.controller;
                                    controller.ReturnBackCityBase();
                                    target.SetCharacter(null);
                                });

                                target.UpdateBuildingActionInfo();
                            }
                            else
                            {
                                // A level of 0 means a first construction was cancelled. The
                                // building leaves the saved list, its owned count for bId is saved
                                // again, and the scene object is destroyed.
                                int buildingIndex = GlobalDataManager.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
                                if (-1 != buildingIndex)
                                {
                                    GlobalDataManager.I.m_Player.town.userCityBuildingArr.RemoveAt(buildingIndex);
                                    var buildingCount = TownManager.I.GetBuildingCount(target.Info.bId);
                                    GlobalDataManager.I.m_CommonSaveData.SetTownBuildingHaveNum(target.Info.bId, buildingCount);
                                }
                                DestroyBuilding(target);
                            }
                        }
                        PathFindingManager.I.Scan();
                        SetWaitRequest(false);
                    }
                    break;
                default:
                    UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                        delegate(Dialog.Result sel)
                        {
                            SetWaitRequest(false);
                            if (sel == Dialog.Result.Yes)
                            {
                                RequestServerConstructCancelBuilding(target);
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

    /// <summary>
    /// 建物片付けサーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestServerStorageBuilding(Building target)
    {
        // Starts the storage coroutine for this building.
        StartCoroutine(CoroutineRequestServerStorageBuilding(target));
    }

    /// <summary>
    /// 建物回転サーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    /// <param name="directionType">タウンディレクションタイプ</param>
    public void RequestServerRotateBuilding(Building target, int directionType)
    {
        StartCoroutine(CoroutineRequestServerRotateBuilding(target, directionType));
    }

    /// <summary>
    /// 建物回転サーバーリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    /// <param name="directionType">タウンディレクションタイプ</param>
    private IEnumerator CoroutineRequestServerRotateBuilding(Building target, int directionType)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        SetWaitRequest(true);

        // The rotate request holds parallel lists of ubIds and rotations; here each list gets one
        // entry.
        TownRotateModel.Request requestData = new TownRotateModel.Request();
        requestData.ubId.Add(target.Info.ubId);
        requestData.rotation.Add(directionType);

        SetWaitRequest(true);
        NetworkManager.I.Request<TownRotateModel.Request, TownRotateModel>
            (TownRotateModel.Request.path, requestData, (TownRotateModel result) =>
            {
                OutRegulateUI();
                switch (result.Error)
                {
                    case Error.None:
                        {
                            // The new direction is stored only after the server accepts it, and
                            // the pending-direction flag is then cleared.
                            target.Info.rotation = directionType;
                            target.IsUpdateDirectionType = false;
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
                                    // The retry sends the same directionType.
                                    RequestServerRotateBuilding(target, directionType);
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

    /// <summary>
    /// 建物移動サーバーリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestServerMoveBuilding(Building target, bool isStorage)
    {
        StartCoroutine(CoroutineRequestServerMoveBuilding(target, isStorage));
    }

    /// <summary>
    /// 建物移動サーバーリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    private IEnumerator CoroutineRequestServerMoveBuilding(Building target, bool isStorage)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        TownMoveModel.RequestMoveBuilding requestData = new TownMoveModel.RequestMoveBuilding();
        requestData.ubId = target.Info.ubId;
        requestData.posX = target.PosX;
        requestData.posZ = target.PosZ;

        // Placing a building from storage also sends its bId, bLevel and the stored count. The
        // count comes from the keep-list entry with the same bId and bLevel, when one exists.
        if (isStorage)
        {
            requestData.bId = target.Info.bId;
            requestData.bLevel = target.Info.bLevel;
            TownModel.KeepInfo keepInfo = GlobalDataManager.I.m_Player.town.keepList.Find(o => o.bId == target.Info.bId && o.bLevel == target.Info.bLevel);
            if (keepInfo != null)
            {
                requestData.num = keepInfo.num;
            }
        }

        SetWaitRequest(true);
        NetworkManager.I.Request<TownMoveModel.RequestMoveBuilding, TownMoveModel>
            (TownMoveModel.RequestMoveBuilding.path, requestData, (TownMoveModel result) =>
            {
                OutRegulateUI();
                switch (result.Error)
                {
                    case Error.None:
                        {
                            // On success the placement sound plays, and the player's status and
                            // added parameters are replaced. The returned cards are then synced.
                            SoundManager.I.Play(SoundManager.SE.buildset, false);
                            GlobalDataManager.I.m_Player.status = result.result.userStatus;
                            GlobalDataManager.I.SaveTownMissionAccessToken();
                            GlobalDataManager.I.m_Player.addParameter = result.result.addParameter;
                            foreach (var item in result.result.cards)
                            {
                                SyncCardInfo(item);
                            }
                            TownManager.I.RefreshTownInfo();

                            // A building placed from storage starts fresh: production restarts at
                            // 0, direction resets to Type0, and Info becomes the server's record.
                            // Server-side fields such as crystal, gold base, wishes and the event
                            // list are then copied in.
                            if (isStorage)
                            {
                                target.ProductionStartTime = GetNowDateTime();
                                target.ProductionValue = 0;
                                target.DirectionType = Refer.TownDirectionType.Type0;
                                target.Info.rotation = 0;
                                target.Info = result.result.buildingInfo;
                                target.Info.stoneCollectExpectedDate = result.result.nextCollectableAt;
                                target.Info.crystal = result.result.crystal;
                                target.Info.goldBase = result.result.goldBase;
                                target.Info.wishLeft = result.result.wishLeft;
                                target.Info.wishTotal = result.result.wishTotal;
                                target.Info.eventList.Clear();
                                target.Info.eventList = new List<TownModel.BuiltBuildingInfo.CoinFountainData>(result.result.eventList);

                                // The keep list is found again by the new Info's bId and bLevel. A
                                // positive remaining count is stored, and a count of 0 or less
                                // removes the entry from storage.
                                TownModel.KeepInfo keepInfo =
                                    GlobalDataManager.I.m_Player.town.keepList.Find(
                                                                             o => o.bId == target.Info.bId
                                                                             && o.bLevel == target.Info.bLevel);
                                if (keepInfo != null)
                                {
                                    if (0 < result.result.buildingRestNum)
                                    {
                                        keepInfo.num = result.result.buildingRestNum;
                                    }
                                    else
                                    {
                                        GlobalDataManager.I.m_Player.town.keepList.Remove(keepInfo);
                                    }
                                }
                                // The placed building is added to the saved list only if its ubId
                                // is not there yet.
                                TownModel.BuiltBuildingInfo userCityBuilding =
                                    GlobalDataManager.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == target.Info.ubId);
                                if (null == userCityBuilding)
                                {
                                    GlobalDataManager.I.m_Player.town.userCityBuildingArr.Add(target.Info);
                                }
                            }
                            target.Info.status = (int)Refer.TownBuildingStatus.Complete;
                            // The saved entry for this ubId gets Complete status. In the storage
                            // case, the Add above puts it in the list before this lookup.
                            int buildingIndex = GlobalDataManager.I.m_Player.town.userCityBuildingArr.FindIndex(o => o.ubId == target.Info.ubId);
                            GlobalDataManager.I.m_Player.town.userCityBuildingArr[buildingIndex].status = (int)Refer.TownBuildingStatus.Complete;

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
                                    RequestServerMoveBuilding(target, isStorage);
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

    /// <summary>
    /// 建物獲得ゴールドリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestGetGoldValue(Building target)
    {
        // Spent time and production are cleared at once, so the building shows as collected before
        // the server answers. The ubId is then queued for a batch request instead of being sent
        // alone.
        target.Info.spendTime = string.Empty;
        target.ProductionValue = 0;
        StartCoroutine(CoroutineAddRequestGetGoldValue(target.Info.ubId));
    }

    /// <summary>
    /// 建物獲得ゴールドリクエストコルーチン.
    /// </summary>
    /// <param name="target">建物データ</param>
    private IEnumerator CoroutineRequestGetGoldValue(Building target)
    {
        InRegulateUI();
        yield return StartCoroutine(WaitForRequest());

        // This single-building request sends one ubId. On success it replaces the player's status
        // and restarts production from now.
        TownGetGoldModel.RequestGetGold requestData = new TownGetGoldModel.RequestGetGold();
        requestData.ubId = target.Info.ubId;
        SetWaitRequest(true);
        NetworkManager.I.Request<TownGetGoldModel.RequestGetGold, TownGetGoldModel>
            (TownGetGoldModel.RequestGetGold.path, requestData, (TownGetGoldModel result) =>
            {
                OutRegulateUI();
                switch (result.Error)
                {
                    case Error.None:
                        {
                            GlobalDataManager.I.m_Player.status = result.result.userStatus;
                            GlobalDataManager.I.SaveTownMissionAccessToken();
                            target.ProductionStartTime = GetNowDateTime();
                            target.ProductionValue = 0;
                            target.Info.spendTime = TimeSpan.Zero.ToString();
                            TownManager.I.RefreshTownInfo();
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
                                    RequestGetGoldValue(target);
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

    /// <summary>
    /// 建物ゴールドリクエストを追加
    /// </summary>
    /// <param name="ubId">ユーザー建物特定ID</param>
    private IEnumerator CoroutineAddRequestGetGoldValue(int ubId)
    {
        // While a batch send is in flight, the new ubId waits one frame at a time. This keeps it
        // out of the list that is being sent.
        while (bQueueGetGoldRequest)
        {
            yield return new WaitForEndOfFrame();
        }
        // Each new addition resets the remaining time to one second, and then the ubId is appended
        // to the queue.
        queueRequestGetGoldRemainingTime = 1f;
        queueRequestGetGoldValue.Add(ubId);
    }

    /// <summary>
    /// 建物獲得ゴールドキューリクエスト.
    /// </summary>
    public void RequestQueueGetGoldValue()
    {
        StartCoroutine(CoroutineRequestQueueGetGoldValue());
    }

    /// <summary>
    /// 建物獲得ゴールドキューリクエストコルーチン.
    /// </summary>
    public IEnumerator CoroutineRequestQueueGetGoldValue()
    {
        // The flag blocks new additions to the queue from this point until the batch ends.
        bQueueGetGoldRequest = true;

        yield return StartCoroutine(WaitForRequest());

        SetWaitRequest(true);

        // All queued ubIds go into one request. For example, two buildings tapped in quick
        // succession send both ids together.
        TownGetGoldsModel.RequestGetGolds requestData = new TownGetGoldsModel.RequestGetGolds();
        foreach (var ubId in queueRequestGetGoldValue)
        {
            requestData.ubIds.Add(ubId);
        }
        TownGetGoldsModel resultDate = null;
        // RequestCoroutine runs inside this coroutine, and its callback stores the answer in
        // resultDate for the switch below.
        yield return StartCoroutine(NetworkManager.I.RequestCoroutine<TownGetGoldsModel.RequestGetGolds, TownGetGoldsModel>
        (TownGetGoldsModel.RequestGetGolds.path, requestData, (result) => { resultDate = result; }));

        switch (resultDate.Error)
        {
            case Error.None:
                {
                    GlobalDataManager.I.m_Player.status = resultDate.result.userStatus;
                    GlobalDataManager.I.SaveTownMissionAccessToken();

                    // Each queued ubId that still matches a building in the scene has its
                    // production restarted. An id with no matching building is skipped.
                    foreach (var ubId in queueRequestGetGoldValue)
                    {
                        Building target = buildings.Find(o => o.Info.ubId == ubId);
                        if (null != target)
                        {
                            target.ProductionStartTime = GetNowDateTime();
                            target.ProductionValue = 0;
                            target.Info.spendTime = TimeSpan.Zero.ToString();
                        }
                    }
                    TownManager.I.RefreshTownInfo();
                    // The queue is emptied, the timer set to 0 and the flag cleared only after
                    // success. This lets new collections be queued again.
                    queueRequestGetGoldValue.Clear();
                    queueRequestGetGoldRemainingTime = 0f;
                    bQueueGetGoldRequest = false;
                    SetWaitRequest(false);
                }
                break;

            default:
                UIManager.I.CommonUI.OpenDialog(Dialog.Type.YesNo, resultDate.Error,
                    delegate(Dialog.Result sel)
                    {
                        SetWaitRequest(false);
                        if (sel == Dialog.Result.Yes)
                        {
                            // On retry the queue and the flag are left as they are, so the rerun
                            // sends the same ubIds.
                            RequestQueueGetGoldValue();
                        }
                        else
                        {

                            // Choosing No clears the flag before leaving for the Fatal scene.
                            bQueueGetGoldRequest = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }

                    }
                );
                break;
        }
    }

    /// <summary>
    /// 建物獲得ソウルリクエスト.
    /// </summary>
    /// <param name="target">建物データ</param>
    public void RequestGetSoulValue(Building target)
    {
        // Works like gold collection: the building shows as collected right away, and its ubId
        // joins the soul queue.
        target.Info.spendTime = string.Empty;
        target.ProductionValue = 0;
        StartCoroutine(CoroutineAddRequestGetSoulValue(target.Info.ubId));
    }

    /// <summary>
    /// 建物獲得ソウルリクエストを追加
    /// </summary>
    /// <param name="ubId">ユーザー建物特定ID</param>
    private IEnumerator CoroutineAddRequestGetSoulValue(int ubId)
    {
        // Additions wait frame by frame while a soul batch is in flight, and the remaining time is
        // then reset to one second.
        while (bQueueGetSoulRequest)
        {
            yield return new WaitForEndOfFrame();
        }
        queueRequestGetSoulRemainingTime = 1f;
        queueRequestGetSoulValue.Add(ubId);
    }

    /// <summary>
    /// 建物獲得ソウルキューリクエスト.
    /// </summary>
    public void RequestQueueGetSoulValue()
    {
        // Starts the coroutine that sends the queued soul collections.
        StartCoroutine(CoroutineRequestQueueGetSoulValue());
    }
}
