/*
 * Fills one debris list cell from a DebrisWeaponModel: weapon image, rarity stars, debris count,
 * element mark and a state badge, and forwards clicks to the callback given to Open. Open stores
 * the model first because every Setup step reads m_WeaponDebris. The image loads asynchronously,
 * so it can appear after the other parts. SetDebrisState is public, so callers can switch the
 * badge after Open.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class UI_DebrisWeaponItem : MonoBehaviour
{
    public enum State
    {
        NONE,
        STATE_SYNTHESIS,    // 합성가능
        STATE_OWNER,        // 소유자
    }
    private const string Weapon_Exist_Sprite = "icon_debris_exist";
    private const string Debris_Can_Sythesis_Sprite = "icon_debris_synthesis";
    [SerializeField] private UITexture m_CharacterTexture = null;
    [SerializeField] private UILabel m_DebrisNum = null;
    [SerializeField] private List<UISprite> m_MarkStarts = null;
    [SerializeField] private UISprite m_MarkWeapon = null;  // 속성표시
    [SerializeField] private UISprite m_DebrisState = null;
    [SerializeField] private GameObject m_DisableShadow = null;
    [SerializeField] private BoxCollider m_Collider = null;

    public Action<UI_DebrisWeaponItem> m_OnClick = null;

    /// <summary>
    /// Starts as a model built from null, so the field is non-null before Open is called.
    /// </summary>
    public DebrisWeaponModel m_WeaponDebris = new DebrisWeaponModel(null);

    public void Open(DebrisWeaponModel weaponModel, Action<UI_DebrisWeaponItem> onClick)
    {
        // A null model leaves the previous model, callback and display unchanged.
        if (weaponModel == null)
            return;

        m_WeaponDebris = weaponModel;
        m_OnClick = onClick;
        SetupCharaIcon();
        SetupRarityStars();
        SetupDebrisNum();
        SetupDebrisState();
        m_MarkWeapon.spriteName = m_WeaponDebris.GetElmIconSpriteName();
    }

    private void SetupCharaIcon()
    {
        Singleton<ResourceManager>.I.LoadAsyncRequest(m_WeaponDebris.GetImagePath(), this, (asset) =>
        {
            if (asset.Error != App.Network.Error.SUCCESS)
            {
                // On a load error the player chooses: Yes repeats the whole request, which can
                // keep looping for as long as Yes is chosen, and No switches to the Fatal out-game
                // scene.
                Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, asset.Error, delegate(Dialog.Result sel)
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
            
            Texture2D tex = asset.asset as Texture2D;
            m_CharacterTexture.mainTexture = tex;
        }, true, false, true);
    }

    private void SetupRarityStars()
    {
        string starSprite = CNFeatureManager.I.GetRarityStarSpriteName(m_WeaponDebris.rarity, false);
        // Shows the first rarity stars and hides the rest; with rarity 3 and five sprites, indices
        // 0 to 2 show starSprite and indices 3 to 4 are hidden. A rarity above the list size
        // simply shows all of them.
        for (int i = 0;i < m_MarkStarts.Count; ++i)
        {
            UISprite star = m_MarkStarts[i];
            star.gameObject.SetActive(i < m_WeaponDebris.rarity);
            if (i < m_WeaponDebris.rarity)
            {
                star.spriteName = starSprite;
            }
        }
    }

    private void SetupDebrisNum()
    {
        // A count of 0 or less hides the label, though its text is still updated.
        m_DebrisNum.gameObject.SetActive(m_WeaponDebris.num > 0);
        m_DebrisNum.text = m_WeaponDebris.num.ToString();
    }

    private void SetupDebrisState()
    {
        UI_DebrisWeaponItem.State state = UI_DebrisWeaponItem.State.NONE;
        // state is always NONE at this point, so the result depends only on CanSynthesis.
        if (state == UI_DebrisWeaponItem.State.NONE
            && m_WeaponDebris.CanSynthesis())
        {
            state = UI_DebrisWeaponItem.State.STATE_SYNTHESIS;
        }
        SetDebrisState(state);
    }

    public void SetDebrisState(UI_DebrisWeaponItem.State state)
    {
        bool visible = false;
        // The shadow is switched off for every state.
        if (m_DisableShadow != null)
        {
            m_DisableShadow.SetActive(false);
        }
        switch (state)
        {
            case UI_DebrisWeaponItem.State.STATE_OWNER:
                m_DebrisState.spriteName = Weapon_Exist_Sprite;
                visible = true;
                break;
            case UI_DebrisWeaponItem.State.STATE_SYNTHESIS:
                visible = true;
                m_DebrisState.spriteName = Debris_Can_Sythesis_Sprite;
                break;
        }
        // NONE, or any value not handled above, hides the badge.
        m_DebrisState.gameObject.SetActive(visible);
    }

    private void OnClick()
    {
        if (m_OnClick != null)
        {
            m_OnClick(this);
        }
    }

    /// <summary>
    /// Toggles touch input through the collider; with no collider assigned this does nothing.
    /// </summary>
    public void TouchEnable(bool enable = true)
    {
        if (m_Collider != null)
        {
            m_Collider.enabled = enable;
        }
    }
}
