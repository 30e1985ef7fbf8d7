/*
 * Shows the result of a successful card trade. Open hides both menus and switches to the exec
 * place, and returns straight to InnTop when owner.m_TradeUnit is empty. Otherwise a coroutine
 * builds the card-trade view from its prefab and opens it with the traded unit. When the view
 * finishes it is destroyed and the state returns to InnTop, and Close clears the unit and brings
 * the player camera back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using App.Network;

public partial class UI_Inn : UIController
{
    public class State_CardTradeExec : State_Base
    {
        private bool m_bSkipChara = false;
        private bool m_bSkipCharaLast = false;
        private bool m_bEndCharaGachaEffect = false;
        private bool m_bNewChara = false;

        private GameObject m_ObjGachaBG;
        private Animation m_AnimGachaBG;
        private List<Player> m_Players = new List<Player>();

        private GachaInfoModel.Param m_GachaInfo;
        private GachaExeModel.Param m_GachaResult;

        private GameObject m_ObjGachaEffectCut01;
        private GameObject m_ObjGachaEffectCut02;
        private GameObject m_ObjGachaEffectCut03;
        private GameObject m_ObjRainbowRune;
        private AssetsModel m_AssetsGachaCharaImg;
        private AssetsModel m_AssetsGachaWeaponImg;

        private UI_CardTrade m_CardTrade;

        public State_CardTradeExec()
        {
        }

        public override void Open()
        {
            Singleton<OutGameManager>.I.Menu.CloseTopMenu();
            Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

            owner.m_PlaceInn.SetActive(true);
            owner.m_PlaceCardTradeExec.SetActive(true);
            owner.m_InnPlayerCamera.gameObject.SetActive(false);
            owner.SetOverAll(true);
            owner.m_InnSpriteBG.gameObject.SetActive(false);

            // State_CardTrade sets this only after a successful trade request, so arriving without
            // it skips straight back.
            if (owner.m_TradeUnit == null)
            {
                owner.m_StateContext.ChangeState(State.InnTop);
                return;
            }

            owner.StartCoroutine(OpenImp());
        }

        private IEnumerator OpenImp()
        {
            // Waits until the end of the current frame before building the view.
            yield return new WaitForEndOfFrame();

            List<UnitModel.Param> units = new List<UnitModel.Param>();
            units.Add(owner.m_TradeUnit);

            GameObject src = Resources.Load("UI/Prefabs/CardTrade/UI_CardTrade") as GameObject;
            GameObject obj = Instantiate(src) as GameObject;
            obj.transform.parent = owner.m_PlaceCardTradeExec.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;

            m_CardTrade = obj.GetComponent<UI_CardTrade>();
            obj.SetActive(true);

            owner.SetOverAll(false);

            // The list holds exactly one unit, the traded card, which has no weapon.
            m_CardTrade.Open(units,
                () =>
                {
                    Destroy(obj);
                    owner.m_StateContext.ChangeState(State.InnTop);
                }
            );
        }

        public override void Close(State nextState, System.Action onComplete)
        {
            Singleton<OutGameManager>.I.m_OnChangeScene = null;

            // Cleared so a later entry without a new trade goes straight back to InnTop.
            owner.m_TradeUnit = null;
            owner.SetOverAll(false);
            owner.m_InnSpriteBG.gameObject.SetActive(false);
            owner.m_InnPlayerCamera.gameObject.SetActive(true);

            base.Close(nextState, onComplete);
        }
    }
}
