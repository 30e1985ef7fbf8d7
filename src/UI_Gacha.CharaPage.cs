/*
 * Builds the scrollable character gacha page from m_GachaInfo and handles the purchase flow that
 * starts from it. Each open destroys the objects spawned by the previous open, then lays out event
 * banners, crystal entries and a terms block from the top down, moving a running y cursor. The
 * crystal buttons, EXE_GACHA banners and the god gacha buttons all call RequestCharaGacha. That
 * method checks the crystal balance, shows a purchase or confirmation dialog, sends the request,
 * and on success opens the single or multi effect page based on the master's num. STORY banners
 * rebuild the page through OpenCharaGachaPage again, so the build must stay safe to repeat.
 */
using UnityEngine;
using System;

public partial class UI_Gacha : UIController
{
    /// <summary>
    /// ガチャのキャラ情報を表示する.
    /// </summary>
    private void OpenCharaGachaPage()
    {
        m_state = State.None;
        PageType = CurrentPageType.Chara;
        m_PanelGacha.baseClipRegion = new Vector4(0.0f, -15.0f, 960.0f, 810.0f);
        Singleton<OutGameManager>.I.Menu.OpenTopMenu();
        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        Singleton<SoundManager>.I.Play(SoundManager.BGM.Gacha, true);
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        m_PageTop.SetActive(true);
        m_PageActing.SetActive(false);
        m_ObjGachaBG.SetActive(true);
        m_AnimGachaBG.Play("loop");
        m_ObjGachaWeaponBG.SetActive(false);  // 武器ガチャから戻ってきた場合に、CommonBGを上書きしてしまうため.

        // When the player's god gacha flag is anything other than ENABLE, the weapon button's
        // label is moved to a local x of 30.
        if (GachaInfoModel.GOD_GACHA_ENABLE.ENABLE != Singleton<GlobalDataManager>.I.m_Player.status.GodGachaEnable)
        {
            Vector3 vVectGachaWeaponText = m_ButtonGachaWeapon.gameObject.transform.FindChild("Label").localPosition;
            vVectGachaWeaponText.x = 30.0f;
            m_ButtonGachaWeapon.gameObject.transform.FindChild("Label").localPosition = vVectGachaWeaponText;
        }

        // The chara tab button is hidden and only the weapon tab button is offered, because this
        // is the chara page.
        m_ButtonGachaChara.gameObject.SetActive(false);
        m_ButtonGachaWeapon.gameObject.SetActive(true);

        if (null != m_GachaTop)
        {
            m_GachaTop.m_ButtonGachaFragment.gameObject.SetActive(true);
        }

        // Objects spawned by a previous open are destroyed and both lists are cleared, so
        // reopening the page, for example after a story talk, does not stack duplicates.
        // uiCharaGachaList only holds references to components on objects already destroyed here.
        foreach (var item in m_ObjectListItems)
        {
            Destroy(item);
        }

        m_ObjectListItems.Clear();
        uiCharaGachaList.Clear();

        // _y is the layout cursor. It starts at 0 and goes negative as each placed item subtracts
        // its height.
        float _y = 0.0f;

        // ガチャのイベントのバナーを表示する処理.
        Func<GachaMaster, float> setupBanner = (gachaMaster) =>
        {
            // retSize stays 0 when the banner image asset is not loaded, so that banner takes no
            // vertical space and the next item is placed at the same y.
            float retSize = 0.0f;
            // The banner is placed at the current _y, which the closure captures. The lambda never
            // moves _y itself; callers subtract the height it returns.
            GameObject obj = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaEventBanner")) as GameObject;
            m_ObjectListItems.Add(obj);
            obj.transform.parent = m_PanelGacha.transform;
            obj.transform.localPosition = new Vector3(0.0f, _y, 0.0f);
            obj.transform.localScale = Vector3.one;
            UI_GachaEventBanner item = obj.GetComponent<UI_GachaEventBanner>();
            // LinkUrl starts as linkUrl, and the NEWS case replaces it with NewsLinkUrl before the
            // button reads it.
            item.charaBannerInfo.LinkType = gachaMaster.LinkType;
            item.charaBannerInfo.LinkUrl = gachaMaster.linkUrl;
            item.charaBannerInfo.master = gachaMaster;

            // キャラバナーの画像セットアップ.
            if (null != m_AssetsGachaCharaImg && m_AssetsGachaCharaImg.results.ContainsKey(gachaMaster.PathBannerImg))
            {
                AssetModel imgModel = m_AssetsGachaCharaImg.results[gachaMaster.PathBannerImg];
                item.Setup(imgModel);
                retSize = item.Height;
            }

            // The link type picks the click action. Any unlisted type gets its hit area disabled,
            // so the banner cannot be clicked.
            switch (item.charaBannerInfo.LinkType)
            {
                case GachaMaster.LINK_TYPE.NEWS:
                    item.charaBannerInfo.LinkUrl = gachaMaster.NewsLinkUrl;
                    item.m_OnButton = (b) =>
                    {
                        Singleton<NotificationManager>.I.Open(b.charaBannerInfo.LinkUrl, null);
                    };
                    break;
                case GachaMaster.LINK_TYPE.EXE_GACHA:
                    item.m_OnButton = (b) =>
                    {
                        // The master is checked for null before use, because RequestCharaGacha
                        // reads its crystalNum straight away.
                        if (null != b &&
                            null != b.charaBannerInfo &&
                            null != b.charaBannerInfo.master) {
                            RequestCharaGacha(b.charaBannerInfo.master);
                        }
                    };
                    break;
                case GachaMaster.LINK_TYPE.STORY:
                    item.m_OnButton = (b) =>
                    {
                        if (null != b.charaBannerInfo)
                        {
                            string data = b.charaBannerInfo.LinkUrl;
                            // The top page and background are hidden while the talk plays. The
                            // completion callback rebuilds the whole page rather than only
                            // re-showing these objects.
                            m_PageTop.SetActive(false);
                            m_ObjGachaBG.SetActive(false);
                            Singleton<UIManager>.I.CommonUI.OpenTalk(data, this.gameObject, () =>
                            {
                                OpenCharaGachaPage();
                            });
                        }
                    };
                    break;
                default:
                    item.SetEnableHit(false);
                    break;
            }

            // Banners start inactive and are activated together with every other list item once
            // the layout is finished.
            obj.SetActive(false);

            return retSize;
        };

        // イベントバナーを表示する処理.
        foreach (var gachaMaster in m_GachaInfo.gachaMasterList)
        {
            // Only LimitedGacha banners that have an image go in this first pass, so they sit
            // above every gacha entry. For example, banners 200 and 150 high leave _y at -350.
            if (string.IsNullOrEmpty(gachaMaster.bannerImg) || gachaMaster.AdPlacementType != GachaMaster.AD_PLACEMENT_TYPE.LimitedGacha) { continue; }

            _y -= setupBanner(gachaMaster);
        }

        //ガチャボタンを表示する処理.
        GachaMaster god_item = m_GachaInfo.gachaMasterList.FindLast(o => o.Id == GachaMaster.GACHA_INDEX.JUWEL_GOD);
        float _y2 = 0.0f;
        // Voice is on only for the first master that survives the JUWEL_GOD skip, because the flag
        // is cleared at the end of every iteration.
        bool isPlayVoice = true;
        int count = m_GachaInfo.gachaMasterList.Count;
        foreach (var gachaMaster in m_GachaInfo.gachaMasterList)
        {
            if (gachaMaster.Id == GachaMaster.GACHA_INDEX.JUWEL_GOD) { continue; }	// 女神ガチャは女神ガチャボタンで項目を増やすため、ガチャボタンでは表示しない.

            // ImmediatelyAbove banners are placed just before their own master's entry, pushing
            // that entry down by the banner's height.
            if (!string.IsNullOrEmpty(gachaMaster.bannerImg) && gachaMaster.AdPlacementType == GachaMaster.AD_PLACEMENT_TYPE.ImmediatelyAbove)
            {
                _y -= setupBanner(gachaMaster);
            }

            // The index is taken from the full list, JUWEL_GOD entries included. If the list ends
            // with a JUWEL_GOD master, no shown entry is marked as the end.
            int idx = m_GachaInfo.gachaMasterList.IndexOf(gachaMaster);
            bool isEndGachaCharaCrystal = ((count - 1) == idx);

            switch (gachaMaster.Id)
            {
                // 各ガチャクリスタル絵.
                default:
                    // The default branch handles every id except TUTORIAL, even though it is
                    // written first.
                    GameObject objGachaCharaCrystal = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
                    UI_GachaCharaCrystal itemCharaItem = objGachaCharaCrystal.GetComponent<UI_GachaCharaCrystal>();
                    m_ObjectListItems.Add(objGachaCharaCrystal);
                    objGachaCharaCrystal.transform.parent = m_PanelGacha.transform;
                    objGachaCharaCrystal.transform.localScale = Vector3.one;
                    objGachaCharaCrystal.transform.localPosition = new Vector3(0.0f, _y, 0.0f);
                    itemCharaItem.Setup(gachaMaster);
                    // The entry is positioned again after Setup, because its Height is only read
                    // after Setup. A multi-draw entry (num > 1) goes back up by Height + 30, into
                    // the slot of the single entry before it. For example, a single at 0 with
                    // height 100 moves _y to -130, and the next ten-draw entry lands at -130 + 100
                    // + 30 = 0.
                    objGachaCharaCrystal.transform.localPosition = new Vector3(0.0f, gachaMaster.num <= 1 ? _y : _y + itemCharaItem.Height + 30.0f, 0.0f);

                    // ボタン絵.
                    if (!string.IsNullOrEmpty(gachaMaster.buttonImg))
                    {
                        string buttonImg = gachaMaster.PathButtonImg;
                        if (null != m_AssetsGachaCharaImg && m_AssetsGachaCharaImg.results.ContainsKey(buttonImg))
                        {
                            AssetModel buttonImgModel = m_AssetsGachaCharaImg.results[buttonImg];
                            itemCharaItem.SetupButtonTexture(buttonImgModel);
                        }
                    }

                    // The pressed entry is stored in uiCharaGacha before the request starts.
                    itemCharaItem.m_OnButton = (item) =>
                    {
                        uiCharaGacha = item;
                        RequestCharaGacha(item.m_GachaMaster);
                    };

                    itemCharaItem.SetupGachaButton();
                    uiCharaGachaList.Add(itemCharaItem);
                    itemCharaItem.SetupSpriteBottom(isEndGachaCharaCrystal);

                    itemCharaItem.IsPlayVoice = isPlayVoice;

                    // 高さ設定.
                    if (1 == gachaMaster.num)  // 1回ガチャの広さに統一.
                    {
                        _y2 = _y;
                        _y -= itemCharaItem.Height;
                        _y -= 30.0f;
                    }

                    // The entry stays inactive until the whole list is built.
                    objGachaCharaCrystal.SetActive(false);

                    break;

                // チュートリアル用ガチャ.
                case GachaMaster.GACHA_INDEX.TUTORIAL:
                    GameObject objTutorialGacha = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaCharaCrystal")) as GameObject;
                    UI_GachaCharaCrystal itemTutorialItem = objTutorialGacha.GetComponent<UI_GachaCharaCrystal>();
                    m_ObjectListItems.Add(objTutorialGacha);
                    objTutorialGacha.transform.parent = m_PanelGacha.transform;
                    objTutorialGacha.transform.localScale = Vector3.one;
                    objTutorialGacha.transform.localPosition = new Vector3(0.0f, _y, 0.0f);
                    // The tutorial entry gets its master assigned directly instead of through
                    // Setup, and it is never repositioned by num.
                    itemTutorialItem.m_GachaMaster = gachaMaster;

                    // ボタン絵.
                    if (!string.IsNullOrEmpty(gachaMaster.buttonImg))
                    {
                        string buttonImg = gachaMaster.PathButtonImg;
                        if (null != m_AssetsGachaCharaImg && m_AssetsGachaCharaImg.results.ContainsKey(buttonImg))
                        {
                            AssetModel buttonImgModel = m_AssetsGachaCharaImg.results[buttonImg];
                            itemTutorialItem.SetupButtonTexture(buttonImgModel);
                        }
                    }

                    // チュートリアルガチャのボタンイベント.
                    itemTutorialItem.m_OnButton = (item) =>
                    {
                        uiCharaGacha = item;
                        RequestCharaGacha(item.m_GachaMaster);
                    };

                    itemTutorialItem.SetupGachaButton();
                    uiCharaGachaList.Add(itemTutorialItem);

                    // The tutorial entry is marked as free. RequestCharaGacha still decides
                    // whether to confirm based on crystalNum.
                    itemTutorialItem.SetFreeGacha(true);
                    itemTutorialItem.SetupSpriteBottom(isEndGachaCharaCrystal);
                    itemTutorialItem.IsPlayVoice = isPlayVoice;

                    if (1 == gachaMaster.num)  // 1回ガチャの広さに統一.
                    {
                        _y2 = _y;
                        _y -= itemTutorialItem.Height;
                        _y -= 30.0f;
                    }

                    objTutorialGacha.SetActive(false);
                    break;
            }


            // Clearing the flag here, after the switch, means only the first processed master has
            // voice turned on.
            isPlayVoice = false;
        }

        foreach (var uiGacha in uiCharaGachaList)
        {
            // Every crystal entry gets the same god button state. Its callback passes on whichever
            // master the button supplies.
            uiGacha.SetupGodGachaButton(null != god_item, god_item, (gm) => RequestCharaGacha(gm));
        }

        // Terms are added only when at least one banner or entry was spawned. Otherwise the
        // not-found label is shown instead.
        if (0 < m_ObjectListItems.Count)
        {
            // All items are activated at once here. The terms objects created below are not
            // included in this call.
            m_ObjectListItems.ForEach(x => x.SetActive(true));

            // 注意用地.
            GameObject objTermsRune = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsRune")) as GameObject;
            m_ObjectListItems.Add(objTermsRune);
            objTermsRune.transform.parent = m_PanelGacha.transform;
            objTermsRune.transform.localScale = Vector3.one;
            // The terms block sits at the cursor, directly below the last entry that advanced _y.
            objTermsRune.transform.localPosition = new Vector3(0.0f, _y, 0.0f);
            if (!string.IsNullOrEmpty(m_GachaInfo.termsRune))
            {
                UI_GachaTermsRune item = objTermsRune.GetComponent<UI_GachaTermsRune>();
                if (null != item)
                {
                    item.SetTerms(m_GachaInfo.termsRune);
                }
            }
            // _y moves down by the terms block's height plus a 30 gap, so the link object sits
            // underneath it.
            _y -= objTermsRune.GetComponent<UI_GachaTermsRune>().Height;   // 更新.
            _y -= 30.0f;

            // ガチャ遷移.
            GameObject objTermsLink = Instantiate(Resources.Load("UI/Prefabs/Gacha/UI_GachaTermsLink")) as GameObject;
            m_ObjectListItems.Add(objTermsLink);
            objTermsLink.transform.parent = m_PanelGacha.transform;
            objTermsLink.transform.localScale = Vector3.one;
            objTermsLink.transform.localPosition = new Vector3(0.0f, _y, 0.0f);

            m_LabelNotFound.gameObject.SetActive(false);
            // The link object is placed but left inactive, and nothing in this method activates
            // it.
            objTermsLink.SetActive(false);
        }
        else
        {
            m_LabelNotFound.gameObject.SetActive(true);
        }

        // These calls run only after all list items are placed, after the tutorial step runs last.
        ResetScrollView();
        SetupEventBanner();

        TutorialGachaCharaTop();

    }


    /// <summary>
    /// ガチャ実行.
    /// </summary>
    private void RequestCharaGacha(GachaMaster gachaMaster, Action<bool> onComplete = null)
    {
        // When the balance is too low, Yes opens the purchase UI under the system GUI camera.
        // Closing that UI reports false, and the gacha is not retried. No also reports false.
        if (gachaMaster.crystalNum > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
        {
            // ダイアログ表示.
            Singleton<UIManager>.I.CommonUI.OpenDialog
                (
                Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                (s) =>
                {
                    if (s == Dialog.Result.Yes)
                    {
                        // クリスタル購入.
                        var obj = Instantiate(Resources.Load("UI/Prefabs/UI_Purchase")) as GameObject;
                        obj.transform.parent = Singleton<UIManager>.I.SystemGUICamera.transform;
                        obj.transform.localScale = Vector3.one;
                        obj.transform.localPosition = Vector3.zero;

                        UI_Purchase purchase = obj.GetComponent<UI_Purchase>();
                        purchase.m_OnClose = (b) =>
                        {
                            // The purchase object destroys itself from its own close callback.
                            Destroy(purchase.gameObject);
                            if (null != onComplete) onComplete(false);
                        };
                    }
                    else
                    {
                        if (null != onComplete) onComplete(false);
                    }
                }
                );

            return;
        }

        // ガチャ実行.
        GachaExeSendParam sendParam = new GachaExeSendParam();
        sendParam.id = gachaMaster.id;
        // The current crystal balance is sent along with the gacha id.
        sendParam.nowCrystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;
        // CurrentGachaMaster must be set before the request, because the result callbacks read it
        // to choose the effect page.
        CurrentGachaMaster = gachaMaster;

        // 無料のガチャはダイアログを表示しない.
        if (0 >= gachaMaster.crystalNum)
        {
            RequestExeGacha(sendParam, (ret) => 
            {
                if (ret)
                {
                    // A num of 1 opens the single effect page. A num of 11, or any other value
                    // such as 10, opens the multi effect page.
                    switch (CurrentGachaMaster.num)
                    {
                        case 1: OpenGachaEffectPage(); break;
                        case 11: OpenGachaMultiEffectPage(); break;
                        default: OpenGachaMultiEffectPage(); break;
                    }
                    if (null != onComplete) onComplete(true);
                }
                else
                {
                    if (null != onComplete) onComplete(false);
                }
            });
            return;
        }

        String tmpString = String.Empty;
        // The JUWEL_GOD message takes three format arguments (cost, extraNum, balance); all other
        // ids take cost and balance.
        switch (gachaMaster.Id)
        {
            case global::GachaMaster.GACHA_INDEX.JUWEL_GOD:
            {
                tmpString = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIPCARDGACHA_CONFIRM), gachaMaster.crystalNum, gachaMaster.extraNum, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
            }
            break;
            default:
            {
                tmpString = String.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.GACHA_CONFIRM), gachaMaster.crystalNum, Singleton<GlobalDataManager>.I.m_Player.status.crystal);
            }
            break;
        }

        // ダイアログ表示.
        Singleton<UIManager>.I.CommonUI.OpenDialog
        (
            Dialog.Type.YesNo,
            tmpString,
            delegate(Dialog.Result sel)
            {
                // Only Yes sends the request. Any other result reports false through onComplete.
                if (sel == Dialog.Result.Yes)
                {
                    RequestExeGacha(sendParam, (ret) => {
                        if (ret)
                        {
                            switch (CurrentGachaMaster.num)
                            {
                                case 1: OpenGachaEffectPage(); break;
                                case 11: OpenGachaMultiEffectPage(); break;
                                default: OpenGachaMultiEffectPage(); break;
                            }
                             if (null != onComplete) onComplete(true);
                        }
                        else
                        {
                            if (null != onComplete) onComplete(false);
                        }
                    });
                }
                else
                {
                    if (null != onComplete) onComplete(false);
                }
            }
        );
    }

    /// <summary>
    /// 演出を開始する.
    /// </summary>
    private void OpenGachaEffectPage()
    {
        // The coroutine is started by name, so the name is resolved only at runtime and renaming
        // OpenGachaEffectPage_Impl is not caught at compile time.
        StartCoroutine("OpenGachaEffectPage_Impl");
    }
}
