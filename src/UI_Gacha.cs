/*
 * Runs the gacha screen. Open sets some global rendering and layout state, then loads the
 * character and weapon background prefabs asynchronously, instantiates them, and fetches either
 * weapon or character gacha info from the server before reporting completion to the caller. A draw
 * goes through RequestExeGacha, which merges the server result into the player data held by
 * GlobalDataManager and lowers the counter on CurrentGachaMaster. On errors with no special case,
 * the loaders and requests open a Yes/No dialog: Yes repeats the same call with the same
 * arguments, and No switches to the Fatal out-game scene. CleanBeforeGachaAnim drops the
 * backgrounds and the current page's UI, and LoadResourcesAfterGachaAnim re-creates the
 * backgrounds; OnDestroy releases the instantiated objects, UI children and loaded images.
 */
using System;
using System.Collections.Generic;
using App.Network;
using UnityEngine;

public partial class UI_Gacha : UIController
{
    /// <summary>
    /// Used both as a key in the load request built in Open and as the key into assets.results, so
    /// the two uses have to stay identical.
    /// </summary>
    const string m_pathGachaBG = "OutGame/CharacterGacha/Prefabs/CharaGacha_BG.prefab";
    const string m_pathGachaWeaponBG = "OutGame/WeaponGacha/Prefabs/bukigachaBG.prefab";

    [SerializeField] GameObject m_PageTop;
    [SerializeField] GameObject m_PageActing;
    [SerializeField] UIPanel m_PanelGacha;
    [SerializeField] UILabel m_LabelNotFound;
    [SerializeField] UIButton m_ButtonGachaChara;
    [SerializeField] UISprite m_SpriteGachaChara;
    [SerializeField] UIButton m_ButtonGachaWeapon;
    [SerializeField] UISprite m_SpriteGachaWeapon;

    //クリスタル購入ボタン
    [SerializeField] UIButton m_ButtonCrystal;

    /// <summary>
    /// Update shows this icon while the player's totalBoughtGold is 0 and hides it otherwise.
    /// </summary>
    [SerializeField]
    GameObject m_FirstChargeIcon;

    /// <summary>
    /// Update only touches this icon once the player has bought gold; after that it follows the
    /// event flag read from the gacha info.
    /// </summary>
    [SerializeField]
    GameObject m_ActivityChargeIcon;

    protected UI_GachaTop m_GachaTop;
    public UITexture eventBanner;

    /// <summary>
    /// On the character page, CleanBeforeGachaAnim destroys each object in this list and then
    /// empties it.
    /// </summary>
    List<GameObject> m_ObjectListItems = new List<GameObject>();
    List<Player> m_Players = new List<Player>();
    List<GameObject> m_Weapons = new List<GameObject>();
    List<GameObject> m_SubWeapons = new List<GameObject>();
    /// <summary>
    /// Exposed read-only through CurrentState.
    /// </summary>
    State m_state;
    int m_IndexRarityList = 0;
    GameObject m_ObjGachaEffectRarity;
    Texture m_TextureGachaRaritySilver;
    Texture m_TextureGachaRarityGold;
    bool m_bSkipChara;
    bool m_bSkipCharaLast;
    bool m_bEndCharaGachaEffect;
    bool m_bNewChara;
    /// <summary>
    /// Created by LoadResources or LoadResourcesAfterGachaAnim and destroyed by
    /// CleanBeforeGachaAnim and OnDestroy, so it can be null between those calls.
    /// </summary>
    GameObject m_ObjGachaBG;
    /// <summary>
    /// First Animation found on the background or its children. It is re-read whenever the
    /// background is re-instantiated and is null if the prefab has none.
    /// </summary>
    Animation m_AnimGachaBG;
    /// <summary>
    /// Update reads userGachaInfo.isInEvent from this and may overwrite it with 0.
    /// </summary>
    GachaInfoModel.Param m_GachaInfo;
    /// <summary>
    /// Holds the last draw result. RequestExeGacha also stores it when the server answers with
    /// ERR_CRYSTAL_USED_ERR, not only on success.
    /// </summary>
    GachaExeModel.Param m_GachaResult;
    GameObject m_ObjGachaEffectCut01;
    GameObject m_ObjGachaEffectCut02;
    GameObject m_ObjGachaEffectCut03;
    GameObject m_ObjRainbowRune;
    public UI_GachaCharaCrystal uiCharaGacha = null;
    /// <summary>
    /// OnDestroy closes and destroys each entry. CleanBeforeGachaAnim only empties the list.
    /// </summary>
    public List<UI_GachaCharaCrystal> uiCharaGachaList = new List<UI_GachaCharaCrystal>();
    AssetsModel m_AssetsGachaCharaImg;

    AssetsModel m_AssetsGachaWeaponImg;
    GameObject m_ObjGachaWeaponBG;
    /// <summary>
    /// Set by a successful RequestGachaWeaponInfo. Its gachaMasterList decides which weapon models
    /// are loaded, and Update may reset its event flag.
    /// </summary>
    GachaWeaponInfoModel.Param m_GachaWeaponInfo;
    GachaWeaponExeModel.Param m_GachaWeaponResult;
    GameObject m_ObjGachaWeaponEffect;
    GameObject m_ObjGachaWeaponEffectRarity;
    /// <summary>
    /// Can be null; OnDestroy checks it before iterating and sets it to null afterwards.
    /// </summary>
    List<GameObject> m_ObjGachaWeaponEffectRarities;
    public UI_GachaWeaponCrystal weaponGachaUIRoot = null;
    UI_SimpleTalk m_SimpleTalk;
    GameObject m_Finger;

    GodGachaInfoModel m_GodGachaInfo;
    GodGachaExeModel.Param m_GodGachaResult;
    public UI_GachaFragmentCrystal uiFragmentGacha = null;

    GameObject m_ObjGachaEffectRarityAdd;

    /// <summary>
    /// CleanBeforeGachaAnim uses this to choose which page's UI to tear down. Values other than
    /// Chara or Weapon remove only the two backgrounds.
    /// </summary>
    public CurrentPageType PageType;
    public GameObject topButtonRoot;

    /// <summary>
    /// Settable only inside this class. RequestExeGacha adjusts its timesTo4Stars after each
    /// successful draw.
    /// </summary>
    public GachaMaster CurrentGachaMaster {
        get;
        private set;
    }
    
    public GodGachaMaster CurrentGodGachaMaster {
        get;
        private set;
    }

    /// <summary>
    /// Each field is set to null right after Destroy so that any later null check treats it as
    /// gone. UI children get Close() before their GameObject is destroyed, and the effect cache is
    /// unloaded only after all instances are gone.
    /// </summary>
    void OnDestroy()
    {
        if (m_ObjGachaBG != null)
        {
            Destroy(m_ObjGachaBG);
            m_ObjGachaBG = null;
        }

        if (m_ObjGachaWeaponBG != null)
        {
            Destroy(m_ObjGachaWeaponBG);
            m_ObjGachaWeaponBG = null;
        }

        if (m_ObjGachaEffectCut01 != null)
        {
            Destroy(m_ObjGachaEffectCut01);
            m_ObjGachaEffectCut01 = null;
        }

        if (m_ObjGachaEffectCut02 != null)
        {
            Destroy(m_ObjGachaEffectCut02);
            m_ObjGachaEffectCut02 = null;
        }

        if (m_ObjGachaEffectCut03 != null)
        {
            Destroy(m_ObjGachaEffectCut03);
            m_ObjGachaEffectCut03 = null;
        }

        if (m_ObjGachaEffectRarity != null)
        {
            Destroy(m_ObjGachaEffectRarity);
            m_ObjGachaEffectRarity = null;
        }

        if (m_ObjGachaWeaponEffect != null)
        {
            Destroy(m_ObjGachaWeaponEffect);
            m_ObjGachaWeaponEffect = null;
        }

        // Null entries are skipped because elements may already have been destroyed elsewhere. The
        // list is then emptied and dropped.
        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (GameObject effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null) Destroy(effect);
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }

        if (m_ObjGachaWeaponEffectRarities != null)
        {
            foreach (GameObject effect in m_ObjGachaWeaponEffectRarities)
            {
                if (effect != null) Destroy(effect);
            }
            m_ObjGachaWeaponEffectRarities.Clear();
            m_ObjGachaWeaponEffectRarities = null;
        }

        if (m_ObjRainbowRune != null)
        {
            Destroy(m_ObjRainbowRune);
            m_ObjRainbowRune = null;
        }

        DestroySimpleTalk();
        DestroyFinger();

        // Close runs before the GameObject is destroyed so the panel can shut down while its
        // object still exists.
        if (uiCharaGacha != null)
        {
            uiCharaGacha.Close();
            Destroy(uiCharaGacha.gameObject);
            uiCharaGacha = null;
        }
        
        UnloadAssetsGachaWeaponImg();

        UnloadAssetsGachaCharaImg();
        foreach (var uiChara in uiCharaGachaList)
        {
            if (uiChara != null)
            {
                uiChara.Close();
                Destroy(uiChara.gameObject);
            }
        }
        uiCharaGachaList.Clear();
        if (weaponGachaUIRoot != null)
        {
            weaponGachaUIRoot.Close();
            Destroy(weaponGachaUIRoot.gameObject);
            weaponGachaUIRoot = null;
        }

        if (m_GachaTop != null)
        {
            Destroy(m_GachaTop);
            m_GachaTop = null;
        }
        if (uiFragmentGacha != null) {
            uiFragmentGacha.Close();
            Destroy(uiFragmentGacha.gameObject);
            uiFragmentGacha = null;
        }

        if (m_ObjGachaEffectRarityAdd != null) {
            Destroy(m_ObjGachaEffectRarityAdd);
            m_ObjGachaEffectRarityAdd = null;
        }

        // Runs last, after every effect instance above has been destroyed.
        Singleton<EffectManager>.I.UnloadCachedEffects();
    }

    /// <summary>
    /// Works like LoadResources but requests no gacha info. It only re-instantiates the two
    /// backgrounds and then reports true through onComplete.
    /// </summary>
    void LoadResourcesAfterGachaAnim(List<string> paths, Action<bool> onComplete = null)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate (AssetsModel assets)
        {
            if (assets.Error != Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        // A Yes retries this same background reload.
                        LoadResourcesAfterGachaAnim(paths, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });

                return;
            }

            // assets.results is keyed by the same path strings that were passed in paths.
            m_ObjGachaBG = Instantiate(assets.results[m_pathGachaBG].asset) as GameObject;
            // Refreshed together with the background, because the previous Animation belonged to
            // an object that CleanBeforeGachaAnim destroyed.
            m_AnimGachaBG = m_ObjGachaBG.GetComponentInChildren<Animation>();

            m_ObjGachaWeaponBG = Instantiate(assets.results[m_pathGachaWeaponBG].asset) as GameObject;

            onComplete(true);
        }, true);
    }

    /// <summary>
    /// Destroys both backgrounds, which LoadResourcesAfterGachaAnim later re-creates, and then
    /// tears down only the UI of the page selected by PageType.
    /// </summary>
    void CleanBeforeGachaAnim()
    {
        if (m_ObjGachaBG != null)
        {
            Destroy(m_ObjGachaBG);
            m_ObjGachaBG = null;
        }

        if (m_ObjGachaWeaponBG != null)
        {
            Destroy(m_ObjGachaWeaponBG);
            m_ObjGachaWeaponBG = null;
        }

        if (PageType == CurrentPageType.Chara)
        {
            if (uiCharaGacha != null)
            {
                uiCharaGacha.Close();
                Destroy(uiCharaGacha.gameObject);
                uiCharaGacha = null;
            }

            // These items belong to the character page, so the weapon branch leaves them alone.
            foreach (GameObject obj in m_ObjectListItems)
            {
                Destroy(obj);
            }
            m_ObjectListItems.Clear();

            // The list is emptied here without calling Close or Destroy on its entries.
            uiCharaGachaList.Clear();
            UnloadAssetsGachaCharaImg();
        }
        else if (PageType == CurrentPageType.Weapon)
        {
            if (weaponGachaUIRoot != null)
            {
                weaponGachaUIRoot.Close();
                Destroy(weaponGachaUIRoot.gameObject);
                weaponGachaUIRoot = null;
            }

            // Releases the loaded weapon gacha images after their UI root is gone.
            UnloadAssetsGachaWeaponImg();
        }
    }

    public State CurrentState
    {
        get
        {
            return m_state;
        }
    }



    /// <summary>
    /// active is true while the player has bought no gold. The weapon info is checked first, and
    /// once it reports an event the character info is not read. While active is true, both
    /// isInEvent flags are written to 0, so isInEvent stays false. Example: totalBoughtGold 0 gives
    /// both flags 0, the first-charge icon is shown, and the activity icon is left as it is.
    /// Example: totalBoughtGold 500 with weapon flag 0 and character flag 1 gives isInEvent true,
    /// so the first-charge icon is hidden and the activity icon is shown.
    /// </summary>
    void Update()
    {
        var active = Singleton<GlobalDataManager>.I.m_Player.status.totalBoughtGold == 0;
        var isInEvent = false;
        if (!isInEvent && m_GachaWeaponInfo != null && m_GachaWeaponInfo.userGachaInfo != null)
        {
            if (active)
            {
                m_GachaWeaponInfo.userGachaInfo.isInEvent = 0;
            }
            isInEvent = m_GachaWeaponInfo.userGachaInfo.isInEvent == 1;
        }
        if (!isInEvent && m_GachaInfo != null && m_GachaInfo.userGachaInfo != null)
        {
            if (active)
            {
                m_GachaInfo.userGachaInfo.isInEvent = 0;
            }
            isInEvent = m_GachaInfo.userGachaInfo.isInEvent == 1;
        }
        // SetActive is called only when the wanted state differs from activeSelf, so nothing is
        // changed on frames where it already matches.
        if (m_FirstChargeIcon != null)
        {
            if (active && !m_FirstChargeIcon.activeSelf)
                m_FirstChargeIcon.SetActive(true);
            else if (!active && m_FirstChargeIcon.activeSelf)
                m_FirstChargeIcon.SetActive(false);
        }
        // While the player has bought no gold, this icon is left in whatever state it already has.
        if (m_ActivityChargeIcon != null && !active)
        {
            if (isInEvent && !m_ActivityChargeIcon.activeSelf)
                m_ActivityChargeIcon.SetActive(true);
            else if (!isInEvent && m_ActivityChargeIcon.activeSelf)
                m_ActivityChargeIcon.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the global shader color, the light direction and the top button position before any
    /// loading starts. The effect preload coroutine starts only when both IsHD and
    /// OpenEffectPackage return true. onComplete is not called here; LoadResources calls it after
    /// the backgrounds and gacha info are ready.
    /// </summary>
    public override void Open(Action<bool> onComplete)
    {
        Shader.SetGlobalColor("_BackGroundMulColor", Color.white);
        List<string> paths = new List<string>();

        paths.Add(m_pathGachaBG);
        paths.Add(m_pathGachaWeaponBG);

        // Written to the shared GraphicsManager instance, so the value persists beyond this screen
        // unless something else changes it.
        Singleton<GraphicsManager>.I.lightDirection = new Vector4(-0.5f, -0.1f, -1f, 0f);

        topButtonRoot.transform.localPosition = new Vector3(0f, 378f, 0f);

        // ガチャ画面変更
        ChangeCNGachaUI();

        if (GAME_GLOBAL.IsHD() && GAME_GLOBAL.OpenEffectPackage())
        {
            StartCoroutine(PreLoadEffectForSD());
        }

        // The two background paths added above are what LoadResources later looks up in
        // assets.results.
        LoadResources(paths, onComplete);
    }

    /// <summary>
    /// On a failed load with Yes, the whole request is sent again with the same paths and callback.
    /// With No, onComplete is never called.
    /// </summary>
    void LoadResources(List<string> paths, Action<bool> onComplete = null)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, delegate (AssetsModel assets)
        {
            if (assets.Error != Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        LoadResources(paths, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });

                return;
            }

            m_ObjGachaBG = Instantiate(assets.results[m_pathGachaBG].asset) as GameObject;
            m_AnimGachaBG = m_ObjGachaBG.GetComponentInChildren<Animation>();

            m_ObjGachaWeaponBG = Instantiate(assets.results[m_pathGachaWeaponBG].asset) as GameObject;

            // The environment flags work only once: each is cleared before it is acted on, so
            // opening the screen again falls back to the character page.
            if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha)
            {
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeaponGacha = false;
                // The weapon page opens only after its info, models and images are loaded, and
                // onComplete(true) follows it.
                RequestGachaWeaponInfo(() =>
                {
                    OpenGachaWeaponTopPage();
                    onComplete(true);
                });
            }
            else
            {
                RequestGachaInfo(() =>
                {
                    OpenCharaGachaPage();
                    // A pending item purchase takes priority. If both flags are set, the crystal
                    // flag stays set and is handled on a later open.
                    if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseItem)
                    {
                        Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseItem = false;
                        OpenItemShop();
                    }
                    else if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseCrystal)
                    {
                        Singleton<GlobalDataManager>.I.m_Environment.autoOpenPurchaseCrystal = false;
                        OpenPurchaseUI();
                    }
                    onComplete(true);
                });
            }
        }, true);
    }

    /// <summary>
    /// Clears the panel scroll to a zero offset first, then clamps the scroll view inside its
    /// bounds and resets its position.
    /// </summary>
    private void ResetScrollView()
    {
        Util.ClearPanelScroll(m_PanelGacha, Vector3.zero);

        UIScrollView scrlView = m_PanelGacha.GetComponent<UIScrollView>();
        scrlView.RestrictWithinBounds(true);
        scrlView.ResetPosition();
    }

    void SetupEventBanner()
    {
    }

    /// <summary>
    /// FrontalCollider is raised before sending, which blocks input while the request is in flight.
    /// ERR_CRYSTAL_USED_ERR is handled exactly like success. The error paths below lower the
    /// collider, except a Yes retry, which keeps it raised for the repeated request.
    /// </summary>
    private void RequestExeGacha(GachaExeSendParam sendParam, Action<bool> onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request(GachaExeModel.URL, sendParam, delegate (GachaExeModel ret)
        {
            switch (ret.Error)
            {
                case Error.None:
                case Error.ERR_CRYSTAL_USED_ERR:
                    {
                        m_GachaResult = ret.result;

                        Singleton<GlobalDataManager>.I.m_Player.status.crystal = m_GachaResult.crystal;
                        Singleton<GlobalDataManager>.I.m_Player.status.presentNum = m_GachaResult.presentNum;

                        Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(m_GachaResult.userCards);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(m_GachaResult.userWeapons);
                        Singleton<GlobalDataManager>.I.m_Player.retinues.AddRange(m_GachaResult.userRetinues);
                        // The new units are appended to every deck, not to a single one.
                        foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
                        {
                            deck.units.AddRange(m_GachaResult.units);
                        }
                        // extraType is cast to the present icon type. Only Gold and Soul overwrite
                        // the matching currency with currentNum; any other type leaves the
                        // currencies unchanged.
                        switch ((UI_PresentIcon.IconInfo.Type)m_GachaResult.extraType)
                        {
                            case UI_PresentIcon.IconInfo.Type.Gold:
                                Singleton<GlobalDataManager>.I.m_Player.status.gold = m_GachaResult.currentNum;
                                break;
                            case UI_PresentIcon.IconInfo.Type.Soul:
                                Singleton<GlobalDataManager>.I.m_Player.status.soul = m_GachaResult.currentNum;
                                break;
                        }
                        Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        // Removing the cached load time for TownModel.path makes that data load
                        // again on next access.
                        if (m_GachaResult.units.Count > 0)
                        {
                            //ガチャの結果、称号が送られてきたことで、所持称号が変わったのでリロードさせる
                            Singleton<GlobalDataManager>.I.urlLastLoadedDatetime.Remove(TownModel.path);
                        }

						// 4星以上を引いたら天井カウントを0にする
                        if(m_GachaResult.userCards.Count > 0 
                           && m_GachaResult.userCards[0].rar >= 4) {
                            CurrentGachaMaster.timesTo4Stars = 0;
                        }
                        // ガチャを回した回数を引く下限値が0を下回らないようにする
                        CurrentGachaMaster.timesTo4Stars = Mathf.Max(0, CurrentGachaMaster.timesTo4Stars - CurrentGachaMaster.num);
                        
                        onComplete(true);
                        break;
                    }
                // Yes opens UI_Purchase under the system GUI camera. When it closes, bought or
                // not, it is destroyed, input is released and onComplete(false) is called, so the
                // draw is not retried automatically. No releases input and also reports false.
                case Error.ERR_CRYSTAL_NOT_ENOUGH:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY), delegate (Dialog.Result s)
                    {
                        if (s == Dialog.Result.Yes)
                        {
                            var ui_purchase = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                            ui_purchase.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                            ui_purchase.transform.localScale = Vector3.one;
                            ui_purchase.transform.localPosition = Vector3.zero;
                            var purchase = ui_purchase.GetComponent<UI_Purchase>();

                            purchase.m_OnClose = delegate (bool bPurchased)
                            {
                                Destroy(purchase.gameObject);
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                onComplete(false);
                            };
                        }
                        else {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            onComplete(false);
                        }
                    }, false);
                    break;
                // After OK the Gacha scene is loaded again, and onComplete is never called on this
                // path.
                case App.Network.Error.ERR_GACHA_EXE_OUT_OF_DATE:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, delegate (Dialog.Result sel)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Gacha);
                    });
                    break;
                // Yes resends the identical sendParam with the same callback. No lowers the
                // collider and leaves for the Fatal scene.
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestExeGacha(sendParam, onComplete);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;

            }
        });
    }

    /// <summary>
    /// The wrapper oncomplete calls the caller's callback first, then lowers FrontalCollider and
    /// runs Util.GCCollect. The wrapper runs only after the models and all weapon gacha images have
    /// loaded.
    /// </summary>
    private void RequestGachaWeaponInfo(Action onComplete)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
        Singleton<NetworkManager>.I.Request(GachaWeaponInfoModel.URL, delegate (GachaWeaponInfoModel ret)
        {
            Action oncomplete = delegate
            {
                onComplete();
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                Util.GCCollect();
            };

            switch (ret.Error)
            {
                case Error.None:
                    //とりあえず最後に保存されてたガチャIDの情報だけ、モデル保存して残しておく
                    m_GachaWeaponInfo = ret.result;

                    // The saved id is replaced when it is lower than shopEvent, or when shopEvent
                    // is 0. Example: saved 3 and shopEvent 5 gives 5. Saved 5 and shopEvent 0
                    // gives 0. Saved 7 and shopEvent 5 stays 7.
                    int EventId = Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent;
                    if (Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestGachaEventId < EventId
                        || Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent == 0)
                    {
                        Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.getLatestGachaEventId = Singleton<GlobalDataManager>.I.m_Player.status.eventRemind.shopEvent;
                    }

                    List<string> loadPaths = new List<string>();
                    // Builds a list of model paths with no duplicates across every gacha master. A
                    // path already present is skipped, together with its second-model check,
                    // because that check already ran when the path was first added.
                    foreach (var gachaMaster in m_GachaWeaponInfo.gachaMasterList)
                    {
                        foreach (var weaponAd in gachaMaster.weaponAds)
                        {
                            var path = WeaponModel.GetModelPath(weaponAd.wId);
                            if (loadPaths.Contains(path))
                                continue;

                            loadPaths.Add(path);
                            // DoubleSword weapons also need their second model, which is requested
                            // through GetModelPath with true.
                            if (weaponAd.type == Refer.WeaponType.DoubleSword)
                            {
                                var secondPath = WeaponModel.GetModelPath(weaponAd.wId, true);
                                if (!loadPaths.Contains(secondPath))
                                {
                                    loadPaths.Add(secondPath);
                                }
                            }
                        }
                    }
                    // Steps run in order: the models load first, then LoadAllGachaWeaponImg, then
                    // the wrapper that releases input.
                    LoadWeapons(loadPaths, () =>
                    {
                        LoadAllGachaWeaponImg(m_GachaWeaponInfo, oncomplete);
                    });
                    break;
                default:
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, delegate (Dialog.Result sel)
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            // The retry receives the wrapper, not the caller's raw callback.
                            RequestGachaWeaponInfo(oncomplete);
                        }
                        else
                        {
                            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    break;
            }

        });
    }

    /// <summary>
    /// The loaded assets are not stored here; the callback only signals that the models are ready.
    /// Unlike the background loaders, this one checks onComplete for null before calling it.
    /// </summary>
    private void LoadWeapons(List<string> loadweaponPaths, Action onComplete = null)
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(loadweaponPaths, this, delegate (AssetsModel assets)
        {
            if (assets.Error != Error.None)
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, delegate (Dialog.Result sel)
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        LoadWeapons(loadweaponPaths, onComplete);
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });

                return;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }, true);
    }

    List<string> m_PathCharaEffect;
    AssetsModel m_assets;

    GachaWeaponInfoModel.Param.Info lastWeaponGachaInfo;

    List<string> m_PathEffect;
    bool m_bInPlayGachaWeaponMultiEffect;
    int m_IndexLogoList;
    int m_IndexWeaponModel;
    List<string> m_PathFragmentEffect;
}
