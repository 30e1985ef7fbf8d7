/*
 * Inn screen states, passed to owner.m_StateContext.ChangeState and compared in Close to choose
 * exit effects.
 */
using UnityEngine;

public partial class UI_Inn : UIController
{
    // Stateクラス
    public enum State
    {
        InnTop,
        WeaponTop,
        StockEdit,
        WeaponTrade,
        WeaponSell,
        WeaponExit,
        Profile,
        Quest,
        GachaTop,
        NotifyLoginBazaar,
        NotifyLoginBonus,
        NotifyLoginMiniBonus,
        CardTrade,
        CardTradeExec,
    }
}
