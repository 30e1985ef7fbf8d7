/*
 * Parses weapon-fragment rows into WeaponParam objects and keys them by id. Integers that fail to
 * parse become 0, and columns not named here are ignored.
 */
using System.Collections.Generic;

public class DebrisWeaponTableLoader : DebrisTableLoader<int, DebrisWeaponModel.WeaponParam>
{
    protected override void LoadStrategy(DebrisWeaponModel.WeaponParam result, string key, string element)
    {
        switch (key)
        {
            // fragment id
            case "id":
                TryParseInt(element, out result.id);
                break;

            // name
            case "fragmentName":
                result.fragmentName = element;
                break;

            // weapon data id
            case "weaponId":
                TryParseInt(element, out result.weaponId);
                break;

            // rarity
            case "rarity":
                TryParseInt(element, out result.rarity);
                break;

            // 用于合成的 对应的 Receipt Id
            case "receiptID":
                TryParseInt(element, out result.receipt);
                break;

            // 合成需要的数量
            case "needCount":
                TryParseInt(element, out result.needCount);
                break;
        }
    }

    protected override void PackageStrategy(Dictionary<int, DebrisWeaponModel.WeaponParam> result, DebrisWeaponModel.WeaponParam item)
    {
        // A repeated id makes Add throw, which ends reading of the table.
        result.Add(item.id, item);
    }
}
