/*
 * Keeps a cache of loaded assets keyed by path, where each entry holds an AssetModel and the list
 * of objects that own it, and it lives as a singleton component that runs coroutines. All loads go
 * through LoadRequest: it drops cached entries whose bundle version is no longer cached, adds the
 * owner to entries that are still valid, asks NetworkManager for the rest, and on error either
 * returns the result, offers a retry dialog, or switches to the fatal scene. The public LoadAsync
 * coroutines allow only one load at a time through m_IsExec, while the private LoadRequestAsync
 * coroutines skip that check. Unload removes an owner and then sweeps every entry left with no
 * owners. Larger coroutines preload a stage's assets in batches, gather everything a generated
 * quest needs, and swap SD effect and sound bundles one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;
using UnityEngine;

/// <summary>
/// リソースマネージャ.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
    //------------------------------------------------
    // データ定義
    //------------------------------------------------
    private const string EFFECT_PATH = "Effect";
    /// <summary>
    /// Used both as a dictionary key and as a request path; with the flattening in LoadRequest it
    /// becomes the directory and asset name "Sound_SE".
    /// </summary>
    private const string SOUND_PATH = "Sound/SE";

    /// <summary>
    /// True while LoadInGameGenerateQuestAsync is running; LoadInGameAssetPreloadAsync waits while
    /// it is set.
    /// </summary>
    public bool IsInGameExec
    { get; private set; }
    /// <summary>
    /// Set while a preload or quest generation runs and cleared when either ends or is cancelled;
    /// LoadRequest reads it in its error branch.
    /// </summary>
    public bool IsNotCareInGameError
    { get; private set; }

    /// <summary>
    /// Guard for the public list LoadAsync: while it is true, another LoadAsync call returns at
    /// once with an empty AssetsModel.
    /// </summary>
    public bool m_IsExec = false;

    /// <summary>
    /// One cache entry: the loaded model and the objects that keep it alive.
    /// </summary>
    [Serializable]
    public class ResourceInfo
    {
        /// <summary>
        /// Null until AddAsset stores a result; OnDestroy and RemoveAsset dereference it without a
        /// null check.
        /// </summary>
        public AssetModel m_Asset;
        /// <summary>
        /// Kept free of duplicates by AddAsset and LoadRequest; an entry becomes removable once
        /// this list is empty after nulls are dropped.
        /// </summary>
        public List<UnityEngine.Object> m_Owners = new List<UnityEngine.Object>();

        public ResourceInfo()
        {
        }

        /// <summary>
        /// Valid means an asset is held and its error code equals Error.None; AddAsset replaces
        /// only invalid entries.
        /// </summary>
        public bool IsValid()
        {
            return GetErrorCode() == App.Network.Error.None;
        }

        public App.Network.Error GetErrorCode()
        {
            // A missing asset is reported with the fixed code 100000 instead of dereferencing
            // null.
            return (App.Network.Error)((m_Asset != null) ? (int)m_Asset.Error : 100000);
        }
    }

    /// <summary>
    /// Path-keyed cache shared by every load, lookup and unload method in this class.
    /// </summary>
    private Dictionary<string, ResourceInfo> m_ResourceInfos = new Dictionary<string, ResourceInfo>();

    //------------------------------------------------
    // ユニティ
    //------------------------------------------------
    private void Start()
    {
        // Runs once when the component starts, so the download cache is cleared at the start of
        // each run.
        StartCoroutine(CleanCache());
    }

    /// <summary>
    /// Polls every frame until Unity reports caching as enabled, then clears the application's
    /// cached downloads.
    /// </summary>
    private IEnumerator CleanCache()
    {
        while (!Caching.enabled) { yield return null; }
        Caching.CleanCache();
        yield break;
    }

    private void Update()
    {
    }

    protected override void OnDestroy()
    {
        // Unloads every bundle together with the objects loaded from it, whatever owners remain.
        foreach (var resourceInfo in m_ResourceInfos)
        {
            var asset = resourceInfo.Value.m_Asset;
            if (asset.assetBundle != null)
            {
                asset.assetBundle.Unload(true);
            }
            resourceInfo.Value.m_Owners.Clear();
        }
        m_ResourceInfos.Clear();

        Update();
        base.OnDestroy();
    }

    //------------------------------------------------
    // リクエスト
    //------------------------------------------------
    public void LoadAsyncRequest(string path, UnityEngine.Object owner, Action<AssetModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
    {
        // Fire-and-forget form; the coroutine runs on this component, so it stops if the component
        // is destroyed.
        StartCoroutine(LoadAsync(path, owner, onComplete, isAssetLoad, isPreload, isRetry));
    }

    public IEnumerator LoadAsync(string path, UnityEngine.Object owner, Action<AssetModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
    {
        var paths = new List<string>();
        paths.Add(path);
        AssetModel asset = null;
        // Wraps the path in a one-element list so both overloads share the m_IsExec guard.
        yield return StartCoroutine(LoadAsync(paths, owner,
            (assets) =>
            {
                // On preload, or when a load already running refused this one, the callback
                // receives null.
                asset = (isPreload || !assets.results.ContainsKey(path)) ? null : assets.results[path];
                if (onComplete != null) onComplete(asset);
            }, isAssetLoad, isPreload, isRetry));

    }

    /// <summary>
    /// Fire-and-forget form of the list LoadAsync.
    /// </summary>
    public void LoadAsyncRequest(List<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
    {
        StartCoroutine(LoadAsync(paths, owner, onComplete, isAssetLoad, isPreload, isRetry));
    }


    /// <summary>
    /// Waits for LoadRequest to call back, so after an error the wait lasts through any retry
    /// dialog the user answers with Yes.
    /// </summary>
    public IEnumerator LoadAsync(List<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
    {
        AssetsModel assets = null;

        // Unityのロード処理が重くなる問題対策
        // 他のアセット読み込みと被ると遅くなるため、被ったらやめる
        if (m_IsExec)
        {
            // A refused call gets an empty result, not null, so callers can test
            // results.ContainsKey without a null check.
            assets = new AssetsModel();
            if (onComplete != null) onComplete(assets);
            yield break;
        }
        m_IsExec = true;
        assets = null;

        bool isWait = false;
        // LoadRequest may call back synchronously when nothing needs downloading, so the flag is
        // checked only after the call returns.
        LoadRequest(paths, owner,
        (retAssets) =>
        {
            assets = retAssets;
            isWait = true;
        }, isAssetLoad, isPreload, isRetry);

        // Checks once per end of frame, so even an instant result costs at least one frame.
        while (isWait == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // The load is over before its caller hears of it, so a load the caller starts from
        // onComplete (the next step of its own chain) is not refused as an overlapping one.
        m_IsExec = false;
        if (onComplete != null) onComplete(assets);
    }

    // インゲームのプリロード
    private bool m_isInGameExecContinuation;
    /// <summary>
    /// Cleared by CancelInGameAssetPreload and by the preload's own failure paths; every wait loop
    /// in the preload also ends when it goes false.
    /// </summary>
    private bool m_isPreloadContinuation;
    /// <summary>
    /// Not read or written anywhere in this class.
    /// </summary>
    private List<StageData> m_preloadStageDataList;

    public bool IsPreloadInGameAsset
    { get; private set; }

    /// <summary>
    /// Stops a running or waiting preload at its next check and turns off preload mode in
    /// NetworkManager.
    /// </summary>
    public void CancelInGameAssetPreload()
    {
        m_isPreloadContinuation = false;
        IsNotCareInGameError = false;
        Singleton<NetworkManager>.I.SetPreload(false);
    }

    public void LoadInGameAssetPreloadRequest(List<int> mapIds, Action onComplete = null)
    {
        StartCoroutine(LoadInGameAssetPreloadAsync(mapIds, onComplete));
    }

    /// <summary>
    /// For each map id it loads the stage data and its field table, then downloads the placement
    /// object, door, common map chip and map chip bundles in batches. These bundles are requested
    /// as preloads, so they are fetched without being stored in the cache. After each batch it
    /// waits while NetworkManager is connecting, and a cancellation at any of these checks unloads
    /// the stage and field table bundles and ends the coroutine. The onComplete argument is never
    /// called.
    /// </summary>
    public IEnumerator LoadInGameAssetPreloadAsync(List<int> mapIds, Action onComplete = null)
    {
        m_isPreloadContinuation = true;
        // Serialises this coroutine with any other preload and with quest generation; a cancel
        // during the wait exits before any flag is set.
        while ((IsPreloadInGameAsset || IsInGameExec) && m_isPreloadContinuation)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!m_isPreloadContinuation)
        {
            yield break;
        }

        // From here until the coroutine ends or is cancelled, LoadRequest runs with
        // IsNotCareInGameError set.
        IsNotCareInGameError = true;
        IsPreloadInGameAsset = true;

        var allPaths = new List<string>();

        // Holds every path requested so far in this call, so a prefab shared by several maps is
        // fetched only once.
        string path = string.Empty;
        foreach (int mapId in mapIds)
        {
            AssetModel stageDataAsset = null;
            AssetModel fieldTableAsset = null;

            // stagedata
            path = AssetModel.StageData.GetAssetPath(mapId);
            allPaths.Add(path);

            // With isPreload false and isRetry true, LoadRequest calls back only when no error was
            // reported; otherwise it shows a retry dialog, so this line resumes only after a
            // successful load.
            yield return StartCoroutine(LoadRequestAsync(path, this,
                (asset) =>
                {
                    stageDataAsset = asset;
                }, true, false, true));
            // The asset is cast to StageData; a bundle holding anything else gives null and ends
            // the preload below.
            var map = stageDataAsset.asset as StageData;

            // A failure also clears m_isPreloadContinuation, so a preload waiting at the top loop
            // gives up as well.
            if (null == map)
            {
                IsPreloadInGameAsset = false;
                IsNotCareInGameError = false;
                m_isPreloadContinuation = false;
                if (stageDataAsset != null)
                {
                    stageDataAsset.UnloadAssetBundle(true);
                }
                yield break;
            }

            // Lets any connection in progress finish before the next request is queued.
            while (Singleton<NetworkManager>.I.IsConnecting() && m_isPreloadContinuation)
            {
                yield return new WaitForEndOfFrame();
            }

            if (!m_isPreloadContinuation)
            {
                IsPreloadInGameAsset = false;
                IsNotCareInGameError = false;
                if (stageDataAsset != null)
                {
                    stageDataAsset.UnloadAssetBundle(true);
                }
                yield break;
            }

            // field table
            path = AssetModel.FieldTable.GetAssetPath(map.MapChipID);
            allPaths.Add(path);

            // Loaded as a real, registered asset because its text must be parsed below to learn
            // which map chips the stage uses.
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadRequestAsync(path, this,
                (asset) =>
                {
                    fieldTableAsset = asset;
                }, true, false, true));
            // The field table is read as a TextAsset; a different type ends the preload.
            var stageMap = fieldTableAsset.asset as TextAsset;

            if (null == stageMap)
            {
                IsPreloadInGameAsset = false;
                IsNotCareInGameError = false;
                m_isPreloadContinuation = false;
                if (stageDataAsset != null)
                {
                    stageDataAsset.UnloadAssetBundle(true);
                }
                if (fieldTableAsset != null)
                {
                    fieldTableAsset.UnloadAssetBundle(true);
                }
                yield break;
            }

            int stageMapXSize = 0;
            int stageMapZSize = 0;
            // Parses the text into chip ids and outputs the map's X and Z sizes; only the chip ids
            // are used here.
            var mapChips = FieldModel.ParseMapChipData(stageMap, out stageMapXSize, out stageMapZSize);
            if (null == mapChips)
            {
                IsPreloadInGameAsset = false;
                IsNotCareInGameError = false;
                m_isPreloadContinuation = false;
                if (stageDataAsset != null)
                {
                    stageDataAsset.UnloadAssetBundle(true);
                }
                if (fieldTableAsset != null)
                {
                    fieldTableAsset.UnloadAssetBundle(true);
                }
                yield break;
            }

            while (Singleton<NetworkManager>.I.IsConnecting() && m_isPreloadContinuation)
            {
                yield return new WaitForEndOfFrame();
            }

            if (!m_isPreloadContinuation)
            {
                IsPreloadInGameAsset = false;
                IsNotCareInGameError = false;
                if (stageDataAsset != null)
                {
                    stageDataAsset.UnloadAssetBundle(true);
                }
                if (fieldTableAsset != null)
                {
                    fieldTableAsset.UnloadAssetBundle(true);
                }
                yield break;
            }

            // object
            int index = 0;
            // Requests are sent in batches of at most 10 paths, with a wait for the network
            // between batches.
            while (index < map.Objects.Count)
            {
                var paths = new List<string>();
                for (int i = 0; i < 10; i++)
                {
                    if (map.Objects.Count <= index) break;
                    // Characters 4 to 11 of the object's name are parsed as the prefab id; a
                    // shorter or non-numeric name throws here.
                    path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(map.Objects[index].name.Substring(4, 8)));
                    if (!allPaths.Contains(path)) paths.Add(path);
                    ++index;
                }
                // allPaths grows only after the batch is built, so the check above filters paths
                // from earlier batches but not repeats inside the same batch.
                allPaths.AddRange(paths);

                // With isAssetLoad false the bundles are downloaded without directory names, and
                // with isPreload true nothing is registered and the callback gets an empty result.
                yield return StartCoroutine(Singleton<ResourceManager>.I.LoadRequestAsync(paths, this, null, false, true, true));

                while (Singleton<NetworkManager>.I.IsConnecting() && m_isPreloadContinuation)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (!m_isPreloadContinuation)
                {
                    IsPreloadInGameAsset = false;
                    IsNotCareInGameError = false;
                    if (stageDataAsset != null)
                    {
                        stageDataAsset.UnloadAssetBundle(true);
                    }
                    if (fieldTableAsset != null)
                    {
                        fieldTableAsset.UnloadAssetBundle(true);
                    }
                    yield break;
                }
            }

            // door
            index = 0;
            // Same batching and checks as the object loop, applied to the stage's doors.
            while (index < map.Doors.Count)
            {
                var paths = new List<string>();
                for (int i = 0; i < 10; i++)
                {
                    if (map.Doors.Count <= index) break;
                    path = AssetModel.PlacementObject.GetPrefabAssetPath(int.Parse(map.Doors[index].name.Substring(4, 8)));
                    if (!allPaths.Contains(path)) paths.Add(path);
                    ++index;
                }
                allPaths.AddRange(paths);

                yield return StartCoroutine(Singleton<ResourceManager>.I.LoadRequestAsync(paths, this, null, false, true, true));

                while (Singleton<NetworkManager>.I.IsConnecting() && m_isPreloadContinuation)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (!m_isPreloadContinuation)
                {
                    IsPreloadInGameAsset = false;
                    IsNotCareInGameError = false;
                    if (stageDataAsset != null)
                    {
                        stageDataAsset.UnloadAssetBundle(true);
                    }
                    if (fieldTableAsset != null)
                    {
                        fieldTableAsset.UnloadAssetBundle(true);
                    }
                    yield break;
                }
            }

            // 重複するマップチップを除く
            var loadMapChips = new List<int>();
            // The list keeps the chips in their original order; Contains makes this quadratic in
            // the number of chips.
            foreach (int chip in mapChips)
            {
                if (!loadMapChips.Contains(chip))
                {
                    loadMapChips.Add(chip);
                }
            }

            // commonmapchip
            if (NetworkManager.UseAssetBundle)
            {
                // Common bundles are requested only when asset bundles are in use, since they
                // group many chips.
                index = 0;
                while (index < loadMapChips.Count)
                {
                    var paths = new List<string>();
                    for (int i = 0; i < 10; i++)
                    {
                        if (loadMapChips.Count <= index) break;
                        // Integer division groups chips into one common bundle; for example chips
                        // 120345 and 129999 both give 12.
                        path = AssetModel.MapChip.GetCommonAssetName(loadMapChips[index] / 10000);

                        if (!allPaths.Contains(path)) paths.Add(path);
                        ++index;
                    }
                    allPaths.AddRange(paths);
                    yield return StartCoroutine(LoadRequestAsync(paths, this, null, false, true, true));

                    while (Singleton<NetworkManager>.I.IsConnecting() && m_isPreloadContinuation)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    if (!m_isPreloadContinuation)
                    {
                        IsPreloadInGameAsset = false;
                        IsNotCareInGameError = false;
                        if (stageDataAsset != null)
                        {
                            stageDataAsset.UnloadAssetBundle(true);
                        }
                        if (fieldTableAsset != null)
                        {
                            fieldTableAsset.UnloadAssetBundle(true);
                        }
                        yield break;
                    }
                }
            }

            // マップチップ
            index = 0;
            // Each chip adds up to four paths, so five chips make a batch of at most 20 requests.
            while (index < loadMapChips.Count)
            {
                var paths = new List<string>();
                for (int i = 0; i < 5; i++)
                {
                    if (loadMapChips.Count <= index) break;

                    path = AssetModel.MapChip.GetPrefabAssetPath(loadMapChips[index]);
                    if (!allPaths.Contains(path)) paths.Add(path);

                    path = AssetModel.MapChip.GetAttributeTextureAssetPath(loadMapChips[index]);
                    if (!allPaths.Contains(path)) paths.Add(path);

                    path = AssetModel.MapChip.GetMiniMapTextureAssetPath(loadMapChips[index]);
                    if (!allPaths.Contains(path)) paths.Add(path);

                    path = AssetModel.MapChip.GetMiniMapLineTextureAssetPath(loadMapChips[index]);
                    if (!allPaths.Contains(path)) paths.Add(path);
                    ++index;
                }
                allPaths.AddRange(paths);
                yield return StartCoroutine(Singleton<ResourceManager>.I.LoadRequestAsync(paths, this, null, false, true, true));

                while (Singleton<NetworkManager>.I.IsConnecting() && m_isPreloadContinuation)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (!m_isPreloadContinuation)
                {
                    IsPreloadInGameAsset = false;
                    IsNotCareInGameError = false;
                    if (stageDataAsset != null)
                    {
                        stageDataAsset.UnloadAssetBundle(true);
                    }
                    if (fieldTableAsset != null)
                    {
                        fieldTableAsset.UnloadAssetBundle(true);
                    }
                    yield break;
                }
            }

            // Frees the stage data and field table bundles together with their loaded objects once
            // the map is done; the cache entries registered for them stay in place.
            if (stageDataAsset != null)
            {
                stageDataAsset.UnloadAssetBundle(true);
            }
            if (fieldTableAsset != null)
            {
                fieldTableAsset.UnloadAssetBundle(true);
            }
        }

        // Reached only after every map has been processed; each early exit clears the flags it
        // needs on its own path.
        m_isPreloadContinuation = false;
        IsPreloadInGameAsset = false;
        IsNotCareInGameError = false;
        yield break;
    }

    /// <summary>
    /// Stops a waiting or running quest generation at its next check; the generator then calls its
    /// onComplete and clears its flags.
    /// </summary>
    public void CancelInGameGenerateQuest()
    {
        m_isInGameExecContinuation = false;
        IsNotCareInGameError = false;
        Singleton<NetworkManager>.I.SetPreload(false);
    }

    public void LoadInGameGenerateQuestRequest(QuestGenerateModel.Param quistData, bool isIntro = false, Action onComplete = null)
    {
        StartCoroutine(LoadInGameGenerateQuestAsync(quistData, isIntro, onComplete));
    }

    /// <summary>
    /// Sets up skill and monster tables, loads global data tables, each stage map, monster motions,
    /// field tables, stage placement assets and player and helper assets, then quest effect bundles
    /// when split bundles are used. onComplete is called on every exit, whether the run finishes,
    /// is cancelled or fails, and always before IsInGameExec is cleared. A generation started from
    /// inside onComplete therefore waits one frame at the loop below.
    /// </summary>
    public IEnumerator LoadInGameGenerateQuestAsync(QuestGenerateModel.Param quistData, bool isIntro = false, Action onComplete = null)
    {
        m_isInGameExecContinuation = true;
        // Only one generation runs at a time; a later call waits here until the earlier one clears
        // IsInGameExec.
        while (IsInGameExec == true && m_isInGameExecContinuation)
        {
            yield return new WaitForEndOfFrame();
        }

        if (!m_isInGameExecContinuation)
        {
            if (onComplete != null) onComplete();
            yield break;
        }
        IsNotCareInGameError = true;

        IsInGameExec = true;

        // スキル
        ActionSkillTable.Setup(quistData);
        // モンスターパッシブスキル
        MonsterTable.Setup(quistData);

        // These three loads run one after another with the same arguments.
        yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadPlacementObjectData(null, false));
        yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadProjectileWeaponData(null, false));
        yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadStageEnvironmentData(null, false));

        // ステージデータ
        var stageDatas = new List<StageData>();
        // Set by the callback when a stage map fails to load or the run was cancelled inside
        // LoadInGameStageMap.
        bool isFailed = false;
        foreach (var stageData in quistData.stageDatas)
        {
            // Entries with a stage id of zero or less are skipped and add nothing to stageDatas.
            if (stageData.stageId <= 0)
            {
                continue;
            }
            yield return StartCoroutine(LoadInGameStageMap(stageData,
                (map) =>
                {
                    if (null == map) isFailed = true;
                    else stageDatas.Add(map);
                }));

            // Stops after the first failed stage; the stages already loaded stay in the cache
            // under this component.
            if (isFailed == true || !m_isInGameExecContinuation)
            {
                if (onComplete != null) onComplete();
                IsNotCareInGameError = false;
                IsInGameExec = false;
                yield break;
            }
        }

        // モンスターモーション
        var monsterIds = new List<int>();
        // Builds a distinct list of model ids from the monsters that pass both digit tests below.
        foreach (var m in quistData.monsters)
        {
            // 味方は除外
            if (((m.id / 10000000) % 10) == 3)
            {
                continue;
            }

            // Skips monsters whose thousands digit is 9; for example 10009123 / 1000 = 10009, and
            // 10009 % 10 = 9.
            if ((m.id / 1000 % 10) == 9)
            {
                continue;
            }
            // Monsters that share a model id cause only one motion load.
            if (-1 == monsterIds.IndexOf(m.modelId)) monsterIds.Add(m.modelId);
        }
        yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadMonsterMotions(monsterIds, null, true));

        // ファイルデータ
        var fieldTables = new List<string>();
        // Distinct field table paths, since several stages can use the same chip set.
        foreach (var stage in stageDatas)
        {
            var p = AssetModel.FieldTable.GetAssetPath(stage.MapChipID);
            if (!fieldTables.Contains(p)) fieldTables.Add(p);
        }
        // Registered with this component as owner, because isPreload is false here.
        if (fieldTables.Count > 0)
        {
            yield return StartCoroutine(LoadRequestAsync(fieldTables, this, null, true, false, true));
        }

        // マップに配置される物
        var loadPaths = StageManager.GetStageDataAssetsList(stageDatas);
        AssetsModel assets = null;
        yield return StartCoroutine(LoadRequestAsync(loadPaths, this, (retAssets) => { assets = retAssets; }, false, false, true));
        // The request uses isRetry true, so an error shows a dialog instead of returning; in
        // practice this check catches a cancellation made during the load.
        if (assets == null || !m_isInGameExecContinuation)
        {
            if (onComplete != null) onComplete();
            IsNotCareInGameError = false;
            IsInGameExec = false;
            yield break;
        }

        // プレイヤーデータ
        {
            // The paths list may repeat entries, for example when two hand units share a weapon;
            // LoadRequest receives them unchanged.
            var paths = new List<string>();

            paths.Add(AssetModel.Data.GetBytesAssetPath(EFFECT_PATH));
            // In coop, only the effect data is requested here.
            if (!Singleton<CoopManager>.I.IsCoop)
            {
                // Each hand unit adds icon, icon mask, bust image, model, weapon model, a second
                // weapon model for DoubleSword, and the card's voice paths.
                foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits)
                {
                    paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, unit.Card.cardId));
                    paths.Add(CardModel.Param.GetIconMaskPath(unit.Card.cardId));
                    paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Bust, unit.Card.cardId));

                    paths.Add(CardModel.Param.GetModelPath(unit.Card.modelId, CardModel.Param.JobStyleScene.InGame));
                    paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, false));
                    if (unit.Card.WeaponType == Refer.WeaponType.DoubleSword)
                    {
                        paths.Add(WeaponModel.GetModelPath(unit.Weapon.weaponId, true));
                    }
                    paths.AddRange(SoundManager.GetAssetVoicePaths(unit.Card.cardId));
                }

                // The helper gets the same set without the bust image.
                if (Singleton<GlobalDataManager>.I.m_Helper != null)
                {
                    paths.Add(CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, Singleton<GlobalDataManager>.I.m_Helper.Card.cardId));
                    paths.Add(CardModel.Param.GetIconMaskPath(Singleton<GlobalDataManager>.I.m_Helper.Card.cardId));
                    paths.Add(CardModel.Param.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Card.modelId, CardModel.Param.JobStyleScene.InGame));
                    paths.Add(WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, false));
                    if (Singleton<GlobalDataManager>.I.m_Helper.Card.WeaponType == Refer.WeaponType.DoubleSword)
                    {
                        paths.Add(WeaponModel.GetModelPath(Singleton<GlobalDataManager>.I.m_Helper.Weapon.weaponId, true));
                    }
                    paths.AddRange(SoundManager.GetAssetVoicePaths(Singleton<GlobalDataManager>.I.m_Helper.Card.cardId));
                }
            }
            // Requested as a preload, so the bundles are downloaded but not registered, and assets
            // is replaced with an empty result that nothing reads afterwards.
            yield return StartCoroutine(LoadRequestAsync(paths, this, (retAssets) => { assets = retAssets; }, false, true, true));
            // エフェクト
            if (Singleton<GlobalDataManager>.I.UseSplitBundle && !isIntro)
            {
                yield return StartCoroutine(Singleton<EffectManager>.I.LoadQuestEffectBundles(quistData));
            }
        }

        // Reached when every step has finished, including when onComplete is null.
        if (onComplete != null) onComplete();
        IsNotCareInGameError = false;
        IsInGameExec = false;
    }

    /// <summary>
    /// Loads one stage's StageData as a registered asset, then preloads its field table. The
    /// callback receives null if the stage fails or the generation is cancelled, and the map
    /// otherwise.
    /// </summary>
    private IEnumerator LoadInGameStageMap(QuestGenerateModel.Stage stageData, Action<StageData> onComplete)
    {
        var paths = new List<string>();

        // ステージ
        AssetModel stageDataAsset = null;
        string path = AssetModel.StageData.GetAssetPath(stageData.mapId);
        yield return StartCoroutine(LoadRequestAsync(path, this, (retAssets) => { stageDataAsset = retAssets; }, true, false, true));
        // With isRetry true and isPreload false, an error opens the retry dialog instead of
        // calling back, so this null test mostly catches a cancellation.
        if (stageDataAsset == null || !m_isInGameExecContinuation)
        {
            if (onComplete != null) onComplete(null);
            yield break;
        }
        // A field table is requested for the map without a null check on the cast.
        StageData map = stageDataAsset.asset as StageData;
        paths.Clear();
        // マップファイル
        path = AssetModel.FieldTable.GetAssetPath(map.MapChipID);
        paths.Add(path);
        // Only downloaded here; the main generator loads the same field tables as registered
        // assets later.
        yield return StartCoroutine(LoadRequestAsync(paths, this, null, true, true, true));

        if (onComplete != null) onComplete(map);
    }

    /// <summary>
    /// Single-path form of the private loader, with no m_IsExec guard.
    /// </summary>
    private IEnumerator LoadRequestAsync(string path, UnityEngine.Object owner, Action<AssetModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
    {
        var paths = new List<string>();
        paths.Add(path);
        yield return StartCoroutine(LoadRequestAsync(paths, owner,
                (assets) =>
                {
                    // Assumes the path is in the results; for non-preload requests this holds once
                    // LoadRequest calls back, because every requested path is registered first.
                    AssetModel asset = isPreload ? null : assets.results[path];
                    if (onComplete != null) onComplete(asset);
                }, isAssetLoad, isPreload, isRetry));
    }

    /// <summary>
    /// Bridges the callback-based LoadRequest to a coroutine by polling a flag each frame, without
    /// touching m_IsExec.
    /// </summary>
    private IEnumerator LoadRequestAsync(List<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete = null, bool isAssetLoad = true, bool isPreload = false, bool isRetry = true)
    {
        bool isLoad = true;
        AssetsModel asset = null;
        // If LoadRequest finishes synchronously, isLoad is already false and the loop below is
        // skipped.
        LoadRequest(paths, owner, (retAsset) =>
        {
            asset = retAsset;
            isLoad = false;
        }, isAssetLoad, isPreload, isRetry);
        while (isLoad) { yield return new WaitForEndOfFrame(); }
        if (onComplete != null) onComplete(asset);
        yield break;
    }

    /// <summary>
    /// Core request path for both the public and the private loaders. It returns cached results at
    /// once, downloads the rest through NetworkManager, and handles errors according to isRetry,
    /// isPreload and IsNotCareInGameError. The owner is recorded for every path that is cached or
    /// loaded in the end.
    /// </summary>
    private void LoadRequest(List<string> paths, UnityEngine.Object owner, Action<AssetsModel> onComplete, bool isAssetLoad, bool isPreload, bool isRetry)
    {
        if (NetworkManager.UseAssetBundle)
        {
            // 現在別のAssetBundleをダウンロードしている
            // 別のアセットを求めている場合破棄
            var paths_ = paths.FindAll((p) => { return m_ResourceInfos.ContainsKey(p); });
            // For each path already in the cache, it rebuilds the request URL and version to see
            // whether that exact version is still stored.
            foreach (string p in paths_)
            {
                string u = NetworkManager.GetRequestURL(p, false);
                int v = NetworkManager.GetAssetVersion(p);

                var cached = CNLocalStream.IsLocalCached(u, v);
                // If neither the local stream cache nor NetworkManager's version cache holds this
                // version, the entry is stale.
                if (!cached && !NetworkManager.IsVersionCached(u, v, false))
                {
                    // Removed no matter how many owners hold it, so it is fetched again below;
                    // RemoveAsset also unloads the objects taken from the old bundle.
                    RemoveAsset(p);
                }
            }
        }

        // 読み込み済みのアセット
        var alreadyLoadedResourcePaths = paths.FindAll((p) =>
        {
            // A cached but invalid entry, such as one from a failed download, is not counted here,
            // so it is requested again.
            return m_ResourceInfos.ContainsKey(p) && (m_ResourceInfos[p].IsValid() == true);
        });
        // Adds the owner to valid cached entries at once; this happens even when the request later
        // fails on other paths.
        foreach (var p in alreadyLoadedResourcePaths)
        {
            if (m_ResourceInfos[p].m_Owners.Contains(owner) == false)
            {
                m_ResourceInfos[p].m_Owners.Add(owner);
            }
        }

        // リクエストすべきアセット
        List<string> requestPaths = paths.FindAll((p) =>
        {
            // Everything not served from the cache is requested, including stale entries removed
            // above and invalid ones.
            return !alreadyLoadedResourcePaths.Contains(p);
        });

        var directoryNames = new List<string>();
        foreach (var requestPath in requestPaths)
        {
            // Directory names flatten both separators and dots, for example "Sound/SE" becomes
            // "Sound_SE"; Load uses the same flattened form as the asset name inside the bundle.
            // With isAssetLoad false the list holds nulls.
            directoryNames.Add((isAssetLoad == false) ? null : requestPath.Replace("/", "_").Replace(".", "_"));
        }
        // The call to RequestAssets passes isPreload together with two fixed flags whose meaning
        // belongs to NetworkManager.
        Singleton<NetworkManager>.I.RequestAssets(requestPaths, directoryNames,
            (ret) =>
            {
                var assets = new AssetsModel();
                // Preload results are neither registered nor checked for errors; the caller always
                // gets an empty model.
                if (isPreload)
                {
                    if (onComplete != null) onComplete(assets);
                    return;
                }

                // 登録
                foreach (var requestPath in requestPaths)
                {
                    // Indexes the network result by every requested path, so it relies on the
                    // result holding an entry for each. AddAsset keeps an entry that is already
                    // valid.
                    AddAsset(requestPath, ret.results[requestPath], owner);
                }

                // 結果の取得
                foreach (var p in paths)
                {
                    // Collects results for every requested path, cached or new, in the order
                    // given.
                    if (m_ResourceInfos.ContainsKey(p))
                    {
                        var resourceInfo = m_ResourceInfos[p];
                        var asset = resourceInfo.m_Asset;
                        assets.results[p] = asset;
                        if (resourceInfo.IsValid() == false)
                        {
                            // With several failures, the code of the last failing path in the list
                            // is the one reported.
                            assets.Error = resourceInfo.GetErrorCode();
                        }
                    }
                }

                // On success the callback gets the results and any cached entries are unchanged.
                if (App.Network.Error.None == assets.Error)
                {
                    if (onComplete != null) onComplete(assets);
                }
                else if (!isRetry || (isPreload && IsNotCareInGameError))
                {
                    // Without retry the caller receives the result with its error set and must
                    // handle the failure itself.
                    if (onComplete != null) onComplete(assets);
                }
                else if (Singleton<UIManager>.IsValid())
                {
                    // The callback is held back while the dialog is open, so a coroutine waiting
                    // on it keeps waiting.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(
                        Dialog.Type.YesNo,
                        assets.Error,
                        (s) =>
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                // Yes retries with the same arguments; paths that succeeded the
                                // first time are now cached and only get their owner added again.
                                LoadRequest(paths, owner, onComplete, isAssetLoad, isPreload, isRetry);
                            }
                            else
                            {
                                // No leaves the callback uncalled and moves to the fatal scene.
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }
                    );
                }
                else
                {
                    // Without a UI to ask the user, any error that allows retry ends in the fatal
                    // scene.
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                }
            }, isPreload, false, true);
    }

    /// <summary>
    /// Returns null for a path that is not in the cache. Otherwise it loads the asset from its
    /// bundle on first use, using the flattened path as the name, and stores it on the model so
    /// later calls reuse it.
    /// </summary>
    public UnityEngine.Object Load(string path)
    {
        if (!m_ResourceInfos.ContainsKey(path))
        {
            return null;
        }
        // An entry whose asset is already set, or whose bundle is gone, is returned as it stands.
        if (m_ResourceInfos[path].m_Asset.asset == null && m_ResourceInfos[path].m_Asset.assetBundle != null)
        {
            m_ResourceInfos[path].m_Asset.asset = m_ResourceInfos[path].m_Asset.assetBundle.Load(path.Replace("/", "_").Replace(".", "_"));
        }
        return m_ResourceInfos[path].m_Asset.asset;
    }

    /// <summary>
    /// True only for paths in the cache, even if their entry holds a failed load.
    /// </summary>
    public bool IsLoaded(string path)
    {
        return GetAssetModel(path) != null;
    }

    //取得済アセット
    public AssetModel GetAssetModelImmediate(string path, UnityEngine.Object owner)
    {
        // A cache hit returns at once without adding the owner.
        AssetModel asetModel = GetAssetModel(path);
        if (asetModel != null)
        {
            return asetModel;
        }

        // A synchronous fallback to a bundle already in NetworkManager's cache; nothing is
        // downloaded here.
        bool isLoad = Singleton<NetworkManager>.I.LoadBundleFromCache(path, out asetModel);
        if (isLoad == true)
        {
            AddAsset(path, asetModel, owner);
            return asetModel;
        }
        return null;
    }
    /// <summary>
    /// Same lookup as GetAssetModelImmediate, but loads from the cache asynchronously; onComplete
    /// is required, because it is called without a null check.
    /// </summary>
    public void GetAssetModelAsync(string path, UnityEngine.Object owner, Action<AssetModel> onComplete)
    {
        AssetModel asetModel = GetAssetModel(path);
        if (asetModel != null)
        {
            onComplete(asetModel);
            return;
        }

        Singleton<NetworkManager>.I.LoadBundleFromCacheAsync(path, (ret) =>
        {
            // If no bundle comes back, onComplete is never called and nothing is registered.
            if (ret.assetBundle == null)
            {
                return;
            }

            AddAsset(path, ret, owner);

            onComplete(ret);
        });
    }

    /// <summary>
    /// Returns the model even if it records a load error; use IsValid on the entry to tell.
    /// </summary>
    public AssetModel GetAssetModel(string path)
    {
        if (!m_ResourceInfos.ContainsKey(path))
        {
            return null;
        }
        return m_ResourceInfos[path].m_Asset;
    }


    /// <summary>
    /// Returns a new dictionary that shares the cached entries, so changes made to an entry through
    /// it reach the cache.
    /// </summary>
    public Dictionary<string, ResourceManager.ResourceInfo> GetResourceInfos(UnityEngine.Object owner)
    {
        Dictionary<string, ResourceInfo> ret = new Dictionary<string, ResourceInfo>();
        foreach (var r in m_ResourceInfos)
        {
            if (r.Value.m_Owners.Contains(owner))
            {
                ret.Add(r.Key, r.Value);
            }
        }
        return ret;
    }

    //------------------------------------------------
    // アンロード
    //------------------------------------------------
    public int Unload(string path, UnityEngine.Object owner)
    {
        // Returns 1 if the path is cached, 0 otherwise.
        var paths = new List<string>();
        paths.Add(path);
        return Unload(paths, owner);
    }

    /// <summary>
    /// Removes the owner from each given path and sweeps the whole cache, so any ownerless entry
    /// may be freed, not only these paths.
    /// </summary>
    public int Unload(List<string> paths, UnityEngine.Object owner)
    {
        int cnt = 0;
        foreach (var path in paths)
        {
            if (!m_ResourceInfos.ContainsKey(path))
            {
                continue;
            }

            // Removing an owner that is not in the list has no effect, but the path still counts.
            m_ResourceInfos[path].m_Owners.Remove(owner);
            // Runs once for each cached path in the list, so a long list means repeated full
            // sweeps.
            CheckRemoveAllAsset();
            ++cnt;
        }
        // The count is of paths found in the cache, not of entries actually freed.
        return cnt;
    }

    /// <summary>
    /// Collects first and then unloads, since Unload removes dictionary entries while the
    /// dictionary would otherwise be enumerated.
    /// </summary>
    public int Unload(UnityEngine.Object owner)
    {
        // 解放する
        List<string> paths = new List<string>();
        foreach (var resourceInfo in m_ResourceInfos)
        {
            if (resourceInfo.Value.m_Owners.Contains(owner))
            {
                paths.Add(resourceInfo.Key);
            }
        }
        return Unload(paths, owner);
    }

    /// <summary>
    /// Releases only this owner's cached effect entries.
    /// </summary>
    public int UnloadEffect(UnityEngine.Object owner)
    {
        // 解放する
        List<string> paths = new List<string>();
        foreach (var resourceInfo in m_ResourceInfos)
        {
            // Matches cache keys that contain "Effect/ef_" anywhere.
            if (resourceInfo.Value.m_Owners.Contains(owner) && resourceInfo.Key.Contains("Effect/ef_"))
            {
                paths.Add(resourceInfo.Key);
            }
        }
        return Unload(paths, owner);
    }


    //------------------------------------------------
    // インゲーム対策処理
    //------------------------------------------------
    public void UnloadEffectAssetForSD(string path)
    {
        // 解放する
        if (m_ResourceInfos.ContainsKey(path))
        {
            // Unlike Unload, this ignores other owners and drops the entry whoever holds it.
            AssetModel asset = m_ResourceInfos[path].m_Asset;
            asset.UnloadAssetBundle(false);	// asset.asset は破棄しない
            m_ResourceInfos[path].m_Owners.Clear();
            m_ResourceInfos.Remove(path);
        }
    }

    /// <summary>
    /// Fire-and-forget form of the SD effect loader.
    /// </summary>
    public void LoadEffectAssetForSD(List<int> ids, Action<int> onCompleteOne, Action onComplete)
    {
        StartCoroutine(LoadEffectAssetForSD_Impl(ids, onCompleteOne, onComplete));
    }

    /// <summary>
    /// Loads the effect bundles for the given ids one bundle at a time. Each bundle is released
    /// when the next one is needed or at the end, with a forced GC on SD devices. onCompleteOne
    /// runs while an id's bundle is loaded, so callers must take what they need from the bundle
    /// inside it; unloading with false keeps objects already loaded from it.
    /// </summary>
    public IEnumerator LoadEffectAssetForSD_Impl(List<int> ids, Action<int> onCompleteOne, Action onComplete)
    {
        // Sorts the caller's list in place, so ids that share a bundle come one after another and
        // each bundle loads once.
        ids.Sort();

        string oldPath = string.Empty;
        foreach (var id in ids)
        {
            // Ids the EffectManager already caches are skipped and get no onCompleteOne call.
            if (Singleton<EffectManager>.I.IsCacheEffect(id))
            {
                continue;
            }

            // One bundle per 100 ids, capped at 100; for example id 2345 gives "Effect_000023",
            // and id 12000 gives 120, which is capped to "Effect_000100".
            string path = string.Format("{0}_{1:D6}", EFFECT_PATH, ((id / 100) <= 100) ? (id / 100) : 100);
            // The bundle is already loaded for an earlier id, so this id can be reported straight
            // away.
            if (path == oldPath)
            {
                if (onCompleteOne != null) onCompleteOne(id);
                continue;
            }

            // Only one effect bundle is kept loaded; the previous one is released before the next
            // load.
            if (!string.IsNullOrEmpty(oldPath))
            {
                // 解放する
                Singleton<ResourceManager>.I.UnloadEffectAssetForSD(oldPath);
                if (!GAME_GLOBAL.IsHD())
                {
                    // SDの場合のみガベコレを行う
                    yield return new WaitForEndOfFrame();
                    // Waits three frames before and after the collection.
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    Util.GCCollect();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                }
            }

            AssetModel asset = null;
            // Goes through the public LoadAsync, so it is subject to the m_IsExec guard. It is
            // owned by the GlobalDataManager and loaded with isAssetLoad false.
            yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, Singleton<GlobalDataManager>.I, (ret) => { asset = ret; }, false));
            // On error the fatal scene is requested and the loop goes on; oldPath is not updated
            // and this id gets no onCompleteOne.
            if (asset.error != (int)App.Network.Error.None)
            {
                // エラー時は、強制終了
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
            }
            else
            {
                // Remembered so the bundle is released when the next different bundle is needed.
                oldPath = path;
                if (onCompleteOne != null) onCompleteOne(id);
            }
        }

        // Releases the last bundle after every id has been handled.
        if (!string.IsNullOrEmpty(oldPath))
        {
            // 解放する
            Singleton<ResourceManager>.I.UnloadEffectAssetForSD(oldPath);
            if (!GAME_GLOBAL.IsHD())
            {
                // SDの場合のみガベコレを行う
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                Util.GCCollect();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
                yield return new WaitForEndOfFrame();
            }
        }

        // Called after the last bundle is released and, on SD, after the collection.
        if (onComplete != null) onComplete();
    }

    /// <summary>
    /// Checks the cache key "Effect" itself, which is a different key from the numbered bundles
    /// loaded for SD.
    /// </summary>
    public bool IsEffectLoaded()
    {
        return IsLoaded(EFFECT_PATH);
    }

    /// <summary>
    /// Drops the SE bundle's cache entry while keeping the sounds already loaded from it.
    /// </summary>
    public void UnloadSoundSEForSD()
    {
        // 解放する
        if (m_ResourceInfos.ContainsKey(SOUND_PATH))
        {
            AssetModel asset = m_ResourceInfos[SOUND_PATH].m_Asset;
            asset.UnloadAssetBundle(false);	// asset.asset は破棄しない
            m_ResourceInfos[SOUND_PATH].m_Owners.Clear();
            m_ResourceInfos.Remove(SOUND_PATH);
        }
    }

    /// <summary>
    /// Starts a background load of the SE bundle owned by the GlobalDataManager; nothing tells the
    /// caller when it finishes.
    /// </summary>
    public void LoadSoundSEForSD()
    {
        // ロード済み
        if (Singleton<ResourceManager>.I.IsLoaded(SOUND_PATH))
        {
            return;
        }

        // Any load error moves to the fatal scene.
        Singleton<ResourceManager>.I.LoadAsyncRequest(SOUND_PATH, Singleton<GlobalDataManager>.I, (assets) =>
        {
            if (assets.error != (int)App.Network.Error.None)
            {
                // エラー時は、強制終了
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
                return;
            }
        }, false);
    }

    /// <summary>
    /// Loads the SE bundle, then preloads each listed sound that the SoundManager does not cache
    /// yet, calls onComplete and forces a GC.
    /// </summary>
    public IEnumerator LoadSoundSEForSD_Impl(List<string> paths, Action onComplete)
    {
        AssetModel asset = null;
        // An error here requests the fatal scene and ends the coroutine without calling
        // onComplete.
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(SOUND_PATH, Singleton<GlobalDataManager>.I, (ret) => { asset = ret; }, false));
        if (asset.error != (int)App.Network.Error.None)
        {
            // エラー時は、強制終了
            Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Fatal, true);
            yield break;
        }
        // Sorts the caller's list in place before the sounds are preloaded.
        paths.Sort();
        foreach (var path in paths)
        {
            if (Singleton<SoundManager>.I.IsCacheSound(path))
            {
                continue;
            }

            // Each sound is preloaded synchronously, one after another.
            Singleton<SoundManager>.I.PreLoadSoundInternal(path);
        }

        // Called before the GC runs.
        if (onComplete != null) onComplete();
        Util.GCCollect();
        yield break;
    }


    //------------------------------------------------
    // 内部処理
    //------------------------------------------------

    private void AddAsset(string path, AssetModel asset, UnityEngine.Object owner)
    {
        // Creates an empty entry first, which IsValid treats as invalid, so the incoming asset is
        // stored below.
        if (!m_ResourceInfos.ContainsKey(path))
        {
            m_ResourceInfos.Add(path, new ResourceInfo());
        }
        ResourceInfo resourceInfo = m_ResourceInfos[path];
        // A valid entry is kept and the new model is ignored; an invalid one is replaced by
        // whatever arrived, even if that also failed.
        if ((resourceInfo.IsValid() == false))
        {
            resourceInfo.m_Asset = asset;
        }
        // The owner is added once, whichever way the asset step went.
        if (resourceInfo.m_Owners.Contains(owner) == false)
        {
            resourceInfo.m_Owners.Add(owner);
        }
    }

    /// <summary>
    /// Unloads the bundle and every object loaded from it, then drops the entry whatever owners it
    /// has.
    /// </summary>
    private void RemoveAsset(string path)
    {
        // 解放する
        if (m_ResourceInfos.ContainsKey(path))
        {
            // メモリ開放
            AssetModel asset = m_ResourceInfos[path].m_Asset;
            // Dereferences the model without a null check.
            asset.UnloadAssetBundle(true);
            m_ResourceInfos[path].m_Owners.Clear();
            // ディクショナリから削除
            m_ResourceInfos.Remove(path);
        }
    }

    /// <summary>
    /// Returns true only if the entry existed and was removed; with isForce set, owners are
    /// ignored.
    /// </summary>
    private bool CheckRemoveAsset(string path, bool isForce = false)
    {
        if (m_ResourceInfos.ContainsKey(path))
        {
            // List.Remove drops only the first null owner, so an entry with two null owners is
            // kept.
            m_ResourceInfos[path].m_Owners.Remove(null);
            // Entries that still have owners are kept unless isForce is set.
            if (!isForce && (m_ResourceInfos[path].m_Owners.Count > 0))
            {
                return false;
            }

            RemoveAsset(path);

            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies the keys first, since removal changes the dictionary during the loop.
    /// </summary>
    public int CheckRemoveAllAsset(bool isForce = false)
    {
        int cnt = 0;
        // Returns how many entries were removed.
        var paths = m_ResourceInfos.Keys.ToList();
        foreach (var path in paths)
        {
            cnt += (CheckRemoveAsset(path, isForce)) ? 1 : 0;
        }
        return cnt;
    }

    /// <summary>
    /// Asks NetworkManager whether the path is cached, which is separate from this class's own
    /// cache.
    /// </summary>
    public bool IsCached(string path)
    {
        return Singleton<NetworkManager>.I.IsCached(path);
    }

    /// <summary>
    /// Frees every cached entry and its loaded objects, whatever owners remain, and returns how
    /// many were removed.
    /// </summary>
    public int RemoveAllAsset()
    {
        int cnt = 0;

        var paths = m_ResourceInfos.Keys.ToList();
        foreach (var path in paths)
        {
            cnt += (CheckRemoveAsset(path, true)) ? 1 : 0;
        }
        return cnt;
    }
}
