/*
 * Leaves the weapon shop: hides both menus and the inn place, plays the shop's Out animation and
 * changes to InnTop when it finishes.
 */
using UnityEngine;
using App.Network;

public partial class UI_Inn : UIController
{
    public class State_WeaponExit : State_Base
    {
        public State_WeaponExit()
        {
        }

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
            owner.m_PlaceInn.SetActive(false);
            // The state change waits for the animation's callback, so the shop is fully out before
            // InnTop opens.
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Out,
                () => {
                    owner.m_StateContext.ChangeState(State.InnTop);
                });
        }


        public override void Close(State nextState, System.Action onComplete)
        {
            base.Close(nextState, onComplete);
        }
    }
}
