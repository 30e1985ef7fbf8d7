/*
 * Displays one opponent row in a PVP challenge list (level labels, deck face icons, a VIP badge
 * and a two-state layout) and turns a tap on the row into entering the battle start screen, an
 * information dialog, or an offer to buy another attempt. showFaceIcon builds or reuses pooled
 * face icons: the order_id 0 unit sits on the row itself and the others go onto the deck anchors
 * in turn. OnClick reads the shared challenge counters on PVP_Select.change_list.
 * RequestBuyFightAndPoint writes the server reply back into those counters and then calls OnClick
 * again, so a successful purchase flows into the same decision. enterShowStart copies this row's
 * name, skill texts and deck into static and global state before switching screens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
                                
public class Challenge_List_Item : FeatureBase
{
    public UILabel Ranking;
    public UISprite m_RankingIcon;

    public GameObject one;
    public GameObject two;
    public UILabel name;
    public UILabel one_fightvalue;
    public UILabel one_title;
    public List<GameObject> fakeDeck;
    public List<UILabel> LVlist;
    public List<GameObject> m_AnchorDecks;
    public GameObject majorCharacterStar;
    public UISprite m_bgSprite;
    /// <summary>
    /// Number of real deck members. setLv fills only the first deckPersonNum labels, and ChangState
    /// treats slots from this index up to 3 as empty.
    /// </summary>
    public int deckPersonNum;

    /// <summary>
    /// Opponent data whose GetDeck result enterShowStart hands to the battle; when null, entering
    /// shows an error dialog instead.
    /// </summary>
    public PVPModel.PVPItem.Target itemPvpDeck = null;

    public string skillNameTxt;
    public string skillExplainTxt;

    /// <summary>
    /// Pool of face icons created by showFaceIcon, indexed by deck position. It only grows, and
    /// while it is empty OnClick does nothing.
    /// </summary>
    private List<UI_FaceIcon_CN> m_CacheFaceIconList = new List<UI_FaceIcon_CN>();

    void Start()
    {


    }

    private UI_VipLogo m_VipLogo;
    /// <summary>
    /// Creates the badge on the first call only, parented to this row at a third of its scale, then
    /// reopens it with the given level on every call.
    /// </summary>
    public void setVipLogo(int lv)
    {
        if (m_VipLogo == null)
        {
            m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", transform);
            m_VipLogo.SetDepth(25);
            m_VipLogo.transform.localScale = new Vector3(0.33f, 0.33f, 1f);
            m_VipLogo.transform.localPosition = new Vector3(-330, 42, 0);
        }
        m_VipLogo.Open(lv, false, false, "WCAT_UI", false);
    }


    /// <summary>
    /// Hides every pooled icon, then for each deck entry reuses the icon at the same index or
    /// instantiates a new one from the prefab. A new main unit goes on the row at 1.1 scale; other
    /// new units go onto m_AnchorDecks in order at 0.6 scale. deckNo also advances for reused icons
    /// not parented to the row, so anchor assignment stays in step when the pool grows across
    /// calls. Each icon stays hidden until display's callback activates it.
    /// </summary>
    public void showFaceIcon(List<PVPModel.PVPItem.Target.Opp_Pvp_Deck> deck, List<CardModel.Param> cards)
    {
        Vector3 DepthVec3 = new Vector3(-278.79f, 12.6f, 0);
        Vector3 aquaVec3 = new Vector3(0, -17, 0);

        foreach (UI_FaceIcon_CN facIcon in m_CacheFaceIconList)
        {
            facIcon.gameObject.SetActive(false);
        }

        int deckNo = 0;
        for (int i = 0; i < deck.Count; i++)
        {
            PVPModel.PVPItem.Target.Opp_Pvp_Deck unit = deck[i];
            var isMain = unit.order_id == 0;

            UI_FaceIcon_CN faceIcon = null;
            GameObject faceIconGObj = null;
            if (i >= m_CacheFaceIconList.Count)
            {
                UnityEngine.Object obj = Resources.Load("UI/Prefabs/UI_FaceIcon_CN");
                faceIconGObj = Instantiate(obj) as GameObject;
                faceIcon = faceIconGObj.GetComponent<UI_FaceIcon_CN>();

                if (isMain)
                {
                    faceIconGObj.transform.parent = transform;
                    faceIconGObj.transform.localScale = Vector3.one * 1.1f;
                    faceIconGObj.transform.localPosition = DepthVec3;
                }
                else
                {
                    faceIconGObj.transform.parent = m_AnchorDecks[deckNo].transform;
                    faceIconGObj.transform.localScale = Vector3.one * 0.6f;
                    faceIconGObj.transform.localPosition = aquaVec3;
                    deckNo++;
                }

                m_CacheFaceIconList.Add(faceIcon);

                // Raises the new icon's widget depths to one above the RankingLabel child so it
                // draws over the ranking text; that child must exist under this row.
                NGUITools.AdjustDepth(faceIconGObj, transform.Find("RankingLabel").GetComponent<UILabel>().depth + 1);
            }
            else
            {
                faceIcon = m_CacheFaceIconList[i];
                faceIconGObj = faceIcon.gameObject;
                if (faceIconGObj.transform.parent != transform)
                {
                    deckNo++;
                }
            }

            faceIconGObj.SetActive(false);
            // List.Find returns null when no card matches the unit's card_id, and that null is
            // passed to display unchanged.
            CardModel.Param card = cards.Find((cardItem) => cardItem.ucId == unit.card_id);
            faceIcon.display(card, isMain, () =>
            {
                faceIconGObj.SetActive(true);  
            });
        }
    }

    /// <summary>
    /// LvArry must hold at least deckPersonNum entries, and LVlist must be at least that long.
    /// </summary>
    public void setLv(int[] LvArry)
    {
        for (int cntI = 0; cntI < deckPersonNum; cntI++)
        {
            LVlist[cntI].text = LvArry[cntI].ToString();
        }
    }

    /// <summary>
    /// With false, shows the one layout with all level slots visible and fake faces hidden. With
    /// true, shows two, and for each empty slot from deckPersonNum to 3 it hides the level label's
    /// parent and shows fakeDeck[slot - 1]. Slot 0 has no fake face, so with deckPersonNum 2 the
    /// loop touches slots 2 and 3 and fakeDeck entries 1 and 2.
    /// </summary>
    public void ChangState(bool state)
    {
        if (!state)
        {
			one.SetActive(true);
			two.SetActive(false);
			m_bgSprite.spriteName = "pvp_pl_nquest1";
            //  好像是打开自己deck上头像的时候显示假脸用 这里关掉
            for (int cntI = deckPersonNum; cntI < 4; cntI++)
            {
                LVlist[cntI].parent.gameObject.SetActive(true);
                if (cntI > 0)
                {
                    fakeDeck[cntI - 1].SetActive(false);
                }
            }
        }
        else
        {
			one.SetActive(false);
			two.SetActive (true);
			//  上面是是打开自己deck的ui 这里显示假脸
			for (int cntI = deckPersonNum; cntI < 4; cntI++)
            {
                LVlist[cntI].parent.gameObject.SetActive(false);
                if (cntI > 0)
                {
                    fakeDeck[cntI - 1].SetActive(true);
                }
            }
			m_bgSprite.spriteName = "pvp_pl_nquest2";
		}
    }


    /// <summary>
    /// Stacks rows downward by the CurrentItem index in ht, 150 units per item, so item 3 sits at y
    /// = -450. ht must hold CurrentItem as a boxed int or the cast throws.
    /// </summary>
    public override void AppendFeature(Transform parent, Hashtable ht)
    {
        base.transform.parent = parent;
        base.transform.localPosition = new Vector3(0, (int)ht["CurrentItem"] * -150.0f, 0);
    }

    /// <summary>
    /// With no recover time and no challenges left, only an OK dialog appears. With challenges
    /// left, it enters directly if the countdown is done or a fight was already bought, and
    /// otherwise offers to buy a fight. With no challenges but recover time left, it offers to buy
    /// a recovery. Either purchase re-enters OnClick on success.
    /// </summary>
    void OnClick()
    {
        // An empty pool means showFaceIcon has not filled this row yet, so the tap is ignored.
        if (m_CacheFaceIconList.Count == 0)
        {
            return;
        }

        if (PVP_Select.change_list.selfPVPInfo.result.pvp_user_status.pvp_rest_recover_challenge_time <= 0 && PVP_Select.change_list.challenge_Time <= 0)
        {
            string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOVERFIGHTTIME2), 0);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, msg, (ret) =>
            {
            });
        }
        else
        {
            if (PVP_Select.change_list.challenge_Time > 0)
            {
                //  扣除CD pvp_buy_fight == 1 已经代买过，两个之中如果已经得到了结果，不需要再购买
                if (PVP_Select.change_list.countTimeIsOk || PVP_Select.change_list.pvp_buy_fight == 1)
                {
                    enterShowStart();
                }
                else
                {
                    string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.BUYFIGHTCD), PVP_Select.change_list.getchallenge_right_crystal);
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (ret) =>
                    {
                        // Either a No answer or a zero result cancels without sending a request.
                        if (ret == Dialog.Result.No || ret == 0)
                        {
                            return;
                        }
                        RequestBuyFightAndPoint(PVPModel.BuyFightURL);
                    });
                }
            }
            else
            {
                string msg = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RECOVERFIGHTTIME), PVP_Select.change_list.selfPVPInfo.result.pvp_user_status.pvp_rest_recover_challenge_time, PVP_Select.change_list.getrecover_point_crystal, PVP_Select.change_list.getMaxChallengeNum);
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, msg, (ret) =>
                {
                    if (ret == Dialog.Result.No || ret == 0)
                    {
                        return;
                    }
                    RequestBuyFightAndPoint(PVPModel.BuyRecoverPointURL);
                });   
            }
        }
    }

    /// <summary>
    /// Copies the opponent name, skill texts, deck and user info into static and global state for
    /// the start screen, hides the list, then opens the start screen. The list is hidden before the
    /// null check, so with a null itemPvpDeck only the error dialog is shown and the method
    /// returns.
    /// </summary>
    void enterShowStart()
    {

        PVP_ShowStart.opp_name = name.text;
        PVP_ShowStart.opp_skillName_txt = skillNameTxt;
        PVP_ShowStart.opp_skillExplain_txt = skillExplainTxt;

        PVP_Select.change_list.gameObject.SetActive(false);

        DeckModel.Param tempDeck = new DeckModel.Param();

        if (itemPvpDeck != null)
        {
            tempDeck = itemPvpDeck.GetDeck();
        }
        else
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "OppPvpDeck Error", null);
            return;
        }

        Singleton<GlobalDataManager>.I.m_Player.opp_pvp_deck = tempDeck;
        Singleton<GlobalDataManager>.I.m_Player.opp_user_info = itemPvpDeck.user_info;
        UI_PvP.ui_area.pvpMainBg.PvpStartFace = true;
        PVP_Select.showPvpShowStart();
    }

    static Action<Dialog.Result> eoi = null;


    /// <summary>
    /// Sends the current crystal count to url and blocks input with the frontal collider until the
    /// reply is handled. On the two known purchase errors it offers the purchase screen. On any
    /// other error, Yes retries the same url and No leaves to the fatal scene. On success it stores
    /// the new buy flag, challenge count and crystals, updates the notice settings, refreshes the
    /// top menu, and with isEnter re-runs OnClick so the updated counters decide the next step.
    /// </summary>
    public void RequestBuyFightAndPoint(string url,bool isEnter = true)
    {
        Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

        SendCrystal sendParam = new SendCrystal();
        sendParam.crystal = Singleton<GlobalDataManager>.I.m_Player.status.crystal;

        Singleton<NetworkManager>.I.Request<SendCrystal, PVPModel>(url, sendParam, (res) =>
        {
            if (res.Error != App.Network.Error.NONE)
            {
                if (res.Error == App.Network.Error.ERROR_BUY_RECOVER_POINT)
                {
                    string strContent = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_BUY_POINT_FAILED2);

                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, strContent,
                        (Dialog.Result dr) => {
                            if (dr == Dialog.Result.Yes)
                            {
                                //  去购买
                                PVP_Select.OpenPurchaseUI();
                            }
                        });
                }
                else if (res.Error == App.Network.Error.ERRO_BUY_FIGHT)
                {
                    string strContent = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVP_BUY_POINT_FAILED1);

                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, strContent,
                        (Dialog.Result dr) => {
                            if (dr == Dialog.Result.Yes)
                            {
                                //  去购买
                                PVP_Select.OpenPurchaseUI();
                            }
                        });
                }
                else
                {
                    string html_string = "RequestBuyFightAndPoint error" + res.Error;

                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, html_string, (ret) =>
                    {
                        if (ret == Dialog.Result.Yes)
                        {
                            RequestBuyFightAndPoint(url ,true);

                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                }
            }
            else
            {
                PVP_Select.change_list.pvp_buy_fight = res.result.pvp_user_status.pvp_buy_fight;
                PVP_Select.change_list.challenge_Time = res.result.pvp_user_status.pvp_challenge_time;
                Singleton<GlobalDataManager>.I.m_Player.status.crystal = res.result.userStatus.crystal;

                Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.hasLeftPvpTimes = res.result.pvp_user_status.pvp_challenge_time > 0;

                // A bought fight clears the notice challenge interval; otherwise the server's
                // interval is stored.
                if (res.result.pvp_user_status.pvp_buy_fight > 0)
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = 0;
                }
                else 
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.m_NoticeParams.pvpChallengeInterval = res.result.pvp_user_status.pvp_interval;
                }

                Singleton<OutGameManager>.I.Menu.OpenTopMenu();
                if (isEnter)
                {
                    OnClick();
                }

            }

            // Runs after every branch, including errors, so input is unblocked once the reply is
            // handled; a retry from the error dialog blocks it again.
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        });
    }

}
