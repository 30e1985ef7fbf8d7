/*
 * Runs the blacksmith weapon trade flow: the prize list is fetched from the server, the player
 * picks one prize, then picks material weapons from stock, confirms on a detail panel, and the
 * trade request is sent. The chosen prize and materials are kept in m_SelectedPrize and
 * m_SelectedCosts, which the list, detail and network callbacks all share. Control moves through
 * these callbacks: closing the prize list leads to material selection, closing the material list
 * leads to the detail panel, and confirming leads to the request and then to
 * State_WeaponTradeExec. After the evolution animation, the flow returns to the WeaponTrade state.
 * A one-time tutorial talk is shown over the prize list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Message;

/// <summary>
/// 装備インタフェース.
/// </summary>
public partial class UI_Inn : UIController {
  public partial class State_WeaponTrade : State_Base {
    /// <summary>
    /// Any earlier talk is destroyed first, so m_SimpleTalk holds at most one instance. Local scale
    /// is reset after reparenting so the prefab keeps its own size whatever the parent's scale is.
    /// </summary>
    private UI_SimpleTalk CreateSimpleTalk(GameObject parent) {
      this.DestroySimpleTalk();
      GameObject instance = Instantiate(Resources.Load("UI/Prefabs/UI_SimpleTalk")) as GameObject;
      instance.transform.parent = parent.transform;
      instance.transform.localScale = Vector3.one;
      this.m_SimpleTalk = instance.GetComponent<UI_SimpleTalk>();
      return this.m_SimpleTalk;
    }
    /// <summary>
    /// シンプルトークを消す
    /// </summary>
    private void DestroySimpleTalk() {
      if (this.m_SimpleTalk != null) {
        Destroy(this.m_SimpleTalk.gameObject);
        this.m_SimpleTalk = null;
      }
    }

    private void OpenTutorial() {
      // The tutorial runs only once. The read flag is set only in the close callback below, so the
      // talk reappears until it has been finished.
      if (Singleton<GlobalDataManager>.I.m_CommonSaveData.read.IsTutorial(READ_FLG_TRADE_FIRST)) { return; }
      UI_SimpleTalk simpleTalk = this.CreateSimpleTalk(Singleton<UIManager>.I.SystemGUIParent);
      UI_SimpleTalk.OpenInfo info = new UI_SimpleTalk.OpenInfo();
      info.m_ColorBG = new Color(0, 0, 0, 0.7f);

      UI_SimpleTalk.PageInfo tmpPage01 = new UI_SimpleTalk.PageInfo();
      tmpPage01.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_TUT_01);
      tmpPage01.SetCharacter(CardModel.Param.NPCIndex.Baron);
      info.m_PageInfos.Add(tmpPage01);

      UI_SimpleTalk.PageInfo tmpPage02 = new UI_SimpleTalk.PageInfo();
      tmpPage02.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_TUT_02);
      tmpPage02.SetCharacter(CardModel.Param.NPCIndex.Baron);
      info.m_PageInfos.Add(tmpPage02);

      UI_SimpleTalk.PageInfo tmpPage03 = new UI_SimpleTalk.PageInfo();
      tmpPage03.m_Body = Singleton<MessageManager>.I.GetMessage(Common_msg.WEAPON_TRADE_TUT_03);
      tmpPage03.SetCharacter(CardModel.Param.NPCIndex.Baron);
      info.m_PageInfos.Add(tmpPage03);

      // When all three pages are done, the flag is saved, the talk is removed and the description
      // is opened.
      simpleTalk.Open(info, () => {
        Singleton<GlobalDataManager>.I.m_CommonSaveData.read.SetTutorial(READ_FLG_TRADE_FIRST);
        this.DestroySimpleTalk();
        this.OpenDescription();
      });
    }
    private void OpenWeaponTradePrizeList() {
      if (m_WeaponTradePrizeList == null) return;
      UI_WeaponEditList ListView = this.owner.m_WeaponTradeList;
      if (ListView == null) return;
      // The previous prize choice is cleared before the list reopens.
      m_SelectedPrize = null;
      ListView.mMode = UI_WeaponEditList.MODE.TRADE_PRIZE;
      ListView.gameObject.SetActive(true);
      ListView.UpdateMoney();
      ListView.Open(m_WeaponTradePrizeList, Vector3.zero);
      ListView.m_OnClickDescription = () => {
        OpenDescription();
      };
      ListView.m_OnClose = (WeaponModel.Param weapon) => {
        // A null weapon means the player backed out without choosing, so the flow leaves for
        // WeaponTop.
        if( weapon == null ) {
          m_SelectedPrize = null;
          this.owner.m_StateContext.ChangeState( UI_Inn.State.WeaponTop );
          return;
        }
        m_SelectedPrize = weapon;
        CloseWeaponTradeList();
        ProcSelectMaterials();
      };
      // Called after the list is opened, so the talk is created once the list is already showing.
      OpenTutorial();
    }
    private void OpenWeaponTradeMaterialList() {
      if (m_WeaponTradeCandidates == null) return;
      UI_WeaponEditList ListView = this.owner.m_WeaponTradeList;
      if (ListView == null) return;
      if (m_SelectedCosts == null) {
        m_SelectedCosts = new List<WeaponModel.Param>();
      }
      // The same list object is reused, so it is emptied on every open and an earlier selection
      // never carries over.
      m_SelectedCosts.Clear();

      // Collects units from every deck whose uwId is not "0". These are passed to the list
      // together with the candidates.
      var equipments = new List<UnitModel.Param>();
        Singleton<GlobalDataManager>.I.m_Player.decks.ForEach((DeckModel.Param deck) => {
        var equippedWeapon = from u in deck.units where u.uwId != "0" select u;
        equipments.AddRange(equippedWeapon);
      });

      ListView.mMode = UI_WeaponEditList.MODE.TRADE_MATERIAL;
      ListView.gameObject.SetActive(true);
      ListView.UpdateMoney();
      ListView.Open(m_WeaponTradeCandidates, Vector3.zero, equipments, null);
      ListView.m_OnClickDescription = () => {
        OpenDescription();
      };
      ListView.m_OnClose = (WeaponModel.Param weapon) => {
        // The callback argument is ignored, and the multi-selection is read from the list instead.
        // An empty selection goes back to prize selection, so the detail panel only ever opens
        // with at least one material.
        var selected = ListView.m_SelectWeapons;
        if (selected == null || selected.Count == 0) {
          this.ProcSelectPrize();
          return;
        }
        m_SelectedCosts.AddRange(selected);

        OpenDetail();
      };
    }
    private void CloseWeaponTradeList() {
      this.owner.m_WeaponTradeList.ClearList();
      this.owner.m_WeaponTradeList.gameObject.SetActive(false);
    }
    private void InitTradePrizeList() {
      if (m_WeaponTradePrizeList == null) {
        m_WeaponTradePrizeList = new List<WeaponModel.Param>();
      } else {
        m_WeaponTradePrizeList.Clear();
      }
    }

    private void GeneratePrizeList() {
      // The input-blocking collider stays on during the request. It is cleared on success and
      // under both dialog answers.
      Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
      Singleton<NetworkManager>.I.Request<WeaponTradeListModel>(WeaponTradeListModel.URL, (WeaponTradeListModel ret) => {
        if(ret.Error != App.Network.Error.None) {
          Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
            if( sel == Dialog.Result.Yes ) {
              Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
              this.Close( State.WeaponTop, () => { } );
            }else{
              Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
              SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
            }
          });
          return;
        }
        Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
        // Ids are assigned by position starting at 1, and null entries still use up a number. For
        // example, [A, null, B] gives A=1 and B=3.
        ulong uid = 1;
        foreach (WeaponModel.Param weapon in ret.result.tradeList) {
          if (weapon != null) weapon.UwId = uid;
          uid++;
          // Contains stops the same entry from being added twice to the accumulated list.
          if (weapon != null && !m_WeaponTradePrizeList.Contains(weapon)) {
            m_WeaponTradePrizeList.Add(weapon);
          }
        }

        // The server's material count becomes the selection limit before the list opens.
        owner.m_WeaponTradeList.TRADE_SELECT_MAX = ret.result.materialCnt;
        OpenWeaponTradePrizeList();
      }, string.Empty, 0, false);
    }

    private void InitTradeMaterialCandidate() {
      if (m_WeaponTradeCandidates == null) {
        m_WeaponTradeCandidates = new List<WeaponModel.Param>();
      }
      m_WeaponTradeCandidates.Clear();
    }
    private void GenerateMaterialCandidate() {
      var allWeapons = Singleton<GlobalDataManager>.I.m_Player.stockWeapons;
      // Only weapons with rar above 3 qualify: rar 3 is left out and rar 4 is kept. The results
      // are appended, and the list is only emptied by InitTradeMaterialCandidate.
      var exceptionWeapons = from w in allWeapons where w.rar > 3 select w;

      m_WeaponTradeCandidates.AddRange(exceptionWeapons);
    }

    /// <summary>
    /// 詳細画面の表示
    /// </summary>
    private void OpenDetail() {
      if (m_SelectedPrize == null) {
          this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
      }
      if (m_SelectedCosts == null) {
          this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTop);
      }
      // 下メニュー非表示
      Singleton<OutGameManager>.I.Menu.CloseBottomMenu();

      // データ出し分け
      if (this.m_WeaponDetail != null) {
        GameObject.Destroy(this.m_WeaponDetail.gameObject);
        this.m_WeaponDetail = null;
      }
      // An earlier detail panel is destroyed first. The new one is parented under the trade list.
      GameObject instance = GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_WeaponTradeDetail_v2")) as GameObject;
      instance.transform.parent = this.owner.m_WeaponTradeList.transform;
      instance.transform.localScale = UnityEngine.Vector3.one;
      instance.transform.position = UnityEngine.Vector3.zero;
      this.m_WeaponDetail = instance.GetComponent<UI_WeaponTradeDetail>();

      // The panel is destroyed whichever button is pressed. Decide starts the trade. Cancel
      // restores the bottom menu that was hidden above and returns to material selection.
      this.m_WeaponDetail.m_OnButton = (UI_WeaponTradeDetail d, bool bDecide) => {
        if (this.m_WeaponDetail != null) {
          GameObject.Destroy(this.m_WeaponDetail.gameObject);
          this.m_WeaponDetail = null;
        }
        if (bDecide) {
          // トレード実行
          this.ExecWeaponTrade();
        } else {
          // 下メニュー表示
          Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        
          // トレード素材選択に戻る
          this.ProcSelectMaterials();
        }
      };
      this.m_WeaponDetail.Open(m_SelectedPrize, m_SelectedCosts);
    }

    private void ExecWeaponTrade() {
      if (m_SelectedPrize == null) return;
      if (m_SelectedCosts == null) return;
      this.RequestWeaponTrade();
    }

    private void RequestWeaponTrade() {
      DeckTradeWeaponSendParam send = new DeckTradeWeaponSendParam();
      // The prize is identified by its wId as a string. The materials are identified by their
      // uwIds.
      send.wId = m_SelectedPrize.wId.ToString();
      send.SetMaterialUwIds(m_SelectedCosts);

      Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
      Singleton<NetworkManager>.I.Request<DeckTradeWeaponSendParam, DeckTradeWeaponModel>(DeckTradeWeaponModel.URL, send,
      (DeckTradeWeaponModel ret) => {
        switch (ret.Error) {
          case App.Network.Error.None:
            Singleton<UIManager>.I.CommonUI.FrontalCollider = false;

            var weaponNew = ret.result.tradeWeapon;
            // The first selected material stands in as the old weapon for the animation. It exists
            // because the detail panel is only reached with a non-empty selection.
            var weaponOld = m_SelectedCosts[0];

            this.PlayAnimation(weaponOld, weaponNew);
            // The local stock is replaced with the server's weapon list after the animation has
            // been set up.
            Singleton<GlobalDataManager>.I.m_Player.stockWeapons = ret.result.weapons;
            break;
          // A trade the server refuses shows an OK dialog and sends the player back to prize
          // selection.
          case App.Network.Error.ERR_DECK_NOT_TRADE_WEAPON:
            string message = Singleton<MessageManager>.I.GetMessage(Common_msg.ERR_WEAPON_TRADE_COMMON);
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, message, (Dialog.Result sel) => {
                ProcSelectPrize();
            }, false);
            break;
          default:
            // Any other error offers a retry. Yes resends the same request with the collider still
            // on. No leaves for the Fatal scene.
            Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
              if( sel == Dialog.Result.Yes ) {
                this.RequestWeaponTrade();
              }else{
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
              }
            } );
            break;
          }
        },
        string.Empty, 0);
    }

    private void PlayAnimation(WeaponModel.Param weaponOld, WeaponModel.Param weaponNew) {
      // The playback is stored on the owner before the state switch. When the evolution finishes,
      // control returns to the WeaponTrade state.
      this.owner.m_WeaponCreateExecAction = () => {
        this.owner.m_WeaponShop.PlayEvolution(weaponOld, weaponNew, () => {
          this.owner.m_StateContext.ChangeState( UI_Inn.State.WeaponTrade );
        }, null);
      };
      this.owner.m_StateContext.ChangeState(UI_Inn.State.WeaponTradeExec);
    }

    public override void Close(UI_Inn.State nextState, System.Action onComplete) {
      // Hides the list and plays the shop's Evolution_Out animation before the base close runs.
      this.CloseWeaponTradeList();
      this.owner.m_WeaponShop.Play(UI_WeaponShop.Anim.Evolution_Out, null);
      base.Close(nextState, onComplete);
    }
  }

  /// <summary>
  /// Reuses the enhance-exec state, and its Open also hides m_PlaceInn after the base Open has run.
  /// </summary>
  public class State_WeaponTradeExec : State_WeaponEnhanceExec {

    public State_WeaponTradeExec() {
    }

    public override void Open() {
      base.Open();
      this.owner.m_PlaceInn.SetActive( false );
    }
  }
}
