/*
 * Maps each column of the card-fragment table onto a CardParam field and stores the finished row
 * under its id. Cells that are not valid integers become 0 through TryParseInt, and columns with
 * any other name are ignored.
 */
using System.Collections.Generic;

public class DebrisCharaTableLoader : DebrisTableLoader<int, DebrisCardModel.CardParam>
{
    protected override void LoadStrategy(DebrisCardModel.CardParam result, string key, string element)
    {
        switch (key)
        {
            // fragment id
            case "id":
                TryParseInt(element, out result.id);
                break;

            // name
            case "fragmentName":
                // The base loader strips every space from the row before splitting, so a name
                // never contains spaces.
                result.fragmentName = element;
                break;

            // chara data id
            case "cardId":
                TryParseInt(element, out result.cardId);
                break;

            // rarity
            case "rarity":
                TryParseInt(element, out result.rarity);
                break;

            // 用于合成的 对应的 Receipt Id
            case "receipt":
                TryParseInt(element, out result.receipt);
                break;

            // 合成需要的数量
            case "combindNeedCount":
                TryParseInt(element, out result.combindNeedCount);
                break;

            // 彩虹升级提供的经验
            case "rainbowExp":
                TryParseInt(element, out result.rainbowExp);
                break;
        }
    }

    protected override void PackageStrategy(Dictionary<int, DebrisCardModel.CardParam> result, DebrisCardModel.CardParam item)
    {
        // Dictionary.Add throws on a repeated id, including two rows whose id failed to parse and
        // became 0; this call is outside the base loader's try, so the exception ends reading of
        // the table.
        result.Add(item.id, item);
    }
}
