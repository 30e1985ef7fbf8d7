/*
 * Runs the inn's card-trade screen as one state. Opening blurs the inn background in, fetches the
 * trade master list from the server and shows the prize list. Picking a prize builds material
 * candidates from high-rarity deck units and matching stock items, then shows the material list. A
 * full selection opens a confirmation view, and confirming sends the trade request. On success the
 * player's cards, weapons, decks and items are replaced with the server's lists, and the traded
 * card is handed to the exec state through owner.m_TradeUnit. Later steps read m_CardTradeMaster,
 * so they depend on the list request having succeeded first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App.Network;

public partial class UI_Inn : UIController
{
    public class State_CardTrade : State_Base
    {
        /// <summary>
        /// Seconds the background blur and sprite fade take to come in; OpenImp also waits exactly
        /// this long before starting prize selection.
        /// </summary>
        private float m_BlurInTime = 0.5f;
        /// <summary>
        /// Seconds for the blur-out, which only runs when leaving for a state other than InnTop or
        /// CardTradeExec.
        /// </summary>
        private float m_BlurOutTime = 0.3f;
        /// <summary>
        /// Trade master from the last successful list request; its tradeList, materialCnt,
        /// materialItemIds and description are read by every later step.
        /// </summary>
        private CardTradeListModel.Param m_CardTradeMaster;

        /// <summary>
        /// Talk window currently shown, if any; CreateSimpleTalk destroys the previous one first,
        /// so at most one is held here.
        /// </summary>
        private UI_SimpleTalk m_SimpleTalk;

        /// <summary>
        /// Prize card picked in the prize list; reset to null each time that list opens and read
        /// again when the detail view opens and when the trade is sent.
        /// </summary>
        private CardModel.Param m_SelectedPrize;
        /// <summary>
        /// Unit material candidates; created on first use and refilled in place by
        /// GenerateMaterialCandidate.
        /// </summary>
        private List<UnitModel.Param> m_UnitTradeCandidates;
        /// <summary>
        /// Item material candidates; like the unit list, OpenTradeMaterialList does nothing while
        /// this is still null.
        /// </summary>
        private List<ItemModel.Param> m_ItemTradeCandidates;

        /// <summary>
        /// Confirmation view built by OpenDetail; destroyed before a new one is made and when
        /// either of its buttons is pressed.
        /// </summary>
        private UI_CardTradeDetail m_ViewDetail;

        public State_CardTrade()
        {
        }

        //-----

        private static string READ_FLG_AGENCY_FIRST = "character_trade_first";

        /// <summary>
        /// Minimum Card.rar a deck unit needs to be offered as material: with 4, rarity 3 units are
        /// left out while rarity 4 and 5 are kept.
        /// </summary>
        public int TradableRarity = 4;

        /// <summary>
        /// Hides the top menu, shows the bottom menu and turns on the card-trade place, then hands
        /// the blur-in and list loading to a coroutine.
        /// </summary>
        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            owner.m_PlaceInn.SetActive(true);
            owner.m_PlaceCardTrade.SetActive(true);
            owner.m_InnPlayerCamera.gameObject.SetActive(false);
            // Stays set until one of the lists opens and calls SetOverAll(false).
            owner.SetOverAll(true);

            owner.StartCoroutine(OpenImp());
        }

        /// <summary>
        /// Adds a BlurEffect to the background camera that stays there until CloseImp destroys it,
        /// tweens it in, then starts prize selection.
        /// </summary>
        private IEnumerator OpenImp()
        {
            BlurEffect blur = owner.m_InnBGCamera.gameObject.AddComponent<BlurEffect>();
            blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
            blur.blurSpread = 0f;
            blur.iterations = 2;

            owner.m_InnSpriteBG.alpha = 0f;
            // The tween drives v from 0 to 1; sprite alpha is v times the stored alpha, so at v =
            // 0.5 with a stored alpha of 0.8 the sprite shows at 0.4.
            iTween.ValueTo(blur.gameObject, iTween.Hash(
                "from", 0, "to", 1, "time", m_BlurInTime,
                "onupdate",
                new System.Action<float>(
                    (float v) =>
                    {
                        owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
                        blur.blurSpread = v;
                })));
            // Waits the same fixed duration as the tween instead of a completion callback, so the
            // two must keep the same time.
            yield return new WaitForSeconds(m_BlurInTime);

            ProcSelectPrize();
        }

        /// <summary>
        /// Clears the scene-change hook and hides both lists at once; the animated part and
        /// base.Close run afterwards in CloseImp.
        /// </summary>
        public override void Close(State nextState, System.Action onComplete)
        {
            // Removes any scene-change hook still installed, such as the one
            // State_WeaponTrade.Open sets.
            Singleton<OutGameManager>.I.m_OnChangeScene = null;

            CloseCardTradePrizeList();
            CloseCardTradeMaterialList();
            owner.StartCoroutine(CloseImp(nextState, onComplete));
        }

        /// <summary>
        /// Picks the exit effect from the next state. Other states get a blur-out and the player
        /// camera back. CardTradeExec gets a 0.3 second fade-out, and InnTop gets neither. Every
        /// path then removes the blur and clears the over-all flag before base.Close.
        /// </summary>
        private IEnumerator CloseImp(State nextState, System.Action onComplete)
        {
            owner.SetOverAll(true);

            BlurEffect blur = owner.m_InnBGCamera.gameObject.GetComponent<BlurEffect>();
            if (nextState != State.InnTop && nextState != State.CardTradeExec)
            {
                // Resets shader, spread and iterations so the blur-out always starts from full
                // blur, whatever the current values are.
                blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
                blur.blurSpread = 1f;
                blur.iterations = 2;

                owner.m_InnSpriteBG.alpha = owner.m_InnSpriteBGAlpha;
                iTween.ValueTo(blur.gameObject, iTween.Hash(
                    "from", 1, "to", 0, "time", m_BlurOutTime,
                    "onupdate",
                    new System.Action<float>(
                        (float v) =>
                        {
                            owner.m_InnSpriteBG.alpha = v * owner.m_InnSpriteBGAlpha;
                            blur.blurSpread = v;
                        })));
                yield return new WaitForSeconds(m_BlurOutTime);
                owner.m_InnPlayerCamera.gameObject.SetActive(true);
            }
            else if (nextState == State.CardTradeExec)
            {
                // The whole fade is waited out, so the screen is fully faded before the exec state
                // opens.
                float _time = 0.3f;
                Singleton<TransitionManager>.I.FadeOut(0f, _time);
                yield return new WaitForSeconds(_time);
            }

            // Removed on every path, so the next OpenImp adds a fresh component to the camera.
            Destroy(blur);

            owner.SetOverAll(false);
            base.Close(nextState, onComplete);
        }

        /// <summary>
        /// Opens the card-trade help page; used by the prize list's description button and after
        /// the tutorial closes.
        /// </summary>
        private void OpenDescription()
        {
            string url = GlobalDataManager.NotificationUrl_CardAgencyHelp;
            Singleton<NotificationManager>.I.Open(url, null);
        }

        //-----

        private void ProcSelectPrize()
        {
            // Prize step: hides both lists, then requests the master list again. It is re-entered
            // when the material list is cancelled and after a rejected trade.
            InitTradePrizeList();
            GeneratePrizeList();
        }

        /// <summary>
        /// Order matters: reset and hide, rebuild the candidates from current player data, then
        /// open. The reset creates the lists that OpenTradeMaterialList requires to be non-null.
        /// </summary>
        private void ProcSelectMaterials()
        {
            InitTradeMaterialCandidate();
            GenerateMaterialCandidate();
            OpenTradeMaterialList();
        }

        /// <summary>
        /// 交換先選択画面
        /// </summary>
        private void InitTradePrizeList()
        {
            // Only hides the two lists; the prize data itself is rebuilt when the list request
            // returns.
            CloseCardTradePrizeList();
            CloseCardTradeMaterialList();
        }

        /// <summary>
        /// Instantiates the talk prefab under the given parent, replacing any existing window, and
        /// keeps it in m_SimpleTalk so DestroySimpleTalk can remove it.
        /// </summary>
        private UI_SimpleTalk CreateSimpleTalk(GameObject parent)
        {
            DestroySimpleTalk();

            GameObject src = Resources.Load("UI/Prefabs/UI_SimpleTalk") as GameObject;
            GameObject obj = Instantiate(src) as GameObject;
            obj.transform.parent = parent.transform;
            obj.transform.localScale = Vector3.one;
            m_SimpleTalk = obj.GetComponent<UI_SimpleTalk>();

            return m_SimpleTalk;
        }

        private void DestroySimpleTalk()
        {
            if (m_SimpleTalk != null)
            {
                Destroy(m_SimpleTalk.gameObject);
                m_SimpleTalk = null;
            }
        }

        /// <summary>
        /// Shows the five tutorial pages only while the first-visit flag is unset. On the first
        /// visit the player sees the tutorial followed by the help page; on later visits nothing is
        /// shown.
        /// </summary>
        private void OpenTutorial()
        {
            if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_AGENCY_FIRST))
            {
                return;
            }

            UI_SimpleTalk simpleTalk = CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
            UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();

            // 確認してもらいたいメッセージ
            info.m_ColorBG = new Color(0f, 0f, 0f, 0.7f);

            UI_SimpleTalk.PageInfo page00101 = new UI_SimpleTalk.PageInfo();
            page00101.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_TUT_01);
            page00101.SetCharacter(CardModel.Param.NPCIndex.Helena);
            info.m_PageInfos.Add(page00101);

            UI_SimpleTalk.PageInfo page00102 = new UI_SimpleTalk.PageInfo();
            page00102.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_TUT_02);
            page00102.SetCharacter(CardModel.Param.NPCIndex.Helena);
            info.m_PageInfos.Add(page00102);

            UI_SimpleTalk.PageInfo page00103 = new UI_SimpleTalk.PageInfo();
            page00103.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_TUT_03);
            page00103.SetCharacter(CardModel.Param.NPCIndex.Helena);
            info.m_PageInfos.Add(page00103);

            UI_SimpleTalk.PageInfo page00104 = new UI_SimpleTalk.PageInfo();
            page00104.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_TUT_04);
            page00104.SetCharacter(CardModel.Param.NPCIndex.Helena);
            info.m_PageInfos.Add(page00104);

            UI_SimpleTalk.PageInfo page00105 = new UI_SimpleTalk.PageInfo();
            page00105.m_Body = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_TUT_05);
            page00105.SetCharacter(CardModel.Param.NPCIndex.Helena);
            info.m_PageInfos.Add(page00105);

            // The flag is saved only in this completion callback, so it is recorded once the pages
            // are finished rather than when they are first shown.
            simpleTalk.Open(info,
                () =>
                {
                    Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_AGENCY_FIRST);
                    DestroySimpleTalk();

                    OpenDescription();
                }
            );
        }

        /// <summary>
        /// Blocks input with FrontalCollider while the master list loads. On success it stores the
        /// list, opens the prize view and unblocks input. On error a Yes/No dialog either retries
        /// the whole request or unblocks and moves to the Fatal scene.
        /// </summary>
        private void GeneratePrizeList()
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
            Singleton<NetworkManager>.I.Request<CardTradeListModel>(CardTradeListModel.URL,
                (CardTradeListModel ret) =>
                {
                    var error = ret.Error;
                    if (error != Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    // The collider stays on through the retry, because the retried
                                    // call sets it again and clears it only on success.
                                    GeneratePrizeList();
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                        return;
                    }

                    m_CardTradeMaster = ret.result;
                    OpenCardTradePrizeList();

                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                }, string.Empty, 0, false);
        }

        private void OpenCardTradePrizeList()
        {
            // Without a trade list, no list is opened and the screen shows neither view.
            if (m_CardTradeMaster.tradeList == null)
            {
                return;
            }

            UI_CardTradePrizeList ListView = owner.m_CardTradePrizeList;
            if (ListView == null)
            {
                return;
            }

            // Clears the earlier pick so a choice from a previous pass cannot carry over into this
            // one.
            m_SelectedPrize = null;

            // Wraps each prize card in a unit with no weapon, because the list view takes units.
            List<UnitModel.Param> prizeUnits = new List<UnitModel.Param>();
            foreach (CardModel.Param prizeCard in m_CardTradeMaster.tradeList)
            {
                UnitModel.Param prizeUnit = new UnitModel.Param();
                prizeUnit.Card = prizeCard;
                prizeUnit.Weapon = null;
                prizeUnits.Add(prizeUnit);
            }

            owner.SetOverAll(false);
            ListView.gameObject.SetActive(true);

            // A null unit means cancel and returns to InnTop. Otherwise it stores the card, hides
            // the prize list and starts the material step.
            System.Action<UnitModel.Param> OnClick =
                (UnitModel.Param selectUnit) =>
                {
                    if (selectUnit == null)
                    {
                        // キャンセル
                        owner.m_StateContext.ChangeState(State.InnTop);
                        return;
                    }

                    m_SelectedPrize = selectUnit.Card;

                    // 画面を閉じて
                    CloseCardTradePrizeList();

                    // 次のステートへ
                    ProcSelectMaterials();
                };

            ListView.m_OnClickDescription =
                () =>
                {
                    OpenDescription();
                };

            // The same materialCnt is later required as the minimum selection in the material
            // list.
            ListView.TradeMaterialCount = m_CardTradeMaster.materialCnt;
            if (string.IsNullOrEmpty(m_CardTradeMaster.description))
            {
                ListView.TradeDescription = string.Empty;
            }
            else
            {
                // Turns literal backslash-n pairs from the server text into real line breaks, so
                // "A\nB" written as two characters between A and B shows on two lines.
                ListView.TradeDescription = m_CardTradeMaster.description.Replace("\\n", "\n");
            }

            ListView.Open(prizeUnits, OnClick);

            // Runs after the list opens, so the tutorial appears over it.
            OpenTutorial();
        }

        /// <summary>
        /// 交換先選択画面を閉じる
        /// </summary>
        public void CloseCardTradePrizeList()
        {
            UI_CardTradePrizeList ListView = owner.m_CardTradePrizeList;
            if (ListView == null)
            {
                return;
            }

            ListView.Clear();
            ListView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Creates both lists on the first call and empties them on later ones, then hides the
        /// material list.
        /// </summary>
        public void InitTradeMaterialCandidate()
        {
            if (m_UnitTradeCandidates == null)
            {
                m_UnitTradeCandidates = new List<UnitModel.Param>();
            }
            m_UnitTradeCandidates.Clear();

            if (m_ItemTradeCandidates == null)
            {
                m_ItemTradeCandidates = new List<ItemModel.Param>();
            }
            m_ItemTradeCandidates.Clear();

            CloseCardTradeMaterialList();
        }

        /// <summary>
        /// Walks every deck's units and keeps those at or above TradableRarity, one per card id. It
        /// then marks each kept card as in a deck when its UcId matches a hand unit of any deck.
        /// Items are the stock items whose iId is in the master's materialItemIds.
        /// </summary>
        public void GenerateMaterialCandidate()
        {
            // 交換対象を所持するデッキから選出する
            List<UnitModel.Param> candidates = new List<UnitModel.Param>();
            List<int> ids = new List<int>();
            foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
            {
                foreach (UnitModel.Param unit in deck.units)
                {
                    // Duplicates are checked by cId, not UcId, so a card held in two decks is
                    // listed once and only the first unit found is kept.
                    if (unit.Card.rar >= TradableRarity && !ids.Contains(unit.Card.cId))
                    {
                        candidates.Add(unit);
                        ids.Add(unit.Card.cId);
                    }
                }
            }

            // The flag is written on the Card objects of the deck units themselves, since the
            // candidates are references to those units.
            candidates.ForEach((UnitModel.Param u) => { u.Card.IsInDeckMember = false; });

            foreach (DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
            {
                foreach (UnitModel.Param u in deck.HandUnits)
                {
                    // Where never returns null, so the check below always passes; when nothing
                    // matches, the ForEach simply does nothing.
                    var hit = candidates.Where((UnitModel.Param unit) => { return (unit.Card.UcId == u.UcId); });
                    if (hit != null)
                    {
                        (hit.ToList()).ForEach((UnitModel.Param i) => { i.Card.IsInDeckMember = true; });
                    }
                }
            }

            // 最新状態を保持する
            m_UnitTradeCandidates.Clear();
            m_UnitTradeCandidates.AddRange(candidates);

            // Needs m_CardTradeMaster from the prize step; the lazy query is evaluated once, by
            // AddRange.
            var _itemCandidates = Singleton<GlobalDataManager>.I.m_Player.stockItems.Where((ItemModel.Param item) => m_CardTradeMaster.materialItemIds.Contains(item.iId));
            m_ItemTradeCandidates.Clear();
            m_ItemTradeCandidates.AddRange(_itemCandidates);
        }

        /// <summary>
        /// Does nothing if the view is not assigned; otherwise it clears the view and hides it.
        /// </summary>
        public void CloseCardTradeMaterialList()
        {
            UI_CardTradeMaterialList ListView = owner.m_CardTradeMaterialList;
            if (ListView == null)
            {
                return;
            }

            ListView.Clear();
            ListView.gameObject.SetActive(false);
        }

        /// <summary>
        /// Opens the material list with the current candidates. A null result or fewer picks than
        /// materialCnt counts as cancel: the list is hidden and the prize step reloads from the
        /// server. For example, with materialCnt 3, choosing 2 is treated as cancel.
        /// </summary>
        public void OpenTradeMaterialList()
        {
            if (m_UnitTradeCandidates == null || m_ItemTradeCandidates == null)
            {
                return;
            }

            UI_CardTradeMaterialList ListView = owner.m_CardTradeMaterialList;
            if (ListView == null)
            {
                return;
            }

            owner.SetOverAll(false);
            ListView.gameObject.SetActive(true);
            ListView.MaterialCount = m_CardTradeMaster.materialCnt;

            System.Action<List<CardTradeMaterial>> OnClick =
                (List<CardTradeMaterial> materials) =>
                {
                    if (materials == null || materials.Count < m_CardTradeMaster.materialCnt)
                    {
                        // キャンセル
                        ListView.Clear();
                        ListView.gameObject.SetActive(false);

                        ProcSelectPrize();
                        return;
                    }

                    OpenDetail(materials);
                };

            ListView.Open(m_UnitTradeCandidates, m_ItemTradeCandidates, OnClick);
        }

        /// <summary>
        /// Replaces any earlier confirmation view, hides the bottom menu and builds the view from
        /// its prefab. Either button destroys the view. Decide sends the trade; the other choice
        /// rebuilds the material step and brings the bottom menu back.
        /// </summary>
        public void OpenDetail(List<CardTradeMaterial> materials)
        {
            if (m_ViewDetail != null)
            {
                Destroy(m_ViewDetail.gameObject);
                m_ViewDetail = null;
            }

            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            GameObject objSrc = Resources.Load("UI/Prefabs/UI_CardTradeDetail") as GameObject;
            GameObject objDst = Instantiate(objSrc) as GameObject;
            // Parented under the material list and placed at world origin with unit scale.
            objDst.transform.parent = owner.m_CardTradeMaterialList.transform;
            objDst.transform.localScale = Vector3.one;
            objDst.transform.position = Vector3.zero;

            m_ViewDetail = objDst.GetComponent<UI_CardTradeDetail>();

            System.Action<UI_CardTradeDetail, bool> OnClick =
                (UI_CardTradeDetail d, bool bDecide) =>
                {
                    if (m_ViewDetail != null)
                    {
                        Destroy(m_ViewDetail.gameObject);
                        m_ViewDetail = null;
                    }

                    if (bDecide)
                    {
                        // Uses the prize stored at the time of the press, together with the
                        // materials this view was opened with.
                        ExecCardTrade(m_SelectedPrize, materials);
                    }
                    else
                    {
                        ProcSelectMaterials();
                        Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
                    }
                };

            m_ViewDetail.m_OnButton = OnClick;
            m_ViewDetail.Open(m_SelectedPrize, materials);
        }

        /// <summary>
        /// Splits the materials by type, dropping any entry whose matching Unit or Item is null,
        /// and sends the prize cId as a string.
        /// </summary>
        public void ExecCardTrade(CardModel.Param prize, List<CardTradeMaterial> materials)
        {
            List<ItemModel.Param> materialItems = new List<ItemModel.Param>();
            List<UnitModel.Param> materialUnits = new List<UnitModel.Param>();
            foreach (var mat in materials)
            {
                if (mat.type == CardTradeMaterial.TypeIndex.Card && mat.Unit != null)
                {
                    materialUnits.Add(mat.Unit);
                }
                else if (mat.type == CardTradeMaterial.TypeIndex.Item && mat.Item != null)
                {
                    materialItems.Add(mat.Item);
                }
            }

            DeckTradeCardSendParam sendParam = new DeckTradeCardSendParam();
            sendParam.cId = prize.cId.ToString();
            sendParam.SetupMaterialIds(materialUnits, materialItems);

            // Cleared so the exec state finds no unit unless this request succeeds.
            owner.m_TradeUnit = null;
            RequestCardTrade(sendParam);
        }

        /// <summary>
        /// On success the player data is replaced and the traded card is wrapped as a unit in
        /// owner.m_TradeUnit before moving to CardTradeExec. ERR_DECK_NOT_TRADE_CARD shows a
        /// message and returns to the prize step. Other errors offer a retry or the Fatal scene.
        /// </summary>
        private void RequestCardTrade(DeckTradeCardSendParam sendParam)
        {
            owner.m_TradeUnit = null;
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<
                DeckTradeCardSendParam,
                DeckTradeCardModel>
                (
                DeckTradeCardModel.URL,
                sendParam,
                (ret) =>
                {
                    Error e = ret.Error;
                    if (e == Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

                        // Each list is cleared and refilled in place rather than reassigned, so
                        // anything holding the same list objects sees the new contents.
                        Singleton<GlobalDataManager>.I.m_Player.stockCards.Clear();
                        Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(ret.result.cards);
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.Clear();
                        Singleton<GlobalDataManager>.I.m_Player.stockWeapons.AddRange(ret.result.weapons);
                        Singleton<GlobalDataManager>.I.m_Player.decks.Clear();
                        Singleton<GlobalDataManager>.I.m_Player.decks.AddRange(ret.result.decks);
                        Singleton<GlobalDataManager>.I.m_Player.stockItems.Clear();
                        Singleton<GlobalDataManager>.I.m_Player.stockItems.AddRange(ret.result.items);
                        // Runs only after all four lists have been replaced.
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

                        UnitModel.Param Unit = new UnitModel.Param();
                        Unit.Card = ret.result.tradeCard;
                        Unit.Weapon = null;

                        owner.m_TradeUnit = Unit;
                        owner.m_StateContext.ChangeState(State.CardTradeExec);
                    }
                    else if (e == Error.ERR_DECK_NOT_TRADE_CARD)
                    {
                        // The collider stays on through this dialog; the prize step's list request
                        // clears it once that request succeeds.
                        string msg = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_ERROR_TRADE);
                        Singleton<UIManager>.I.CommonUI.OpenDialog(
                            Dialog.Type.OK, msg,
                            (Dialog.Result sel) =>
                            {
                                ProcSelectPrize();
                            }, false);
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    // Resends the same parameters; the collider stays on during
                                    // the retry.
                                    RequestCardTrade(sendParam);
                                }
                                else
                                {
                                    Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                                }
                            });
                    }
                }, string.Empty);
        }
    }
}
