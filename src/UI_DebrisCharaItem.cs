/*
 * Shows one card debris entry. Open stores the model and the click callback, then fills in the
 * character icon (loaded asynchronously), the rarity stars, the count, the state icon and the
 * weapon mark. A tap on the item's collider is passed to the stored callback with the item itself.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 欠片人物のアイテム.
public class UI_DebrisCharaItem : MonoBehaviour
{
    #region 欠片アイテムstate
    
    public enum State
    {
        NONE = 0,
        STATE_SYNTHESIS, // 合成可能.
        STATE_OWNER,     // 所持数.
    }
    #endregion
    #region 静的
    
    private const string Card_Exist_Sprite   = "icon_debris_exist";
    private const string Debris_Can_Sythesis_Sprite = "icon_debris_synthesis";
    #endregion
    
    // カードの欠片の情報.
    public DebrisCardModel m_CardDebris = new DebrisCardModel();
    
    // クリック通知.
    public Action<UI_DebrisCharaItem> m_OnClick = null;
    
    #region SerializeField
    
    // 画像.
    [SerializeField]
    private UITexture m_CharacterTexture;
    
    // テキスト:所持枚数.
    [SerializeField]
    protected UILabel m_DebrisNum;
    
    // レアリティを表示するモデルを持つ.
    [SerializeField]
    private List<UISprite> m_MarkStarts;
    
    // 武器の画像.
    [SerializeField]
    private UISprite m_MarkWeapon;
    
    // 欠片状態.
    [SerializeField]
    private UISprite m_DebrisState;
    
    // シャドー画像(カードの所持状態によってコレクション状態の暗背景を表示する.).
    [SerializeField]
    private GameObject m_DisableShadow;
    
    // コライダー.
    [SerializeField]
    private BoxCollider m_Collider;
    #endregion
    #region メソッド
    
    /// <summary>
    /// 欠片アイテムの展開.
    /// </summary>
    /// <param name="cardModel">カードの欠片情報.</param>
    /// <param name="onClick">欠片をクリック時の通知.</param>
    public virtual void Open(DebrisCardModel cardModel, Action<UI_DebrisCharaItem> onClick)
    {
        // A null model is ignored, so the previous model and callback stay in place.
        if (cardModel == null)
        {
            return;
        }
        m_CardDebris = cardModel;
        m_OnClick    = onClick;
        
        SetupCharaIcon();
        SetupRarityStars();
        SetupDebrisNum();
        SetupDebrisState();
        m_MarkWeapon.spriteName = m_CardDebris.GetWeaponIconSpriteName();
    }
    
    /// <summary>
    /// キャラアイコンをセットアップする.
    /// </summary>
    private void SetupCharaIcon()
    {
        // On a load error, the player is asked Yes or No. Yes calls this method again to retry,
        // and No moves to the fatal scene.
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_CardDebris.GetImagePath(), this, (AssetModel asset) =>
        {
            if (asset.Error != App.Network.Error.NONE)  
            {
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, (Dialog.Result sel) =>
                {
                    if (sel == Dialog.Result.Yes)
                    {
                        SetupCharaIcon();
                    }
                    else
                    {
                        SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    }
                });
                return;
            }
            
            var charaIcon = asset.asset as Texture2D;
            m_CharacterTexture.mainTexture = charaIcon;
        }, true);
    }
    
    /// <summary>
    /// カード希少度のセットアップ.
    /// </summary>
    private void SetupRarityStars()
    {
        // Star i is shown when i is below the rarity, so rarity 3 shows the first three stars.
        // Every star gets the sprite for that rarity, and null entries are skipped.
        for (int i = 0;i<m_MarkStarts.Count; i++)
        {
            var start = m_MarkStarts[i];
            if (start == null)
            {
                continue;
            }
            
            start.gameObject.SetActive(i < m_CardDebris.rarity);
            start.spriteName = CNFeatureManager.I.GetRarityStarSpriteName(m_CardDebris.rarity);
        }
    }
    
    /// <summary>
    /// カードの枚数を設定する.
    /// </summary>
    private void SetupDebrisNum()
    {
        // A count of 0 hides the label, but its text is still set.
        m_DebrisNum.gameObject.SetActive(m_CardDebris.num > 0);
        m_DebrisNum.text = m_CardDebris.num.ToString();
    }
    /// <summary>
    /// カードの欠片の状態を判断して設定する.
    /// </summary>
    private void SetupDebrisState()
    {
        UI_DebrisCharaItem.State state = State.NONE;
        // Owning the card takes priority: synthesis is checked only when the card is not owned.
        if (m_CardDebris.IsCardExist())
        {
            state = State.STATE_OWNER;
        }
        if (state == State.NONE && m_CardDebris.CanSynthesis())
        {
            state = State.STATE_SYNTHESIS;
        }
        SetDebrisState(state);
    }
    
    /// <summary>
    /// カードの欠片の状態をもとに表示制御をする.
    /// </summary>
    /// <param name="state">カードの欠片の状態.</param>
    public void SetDebrisState(UI_DebrisCharaItem.State state)
    {
        bool isShow = false;
        // シャドーはデフォルトFalse.
        if (m_DisableShadow != null)
        {
            // The shadow is reset first, so only the owned state turns it on.
            m_DisableShadow.SetActive(false);
        }
        
        // NONE matches neither case, so isShow stays false and the state icon is hidden.
        switch (state)
        {
            case State.STATE_OWNER :
                m_DebrisState.spriteName = "icon_debris_exist";
                isShow = true;
                if (m_DisableShadow != null)
                {
                    m_DisableShadow.SetActive(true);
                }
                break;
            
            case State.STATE_SYNTHESIS :
                isShow = true;
                m_DebrisState.spriteName = "icon_debris_synthesis";
                break;
        }
        
        m_DebrisState.gameObject.SetActive(isShow);
    }
    
    /// <summary>
    /// タッチエリア：クリック時に呼ばれる.
    /// </summary>
    private void OnClick()
    {
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }
    
    /// <summary>
    /// タッチの有効・無効を切り替える.
    /// </summary>
    public void TouchEnable(bool enable = true)
    {
        // Passing no argument enables touch. A missing collider is ignored.
        if (m_Collider != null)
        {
            m_Collider.enabled = enable;
        }
    }
    
    /// <summary>
    /// 所持数を非表示にする.
    /// </summary>
    public void HideNum()
    {
        m_DebrisNum.gameObject.SetActive(false);
    }
    #endregion
}
