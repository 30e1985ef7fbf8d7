/*
 * Holds the purchasable item list response: result carries a banner name and one Info entry per
 * shop product with its prices, crystal count and display text.
 */
using System.Collections.Generic;

/// <summary>
/// ユーザー購入可能商品リストモデル。
/// </summary>
public class UserPurchaseItemListModel : BaseModel
{
    // 結果格納オブジェクト。
    public Param result = new Param();

    /// <summary>
    /// URL取得。
    /// </summary>
    public static string URL = "ajax/gold/purchaseitemlist";

    public class Param
    {
        public List<Info> shopList = new List<Info>();
        public string bannerName = string.Empty;

        public class Info
        {
            public string productId = string.Empty; // 商品ＩＤ
            public string name = string.Empty;
            public int price;
            public int priceIncludeTax;
            public int crystalNum;
            public string iconImg = string.Empty;
            public string desc = string.Empty;
            public bool isMonthCard;
            /// <summary>
            /// Starts at 1 while the other numeric fields start at 0, so an entry the response
            /// leaves unset keeps a factor of one.
            /// </summary>
            public float multiple = 1;
            public int inEvent;
            public int firstBuy;
        }
    }
}
