/*
 * Spawns, pools and recycles visual effect objects by integer ID, and loads what they need: a
 * binary table of per-ID lifetimes and the prefabs, taken from Resources, a single union bundle,
 * per-effect split bundles or an in-memory set preloaded by bundle group. Create looks for a
 * pooled instance under the asset path key, otherwise instantiates via LoadEffect, and Destroy
 * hands managed instances back to that pool. The quest, town and PvP loaders gather effect IDs,
 * map them to bundle paths and download them in small batches with a retry dialog. LoadRequest
 * must finish (IsReady) before lifetimes apply, and PreLoadEffectForNeed switches LoadEffect to
 * its preloaded set once it completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Random = UnityEngine.Random;

public partial class EffectManager : Singleton<EffectManager>
{
    /// <summary>
    /// Effect ID lists grouped by scene; LoadTownEffectBundles builds a fresh instance and reads
    /// ef_Town to choose which bundles to download for the town.
    /// </summary>
    public class PriorEffectTable
    {
        public int[] ef_InGame =
        {
             29, 111,  63, 194,   3,  62, 295, 296,   2, 281, 407, 236, 467, 459, 460,
            458, 112, 142, 403, 458, 136, 264, 255, 244, 265, 226, 466, 254, 480, 140,
            424, 255,  66, 655, 278,  12, 600, 1173, 1247, 1248, 1249, 1334, 1308, 1821,
            115, 1491, 1496, 454, 1309, 277, 275, 1598, 1722, 1599, 1600, 1601, 1602, 13, 850,
            1293, 1294, 1295, 1320,
            461, 712, 711, 715,
            400, 292, 505, 117, 231, 28, 507, 293, 232, 509, 504, 23, 463, 401, 636, 24, 506, 27, 26, 25,
            3, 4, 9, 10, 714, 713, 287, 286, 814, 815, 816, 1127, 1128, 1338, 1347, 1339,
            874, 1509,
        };

        public int[] ef_Town =
        {
            (int)Effect.SetBuilding, (int)Effect.CompleteBuilding, (int)Effect.GetGold, 100000, 100100, 12, 288, (int)Effect.Love, 100200
        };

        public int[] ef_Enhance =
        {
            (int)Effect.LevelUp
        };

        public int[] ef_Gacha =
        {
            244, 125,
        };

        public int[] ef_Inn =
        {
            346, 935, 262, 345,
            1181, 188, 350, 7
        };
    }

    static readonly string[] preloadActions = { "act_00000009", "act_00000010", "act_12000011", "act_12001011" };
    /// <summary>
    /// In low-memory mode, CanIgnoreEffect makes every Create and PreCacheEffect call for these
    /// effects return without spawning anything.
    /// </summary>
    static readonly Effect[] canIgnoreEffects =
    {
        Effect.FootStep,
        Effect.SkillCam,
        Effect.ItemGet,
        Effect.SpawnEnemy,
        Effect.GetGold,
        Effect.FlyStep,
        Effect.SandSmoke,
        Effect.FireWorks,
        Effect.GetSoul,
    };

    /// <summary>
    /// 同時にダウンロードするバンドル数
    /// </summary>
    static readonly int parallelNum = 5;
    /// <summary>
    /// 毒系エフェクトのリスト
    /// </summary>
    static readonly int[] POISON_EFFECT_ID_LIST = { 403, 850 };
    #region Enum
    /// <summary>
    /// Each value is the effect ID passed as the int to Create, AssetModel.Effect.GetAssetPath and
    /// the lifeTimes index.
    /// </summary>
    public enum Effect
    {
        FootStep          =    2,
        Damage            =    3,
        HitGreat          =    4,
        NoHit             =    9,
        HitExcellent      =   10,
        DestroyObstruct   =   12,
        Poison            =   23,
        Sleep             =   24,
        StatusStickiness  =   25,
        SpeedUp           =   26,
        SpeedDown         =   27,
        Conversion        =   28,
        SkillCam          =   29,
        Provocation       =   62,
        PlayerAppear      =   63,
        CompleteBuilding  =   65,
        SetBuilding       =   66,
        Dead              =  111,
        ItemGet           =  112,
        BeeInfest         =  117,
        SpawnAgaveVine    =  136,
        Steam             =  140,
        Bomb              =  141,
        SpawnEnemy        =  142,
        CounterIdle       =  194,
        BreakRock         =  226,
        Burning		      =  231,
        Darkness          =  232,
        Targetting        =  236,
        Critical          =  241,
        BreakWood         =  255,
        BreakBarrel       =  264,
        BreakPot          =  265,
        GetGold           =  278,
        FreezeTap         =  281,
        Love              =  286,
        LoveUp            =  288,
        StarComplete      =  287,
        LevelUp           =  291,
        AtkUp             =  292,
        DamageDown        =  293,
        CanSkill          =  295,
        Death             =  296,
        StatusFreeze      =  400,
        Shock             =  401,
        StickinessTap     =  407,
        BreakTridacna     =  424,
        CanonShot         =  454,
        WarpPoint         =  458,
        WarpStart         =  459,
        WarpEnd           =  460,
        Regen             =  463,
        SpRegen           =  511,
        RockOn            =  466,
        Rocket            =  467,
        BreakSakadaru     =  480,
        HitUp             =  504,
        AttackDrain       =  505,
        Smart             =  506,
        DamageCut         =  507,
        ElementDamageUp   =  509,
        TimeExtension     =  600,
        SkillBan          =  636,
        TimeAttackGrade   =  713,
        TimeAttackGradeA  =  714,
        ElementUpWater    =  814,
        ElementUpFire     =  815,
        ElementUpThunder  =  816,
        SpPoison          =  833,
        AttackSpeedUp     =  874,
        ElementUpLight    = 1127,
        ElementUpDark     = 1128,
        JustDodge         = 1173,
        AtkDown           = 1175,
        DefDown           = 1176,
        AttackSpeedDown   = 1178,
        SetupPuppet       = 1247,
        PrePuppet         = 1248,
        ClearPuppt        = 1249,
        UpdateShield      = 1308,
        ShieldBreak       = 1309,
        Shield            = 1334,
        AttackSwitchFire  = 1338,
        AttackSwitchThunder = 1339,
        AttackSwitchWater   = 1347,
        EnchantFire       = 1396,
        EnchantThunder    = 1397,
        EnchantWater      = 1398,
        SpOrbIdle         = 1491, // SP玉
        SpOrbRecovered    = 1496, // SP玉回収
        DebuffSpeedDown   = 1495, // 移動阻害
        DamageBarrier     = 1493, // ダメージ半減状態
        ElementFloorSpeedUp = 1497, // 属性床移動速度上昇
        ElementFloorSpeedDown = 1498, // 属性床移動速度低下
        HealUp            = 1494, // 回復量上昇
        ForceTarget       = 1509, // フォースターゲット
        ForceTarget2 = 2830,
        Charging          = 1598, // チャージ中
        Charge            = 1599, // チャージ
        ChargePhase0      = 1600,
        ChargePhase1      = 1601,
        ChargePhase2      = 1602,
        AtkUpTimes        = 1620,
        SpawnBreakableObj1 = 1657,
        SpawnBreakableObj2 = 1658,
        SpawnBreakableObj3 = 1659,
        ChargeBestTime     = 1722,
        BreakKokubankeshi  = 1736, // 黒板消し破壊
        DecoyDamage        = 1821, // デコイダメージ
        BreakRule1         = 1811, // 効果補正補助付与（Rule.1）
        RuleNoSkill        = 1813, // スキルシールド
        RuleNoRolling      = 1814, // ロールガード
        RuleNoChange       = 1815, // 属性ガード
        BreakRule2         = 1860, // 効果補正補助付与（Rule.2）
        FlyStep            = 2126, // ジェット移動ステップ
        SandSmoke          = 2570,
        FireWorks          = 2571,
        Arrow              = 2572,
        SkillAtkUpTimes    = 2611,
        ChargeActionAttack0 = 2568,
        ChargeActionAttack1 = 2613,
        ChargeActionAttack2 = 2569,
        AlwaysHitAttackWarning = 2623,        // 必中攻撃の警告
        BulletDropPoint = 2626,      // 弾の着弾ポイント
        CannonSmoke = 2753,
        /// <summary>
        /// Shares 2572 with Arrow, so both names pass the same ID to Create.
        /// </summary>
        MoveObjectArrow = 2572, // PVPオブジェクトが移動する演出
        OrchestraBuff1 = 2877, //オーケストラのマスターバフ
        EnemyTubeGreen = 2573,
        EnemyTubeOrange = 2574,
        RecoverCapsuleIdle = 2575,
        RecoverCapsule = 2576,
        Resurrection = 3012,   // 復活のルーンエフェクト
        Resurrection_Invoke = 3013, // 復活呪文エフェクト
        EnemyRecover = 2577, // 緑管の回復エフェクト
        EnemyEnhanceAtk = 2578, // オレンジ管の攻撃強化エフェクト
        EnemyEnhanceDef = 2579, // オレンジ管の防御強化エフェクト
        PuzzleSwitchSkillAtk = 3132, // パネル攻撃スキルスイッチ攻撃エフェクト
        BadStatusBarrier = 3151,
        SnowBall = 3152,
        DarkTeacherRoulett = 1833, // 暗黒教師ルーレットでの強制変身
        ShadowCloneFunnelDestroy = 3080, // シャドウクローンのファンネル破壊
        MentalConcentration = 3283,      // 主人公専用・精神統一の柱から重力

        FookShotHit = 3530,
        Confusion = 3325,// 混乱
        SpReceive = 3582,// SP自動回復阻害
        StatusDevilFreeze = 3601,// 魔氷
        StatusDevilFreezeDamage = 3602,// 魔氷被ダメ
        StatusSpCutTimes = 3589,// SPスキル使用回数減少
        MentalUpsage = 3664,// やる気発生
        Shield2 = 4173,//達人の盾
        JustGurd = 4172,//やる気シールド
        ShieldLvBuff = 4180,//弾き攻撃アップバフ
        CatchGuard = 4181,//ガードキャッチ
        GetSoul    = 4019, // チャージビーム吸収
        ChocolateCovered = 4156, // チョコレートコート
    }
    #endregion Enum

    /// <summary>
    /// True once the lifetime table is loaded and, when split bundles are in use, once
    /// splitBundleLoaded is also set.
    /// </summary>
    public bool IsReady
    {
        get
        {
            if (Singleton<GlobalDataManager>.I.UseSplitBundle)
            {
                return lifeTimeLoaded && splitBundleLoaded;
            }

            return lifeTimeLoaded;
        }
    }

    /// <summary>
    /// Indexed by effect ID; Create with a parent applies an entry only when the ID is in range and
    /// the value is zero or more, so a negative entry leaves the controller's own lifetime.
    /// </summary>
    float[] lifeTimes;
    bool lifeTimeLoaded;
    /// <summary>
    /// Pool of idle instances keyed by GetAssetPath(id); Create dequeues from it, Destroy and
    /// PreCacheEffect enqueue into it.
    /// </summary>
    Dictionary<string, Queue<EffectController>> m_CachedEffects = new Dictionary<string, Queue<EffectController>>();
    /// <summary>
    /// Prefabs by effect ID filled by PreLoadEffectInternal; LoadEffect reads only from here while
    /// m_CreateFromStream is set.
    /// </summary>
    Dictionary<int, UnityEngine.Object> m_CacheEffectRes = new Dictionary<int, UnityEngine.Object>();
    /// <summary>
    /// Effect IDs in the order PreLoadEffectInternal cached them, cleared at the start of each
    /// PreLoadEffectForNeed.
    /// </summary>
    public List<int> m_DebugResourceKeys = new List<int>();

    bool splitBundleLoaded;

    /// <summary>
    /// アセットバンドル無しだと失敗するエフェクトIDを格納
    /// </summary>
    List<int> canIgnoreEffectList;


    /// <summary>
    /// 低メモリ実装で切り分けたエフェクトを管理する
    /// </summary>
    string[] m_SplitEffects;

    /// <summary>
    /// Bundle paths downloaded by LoadQuestEffectBundles, kept so CleanUpQuestEffects can unload
    /// them.
    /// </summary>
    string[] m_QuestEffects;

    /// <summary>
    /// Bundle group path of the latest successful PreLoadEffectInternal load.
    /// </summary>
    string m_OldEffectPath = string.Empty;


    /// <summary>
    /// Set when a PreLoadEffectForNeed run completes; while true, PriorLoad does nothing and
    /// LoadEffect in bundle mode serves prefabs from m_CacheEffectRes alone.
    /// </summary>
    bool m_CreateFromStream = false;

    /// <summary>
    /// Always false outside low-memory mode; the ID list is built from canIgnoreEffects on the
    /// first call and reused afterwards.
    /// </summary>
    bool CanIgnoreEffect(int id)
    {
        if (!Singleton<GlobalDataManager>.I.m_Config.isLowMemoryMode)
        {
            return false;
        }

        if (canIgnoreEffectList == null)
        {
            canIgnoreEffectList = new List<int>();

            for (int i = 0; i < canIgnoreEffects.Length; ++i)
            {
                canIgnoreEffectList.Add((int)canIgnoreEffects[i]);
            }
        }

        return canIgnoreEffectList.Contains(id);
    }

    /// <summary>
    /// エフェクトキャッシュのクリア
    /// </summary>
    public void ClearEffectCache()
    {
        // Destroys the pooled objects but keeps every queue and key, so Create and Destroy still
        // find m_CachedEffects[key] afterwards.
        foreach (var queue in m_CachedEffects.Values)
        {
            while (queue.Count > 0)
            {
                var controller = queue.Dequeue();
                // Unity's overloaded null check also catches controllers whose objects were
                // already destroyed elsewhere.
                if (controller == null)
                {
                    continue;
                }

                var gameObj = controller.gameObject;
                if (gameObj == null)
                {
                    continue;
                }

                Destroy(gameObj);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Warms up one effect's asset ahead of use; with split bundles enabled neither branch runs and
    /// nothing is loaded.
    /// </summary>
    public void PriorLoad(int id)
    {
        if( m_CreateFromStream )
            return;

        if( !NetworkManager.UseAssetBundle )
        {
            string path = AssetModel.Effect.GetAssetPath(id);
            Singleton<ResourceManager>.I.Load(path);
        }
        else if (!Singleton<GlobalDataManager>.I.UseSplitBundle)
        {
            var effectAssetsModel = Singleton<ResourceManager>.I.GetAssetModel(AssetModel.Effect.GetUnionAssetPath());
            if (effectAssetsModel == null)
            {
                return;
            }

            var assetModel = effectAssetsModel.assetBundle;
            assetModel.Load(AssetModel.Effect.GetAssetPath(id));
        }
    }

    /// <summary>
    /// Becomes true as soon as the lifetime table has been parsed, before splitBundleLoaded is set.
    /// </summary>
    public bool IsLoadedData()
    {
        return (lifeTimes != null);
    }

    /// <summary>
    /// In split-bundle mode the lifetime table loads first and the split bundles after it;
    /// otherwise only the table loads.
    /// </summary>
    public void LoadRequest()
    {
        if (Singleton<GlobalDataManager>.I.UseSplitBundle)
        {
            StartCoroutine(this.LoadDataAndSplit());
        }
        else
        {
            StartCoroutine(LoadDataAsync());
        }
    }

    /// <summary>
    /// Each yield waits for the whole inner coroutine, so LoadSplitBundleAsync starts only after
    /// LoadDataAsync has finished.
    /// </summary>
    IEnumerator LoadDataAndSplit()
    {
        yield return StartCoroutine(LoadDataAsync());
        yield return StartCoroutine(LoadSplitBundleAsync());
    }

    /// <summary>
    /// Reads the Effect data asset as consecutive 4-byte floats: a 12-byte asset gives three
    /// entries, lifeTimes[0] to lifeTimes[2]. The length must be a multiple of four, since a
    /// trailing partial float makes ReadSingle throw.
    /// </summary>
    public IEnumerator LoadDataAsync()
    {
        string path = AssetModel.Data.GetBytesAssetPath("Effect");

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, asset => {
            if (asset == null || asset.Error != App.Network.Error.None || asset.asset == null) {
                // Closing the dialog calls LoadRequest again, restarting the whole chain, so
                // lifeTimeLoaded stays false until a load succeeds.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, asset == null ? App.Network.Error.Unknown : asset.Error, s => {
                        LoadRequest();
                    });
                return;
            }
            TextAsset textAsset = (TextAsset)asset.asset;
            using (Stream stream = new MemoryStream(textAsset.bytes))
            using (BinaryReader br = new BinaryReader(stream)) {
                int position = 0;
                int numData = (int)br.BaseStream.Length;
                List<float> list = new List<float>();
                for (; position < numData; position += sizeof(float)) {
                    list.Add(br.ReadSingle());
                }
                lifeTimes = new float[list.Count];
                list.CopyTo(lifeTimes);
            }
            lifeTimeLoaded = true;
        },
        true, false, true));
    }

    /// <summary>
    /// Collects the effect IDs this quest may use (stage space effects, action attacks and touch
    /// effects, monster effects), downloads their bundles after the split bundles and waits three
    /// frames before recording the paths.
    /// </summary>
    public IEnumerator LoadQuestEffectBundles(QuestGenerateModel.Param quest)
    {
        yield return StartCoroutine(LoadSplitBundleAsync());

        var idList = new List<int>();
        foreach (var env in Singleton<GlobalDataManager>.I.stageEnvironments)
        {
            if (env.spaceEffectId > 0)
            {
                idList.Add(env.spaceEffectId);
            }
        }

        // Waits once for half a second if the character manager does not exist yet; it is not
        // rechecked afterwards.
        if (Singleton<CharacterManager>.I == null) {
            yield return new WaitForSeconds(0.5f);
        }
        int[] actionEffects = GetActionEffectIds(quest);

        idList.AddRange(actionEffects);

        var monsterEffects = Monster.GetEffectIds(quest);
        idList.AddRange(monsterEffects);

        int[] ids = idList.ToArray();
        var paths = EffectIdsToBundles(ids);

         
             yield return StartCoroutine(DownloadBundles(paths));

             yield return null;
             yield return null;
             yield return null;
        
        // Set only after every batch has downloaded, so CleanUpQuestEffects unloads exactly these
        // paths.
        m_QuestEffects = paths;
    }
    /// <summary>
    /// このクエストで使われる可能性のあるアクションスキルのエフェクトリストを返す
    /// </summary>
    /// <param name="quest"></param>
    /// <returns></returns>
    private int[] GetActionEffectIds( QuestGenerateModel.Param quest )
    {
        // The list returned by AttackTable is extended in place with each action skill's touch
        // effect IDs; skills with no touch effects add nothing.
        var effectIds = AttackTable.GetEffectIds( quest );

        foreach (var actionSkill in quest.actionSkills)
        {
            var touchEffectIds = actionSkill.GetTouchEffectIds();

            if( touchEffectIds == null )
                continue;

            effectIds.AddRange( touchEffectIds );
        }

        return effectIds.ToArray();
    }

    /// <summary>
    /// Downloads uncached paths in batches of up to parallelNum. A batch is flushed when full or at
    /// the last path, so 12 uncached paths go as 5, 5 and 2; an empty array downloads nothing.
    /// </summary>
    IEnumerator DownloadBundles(string[] paths)
    {
        List<string> tmp = new List<string>();
        bool waiting;

        for (int i = 0; i < paths.Length; ++i)
        {
            string path = paths[i];
            
            if (!Singleton<ResourceManager>.I.IsCached(paths[i]))
            {
                tmp.Add(paths[i]);
            }

            // The last-index check flushes a short final batch that never reaches parallelNum.
            if (tmp.Count >= parallelNum || i >= paths.Length-1)
            {
                bool hasError = false;

                do
                {
                    hasError = false;

                    // The per-asset callback ignores its result; success is judged afterwards by
                    // checking that every path in the batch is now cached.
                    yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(tmp, this, (asset) => {
                        
                    }, false, true, true));
                    
                    foreach (var p in tmp)
                    {
                        if (!Singleton<ResourceManager>.I.IsCached(p))
                        {
                            hasError = true;
                            break;
                        }
                    }

                    // Any path still missing makes the whole batch retry after the user answers
                    // the dialog.
                    if (hasError)
                    {
                        waiting = true;

                        // Local function so the dialog callback can clear the captured waiting
                        // flag that the loop below polls.
                        void OnYesNoResult(Dialog.Result s)
                        {
                            if (s == Dialog.Result.Yes)
                            {
                                waiting = false;
                            }
                            else
                            {
                                // Choosing No leaves waiting true, so this coroutine keeps
                                // yielding while the scene changes to the fatal screen.
                                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                            }
                        }

                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, App.Network.Error.EffectBundleDownloadError, OnYesNoResult);

                        while (waiting)
                        {
                            yield return null;
                        }
                    }
                } while (hasError);
                
                // Emptied so the next batch starts counting from zero.
                tmp.Clear();
            }
        }
    }

    /// <summary>
    /// One path per ID in input order; duplicate IDs give duplicate paths.
    /// </summary>
    string[] EffectIdsToBundles(int[] ids)
    {
        var paths = new List<string>();

        foreach (var id in ids)
        {
            paths.Add(AssetModel.Effect.GetAssetPath(id));
        }

        return paths.ToArray();
    }

    /// <summary>
    /// Loads each effect's asset model synchronously and yields one frame after every ten, so 25
    /// IDs yield after the 10th and 20th.
    /// </summary>
    IEnumerator PreloadEffectBundles(int[] ids)
    {
        int cnt = 0;

        foreach (var id in ids)
        {
            string path = AssetModel.Effect.GetAssetPath(id);

            Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);

            cnt++;

            if (cnt < 10)
            {
                continue;
            }

            yield return null;
            cnt = 0;
        }
    }

    public EffectController Create(Effect effect, Transform parent)
    {
        return Create((int)effect, parent);
    }

    /// <summary>
    /// Spawns at the parent's world pose, then attaches to the parent, records the resulting local
    /// transform on the controller and applies the table lifetime when one exists.
    /// </summary>
    public EffectController Create( int id, Transform parent )
    {
        if( CanIgnoreEffect( id ) )
        {
            return null;
        }

        EffectController controller = Create( id, parent.position, parent.rotation );

        if( controller == null )
        {
            return null;
        }

        // The reparent happens after spawning so the effect keeps its world pose; the local values
        // are read only after it.
        controller.myTransform.parent = parent;
        controller.LocalScale      = controller.myTransform.localScale;
        controller.LocalRotation   = controller.myTransform.localRotation;
        controller.LocalPosition   = controller.myTransform.localPosition;

        if( lifeTimes != null && id < lifeTimes.Length && lifeTimes[ id ] >= 0 )
            controller.SetLifeTime( lifeTimes[ id ] );

        return controller;
    }

    public EffectController Create(Effect effect, Vector3 pos, Quaternion rot)
    {
        return Create((int)effect, pos, rot);
    }

    /// <summary>
    /// Picks the prefab source by mode, in this order: Resources when asset bundles are off, the
    /// preloaded set in stream mode, the effect's own split bundle, or the union bundle. A null
    /// result makes every caller skip the effect.
    /// </summary>
    private UnityEngine.Object LoadEffect(int id)
    {
        UnityEngine.Object original = null;

        if( !NetworkManager.UseAssetBundle )
        {
            string path = AssetModel.Effect.GetAssetPath(id);
            original = Singleton<ResourceManager>.I.Load(path);
        }
        else if( m_CreateFromStream )
        {
            // In stream mode an ID that PreLoadEffectInternal did not cache gives null.
            if( m_CacheEffectRes.ContainsKey(id) )
            {
                original = m_CacheEffectRes[id];
            }
        }
        else if(Singleton<GlobalDataManager>.I.UseSplitBundle)
        {
            string path  = AssetModel.Effect.GetAssetPath(id);
            AssetModel model = Singleton<ResourceManager>.I.GetAssetModelImmediate(path, this);

            if( model == null )
            {
                return null;
            }

            // The split bundle is loaded by asset name, whereas the union bundle below is loaded
            // by full asset path.
            original = model.assetBundle.Load(NetworkManager.PathToName(path));
        }
        else
        {
            AssetModel effectAssetsModel = Singleton<ResourceManager>.I.GetAssetModel(AssetModel.Effect.GetUnionAssetPath());
            if (effectAssetsModel == null) {
                return null;
            }
            var assetModel = effectAssetsModel.assetBundle;
            original = assetModel.Load(AssetModel.Effect.GetAssetPath(id));
        }

        return original;
    }

    /// <summary>
    /// Adds PoisonEffectController for IDs in POISON_EFFECT_ID_LIST, at most once per object.
    /// </summary>
    private void CheckPoisonEffect( int id, GameObject effect )
    {
        //毒状態を表すエフェクトだったら
        for( int i = 0; i < POISON_EFFECT_ID_LIST.Length; i++ )
        {
            if( id == POISON_EFFECT_ID_LIST[i] )
            {
                //毒エフェクトコントローラーをアタッチ
                if( effect.GetComponent<PoisonEffectController>() == null )
                {
                    effect.AddComponent<PoisonEffectController>();
                }
                break;
            }
        }
    }

    /// <summary>
    /// 指定数のエフェクトをプリキャシュ
    /// </summary>
    public void PreCacheEffect( int id, int num )
    {
        // Creates num instances straight into the pool without playing them; num of zero or less
        // creates none.
        if( CanIgnoreEffect( id ) )
        {
            return;
        }

        UnityEngine.Object original = LoadEffect( id );
        if( original == null )
        {
            return;
        }

        Transform tf       = this.transform;
        string    key      = AssetModel.Effect.GetAssetPath( id );

        for( int i = 0; i < num; ++i )
        {
            var obj         = (GameObject)Instantiate(original);
            var controller  = obj.GetComponent<EffectController>();
            if (controller == null) {
                controller = obj.AddComponent<EffectController>();
            }
            CheckPoisonEffect(id, obj);
            controller.Key  = key;
            // The prefab's own pose is kept so Create can later place the instance relative to it.
            controller.originalPos   = ((GameObject)original).transform.position;
            controller.originalRotation = ((GameObject)original).transform.rotation;
            controller.IsAutoDestroy = true;
            controller.Id = id;
            controller.isManaged = true;
            if( m_CachedEffects.ContainsKey( key ) )
            {
                m_CachedEffects[ key ].Enqueue( controller );
            }
            else
            {
                var queue = new Queue<EffectController>();
                queue.Enqueue( controller );
                m_CachedEffects.Add( key, queue );
            }

            // Each instance is made ready for pooling and parented under the manager.
            controller.PrepareCaching();
            controller.Parent = transform;
        }
    }

    /// <summary>
    /// Removes duplicate IDs, then pools one instance per effect, yielding a frame after every
    /// three: seven IDs yield after the 3rd and 6th.
    /// </summary>
    public IEnumerator PrecacheActionEffects( QuestGenerateModel.Param quest )
    {
        int[] ids = GetActionEffectIds( quest );
        List<int> list_ids = new List<int>();

        foreach( var id in ids )
        {
            if(!list_ids.Contains(id))
            {
                list_ids.Add(id);
            }
        }

        int cnt = 0;

        foreach( var id in list_ids )
        {
            PreCacheEffect( id, 1 );

            cnt++;

            if( cnt < 3 )
                continue;

            yield return null;
            cnt = 0;
        }
    }

    /// <summary>
    /// Idを基にエフェクトを生成しReturnする
    /// </summary>
    /// <param name="id">生成するエフェクトのID</param>
    /// <param name="pos">生成位置</param>
    /// <param name="rot">生成時の回転</param>
    /// <returns>生成したエフェクト</returns>
    public EffectController Create( int id, Vector3 pos, Quaternion rot )
    {
        // A pooled instance is reused when available; otherwise a new one is instantiated and set
        // up as a managed effect.
        string key = AssetModel.Effect.GetAssetPath( id );
        EffectController controller = null;
        if ( m_CachedEffects.ContainsKey( key ) && m_CachedEffects[key].Count > 0 )
        {
            controller = m_CachedEffects[key].Dequeue();
        }

        if ( controller != null )
        {
            // Places the effect relative to its prefab pose: a prefab at (0,1,0) created at
            // (5,0,0) ends up at (5,1,0), and the rotation is the prefab's rotation times rot.
            controller.transform.position = controller.originalPos + pos;
            controller.transform.rotation = controller.originalRotation * rot;
            // Only reused instances are told to PlayDefault here.
            controller.PlayDefault();
        }
        else
        {
            var original = LoadEffect( id );
            GameObject obj = null;
            if (original != null) {
                obj = (GameObject)Instantiate(
                        original,
                        ((GameObject)original).transform.position + pos,
                        ((GameObject)original).transform.rotation * rot);
                CheckPoisonEffect(id, obj);
            } else {
                return null;
            }
            controller = obj.GetComponent<EffectController>();
            if (controller == null) {
                controller = obj.AddComponent<EffectController>();
            }

            if (controller == null) {
                Destroy(obj.gameObject);
                return null;
            }
            controller.Key = key;
            controller.originalPos   = ((GameObject)original).transform.position;
            controller.originalRotation = ((GameObject)original).transform.rotation;
            controller.IsAutoDestroy = true;
            controller.IsDestroyed = false;
            controller.Id = id;
            controller.isManaged = true;
            // A new instance is not queued now; the empty queue exists so that Destroy can enqueue
            // it later under this key.
            if( !m_CachedEffects.ContainsKey( key ) )
            {
                var queue = new Queue<EffectController>();
                m_CachedEffects.Add( key, queue );
            }
        }
        // Both the reused and the new path end with the manager as the controller's Parent.
        controller.Parent = transform;

        return controller;
    }

    public EffectController Create( Effect effect )
    {
        return Create( (int)effect );
    }

    /// <summary>
    /// With a zero offset and identity rotation the effect appears at its prefab's own pose.
    /// </summary>
    public EffectController Create(int id)
    {
        return Create( id, Vector3.zero, Quaternion.identity );
    }

    /// <summary>
    /// Returns the first matching controller under the manager; the no-argument
    /// GetComponentsInChildren skips inactive objects, and effects reparented elsewhere are not
    /// found.
    /// </summary>
    public EffectController SearchEffect(int id)
    {
        EffectController[] eCon = GetComponentsInChildren<EffectController>();

        foreach( var con in eCon )
        {
            if( con.Id == id )
            {
                return con;
            }
        }

        return null;
    }

    /// <summary>
    /// Managed effects go back to the pool unless useCache is false; others are destroyed outright.
    /// The pool queue for ef.Key must already exist, which Create and PreCacheEffect ensure.
    /// </summary>
    public void Destroy(EffectController ef, bool useCache = true)
    {

        if (ef == null)
        {
            return;
        }

        if (ef.isManaged && useCache != false)
        {
            // An effect already flagged destroyed is neither pooled again nor destroyed.
            if (ef.IsDestroyed)
            {
                return;
            }

            ef.PrepareCaching();
            m_CachedEffects[ef.Key].Enqueue(ef);
        }
        else
        {
            UnityEngine.Object.Destroy(ef.gameObject);
        }
    }

    public void DestroyAll()
    {
    }

    /// <summary>
    /// クエストで使われたエフェクトのアンロード
    /// </summary>
    public void CleanUpQuestEffects()
    {
        // Does nothing unless split bundles are in use; each list is unloaded and nulled, so a
        // repeated call does no further work.
        if (Singleton<GlobalDataManager>.I.UseSplitBundle)
        {
            if (m_SplitEffects != null)
            {
                Singleton<ResourceManager>.I.Unload( new List<string>( m_SplitEffects ), this );
                m_SplitEffects = null;
            }

            if (m_QuestEffects != null)
            {
                Singleton<ResourceManager>.I.Unload(new List<string>(m_QuestEffects), this);
                m_QuestEffects = null;
            }
        }
    }

    /// <summary>
    /// Sorts the caller's list in place, then has ResourceManager load the effect assets and call
    /// PreLoadEffectInternal for each ID.
    /// </summary>
    public void PreLoadEffectForNeed( List<int> ids , System.Action onComplete )
    {
        ids.Sort();

        // Appended after the caller's callback, so stream mode turns on only after it returns; if
        // onComplete was null this makes a delegate holding just this step.
        onComplete += new System.Action( () =>
        {
            m_CreateFromStream = true;

        } );

        // Stream mode stays off while loading, so LoadEffect uses the other sources until
        // completion.
        m_CreateFromStream = false;
        m_DebugResourceKeys.Clear();

        Singleton<ResourceManager>.I.LoadEffectAssetForSD( ids, ( id ) => 
        {

            PreLoadEffectInternal( id );

        }, () =>
        {
            if( onComplete != null )
            {
                onComplete();
            }
        });
    }

    public bool IsCacheEffect(int id)
    {
        return m_CacheEffectRes.ContainsKey( id );
    }
    
    /// <summary>
    /// Groups IDs by hundreds into a bundle path with a six-digit suffix, capped at 100: ID 1247
    /// uses suffix 000012, ID 50 uses 000000, and ID 12000 uses 000100.
    /// </summary>
    public void PreLoadEffectInternal(int id)
    {
        string path = string.Format("{0}_{1:D6}",
            AssetModel.Effect.GetUnionAssetPath(), ((id / 100 <= 100 ? id / 100 : 100)));

        AssetModel effect_assetBundle = Singleton<ResourceManager>.I.GetAssetModel( path );
        
        var res = effect_assetBundle.assetBundle.Load( AssetModel.Effect.GetAssetPath(id) );
        if( res == null )
        {
            return;
        }


        // Dictionary.Add throws on an ID that is already cached, so the set must be emptied by
        // UnloadCachedEffects before an ID is loaded again.
        m_CacheEffectRes.Add( id, res );
        m_DebugResourceKeys.Add( id );

        // Together with the check below, this leaves m_OldEffectPath equal to the latest path.
        if( string.IsNullOrEmpty( m_OldEffectPath ) )
        {
            m_OldEffectPath = path;
        }

        if( path != m_OldEffectPath && !string.IsNullOrEmpty( m_OldEffectPath ) )
        {
            m_OldEffectPath = path;
        }
    }

    /// <summary>
    /// Destroys the loaded prefab assets themselves, since the second argument allows destroying
    /// assets, then empties the set. m_CreateFromStream stays set, so in bundle mode LoadEffect
    /// keeps returning null until PreLoadEffectForNeed runs again.
    /// </summary>
    public void UnloadCachedEffects()
    {
        foreach( var effect in m_CacheEffectRes )
        {
            UnityEngine.Object.DestroyImmediate( effect.Value, true );
        }

        m_CacheEffectRes.Clear();

        StartCoroutine( CoroutineGC() );
    }

    /// <summary>
    /// Waits three frame ends before calling Util.GCCollect, then one more.
    /// </summary>
    public IEnumerator CoroutineGC()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Util.GCCollect();
        yield return new WaitForEndOfFrame();
    }

    /// <summary>
    /// Downloads the bundles for the ef_Town IDs and waits three frames; unlike the quest and PvP
    /// loaders it does not load the split bundles first.
    /// </summary>
    public IEnumerator LoadTownEffectBundles()
    {
        var idList = new List<int>();
        PriorEffectTable priorEffectTable = new PriorEffectTable();

        for (int listIndex = 0; listIndex < priorEffectTable.ef_Town.Length; ++listIndex)
        {
            idList.Add(priorEffectTable.ef_Town[listIndex]);
        }

        int[] ids = idList.ToArray();
        var paths = EffectIdsToBundles(ids);
        yield return StartCoroutine(DownloadBundles(paths));
        yield return null;
        yield return null;
        yield return null;
    }

    /// <summary>
    /// Same flow as LoadQuestEffectBundles, with IDs from the PvP start data; the paths are not
    /// stored, so CleanUpQuestEffects does not unload them.
    /// </summary>
    public IEnumerator LoadPvpEffectBundles(PvpStartModel.Param res)
    {
        yield return StartCoroutine(LoadSplitBundleAsync());

        var idList = new List<int>();
        foreach( var env in Singleton<GlobalDataManager>.I.stageEnvironments )
        {
            if( env.spaceEffectId > 0 )
            {
                idList.Add( env.spaceEffectId );
            }
        }


        foreach( var atk in res.attack )
        {
            idList.AddRange( atk.GetEffectIds() );
        }

        foreach( var actionSkill in res.action_skill )
        {
            var effectIds = actionSkill.GetTouchEffectIds();
            if( effectIds != null )
            {
                idList.AddRange( effectIds );
            }
        }

        int[] ids = idList.ToArray();
        var paths = EffectIdsToBundles(ids);
        yield return StartCoroutine(DownloadBundles(paths));
        yield return null;
        yield return null;
        yield return null;
    }

    /// <summary>
    /// Does not remove duplicates, so a repeated ID pools one extra instance per occurrence; yields
    /// a frame after every 50 effects.
    /// </summary>
    public IEnumerator PrecacheActionEffects( PvpStartModel.Param res )
    {
        List<int> ids = new List<int>();

        foreach( var atk in res.attack )
        {
            ids.AddRange( atk.GetEffectIds() );
        }

        foreach( var actionSkill in res.action_skill )
        {
            var effectIds = actionSkill.GetTouchEffectIds();
            if( effectIds != null )
            {
                ids.AddRange( effectIds );
            }
        }

        int cnt = 0;

        foreach( var id in ids )
        {
            PreCacheEffect( id, 1 );

            cnt++;

            if( cnt < 50 )
                continue;

            yield return null;
            cnt = 0;
        }
    }
}
