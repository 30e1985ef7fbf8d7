/*
 * Parses synthesis-receipt rows into SynthesisReceiptModel objects and keys them by id. The card,
 * weapon and rune receipt tables all use it. Unlisted columns are skipped, and integers that fail
 * to parse become 0.
 */
using System.Collections.Generic;

public class DebrisReceiptTableLoader : DebrisTableLoader<int, SynthesisReceiptModel>
{
    protected override void LoadStrategy(SynthesisReceiptModel result, string key, string element)
    {
        switch (key)
        {
            // id
            case "id":
                TryParseInt(element, out result.id);
                break;

            // receipt id
            case "receiptId":
                TryParseInt(element, out result.receiptId);
                break;

            // resource Type
            case "resourceType":
                TryParseInt(element, out result.resourceType);
                break;

            // resource Id
            case "resourceId":
                TryParseInt(element, out result.resourceId);
                break;

            // 合成需要的数量
            case "resourceCount":
                TryParseInt(element, out result.resourceCount);
                break;
        }
    }

    protected override void PackageStrategy(Dictionary<int, SynthesisReceiptModel> result, SynthesisReceiptModel item)
    {
        // A repeated id makes Add throw, which stops the rest of the table from loading.
        result.Add(item.id, item);
    }
}
