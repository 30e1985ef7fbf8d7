/*
 * Opens the weapon-trade screen: hides the top menu, shows the bottom one, swaps the inn place for
 * the weapon-trade places and plays the shop's Evolution_In animation. It then starts prize
 * selection and installs a scene-change hook. As in the card-trade state, prize selection is
 * followed by a material step that rebuilds candidates and opens the material list.
 */
using UnityEngine;
using System.Collections.Generic;
using App.Network;

public partial class UI_Inn : UIController
{
    public partial class State_WeaponTrade : State_Base
    {
        private UI_SimpleTalk m_SimpleTalk;

        /// <summary>
        /// Weapon picked as the trade prize.
        /// </summary>
        private WeaponModel.Param m_SelectedPrize;
        /// <summary>
        /// Weapons picked as the trade cost.
        /// </summary>
        private List<WeaponModel.Param> m_SelectedCosts;
        private List<WeaponModel.Param> m_WeaponTradePrizeList;
        private List<WeaponModel.Param> m_WeaponTradeCandidates;

        private UI_WeaponTradeDetail m_WeaponDetail;

        public State_WeaponTrade()
        {
        }

        //-----

        private static string READ_FLG_TRADE_FIRST = "weapon_trade_first";

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.OpenBottomMenu();

            owner.m_PlaceInn.SetActive(false);
            owner.m_PlaceWeapon.SetActive(true);
            owner.m_PlaceWeaponTrade.SetActive(true);
            owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_In, null);

            ProcSelectPrize();

            // シーン移行時は交換リストが動く
            Singleton<OutGameManager>.I.m_OnChangeScene = (System.Action oncomplete) =>
            {
                // The hook must call oncomplete on both paths: through the trade list's animation
                // when it is active, or at once otherwise, so the scene change is never held.
                if (owner.m_WeaponTradeList.isActiveAndEnabled)
                {
                    owner.m_WeaponTradeList.menuButtonWeaponUpdate(oncomplete);
                }
                else
                {
                    oncomplete();
                }
            };
        }

        //-----

        private void ProcSelectPrize()
        {
            InitTradePrizeList();
            GeneratePrizeList();
        }

        private void ProcSelectMaterials()
        {
            InitTradeMaterialCandidate();
            GenerateMaterialCandidate();
            OpenWeaponTradeMaterialList();
        }

        private void OpenDescription()
        {
            string url = GlobalDataManager.NotificationUrl_WeaponTradeHelp;
            Singleton<NotificationManager>.I.Open(url, null);
        }
    }
}
