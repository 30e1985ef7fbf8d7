/*
 * Runs a confirm dialog for an upgrade that costs crystals. Open reads an item id from a game
 * setting and looks up its crystal price in the cached shop list, falling back to 500, then shows
 * that price. OnYes compares the price with the player's crystals: if there are too few it offers
 * a purchase prompt, otherwise it calls onOk. Both buttons destroy the dialog.
 */
using System;
using UnityEngine;

public class UI_FollowerUpgradeSlotDialog : MonoBehaviour
{
    string cardid;
    int orderid;
    Action onOk;
    [SerializeField]
    UILabel m_crystalLabel;
    int crystal;
    public UI_FollowerUpgradeSlotDialog() { }

    void Start()
    {
    }

    void Update()
    {
    }

    public void Open(Action onOk)
    {
        this.onOk = onOk;
        int item_id = 0;
        try
        {
            // If the setting fails to parse, the exception is swallowed and item_id stays 0, and
            // the lookup below searches for id 0.
            item_id = Int32.Parse(Singleton<GlobalDataManager>.I.getGameSetting("RETINUE_UPGRADE_4_ITEM_ID"));
        }
        catch (Exception)
        {

        }
        var shopItem = GAME_GLOBAL.I.CachedShopList.result.Find((ItemShopListModel.Param item) => item.iId == item_id);
        this.crystal = shopItem != null ? shopItem.crystal : 500;
        m_crystalLabel.text = this.crystal.ToString();
    }

    private void CloseDialog()
    {
        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }

    public void OnYes(GameObject o)
    {
        // Only a strictly larger price blocks; a price of 500 with a balance of 500 goes on to
        // onOk.
        if (crystal > Singleton<GlobalDataManager>.I.m_Player.status.crystal)
        {
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo,
                Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CMN_CRYSTAL_SHORTAGE_AND_BUY),
                (Dialog.Result s) =>
            {
                if (s == Dialog.Result.Yes)
                {
                    CNFeatureManager.I.OpenPurchaseUI();
                }
            }, false);
        }
        else
        {
            if (onOk != null)
            {
                onOk();
            }
        }
        // Runs on both branches, so the dialog is destroyed even while the purchase prompt it
        // opened is still showing.
        CloseDialog();
    }
    public void OnNo(GameObject o)
    {
        CloseDialog();
    }

}
