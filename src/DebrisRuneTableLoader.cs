/*
 * Parses rune-fragment rows into RuneParam objects. Unlike the other fragment loaders, it keys
 * each finished row by its fragmentRarity rather than its id.
 */
using System.Collections.Generic;

public class DebrisRuneTableLoader : DebrisTableLoader<int, DebrisRuneModel.RuneParam>
{
    protected override void LoadStrategy(DebrisRuneModel.RuneParam result, string key, string element)
    {
        switch (key)
        {
            // fragment id
            case "id":
                TryParseInt(element, out result.id);
                break;

            // rune data id
            case "runeId":
                TryParseInt(element, out result.runeId);
                break;

            // rarity
            case "fragmentRarity":
                TryParseInt(element, out result.fragmentRarity);
                break;

            // 合成需要的数量
            case "needCount":
                TryParseInt(element, out result.needCount);
                break;

            // 用于合成的 对应的 Receipt Id
            case "receiptId":
                TryParseInt(element, out result.receiptId);
                break;
        }
    }

    protected override void PackageStrategy(Dictionary<int, DebrisRuneModel.RuneParam> result, DebrisRuneModel.RuneParam item)
    {
        // Keyed by rarity, so the table may hold at most one fragment per rarity; a second row
        // with the same rarity, or two rows whose rarity failed to parse and became 0, makes Add
        // throw.
        result.Add(item.fragmentRarity, item);
    }
}
