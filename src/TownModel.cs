/*
 * Holds the town state returned for a town-info request, along with nested request types for
 * related town calls. Param gathers ship and sky settings, carpenter counts, feature and mission
 * flags, mission tokens and expiry times, and lists of built buildings, walking cards, keep
 * entries and materials. BuiltBuildingInfo stores one building's state and resolves its fountain
 * figures. Each fountain getter looks in eventList for an event whose window contains the current
 * time and uses that event's values, otherwise the building's own. Copy duplicates a building,
 * including fresh copies of its events.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TownModel : BaseModel
{
    public class Param
    {
#region フィールド
        /// <summary>
        /// True only when shipVariation is exactly 1; 0, 2 or a negative value all read as false.
        /// </summary>
        public bool IsVariation { get { return shipVariation == 1; } }
		public int		shipVariation;			// 船の改装（1:改装済み）
		/// <summary>
		/// Stores a ShipThemeOrderType as its int value: -1 Unknown, 0 None, 1 Night.
		/// </summary>
		public int		shipThemeOrder;			// 船の模様替え（TownModel.ShipThemeOrderType）
		public string	shipModel;				// 船のモデル名
		public string	skyModel;				// 空のモデル名
		public string	bgmName;				// BGM
		public int		carpenterNum;			// 大工の数
		public int		crystalForCarpenter;	// 大工をアンロックするのに必要なクリスタルの数
		public int		regionId;				// 領土ID
		public bool		carpenterFull;			// 大工が全員集まっているか
        public bool     isExploreOpen;          // 冒険マップ開いているか
        public List<int> extraCarpenterInfo;    // 追加カーペンター情報
        public int enableFriendCity;            // 友達の町機能が開放されているか
        public int enableShopList;              // ショップリスト機能が開放さているか
        public int hasTownMission;              // 街ミッションが届いているか
        public int hasTownMissionNew;           // 新規の未受信の街ミッションが届いているか
        public int hasTownMissionClear;         // クリア可能な街ミッションが届いているか
        /// <summary>
        /// Starts as an empty string rather than null, and the two expiry objects below are also
        /// created up front, so a fresh Param holds no null in these three fields.
        /// </summary>
        public string townMissionAccessToken = String.Empty;    // 街ミッション参照用の鍵
        public WcatDateTime townMissionClearExpire = new WcatDateTime();    // クリア街ミッションをGETできるまでの時間
        public WcatDateTime townMissionNewExpire = new WcatDateTime();      // 新規の未受信の街ミッションをGETできるまでの時間
        public bool exploreTutorial;            // 探索チュートリアルを受けているか
        public int enableUnion;                 // クラン機能が開放されているか
        public int isOpenUnion;                 // クランを持っているか
        public int unionOpenLv;                 // クラン機能の開放レベル
        /// <summary>
        /// Takes the value of the static DefaultMultiBuildingNum at the moment a Param is
        /// constructed; changing that static afterwards leaves existing instances unchanged.
        /// </summary>
        public int buildNum = DefaultMultiBuildingNum;    // 大工数

		public List<string>				regionModels = new List<string>();					// 領域のモデル名
		public List<BuiltBuildingInfo>	userCityBuildingArr = new List<BuiltBuildingInfo>();// 所持している街の建物情報
		public List<WalkCardInfo>		walkCardArr = new List<WalkCardInfo>();				// 街を歩くカード情報
		public List<KeepInfo>			keepList = new List<KeepInfo>();					// 預かり所で受け取れる建物の情報
        public List<MaterialInfo>        materialList = new List<MaterialInfo>();               // 素材屋で受け取れる素材情報
#endregion

        /// <summary>
        /// Holds a date as three raw fields; nothing here parses or compares them, and a new
        /// instance leaves both strings null and timezone_type at 0.
        /// </summary>
        public class WcatDateTime
        {
            public string date;
            public int timezone_type;
            public string timezone;
        }
    }
	public class BuiltBuildingInfo
	{
		public int	ubId;			// UBID
		public int	bId;			// 建物ID
		public int	bLevel;			// 建物レベル
		public int	posX;			// X座標	
		public int	posZ;			// Z座標
		public int	status;			// 状態
		public int	rotation;		// 建物（とか、装飾品）の回転状態0～3
		public string buildRestTime;	// 残り時間
		public string spendTime;		// 経過時間
        public DateTime updatedTime;    // 最終更新時間（クリスタル毎秒取得のため）
        /// <summary>
        /// Defaults to a 1970 timestamp string rather than null, as do cafeNextHavestTime and the
        /// event start and end times, so a new instance always holds a parseable string here.
        /// </summary>
        public string stoneCollectExpectedDate = "1970-01-01 00:00:00";

        public List<CoinFountainData> eventList = new List<CoinFountainData>();
        public int crystal;			// 採取クリスタル
        public int goldBase;		// 採取する金量基準値
        public int criticalRate;    // クリティカル率
        public int criticalEffect;  // クリティカル効果

        public int wishLeft;
        public int wishTotal;
        public int leastVipLevel;	// クリティカル発生に必要なVIP度
        public int leastWishTime;	// クリティカル発生に必要な前回祈祷からの時間（s）

        public string cafeNextHavestTime = "1970-01-01 00:00:00";
        public int occupied;		// 0:使用不可, 1:使用可(DB登録), 2:使用中

        public BuiltBuildingInfo()
        {
            // Stamps local time at construction; Copy later overwrites it with the source
            // building's value.
            updatedTime = DateTime.Now;
        }

        public bool IsCoffeeBarUsing()
        {
            return this.occupied == 1;
        }

        public bool IsCoffeeBarCanReceive()
        {
            // Only occupied == 1 can be received; 0 and 2 return false before any time is parsed.
            if (this.occupied != 1)
            {
                return false;
            }

            var receiveTime = TownManager.GetDateTimeFromString(this.cafeNextHavestTime);
            // Receivable once the next harvest time is at or before now: a harvest time 5 seconds
            // in the past gives a negative tick difference, and one equal to now gives 0, so both
            // return true.
            return receiveTime.Ticks - TownManager.GetNowDateTime().Ticks <= 0;
        }

        /// <summary>
        /// イベント中の金の噴水に変化が起こっているか
        /// </summary>
        public bool IsGoldFountainWishEventOpen()
        {
            return GetCoinFountainEventData() != null;
        }

        /// <summary>
        /// 金の噴水に現在開催中のイベントデータがある場合、そのイベントデータを返す
        /// </summary>
        public CoinFountainData GetCoinFountainEventData()
        {
            // An empty list returns null without reading the clock.
            if (this.eventList.Count <= 0)
            {
                // 未登録
                return null;
            }

            // The clock is read once, so every event is tested against the same instant.
            var nowDate = TownManager.GetNowDateTime();
            foreach (var info in this.eventList)
            {
                // 開始時間と終了時間の間にあるか
                var startDate = TownManager.GetDateTimeFromString(info.startTime);
                var endDate = TownManager.GetDateTimeFromString(info.endTime);

                // Both bounds are inclusive, so an event that ends or starts exactly now still
                // matches. The first match in list order is returned, so when events overlap the
                // earlier entry wins.
                if ((nowDate - endDate).TotalSeconds <= 0)
                {
                    if ((nowDate - startDate).TotalSeconds >= 0)
                    {
                        return info;
                    }
                }
            }

            // 該当なし
            return null;
        }

        /// <summary>
        /// クリスタル量を調べる
        /// </summary>
        public int CoinFountainCrystal
        {
            get
            {
                // Falls back to the building's own crystal only when no event is active; an active
                // event's value replaces it even when that value is 0.
                var eventData = GetCoinFountainEventData();
                if (eventData == null)
                {
                    return this.crystal;
                }

                return eventData.crystal;
            }
        }

        /// <summary>
        /// GOLD量を調べる
        /// </summary>
        public int CoinFountainGoldBase
        {
            get
            {
                // Same fallback rule as CoinFountainCrystal, applied to the gold base.
                var eventData = GetCoinFountainEventData();
                if (eventData == null)
                {
                    return this.goldBase;
                }

                return eventData.goldBase;
            }
        }

        /// <summary>
        /// クリティカル効果を調べる
        /// </summary>
        public int CoinFountainCriticalEffect
        {
            get
            {
                var eventData = GetCoinFountainEventData();
                var result = (eventData != null) ? eventData.criticalEffect : this.criticalEffect;
                // Rescales the raw effect: 15000 gives (15000-10000)/100 = 50, 10050 gives 0.5
                // floored to 0, and 9950 gives -0.5 floored to -1, so raw values below 10000 come
                // out negative.
                return Mathf.FloorToInt((result - 10000) / 100f);
            }
        }

		public void Copy( BuiltBuildingInfo info )
		{
			// Overwrites this object in place rather than replacing it, so any code holding a
			// reference to it sees the new values.
			ubId				= info.ubId;
			bId					= info.bId;
			bLevel				= info.bLevel;
			posX				= info.posX;
			posZ				= info.posZ;
			status				= info.status;
			buildRestTime		= info.buildRestTime;
			spendTime			= info.spendTime;
            updatedTime         = info.updatedTime;
            stoneCollectExpectedDate = info.stoneCollectExpectedDate;
            
            // The list is cleared first, then events are appended as new objects. Copying
            // twice into the same target therefore leaves no duplicate events.
            this.eventList.Clear();
            foreach (var eventInfo in info.eventList)
            {
                // Each event is a new CoinFountainData filled field by field, so the two buildings
                // share no event objects and a later edit to one doesn't reach the other.
                var newInfo = new CoinFountainData();
                newInfo.Copy(eventInfo);
                this.eventList.Add(newInfo);
            }

            wishLeft		    = info.wishLeft;
            wishTotal           = info.wishTotal;
            criticalRate		= info.criticalRate;
			criticalEffect		= info.criticalEffect;

            cafeNextHavestTime  = info.cafeNextHavestTime;
            occupied            = info.occupied;
            leastVipLevel       = info.leastVipLevel;
            leastWishTime       = info.leastWishTime;
        }

        /// <summary>
        /// イベント期間中の金量やクリスタル量、クリティカル関連について
        /// </summary>
        public class CoinFountainData
        {
            public string startTime = "1970-01-01 00:00:00";
            public string endTime = "1970-01-01 00:00:00";
            public int crystal;         // 採取クリスタル
            public int goldBase;        // 採取する金量基準値
            public int criticalRate;	// クリティカル率
            public int criticalEffect;  // クリティカル効果

            /// <summary>
            /// コピー
            /// </summary>
            public void Copy(CoinFountainData data)
            {
                this.startTime = data.startTime;
                this.endTime = data.endTime;
                this.crystal = data.crystal;
                this.goldBase = data.goldBase;
                this.criticalRate = data.criticalRate;
                this.criticalEffect = data.criticalEffect;
            }
        }
	}



    /// <summary>
    /// 受け取れる準備が整っている素材建物
    /// </summary>
    public class KeepInfo
    {
        public int bId;
        public int bLevel;
        public int num;
    }

    /// <summary>
    /// 受け取れる準備が整っている素材
    /// </summary>
	public class MaterialInfo
	{
		public int		bId;
		public int		num;
	}

	public class WalkCardInfo
	{
        /// <summary>
        /// Held as a decimal string with default "0"; UcId converts it in both directions.
        /// </summary>
        public string ucId = (0).ToString();

        public ulong UcId 
        {
            get
            {
                // ulong.Parse throws on null, non-numeric text, or a negative or too-large value,
                // so a bad ucId only shows up when UcId is first read.
                return ulong.Parse(ucId);
            }
            set
            {
                // Setting a number and then reading UcId returns the same number, because its
                // decimal text parses back exactly.
                ucId = value.ToString();
            }
        }
        public bool evolevFlag;
        public int greetFlag;
		public CardModel.Param	card;
        public List<EvoluCosts> costs = new List<EvoluCosts>();
        public List<EvoluCosts> costs2 = new List<EvoluCosts>();
        public bool evolveFlag2;
    }

    public class EvoluCosts
    {
        public int iId;
        public string name;
        public int num;
    }

    // ユーザを引数にもたせる
    public class RequestFriendTownInfo
    {
        public static string path = "ajax/city/friendinfo";
        public int friendUserId;
    }

    // 素材合成リクエスト
    public class ComposeMaterial
    {
        int bId;
        int num;
    }

    // アイテム合成リクエスト
    public class ComposeItem
    {
        int bId;
        int num;
    }

    /// <summary>
    /// A mutable static shared by every instance, so reassigning it affects all later uses, as with
    /// the other path fields.
    /// </summary>
    public static string path = "ajax/city/info";
    /// <summary>
    /// Also a mutable static; Param.buildNum copies it when each Param is constructed.
    /// </summary>
    public static int DefaultMultiBuildingNum = 10;

    public class ChangeTheme
    {
        /// <summary>
        /// Defaults to -1, the same value as ShipThemeOrderType.Unknown.
        /// </summary>
        public int shipThemeOrder = -1;
    }

    public enum ShipThemeOrderType
    {
        Unknown = -1,
        None = 0,	// 飾りつけなし
        Night,		// 夜


        /// <summary>
        /// Max follows Night, so it equals 2, one past the last theme.
        /// </summary>
        Max,
    }

    /// <summary>
    /// Created eagerly so a new model never starts with a null result.
    /// </summary>
    public Param result = new Param();
}
