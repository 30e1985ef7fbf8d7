/*
 * Sells accessories through the server while FrontalCollider blocks input. On success it updates
 * gold, the sold amount and the stock accessories, then shows a report that returns to WeaponTop.
 * The two listed deck errors show a message and return to WeaponTop. Other errors offer a retry or
 * the Fatal scene. Close clears and hides the sell and accessory lists.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Network;

public partial class UI_Inn : UIController
{
    public partial class State_WeaponSell : State_Base
    {
        private void RequestAccessorySell(DeckSellAccessorySendParam sendParam, List<AccessoryModel.Param> accessories)
        {
            Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

            Singleton<NetworkManager>.I.Request<
                DeckSellAccessorySendParam, DeckSellAccessoryModel>(
                DeckSellAccessoryModel.URL, sendParam,
                (ret) =>
                {
                    Error e = ret.Error;
                    if (e == Error.None)
                    {
                        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                        // Gold comes from the server's total money, while sellMoney is the amount
                        // earned by this sale.
                        Singleton<GlobalDataManager>.I.m_Player.status.gold = ret.result.money;
                        owner.m_WeaponSellList.UpdateMoney(ret.result.sellMoney);
                        Singleton<OutGameManager>.I.Menu.RefreshTopMenu();
                        // The server's list is assigned directly, and RefreshDecks then runs on
                        // the new stock.
                        Singleton<GlobalDataManager>.I.m_Player.stockAccessories = ret.result.accessories;
                        Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
                        Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false);

                        // 報告
                        string report = string.Empty;
                        // Exactly one accessory uses the message with its name; any other count,
                        // including zero, uses the multi message with the count, for example 3 and
                        // the total money.
                        if (accessories.Count == 1)
                        {
                            string accessoryName = accessories[0].name;
                            report = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_REPORT),
                                accessoryName, ret.result.sellMoney);
                        }
                        else
                        {
                            report = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.ACCESSORY_SELL_REPORT_MULTI),
                                accessories.Count, ret.result.sellMoney);
                        }
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, report,
                            (Dialog.Result sel) =>
                            {
                                owner.m_StateContext.ChangeState(State.WeaponTop);
                            }, false);
                        // Runs as soon as the dialog opens, not after it is dismissed.
                        owner.m_AccessoryEditList.Setup();
                    }
                    else if (e == Error.ERR_DECK_NOT_SELL_WEAPON || e == Error.ERR_DECK_EMPTY_WEAPON_ID)
                    {
                        // デッキをセットしていないか、デッキに入っている武器はゴミ箱に入らない
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error,
                            (Dialog.Result sel) =>
                            {
                                // In this branch input stays blocked until the dialog is
                                // dismissed, while the success branch unblocks before showing its
                                // report.
                                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                                owner.m_StateContext.ChangeState(State.WeaponTop);
                            });
                    }
                    else
                    {
                        Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
                            (Dialog.Result sel) =>
                            {
                                if (sel == Dialog.Result.Yes)
                                {
                                    // Retries with the same parameters and accessory list; the
                                    // collider stays on.
                                    RequestAccessorySell(sendParam, accessories);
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

        public override void Close(State nextState, System.Action onComplete)
        {
            owner.m_WeaponSellList.ClearList();
            owner.m_WeaponSellList.gameObject.SetActive(false);

            owner.m_AccessoryEditList.ClearList();
            owner.m_AccessoryEditList.gameObject.SetActive(false);

            base.Close(nextState, onComplete);
        }
    }
}
