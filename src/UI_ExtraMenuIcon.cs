/*
 * Runs one menu icon button that is either enabled or disabled, and draws its sprite, badge and
 * disabled notice to match that state. SetIconUseTexture stores the base sprite name.
 * UpdateBtnStatusColor builds the shown name from that stored name, so the texture should be set
 * before SetIconStatus. Until SetIconStatus(true) has run, the badge is kept hidden. When the icon
 * is pressed, it fires OnPushItem if enabled; if disabled, it shows the notice object, and
 * FixedUpdate hides that notice again after about a second.
 */
using UnityEngine;

public class UI_ExtraMenuIcon : UIController {
    // Status
    enum ICON_STATUS{
        Icon_Init,
        Icon_Enabled,
        Icon_Disabled,
    }

    [SerializeField]
    UILabel m_IconDesc;
    [SerializeField]
    GameObject m_MenuButton;
    [SerializeField]
    UIBadge m_BadgeMenu;
    [SerializeField]
    GameObject m_DisableDispObj;
    [SerializeField]
    GameObject m_IconSweep;
    string m_UseTextureName;
    /// <summary>
    /// Starts as Icon_Init, which matches neither early-return case in SetIconStatus, so the first
    /// call always applies and refreshes the sprite.
    /// </summary>
    ICON_STATUS m_IconStatus = ICON_STATUS.Icon_Init;
    /// <summary>
    /// Seconds left before the disabled notice hides itself; reset to 1 whenever the notice is
    /// opened.
    /// </summary>
    float   m_AutoCloseLimit = 1.0f;
    public System.Action OnPushItem = null;

    public void OnDestroy()
    {

    }

    public void Open ()
    {
        // 表示オブジェクトはオフ
        m_IconDesc.gameObject.SetActive(false);
        m_BadgeMenu.SetBadgeVisible(false);
        m_DisableDispObj.SetActive(false);
    }

    public bool CheckUseTexture(string checkTex)
    {
        // Before any texture is set, m_UseTextureName is null, so any non-null checkTex compares
        // false.
        return checkTex.Equals(m_UseTextureName);
    }
    public bool GetBadgeVisible()
    {
        return m_BadgeMenu.GetBadgeVisible();
    }

    public void SetBadgeDispInfo(int dispNum, bool isAlert = false)
    {
        // 強制不可視
        if (m_IconStatus != ICON_STATUS.Icon_Enabled) {
            m_BadgeMenu.SetBadgeVisible(false);
            return;
        }

        if (isAlert)
        {
            m_BadgeMenu.SetAlert();
        } else {
            m_BadgeMenu.SetNum(dispNum);
        }
    }

    public void SetIconUseTexture(string texName)
    {
        UISprite btnSprite = m_MenuButton.GetComponent<UISprite>();
        if (btnSprite != null) {
            btnSprite.spriteName = texName;
        }
        m_UseTextureName    = texName;
    }

    // ボタン押し抑止を設定する
    public void SetIconStatus(bool enabled)
    {
        // Setting the state the icon already has returns early and skips the sprite refresh.
        if ( (m_IconStatus == ICON_STATUS.Icon_Enabled && enabled == true) ||
            (m_IconStatus == ICON_STATUS.Icon_Disabled && enabled == false)) {
            return;
        }
        m_IconStatus = enabled? ICON_STATUS.Icon_Enabled: ICON_STATUS.Icon_Disabled;
        UpdateBtnStatusColor();
    }

    public void SetSweep(bool isSweep)
    {
        m_IconSweep.SetActive(isSweep);
    }

    public void UpdateBtnStatusColor()
    {
        // ボタン取得
        UISprite btnSprite = m_MenuButton.GetComponent<UISprite>();
        if (btnSprite == null) {
            return;
        }

        if (m_IconStatus == ICON_STATUS.Icon_Disabled) {
            // For example, a stored name "icon_a" shows "icon_a_off" while disabled and "icon_a"
            // otherwise, including in the Init state.
            btnSprite.spriteName    = m_UseTextureName + "_off";
        } else {
            btnSprite.spriteName = m_UseTextureName;
        }     
    }
    
    public void SetIconDispText(string descInfo)
    {
        m_IconDesc.text = descInfo;
        m_IconDesc.gameObject.SetActive(true);   
    }

    void OnButton( GameObject buttonObj)
    {
        if (m_IconStatus == ICON_STATUS.Icon_Enabled) {
            OnPushItem();
        } else if (m_DisableDispObj.activeSelf == false) {
            m_DisableDispObj.SetActive(true);
            m_AutoCloseLimit = 1.0f;
        }
    }

    void FixedUpdate()
    {
        // 自動クローズ検査
        if (m_DisableDispObj.activeSelf) {
            m_AutoCloseLimit -= Time.deltaTime;
            // Inside FixedUpdate, Time.deltaTime is the fixed step; at 0.02 s the 1.0 s budget
            // runs out after roughly fifty steps.
            if (m_AutoCloseLimit < 0) {
                m_DisableDispObj.SetActive(false);
            }
        }
    }
}
