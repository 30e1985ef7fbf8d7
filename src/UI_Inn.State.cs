using UnityEngine;
using System;

/// <summary>
/// 宿屋インタフェースコントローラ.
/// </summary>
public partial class UI_Inn : UIController {

  /// <summary>
  /// キャラクタ情報.
  /// </summary>
  [Serializable]
  public class CharacterInfo {
    public string m_UeId;
    public string m_ModelPath = string.Empty;
    public Player m_Character = null;
    /// <summary>キャラクターの親.</summary>
    public GameObject m_CharacterParent;
    //! インデックス.
    public int m_Index;
    //! 配置インデックス.
    public int m_PlacementIndex;
    // カード交換素材の立ち位置
    public static Vector3[] CharaStandPosTable = {
      new Vector3(-1.2f,  0, -1.8f),
      new Vector3( 3.1f,  0, -11f),
      new Vector3(-4.4f,  0, -17f),
      new Vector3(0.75f,  0, -27f),
      new Vector3(100f,0,0),      // だんす主人公
      new Vector3(100f,0,0),
    };
    // カード交換主役の入場(Local)
    public static Vector3 PosTopCharaIn = new Vector3(-14f, 0, -1.8f);
    // カード交換主役の退場(Local)
    public static Vector3 PosTopCharaOut = new Vector3(14f, 0, -1.8f);

    /// <summary>
    /// A null or empty m_UeId means this slot has no character.
    /// </summary>
    public bool IsValid() {
      return !string.IsNullOrEmpty(m_UeId);
    }

    public UnitModel.Param m_Unit {
      get {
        // Looked up in the current deck on every access. Returns null when no unit has this ueId.
        return Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find((UnitModel.Param u) => { return u.ueId == m_UeId; });
      }
    }
  }

  /// <summary>
  /// ステートID.
  /// </summary>
  public enum State {
    /// <summary>
    /// Values are implicit, so inserting a member renumbers every later one. New states go at the
    /// end.
    /// </summary>
    None,                 // なし
    InnEnter,             // 宿屋入場
    InnTop,               // 宿屋トップ
    InnCardEdit,          // カード編集
    InnFollowerEdit,      // 仲間編集
    InnWeaponEdit,        // 装備編集
    InnExit,              // 宿屋退場
    InnAccessoryEdit,     // アクセサリ画面
    CardTrade,            // カード交換素材選択
    CardTradeExec,        // カード交換素材演出中
    WeaponEnter,          // 鍛冶屋入場
    WeaponTop,            // 鍛冶屋トップ
    WeaponEnhance,        // 強化
    WeaponEnhanceExec,    // 強化演出中
    WeaponEvolution,      // 進化
    WeaponEvolutionExec,  // 進化演出中
    WeaponSell,           // 武器売却
    WeaponExit,           // 鍛冶屋退場
    WeaponTrade,          // 鍛冶屋トレード
    WeaponTradeExec,      // 鍛冶屋トレード演出
    TownCanvas,           // 街(カード編集から直接移る先; 状態クラスなし)
  }
}
