/*
 * Builds and switches the town scene. SetupTownBase fills empty fields of Data with defaults, then
 * replaces the sky and ship models with freshly loaded prefabs. SetupData builds the buildings,
 * opens the menus and sets up the camera. SetupFieldModel loads the field for a region and fills
 * RoadPosList, RegionPosList, FieldValidRect and waterMaterials. AddCitizen later picks spawn
 * cells from those lists, and Update scrolls the collected water materials each frame. The edit,
 * walking and bath setups each pair with a cleanup or opposite setup that restores camera outline
 * sizes, character scale and walk speed through the shared helpers SetCharactorScale and
 * SetCharactorWalkSpeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TownManager : Singleton<TownManager>
{
    /// <summary>
    /// Coroutine, so the caller must yield on it for the models to exist afterwards. Defaults are
    /// written back into Data, so later reads of Data see the filled values.
    /// </summary>
    public IEnumerator SetupTownBase()
    {
        if (string.IsNullOrEmpty(Data.shipModel))
        {
            Data.shipModel = defaultShipModel;
        }
        if (string.IsNullOrEmpty(Data.skyModel))
        {
            Data.skyModel = defaultSkyModel;
        }
        // The eight defaults are added only when the list is empty; a list with any entries is
        // kept as is. SetupFieldModel treats a regionId at or beyond this count as fatal, so with
        // the defaults regionId 0 to 7 are valid.
        if (Data.regionModels.Count <= 0)
        {
            Data.regionModels.Add(defaultField1Model);
            Data.regionModels.Add(defaultField2Model);
            Data.regionModels.Add(defaultField3Model);
            Data.regionModels.Add(defaultField4Model);
            Data.regionModels.Add(defaultField5Model);
            Data.regionModels.Add(defaultField6Model);
            Data.regionModels.Add(defaultField7Model);
            Data.regionModels.Add(defaultField8Model);
        }
        if (string.IsNullOrEmpty(Data.bgmName))
        {
            Data.bgmName = defaultBgm;
        }

        // 古い空モデルを破棄
        if (null != skyModel) { Destroy(skyModel); }
        // Destroy takes effect at the end of the frame, so the field is cleared at once rather
        // than left pointing at an object about to go away.
        skyModel = null;
        // 古い街モデルを破棄
        if (null != shipModel) { Destroy(shipModel); }
        shipModel = null;

        //-----------------------------
        // アセットの読み込み

        // 必要なプレファブの確認
        string skyModelPath = "Town/Prefabs/" + Data.skyModel + ".prefab";
        // The same path strings are later used as keys into assets.results, so each lookup must
        // use exactly the string that was requested.
        string shipModelPath = "Town/Prefabs/" + Data.shipModel + ".prefab";
        List<string> paths = new List<string>();
        paths.Add(skyModelPath); // 空モデル
        paths.Add(shipModelPath); // 街モデル
        // The cut-scene prefab is only requested in these two tutorial states; this method loads
        // it but does not instantiate it.
        if (Singleton<GlobalDataManager>.I.m_Tutorial.IsTownAppear() || Singleton<GlobalDataManager>.I.m_Tutorial.IsResetUserGoToWorldTutorial())
        {
            // カットシーンに使われる
            paths.Add(pathCutScene); // 汎用的なカットシーン
        }

        AssetsModel assets = null;
        // The callback stores the loaded batch; yielding on the inner coroutine guarantees assets
        // is set before the instantiation below reads it.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, a => assets = a, true, false, true));

        // 空モデルの複製
        skyModel = Instantiate(assets.results[skyModelPath].asset) as GameObject;
        skyModel.transform.parent = transform;
        skyModel.AddComponent<MaterialDisposer>();
        // 街モデルの複製
        shipModel = Instantiate(assets.results[shipModelPath].asset) as GameObject;
        shipModel.transform.parent = transform;
        shipModel.AddComponent<MaterialDisposer>();
        // 街モデルのレイヤーをSatgeに変更
        shipModel.layer = LayerMask.NameToLayer("Stage");
    }

    /// <summary>
    /// Runs after the base models exist. It initializes characters, prepares the move arrows,
    /// builds every stored building except those with SELF_ERECTTING status, then opens menus and
    /// sets the camera for the current playing mode.
    /// </summary>
    public IEnumerator SetupData()
    {
        //-----------------------------
        // データセットアップ

        // キャラクターの初期化
        Singleton<CharacterManager>.I.Init();

        // アニメーションの矢印の生成
        if (null == buildingMoveArrows)
        {
            // The four arrows are created only on the first call; later calls reuse them and only
            // ResetArrows runs.
            buildingMoveArrows = new GameObject[4];
            for (int i = 0; i < buildingMoveArrows.Length; i++)
            {
                buildingMoveArrows[i] = Instantiate(arrowPrefab) as GameObject;
                buildingMoveArrows[i].transform.parent = transform;
                buildingMoveArrows[i].transform.position = Vector3.zero;
                buildingMoveArrows[i].SetActive(false);
            }
        }
        ResetArrows();

        //建物を建設
        if (Singleton<GlobalDataManager>.I.m_Player.town.buildNum > 0)
        {
            //一括生成
            //自身出現加工中以外は生成
            List<TownModel.BuiltBuildingInfo> buildingList = Data.userCityBuildingArr.FindAll(o => (o.status != (int)Building.Status.SELF_ERECTTING));

            // buildNum is the batch size. With 10 buildings and buildNum 4, the loop requests
            // ranges starting at 0 (4 items), 4 (4 items) and 8, where 8+4 exceeds 10, so the
            // count drops to 2 and the last range is items 8 and 9.
            int buildingCount = Singleton<GlobalDataManager>.I.m_Player.town.buildNum;

            for (int i = 0; i < buildingList.Count; i += buildingCount)
            {
                if ((i + buildingCount) > buildingList.Count)
                {
                    buildingCount = buildingList.Count - i;
                }
                
                // Each batch finishes before the next starts, because the loop yields on the
                // BulkBuild coroutine.
                yield return StartCoroutine(BulkBuild(buildingList.GetRange(i, buildingCount), null));
            }
        }
        else
        {
            // With buildNum at zero or below, buildings are built one at a time in list order,
            // each waiting for the previous Build to finish.
            foreach (TownModel.BuiltBuildingInfo building in Data.userCityBuildingArr)
            {
                //自身出現加工中は除外
                if(building.status == (int)Building.Status.SELF_ERECTTING){ continue; }

                yield return StartCoroutine(Build(building));
            }
        }

        // メインメニューを開く
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        ScreenOutUI(0);

        // カメラのセットアップ
        MainCamera.SetDefault();
        // The camera is reset to defaults first, then put into edit mode centered on the world
        // origin.
        MainCamera.SetupEditMode(Vector3.zero);

        // 編集モードにセットアップ
        if (NowPlayingMode == PlayingMode.MyHome)
        {
            // MyHome shows the main menu and hides the outing menu; any other mode shows the
            // outing menu for OdekakeFriendInfo and hides the main menu.
            odekakeMenu.Close();

            // メインメニューを開く
            MainMenu.Open();
            MainMenu.ScreenOut(0);

        }
        // お出かけモードにセットアップ
        else
        {
            odekakeMenu.Open(OdekakeFriendInfo);
            MainMenu.Close();
        }

        // Runs after the menus are open, since it refreshes the top menu and the carpenter menu.
        // Afterwards collisions between the Friend and StageObject layers are disabled globally.
        RefreshTownInfo(); // データを取得して描画へ反映
        
        // プレイヤーとStageObjectの衝突を無視する
        Physics.IgnoreLayerCollision(LayerMask.NameToLayer("Friend"), LayerMask.NameToLayer("StageObject"), true);
    }

    /// <summary>
    /// The grid graph is sized from the town master's field dimensions, and Scan must follow
    /// SetupGridGraph so the scan uses the new grid.
    /// </summary>
    public void SetupPathFinding()
    {
        // 街はFullスキャン
        Singleton<PathFindingManager>.I.SetupGridGraph(2, Singleton<GlobalDataManager>.I.townMaster.fieldXMax, Singleton<GlobalDataManager>.I.townMaster.fieldZMax);
        Singleton<PathFindingManager>.I.Scan();
    }

    // UIの更新
    public void RefreshTownInfo()
    {
        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
        carpenterMenu.Refresh();
    }

    // 所持カードと、デッキ、歩く人達のカードデータを同期する
    public void SyncCardInfo(CardModel.Param card)
    {
        // Replaces every held copy of the card, matched by UcId: only the first match in the stock
        // list, the first matching unit in each deck, and every walking character with that UcId.
        int stockIndex = Singleton<GlobalDataManager>.I.m_Player.stockCards.FindIndex(o => (o.UcId == card.UcId));
        if (stockIndex != -1)
        {
            Singleton<GlobalDataManager>.I.m_Player.stockCards[stockIndex] = card;
        }
        foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
        {
            stockIndex = deck.units.FindIndex(o => (o.Card.UcId == card.UcId));
            if (stockIndex != -1)
            {
                deck.units[stockIndex].Card = card;
            }
        }
        foreach (TownCharacter chara in walkCharas)
        {
            if (chara.Card.UcId == card.UcId)
            {
                chara.Card = card;
            }
        }
    }

    /// <summary>
    /// Coroutine that swaps in the field prefab for a region. Any missing Data, out-of-range
    /// regionId or failed load switches to the Fatal scene and ends without touching the current
    /// field.
    /// </summary>
    public IEnumerator SetupFieldModel(int regionId)
    {
        if (null == Data)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }
        if (Data.regionModels.Count <= regionId)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        // プレファブの読み込み
        Object fieldObject = null;
        string path = "Town/Prefabs/" + Data.regionModels[regionId] + ".prefab";

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, ((AssetModel asset) =>
        {
            fieldObject = asset.asset;
        }), true, false, true));

        // A load that yields no asset leaves fieldObject null, which is the failure case here.
        if (null == fieldObject)
        {
            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            yield break;
        }

        // 現在のフィールドを消去する
        if (null != fieldMode) { Destroy(fieldMode); fieldMode = null; }

        // Only after a successful load is the old field destroyed and replaced, so a failed load
        // keeps the previous field. Children whose names contain charahit_ are moved to the
        // StageCharaHit layer.
        fieldMode = Instantiate(fieldObject) as GameObject;
        // 着弾対象のレイヤーを変更する
        foreach (Transform t in fieldMode.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name.Contains("charahit_"))
            {
                t.gameObject.layer = LayerMask.NameToLayer("StageCharaHit");
            }
        }
        fieldMode.AddComponent<MaterialDisposer>();
        fieldMode.transform.parent = transform;

        // -1 marks "no cell seen yet"; the 0 > min checks let the first included cell set the
        // minimum.
        int minX = -1, minZ = -1;
        int maxX = -1, maxZ = -1;

        // Both lists are rebuilt from scratch for the new region; AddCitizen picks spawn cells
        // from them.
        RoadPosList.Clear();
        RegionPosList.Clear();

        // The outer ring is skipped: with fieldXMax 10, x runs from 1 to 8.
        for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; x++) // 周りの1枠分は無視
        {
            for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1; z++) // 周りの1枠分は無視
            {
                // A linear search of the master list per cell, so cost grows with cells times
                // master entries.
                TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => (o.posX == x) && (o.posZ == z));
                if (null == regionPos)
                {
                    continue;
                }
                // Cells are included cumulatively: for region 2, cells of regions 0, 1 and 2 are
                // kept.
                if (regionPos.regionId > regionId)
                {
                    continue;
                }

                // Every included cell goes into RegionPosList; only cells with Road status also go
                // into RoadPosList.
                RegionPosList.Add(regionPos);
                if (regionPos.status == (int)TownMasterModel.RegionPos.Status.Road)
                {
                    RoadPosList.Add(regionPos);
                }

                if (0 > minX || x < minX)
                {
                    minX = x;
                }
                if (x > maxX)
                {
                    maxX = x;
                }
                if (0 > minZ || z < minZ)
                {
                    minZ = z;
                }
                if (z > maxZ)
                {
                    maxZ = z;
                }
            }
        }

        // The rectangle is in cell indices. If included cells span x 2 to 5 and z 3 to 7, it is x
        // 2, y 3, width 3, height 4. With no included cell all bounds stay -1 and the rectangle is
        // empty at -1,-1.
        FieldValidRect = Rect.MinMaxRect(minX, minZ, maxX, maxZ);

        // Emptied before the scan so Update only animates water from the current field.
        waterMaterials.Clear();

        // Each water material gets this smaller rectangle as _StageRect, while the global
        // _FieldSizeInfo gets a separate, larger one.
        Vector4 size_rect = new Vector4(-25.0f, -25.0f, 50.0f, 50.0f);
        Shader.SetGlobalVector("_FieldSizeInfo", new Vector4(-250.0f, -250.0f, 500.0f, 500.0f));
        // フィールドのサイズを基に、水面のマテリアルを調整する
        foreach (Renderer r in fieldMode.GetComponentsInChildren<Renderer>())
        {
            // Edits go to sharedMaterials, so every renderer using the same material asset sees
            // the new shader and values. Materials whose name contains _wat become water and are
            // collected; all others are appended to matList.
            foreach (Material m in r.sharedMaterials)
            {
                if ((null != m) && m.name.Contains("_wat"))
                {
                    m.shader = Shader.Find("Custom/Stage/WaterSurface");
                    m.SetTextureScale("_MainTex", new Vector2(2.5f, 2.5f));
                    m.SetTexture("_NormalTex", waterNormal);
                    m.SetTexture("_ProjectionTex", waterProjector);
                    m.SetVector("_HighColor", Color.white);
                    m.SetVector("_LowColor", new Color(0.0f, 0.75f, 1.0f, 1.0f));
                    m.SetVector("_StageRect", size_rect);
                    waterMaterials.Add(m);
                }
                else
                {
                    matList.Add(m);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds all walkers from Data.walkCardArr. In MyHome mode a walker's unit is the first deck
    /// unit holding its card, and walkers not found in any deck are skipped. In other modes a unit
    /// is made from the walker's own card.
    /// </summary>
    public void SetupCitizen()
    {
        DestroyAllCitizen();

        foreach (TownModel.WalkCardInfo walker in Data.walkCardArr)
        {
            // 編集モードの場合はデッキに配属されているカードを取得
            UnitModel.Param unit = null;
            if (NowPlayingMode == PlayingMode.MyHome)
            {
                foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                {
                    // デッキから探す
                    unit = deck.units.Find(o => (o.Card.UcId == walker.UcId));
                    // Stops at the first deck that holds the card, so earlier decks take
                    // precedence.
                    if (null != unit)
                    {
                        break;
                    }
                }
            }
            // お出かけモードの場合はお出かけ参加に設定されたカードを取得
            else
            {
                unit = new UnitModel.Param();
                unit.Card = walker.card;
                // The walker's card comes without its weapon: it carries the default one of its type.
                unit.Weapon = null;
                unit.UcId = walker.UcId;
            }
            // Only reachable in MyHome mode, where the deck search found nothing.
            if (null == unit)
            {
                continue;
            }

            // コントローラーを使用して移動経路などを記録
            if (null == AddCitizen(walker, unit))
            {
                // A failed spawn switches to the Fatal scene, but the loop still goes on to the
                // remaining walkers.
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }
        }
    }

    /// <summary>
    /// Puts characters back to the edit scale and full walk speed and uses the edit outline
    /// distances.
    /// </summary>
    public void SetupEditMode()
    {
        MainMenu.ShowShopButton(true);
        isWalkingMode = false;
        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

        SetCharactorScale(walkCharactorScale);
        SetCharactorWalkSpeed(1.0f);

        // 画角自動調整の設定変更
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
    }

    /// <summary>
    /// Creates the player character at the front of CityBases, or at the camera's look target when
    /// there is none, and hands it the camera and a virtual stick. CleanupWalkingMode undoes each
    /// step.
    /// </summary>
    public void SetupWalkingMode()
    {
        CancelSelectBuilding();

        MainMenu.ShowWalkButton(true, false);
        odekakeMenu.ShowWalkButton(true, false);

        TownCamera mainCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
        Vector3 position = mainCamera.lookPositionEnd;

        // 自キャラの生成
        if (null != CityBases)
        {
            position = CityBases.GetFrontPosition();
        }

        // Rotation 0 faces the new character along the world's default heading.
        Singleton<CharacterManager>.I.myChara = CreateUser(position, 0);

        //カメラをウォーキングモードにセット
        mainCamera.SetupWalkMode(Singleton<CharacterManager>.I.myChara);
        ((Player)Singleton<CharacterManager>.I.myChara).MainCamera = mainCamera;

        //TownUserControllerにバーチャルスティックをセット
        TownUserController ctrl = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
        // The stick is parented under TownPanel, and because setting transform.parent keeps the
        // world transform, its local scale, position and rotation are reset so it sits at the
        // panel origin.
        GameObject virtualStickObj = Instantiate(Resources.Load("Common/Prefabs/VirtualJoyStick")) as GameObject;
        virtualStickObj.transform.parent = TownPanel.transform;
        virtualStickObj.transform.localScale = Vector3.one;
        virtualStickObj.transform.localPosition = Vector3.zero;
        virtualStickObj.transform.localRotation = Quaternion.identity;
        ctrl.virtualStick = virtualStickObj.GetComponent<VirtualStick>();
        // The stick starts hidden.
        ctrl.virtualStick.SetVirtualStickDisp(false);

        ctrl.mainCamera = mainCamera.camera;

        //散歩モードフラグを立てる
        isWalkingMode = true;

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineWalkMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineWalkMaxDistanceSize;

        // 画角自動調整の設定変更
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0, -0.2f);

        // Runs after the player exists, so SetCharactorScale scales the new player too; walkers
        // move at half speed in this mode.
        SetCharactorScale(Vector3.one);
        SetCharactorWalkSpeed(0.5f);

        // 通常の街並みの表示を強制する ※建物は別途変更が必要
        foreach (Building bld in buildings)
        {
            foreach (LODGroup lod in bld.GetComponentsInChildren<LODGroup>())
            {
                // Level 0 is the most detailed level of each LODGroup, kept regardless of camera
                // distance.
                lod.ForceLOD(0);
            }
        }
    }

    public void CleanupWalkingMode()
    {
        MainMenu.ShowWalkButton(true, true);
        odekakeMenu.ShowWalkButton(true, true);

        // With no player, the camera returns to the origin; otherwise it returns to where the
        // player stood.
        Vector3 position = Vector3.zero;
        // 自キャラの破棄
        if (Singleton<CharacterManager>.I.myChara != null)
        {
            position = Singleton<CharacterManager>.I.myChara.transform.position;

            TownUserController ctrl = (TownUserController)Singleton<CharacterManager>.I.myChara.controller;
            // The stick is referenced from the controller, so it is destroyed before the character
            // that owns the controller.
            Destroy(ctrl.virtualStick.gameObject);

            //ターゲット可視化を解除
            if (null != Singleton<CharacterManager>.I.myChara.TargetObject) { Singleton<CharacterManager>.I.myChara.TargetObject.SetupDefaultShader(); }
            // The target's shader is restored before the target is released, while the reference
            // is still available.
            Singleton<CharacterManager>.I.myChara.LostTarget();

            Destroy(Singleton<CharacterManager>.I.myChara.gameObject);
            // Cleared before SetCharactorScale so the destroyed character is not scaled.
            Singleton<CharacterManager>.I.myChara = null;
        }

        TownCamera mainCamera = Singleton<CameraManager>.I.root3D.GetComponent<TownCamera>();
        //カメラを編集モードに変更
        mainCamera.SetupEditMode(position);

        isWalkingMode = false;

        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

        // 画角自動調整の設定変更
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().isVerticalAvoidance = false;
        Singleton<CameraManager>.I.root3D.GetComponent<FieldCamera>().obliqueness = new Vector2(0, 0);

        SetCharactorScale(walkCharactorScale);
        SetCharactorWalkSpeed(1.0f);

        // 通常の街並みの表示の強制を解除する ※建物は別途変更が必要
        foreach (Building bld in buildings)
        {
            foreach (LODGroup lod in bld.GetComponentsInChildren<LODGroup>())
            {
                // -1 returns each LODGroup to automatic selection by distance.
                lod.ForceLOD(-1);
            }
        }
    }

    /// <summary>
    /// Spawns the current deck's hand units around an offset from the building. One unit stands at
    /// that point, two stand 0.8 to either side on x, and three or more sit on a 0.8 circle
    /// starting at -30 degrees. With 3 units the step is 120 degrees, giving -30, 90 and 210.
    /// </summary>
    public void SetupBath(Building building)
    {
        List<UnitModel.Param> heros = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

        int count = heros.Count;
        int index = 0;
        Vector3 position = building.ModelObject.transform.position + new Vector3(1.2f, 0.8f, -1.1f);
        if (count == 1)
        {
            bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(heros[0], position, Quaternion.identity));
        }
        else if (count == 2)
        {
            bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(heros[0], position + Vector3.right * 0.8f, Quaternion.identity));
            bathCharas.Add(Singleton<CharacterManager>.I.PopTownCharacter(heros[1], position + Vector3.left * 0.8f, Quaternion.identity));
        }
        else
        {
            // With zero units this branch is taken, but the loop spawns nothing.
            float angle = 360.0f / count;
            foreach (UnitModel.Param h in heros)
            {
                TownCharacter it = Singleton<CharacterManager>.I.PopTownCharacter(h, position + Quaternion.Euler(0, -30 + angle * index, 0) * Vector3.forward * 0.8f, Quaternion.identity);
                bathCharas.Add(it);
                index++;
            }
        }
        foreach (TownCharacter chara in bathCharas)
        {
            //水着キャラのアウトライン色を指定する
            foreach (Renderer r in chara.GetComponentsInChildren<Renderer>())
            {
                // renderer.materials returns per-renderer copies, so the outline color only
                // changes on these characters.
                foreach (Material m in r.materials)
                {
                    m.SetColor("_OutlineColor", new Color(20.0f / 255.0f, 163.0f / 255.0f, 169.0f / 255.0f));
                }
            }
        }

        // カメラ調整
        MainCamera.endFovY = 60;
        MainCamera.DragEndPos = position;
        MainCamera.endPolar.d = 5f;
        MainCamera.endPolar.h = 60;
        MainCamera.endPolar.v = 50;
        MainCamera.Apply();

        // 可視サイズ調整
        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineWalkMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineWalkMaxDistanceSize;

        // The bath characters are in bathCharas, so this scales them along with the others.
        SetCharactorScale(Vector3.one);
        SetCharactorWalkSpeed(0.5f);
    }

    public void CleanupBath()
    {
        // Restores the outline color, destroys the bath characters, resets the camera and puts
        // back edit outline sizes, scale and speed.
        foreach (TownCharacter chara in bathCharas)
        {
            //水着キャラのアウトライン色を元に戻す
            foreach (Renderer r in chara.GetComponentsInChildren<Renderer>())
            {
                foreach (Material m in r.materials)
                {
                    m.SetColor("_OutlineColor", new Color(64.0f / 255.0f, 34.0f / 255.0f, 17.0f / 255.0f));
                }
            }
        }

        foreach (TownCharacter chara in bathCharas)
        {
            Destroy(chara.gameObject);
        }
        // Cleared before SetCharactorScale so destroyed characters are not touched.
        bathCharas.Clear();

        // カメラリセット
        MainCamera.SetDefault();
        // 可視サイズ調整
        Singleton<CameraManager>.I.outlineMinDistanceSize = outlineEditMinDistanceSize;
        Singleton<CameraManager>.I.outlineMaxDistanceSize = outlineEditMaxDistanceSize;

        SetCharactorScale(walkCharactorScale);
        SetCharactorWalkSpeed(1.0f);
    }

    // 街の住人のスケール調整
    private void SetCharactorScale(Vector3 scale)
    {
        // Applies the scale to carpenters, bath characters, walkers and the player if present. It
        // is stored in CharactorScale so citizens added later through AddCitizen start at the same
        // scale.
        foreach (Character chara in carpenterList)
        {
            chara.transform.localScale = scale;
        }
        foreach (TownCharacter chara in bathCharas)
        {
            chara.transform.localScale = scale;
        }
        foreach (TownCharacter chara in walkCharas)
        {
            chara.transform.localScale = scale;
        }
        if (null != Singleton<CharacterManager>.I.myChara)
        {
            Singleton<CharacterManager>.I.myChara.transform.localScale = scale;
        }
        CharactorScale = scale;
    }

    /// <summary>
    /// Only walking citizens get the speed factor; carpenters, bath characters and the player keep
    /// theirs.
    /// </summary>
    private void SetCharactorWalkSpeed(float speed)
    {
        foreach (TownCharacter chara in walkCharas)
        {
            chara.MoveSpeedCoefficient = speed;
        }
    }

    /// <summary>
    /// Runs the current state, then three identical delayed request queues for gold, soul and rune.
    /// Each counts down only while no request of that kind is flagged and values are queued, and
    /// fires once its timer reaches zero. It also removes idle carpenters, aims the light and
    /// scrolls water.
    /// </summary>
    private void Update()
    {
        if (null != state)
        {
            state.Update();
        }

        //----------------------------------
        //ゴールド回収リクエスト
        //----------------------------------

        //発動していない
        if( !bQueueGetGoldRequest && 0 < queueRequestGetGoldValue.Count )
        {
            //発動遅延中
            queueRequestGetGoldRemainingTime -= Singleton<TimeManager>.I.DeltaTimeUI;

            //発動
            if( 0.0f >= queueRequestGetGoldRemainingTime ){
                // Clamped to zero; this method never raises it again, so while it stays at zero a
                // queue fires on the first frame its flag is clear.
                queueRequestGetGoldRemainingTime = 0.0f;
                RequestQueueGetGoldValue();
            }
        }

        //----------------------------------
        //ソウル回収リクエスト
        //----------------------------------

        //発動していない
        if( !bQueueGetSoulRequest && 0 < queueRequestGetSoulValue.Count )
        {
            //発動遅延中
            queueRequestGetSoulRemainingTime -= Singleton<TimeManager>.I.DeltaTimeUI;
            
            //発動
            if( 0.0f >= queueRequestGetSoulRemainingTime ){
                queueRequestGetSoulRemainingTime = 0.0f;
                RequestQueueGetSoulValue();
            }
        }

        //----------------------------------
        //ジェム回収リクエスト
        //----------------------------------
        if( !bQueueGetRuneRequest && 0 < queueRequestGetRuneValue.Count )
        {
            //発動遅延中
            queueRequestGetRuneRemainingTime -= Singleton<TimeManager>.I.DeltaTimeUI;

            //発動
            if( 0.0f >= queueRequestGetRuneRemainingTime ){
                queueRequestGetRuneRemainingTime = 0.0f;
                RequestQueueGetRuneValue();
            }
        }

        //完了したキャラクターの削除
        List<Character> removeCharacters = new List<Character>();

        // Idle carpenters are collected and removed in a second loop, since removing from a List
        // during its foreach throws InvalidOperationException.
        foreach (Character character in carpenterList)
        {
            // The cast throws InvalidCastException if any carpenter's controller is not a
            // TownCarpenterController.
            TownCarpenterController carpenter = (TownCarpenterController)character.controller;

            if (carpenter.Step == TownCarpenterController.StepID.Idle)
            {
                Destroy(character.gameObject);
                removeCharacters.Add(character);
            }
        }

        foreach (Character character in removeCharacters)
        {
            carpenterList.Remove(character);
        }

        // ライトの更新
        if (Singleton<CameraManager>.IsValid() && (Singleton<CameraManager>.I.root3D != null))
        {
            // A fixed direction is rotated by the camera root's rotation so lighting turns with
            // the camera; w is 0 to mark a direction.
            Vector3 lookat = new Vector3(-0.45f, 0.25f, -1.00f);
            lookat = Singleton<CameraManager>.I.root3D.transform.rotation * lookat;
            Singleton<GraphicsManager>.I.lightDirection = new Vector4(lookat.x, lookat.y, lookat.z, 0);
        }

        // 水面のアニメーション
        if (waterMaterials.Count > 0)
        {
            // Scrolls at 0.1 per second of 3D time and subtracts 5 once past 5, so 5.03 becomes
            // 0.03 and the value stays bounded.
            waterOffset.x += 0.1f * Singleton<TimeManager>.I.DeltaTime3D;
            if (waterOffset.x > 5.0f)
            {
                waterOffset.x -= 5.0f;
            }
            foreach (Material m in waterMaterials)
            {
                // Skips materials that have been destroyed since they were collected.
                if (null != m)
                {
                    m.SetTextureOffset("_MainTex", waterOffset);
                    m.SetTextureOffset("_NormalTex", waterOffset);
                }
            }
        }
    }

    /// <summary>
    /// Draws the field grid in the editor. It skips the outer ring and cells of regions beyond
    /// Data.regionId, drawing valid cells in blue and all others in red.
    /// </summary>
    private void OnDrawGizmos()
    {
        // シリアライズデータが読みだされていない場合
        if (Singleton<GlobalDataManager>.IsValid() == false)
        {
            return;
        }
        if (null == Data)
        {
            return;
        }

        // マスデータの描画
        for (int x = 1; x < Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1; x++) // 周りの1枠分は無視
        {
            for (int z = 1; z < Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1; z += 1) // 周りの1枠分は無視
            {
                TownMasterModel.RegionPos regionPos = Singleton<GlobalDataManager>.I.townMaster.cityPosMasterArr.Find(o => (o.posX == x) && (o.posZ == z));
                if (null == regionPos)
                {
                    continue;
                }
                if (regionPos.regionId > Data.regionId)
                {
                    continue;
                }

                // 描画色の設定
                if (regionPos.status == (int)TownMasterModel.RegionPos.Status.Valid)
                {
                    Gizmos.color = Color.blue;
                }
                else
                {
                    Gizmos.color = Color.red;
                }
                Vector3 position = Building.GetFieldPosition(x, z);
                // Each cell is drawn as a 2 by 2 square whose corner is the position from
                // GetFieldPosition.
                Rect rect = new Rect(position.x, position.z, 2.0f, 2.0f);
                // 矩形の描画
                Gizmos.DrawLine(new Vector3(rect.x, 0, rect.y), new Vector3(rect.x, 0, rect.y + rect.width));
                Gizmos.DrawLine(new Vector3(rect.x, 0, rect.y + rect.height), new Vector3(rect.x + rect.width, 0, rect.y + rect.height));
                Gizmos.DrawLine(new Vector3(rect.x + rect.width, 0, rect.y + rect.height), new Vector3(rect.x + rect.width, 0, rect.y));
                Gizmos.DrawLine(new Vector3(rect.x + rect.width, 0, rect.y), new Vector3(rect.x, 0, rect.y));
            }
        }
    }

    /// <summary>
    /// The hero unit is placed at y 0 regardless of the given height, put on the Player layer and
    /// given a TownUserController, the emotion animation and the status color.
    /// </summary>
    public Player CreateUser(Vector3 position, float rotation_y)
    {
        //自キャラの生成
        TownCharacter character = Singleton<CharacterManager>.I.PopTownCharacter(Singleton<GlobalDataManager>.I.m_Player.GetHeroUnit(), new Vector3(position.x, 0, position.z), Quaternion.Euler(0, rotation_y, 0));
        character.gameObject.layer = LayerMask.NameToLayer("Player");
        character.gameObject.AddComponent<TownUserController>();
        Singleton<CharacterManager>.I.AttachPlayerEmotionAnime(character);

        character.StatusColor = characterColor;

        return character;
    }

    //歩く人を生成
    public TownCharacter AddCitizen(TownModel.WalkCardInfo walker, UnitModel.Param unit, float rotation_y = 0)
    {
        // Spawns on a random road cell, or on a random region cell when there are no roads.
        // Random.Range with ints excludes the maximum, so 5 roads give index 0 to 4. The chosen
        // index becomes TargetRoad even when it came from RegionPosList.
        int index = 0;
        Vector3 position = Vector3.zero;
        if (0 < RoadPosList.Count)
        {
            // 道路ならその上を歩く
            index = Random.Range(0, RoadPosList.Count);
            position = Building.GetFieldPosition(RoadPosList[index].posX, RoadPosList[index].posZ);
        }
        else
        {
            // 道路が無い場合は領地を橋渡りしているように出現
            index = Random.Range(0, RegionPosList.Count);
            position = Building.GetFieldPosition(RegionPosList[index].posX, RegionPosList[index].posZ);
        }



        TownCharacter chara = null;
        chara = Singleton<CharacterManager>.I.PopTownCharacter(unit, position, Quaternion.Euler(0, rotation_y, 0));
        // A failed spawn returns null and adds nothing to walkCharas; SetupCitizen treats this as
        // fatal.
        if (null == chara)
        {
            return null;
        }

        chara.Card = unit.Card;
        chara.GreetFlag = walker.greetFlag;
        chara.transform.localScale = CharactorScale;
        // Index is the list count before adding, so walkers are numbered 0, 1, 2 in the order they
        // are added.
        chara.Index = walkCharas.Count;

        chara.StatusColor = characterColor;

        //行動コントローラー
        TownCitizenController citizen = chara.gameObject.AddComponent<TownCitizenController>();
        citizen.TargetRoad = index;
        walkCharas.Add(chara);
        return chara;
    }

}
