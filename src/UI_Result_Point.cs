/*
 * Plays the point section of a quest result screen. It slides the panel in, counts up the gold,
 * soul and CP gained, and then reveals the dropped items one by one. Open is a coroutine that
 * builds drop entries from the result, waits for their textures to load and fills in the score. It
 * then starts each tween in turn, waiting on a shared State value that every tween's completion
 * callback advances. InitUI is expected to run before Open, because it clears the drop list and
 * builds the slot grid that TweenDropItem fills.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class UI_Result_Point : FeatureBase
{
    public const string UI_PATH = "Point/UI_Result_Point";

    /// <summary>
    /// The steps of Open's sequence. Each completion increments the value, so this order must match
    /// the order in which the tweens are started.
    /// </summary>
    public enum State
    {
        Wait,
        Gold,
        Soul,
        CP,
        Drop,
        Complete,
    }

    //==============================
    // const
    readonly Color m_BoostLabelColor = new Color(0.920f, 0.470f, 0.670f, 1.0f);

    //==============================
    // inspector
    [SerializeField] public GameObject m_RootObj;

    [SerializeField] public UILabel m_LabelPoint;

    [SerializeField] GameObject m_CpObj;
    [SerializeField] public UILabel m_LabelCp;

    [SerializeField] GameObject m_GoldObj;
    [SerializeField] public UILabel m_LabelGold;

    [SerializeField] GameObject m_SoulObj;
    [SerializeField] public UILabel m_LabelSoul;

    [SerializeField] public GameObject m_RewardRootObj;
    [SerializeField] public GameObject m_NoRewardHint;

    [SerializeField] public UISprite m_SpriteBestRecord;
    [SerializeField] GameObject m_SpriteBuffFlag;

    //==============================

    UI_Result m_UIResult;
    QuestCompleteModel.Param m_Result;

    /// <summary>
    /// Shared by the gold, soul and CP count-ups, so the count sound plays on every second update
    /// across all three.
    /// </summary>
    int m_CountSE;

    AssetsModel assets;

    /// <summary>
    /// 8 columns by 3 rows gives 24 slots, 80 units apart; any drops beyond the slot count are not
    /// shown.
    /// </summary>
    int m_DropItemColNum = 8;
    int m_DropItemRowNum = 3;
    Vector3 m_DropItemMarginH = Vector3.right * 80;
    Vector3 m_DropItemMarginV = Vector3.down * 80;

    /// <summary>
    /// Drop entries built by the Sumup methods, paired by index with the slot components in the
    /// next list.
    /// </summary>
    List<UI_ResultDropItem.DropItemInfo> m_DropItemInfos = new List<UI_ResultDropItem.DropItemInfo>();
    List<UI_ResultDropItem> m_ResultDropItems = new List<UI_ResultDropItem>();


    //==============================
    // ■ public
    //------------------------------
    // 開く
    public IEnumerator Open(UI_Result result)
    {
        m_UIResult = result;
        m_Result = result.m_Result;

        m_GoldObj.SetActive(false);
        m_SoulObj.SetActive(false);
        m_CpObj.SetActive(false);

        // With no result, the counters stay hidden and no tween runs.
        if (m_Result == null)
        {
            yield break;
        }

        // ドロップリストを作成
        SumupItemDrop();
        // Items are gathered first, then cards, then weapons; this order decides which slots each
        // kind fills.
        SumupCardDrop();
        SumupWeaponDrop();

        // 必要なアセットを読み込む
        bool isExec = true;
        // LoadAssets completes asynchronously; its callback clears the flag, and the loop below
        // polls once per frame until each entry has its texture.
        LoadAssets(() =>
        {
            isExec = false;

            // 読み込んだアセットのデータを入れる
            foreach (UI_ResultDropItem.DropItemInfo i in m_DropItemInfos)
            {
                i.texture = (assets.results[i.texturePath].asset as Texture2D);
            }
        });
        while (isExec) yield return new WaitForEndOfFrame();

        // スコア表示
        m_LabelPoint.text = m_Result.retRewards.rankScore.ToString();
        // A boosted result tints the score with the boost color and shows the buff flag.
        if (m_Result.retRewards.CardEnable)
        {
            m_LabelPoint.color = m_BoostLabelColor;
            m_SpriteBuffFlag.SetActive(true);
        }
        else
        {
            m_SpriteBuffFlag.SetActive(false);
        }
        // ベストスコア表示
        m_SpriteBestRecord.gameObject.SetActive(m_Result.retRewards.isBestRecord);

        // トゥイーン演出
        State state = State.Wait;

        // Each tween's callback advances state by one and the following loop waits for it, so
        // Gold, Soul, CP and Drop play strictly one after another, ending at Complete.
        TweenOpen(() => { state++; });
        while (state == State.Wait) yield return new WaitForEndOfFrame();

        TweenGold(() => { state++; });
        while (state == State.Gold) yield return new WaitForEndOfFrame();

        TweenSoul(() => { state++; });
        while (state == State.Soul) yield return new WaitForEndOfFrame();

        TweenCp(() => { state++; });
        while (state == State.CP) yield return new WaitForEndOfFrame();

        TweenDropItem(() => { state++; });
        while (state == State.Drop) yield return new WaitForEndOfFrame();
    }


    //------------------------------
    // UI初期化
    public void InitUI()
    {
        // クリア報酬
        m_LabelGold.text = string.Empty;
        m_LabelSoul.text = string.Empty;
        m_LabelCp.text = string.Empty;
        // ドロップアイテム一覧
        m_NoRewardHint.SetActive(false);
        // Clearing here is what stops a later Open from appending new drops after the previous
        // ones.
        m_DropItemInfos.Clear();
        // Existing slots are destroyed and rebuilt, so each call yields a fresh grid of
        // m_DropItemRowNum by m_DropItemColNum slots.
        foreach (UI_ResultDropItem i in m_ResultDropItems)
        {
            UnityEngine.Object.Destroy(i.gameObject);
        }
        m_ResultDropItems.Clear();
        for (int row = 0; row < m_DropItemRowNum; row++)
        {
            for (int col = 0; col < m_DropItemColNum; col++)
            {
                GameObject parentObj = m_RewardRootObj;
                GameObject prefabObj = Resources.Load("Resources_CN/UI/Prefabs/Debris/UI_ResultDropItem_MD") as GameObject;
                GameObject itemObj = UnityEngine.Object.Instantiate(prefabObj) as GameObject;
                itemObj.transform.parent = parentObj.transform;
                itemObj.transform.localScale = Vector3.one;
                // Rows go down and columns go right; for example, row 1, column 2 sits at (160,
                // -80, 0).
                itemObj.transform.localPosition = m_DropItemMarginV * row + m_DropItemMarginH * col;
                UI_ResultDropItem dropItem = itemObj.GetComponent<UI_ResultDropItem>();
                m_ResultDropItems.Add(dropItem);
            }
        }
    }


    //==============================
    // ■ private
    //------------------------------
    // 開く
    void TweenOpen(System.Action onTweenComplete)
    {
        // 表示演出
        float time = 0.25f;
        float delay = 0.125f;
        // MoveFrom animates from this offset back to the current position, so the panel slides in
        // from 1280 units to the right.
        Vector3 fromPos = m_RootObj.transform.localPosition + Vector3.right * 1280f;
        MoveIn(m_RootObj, fromPos, time, delay, onTweenComplete);
    }

    // 閉じる
    public void Close(System.Action closeComplete)
    {
        // 閉じる演出
        int newDepth = 1; // 0が最前面(UI全体)
        float time = 0.25f;
        float delay = 0.0f;
        Vector3 fromPos = m_RootObj.gameObject.transform.localPosition;
        // The panel slides 1280 units left, then is hidden and put back at its start position, so
        // the next opening begins from the same spot.
        Vector3 toPos = m_RootObj.gameObject.transform.localPosition + Vector3.left * 1280f;
        System.Action onAllCompleate = () =>
        {
            m_RootObj.gameObject.SetActive(false);
            m_RootObj.gameObject.transform.localPosition = fromPos;
            if (closeComplete != null)
            {
                closeComplete();
            }
        };
        iTween.MoveTo(m_RootObj.gameObject, iTween.Hash("position", toPos, "time", time, "delay", delay, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", onAllCompleate));
    }


    //------------------------------
    // 金貨加算トゥイーン
    void TweenGold(System.Action onTweenComplete)
    {
        System.Action TweenGoldAdd = () =>
        {
            // G加算分
            int addGold = m_Result.userStatus.after.gold - m_Result.userStatus.before.gold;
            // Takes the tween value 0..1 and shows that share of the gain with group separators
            // and no decimals; for example, a gain of 1500 at 0.5 shows 750.
            System.Action<float> UpdateGold = (float val) =>
            {
                // 数が增えていく演出中は连続でSEが鸣るのはうるさい
                m_CountSE++;
                if (m_CountSE % 2 == 0)
                {
                    Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
                }
                float g = addGold * val;
                m_LabelGold.text = "" + g.ToString("#,0");
            };

            System.Action onTweenCompleted = () =>
            {
                // Forcing 1.0 makes the label end exactly on the full gain, whatever the last
                // update value was.
                UpdateGold(1.0f);

                if (onTweenComplete != null)
                {
                    onTweenComplete();
                }
            };
            // A gain of zero or less finishes in 0.01 s instead of 1 s, so an empty counter barely
            // delays the sequence.
            iTween.ValueTo(gameObject, iTween.Hash("name", "point_gold", "from", 0, "to", 1, "time", addGold <= 0 ? 0.01f : 1f, "onupdate", UpdateGold, "oncomplete", onTweenCompleted));
        };

        System.Action onMoveComplete = () =>
        {
            float time = 0.25f;
            Vector3 toPos = m_GoldObj.transform.localPosition;
            Vector3 fromPos = m_GoldObj.transform.localPosition + Vector3.right * 1280f;
            m_GoldObj.SetActive(true);
            // The panel is activated before it slides in; once it arrives, its resting position is
            // set again and the count-up starts.
            MoveIn(m_GoldObj, fromPos, time, 0f, () =>
            {
                m_GoldObj.transform.localPosition = toPos;
                TweenGoldAdd();
            });
        };

        onMoveComplete();
    }


    private void TweenSoul(System.Action onTweenComplete)
    {
        System.Action TweenSoulAdd = () =>
        {
            // SOUL加算分
            int soul = m_Result.userStatus.after.soul - m_Result.userStatus.before.soul;
            System.Action<float> UpdateSoul = (float val) =>
            {
                // 数が增えていく演出中は连続でSEが鸣るのはうるさい
                m_CountSE++;
                if (m_CountSE % 2 == 0)
                {
                    Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
                }
                float g = soul * val;
                m_LabelSoul.text = "" + g.ToString("#,0");
            };

            System.Action onTweenCompleted = () =>
            {
                UpdateSoul(1.0f);

                if (onTweenComplete != null)
                {
                    onTweenComplete();
                }
            };
            // A non-positive soul gain completes almost at once, which lets the CP step follow
            // without a pause.
            iTween.ValueTo(gameObject, iTween.Hash("name", "point_gold", "from", 0, "to", 1, "time", soul <= 0 ? 0.01f : 1f, "onupdate", UpdateSoul, "oncomplete", onTweenCompleted));
        };


        System.Action onMoveComplete = () =>
        {
            float time = 0.25f;
            Vector3 toPos = m_SoulObj.transform.localPosition;
            Vector3 fromPos = m_SoulObj.transform.localPosition + Vector3.right * 1280f;
            m_SoulObj.SetActive(true);
            MoveIn(m_SoulObj, fromPos, time, 0f, () =>
            {
                m_SoulObj.transform.localPosition = toPos;
                TweenSoulAdd();
            });
        };

        onMoveComplete();
    }


    //------------------------------
    // コイン加算トゥイーン
    void TweenCp(System.Action onTweenComplete)
    {
        System.Action TweenCpAdd = () =>
        {
            // CP加算分
            int addCp = m_Result.userStatus.after.Cp - m_Result.userStatus.before.Cp;
            System.Action<float> UpdateCp = (float val) =>
            {
                // 数が增えていく演出中は连続でSEが鸣るのはうるさい
                m_CountSE++;
                if (m_CountSE % 2 == 0)
                {
                    Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, 5.0f);
                }
                float g = addCp * val;
                m_LabelCp.text = "" + g.ToString("#,0");
            };

            System.Action onTweenCompleted = () =>
            {
                // Ends the label on the exact CP gain before handing control back to Open.
                UpdateCp(1.0f);

                if (onTweenComplete != null)
                {
                    onTweenComplete();
                }
            };
            iTween.ValueTo(gameObject, iTween.Hash("name", "point_gold", "from", 0, "to", 1, "time", addCp <= 0 ? 0.01f : 1f, "onupdate", UpdateCp, "oncomplete", onTweenCompleted));
        };

        System.Action onMoveComplete = () =>
        {
            float time = 0.25f;
            Vector3 toPos = m_CpObj.transform.localPosition;
            Vector3 fromPos = m_CpObj.transform.localPosition + Vector3.right * 1280f;
            m_CpObj.SetActive(true);
            MoveIn(m_CpObj, fromPos, time, 0f, () =>
            {
                m_CpObj.transform.localPosition = toPos;
                TweenCpAdd();
            });
        };

        onMoveComplete();
    }


    //------------------------------
    // ドロップ演出トゥイーン
    void TweenDropItem(System.Action onComplete)
    {
        // ドロップアイテム情報表示
        int execDropItemCnt = 0;
        // Opens one slot after a delay of 0.1 s per index. The counter is raised for every slot
        // before any open fires, and the open that brings it back to 0 schedules a final 0.25 s
        // wait, the jingle and onComplete. With 3 drops, slots open at 0.1, 0.2 and 0.3 s, and the
        // step completes at about 0.55 s.
        System.Action<int, UI_ResultDropItem, UI_ResultDropItem.DropItemInfo> ExecDropItemView = (frameIndex, uiDropItem, dropItemInfo) =>
        {
            execDropItemCnt++;

            float time = 0.1f;
            System.Action open = () =>
            {
                uiDropItem.Open(dropItemInfo);
                Singleton<SoundManager>.I.Play(SoundManager.SE.count, false, -5f);

                if (--execDropItemCnt <= 0)
                {
                    iTween.ValueTo(gameObject, iTween.Hash("name", "drop_after", "from", 0, "to", 1, "time", 0.25f, "onupdate", "", "oncomplete", (System.Action)(() =>
                    {
                        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Result_itemget, false);
                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    })));
                }
            };
            iTween.ValueTo(gameObject, iTween.Hash("name", "drop", "from", 0, "to", 1, "time", time, "delay", time * frameIndex, "onupdate", "", "oncomplete", (System.Action)(() => { open(); })));
        };

        // 報酬表示
        int exec_count = Mathf.Min(m_DropItemInfos.Count, m_ResultDropItems.Count);
        for (int i = 0; i < exec_count; i++)
        {
            ExecDropItemView(i, m_ResultDropItems[i], m_DropItemInfos[i]);
        }

        // ドロップなし
        if (execDropItemCnt <= 0)
        {
            // With nothing to show, the grid is hidden, the hint appears and the sequence
            // continues at once.
            m_RewardRootObj.SetActive(false);
            m_NoRewardHint.SetActive(true);
            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            m_RewardRootObj.SetActive(true);
            m_NoRewardHint.SetActive(false);
        }
    }


    //------------------------------
    // ウィンドウを移動して演出
    void MoveIn(GameObject target, Vector3 fromPos, float time, float delay, System.Action oncomplete)
    {
        // MoveFrom places the target at fromPos in local space and eases it back to where it
        // currently sits.
        Hashtable tweenParams = iTween.Hash("position", fromPos, "time", time, "delay", delay, "islocal", true, "easetype", iTween.EaseType.easeInSine, "oncomplete", oncomplete);
        iTween.MoveFrom(target, tweenParams);
    }


    //------------------------------
    // 各種ボタンが押された時の処理
    void OnButton(GameObject gObj)
    {
        // Hands the clicked object's name to the owning result screen.
        m_UIResult.OnButton_Name(gObj.name);
    }

    //------------------------------
    // 獲得したアイテムを集計
    void SumupItemDrop()
    {
        // The same item dropped several times makes one entry with its count.
        foreach (IGrouping<int, int> item in (m_Result.retRewards.drops.getItems ?? new List<int>()).GroupBy(id => id))
        {
            // A null item list is treated as empty.
            UI_ResultDropItem.DropItemInfo i = new UI_ResultDropItem.DropItemInfo();
            i.texturePath = ItemModel.GetImagePath(item.Key);
            // For example, ids 5, 5 and 9 give two entries: id 5 with num 2 and id 9 with num 1.
            i.num = item.Count();
            i.type = UI_ResultDropItem.DropItemInfo.Type.Item;
            i.iId = item.Key;
            m_DropItemInfos.Add(i);
        }
    }

    //------------------------------
    // 獲得したカードを集計
    void SumupCardDrop()
    {
        foreach (string card in m_Result.retRewards.drops.getCards ?? new List<string>())
        {
            // カードデータを取得
            IEnumerable<CardModel.Param> enumerable = Singleton<GlobalDataManager>.I.m_Player.stockCards.Where(c => c.ucId == card);
            // A card id missing from the player's stock gets an empty texture path and id 0.
            string path = enumerable.Count() <= 0 ? "" : enumerable.First().GetImagePath(CardModel.Param.ImageKind.Icon);
            UI_ResultDropItem.DropItemInfo i = new UI_ResultDropItem.DropItemInfo();
            i.texturePath = path;
            i.num = 1;
            i.type = UI_ResultDropItem.DropItemInfo.Type.Card;
            i.iId = enumerable.Count() <= 0 ? 0 : enumerable.First().cId;
            m_DropItemInfos.Add(i);
        }
    }

    //------------------------------
    // 獲得した武器を集計
    void SumupWeaponDrop()
    {
        foreach (var weapon in m_Result.retRewards.drops.getWeapons ?? new List<string>())
        {
            // 武器データを取得
            IEnumerable<WeaponModel.Param> enumerable = Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Where(w => w.uwId == weapon);
            // A weapon id missing from the player's stock gets an empty texture path and id 0.
            string path = enumerable.Count() <= 0 ? "" : enumerable.First().GetImagePath();
            UI_ResultDropItem.DropItemInfo i = new UI_ResultDropItem.DropItemInfo();
            i.texturePath = path;
            i.num = 1;
            i.type = UI_ResultDropItem.DropItemInfo.Type.Weapon;
            i.iId = enumerable.Count() <= 0 ? 0 : enumerable.First().wId;
            m_DropItemInfos.Add(i);
        }
    }

    //------------------------------
    // 必要なアセットを読み込む
    void LoadAssets(System.Action onComplete)
    {
        // ドロップアイテムのリストを生成
        List<string> resources = new List<string>();
        // Every drop texture path is requested. Sub-mission all-clear weapons then add their model
        // paths, and a double sword adds a second path with the flag set to true.
        resources.AddRange(m_DropItemInfos.Select(i => i.texturePath));

        // サブミッション全クリア報酬の武器モデルも読み込む
        if (m_Result.retRewards.subMissionAllClearRewards.IsValid)
        {
            foreach (WeaponModel.Param w in m_Result.retRewards.subMissionAllClearRewards.getWeapons)
            {
                resources.Add(WeaponModel.GetModelPath(w.weaponId, false));
                if (w.WeaponType == Refer.WeaponType.DoubleSword)
                {
                    resources.Add(WeaponModel.GetModelPath(w.weaponId, true));
                }
            }
        }
        // Keeps the loaded set so that Open's callback can look up textures by path.
        System.Action<AssetsModel> WhenLoadAssets = (retAssets) =>
        {
            // 読み込んだリソースのリストを保持
            assets = retAssets;

            if (onComplete != null)
            {
                onComplete();
            }
        };

        // 表示に使用するリソースを生成
        Singleton<ResourceManager>.I.LoadAsyncRequest(resources, this, WhenLoadAssets, true, false, true);
    }
}
