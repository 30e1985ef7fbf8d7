/*
 * Holds the market listing from the server and turns each product's comma-separated value string
 * into asset paths, rarity and icon sprite names for display. The nested Request classes give the
 * endpoint and body for listing, refreshing and buying, while Param.MarketInfo.ProductInfo wraps
 * one product on sale. ProductInfo methods first check whether an item is a character or weapon
 * fragment and, if so, defer to debris models fetched through GAME_GLOBAL and cached on the
 * product; otherwise they call the static path builders on CNMarketModel. CheckItemCanPurchase and
 * GetLackCurrencyMsg compare a product's cost with the player's balances and build the matching
 * shortage message.
 */
using System.Collections.Generic;

public class CNMarketModel : BaseModel
{
    /// <summary>
    /// result starts as an empty Param, so crystal and market can be read before a reply fills
    /// them.
    /// </summary>
    public Param result = new Param();

    /// <summary>
    /// 市場タイプ
    /// </summary>
    public enum MarketType : int
    {
        /// <summary>
        /// [DB] 0
        /// 通常(市民通り)
        /// </summary>
        Normal = 0,
        /// <summary>
        /// [DB] 1
        /// 高級(ショッピングストリート)
        /// </summary>
        Senior = 1,
        /// <summary>
        /// [DB] 2
        /// 最高級(高級ショッピングストリート)
        /// </summary>
        Top = 2,
        /// <summary>
        /// [DB] 10
        /// 遺跡市場
        /// </summary>
        Arena = 10,
        /// <summary>
        /// [DB] 20
        /// 対戦市場
        /// </summary>
        Score = 20,
        /// <summary>
        /// none
        /// 空
        /// </summary>
        None = 99,
    }

    /// <summary>
    /// Body for listing markets; marketType defaults to 0, the Normal market.
    /// </summary>
    public class RequestGetMarket
    {
        public static string URL = "/ajax/market/all";
        public int marketType = 0;
    }

	public class RequestRefresh
	{
		public static string URL = "/ajax/market/refresh";
		/// <summary>
		/// Refresh and buy bodies both send nowCrystal, the client's current crystal count, along
		/// with the market type.
		/// </summary>
		public int marketType;
        public int nowCrystal;
	}
    

	public class RequestBuyProduct
	{
		public static string URL = "/ajax/market/buy";
		public int marketType;
		public int goodId;
        public int nowCrystal;
	}

    public class Param
    {
        public int crystal = 0;
        public List<MarketInfo> market = new List<MarketInfo>();

        public class MarketInfo
        {
            public int marketType;

            public string nextAutoRefreshTime = string.Empty;

            public int requiredVipLevel = 0;

            public int nextRefreshGold = 0;

            public List<ProductInfo> goods = new List<ProductInfo>();
            /// <summary>
            /// One product on sale. value is a comma-separated list read by position: field 0 is
            /// the item or weapon ID, field 1 a building name, and field 2 the item category group,
            /// the weapon rarity or the gift package name, depending on entityType.
            /// </summary>
            public class ProductInfo
            {
                public int id = 0;
                public int entityType = 0;
                /// <summary>
                /// Only GetProductId reads entityValue; its first comma field is the item ID used
                /// to look up fragment data.
                /// </summary>
                public string entityValue;
                public int entityNum = 0;
                public string name = "";
                public string desc = "";
                public string value = string.Empty;
                public int currency;
                public int cost = 0;
                public int status = 0;

                /// <summary>
                /// Filled on first use by getFragmentCardInfo and getFragmentWeaponInfo and never
                /// cleared, so a later change to entityValue or entityNum is not reflected once a
                /// model is cached.
                /// </summary>
                private DebrisCardModel m_FragmentCardInfo;
                private DebrisWeaponModel m_FragmentWeaponInfo;

                public enum ProductType : int
                {
                    Money = 2,
                    Crystal = 5,
                    Weapon = 6,
                    Building = 7,
                    Item = 8,
                    Soul = 9,
                    CP = 66,
                    GP = 88,
					Gift = 96,

					Other = 0,
                }

                /// <summary>
                /// Selects which player balance CheckItemCanPurchase compares against cost.
                /// </summary>
                public enum CurrencyType : int
                {
                    Money = 2,
                    Crystal = 5,
                    ScorePoint = 66,
                    ArenaPoint = 88,
                }

                /// <summary>
                /// Looks up the character fragment with the product ID and entityNum on the first
                /// call, then returns the cached model on later calls.
                /// </summary>
                public DebrisCardModel getFragmentCardInfo()
                {
                    if (m_FragmentCardInfo == null)
                    {
                        m_FragmentCardInfo = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebrisSimple(GetProductId(), entityNum);
                    }
                    return m_FragmentCardInfo;
                }

                public DebrisWeaponModel getFragmentWeaponInfo()
                {
                    if (m_FragmentWeaponInfo == null)
                    {
                        m_FragmentWeaponInfo = GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebrisSimple(GetProductId(), entityNum);
                    }
                    return m_FragmentWeaponInfo;
                }

                /// <summary>
                /// Plain casts: an entityType of 3 becomes an unnamed ProductType, matches no
                /// branch below and yields empty paths and rarity 0.
                /// </summary>
                public ProductType ProductType_ { get { return (ProductType)entityType; } }

                public CurrencyType CurrencyType_ { get { return (CurrencyType)currency; } }

                /// <summary>
                /// Character and weapon fragments take their picture from the cached debris model;
                /// every other product, including items of other categories, goes to the static
                /// builder keyed by type and value.
                /// </summary>
                public string GetImagePath()
                {
                    if (ProductType_ == ProductType.Item)
                    {
                        if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
                        {
                            return getFragmentCardInfo().GetImagePath();
                        }
                        else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
                        {
                            return getFragmentWeaponInfo().GetImagePath();
                        }
                    }
                    return CNMarketModel.GetImagePath(ProductType_, value);
                }

                /// <summary>
                /// Fragments use the same GetImagePath as the small image; among the rest only
                /// plain items have a large image, so other types yield an empty string.
                /// </summary>
                public string GetLargeImagePath()
                {
                    if (ProductType_ == ProductType.Item)
                    {
                        if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
                        {
                            return getFragmentCardInfo().GetImagePath();
                        }
                        else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
                        {
                            return getFragmentWeaponInfo().GetImagePath();
                        }
                    }
                    return CNMarketModel.GetLargeImagePath(ProductType_, value);
                }

                /// <summary>
                /// Returns one path, or two for double-sword weapons and fragments, whose second
                /// model comes from GetModelPath(true); types with no prefab add an empty string
                /// rather than nothing.
                /// </summary>
                public List<string> GetModelPath()
                {
                    var modelList = new List<string>();
                    if (ProductType_ == ProductType.Item)
                    {
                        if (GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
                        {
                            modelList.Add(getFragmentCardInfo().GetModelPath());
                        }
                        else if (GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
                        {
                            modelList.Add(getFragmentWeaponInfo().GetModelPath(false));
                            if(getFragmentWeaponInfo().WeaponType == Refer.WeaponType.DoubleSword)
                            {
                                modelList.Add(getFragmentWeaponInfo().GetModelPath(true));
                            }
                        }
                        else
                        {
                            modelList.Add(CNMarketModel.GetModelPath(ProductType_, value));
                        }
                    }
                    else
                    {
                        modelList.Add(CNMarketModel.GetModelPath(ProductType_, value));
                        if(ProductType_ == ProductType.Weapon)
                        {
                            // A temporary WeaponModel.Param with only wId set is built just to
                            // read the WeaponType for that ID.
                            var weaponId = CNMarketModel.ParseIntergerFromString(CNMarketModel._getProductInfoAtIndex(this.value, 0));
                            var Wmodel = new WeaponModel.Param();
                            Wmodel.wId = weaponId;
                            if(Wmodel.WeaponType == Refer.WeaponType.DoubleSword)
                            {
                                modelList.Add(Wmodel.GetModelPath(true));
                            }
                        }
                    }

                    return modelList;
                }

                /// <summary>
                /// Non-item products always give 0; for items the first comma field of entityValue
                /// is parsed, with 0 when it is not a number.
                /// </summary>
                public int GetProductId()
                {
                    string[] values = this.entityValue.Split(',');
                    if (ProductType_ == ProductType.Item)
                    {
                        return CNMarketModel.ParseIntergerFromString(values[0]);
                    }

                    return 0;
                }

                /// <summary>
                /// The category is field 2 of value cast to the enum; for value "1001,0,3" the
                /// result is (CategoryGroup)3, and a missing third field gives None.
                /// </summary>
                public ItemModel.Param.CategoryGroup GetItemCategoryGroup()
                {
                    if (ProductType_ != ProductType.Item)
                    {
                        return ItemModel.Param.CategoryGroup.None;
                    }

                    var categoryStr = CNMarketModel._getProductInfoAtIndex(this.value, 2);
                    if (!string.IsNullOrEmpty(categoryStr))
                    {
                        var idx = CNMarketModel.ParseIntergerFromString(categoryStr);
                        return (ItemModel.Param.CategoryGroup)idx;
                    }

                    return ItemModel.Param.CategoryGroup.None;
                }

                /// <summary>
                /// Weapons read rarity from field 2 of value and fragments from their debris model;
                /// everything else, including non-fragment items, returns 0, which getRaritySprite
                /// turns into no star.
                /// </summary>
                public int getProductRarity()
                {
                    if(ProductType_ == ProductType.Weapon)
                    {
                        var rarityStr = CNMarketModel._getProductInfoAtIndex(this.value, 2);
                        if (!string.IsNullOrEmpty(rarityStr))
                        {
                            var idx = CNMarketModel.ParseIntergerFromString(rarityStr);
                            return idx;
                        }
                        return 0;
                    }
                    else if(ProductType_ == ProductType.Item)
                    {
                        if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
                        {
                            return getFragmentCardInfo().rarity;
                        }
                        else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
                        {
                            return getFragmentWeaponInfo().rarity;
                        }
                        
                    }

                    return 0;
                }

                /// <summary>
                /// Fragments get their icon from the debris model and weapons derive it from the
                /// ID; any other product, or a weapon whose ID does not parse to a positive number,
                /// returns an empty string.
                /// </summary>
                public string getProductTypeSprite()
                {
                    if(ProductType_ == ProductType.Item)
                    {
                        if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
                        {
                            return getFragmentCardInfo().GetWeaponIconSpriteName();
                        }
                        else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
                        {
                            return getFragmentWeaponInfo().GetElmIconSpriteName();
                        }

                    }
                    else if(ProductType_ == ProductType.Weapon)
                    {
                        var weaponId = CNMarketModel.ParseIntergerFromString(CNMarketModel._getProductInfoAtIndex(this.value, 0));
                        if(weaponId > 0)
                        {
                            // The weapon type is the fifth digit from the right of the ID:
                            // 10230001 / 10000 = 1023, and 1023 % 10 = 3, so type 3.
                            return WeaponModel.Param.GetSpriteElmName((Refer.WeaponType)(weaponId/10000%10));
                        }
                    }
                    return string.Empty;
                }

                /// <summary>
                /// Rarities 1 to 5 map to star sprites; 0 or anything above 5 returns an empty
                /// name.
                /// </summary>
                public string getRaritySprite()
                {
                    switch (getProductRarity())
                    {
                        case 1:
                            return "icn_raritystar_01";
                        case 2:
                            return "icn_raritystar_02";
                        case 3:
                            return "icn_raritystar_03";
                        case 4:
                            return "icn_raritystar_04";
                        case 5:
                            return "icn_raritystar_05";
                        default:
                            return string.Empty;
                    }
                }
            };
        };
    };

    /// <summary>
    /// LACK_CRYSTAL through LACK_VIP_LEVEL continue implicitly from 1, so they are 2 to 5; None
    /// means the purchase may proceed.
    /// </summary>
    public enum CheckPurchaseState 
    {
        None = 0,
        LACK_MONEY = 1,
        LACK_CRYSTAL,
        LACK_ARENA_POINT,
        LACK_SCORE_POINT,
        LACK_VIP_LEVEL,
    };


    /// <summary>
    /// Returns the idx-th comma field of productValue, or an empty string when idx is out of range;
    /// "12,shop" at index 2 gives "", which callers test with IsNullOrEmpty.
    /// </summary>
    static string _getProductInfoAtIndex(string productValue, int idx)
    {
        string[] values = productValue.Split(',');
        if(idx < values.Length && idx >= 0)
        {
            return values[idx];
        }

        return string.Empty;
    }

    /// <summary>
    /// Item and weapon IDs are zero-padded, item 123 becoming Item/Images/item_000123.png and
    /// weapon 123 wep_00000123.png; types without a branch give an empty string.
    /// </summary>
    public static string GetImagePath(CNMarketModel.Param.MarketInfo.ProductInfo.ProductType type, string productValue)
    {
        if(type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
        {
            var itemId = ParseIntergerFromString(_getProductInfoAtIndex(productValue, 0));
            return string.Format("Item/Images/item_{0:D6}.png", itemId);
        }
        else if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon)
        {
            var weaponId = ParseIntergerFromString(_getProductInfoAtIndex(productValue, 0));
            return string.Format("Weapon/ThumbnailTextures/wep_{0:D8}.png", weaponId);
        }
        else if(type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Building)
        {
            // Buildings use field 1 as raw text without parsing, so "0,house01" gives
            // Building/ThumbnailTextures/house01.png.
            var buildType = _getProductInfoAtIndex(productValue, 1);
            return string.Format("Building/ThumbnailTextures/{0}.png", buildType);
        }
		else if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Gift)
		{
			// Gift packages use field 2 as the file name.
			var id = _getProductInfoAtIndex(productValue, 2);
			return string.Format("TexturesDL/Activity/Package/{0}.png", id);
		}

        return string.Empty;
    }

    /// <summary>
    /// Only items have a large image, named like the small one with an _l suffix.
    /// </summary>
    public static string GetLargeImagePath(CNMarketModel.Param.MarketInfo.ProductInfo.ProductType type, string productValue)
    {
        if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
        {
            var itemId = CNMarketModel.ParseIntergerFromString(CNMarketModel._getProductInfoAtIndex(productValue, 0));
            return string.Format("Item/Images/item_{0:D6}_l.png", itemId);
        }

        return string.Empty;
    }

    /// <summary>
    /// Mirrors GetImagePath's field choices and padding, but points at prefab files.
    /// </summary>
    public static string GetModelPath(CNMarketModel.Param.MarketInfo.ProductInfo.ProductType type, string productValue)
    {
        if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
        {
            var itemId = ParseIntergerFromString(_getProductInfoAtIndex(productValue, 0));
            return string.Format("Item/Prefabs/item_{0:D6}.prefab", itemId);
        }
        else if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Weapon)
        {
            var weaponId = ParseIntergerFromString(_getProductInfoAtIndex(productValue, 0));
            return string.Format("Weapon/Prefabs/wep_{0:D8}.prefab", weaponId);
        }
        else if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Building)
        {
            var buildType = _getProductInfoAtIndex(productValue, 1);
            return string.Format("Building/Prefabs/{0}.prefab", buildType);
        }
		else if (type == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Gift)
		{
			var id = _getProductInfoAtIndex(productValue, 2);
			return string.Format("TexturesDL/Activity/Package/{0}.prefab", id);
		}

        return string.Empty;
    }

    /// <summary>
    /// Arena markets price in GP and Score markets in CP; every other type, None included, falls
    /// back to the crystal label.
    /// </summary>
    public static string GetMarketUseCurrency(MarketType marketType)
    {
        string result = string.Empty;

        switch(marketType)
        {
            case MarketType.Arena:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_GP);
                break;
            case MarketType.Score:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_CP);
                break;
            default:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_CRYSTAL);
                break;
        }

        return result;
    }

    /// <summary>
    /// Normal, None and any unnamed value share the default normal black-market title.
    /// </summary>
    public static string GetMarketName(MarketType marketType)
    {
        string result = string.Empty;

        switch(marketType)
        {
            case MarketType.Arena:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_TITLE_ARENA);
                break;
            case MarketType.Score:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_TITLE_SCORE);
                break;
            case MarketType.Senior:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_CRYSTAL_BLACKMARKET_SENIOR);
                break;
            case MarketType.Top:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_CRYSTAL_BLACKMARKET_TOP);
                break;
            default:
                result = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_CRYSTAL_BLACKMARKET_NORMAL);
                break;
        }

        return result;
    }

    /// <summary>
    /// The VIP check runs first, so a player short on both VIP level and currency gets
    /// LACK_VIP_LEVEL only. Each balance comparison is strict: with cost 100 and exactly 100
    /// crystals the result stays None. An unknown currency type also yields None.
    /// </summary>
    public static CheckPurchaseState CheckItemCanPurchase(CNMarketModel.Param.MarketInfo.ProductInfo itemInfo, int requireVip = 0)
    {
        var result = CheckPurchaseState.None;

        if(GlobalDataManager.I.m_Player.status.vipLevel < requireVip)
        {
            result = CheckPurchaseState.LACK_VIP_LEVEL;
        }
        else if (itemInfo.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Money)
        {
            if (GlobalDataManager.I.m_Player.status.money < itemInfo.cost)
            {
                result = CheckPurchaseState.LACK_MONEY;
            }
        }
        else if (itemInfo.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.Crystal)
        {
            if (GlobalDataManager.I.m_Player.status.crystal < itemInfo.cost)
            {
                result = CheckPurchaseState.LACK_CRYSTAL;
            }
        }
        else if (itemInfo.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ScorePoint)
        {
            if (GlobalDataManager.I.m_Player.status.point < itemInfo.cost)
            {
                result = CheckPurchaseState.LACK_SCORE_POINT;
            }
        }
        else if (itemInfo.CurrencyType_ == CNMarketModel.Param.MarketInfo.ProductInfo.CurrencyType.ArenaPoint)
        {
            if (GlobalDataManager.I.m_Player.status.arenaPoint < itemInfo.cost)
            {
                result = CheckPurchaseState.LACK_ARENA_POINT;
            }
        }
        return result;
    }

    /// <summary>
    /// Fills the shared not-enough template with the missing currency's name; None and
    /// LACK_VIP_LEVEL have no case and return an empty string.
    /// </summary>
    public static string GetLackCurrencyMsg(CheckPurchaseState state)
    {
        string result = string.Empty;

        switch(state)
        {
            case CheckPurchaseState.LACK_MONEY:
                // Money shortages name the currency with the black-market gold label.
                result = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_CURRENCY_NOT_ENOUGH), 
                                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_BLACKMARKET_GOLD));
                break;
            case CheckPurchaseState.LACK_CRYSTAL:
                result = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_CURRENCY_NOT_ENOUGH),
                                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_CRYSTAL));
                break;
            case CheckPurchaseState.LACK_ARENA_POINT:
                result = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_CURRENCY_NOT_ENOUGH),
                                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_GP));
                break;
            case CheckPurchaseState.LACK_SCORE_POINT:
                result = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.MARKET_CURRENCY_NOT_ENOUGH),
                                            Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CURRENCY_CP));
                break;
        }

        return result;
    }

    /// <summary>
    /// int.TryParse sets result to 0 when str is null, empty or not an integer, so such input
    /// yields 0: "12a" gives 0 and "-5" gives -5.
    /// </summary>
    public static int ParseIntergerFromString(string str, int defaultVal = 0)
    {
        var result = 0;
        int.TryParse(str, out result);
        return result;
    }

   
};
