/*
 * Extends the base drop item with a debris marker and a weapon-type icon chosen from the drop's
 * type and id, then hands the rest to base.Open. Both extras are hidden first, and only the two
 * debris types show them again.
 */
using UnityEngine;

public class UI_ResultDropItem_MD : UI_ResultDropItem
{
    public const string PATH = "Resources_CN/UI/Prefabs/Debris/UI_ResultDropItem_MD";
    [SerializeField] private GameObject m_DebrisIcon = null;
    [SerializeField] private UISprite m_WeaponTypeIcon = null;

    public override void Open(UI_ResultDropItem.DropItemInfo dropItemInfo)
    {
        m_DebrisIcon.SetActive(false);
        m_WeaponTypeIcon.gameObject.SetActive(false);

        if (dropItemInfo.type == DropItemInfo.Type.Item_Debris_Chara)
        {
            m_DebrisIcon.SetActive(true);
            m_WeaponTypeIcon.gameObject.SetActive(true);

            Refer.WeaponType weaponType = CardModel.Param.cIdToWeaponType(dropItemInfo.iId);
            m_WeaponTypeIcon.spriteName = WeaponModel.Param.GetSpriteElmName(weaponType);
        }
        else if (dropItemInfo.type == DropItemInfo.Type.Item_Debris_Weapon)
        {
            m_DebrisIcon.SetActive(true);
            m_WeaponTypeIcon.gameObject.SetActive(true);
            int weaponId         = dropItemInfo.iId;
            // The weapon type is the ten-thousands digit of the id: 123456 / 10000 = 12, and 12 %
            // 10 = 2, which is cast to Refer.WeaponType.
            Refer.WeaponType wpt = (Refer.WeaponType)(weaponId / 10000 % 10);
            m_WeaponTypeIcon.spriteName = WeaponModel.Param.GetSpriteElmName(wpt);
        }
        else if (dropItemInfo.type == DropItemInfo.Type.Card)
        {
            // For cards and weapons the sprite name is set, but the icon stays inactive from the
            // reset at the top.
            Refer.WeaponType weaponType = CardModel.Param.cIdToWeaponType(dropItemInfo.iId);
            m_WeaponTypeIcon.spriteName = WeaponModel.Param.GetSpriteElmName(weaponType);
        }
        else if (dropItemInfo.type == DropItemInfo.Type.Weapon)
        {
            int weaponId = dropItemInfo.iId;

            Refer.WeaponType wpt = (Refer.WeaponType)(weaponId / 10000 % 10);
            m_WeaponTypeIcon.spriteName = WeaponModel.Param.GetSpriteElmName(wpt);
        }
        // Runs after the chain above, so for character debris this sprite name replaces the one
        // derived through cIdToWeaponType.
        if (dropItemInfo.type == DropItemInfo.Type.Item_Debris_Chara)
        {
            m_DebrisIcon.SetActive(true);
            m_WeaponTypeIcon.gameObject.SetActive(true);

            m_WeaponTypeIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(dropItemInfo.iId);

        }
        base.Open(dropItemInfo);
    }
}
