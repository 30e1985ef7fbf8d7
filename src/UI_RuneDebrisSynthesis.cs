/*
 * Runs a paged screen for combining rune fragments of one rarity. Open wraps each fragment in a
 * DebrisCardModelEx that carries its placed count, lays out item widgets and wires their add and
 * remove callbacks. Those callbacks keep a fragment-id-to-count map and an exp total in step, and
 * refresh the progress bar and synthesis button. Pressing synthesis sends the map to the server,
 * then shows the rune model enlarged. Closing that display returns the model and calls Open again
 * with reloaded cache data. m_OnSynthesis blocks every button from the request until the result
 * display settles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// ルーン欠片の合成画面。
/// </summary>
public class UI_RuneDebrisSynthesis : UI_SelectPageList
{
    [SerializeField] private GameObject m_Root;
    [SerializeField] private UISprite m_Background;
    [SerializeField] private UILabel m_DebrisCostLabel;
    [SerializeField] private GameObject m_SynthesisAnim;
    [SerializeField] private GameObject m_ModelPreviewParent;
    [SerializeField] private UI_SynthesisCost m_SoulCost;
    [SerializeField] private UILabel m_DebrisCostSet;
    [SerializeField] private UILabel m_DebrisCostNeed;
    [SerializeField] private UISlider m_SynthesisExpPercent;
    [SerializeField] private GameObject m_ButtonSynthesis;
    [SerializeField] private GameObject m_ButtonSynthesisDisable;
    /// <summary>
    /// Rune model loaded by LoadItemModel. It sits under m_ModelPreviewParent at scale 225, or
    /// under m_RuneModeParent at scale 550 during the result display, and is destroyed on reload
    /// and in OnDestroy.
    /// </summary>
    private Transform m_RuneModelTrans;

    [SerializeField] private GameObject m_RuneSynthesisShow;
    [SerializeField] private GameObject m_RuneDesc;
    [SerializeField] private GameObject m_RuneModeParent;
    [SerializeField] private UILabel m_RuneName;

    /// <summary>
    /// Adds the number of this fragment placed into synthesis. UI_RuneSynthesisItem restores it in
    /// Open and writes it back through DebrisPutCount, so counts survive when widgets are reused
    /// across pages.
    /// </summary>
    public class DebrisCardModelEx : DebrisCardModel
    {
        public int m_DebrisPutForSynthesis;

        public DebrisCardModelEx(DebrisCardModel.CardParam rawData = null) : base(rawData) { }
        public DebrisCardModelEx(DebrisCardModel rawDebris) : base(rawDebris) { }
    }

    private List<DebrisCardModelEx> m_SynthesisItems = new List<DebrisCardModelEx>();
    private List<UI_RuneSynthesisItem> m_DebrisItem = new List<UI_RuneSynthesisItem>();
    /// <summary>
    /// Fragment id to placed count. Keys are removed when their count drops to zero.
    /// PlaceRuneSynthesis serialises it, and it is cleared in Open and after every server response.
    /// </summary>
    private Dictionary<int, int> m_FragmentIdForSynthesis = new Dictionary<int, int>();
    /// <summary>
    /// Kept so RefreshAfterSynthesis can refilter the reloaded fragments to the same rarity.
    /// </summary>
    private int m_Rarity = 2;
    private bool m_OnSynthesis = false;

    /// <summary>
    /// Sum of RainbowExp over all placed fragments, compared against
    /// m_RuneDebris.synthesisLimitExp.
    /// </summary>
    private int m_SynthesisExpSet = 0;
    private DebrisRuneModel m_RuneDebris = null;

    /// <summary>
    /// Spins the preview parent, and the model during the result display, by 40 times DeltaTime3D
    /// degrees per frame around the y axis.
    /// </summary>
    private void Update()
    {
        if (m_RuneSynthesisShow.active && m_RuneModelTrans != null)
        {
            m_RuneModelTrans.Rotate(0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
        }

        m_ModelPreviewParent.transform.Rotate(0, 40 * Singleton<TimeManager>.I.DeltaTime3D, 0);
    }

    /// <summary>
    /// 表示リストの構成を行う.
    /// </summary>
    public override void ConfigPageList()
    {
        // 横のアイテム列数
        m_ItemNumParLine = 4;
        // 縦のアイテム行数
        m_ItemNumParColumn = 2;

        m_ItemUIPath = "Resources_CN/UI/Prefabs/Debris/UI_DebrisCharaItem_Rune";
    }

    /// <summary>
    /// 画面を開く
    /// </summary>
    public void Open(List<DebrisCardModel> synthesisItems, int rarity, Texture runeIcon)
    {
        Init();

        // 所持しているキャラの欠片
        if (synthesisItems != null)
        {
            m_SynthesisItems.Clear();
            for (int idx = 0; idx < synthesisItems.Count; ++idx)
            {
                m_SynthesisItems.Add(new DebrisCardModelEx(synthesisItems[idx]));
            }
            
            // Sorts ascending by owned count, then by id; equal ids return 0, so an item compares
            // equal to itself.
            m_SynthesisItems.Sort(delegate(DebrisCardModelEx x, DebrisCardModelEx y)
            {
                if (x.num > y.num)
                    return 1;
                else if (x.num == y.num)
                    return x.id > y.id ? 1 : (x.id < y.id ? -1 : 0);

                return -1;
            });
        }

        // Cleared together with the exp reset below so the map agrees with the newly wrapped
        // items.
        m_FragmentIdForSynthesis.Clear();

        m_Rarity = rarity;
        // Must be set before the cost label and CanSynthesis below, which both read it.
        m_RuneDebris = GAME_GLOBAL.I.CachedDebrisData.GetDebrisByRarity(rarity);

        m_SynthesisExpSet = 0;
        m_DebrisCostSet.text = m_SynthesisExpSet.ToString();
        m_DebrisCostNeed.text = "/" + m_RuneDebris.synthesisLimitExp.ToString();

        m_SynthesisExpPercent.value = 0f;
        m_SoulCost.UpdateEffect(m_RuneDebris.m_SythesisCost.SoulCost, Singleton<GlobalDataManager>.I.m_Player.status.soul, UI_SynthesisCost.Type.Gold);

        m_DebrisCostLabel.text = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.Debris_RUNE_COST_HINT), rarity);

        m_ButtonSynthesis.SetActive(CanSynthesis());
        m_ButtonSynthesisDisable.SetActive(!CanSynthesis());

        m_DebrisItem.Clear();

        // Rebuilds m_DebrisItem from the pooled list objects so UpdateItems can index it by slot.
        // Null objects are skipped.
        for(int i = 0;i < m_ListItems.Count;i++)
        {
            GameObject go = m_ListItems[i];
            if (go == null)
            {
                continue;
            }
            UI_RuneSynthesisItem cat = go.GetComponent<UI_RuneSynthesisItem>();

            cat.m_OnPutSynthesisExp = new UI_RuneSynthesisItem.OnAddSynthesisExp(OnAddSynthesisItem);
            cat.m_OnDelSynthesisExp = new UI_RuneSynthesisItem.OnAddSynthesisExp(OnDelSynthesisItem);

            m_DebrisItem.Add(cat);
        }

        DiableSynthesisEffect();
        m_RuneName.text = GetRuneNameByRarity(rarity);

        PlayOpenOrCloseAnim(true);

        LoadItemModel(rarity);

        base.Open();
    }

    private void PlayOpenOrCloseAnim(bool open)
    {
        if (open)
        {
            this.gameObject.SetActive(true);
            m_Root.transform.localPosition = Vector3.zero;
            // Slides the root in from local x 960 to 0 over 0.5 s while the background fades from
            // 0 to 0.7 alpha.
            iTween.MoveFrom(m_Root, iTween.Hash("time", 0.5f, "islocal", true, "x", 960));
            m_Background.alpha = 0;
            TweenAlpha.Begin(m_Background.gameObject, 0.5f, 0.7f);
        }
        else
        {
            // The object is deactivated only after the slide out to x -960 completes, so the close
            // animation stays visible.
            Action act = delegate()
            {
                this.gameObject.SetActive(false);
            };
            iTween.MoveTo(m_Root, iTween.Hash("time", 0.5f, "islocal", true, "x", -960, "easetype", iTween.EaseType.linear, "oncomplete", act));
            TweenAlpha.Begin(m_Background.gameObject, 0.5f, 0);
        }
    }

    /// <summary>
    /// Slot line on page m_Page shows item line + (m_Page - 1) * m_ItemNumParPage. For example,
    /// with 8 per page, slot 3 on page 2 shows item 11; slots past the list end are hidden.
    /// </summary>
    public override void UpdateItems()
    {
        Reposition();

        if (m_SynthesisItems.Count <= 0)
        {
            ShowNoItemHint(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_CHIP_NO_5));
        }

        for (int line = 0; line < m_DebrisItem.Count; ++line)
        {
            UI_RuneSynthesisItem item = m_DebrisItem[line];
            if (item == null)
            {
                continue;
            }

            int idx = line + (m_Page - 1) * m_ItemNumParPage;
            if (idx < m_SynthesisItems.Count)
            {
                item.Open(m_SynthesisItems[idx], null);
                item.gameObject.SetActive(true);
            }
            else
            {
                item.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 指定した位置の座標を取得する
    /// </summary>
    public override Vector3 PositionAt(int x, int y)
    {
        // With fewer items than one row, the row is centred: x * 150 - (n - 1) * 75, so for n = 3,
        // x = 0, 1, 2 gives -150, 0, 150 at height -30.
        if (GetDisplayCount() < m_ItemNumParLine)
        {
            // コンポーネントの指定座標を返す
            return new Vector3(x * 150 - (GetDisplayCount() - 1) * 75, -30, -1);
        }
        else
        {
            // Full grid: x = 0..3 gives -225, -75, 75, 225. The height formula gives -30 for y = 0
            // and -210 for y = 1.
            int wPos = (x - 1) * 150 - 75;
            int hPos = -120 - (1 - y * 2) * (-90);
            return new Vector3(wPos, hPos, -1);
        }
    }

    /// <summary>
    /// 表示数取得.
    /// </summary>
    public override int GetDisplayCount()
    {
        return m_SynthesisItems.Count;
    }

    /// <summary>
    /// ソートができるかチェック.
    /// </summary>
    public override bool EnableSweep()
    {
        return true;
    }

    /// <summary>
    /// Returns false once the limit is reached, and the calling widget then leaves its count
    /// unchanged. The check comes before adding, so the last fragment can overshoot: with limit
    /// 100, exp 90 and RainbowExp 30, the total becomes 120 and the bar is clamped to 1.
    /// </summary>
    private bool OnAddSynthesisItem(DebrisCardModel cardDebris)
    {
        if (m_SynthesisExpSet >= m_RuneDebris.synthesisLimitExp)
        {
            return false;
        }

        if (m_FragmentIdForSynthesis.ContainsKey(cardDebris.id))
        {
            m_FragmentIdForSynthesis[cardDebris.id] = m_FragmentIdForSynthesis[cardDebris.id] + 1;
        }
        else
        {
            m_FragmentIdForSynthesis.Add(cardDebris.id, 1);
        }

        m_SynthesisExpSet += cardDebris.RainbowExp;
        m_DebrisCostSet.text = m_SynthesisExpSet.ToString();

        // Skipped for a zero limit so the ratio is never divided by zero.
        if (m_RuneDebris.synthesisLimitExp != 0)
        {
            float percent = (float)(m_SynthesisExpSet) / (float)m_RuneDebris.synthesisLimitExp;
            if (percent > 1f)
            {
                percent = 1f;
            }
            m_SynthesisExpPercent.value = percent;
        }

        m_ButtonSynthesis.SetActive(CanSynthesis());
        m_ButtonSynthesisDisable.SetActive(!CanSynthesis());
        return true;
    }

    /// <summary>
    /// Mirror of OnAddSynthesisItem. It rejects when the total is not positive, decrements the id's
    /// count (dropping the key at zero) and subtracts the exp.
    /// </summary>
    private bool OnDelSynthesisItem(DebrisCardModel cardDebris)
    {
        if (m_SynthesisExpSet <= 0)
        {
            return false;
        }

        if (m_FragmentIdForSynthesis.ContainsKey(cardDebris.id))
        {
            int remain = m_FragmentIdForSynthesis[cardDebris.id];
            remain--;
            if (remain <= 0)
            {
                m_FragmentIdForSynthesis.Remove(cardDebris.id);
            }
            else
            {
                m_FragmentIdForSynthesis[cardDebris.id] = remain;
            }
        }

        m_SynthesisExpSet -= cardDebris.RainbowExp;
        m_DebrisCostSet.text = m_SynthesisExpSet.ToString();

        if (m_RuneDebris.synthesisLimitExp != 0)
        {
            float percent = (float)(m_SynthesisExpSet) / (float)m_RuneDebris.synthesisLimitExp;
            if (percent > 1f)
            {
                percent = 1f;
            }
            m_SynthesisExpPercent.value = percent;
        }

        m_ButtonSynthesis.SetActive(CanSynthesis());
        m_ButtonSynthesisDisable.SetActive(!CanSynthesis());
        return true;
    }

    /// <summary>
    /// Destroys any current model before starting the asynchronous load. The id comes from rarity,
    /// for example 3 gives 200030.
    /// </summary>
    private void LoadItemModel(int rarity)
    {
        if (m_RuneModelTrans != null)
        {
            m_RuneModelTrans.gameObject.SetActive(false);
            GameObject.Destroy(m_RuneModelTrans.gameObject);
            m_RuneModelTrans = null;
        }
        //load model
        int itemId = 200000 + rarity * 10;
        string model_path = ItemModel.GetModelPath(itemId);

        StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(model_path, this, delegate(AssetModel asset)
        {
            // A null asset leaves m_RuneModelTrans null, so Update and OnDestroy skip the model.
            UnityEngine.Object prefab = asset.asset;
            if (prefab == null)
                return;

            GameObject go = GameObject.Instantiate(prefab) as GameObject;
            m_RuneModelTrans = go.transform;
            m_RuneModelTrans.parent = m_ModelPreviewParent.transform;
            m_RuneModelTrans.localPosition = Vector3.zero;
            m_RuneModelTrans.localScale = Vector3.one * 225;

            // Moves the model and all its children onto the named layer.
            Util.SetLayerInChildren(m_RuneModelTrans, "WCAT_UI (3D)");
        }, true, false, true));
    }

    /// <summary>
    /// While synthesis is in progress this returns before base.OnButton too, so no button reacts.
    /// </summary>
    public override void OnButton(GameObject buttonObj)
    {
        if (m_OnSynthesis)
        {
            return;
        }

        switch (buttonObj.name)
        {
            case "Button Synthesis":
                PlaceRuneSynthesis();
                break;

            case "Synthesis Detail Close":
                ClosePage();
                break;

            case "Rune Display Close":
                DisplayRuneAfterSynthesis(false);
                break;
        }

        base.OnButton(buttonObj);
    }

    /// <summary>
    /// Does nothing until Open has set m_RuneDebris. The flag set here is cleared on an error
    /// response or when the result display finishes sliding in.
    /// </summary>
    private void PlaceRuneSynthesis()
    {
        if (m_RuneDebris == null)
        {
            return;
        }

        m_OnSynthesis = true;
        RuneSynthesisResultModel.SendParam param = new RuneSynthesisResultModel.SendParam();
        param.rainbow_stone_id = m_RuneDebris.runeId;
        StringBuilder stringBuilder = new StringBuilder();

        // Builds "id:count;" pairs in dictionary order, then drops the trailing semicolon. For
        // example, {12:2, 15:1} gives "12:2;15:1".
        foreach(int fragmentId in m_FragmentIdForSynthesis.Keys)
        {
            stringBuilder.Append(fragmentId).Append(":").Append(m_FragmentIdForSynthesis[fragmentId]).Append(";");
        }
        stringBuilder.Remove(stringBuilder.Length - 1, 1);
        param.fragments = stringBuilder.ToString();

        // The frontal collider blocks input while the request is pending and is lifted first thing
        // in the response.
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;

        //合成
        Singleton<NetworkManager>.I.Request<RuneSynthesisResultModel.SendParam, RuneSynthesisResultModel>("ajax/fragment/rainbowrunecombine", param, delegate (RuneSynthesisResultModel ret) {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
            Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

            if(ret.Error != App.Network.Error.None)
            {
                // On error, after the dialog is dismissed, the scene changes back to the Debris
                // scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate (Dialog.Result sel) {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Debris);
                });

                m_OnSynthesis = false;
            }
            else
            {
                m_SynthesisAnim.SetActive(true);
                // The effect plays for 2.5 s before OnSynthesisCompleted, which Invoke calls by
                // name, shows the result.
                Invoke("OnSynthesisCompleted", 2.5f);
                Singleton<SoundManager>.I.PlaySE("se_as_00010217", false, 0f, false);

                // The whole status object is replaced first. fragment_info is then set on that new
                // object, so swapping these lines would lose it.
                Singleton<GlobalDataManager>.I.m_Player.status = ret.result.user_status;
                Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.item;

                Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
                Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
            }

            // Runs for both outcomes, since the placed fragments were consumed or the scene is
            // being left.
            m_FragmentIdForSynthesis.Clear();
        }, string.Empty, 0);
    }

    /// <summary>
    /// Waits for the debris cache to finish reloading before filtering it by m_Rarity. It then
    /// reopens, which resets counts and exp and reloads the model.
    /// </summary>
    IEnumerator RefreshAfterSynthesis()
    {
        yield return StartCoroutine(GAME_GLOBAL.I.CachedDebrisData.Setup(this));
        List<DebrisCardModel> debrisItems = GAME_GLOBAL.I.CachedDebrisData.m_CardDebris.FindAll(delegate(DebrisCardModel item)
        {
            return item.rarity == m_Rarity;
        });
        Open(debrisItems, m_Rarity, null);
    }

    private void DiableSynthesisEffect()
    {
        m_SynthesisAnim.SetActive(false);
    }

    private void OnSynthesisCompleted()
    {
        DiableSynthesisEffect();
        DisplayRuneAfterSynthesis(true);
        Singleton<SoundManager>.I.PlaySE("bukigacha_highrare", false, 0f, false);
    }

    /// <summary>
    /// Showing slides m_RuneDesc in from local y 1500. Only when that finishes is the model moved
    /// to the display parent at scale 550 and m_OnSynthesis cleared, so "Rune Display Close" works
    /// only after that point.
    /// </summary>
    private void DisplayRuneAfterSynthesis(bool enable)
    {
        if (enable)
        {
            m_RuneSynthesisShow.SetActive(true);
            m_RuneModeParent.SetActive(false);
            Action callback = delegate()
            {
                m_RuneModelTrans.parent = m_RuneModeParent.transform;
                m_RuneModelTrans.localPosition = Vector3.zero;
                m_RuneModelTrans.localScale = Vector3.one * 550;

                m_RuneModeParent.SetActive(true);
                m_OnSynthesis = false;
            };
            iTween.MoveFrom(m_RuneDesc, iTween.Hash("position", new Vector3(0, 1500), "time", 0.5f, "islocal", true, "oncomplete", callback));
        }
        else
        {
            // Saved because MoveTo leaves m_RuneDesc at y 1500. Restoring it lets the next
            // MoveFrom end in the right place.
            Vector3 srcPos = m_RuneDesc.transform.localPosition;
            Action callback = delegate ()
            {
                m_RuneModelTrans.parent = m_ModelPreviewParent.transform;
                m_RuneModelTrans.localPosition = Vector3.zero;
                m_RuneModelTrans.localScale = Vector3.one * 225;
                m_RuneModeParent.SetActive(false);

                m_RuneSynthesisShow.SetActive(false);
                m_RuneDesc.transform.localPosition = srcPos;
                StartCoroutine(RefreshAfterSynthesis());
            };

            m_RuneModeParent.SetActive(false);
            iTween.MoveTo(m_RuneDesc, iTween.Hash("position", new Vector3(0, 1500), "time", 0.5f, "islocal", true, "oncomplete",callback));
        }
    }

    /// <summary>
    /// 画面を閉じる
    /// </summary>
    public override void ClosePage()
    {
        PlayOpenOrCloseAnim(false);
        base.ClosePage();
    }

    /// <summary>
    /// Destroys the model explicitly, since it may be parented under either of two parents.
    /// </summary>
    void OnDestroy()
    {
        Clean();
        if(m_RuneModelTrans != null)
        {
            GameObject.Destroy(m_RuneModelTrans.gameObject);
            m_RuneModelTrans = null;
        }
    }

    /// <summary>
    /// True only when the exp total has reached the limit and the player's soul and gold each cover
    /// the costs. It reads m_RuneDebris, so it must not run before Open.
    /// </summary>
    public bool CanSynthesis()
    {
        return (m_SynthesisExpSet >= m_RuneDebris.synthesisLimitExp) && Singleton<GlobalDataManager>.I.m_Player.status.soul >= m_RuneDebris.m_SythesisCost.SoulCost
                && Singleton<GlobalDataManager>.I.m_Player.status.gold >= m_RuneDebris.m_SythesisCost.GoldCost;
    }

    /// <summary>
    /// Rarity 2, 3 and 4 map to levels 1, 2 and 3. Any other rarity falls back to level 1.
    /// </summary>
    private string GetRuneNameByRarity(int rarity)
    {
        switch (rarity)
        {
            case 2:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_RUNE_LEVEL_1);
            case 3:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_RUNE_LEVEL_2);
            case 4:
                return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_RUNE_LEVEL_3);
        }

        return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_RUNE_LEVEL_1);
    }

    /// <summary>
    /// Turns a page only when there is more than one page and the swipe is mostly horizontal. The
    /// swipe must also cover at least 0.2 in viewport units, for example (0.7,0.5) to (0.45,0.52)
    /// is about 0.25. It must also start on m_ItemParent or one of its descendants.
    /// </summary>
    protected override void onSwipeEnd(SwipeInfo sw)
    {
        if (TotalPage <= 1)
        {
            return;
        }
        bool isSwipeLeft = sw.direction.x < 0 && Mathf.Abs(sw.direction.x) > Mathf.Abs(sw.direction.y);
        bool isSwipeRight = sw.direction.x > 0 && Mathf.Abs(sw.direction.x) > Mathf.Abs(sw.direction.y);

        // カルーセルの反転判定
        // 左右にしかスワイプしていない
        // ボタンの選択中はカルーセル反転しない
        if (!isSwipeLeft && !isSwipeRight)
        {
            return;
        }

        Vector3 s = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenToViewportPoint(new Vector3(sw.startPoint.x, sw.startPoint.y));  //スタートの点
        Vector3 e = Singleton<UIManager>.I.SystemGUICamera.camera.ScreenToViewportPoint(new Vector3(sw.endPoint.x, sw.endPoint.y));  //終了点

        float distance = Mathf.Sqrt((e.x - s.x) * (e.x - s.x) + (e.y - s.y) * (e.y - s.y));
        if (distance < 0.2f)
        {
            return;
        }

        bool isCanScroll = false;

        RaycastHit outHit;
        if (UICamera.Raycast(new Vector3(sw.startPoint.x, sw.startPoint.y), out outHit))
        {
            Transform tf = outHit.collider.transform;
            if (tf.gameObject == m_ItemParent)
            {
                isCanScroll = true;
            }
            else
            {
                // Walks up from the hit collider so that touches on item widgets inside the list
                // also count.
                while (tf.parent != null)
                {
                    tf = tf.parent;
                    if (tf.gameObject == m_ItemParent)
                    {
                        isCanScroll = true;
                        break;
                    }
                }
            }
        }
        if (!isCanScroll)
        {
            return;
        }

        // A left swipe goes to the next page and a right swipe to the previous one.
        if (isSwipeLeft)
        {
            Open(m_Page + 1);
        }
        else if (isSwipeRight)
        {
            Open(m_Page - 1);
        }
    }
}
