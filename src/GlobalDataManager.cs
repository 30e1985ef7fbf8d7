/*
 * Holds the game's process-wide state in one Singleton MonoBehaviour: the player, the config, the
 * current world, area and quest selections, download flags, and a persisted CommonSaveData block.
 * On Awake it loads several power tables, then reads the config and CommonSaveData through
 * SaveData. If that read fails it recreates defaults, and it then sets the frame rate and sleep
 * timeout. Pausing or quitting goes through ApplicationSuspend, which deletes app-argument
 * PlayerPrefs keys, registers local notifications and writes the config and common save data back.
 * Coroutine loaders pull master data through ResourceManager into fields here and switch to the
 * Fatal out-game scene on failure; ClearCache and SoftReset reset state and reload the empty
 * scene.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using App;
using System.IO;
using System.Text;

/// <summary>
/// ゲーム内でデータを保持するクラス
/// こいつがBIBLEだ
/// </summary>
public class GlobalDataManager : Singleton<GlobalDataManager>
{
	public const int HandUnitMaxNum = 4;
	public const int CardId_Hero = 10100000;
	public const int CardId_Heroine = 20600000;
	public const int CardId_Rival = 10400010;
	public const int CardId_meliae = 50100010;
	public const int CardId_Funassyi_globe = 10200920;
	public const int CardId_Funassyi_sword = 10100930;

	/// <summary>
	/// Raised by the UseSplitBundle setter when a previously known value is replaced by a different
	/// one; nothing in this class clears it.
	/// </summary>
	public bool NeedReboot;
	public bool m_IsResetUser = false;

	//探索
	public bool isExploreOpen;
	public static readonly float Epsilon = 0.00001f;
	public bool exploreTutorial; //仕様的に都度探索解放状態を取得するので、isExploreOpenが何度も変わってしまうため暫定
	public bool resumeExploreList = false; //探索リストへの復帰フラグ
	public bool isShowTownMissionShortCut = false; //タウンミッションを街コマンドへ表示するか
	public bool isEnableFollowMatch = false; //パーティ協力クエストを有効にするか
	public static readonly string EXPLORE_TUTORIAL_TOWN_TALK = "talk_explore_appear";
	public static readonly string EXPLORE_TUTORIAL_IN_SHIP = "explore_start_in_ship";

	public UI_Task.TaskModel m_Task = null;
	public bool m_VipUpCheck = false;
	public bool DL_IsBeginToDownload;
	public bool DL_Over_Hint;
	public bool DL_IsDownLoadFile;
	public bool DL_IsUzipFile;
	public bool DL_DownloadScene;
	public int DL_Version;
	public bool DL_LoadingVersion;
	public string DL_VersionZip = string.Empty;
	public int DL_RemainTotalSize;
	public int DL_NowSize;
	public bool DL_VoiceNow;
	public int DL_DownloadID;
	public List<string> DL_DownloadFiles = new List<string>();
	public List<int> DL_DownloadSize = new List<int>();

	public bool SI_Hiden;
	public bool SI_Tutorual;
	public DeckModel.Param DL_Deck = new DeckModel.Param();
	/// <summary>
	/// Filled in Awake with green, red and magenta in ColorType order, so GetDefaultColor gives
	/// green for PlayerHp, red for EnemyHp and magenta for PlayerSp; it stays null until Awake has
	/// run.
	/// </summary>
	public Color[] colors	= null;
	/// <summary>
	/// Awake builds this from colors, so its first two entries equal colors[0] and colors[1],
	/// followed by blue and yellow; colors must be assigned before it.
	/// </summary>
	public Color[] TeamColors = null;
	public GuildInfoModel guildInfoModel;

	/// <summary>
	/// 成長の礎
	/// </summary>
	public GrowthFoundationListModel growthFoundationListModel = null;

	/// <summary>
	/// 中国アカウント情報保存用
	/// key：PlatformKey
	/// </summary>
	public Dictionary<string , CommonSaveData > m_AccountSaveDatas = null;
    /// <summary>
    /// Three-state backing field: null means no value has been set since start or since
    /// ResetSplitBundleFlag, which lets the setter tell a first assignment from a change.
    /// </summary>
    private bool? useSplitBundle;  // .assetをバンドリングして、ロードの際に分割したものを接続して使うかどうか
    /// <summary>
    /// true:.assetをバンドリングして、ロードの際に分割したものを接続して使う
    /// false:.assetを複数の.assetファイルに分割してバンドリングして、そのファイルを結合することなく使う
    /// </summary>
    public bool UseSplitBundle {
        // A null backing value reads as false.
        get { return (useSplitBundle!=null && (bool)useSplitBundle); }
        set { 
            // 以前と違う場合はリブート
            if (useSplitBundle!=null && (bool)useSplitBundle != value ) {
                NeedReboot = true;
            }
            useSplitBundle = value; 
        }
    }
	
	/// <summary>
	/// 探索にて、クエスト出発時に使用したデッキ
	/// </summary>
	public DeckModel.Param m_ExploreDeckForQuest = null;
	
	/// <summary>
	/// クエストが、探索によるものかのフラグ
	/// </summary>
	public bool isExploreQuest = false;
	
	/// <summary>
	/// 探索報酬計算用
	/// </summary>
	public float weightLv = 1f;
	/// <summary>
	/// 探索報酬計算用
	/// </summary>
	public float weightRarity = 1f;
	/// <summary>
	/// 探索獲得予定クリスタ/秒
	/// </summary>
	public int crystalPerSecondsExplore = 0;

	/// <summary>
	/// インゲーム中の武器編集フラグ
	/// </summary>
	public bool IsExploreWeaponEditOpen = false;

	public bool m_NeedReloadAreaList;

	public PlayerModel.Param m_Player = new PlayerModel.Param();
	public ConfigModel.Param m_Config = new ConfigModel.Param();
	public AreaResetInfoModel.Param m_AreaResetInfo = new AreaResetInfoModel.Param();
	public bool m_IsLoginStampOnce = true;
	public string m_LoginStampCheckDate = string.Empty;
	public string m_CurrWholeSeq = string.Empty;
	public int m_ChatInterval = 300;
	/// <summary>
	/// Key/value pairs searched by getGameSetting in list order.
	/// </summary>
	public List<CNGameSetting> gameSettings = new List<CNGameSetting>();

	public Tutorual m_Tutorial = new Tutorual();
	public List<BaseModel.AssetVersionInfo> m_AssetVersionInfos = new List<BaseModel.AssetVersionInfo>();
	public Dictionary<string, int> m_AssetVersions = new Dictionary<string, int>();
	public QuestEventListModel.Param m_CurrentEvent = new QuestEventListModel.Param();
	public WorldModel.Param m_CurrentWorld = new WorldModel.Param();
	public AreaModel.Param m_CurrentArea = new AreaModel.Param();
	public LocationModel.Param m_CurrentLocation = new LocationModel.Param();
	public QuestModel.Param m_CurrentQuest = new QuestModel.Param();
	public QuestGenerateModel.Param m_CurrentGeneratedQuest = new QuestGenerateModel.Param();
	public List<UnitModel.Param> m_lstPvp = new List<UnitModel.Param>();
	public PvpStartModel.Param m_CurrentPvpStart = new PvpStartModel.Param();
	public int m_ChangeAreaId = -1;
	public Dictionary<string, StageData> m_StageDatas = new Dictionary<string, StageData>();
	public Dictionary<string, TextAsset> m_Maps = new Dictionary<string, TextAsset>();
	public Dictionary<string, UnityEngine.Object> m_MapchipPrefabs = new Dictionary<string, UnityEngine.Object>();
	public Dictionary<string, Texture2D> m_MapchipAttributeTextures = new Dictionary<string, Texture2D>();
	/// <summary>
	/// SaveAndClearInGameKey sets this to null, so code reading it after that call must handle
	/// null.
	/// </summary>
	public InGameManager.SaveData inGame = new InGameManager.SaveData();
	public HelperInfo m_HelperInfo = new HelperInfo();

	public static bool IsFirstShowChinaNews = true;
	public static int NewsId = 0;
	public static bool IsOldCacheRemoved { get; set; }

	/// <summary>
	/// True only while exploreTutorial and isExploreOpen are both set and the town-talk tutorial
	/// key is not yet in read.tutorial; once SetTutorial stores that key, this stays false for this
	/// save data.
	/// </summary>
	public bool EnableExploreTutorialTown
	{
		get { return exploreTutorial && isExploreOpen && !m_CommonSaveData.read.IsTutorial(EXPLORE_TUTORIAL_TOWN_TALK); }
	}

	/// <summary>
	/// Same test as EnableExploreTutorialTown but against the in-ship tutorial key, so the two
	/// tutorial steps are tracked separately.
	/// </summary>
	public bool EnableExploreTutorialShip
	{
		get { return exploreTutorial && isExploreOpen && !m_CommonSaveData.read.IsTutorial(EXPLORE_TUTORIAL_IN_SHIP); }
	}

	public bool isEnableLowmemoryMode
	{
		// Reads the low-memory flag from player info on every access; nothing is cached here.
		get { return m_Player.info.isLowMemmodeOpen; }
	}

	/// <summary>
	/// Returns a constant true and takes no state into account.
	/// </summary>
	public bool doAllowDoubleSword()
	{
		return true;
	}

	/// <summary>
	/// A player counts as new to PvP exactly while the PvP deck holds no units.
	/// </summary>
	public bool isFirstPvp
	{
		get
		{
			if (m_Player.pvp_deck.units.Count > 0) { return false; }
			return true;
		}
	}

	/// <summary>
	/// Linear search on skey with exact string equality; the first match wins, and a missing key
	/// returns an empty string, which callers cannot tell apart from a stored empty value.
	/// </summary>
	public string getGameSetting(string key)
	{
		CNGameSetting setting = gameSettings.Find((CNGameSetting s) => { return s.skey.Equals(key); });
		return setting != null ? setting.svalue : string.Empty;
	}
	
#region CommonURL

	/// <summary>
	/// お知らせURL
	/// </summary>
	public static string NotificationUrl_Campaign
	{
		// These URL properties build each address on every read by appending a fixed path segment
		// to NetworkManager.APP_HOST; NotificationUrl_News_PUBLIC is the one that uses PUBLIC_HOST
		// instead.
		get	{ return NetworkManager.APP_HOST + "campaign"; }
	}

	/// <summary>
	/// お知らせURL
	/// </summary>
	public static string NotificationUrl_News
	{
		get
		{
			return NetworkManager.APP_HOST + "news";
		}
	}

	/// <summary>
	/// お知らせURL(PUBLIC)
	/// </summary>
	public static string NotificationUrl_News_PUBLIC
	{
		get
		{
			return NetworkManager.PUBLIC_HOST + "news";
		}
	}

	/// <summary>
	/// ヘルプURL
	/// </summary>
	public static string  NotificationUrl_Help
	{
		get
		{
			return NetworkManager.APP_HOST + "help";
		}
	}

	/// <summary>
	/// ゲーム利用規約 URL
	/// </summary>
	public static string NotificationUrl_Agreement_Play
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/terms";
		}
	}

	/// <summary>
	/// 有料石利用料金承諾規約URL
	/// </summary>
	public static string NotificationUrl_Agreement_Crystal
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/currency";
		}
	}

	/// <summary>
	/// 商取法URL
	/// </summary>
	public static string NotificationUrl_Agreement_Syotori
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/commercial";
		}
	}

	/// <summary>
	/// 決済手段に関する規約URL
	/// </summary>
	public static string NotificationUrl_Agreement_Kessai
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/found";
		}
	}

	/// <summary>
	/// 贈呈申請に関する規約URL
	/// </summary>
	public static string NotificationUrl_Agreement_Present
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/present";
		}
	}

	/// <summary>
	/// 武器トレード機能URL
	/// </summary>
	public static string NotificationUrl_WeaponTradeHelp
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/tradehelp";
		}
	}

	/// <summary>
	/// ゴールドコロシアムユーザー向け利用ルールURL
	/// </summary>
	public static string NotificationUrl_PvpHelp
	{
		get
		{
			// This path and the follower help path carry a web/ prefix before tos/, unlike the
			// other terms pages.
			return NetworkManager.APP_HOST + "web/tos/pvphelp";
		}
	}

	/// <summary>
	/// ゴールドコロシアムランキング報酬
	/// </summary>
	public static string NotificationUrl_PvpReward
	{
		get
		{
			return NetworkManager.APP_HOST + "pvpreward";
		}
	}

	/// <summary>
	/// フォロワープレイ利用規約URL
	/// </summary>
	public static string NotificationUrl_FollowerHelp
	{
		get
		{
			return NetworkManager.APP_HOST + "web/tos/retinuehelp";
		}
	}

	/// <summary>
	/// カード譲渡機能URL
	/// </summary>
	public static string NotificationUrl_CardAgencyHelp
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/agencyhelp";
		}
	}

	/// <summary>
	/// 二段進化URL
	/// </summary>
	public static string NotificationUrl_SecondEvolvHelp
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/secondevolvhelp";
		}
	}

	/// <summary>
	/// おまかせ探索URL
	/// </summary>
	public static string NotificationUrl_ExploreHelp
	{
		get
		{
			return NetworkManager.APP_HOST + "tos/explorehelp";
		}
	}
#endregion

	/// <summary>
	/// SharedPreference key for FriendLink.
	/// </summary>
	public static readonly string APPARGKEY_FRIENDLINK = "friendLink";
	/// <summary>
	/// SharedPreference key for inviteToMulti.
	/// </summary>
	public static readonly string APPARGKEY_INVITETOMULTI = "inviteToMulti";

	/// <summary>
	/// Flags and targets grouped in one object; CreateSaveData replaces the whole object with
	/// defaults (all flags false, ids 0, island target null).
	/// </summary>
	[Serializable]
	public class Environment
	{
		public bool autoOpenWeaponGacha = false;
		public bool autoOpenEventQuest = false;
		public bool autoOpenWeaponShop = false;
		public bool autoOpenPurchaseItem = false;
		public bool autoOpenPurchaseCrystal = false;
		public bool autoOpenCardGacha = false;
		public bool autoOpenTown = false;
		public bool autoOpenInn = false;
		public bool autoOpenCardEditInn = false;
		public bool autoOpenWeapon = false;
		public bool autoOpenSoulBoard = false;
		public bool autoOpenPvp = false;
		public bool autoOpenFriendSearch = false;
		public bool autoOpenIsland = false;
		public AreaModel.Param autoOpenIslandTarget = null;
		public bool autoOpenBuildMenu = false;
		public int autoOpenBuildId = 0;
		public int autoOpenQuestId = 0;
		public bool autoOpenWeaponFragment = false;
		public DefaultWeaponModel.Param defaultWeapons = new DefaultWeaponModel.Param();
	}
	public Environment m_Environment = new Environment();
	
	/// <summary>
	/// Maps an argument name such as APPARGKEY_FRIENDLINK or APPARGKEY_INVITETOMULTI to the name of
	/// a PlayerPrefs key; the argument value itself lives under that PlayerPrefs key, which
	/// ApplicationSuspend deletes and the IsValid checks read.
	/// </summary>
	public Dictionary<string, string> m_AppArgKeys = new Dictionary<string, string>();

	/// <summary>
	/// Account strings default to empty; LoadSaveData hands the token to Cookie.setCookieToken, and
	/// CreateSaveData swaps in a fresh instance.
	/// </summary>
	[Serializable]
	public class Account
	{
		//products/account  response token value serial
		public string	token = string.Empty;
		//products/login post
		public string	userHash = string.Empty;

		//products/link_info response mailaddress value address
		public string	mailAddress = string.Empty;
		public string	gmailAddress = string.Empty;
	}
	public Account		m_Account   = new Account();
	/// <summary>
	/// Counters held in a static field, so they belong to the type rather than the singleton
	/// instance; CreateSaveData replaces them with zeroed values.
	/// </summary>
	public class UID
	{
		public ulong		m_CardUID = 0;
		public ulong		m_WeaponUID = 0;
		public ulong		m_BuildingUID = 0;
	}
	public static UID	m_UID		= new UID();
    /// <summary>
    /// 共通で使う保存用データ
    /// サーバに接続しない（チュートリアルに入った時点で保存される）データをつっこむといいでしょう
    /// ページ切り替わりの時点で一回argに渡しておきたいデータや現状把握しやすいデータを放り込んでおくとたまにすごく便利です
    /// </summary>
	[Serializable]
	public class MenuNoticeParam
	{
		/// <summary>
		/// Stored inside CommonSaveData through m_NoticeParams, so these fields are persisted and
		/// reset together with that block.
		/// </summary>
		public int		getLatestCoopQuestId = 0; // クエストページで開発中
		public int		getLatestGachaEventId = 0;
		public int		getLatestActivityEventId = 0; // クエストページで開発中
		public string	getTownAlertStartTime = string.Empty;
		public int		getTownAlertRemainSeconds = -1;
		public bool		isDailySigninNotCheckin = false;
		public string	getBlackMarketAlertStartTime = string.Empty;
		public int		getBlackMarketRefreshRemainSeconds = -1;
		public bool		dispSevenDayGift = true;
		public bool		hasChargeAllItem = false;
		public string   getPvpAlertStartTime = string.Empty;
		public string   getPvpAlertDate      = string.Empty;
		public bool		hasLeftPvpTimes             = false;
		public bool		finishSevenDayGift          = false;
		public bool		isPvpAlertDisplayed         = false;
		public string   chatStartTime = string.Empty;
		public int		__pvpChallengeInterval      = 0;

		/// <summary>
		/// Writing through this property also stamps getPvpAlertStartTime with the current local
		/// DateTime ticks and getPvpAlertDate with the yyyy-MM-dd date; assigning
		/// __pvpChallengeInterval directly skips both stamps.
		/// </summary>
		public int pvpChallengeInterval {
			get { return __pvpChallengeInterval; }
			set
			{
				this.__pvpChallengeInterval = value;
				this.getPvpAlertStartTime   = System.DateTime.Now.Ticks.ToString();
				this.getPvpAlertDate        = System.DateTime.Now.ToString("yyyy-MM-dd");
			}
		}
	}
	
	/// <summary>
	/// Persisted under SaveData.Key.CommonSaveData: LoadSaveData reads it, SaveApplicationData
	/// writes it, and ClearCommonSaveData deletes the key and installs a fresh instance on the
	/// singleton.
	/// </summary>
	public class CommonSaveData
	{
		public int deckNo = 0;
		public int lastWorldId = -1;
		public int lastAreaId 		= -1;
		public int lastLocationId	= -1;
		public int lastQuestDifficultyValue = 0;
		public bool isLastQuestEvent;
		public bool isLastPointQuestEvent;
		public bool enableLastEventResume;
		public bool isGameCenterSignedin;
		public bool isGraphicsRecommended;

		/// <summary>
		/// The enum is kept in lastQuestDifficultyValue as an int; both directions are plain casts,
		/// so a stored int outside the enum's defined values comes back unchanged as that numeric
		/// value.
		/// </summary>
		public AreaModel.Param.Difficulty LastQuestDifficulty { 
			get { return (AreaModel.Param.Difficulty)lastQuestDifficultyValue; }
			set { lastQuestDifficultyValue = (int)value; }
		}

		//探索最後に選択したデッキ
		public int exploreDeckNo = 100;

		public MenuNoticeParam m_NoticeParams = new MenuNoticeParam();

        [Serializable]
        public class ShowParam
        {
            public int hint						= 0;
            public int questFailedHint			= 0;
            public int unitEdit					= 0;
            public int unitDetail				= 0;
            public int weaponDetail				= 0;

            /// <summary>
            /// Picks the hint index in priority order. First comes the generated quest's start
            /// tips, while InGame is the target scene and startId is positive. Next come its end
            /// tips, when the previous scene was InGame, OutGameManager exists and shows Quest, and
            /// endId is positive. Otherwise the saved hint is used.
            /// </summary>
            public int HintIfQuestHas
            {
                get
                {
                    if (0 < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.startId &&
                        Singleton<SceneManager>.I.IsTargetScene(SceneManager.Scene.InGame))
                        return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.startTipsIndex;
                    if (0 < Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.endId &&
                        Singleton<SceneManager>.I.IsTargetOldScene(SceneManager.Scene.InGame) &&
                        Singleton<OutGameManager>.IsValid() &&
                        OutGameManager.Scene.Quest == Singleton<OutGameManager>.I.GetCurrentScene())
                        return Singleton<GlobalDataManager>.I.m_CurrentGeneratedQuest.tips.endTipsIndex;

                    return hint;
                }
            }
        }
        public ShowParam showParam = new ShowParam();
        
        [Serializable]
        public class Sort
        {
			public ConfigModel.Param.SortTypeCharacter unitEditType		= ConfigModel.Param.SortTypeCharacter.Favorite;
			public ConfigModel.Param.SortOrder         unitEditOrder	= ConfigModel.Param.SortOrder.Descending;
			public ConfigModel.Param.SortTypeWeapon	   weaponEditType	= ConfigModel.Param.SortTypeWeapon.Favorite;
			public ConfigModel.Param.SortOrder         weaponEditOrder	= ConfigModel.Param.SortOrder.Descending;
			public ConfigModel.Param.SortTypeCharacter unitEditType_debris		= ConfigModel.Param.SortTypeCharacter.Favorite;
			public ConfigModel.Param.SortOrder         unitEditOrder_debris		= ConfigModel.Param.SortOrder.Descending;
			public ConfigModel.Param.SortTypeCharacter weaponEditType_debris	= ConfigModel.Param.SortTypeCharacter.Favorite;
			public ConfigModel.Param.SortOrder         weaponEditOrder_debris	= ConfigModel.Param.SortOrder.Descending;
			public ConfigModel.Param.SortTypeAccessory accessoryEditType        = ConfigModel.Param.SortTypeAccessory.Favorite;
			public ConfigModel.Param.SortOrderAccessory accessoryEditOrder = ConfigModel.Param.SortOrderAccessory.Descending;
        }
		public Sort sort_v2  = new Sort();

        [Serializable]
        public class Filter
        {
            public List<ConfigModel.Param.FilterTypeCharacter> unitEditFilterTypes          = new List<ConfigModel.Param.FilterTypeCharacter>();
            public List<ConfigModel.Param.FilterTypeWeapon> weaponEditFilterTypes           = new List<ConfigModel.Param.FilterTypeWeapon>();
			public List<ConfigModel.Param.FilterTypeCharacter> unitEditFilterTypes_debris   = new List<ConfigModel.Param.FilterTypeCharacter>();
			public List<ConfigModel.Param.FilterTypeCharacter> weaponEditFilterTypes_debris = new List<ConfigModel.Param.FilterTypeCharacter>();
			public List<ConfigModel.Param.FilterTypeAccessory> accessoryEditFilterTypes     = new List<ConfigModel.Param.FilterTypeAccessory>();
			public List<Refer.BuildingCategory> buildingStorageFilterTypes                  = new List<Refer.BuildingCategory>();
        }
        public Filter filter = new Filter();

        /// <summary>
        /// sort_v2 with filter and this coffeebar pair are independent instances, so changing one
        /// pair's settings leaves the other untouched.
        /// </summary>
        public Sort     sort_coffeebar      = new Sort();
        public Filter   filter_coffeebar    = new Filter();

		
        [Serializable]
        public class Read
        {
            /// <summary>
            /// Stored as the int value in areaBulkDownload; Null is what GetAreaBulkDownload
            /// reports for an area that was never set.
            /// </summary>
            public enum AreaBulkDownloadState
            {
                Null,
                Yes,
                No, 
                Finish,
            }
            public bool movie                           = false;
			public string titleSkipVersionName			= string.Empty;
			public int lastNewsId				= -1;
			public string lastRecommendUpdateVersionName	= string.Empty;
            public List<string> areaTalk                = new List<string>();
            /// <summary>
            /// Each Set method checks with its matching Is method before adding, so a name or id
            /// appears at most once in its list.
            /// </summary>
            public void SetAreaTalk(string name)
            {
                if (IsAreaTalk(name))   { return; }
                this.areaTalk.Add(name);
            }
            public bool IsAreaTalk(string name)
            {
                // A null or empty name counts as already seen, so SetAreaTalk never stores one and
                // IsAreaTalk on an empty name returns true.
                if (string.IsNullOrEmpty(name)) { return true; }
                return this.areaTalk.Contains(name);
            }
			
            public List<string> locationTalk            = new List<string>();
            public void SetLocationTalk(string name)
            {
                if (IsLocationTalk(name))   { return; }
                this.locationTalk.Add(name);
            }
            public bool IsLocationTalk(string name)
            {
                if (string.IsNullOrEmpty(name)) { return true; }
                return this.locationTalk.Contains(name);
            }

            /// <summary>
            /// Ids are wrapped in sInt and matched through their n field with a linear Find, so
            /// lookups grow with the list length.
            /// </summary>
            public List<sInt> areaSpawn                 = new List<sInt>();
            public void SetAreaSpawn(int aId)
            {
                if (IsAreaSpawn(aId))   { return; }
                this.areaSpawn.Add(new sInt(aId));
            }
            public bool IsAreaSpawn(int aId)
            {
                sInt anId = this.areaSpawn.Find((sInt i) => { return (i.n == aId); });
                return (anId != null);
            }

            /// <summary>
            /// Normal, hard and nightmare spawns are kept in separate lists, so marking a location
            /// in one difficulty does not mark it in the others.
            /// </summary>
            public List<sInt> locationSpawn             = new List<sInt>();
            public List<sInt> locationSpawnHard         = new List<sInt>();
            public List<sInt> locationSpawnNightMare    = new List<sInt>();
            public void SetLocationSpawn(int lId)
            {
                if (IsLocationSpawn(lId))   { return; }
                this.locationSpawn.Add(new sInt(lId));
            }
            public bool IsLocationSpawn(int lId)
            {
                sInt anId = this.locationSpawn.Find((sInt i) => { return (i.n == lId); });
                return (anId != null);
            }
            public void SetLocationSpawnHard(int lId)
            {
                if (IsLocationSpawnHard(lId))   { return; }
                this.locationSpawnHard.Add(new sInt(lId));
            }
            public bool IsLocationSpawnHard(int lId)
            {
                sInt anId = this.locationSpawnHard.Find((sInt i) => { return (i.n == lId); });
                return (anId != null);
            }
            public void SetLocationSpawnNightMare(int lId)
            {
                if (IsLocationSpawnNightMare(lId))   { return; }
                this.locationSpawnNightMare.Add(new sInt(lId));
            }
            public bool IsLocationSpawnNightMare(int lId)
            {
                sInt anId = this.locationSpawnNightMare.Find((sInt i) => { return (i.n == lId); });
                return (anId != null);
            }
			
            public List<string> tutorial                = new List<string>();
            public void SetTutorial(string name)
            {
                if (IsTutorial(name))   { return; }
                this.tutorial.Add(name);
            }
            public bool IsTutorial(string name)
            {
                // As with the other string lists, an empty name is reported as done, so passing an
                // empty tutorial key gives true.
                if (string.IsNullOrEmpty(name)) { return true; }
                return this.tutorial.Contains(name);
            }
			
            public List<string> townBuilding            = new List<string>();
            public void SetTownBuilding(string name)
            {
                if (IsTownBuilding(name))   { return; }
                this.townBuilding.Add(name);
            }
            public bool IsTownBuilding(string name)
            {
                if (string.IsNullOrEmpty(name)) { return true; }
                return this.townBuilding.Contains(name);
            }
            /// <summary>
            /// These checks derive a meeting purely from locationTalk entries, so they turn true
            /// once SetLocationTalk stores the matching talk key.
            /// </summary>
            public bool IsMetKyle()
            {
                return IsLocationTalk( "talk_quest_0001_after" );
            }
            public bool IsMetHelena()
            {
                return IsLocationTalk( "talk_quest_0002_before" );
            }
            public bool IsMetBaron()
            {
                return IsLocationTalk( "talk_quest_0003_after" );
            }
            public bool IsMetRune()
            {
                // Returns true without consulting any stored talk.
                return true;
            }
            public bool IsMetAiris()
            {
				return IsLocationTalk("talk_quest_0005_after");
            }
            public bool IsLeaveKyle()
            {
                return IsLocationTalk( "talk_quest_0109_after" );
            }

            public List<sInt> townDecoration = new List<sInt>();
            public void SetTownDecoration(int id)
            {
                if (IsTownDecoration(id))   { return; }
                this.townDecoration.Add(new sInt(id));
            }
            public bool IsTownDecoration(int id)
            {
                sInt anId = this.townDecoration.Find((sInt i) => { return (i.n == id); });
                return (anId != null);
            }

            public List<sInt> townVipBuilding = new List<sInt>();
            public void SetTownVipBuilding(int id)
            {
                if (IsTownVipBuilding(id))   { return; }
                this.townVipBuilding.Add(new sInt(id));
            }
            public bool IsTownVipBuilding(int id)
            {
                sInt anId = this.townVipBuilding.Find((sInt i) => { return (i.n == id); });
                return (anId != null);
            }
			
			
            public List<sIntKV> areaBulkDownload = new List<sIntKV>();//クエスト一括ダウンロードの状態
            /// <summary>
            /// Upsert keyed by area id: an existing entry has its value overwritten, otherwise a
            /// new sIntKV is appended, so each area id appears at most once.
            /// </summary>
            public void SetAreaBulkDownload(int aId, AreaBulkDownloadState state)
            {
                sIntKV areaId = this.areaBulkDownload.Find((sIntKV i) => { return (i.k == aId); });
                if(areaId == null)
                {
                    areaId = new sIntKV(aId, (int)state);
                    this.areaBulkDownload.Add(areaId);
                }
                else
                {
                    areaId.v = (int)state;
                }
            }
			
            /// <summary>
            /// Casts the stored int back to the enum; an area with no entry gives Null rather than
            /// No.
            /// </summary>
            public AreaBulkDownloadState GetAreaBulkDownload(int aId)
            {
                sIntKV areaId = this.areaBulkDownload.Find((sIntKV i) => { return (i.k == aId); });
                if(areaId == null)
                {
                    return Read.AreaBulkDownloadState.Null;
                }
                return (AreaBulkDownloadState)areaId.v;
            }
        }
        public Read read = new Read();

        /// <summary>
        /// Holds DateTime.ToString of the last check time truncated to the hour; empty means no
        /// check has been recorded.
        /// </summary>
        public string lastCheckLoginBonusClock = string.Empty;
        public void ResetLoginBonusClock()
        {
            this.lastCheckLoginBonusClock = string.Empty;
        }
        /// <summary>
        /// Returns true when nothing is stored or when the current hour differs from the stored
        /// one; for example, stored 10:00 with now 10:59 gives false, and now 11:05 gives true.
        /// </summary>
        public bool IsCheckLoginBonusClock()
        {
            System.DateTime lastTime;
            if (string.IsNullOrEmpty(this.lastCheckLoginBonusClock)) { return true; }

            try {
                lastTime = System.DateTime.Parse(this.lastCheckLoginBonusClock);
                System.DateTime nowTime = System.DateTime.Now;
                if (nowTime.Hour != lastTime.Hour) { return true; }
            }
            catch (UnityEngine.UnityException ex)
            {
                if (string.IsNullOrEmpty(ex.Message)) {}
                return true;
            }

            return false;
        }
        public void UpdateCheckLoginBonusClock()
        {
            try {
				System.DateTime now = System.DateTime.Now;
                // Truncates to the start of the hour so the stored text carries just the hour that
                // IsCheckLoginBonusClock compares; ToString here and DateTime.Parse there both use
                // the current culture.
                this.lastCheckLoginBonusClock = new System.DateTime( now.Year, now.Month, now.Day, now.Hour, 0, 0 ).ToString();
            }
            catch (UnityEngine.UnityException ex)
            {
				if (string.IsNullOrEmpty(ex.Message)) {}
				this.lastCheckLoginBonusClock = string.Empty;
            }
        }

		//街に配置されている建物の保持数保存
		[Serializable]
		public class BuildingHaveNum{
			public sInt bId;
			public sInt num;
		}
		public List<BuildingHaveNum> townBuildingHaveNum = new List<BuildingHaveNum>();
		/// <summary>
		/// Upsert by building id: an existing entry gets a new sInt count, otherwise a new entry is
		/// appended.
		/// </summary>
		public void SetTownBuildingHaveNum(int bId, int num)
		{
			BuildingHaveNum bhn = this.townBuildingHaveNum.Find((BuildingHaveNum i) => { return (i.bId.n == bId); });
			if( bhn != null ){
				bhn.num = new sInt(num);
			}
			else{
				bhn = new BuildingHaveNum();
				bhn.bId = new sInt(bId);
				bhn.num = new sInt(num);
				this.townBuildingHaveNum.Add( bhn );
			}
		}
		/// <summary>
		/// Returns 0 for a building id with no stored entry, so an unknown building and a stored
		/// zero look the same.
		/// </summary>
		public int GetTownBuildingHaveNum(int bId)
		{
			int ret = 0;
			BuildingHaveNum bhn = this.townBuildingHaveNum.Find((BuildingHaveNum i) => { return (i.bId.n == bId); });
			if( bhn != null ){
				ret = bhn.num.n;
			}
			return ret;
		}
		
		//街に配置された建物のアクセスを行ったかどうか
		public sInt townBuildingHaveNumAccessed = new sInt(0);
		public void SetTownBuildingHaveNumAccessed()
		{
			this.townBuildingHaveNumAccessed = new sInt(1);
		}
		public bool IsTownBuildingHaveNumAccessFirst()
		{
			return ( this.townBuildingHaveNumAccessed.n == 0 );
		}
		
		// 街の配置物の向き保存
		[Serializable]
		public class BuildingDirection{
			public sInt ubid;
			public sInt direction;
		}
		public List<BuildingDirection> townDecorationDirection = new List<BuildingDirection>();
		/// <summary>
		/// Creates the entry for a new ubid first, then writes the direction in both cases, so each
		/// ubid keeps a single entry.
		/// </summary>
		public void SetTownBuildingDirection(int ubid, int direction)
		{
			BuildingDirection bhn = this.townDecorationDirection.Find( (BuildingDirection o) => { return (o.ubid.n == ubid); } );
			if( bhn == null ){
				bhn = new BuildingDirection();
				bhn.ubid = new sInt(ubid);
				this.townDecorationDirection.Add(bhn);
			}
			bhn.direction = new sInt(direction);
		}
		
		public void RemoveTownBuildingDirection(int ubid)
		{
			BuildingDirection bhn = this.townDecorationDirection.Find( (BuildingDirection o) => { return (o.ubid.n == ubid); } );
			if( bhn != null ){
				this.townDecorationDirection.Remove(bhn);
			}
		}
		
		/// <summary>
		/// Returns 0 when no direction is stored; IsExistTownBuildingDirection distinguishes that
		/// from a stored 0.
		/// </summary>
		public int GetTownBuildingDirection(int ubid)
		{
			BuildingDirection bhn = this.townDecorationDirection.Find( (BuildingDirection o) => { return (o.ubid.n == ubid); } );
			if( bhn == null ){
				return 0;
			}
			return bhn.direction.n;
		}
		
		public bool IsExistTownBuildingDirection(int ubid)
		{
			BuildingDirection bhn = this.townDecorationDirection.Find( (BuildingDirection o) => { return (o.ubid.n == ubid); } );
			return ( bhn != null );
		}
        
		/// <summary>
		/// 街の選択中物の種類を保存
		/// </summary>
		public string helperInfoTypelabel = string.Empty;
		
		public bool hasFirstRainbow = true;

        /// <summary>
        /// 他のSNSで認証した時にログインに使うデバイスのユーザID
        /// </summary>
        public string lastPlatformUserId = string.Empty;

        /// <summary>
        /// 最後にゲームセンターで選択したゲームゾーンのID
        /// </summary>
        public int lastGamezoneSeq = -1;

        #region タウンミッション

        /// <summary>
        /// ゴトヤーンログイン認証トークン
        /// </summary>
        public string townMissionAccessToken = string.Empty;
        /// <summary>
        /// ゴトヤーンタスクの受け取りタスク有効期限
        /// 期限が切れていない場合はスキップ
        /// </summary>
        public string townMissionClearExpire = string.Empty;
        /// <summary>
        /// ゴトヤーンタスクの発生タスク有効期限
        /// 期限が切れていない場合はスキップ
        /// </summary>
        public string townMissionNewExpire = string.Empty;
		#endregion
        
		//クエストからリザルトに乗る際に,街に帰還する場合のエリアIDを指定する場合
		//ストーリーでしか遷移しないのであれば特に指定の必要もないので
		//-1でデフォルト動作。
		//それ以外では街に移行する前に一回この値を操作して街に入ること
		public int postAreaId = -1;

		/// <summary>
		/// Deletes the persisted block, then replaces the singleton's m_CommonSaveData, so the
		/// instance this runs on is no longer the live one; the URL time and model caches are
		/// cleared too. No SaveData.Save is issued here.
		/// </summary>
		public void ClearCommonSaveData(){
			SaveData.DeleteKey(SaveData.Key.CommonSaveData);
			Singleton<GlobalDataManager>.I.m_CommonSaveData = new CommonSaveData();
			GlobalDataManager.I.urlLastLoadedDatetime.Clear();
			GlobalDataManager.I.questListModelCache.Clear();
			GlobalDataManager.I.skillTreeListModelCache.Clear();
		}
    }
	public CommonSaveData m_CommonSaveData = new CommonSaveData();

	//キー=それぞれのクエストのURL(GetGotyanUrl() or GetPlayUrl())
	//値=最後にロードしに行ったdatetime値
	//このクエスト情報をhttpで取得する際にキャッシュに使うフラグとして使用。
	public Dictionary<string, DateTime> urlLastLoadedDatetime = new Dictionary<string, DateTime>();
	/// <summary>
	/// Keyed by QuestListSendParam, so cache hits depend on how that type defines equality and
	/// hashing.
	/// </summary>
	public Dictionary<QuestListSendParam, QuestListModel> questListModelCache = new Dictionary<QuestListSendParam, QuestListModel>();
	public Dictionary<string, SkillTreeListModel> skillTreeListModelCache = new Dictionary<string, SkillTreeListModel>();

	/// <summary>
	/// Copies the token from player status, while both expiry strings go through the Update
	/// methods, which keep the later of the stored and new dates.
	/// </summary>
	public void SaveTownMissionAccessToken(){
		this.m_CommonSaveData.townMissionAccessToken = Singleton<GlobalDataManager>.I.m_Player.status.townMissionAccessToken;
		this.UpdateTownMissionClearExpire(Singleton<GlobalDataManager>.I.m_Player.status.townMissionClearExpire.date);
		this.UpdateTownMissionNewExpire(Singleton<GlobalDataManager>.I.m_Player.status.townMissionNewExpire.date);
	}

	/// <summary>
	/// Only blanks the in-memory fields; the change reaches storage when SaveApplicationData runs.
	/// </summary>
	public void ClearTownMissionSave(){
		this.m_CommonSaveData.townMissionAccessToken = string.Empty;
		this.m_CommonSaveData.townMissionClearExpire = string.Empty;
		this.m_CommonSaveData.townMissionNewExpire = string.Empty;
	}

	/// <summary>
	/// An empty value overwrites the stored expiry. A non-empty one is parsed and stored only when
	/// it is later than the current expiry, which reads as DateTime.MinValue when empty. For
	/// example, stored 14:00 and new 13:00 keeps 14:00. An unparsable string throws out of this
	/// method.
	/// </summary>
	public void UpdateTownMissionClearExpire(string updateTownMissionClearExpire){
		if(string.IsNullOrEmpty(updateTownMissionClearExpire)){//現状のタスクが全て終わっているとここ
			this.m_CommonSaveData.townMissionClearExpire = updateTownMissionClearExpire;
		}
		else{
			DateTime newDate = System.DateTime.Parse(updateTownMissionClearExpire);
			if( newDate > this.GetTownMissionClearExpireDate() ){
				this.m_CommonSaveData.townMissionClearExpire = updateTownMissionClearExpire;
			}
		}
	}
	/// <summary>
	/// Same rule as UpdateTownMissionClearExpire, applied to townMissionNewExpire.
	/// </summary>
	public void UpdateTownMissionNewExpire(string updateTownMissionNewExpire){
		if(string.IsNullOrEmpty(updateTownMissionNewExpire)){//次のがないとここ
			this.m_CommonSaveData.townMissionNewExpire = updateTownMissionNewExpire;
		}
		else{
			DateTime newDate = System.DateTime.Parse(updateTownMissionNewExpire);
			if( newDate > this.GetTownMissionNewExpireDate() ){
				this.m_CommonSaveData.townMissionNewExpire = updateTownMissionNewExpire;
			}
		}
	}
	/// <summary>
	/// DateTime.MinValue stands for no expiry, so any parsed date compares later than it.
	/// </summary>
	public DateTime GetTownMissionClearExpireDate(){
		if( string.IsNullOrEmpty(this.m_CommonSaveData.townMissionClearExpire) ){
			return DateTime.MinValue;
		}
		return System.DateTime.Parse( this.m_CommonSaveData.townMissionClearExpire );
	}
	public DateTime GetTownMissionNewExpireDate(){
		if( string.IsNullOrEmpty(this.m_CommonSaveData.townMissionNewExpire) ){
			return DateTime.MinValue;
		}
		return System.DateTime.Parse( this.m_CommonSaveData.townMissionNewExpire );
	}

	/// <summary>
	/// Returns UseSplitBundle to its unset state: the getter reads false and the next assignment
	/// cannot set NeedReboot.
	/// </summary>
	public void ResetSplitBundleFlag () {
        useSplitBundle = null;
	}

    /// <summary>
    /// Resets the download counters in PlayerPrefs and deletes each key named in the DL_FILES and
    /// DL_FILES_VOICE lists, which themselves stay. It then logs out of GameCommunication, clears
    /// titleSkipVersionName, saves, and loads EmptyScene with flags telling it what to clear.
    /// </summary>
    public void ClearCache(bool onlyOldCache = false)
    {
        PlayerPrefs.SetInt("DL_ITEM_all", 0);
        PlayerPrefs.SetInt("DL_ITEM_voice", 0);
        PlayerPrefs.SetInt("DL_ONCE", 0);
        PlayerPrefs.SetInt("DL_START", 0);
        string path = PlayerPrefs.GetString( "DL_FILES", string.Empty );
        // The lists are semicolon-separated, so a trailing separator yields an empty entry: a;b;
        // becomes a, b and an empty string, which the loop skips.
        string[] StrArray = path.Split(';');
        foreach( string file in StrArray )
        {
            if( string.IsNullOrEmpty( file ) ) { continue; }
            if( PlayerPrefs.HasKey( file ) )
            {
                PlayerPrefs.DeleteKey( file );
            }
        }
        path = PlayerPrefs.GetString( "DL_FILES_VOICE", string.Empty );
        StrArray = path.Split(';');
        foreach( string file in StrArray )
        {
            if( string.IsNullOrEmpty( file ) ) { continue; }
            if( PlayerPrefs.HasKey( file ) )
            {
                PlayerPrefs.DeleteKey( file );
            }
        }

        if (Singleton<GameCommunication>.IsValid()) {
            try {
                // Any exception from the logout is swallowed so the cache clear continues.
                Singleton<GameCommunication>.I.LogoutGotye();
            } catch (System.Exception) {}
        }

		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
        // Saving happens before LoadLevel so the cleared titleSkipVersionName is stored before the
        // scene changes.
        this.SaveApplicationData();

		// onlyOldCache set to true gives IsClearCache false; IsClearOldCache is set to true in
		// both cases.
		EmptyScene.IsClearCache = !onlyOldCache;
		EmptyScene.IsClearOldCache = true;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
    }

    public void ClearOldCache()
    {
        ClearCache(true);
    }

    /// <summary>
    /// データのロード
    /// </summary>
	private bool LoadSaveData()
    {
        // Returns false on any exception, which makes Awake call CreateSaveData. The steps run in
        // order: temp token cleared, cookie set from m_Account.token, config read, then common
        // save data read. If reading the config throws, the common save data is not read.
        try
        {
			Singleton<NetworkManager>.I.m_TokenTemp = null;
			//save data has token
			Cookie.setCookieToken(m_Account.token);
			m_Config = SaveData.GetData<ConfigModel.Param>( SaveData.Key.Config );

            m_CommonSaveData = SaveData.GetData<CommonSaveData>( SaveData.Key.CommonSaveData );
        }
        catch
        {
            return false;
        }

        return true;
    }

	/// <summary>
	/// 最初の接続時にデータセーブデータを初期化
	/// </summary>
	public void CreateSaveData()
    {
        // Replaces account, UID, config, common save data, environment and player with defaults
        // and saves at once; m_AccountSaveDatas is left as it is.
        m_Account       = new Account();
		Singleton<NetworkManager>.I.m_TokenTemp = null;
        m_UID           = new UID();
		m_Config        = new ConfigModel.Param();
		m_CommonSaveData    = new CommonSaveData();
		m_Environment   = new Environment();
		m_Player		= new PlayerModel.Param();

		this.SaveApplicationData();
    }

    /// <summary>
    /// Quitting runs the same suspend path as going to the background.
    /// </summary>
    private void OnApplicationQuit()
    {
        ApplicationSuspend();
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and false when it returns,
    /// mapped to ApplicationSuspend and ApplicationResume.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)  { ApplicationSuspend(); }
        else            { ApplicationResume();  }
    }

    /// <summary>
    /// For each of the two argument names, deletes the PlayerPrefs key that m_AppArgKeys points to,
    /// while the m_AppArgKeys entry stays; afterwards IsValidMutualFollow and IsValidInviteToMulti
    /// find an empty value and return false. Notifications are registered and data saved last.
    /// </summary>
    private void ApplicationSuspend()
    {
		//FriendLink引数を残しておくと、アプリルーチンで毎回ループに引っかかってしまうので、中断時処理で有効時間を過ぎてないことを信用して有効時間のデータを削除することにする
		if( Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey( GlobalDataManager.APPARGKEY_FRIENDLINK ) ){
			string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[ GlobalDataManager.APPARGKEY_FRIENDLINK ];
			if( !string.IsNullOrEmpty( key ) ){
				PlayerPrefs.DeleteKey( key );
			}
		}
		//FriendLink引数を残しておくと、アプリルーチンで毎回ループに引っかかってしまうので、中断時処理で有効時間を過ぎてないことを信用して有効時間のデータを削除することにする
		if( Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey( GlobalDataManager.APPARGKEY_INVITETOMULTI ) ){
			string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[ GlobalDataManager.APPARGKEY_INVITETOMULTI ];
			if( !string.IsNullOrEmpty( key ) ){
				PlayerPrefs.DeleteKey( key );
			}
		}

        this.RegisterLocalNotify();
        this.SaveApplicationData();
    }

    /// <summary>
    /// Writes config, common save data and the per-account dictionary, then calls SaveData.Save
    /// once so all three are flushed together.
    /// </summary>
    public void SaveApplicationData()
    {
		SaveData.SetData<ConfigModel.Param>( SaveData.Key.Config, m_Config );
		SaveData.SetData<CommonSaveData>( SaveData.Key.CommonSaveData, m_CommonSaveData );
        // m_AccountSaveDatas starts as null and is written as it stands.
        SaveData.SetData<Dictionary<string, CommonSaveData >>( SaveData.Key.AccountCommonSaveDatas, m_AccountSaveDatas );
        SaveData.Save();
    }

	/// <summary>
	/// インゲームデータの保存、クリア、セーブデータの保存
	/// </summary>
	public void SaveAndClearInGameKey()
	{
		// Does not write inGame: it removes the stored key, drops the in-memory copy and flushes
		// the deletion.
		SaveData.DeleteKey( SaveData.Key.InGame );
		Singleton<GlobalDataManager>.I.inGame = null;
		SaveData.Save();
	}

    private void ApplicationResume()
    {
        // Checks sound through GameCommunication when it exists, then cancels all pending local
        // notifications, including those registered on suspend.
        if(Singleton<GameCommunication>.IsValid())
        {
            Singleton<GameCommunication>.I.CheckSound();
        }

        Native.CancelAllLocalNotification();
    }

    public void RegisterLocalNotify()
    {
        this.RegisterTownLocalNotification();
    }
	
	/// <summary>
	/// ローカル通知 街の建物建築完了時刻（状態は読み込まないと分からない）
	/// </summary>
	private DateTime localNotificationTownConstructTime = new DateTime();//建物健保完了日時のメモリキャッシュ
    /// <summary>
    /// Asks TownManager, when present, to register its own notification, then registers the
    /// all-construction notification from localNotificationTownConstructTime. A default DateTime
    /// has 0 ticks, so nothing is registered here until SetTownConstructLocalNotification stores a
    /// time.
    /// </summary>
    private void RegisterTownLocalNotification()
    {
        if (Singleton<TownManager>.IsValid())
        {
            Singleton<TownManager>.I.RegisterTownLocalNotification();
        }

        // Ticks are 100-nanosecond units and TotalSeconds turns the difference into seconds; a
        // completion 90 seconds ahead gives a delay of 90.
        TimeSpan subtraction = new TimeSpan(localNotificationTownConstructTime.Ticks - DateTime.Now.Ticks);
        if(0 < localNotificationTownConstructTime.Ticks)
        {
            int                 id      = (int)LocalNotificationType.ALL_TOWN_CONSTRUCT;
            string              title   = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_LOCALNOTIFY_TOWN_CONSTRUCT_TITLE );
            string              body    = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_LOCALNOTIFY_TOWN_CONSTRUCT_DETAIL );
            int                 time    = (int)subtraction.TotalSeconds;
            subtraction = new TimeSpan(localNotificationTownConstructTime.Ticks - DateTime.Now.Ticks);
            // The difference is taken again, and a completion time already reached registers
            // nothing.
            if( 0 < subtraction.TotalSeconds )
            {
                Native.RegisterLocalNotification(id, title, body, time);
            }
        }
    }
    /// <summary>
    /// Caches the completion time read by RegisterTownLocalNotification; it is held in memory only.
    /// </summary>
    public void SetTownConstructLocalNotification(DateTime time)
    {
        this.localNotificationTownConstructTime = time;
    }


    /// <summary>
    /// The numeric values are used directly as local notification ids, so reordering members
    /// changes which ids are registered.
    /// </summary>
    public enum LocalNotificationType
    {
        LASTLOGIN_AFTER_3DAYS = 0,
        LASTLOGIN_AFTER_7DAYS,
        ALL_TOWN_CONSTRUCT,
    }
    private void RegisterLastloginAfter3DaysLocalNotification()
    {
        int                 id      = (int)LocalNotificationType.LASTLOGIN_AFTER_3DAYS;
        string              title   = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_3DAY_TITLE );
        string              body    = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_3DAY_DETAIL );
        // Delay in seconds: 60*60*24*3 = 259200, three days.
        int                 time    = 60*60*24*3;
        Native.RegisterLocalNotification(id, title, body, time);
    }
    private void RegisterLastloginAfter7DaysLocalNotification()
    {
        int                 id      = (int)LocalNotificationType.LASTLOGIN_AFTER_7DAYS;
        string              title   = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_7DAY_TITLE );
        string              body    = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.SYS_LOCALNOTIFY_LASTLOGIN_7DAY_DETAIL );
        // 60*60*24*7 = 604800 seconds, seven days.
        int                 time    = 60*60*24*7;
        Native.RegisterLocalNotification(id, title, body, time);
    }


    private bool isChangeTheme;
    public bool IsChangeTheme
    {
        get
        {
            return this.isChangeTheme;
        }
        set
        {
            this.isChangeTheme = value;
        }
    }

    public VipInfoModel m_VipInfoCache = null;

    /// <summary>
    /// Order matters: base.Awake runs first, then the power tables and local stream, then the saved
    /// data. The frame rate comes after that because it reads m_Config and needs the loaded or
    /// recreated config.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        BasePowerTable.Load();
        BasePowerWeaponTable.Load();
        ComboPowerTable.Load();
        LeaderSkillPowerTable.Load();
        Skill2PowerTable.Load();

        // データのロード
        CNLocalStream.initLocalStream();
        bool isLoadSaveData = LoadSaveData();
        if( !isLoadSaveData ) { CreateSaveData(); }

        Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
        // Passing true sets sleepTimeout to -2, Unity's SleepTimeout.SystemSetting; false would
        // use -1, SleepTimeout.NeverSleep.
        SetSleepTimeOutEnable( true );
        this.colors =  new Color[]{Color.green, Color.red, Color.magenta};
        this.TeamColors = new Color[]{colors[0], colors[1], Color.blue, Color.yellow};
        IsReturnQuest = false;
    }

    private void Start()
    {
    }

    public void AdjustmentItems()
    {
    }

    /// <summary>
    /// クエストを返してきた場合を示すフラグ
    /// </summary>
    public bool IsReturnQuest { get; set; }

    /// <summary>
    /// Null-safe wrapper: the getter returns null and the setter does nothing when m_HelperInfo is
    /// null.
    /// </summary>
    public UnitModel.Param m_Helper
    {
        get { return m_HelperInfo == null ? null : m_HelperInfo.Unit; }
        set { if( m_HelperInfo != null ) m_HelperInfo.Unit = value; }
    }

	/// <summary>
	/// 街の建物一覧をCacheを活用して読み込み。
	/// </summary>
	public void LoadTownMaster()
	{
		// Skips the request when townMaster already reports IsValid; the coroutine is started by
		// name, so it can be stopped by that name.
		if(townMaster.IsValid()) { return; }
        StartCoroutine( "LoadTownMasterImpl");
	}

    /// <summary>
    /// 街の建物一覧をCacheを活用して読み込み。
    /// </summary>
    public IEnumerator LoadTownMasterImpl()
    {
        // Any network error moves to the Fatal out-game scene; only Error.None stores the result
        // on the singleton.
        yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownMasterModel>(TownMasterModel.Param.path, (ret) =>
        {
            switch (ret.Error)
            {
                case App.Network.Error.None:
                    Singleton<GlobalDataManager>.I.townMaster = ret.result;
                    break;
                default:
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    break;
            }
        }));
    }
	
	//入手元の保存を復活/アニメーション軽減処理の効率化のため
	public TownModel.Param m_FriendCity = new TownModel.Param();
	public TownMasterModel.Param townMaster = new TownMasterModel.Param();
	public WeaponModel.Param m_LastEnhancedWeapon = new WeaponModel.Param();

    /// <summary>
    /// 一時作成プロジェクタルック
    /// InGame.RequestStart()か、MapEditor.Start()で読み込んでください。
    /// </summary>
    public List<ProjectileWeapon> projectileWeapons = new List<ProjectileWeapon>();

    /// <summary>
    /// 次回使うプロジェクタルック
    /// InGame.RequestStart()か、MapEditor.Start()で読み込んでください。
    /// </summary>
    public class ProjectileWeapon
    {
        /// <summary>
        /// The short fields are what the JSON deserializer fills; the read-only properties below
        /// expose them under longer names. hc starts at 1 and ida at true, so those are the values
        /// when the JSON omits them.
        /// </summary>
        public int bid;
        public int pid;
        public bool ipf;
        public bool it;
        public string se;
        public string sn;
        public float lt;
        public int hc = 1;
        public int beid;
        public float br;
        public float bh;
        public bool ibg;
        public bool ihb;
        public bool ih;
        public bool isc;
        public bool itd;
        public bool ida = true;
        public List<Burst> bs = new List<Burst>();

        /// <summary>
        /// burretId is the value GetTransformBulletID adds to and the follow-up lookup in
        /// GetEffectIds compares against.
        /// </summary>
        public int burretId { get { return bid; } }
        public int prefabId { get { return pid; } }
        public bool isPerforate { get { return ipf; } }
        public bool isTrail { get { return it; } }
        public string scriptName { get { return sn; } }
        public float lifeTime { get { return lt; } }
        public int hitCount { get { return hc; } }

        public int burstEffectId { get { return beid; } }
        public float burstRange { get { return br; } }
        public float burstHeight { get { return bh; } }
        public bool isBurstOnGround { get { return ibg; } }
        public bool isHorizontalOnBurst { get { return ihb; } }
        public bool isHorizontal { get { return ih; } }
        public bool isStartCenter { get { return isc; } }
        public bool isTargetDirection { get { return itd; } }
        public bool isDistanceAttenator { get { return ida; } }
        public List<Burst> Bursts { get { return bs; } }

        public class Burst
        {
            public int eid;
            public string se;
            public float r;
            public float h;
            public float i;
            public int o;
            public float l;

            public int EffectId { get { return eid; } }
            public string SE { get { return se; } }
            public float Range { get { return r; } }
            public float Height { get { return h; } }
            public float Interval { get { return i; } }
            public int OrderId { get { return o; } }
            public float LifeTime { get { return l; } }
        }

        /// <summary>再衝突フラグがtrueの場合、追加の弾IDを返す</summary>
        public int GetTransformBulletID()
        {
            // Only a projectile using this script name has a follow-up bullet, whose id is
            // burretId+1 (500 gives 501); any other returns -1.
            if( scriptName == "BulletDropFixedBurstTransformController" )
            {
                return this.burretId + 1;
            }
            return -1;
        }

        /// <summary>
        /// ダウンロード用エフェクトID取得
        /// </summary>
        public List<int> GetEffectIds()
        {
            // Collects positive effect ids from this projectile and its bursts, then appends those
            // of the follow-up projectile, keeping duplicates. For example, burstEffectId 7,
            // bursts 0 and 9, and a follow-up with effect 7 yield 7, 9, 7.
            List<int> ids = new List<int>();
            if(burstEffectId > 0)
            {
                ids.Add(burstEffectId);
            }
            foreach(var b in Bursts)
            {
                if(b.EffectId > 0)
                {
                    ids.Add(b.EffectId);
                }
            }
            int tid = this.GetTransformBulletID();
            if(0 <= tid ) {
                // The lookup uses the global projectileWeapons list, so results depend on that
                // list being loaded; each follow-up recurses into its own follow-up in turn.
                ProjectileWeapon pw = Singleton<GlobalDataManager>.I.projectileWeapons.Find((ProjectileWeapon o) => { return (o.burretId == tid); });
                if( pw != null )
                {
                    ids.AddRange( pw.GetEffectIds() );
                }
            }
            return ids;
        }
    }

    /// <summary>
    /// 一時作成プロジェクタルック処理
    /// InGame.RequestStart()か、MapEditor.Start()で読み込んでください。
    /// </summary>
    public void LoadProjectileWeaponDataRequest(Action onComplete)
    {
        // Starts the loader on this MonoBehaviour without waiting for it.
        StartCoroutine(LoadProjectileWeaponData(onComplete));
    }
    /// <summary>
    /// 一時作成プロジェクタルック読み込み処理
    /// </summary>
    public IEnumerator LoadProjectileWeaponData(Action onComplete, bool isPreload = false)
    {
        // クリアしてから読み込む
        this.projectileWeapons.Clear();
        // projectileWeapons is emptied before loading, so it is empty while the load runs; on
        // failure the Fatal scene is requested, but onComplete is still called afterwards.
        yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadProjectileWeaponJson((result) =>
        {
            if (!result)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
            }

            // コールバック
            if (onComplete != null) { onComplete(); }
        }, isPreload));
    }
    /// <summary>
    /// 一時作成プロジェクタルックのJson読み込み処理
    /// ※読み込みが完了したらGlobalに保持しておくのでアウトシーン側で保持しておくことは不要です
    /// </summary>
    public IEnumerator LoadProjectileWeaponJson(Action<bool> onComplete = null, bool isPreload = false)
    {
        // Returns ResourceManager's enumerator directly. With isPreload the callback reports true
        // without parsing. Otherwise the parsed model.pw replaces projectileWeapons, any exception
        // reports false, and the asset is unloaded unless GAME_GLOBAL.IsHD().
        return Singleton<ResourceManager>.I.LoadAsync("Data/ProjectileWeapon.json", this, (asset) =>
        {
            // HD対応中は呼び出さない
            if (isPreload)
            {
                // コールバック
                if (onComplete != null) { onComplete(true); }
                return;
            }

            try
            {
                TextAsset text = (TextAsset)asset.asset;

                // Jsonをデシリアライズする。
                ProjectileWeaponListModel model = JSONSerializer.Deserialize<ProjectileWeaponListModel>(text.text);

                // 読み込んだデータ
				Singleton<GlobalDataManager>.I.projectileWeapons = model.pw;
                
                // HD解像度の場合、GlobalDataManager等が保持してくれているのでUnloadしない
                if (!GAME_GLOBAL.IsHD())
                {
                    Singleton<ResourceManager>.I.Unload("Data/ProjectileWeapon.json", this);
                }
            }
            catch (System.Exception)
            {
                // コールバック
                if (onComplete != null) { onComplete(false); }
                return;
            }

            // コールバック
            if (onComplete != null) { onComplete(true); }
        }, true, isPreload, true);
    }

    /// <summary>
    /// 環境情報
    /// InGame.RequestStart()か、MapEditor.Start()で読み込んでください。
    /// </summary>
    public List<StageEnvironment> stageEnvironments = new List<StageEnvironment>();
    /// <summary>
    /// 環境情報
    /// </summary>
    public class StageEnvironment
    {
        /// <summary>
        /// These defaults apply only to fields a loader leaves unassigned; the binary loader sets
        /// every field, including projectorColor, whose default alpha is 0.15.
        /// </summary>
        public Color mulColor = Color.white;
        public Color topColor = Color.white;
        public Color backColor = Color.white;
        public string screenPrefabName;
        public int spaceEffectId;
        public bool isSkyDome;
        public bool isCloudDome;
        public bool isFog = true;
        public string projectorName;
        public float projectorSpeed;
        public Color projectorColor = new Color(1f, 1f, 1f, 0.15f);
    }
    /// <summary>
    /// 環境情報
    /// InGame.RequestStart()か、MapEditor.Start()で読み込んでください。
    /// </summary>
    public void LoadStageEnvironmentDataRequest(Action onComplete)
    {
        StartCoroutine(LoadStageEnvironmentData(onComplete));
    }
    /// <summary>
    /// 環境情報
    /// </summary>
    public IEnumerator LoadStageEnvironmentData(Action onComplete, bool isPreload = false)
    {
        //クリアしてから読み込む
        stageEnvironments.Clear();
        // Each binary record holds nine int32 for three RGB colors, a length-prefixed UTF-8 screen
        // prefab name, an int32 effect id and three bools. A length-prefixed projector name, a
        // float speed and four int32 RGBA follow, making 71 bytes plus the two string lengths.
        string path = AssetModel.Data.GetBytesAssetPath("Environment");
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
        {
            // HD対応中は呼び出さない
            if (isPreload)
            {
                return;
            }

            // nullチェック
            if (asset == null)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            // nullチェック
            if (asset.asset == null)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            TextAsset text = (TextAsset)asset.asset;

            try
            {
                // バイナリ読み取り
                using (Stream stream = new MemoryStream(text.bytes))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // pos counts bytes consumed in step with the reader, and the loop stops when
                    // it reaches the stream length.
                    int pos = 0;

                    int length = (int)reader.BaseStream.Length;
                    while (pos < length)
                    {
                        StageEnvironment data = new StageEnvironment();

                        int r = reader.ReadInt32();
                        pos += 4;
                        int g = reader.ReadInt32();
                        pos += 4;
                        int b = reader.ReadInt32();
                        pos += 4;

                        // Channels are stored as 0-255 integers; r=255, g=128, b=0 gives (1,
                        // 0.502, 0, 1).
                        data.mulColor = new Color((float)r / 255, (float)g / 255, (float)b / 255, 1f);

                        r = reader.ReadInt32();
                        pos += 4;
                        g = reader.ReadInt32();
                        pos += 4;
                        b = reader.ReadInt32();
                        pos += 4;

                        data.topColor = new Color((float)r / 255, (float)g / 255, (float)b / 255, 1f);

                        r = reader.ReadInt32();
                        pos += 4;
                        g = reader.ReadInt32();
                        pos += 4;
                        b = reader.ReadInt32();
                        pos += 4;

                        data.backColor = new Color((float)r / 255, (float)g / 255, (float)b / 255, 1f);

                        int clength = reader.ReadInt32();
                        pos += 4;
                        byte[] cbytes = reader.ReadBytes(clength);
                        pos += clength;
                        // Converting the UTF-8 bytes to UTF-16 and decoding gives the same text as
                        // decoding the UTF-8 bytes directly.
                        byte[] converted = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, cbytes);
                        data.screenPrefabName = Encoding.Unicode.GetString(converted);

                        data.spaceEffectId = reader.ReadInt32();
                        pos += 4;

                        data.isSkyDome = reader.ReadBoolean();
                        pos += 1;
                        data.isCloudDome = reader.ReadBoolean();
                        pos += 1;
                        data.isFog = reader.ReadBoolean();
                        pos += 1;

                        clength = reader.ReadInt32();
                        pos += 4;
                        cbytes = reader.ReadBytes(clength);
                        pos += clength;
                        converted = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, cbytes);
                        data.projectorName = Encoding.Unicode.GetString(converted);

                        data.projectorSpeed = reader.ReadSingle();
                        pos += 4;
                        r = reader.ReadInt32();
                        pos += 4;
                        g = reader.ReadInt32();
                        pos += 4;
                        b = reader.ReadInt32();
                        pos += 4;
                        int a = reader.ReadInt32();
                        pos += 4;

                        // Unlike the first three colors, the projector color takes its alpha from
                        // the file.
                        data.projectorColor = new Color((float)r / 255, (float)g / 255, (float)b / 255, (float)a / 255);

                        this.stageEnvironments.Add(data);
                    }
                }

                // HD解像度の場合、GlobalDataManager等が保持してくれているのでUnloadしない
                if (!GAME_GLOBAL.IsHD())
                {
                    // In HD mode the asset stays loaded; otherwise it is released once parsed.
                    Singleton<ResourceManager>.I.Unload(path, this);
                }
            }
            catch (Exception)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            // onComplete is reached only on success; every failure path requests the Fatal scene
            // and returns without calling it.
            if (onComplete != null)
            {
                onComplete();
            }
        }, true, isPreload, true));
    }
    private string GetStringAndStep(BinaryReader br, ref int pos)
    {
        // Reads an int32 length, then that many UTF-8 bytes, advancing pos by 4 plus the length; a
        // length of 5 moves pos by 9.
        int clength = br.ReadInt32();
        pos += 4;
        byte[] cbytes = br.ReadBytes(clength);
        pos += clength;
        byte[] converted = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, cbytes);
        return Encoding.Unicode.GetString(converted);
    }
    public StageEnvironment GetStageEnvironment(Refer.StageCategory category, Refer.TimeZone timeZone, Refer.Weather weather)
    {
        // The list is read as a flat table with six weathers per time zone and six time zones per
        // category; category 1, time zone 2 and weather 3 give 3 + 12 + 36 = 51. Returns null when
        // the index is past the loaded records.
        int n = (int)weather + (int)timeZone * 6 + (int)category * 6 * 6;
        if (n < stageEnvironments.Count)
        {
            return stageEnvironments[n];
        }
        return null;
    }

    /// <summary>
    /// HPゲージのカラー等
    /// </summary>
    public enum ColorType
    {
        /// <summary>
        /// Values index colors, and Max marks the count.
        /// </summary>
        PlayerHp = 0,
        EnemyHp,
        PlayerSp,

        Max
    }
    // Color設定
    public Color GetDefaultColor(ColorType colorType)
    {
        // colors holds three entries after Awake, so Max or any higher value falls back to white.
        int index = (int) colorType;
        return (index < this.colors.Length) ? this.colors[index] : Color.white;
    }

    /// <summary>
    /// モンスターモーションの読み込み
    /// </summary>
    public Dictionary<int, List<string>> monsterMotions = new Dictionary<int, List<string>>();

    public void LoadMonsterMotionsData(List<int> monsterIds, Action onComplete, bool isPreload = false)
    {
        StartCoroutine(LoadMonsterMotions(monsterIds, onComplete, isPreload));
    }
    public IEnumerator LoadMonsterMotions(List<int> monsterIds, Action onComplete, bool isPreload = false)
    {
        // クリアしてから読み込む
        this.monsterMotions.Clear();

        List<string> paths = new List<string>();
        foreach (int monsterId in monsterIds)
        {
            // Asset names pad the monster id to eight digits, so 123 becomes anim_00000123.
            paths.Add(AssetModel.Data.GetBytesAssetPath("anim_" + monsterId.ToString("00000000")));
        }

        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(paths, this, (assets) =>
        {
            // HD対応中は呼び出さない
            if (isPreload)
            {
                return;
            }

            // nullチェック
            if (assets == null)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            int id = 0;
            foreach (string path in paths)
            {
                // Results are matched to monsterIds by position in paths, so the two lists must
                // stay in the same order; a repeated monster id would make monsterMotions.Add
                // throw.
                AssetModel asset = assets.results[path];
                // nullチェック
                if (asset == null)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    return;
                }

                // nullチェック
                if (asset.asset == null)
                {
                    SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                    return;
                }

                List<string> data = new List<string>();
                TextAsset text = (TextAsset)asset.asset;

                // バイナリ読み取り
                using (Stream stream = new MemoryStream(text.bytes))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int pos = 0;

                    // Each motion file starts with an int32 count followed by that many
                    // length-prefixed strings.
                    int count = reader.ReadInt32();
                    pos += 4;

                    for (int i = 0; i < count; ++i)
                    {
                        data.Add(GetStringAndStep(reader, ref pos));
                    }
                }
                this.monsterMotions.Add(monsterIds[id], data);
                ++id;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }, true, isPreload, true));
    }

	/// <summary>
	/// The values -2 and -1 are Unity's SleepTimeout.SystemSetting and SleepTimeout.NeverSleep.
	/// </summary>
	private int sleepTimeout = -2; 
	private float sleepTimeoutChangeTimer = 0.0f;
    public void SetSleepTimeOutEnable( bool enable, float time = 0.0f)
    {
        // Stopping the pending coroutine by name before restarting means only the latest call's
        // value is applied, after its delay in seconds.
        StopCoroutine("SetSleepTimeOutEnableCoroutine");
        sleepTimeout = !enable ? -1 : -2;
		sleepTimeoutChangeTimer = time;
        StartCoroutine("SetSleepTimeOutEnableCoroutine");
		
    }
    private IEnumerator SetSleepTimeOutEnableCoroutine(){
        yield return new WaitForSeconds(sleepTimeoutChangeTimer); 
        Screen.sleepTimeout = sleepTimeout;
    }


	/// <summary>
	/// 資源統計（デバッグ）
	/// </summary>
	public void UpdateAssetBundleVersionRequest(Action onComplete)
	{
		// Loads one _Version/a/<name>.txt per entry of m_AssetVersionInfos and merges each line
		// into m_AssetVersions, then calls onComplete and unloads the files.
		List<string> paths = new List<string>();
		foreach(var avi in this.m_AssetVersionInfos)
		{
			string path = "_Version/a/" + avi.name + ".txt";
			paths.Add(path);
		}
		
		ResourceManager.I.LoadAsyncRequest(paths, this, (assets) =>
		{
			foreach(KeyValuePair<string, AssetModel> asset in assets.results)
			{
				TextAsset text = asset.Value.asset as TextAsset;
				string value = text.text;
				string[] lines = value.Split('\n');
				foreach(string line in lines)
				{
					// Lines split on commas: foo,12 stores 12 for foo, and later lines overwrite
					// earlier ones. Lines with fewer than two fields or a non-integer second field
					// are skipped; a trailing carriage return still parses, since int.TryParse
					// allows trailing white space.
					string[] parts = line.Split(',');
					if(parts.Length > 1)
					{
						string p = parts[0];
						int v = 0;
						string vs = parts[1];
						if(int.TryParse(vs, out v))
						{
							if(this.m_AssetVersions.ContainsKey(p))
							{
								this.m_AssetVersions[p] = v;
							}
							else
							{
								this.m_AssetVersions.Add(p, v);
							}
						}
					}
				}
			}
			
			// onComplete runs before the version files are unloaded.
			onComplete();
			ResourceManager.I.Unload(paths, this);
		}, true, false, true);
	}

    /// <summary>
    /// 現在装備している装備情報を返す
    /// </summary>
    /// <param name="ucId">キャラクタ所持ID</param>
    /// <returns></returns>
    public UnitModel.Param GetCurrentEquipment(string ucId)
    {
        // Collects units from every deck whose uwId is not the string 0, then returns the first
        // whose ucId matches; it returns null when the player, the decks or a match is absent.
        UnitModel.Param equipment = null;
        if (null == m_Player) { return null; }
        if (null == m_Player.decks) { return null; }

        List<UnitModel.Param> equipments = new List<UnitModel.Param>();
		m_Player.decks.ForEach(deck =>
        {
            var result = from u in deck.units where u.uwId != "0" select u;
            equipments.AddRange(result);
        });

        var items = from u in equipments where u.ucId == ucId select u;
        if (0 < items.Count())
        {
            equipment = items.First();
        }

        return equipment;
    }

    /// <summary>
    /// 四星を判定する
    /// </summary>
    /// <returns></returns>
    public bool IsFourStar()
    {
        if (m_CurrentQuest == null) { return false; }

        // An eventCode of 1 is the one case that returns true.
        if (1 == m_CurrentQuest.eventCode) { return true; }

        return false;
    }

	/// <summary>
	/// アシストスキル計算時間短縮用要素
	/// </summary>
	public RaceKillerMasterModel.Param m_RaceKillerMaster = new RaceKillerMasterModel.Param();

	/// <summary>
	/// アシストスキル計算時間短縮用要素
	/// </summary>
	public IEnumerator LoadRaceKillerMaster () {
		// Runs the static loader with this object as the resource owner.
		yield return StartCoroutine(LoadRaceKillerMasterImpl(this));
	}
	/// <summary>
	/// アシストスキル計算時間短縮用要素
	/// </summary>
	public static IEnumerator LoadRaceKillerMasterImpl(UnityEngine.Object owner) {
		// owner is passed to both LoadAsync and Unload, so the same object must serve for both. A
		// missing asset or a failed parse moves to the Fatal scene; on success the result is
		// stored on the singleton.
		return Singleton<ResourceManager>.I.LoadAsync("Data/RaceKillerMaster.json", owner, (asset) =>
		{
	        if( null == asset )
	        {
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}

	        if( null == asset.asset )
			{
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}

            TextAsset text = (TextAsset)asset.asset;

            try
            {
                Singleton<GlobalDataManager>.I.m_RaceKillerMaster = JSONSerializer.Deserialize<RaceKillerMasterModel.Param>(text.text);

                // HD解像度の場合、GlobalDataManager等が保持してくれているのでUnloadしない
                if (!GAME_GLOBAL.IsHD())
                {
                    Singleton<ResourceManager>.I.Unload("Data/RaceKillerMaster.json", owner);
                }
            }
            catch (System.Exception)
            {
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
			}
		}, true, false, true);
	}
	
	/// <summary>
	///選択したエリアとその難易度情報を保存し、次回Questインスペクタに戻ってきた時に
	/// 同じ状態でいるかどうかを判定する
	/// </summary>
	public void SetCurrentAreaFromPost(){
		
		// postAreaId is one-shot: it is read and reset to -1 before use, so a second call sees -1.
		int targetAreaId = this.m_CommonSaveData.postAreaId;
		this.m_CommonSaveData.postAreaId = -1;
		
		// Nothing changes unless a target id was posted or the current area is an event area.
		if( targetAreaId > -1 || this.m_CurrentArea.IsEvent ){
			// Matches a non-event area with the posted id; with -1, as in the event case, this
			// finds an area only if one has id -1, and otherwise falls through to the newest area.
			AreaModel.Param tempModel = this.m_CurrentWorld.areas.Find( i => (i.areaId == targetAreaId && !i.IsEvent) );
			
			//指定エリアが存在しなかったら（存在しえないかもしれないが）
			//一番最新のエリアを取得
			if(tempModel == null){
				//IDが一番大きいやつ、ただし消滅していないやつ
				int maxId = -1;
				// The fallback picks the highest areaId among non-event areas that are neither
				// Lock nor Closed; open areas 3 and 5 with a locked 7 select 5. If none qualifies,
				// m_CurrentArea keeps its value.
				foreach( AreaModel.Param p in this.m_CurrentWorld.areas )
				{
					if(p.AreaStatus == AreaModel.Param.Status.Lock || p.AreaStatus == AreaModel.Param.Status.Closed){ continue; }
					if(p.IsEvent){ continue; }
					if(maxId < p.areaId){
						maxId = p.areaId;
						tempModel = p;
					}
				}
			}
			if(tempModel != null){
				this.m_CurrentArea = tempModel;
			}
		}
	}
	
	public void RefreshExploreDeck(){
		// Returns early when no explore deck was stored.
		if ( this.m_ExploreDeckForQuest == null ) {
			return;
		}
	
		//探索のデッキを検索条件
		foreach ( UnitModel.Param unit in this.m_ExploreDeckForQuest.units ) {
			
			//カードIDからカードを検索
			IEnumerable<CardModel.Param> card_iem		= from CardModel.Param     c	in this.m_Player.stockCards		where c.ucId == unit.ucId select c;
			// Each unit's Card, Weapon and Accessory are looked up again in the player's stock by
			// id; an id no longer in stock sets that slot to null.
			unit.Card									= card_iem.FirstOrDefault();
			//ウェポンIDからウェポンを検索
			IEnumerable<WeaponModel.Param> weapon_iem	= from WeaponModel.Param   w	in this.m_Player.stockWeapons		where w.uwId == unit.uwId select w;
			unit.Weapon									= weapon_iem.FirstOrDefault();
			//アクセサリIDからアクセサリを検索
			IEnumerable<AccessoryModel.Param> acc_iem	= from AccessoryModel.Param a	in this.m_Player.stockAccessories where a.uaId == unit.uaId select a;
			unit.Accessory								= acc_iem.FirstOrDefault();
		
			unit.TownParam = unit.TownParam;//街デッキ
		}
	}
	
	/// <summary>
	/// 中国版招待コード(inviteToMulti)かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is valid invite to multi; otherwise, <c>false</c>.</returns>
	public bool IsValidInviteToMulti(){
		// Three conditions must all hold: the portal is enabled, an inviteToMulti key is
		// registered, and the PlayerPrefs value under that key is non-empty. PlayerPrefs.GetString
		// returns an empty string for a missing key.
		if( !Singleton<GlobalDataManager>.I.m_Tutorial.IsEnablePortal() ) return false;
		
		if( !Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey( GlobalDataManager.APPARGKEY_INVITETOMULTI ) ){
			return false;
		}
		string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[ GlobalDataManager.APPARGKEY_INVITETOMULTI ];			
		string inviteToMulti = PlayerPrefs.GetString(key);
		if( string.IsNullOrEmpty( inviteToMulti ) ){
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// フォロリンク扱いかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is valid mutual follow; otherwise, <c>false</c>.</returns>
	public bool IsValidMutualFollow(){
		// Same pattern as IsValidInviteToMulti, gated on the player's IsModiedName flag and the
		// friendLink key.
		if( !Singleton<GlobalDataManager>.I.m_Player.info.IsModiedName ) return false;
		
		if( !Singleton<GlobalDataManager>.I.m_AppArgKeys.ContainsKey( GlobalDataManager.APPARGKEY_FRIENDLINK ) ) { 
			return false;
		}
	
		string key = Singleton<GlobalDataManager>.I.m_AppArgKeys[ GlobalDataManager.APPARGKEY_FRIENDLINK ];			
		string friendLink = PlayerPrefs.GetString(key);
		
		if( string.IsNullOrEmpty( friendLink ) ) { 
			return false;
		}
		return true;
	}

    #region PlacementObjectData(PO)
    /// <summary>
    /// Filled by LoadPlacementObjectData and looked up through GetPlacementObjectData.
    /// </summary>
    public class PlacementObjectData
    {
        // スクリプト名
        public string script;
        // ターゲットにされるかどうか
        public bool isTargetable;
        // 壊れるかどうか
        public bool isBreakable;
        // 攻撃されるかどうか
        public bool isAttackable;
    };

    /// <summary>
    /// POバイナリデータ
    /// </summary>
    public PlacementObjectData[][] placementObjectDatas;

    /// <summary>
    /// POバイナリデータのロード
    /// </summary>
    public void LoadPlacementObjectDataRequest(Action onComplete)
    {
        StartCoroutine(LoadPlacementObjectData(onComplete));
    }
    /// <summary>
    /// POバイナリデータのロード
    /// </summary>
    public IEnumerator LoadPlacementObjectData(Action onComplete, bool isPreload = false)
    {
        // Records hold an int32 key, an int32 index, a length-prefixed UTF-8 script name and three
        // bools. They are gathered in nested dictionaries, then copied into
        // placementObjectDatas[key][index]; a repeated key and index pair overwrites the earlier
        // record's fields.
        string path = AssetModel.Data.GetBytesAssetPath("PlacementObject");
        yield return StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(path, this, (asset) =>
        {
            // HD対応中は呼び出さない
            if (isPreload)
            {
                return;
            }

            // nullチェック
            if (asset == null)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            // nullチェック
            if (asset.asset == null)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            TextAsset text = (TextAsset)asset.asset;

            try
            {
                // バイナリ読み取り
                using (Stream stream = new MemoryStream(text.bytes))
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    int pos = 0;

                    int length = (int)reader.BaseStream.Length;

                    Dictionary<int, Dictionary<int, PlacementObjectData>> placementObjectData = new Dictionary<int, Dictionary<int, PlacementObjectData>>();
                    // max starts at 0, so even an empty file yields an outer array of length 1
                    // with a null row.
                    int max = 0;
                    while (pos < length)
                    {
                        int key = reader.ReadInt32();
                        pos += 4;
                        int index = reader.ReadInt32();
                        pos += 4;

                        int count = reader.ReadInt32();
                        pos += 4;
                        byte[] bytes = reader.ReadBytes(count);
                        pos += count;

                        byte[] convBytes = Encoding.Convert(Encoding.UTF8, Encoding.Unicode, bytes);
                        string strUnicode = Encoding.Unicode.GetString(convBytes);
                        if (!placementObjectData.ContainsKey(key))
                        {
                            placementObjectData.Add(key, new Dictionary<int, PlacementObjectData>());
                            if (max < key)
                            {
                                max = key;
                            }
                        }
                        if (!placementObjectData[key].ContainsKey(index))
                        {
                            placementObjectData[key].Add(index, new PlacementObjectData());
                        }
                        placementObjectData[key][index].script = strUnicode;

                        placementObjectData[key][index].isTargetable = reader.ReadBoolean();
                        pos += 1;
                        placementObjectData[key][index].isBreakable = reader.ReadBoolean();
                        pos += 1;
                        placementObjectData[key][index].isAttackable = reader.ReadBoolean();
                        pos += 1;
                    }

                    ++max;
                    // The outer size is the largest key plus one, and keys with no records leave
                    // null rows; keys 0 and 2 give length 3 with row 1 null.
                    placementObjectDatas = new PlacementObjectData[max][];
                    for (int i = 0; i < max; ++i)
                    {
                        if (!placementObjectData.ContainsKey(i))
                        {
                            continue;
                        }
                        Dictionary<int, PlacementObjectData> data = placementObjectData[i];
                        int maxIndex = 0;
                        foreach (int key in data.Keys)
                        {
                            if (maxIndex < key)
                            {
                                maxIndex = key;
                            }
                        }
                        // Each row is sized by its largest index plus one, so indices without
                        // records are null entries.
                        placementObjectDatas[i] = new PlacementObjectData[maxIndex+1];
                        foreach (KeyValuePair<int, PlacementObjectData> p in data)
                        {
                            placementObjectDatas[i][p.Key] = p.Value;
                        }
                    }
                }

                // HD解像度の場合、GlobalDataManager等が保持してくれているのでUnloadしない
                if (!GAME_GLOBAL.IsHD())
                {
                    Singleton<ResourceManager>.I.Unload(path, this);
                }
            }
            catch (Exception)
            {
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                return;
            }

            if (onComplete != null)
            {
                onComplete();
            }
        }, true, isPreload, true));
    }
    public PlacementObjectData GetPlacementObjectData(int id)
    {
        // An id splits into row id/10000 and column id%10000, so 20015 reads row 2, column 15; an
        // out-of-range row or column, or a null row, gives null.
        int h = id / 10000;
        if (h >= placementObjectDatas.Length)
        {
            return null;
        }
        if (placementObjectDatas[h] == null)
        {
            return null;
        }
        
        PlacementObjectData[] arr = placementObjectDatas[h];
        int index = id % 10000;
        if (index >= arr.Length)
        {
            return null;
        }
        return arr[index];
    }
    #endregion

	/// <summary>
	/// Performs the same logout, title skip reset, save and EmptyScene load as ClearCache, but
	/// touches no PlayerPrefs download keys. IsClearCache is set to false, and IsClearOldCache is
	/// left as it is.
	/// </summary>
	public void              SoftReset()
	{
		if( Singleton<GameCommunication>.IsValid() ) {
			try {
				Singleton<GameCommunication>.I.LogoutGotye();
			} catch (System.Exception) {}
		}

		Singleton<GlobalDataManager>.I.m_CommonSaveData.read.titleSkipVersionName = string.Empty;
		
		this.SaveApplicationData();
		
		EmptyScene.IsClearCache = false;
		Application.LoadLevel(SceneManager.Scene.EmptyScene.ToString());
	}
}
