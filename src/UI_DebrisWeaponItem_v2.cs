/*
 * Shows a weapon debris entry. It starts an asynchronous load of the weapon image, sets the
 * element sprite on an icon that it keeps hidden, and shows one star per rarity point.
 */
using UnityEngine;

public class UI_DebrisWeaponItem_v2 : MonoBehaviour
{
    [SerializeField] UITexture m_WeaponTexture = null;
    [SerializeField] UISprite[] m_RaritySprites = null;
    [SerializeField] UISprite m_WeaponIcon = null;

    public void Open(DebrisWeaponModel weaponDebris)
    {
        string path = WeaponModel.GetImagePath(weaponDebris.weaponId);

        Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, (asset) =>
        {
            // The texture is shown and assigned only when a non-null asset arrives; otherwise the
            // previous texture and visibility stay as they were.
            if (m_WeaponTexture != null && asset != null &&
                asset.asset != null)
            {
                m_WeaponTexture.gameObject.SetActive(true);
                m_WeaponTexture.mainTexture = asset.asset as Texture2D;
            }
        }, true, false, true);

        m_WeaponIcon.gameObject.SetActive(false);

        m_WeaponIcon.spriteName = WeaponModel.Param.GetSpriteElmName(weaponDebris.WeaponType);

        for (int i = 0; i < m_RaritySprites.Length; ++i)
        {
            if (i < weaponDebris.rarity)
            {
                m_RaritySprites[i].gameObject.SetActive(true);
                // Every visible star gets the same sprite, chosen by the total rarity rather than
                // by the index.
                m_RaritySprites[i].spriteName 
                    = CNFeatureManager.I.GetRarityStarSpriteName(weaponDebris.rarity, false);
            }
            else
            {
                m_RaritySprites[i].gameObject.SetActive(false);
            }
        }
    }
}
