/*
 * Reply shape for VIP info: result is a list of VipInfo entries, each giving a level, the gold
 * required, the extra counts granted, int flags for god gacha and the two black markets, a
 * description, rewards and a gift package.
 */
using System.Collections.Generic;

public class VipInfoModel : BaseModel
{
    public static string URL = "ajax/vip/vipinfo";

    public List<VipInfo> result = new List<VipInfo>();

    public class VipInfo
    {
        public int level;
        public int requireGold;
        public int extraAutoBattleTimes;
        public int extraPvpTimes;
        public int extraVipQuestTimes;
        public int extraCost;
        public int extraTownWorker;
        public int godGachaEnable;
        public int advancedBlackMarketEnable;
        public int secretBlackMarketEnable;
        public string description;
        /// <summary>
        /// giftPack has no initializer, so it is null on a new VipInfo, unlike the rewards list.
        /// </summary>
        public VipPackage giftPack;
        public List<VipRewardTemplate> rewards = new List<VipRewardTemplate>();
        
        public class VipPackage
        {
            public int giftPackId;          //!< ギフトパッケージＩＤ
            public int currencyType;        //!< 購入通貨種別
            public int totlaPrice;          //!< ギフトパッケージ総額
            public int vipLevel;            //!< vipレベル制限開放
            public int isPurchased;         //!< 購入済（1:購入済、0:未購入）
            public List<VipRewardTemplate> rewards = new List<VipRewardTemplate>();   //!< 報酬詳細情報
        }
    }
}
