/*
 * Declares the data shapes for server responses and request payloads covering gacha, items, the
 * item shop, locations, messages, chat, friend follows, push devices, opinions, player state and
 * presents. Most response types derive from BaseModel, and several carry a static endpoint path
 * string. Getters turn raw integer fields into enums, asset paths or display text.
 * PlayerModel.Param holds the most logic: RefreshDecks relinks each deck unit to its card, weapon
 * and accessory in the stock lists and then calls SetupRetinuesParam, and UpdateCard swaps a stock
 * card before running that refresh. CurrentDeck reads and writes through the GlobalDataManager
 * singleton rather than only this instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class GachaWeaponInfoModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public class Info
		{
			/// <summary>
			/// Values are not sequential. The two event ranges, 1000–1999 and 3000–3999, are never
			/// returned as such: the Id getter folds them into JUWEL_SINGLE and JUWEL_GOD.
			/// </summary>
			public enum GACHA_INDEX
			{
				JUWEL_SINGLE = 1,
				CRYSTAL10 = 3,
				JUWEL_WEAPON_5 = 70,
				JUWEL_WEAPON_10 = 80,
				TUTORIAL = 100,
				JUWEL_GOD = 13,

				// イベント指定単発
				JUWEL_SINGLE_EVENT_MIN = 1000,
				JUWEL_SINGLE_EVENT_MAX = 1999,

				// イベント指定高確
				JUWEL_GOD_EVENT_MIN = 3000,
				JUWEL_GOD_EVENT_MAX = 3999
			}
			
			public enum LINK_TYPE
			{
				NONE = 0,
				NEWS = 1,
				EXE_GACHA = 2,
				STORY = 3
			}
			
			/// <summary>
			/// ImmediatelyAbove takes the implicit value 1. The raw adPlacementType field maps onto
			/// these members through the AdPlacementType getter.
			/// </summary>
			public enum AD_PLACEMENT_TYPE
			{
				Top = 0, // ガチャ上部に表示
				ImmediatelyAbove,
			}
			public int id;
			public string name = string.Empty;
			public string description = string.Empty;
			public string bannerImg = string.Empty;
			public string buttonImg = string.Empty;
			public int crystalNum;
			public int weaponType;
			public int num;
			public int chanceNum;
			public int chanceRarity;
			public int extraType;
			public int extraNum;
			/// <summary>
			/// Raw value read through AdPlacementType, where 0 means Top and every other integer,
			/// including negatives, means ImmediatelyAbove.
			/// </summary>
			public int adPlacementType;
			/// <summary>
			/// Holds STORY (3) unless deserialization overwrites it, so an entry without a link
			/// type behaves as a story link.
			/// </summary>
			public int linkType = (int)LINK_TYPE.STORY;
			public string linkUrl = string.Empty;

			public List<WeaponAd> weaponAds = new List<WeaponAd>();
	
			public class WeaponAd
			{
				public int wId;
				/// <summary>
				/// Kept as a string so it can be compared with the string uwId used by weapons
				/// elsewhere. It starts as "0".
				/// </summary>
				public string uwId = 0.ToString();
	
				public int rar;
				public string name;
				public int maxAtk;
				public int maxDef;
				public int maxHit;
				public int maxAgi;
				public int elem;
				public int elemAtk;
				public int stat;
				public int statLv;
				public int wsType1;
				public int wsId1;
				public string wsName1;
				public int wsType2;
				public int wsId2;
				public string wsName2;
				public int wsType3;
				public int wsId3;
				public string wsName3;
				public int wsType4;
				public int wsId4;
				public string wsName4;
				
				/// <summary>
				/// Takes the ten-thousands digit of wId. For example, wId 1230456 / 10000 = 123,
				/// and 123 % 10 = 3, giving WeaponType 3. A negative wId yields a negative
				/// remainder under C# integer rules.
				/// </summary>
				public Refer.WeaponType type
				{
					get { return  (Refer.WeaponType)((wId / 10000) % 10); }
				}
	
				/// <summary>
				/// Counts filled skill slots from the first slot onward and stops at the first
				/// wsType that is 0. Slots after a gap are ignored: wsType1=5, wsType2=0, wsType3=7
				/// gives 1.
				/// </summary>
				public int SkillCount
				{
					get {
						if (wsType1 == 0) { return 0; }
						else if (wsType2 == 0) { return 1; }
						else if (wsType3 == 0) { return 2; }
						else if (wsType4 == 0) { return 3; }
						
						return 4;
					}
				}
			}

			public string PathBannerImg
			{
				// Plain concatenation, so an empty bannerImg yields just the folder path.
				get { return "TexturesDL/Gacha/Banner/"+ bannerImg; }
			}
			
			public string PathButtonImg
			{
				get { return "TexturesDL/Gacha/Button/"+ buttonImg; }
			}
			
			public LINK_TYPE LinkType
			{
				get { return (LINK_TYPE)linkType; }
			}
			
			/// <summary>
			/// A null or empty linkUrl falls back to the global news URL. Otherwise linkUrl is
			/// appended to APP_HOST with no separator added, so it must already be in host-relative
			/// form.
			/// </summary>
			public string NewsLinkUrl
			{
				get
				{
					if(string.IsNullOrEmpty(linkUrl))
					{
						return GlobalDataManager.NotificationUrl_News;
					}
					else
					{
						return NetworkManager.APP_HOST + linkUrl;
					}
				}
			}
			
			/// <summary>
			/// The god event range is checked first, then the single event range. For example, id
			/// 3005 gives JUWEL_GOD, 1500 gives JUWEL_SINGLE and 70 gives JUWEL_WEAPON_5. An id
			/// with no matching member still casts and gives an undefined enum value.
			/// </summary>
			public GACHA_INDEX Id
			{
				get {
					if(id <= (int)Info.GACHA_INDEX.JUWEL_GOD_EVENT_MAX && id >= (int)Info.GACHA_INDEX.JUWEL_GOD_EVENT_MIN)
					{
						return Info.GACHA_INDEX.JUWEL_GOD;
					}
					else if(id <= (int)Info.GACHA_INDEX.JUWEL_SINGLE_EVENT_MAX && id >= (int)Info.GACHA_INDEX.JUWEL_SINGLE_EVENT_MIN)
					{
						// イベントの単発ガチャは通常の単発ガチャとして扱います
						return Info.GACHA_INDEX.JUWEL_SINGLE;
					}
					else
					{
						return (GACHA_INDEX)id;
					}
				}
			}
			
			public AD_PLACEMENT_TYPE AdPlacementType
			{
				get
				{
					// Both switch branches overwrite this initial value. It only sets the fallback
					// explicitly.
					AD_PLACEMENT_TYPE result = AD_PLACEMENT_TYPE.ImmediatelyAbove;
					switch(adPlacementType)
					{
						case 0:result = AD_PLACEMENT_TYPE.Top;break;
						default:result = AD_PLACEMENT_TYPE.ImmediatelyAbove;break;
					}
					return result;
				}
			}
		
		}
		public List<Info> gachaMasterList = new List<Info>();
		public UserGachaInfo userGachaInfo;
		public string termsRune = String.Empty;

	}

	public static string URL = "ajax/gacha/weaponinfo";
}

public class GachaWeaponExeSendParam
{
	public int gId;
	public int nowCrystal;
}

public class GodGachaInfoModel : BaseModel
{
	public List <GodGachaMaster> result = new List<GodGachaMaster>();
	public static string URL = "ajax/gachaany/info";
}

/// <summary>
/// One entry of GodGachaInfoModel.result: a gacha id, its pools of cards, the cost record and the
/// user-side requirements.
/// </summary>
public class GodGachaMaster
{
	/// <summary>What a pool holds: the characters shown in turn, the featured character ids.</summary>
	public static class GodGachaMasterItemType
	{
		public const int CHARACTER = 1;
		public const int CHARACTER_ID = 2;
	}

	/// <summary>The pool of the week's pickup.</summary>
	public static class PickupType
	{
		public const int WEEK = 3;
	}

	public class GachaPool
	{
		public class GachaCard
		{
			public int type;
			public GachaMaster.CardAd	item = new GachaMaster.CardAd();
		}
		public int poolId;
		public int type;
		public List<GachaCard>	items = new List<GachaCard>();
	}
	
	public class GachaCost
	{
		public int entityType;
		public int entityValue;
		public int entityNum;
		public int entityLevel;
		public int costType;
		public int costValue;
		public int costNum;
		public int costLevel;
		public string image = string.Empty;
	}
	
	public class GodGachaInfo
	{
		public int userlevel;
		public int viplevel;
		public int crystalNeed;
	}
	public int gachaId;
	public List<GachaPool>	pools = new List<GachaPool>();
	public GachaCost		cost = new GachaCost();
	public GodGachaInfo		userInfo = new GodGachaInfo();
}

public class GodGachaExeSendParam
{
	public int gachaId;
	public int nowCrystal;
}

/// <summary>
/// Response of the god gacha execution. The result lists whatever was granted, as cards, items,
/// weapons, user items and retinues, plus updated currency totals.
/// </summary>
public class GodGachaExeModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public class GachaExeItem
		{
			public int iId;
			public string name;
			public int rar;
			public int price;
			public string text;
			public int excludeFlag;
			public int itemType;
			public int dEffect;
			public string cName;
			public int cGroup;
			public int cP;
			public int num;
			public int cMotionType;
			public int cModelId;
			public int cWeaponType;
			public int cardId;
			public int alreadyOwn;
			public int needCount;
		}
		public class GachaExeCard
		{
			public UnitModel.Param		unit = new UnitModel.Param();
			public CardModel.Param		userCard = new CardModel.Param();
		}

		public int type;
		public int crystal;
		public int money;
		public int soul;
		public int presentNum;

		public List<GachaExeCard> cards = new List<GachaExeCard>();
		public List<GachaExeItem> items = new List<GachaExeItem>();
		public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
		public List<ItemModel.Param> userItems = new List<ItemModel.Param>();
		public List<RetinueModel.Param> userRetinues = new List<RetinueModel.Param>();
		
		public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();
		/// <summary>
		/// True only when no cards came back, at least one item exists and the first item is a
		/// character or weapon fragment. Later items are not examined: cards empty with items
		/// [Debris_Weapon, Rune] gives true.
		/// </summary>
		public bool IsFragment()
		{
			if (cards.Count > 0)
			{
				return false;
			}
			if (items.Count <= 0) 
			{
				return false;
			}
			if (items[0].itemType != (int)ItemModel.Param.ItemType.Debris_Character 
				&& items[0].itemType != (int)ItemModel.Param.ItemType.Debris_Weapon)
			{
				return false;
			}
			return true;
		}
	}
	public static string URL = "ajax/gachaany/exe";
}
/// <summary>
/// Param has no fields. The request carries only the invite code, with its endpoint path kept on
/// Request.
/// </summary>
public class InputInviteCode : BaseModel
{
	public Param result = new Param();
	
	public class Param
	{
		public Param()
		{
		}
	}
	
	public class Request
	{
		public string inviteCode;
		
		public static string URL = "ajax/user/inputinvitecode";
		public Request()
		{
		}
	}
}


public class ItemModel : BaseModel
{
	[Serializable]
	public class Param
	{
		/// <summary>
		/// Numbering jumps from 6 to 96. The debris values 97 and 98 match CategoryGroup's and are
		/// the values GodGachaExeModel.Param.IsFragment compares against.
		/// </summary>
		public enum ItemType
		{
			None            = 0,
			//  1:ルーン
			Rune            = 1,
			//  2:封印の石
			Exceed          = 2,
			//  3:効率アップツール
			Boost_1         = 3,
			//  4:高効率アップツール
			Boost_2         = 4,
			//  5:更に高効率アップツール
			Boost_3         = 5,
			//  6:イベントランクアップルーン
			EventRune       = 6,
			Retinue_Upgrade = 96,
			// 97:キャラの欠片
			Debris_Character= 97,
			// 98:武器の欠片
			Debris_Weapon   = 98,
			SweepTicket		= 99,
			// 100:ゴールド(表示用) 101:ソウル(表示用): the costs of a fragment synthesis recipe
			InfoGold		= 100,
			InfoSoul		= 101
		}
		
		public enum ItemDisplayEffect
		{
			// なし
			None			= 0,
			// 通常表示
			Normal			= 1,
			// 回転+パーティクルの激しい演出
			High			= 2,
			//封印石演出
			Star			= 3
		}
		
		//  価値表示タイプ
		public enum ItemSellViewType
		{
			//  テクスチャ表示
			Texture     = 1,
			//  3D表示
			Model3D     = 2
		}
		
		public enum CategoryGroup
		{
			None				= 0,
			// ルーン
			Rune				= 1,
			// 消費
			Consumption			= 2,
			// キャラの欠片
			Debris_Character	= 97,
			// 武器の欠片
			Debris_Weapon		= 98
		}
			
		public int	iId;	// iId :アイテムのユニークID
		public int	rar;	// アイテムのレアリティ
		public int	price;	// アイテムの販売値段
		public int	num;	// 所持数
		public int	obtainAt;	// 最初に所得した時間
		public string name = string.Empty;	// 名前
		public string text = string.Empty;	// 説明文
		public string postscript = string.Empty;// 警告文等の追加の説明文
		/// <summary>
		/// [NonSerialized] keeps these fields out of serializers that honor the attribute, such as
		/// Unity's. They are still copied by clone.
		/// </summary>
		[NonSerialized] public int itemType;		// アイテム種別
		[NonSerialized] public int cId;			//欠片の場合の対象キャラクターID
		[NonSerialized] public string cName;			//欠片の場合の対象キャラクター名
		[NonSerialized] public int cGroup;
		[NonSerialized] public int dEffect;		// 買い物パネル演出フラグ <Enum:ItemDisplayEffect>
		[NonSerialized] public int viewType;         //  アイテムの表示タイプ <Enum:ItemSellType>
		
		public string desc {
			get { return text; }
		}
		public string warning {
			get { return postscript; }
		}
		
		/// <summary>
		/// These underscore getters are plain casts, so an integer with no member passes through as
		/// an undefined enum value rather than failing.
		/// </summary>
		public ItemType ItemType_
		{
			get { return (ItemType)itemType; }
		}

		public CategoryGroup CategoryGroup_
		{
			get { return (CategoryGroup)cGroup; }
		}
		
		public ItemDisplayEffect ItemDisplayEffect_
		{
			get { return (ItemDisplayEffect)dEffect; }
		}
		
		public ItemSellViewType ItemSellViewType_
		{
			get { return (ItemSellViewType)viewType; }
		}
		
		public string GetImagePath()
		{
			return ItemModel.GetImagePath(iId);
		}
		
		public string GetLargeImagePath()
		{
			return ItemModel.GetLargeImagePath(iId);
		}
		
		public string GetModelPath()
		{
			return ItemModel.GetModelPath(iId);
		}

		/// <summary>
		/// Copies field by field into this instance. It copies every field except obtainAt and
		/// postscript, which keep their current values.
		/// </summary>
		public void clone(Param org)
		{
			iId = org.iId;
			rar = org.rar;
			num = org.num;
			name = org.name;
			text = org.text;
			price = org.price;
			itemType = org.itemType;
			cId = org.cId;
			cName = org.cName;
			cGroup = org.cGroup;
			dEffect = org.dEffect;
			viewType = org.viewType;
		}

	}
	
	public Param result;
	
	//  アイテムIDから、テクスチャパスを返す
	public static string GetImagePath(int iId)
	{
		// D6 zero-pads to at least six digits: iId 123 gives item_000123.png. Longer ids keep all
		// their digits, and -5 gives item_-000005.png.
		return string.Format("Item/Images/item_{0:D6}.png", iId);
	}
	//  アイテムIDから、拡大テクスチャパスを返す
	public static string GetLargeImagePath(int iId)
	{
		return string.Format("Item/Images/item_{0:D6}_l.png", iId);
	}
	//  アイテムIDから、3Dモデルパスを返す
	public static string GetModelPath(int iId)
	{
		return string.Format("Item/Prefabs/item_{0:D6}.prefab", iId);
	}
}

public class ItemSellItemModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int                  sellMoney;
		public int 					money;
		public List<ItemModel.Param>	items = new List<ItemModel.Param>();
		public List<AchievementModel.Param>	achievements = new List<AchievementModel.Param>();		
	}
	
	public static string URL = "ajax/item/sellitemcheckaddition";
}

public class ItemSellItemSendParam
{
	public int   iId;
	public int   sellNum;
	public int   nowNum;
}

public class ItemShopBuyModel : BaseModel
{
	public Param result = new Param();
	
	public class Param
	{
		public int					crystal;
		public List<ItemModel.Param>	items;
	}
	public class RequestItemBuy
	{
		public int sId;
		public int num;
		public int nowCrystal;

		public static string URL = "ajax/item/buyitembycrystal";
	}
}

public class ItemShopListModel : BaseModel
{
	public List <Param> result = new List<Param>();
	
	public static string URL = "ajax/item/itemshoplist";
	
	public class Param
	{
		public int	sId;
		public int	iId;
		public int	crystal;
		public string	iName;
		public string	itext;
	}
}

public class ItemUseModel : BaseModel
{
	public Param result;
	
	public class RequestUse
	{
		public int iId;

		public static string URL = "ajax/item/useboost";
	}
	
	[Serializable]
	public class Param
	{
		public UserStatusModel.Param	userStatus;
		public List<ItemModel.Param>	items;
	}
}

/// <summary>
/// Unlike the other models here, this type does not derive from BaseModel. Its Param extends
/// LocationModel.Param, adding VIP limits, battle counts and event images.
/// </summary>
public class LocationEventModel
{
	public Param result = new Param();
	[Serializable]
	public class Param : LocationModel.Param
	{
		public int dailyBattleTimes = 0;
		public int userUsedBattleTimes = 0;
		public int openedVipLevel = 0;
		public bool vipLocked = false;
		public int areaId;
		public string limitTimeInfo = string.Empty;
		public string advertiseImg = string.Empty;
		public string bannerImg = string.Empty;
		/// <summary>
		/// Defaults to 1, so an event stays unlocked unless the data sets enable to 0. Only exactly
		/// 0 locks it, as IsLockedEvent shows.
		/// </summary>
		public int enable = 1;

		/// <summary>
		/// A VIP lock takes precedence over everything. Next comes the exhausted check, which only
		/// applies when dailyBattleTimes is non-zero. Otherwise the remaining count is shown: daily
		/// 5 and used 2 gives 3 of 5.
		/// </summary>
		public string GetVipText()
		{
			string ret = null;
			if (vipLocked)
			{// 利用不可リミット
				ret = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_QUEST_NOT_OPEN), openedVipLevel);
			}
			else if (dailyBattleTimes != 0 && dailyBattleTimes <= userUsedBattleTimes)
			{// 挑戦回数オーバー 
				ret = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_QUEST_NO_BATTLE_TIMES));
			}
			else
			{// 残り回数表示
				ret = string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.VIP_QUEST_BATTLE_TIMES),
									dailyBattleTimes - userUsedBattleTimes, dailyBattleTimes);
			}
			return ret;
		}
		
		public string GetBannerImgPath()
		{
			return GetBannerImgPath(bannerImg);
		}
		public static string GetBannerImgPath(string bannerImg)
		{
			return AreaModel.GetEventImageAssetPath(bannerImg);
		}
		/**
		 * アドバタイズ画像
		 * @return string
		 */
		public string GetAdvertiseImgPath() {
			return GetAdvertiseImgPath(advertiseImg);
		}
		
		public static string GetAdvertiseImgPath(string advertiseImg) {
			return AreaModel.GetEventImageAssetPath(advertiseImg);
		}
		/**
		 * アドバタイズイベント無しバナー
		 * @return string
		 */
		public static string GetAdvertiseNotFoundImgPath() {
			// Passes a fixed asset name through the same event image path builder used for real
			// banners.
			return GetAdvertiseImgPath("a_eqbanner_noevent");
		}
		public bool IsLockedEvent
		{
			get {
				return (enable == 0);
			}
		}
		public bool IsAreaChange
		{
			get {
				// Only a positive areaId counts as an area change. Both 0 and negatives give
				// false.
				return (areaId > 0);
			}
		}
		public int GetAreaId
		{
			get {
				return areaId;
			}
		}
	}
}





public class LocationModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public int					locationId;
		public string				name = string.Empty;
		public string				bgImg = string.Empty;
		public string				iconName = string.Empty;
		public string				newsUrl = string.Empty;
		public int					secretFlag;
		public int 					lockBpLv = 0;			//	0.初期表示 1.詳細へ飛ぶ
		public string				lockBpName;				//	解放に必要なブレイクポイント名
		public float				iconScale = 1.0f;		//	小窓表示サイズ(PC版)
		public int					iconDepth = -1;			//	小窓の表示順
		public float				posX;					//	小窓表示位置
		public float				posY;					//	小窓表示位置
		public int					prevLocationId;			//	前に必要なlocation
		public int					hasCoopFlag;			//	協力ステージフラグ
		
		/// <summary>
		/// The setter truncates toward zero before storing into the float fields. For example,
		/// (12.7, -3.9) is stored as (12, -3), so reading back can differ from the value set.
		/// </summary>
		public Vector2 Pos 
		{
			get { return new Vector2(posX, posY); }
			set
			{
				posX = (int)value.x;
				posY = (int)value.y;
			}
		}

		public const string LOCATION_PREFAB_DIR = "Location/Prefabv2/";
		
		public string GetImageAssetPath()
		{
			return string.Format("Location/{0}.png", bgImg);
		}
		
		public string GetPrefabAssetPath()
		{
			return LOCATION_PREFAB_DIR  + bgImg + ".prefab";
		}
		
		public bool IsSecret()
		{
			// Any non-zero secretFlag, including negatives, marks the location as secret.
			return !(secretFlag == 0);
		}

		public bool IsEventBgImage()
		{
			// String.Contains matches ordinally and case-sensitively, anywhere in the name, not
			// only as a prefix.
			return bgImg.Contains("a_bg_eq");
		}

		public bool IsHasCoopFlag()
		{
			// Only exactly 1 counts. Any other non-zero value returns false, unlike IsSecret.
			if(hasCoopFlag == 1)
			{
				return true;
			}
			return false;
		}
	}
}

public class MessageModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int pageNumMax;
		public List<MessageInfo> messageInfoList = new List<MessageInfo>();
	}

	public Param result = new Param();
}
public class MessageInfo
{
	public int userId;
	public string name;
	public int level;
	public string message;
	public string createdAt;
}

namespace Chat
{
	/// <summary>
	/// Unlike the other models, the payload lives in a field named param rather than result.
	/// </summary>
	public class ChatModel : BaseModel
	{
		public class Param
		{
			public List<ChatInfo> chatInfo; 
		}
		public Param param;
	}
}

namespace Chat
{
	[SerializeField]
	public class ChatInfo
	{
		public int LeaderChara;
		public string Name;
		public string Message;
		public int Level;
		public int Date;
		public int Talking;
	}
}

public class MutualFollowModel : BaseModel
{
	public Param result = new Param();
	
	public class Param
	{
		public int 		targetUserId;
		public string 	targetUserName;
	}

	/// <summary>
	/// Unlike the URL fields elsewhere, this path is named path and begins with a slash.
	/// </summary>
	public class Request
	{
		public string targetCode;
		public int dryRun;
		
		public static string path = "/ajax/friend/mutualfollow";
	}
}
public class NotificationDeviceModel : BaseModel
{
	public static string URL = "ajax/pushnotification/device/post";
}

public class NotificationSendParam
{
	public string mainToken;
	public string clientVer;
	public string deviceToken;
}

public class OpinionPostModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public int success;
	}
	
	public class Request
	{
		public string msg;
		
		public static string URL = "ajax/opinion/post";
	}
}

public class PlayerModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public UserInfoModel.Param info = new UserInfoModel.Param();
		public UserInfoModel.Param opp_user_info;
		public UserStatusModel.Param status = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public List<CardModel.Param> stockCards = new List<CardModel.Param>();
		public List<WeaponModel.Param> stockWeapons = new List<WeaponModel.Param>();
		public List<AccessoryModel.Param> stockAccessories = new List<AccessoryModel.Param>();
		
		public List<ItemModel.Param> stockItems = new List<ItemModel.Param>();
		public List<DeckModel.Param> decks = new List<DeckModel.Param>();
		public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();
		public DeckModel.Param pvp_deck = new DeckModel.Param();
		public DeckModel.Param opp_pvp_deck = new DeckModel.Param();
		public PvpDeckUpdateModel.LeaderCard pvp_extra_info = new PvpDeckUpdateModel.LeaderCard();
		public TownModel.Param town = new TownModel.Param();
		public UserExploreModel.Param currentExplore = new UserExploreModel.Param();
		public GuildModel guildData = new GuildModel();
		public MyPointInfos userPointInfos = new MyPointInfos();
		
		// ステータスに設定されている眷属の情報をデッキ内のユニットにセットする
		public void SetupRetinuesParam()
		{
			foreach(DeckModel.Param deck in decks)
			{
				foreach(UnitModel.Param unit in deck.units)
				{
					unit.SetupRetinueParam(retinues);
				}
			}
			
			foreach(UnitModel.Param unit in pvp_deck.units)
			{
				unit.SetupRetinueParam(retinues);
			}
			
			foreach(UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest.units)
			{
				unit.SetupRetinueParam(retinues);
			}
		}

		/// <summary>
		/// Calls SetupPassiveSkill on every PvP unit before calculating, so reading this getter
		/// also updates those units. The calculated value is truncated to int.
		/// </summary>
		public int getFightValue {
			get {
				PVPModel.PVPItem.Target c_target = new PVPModel.PVPItem.Target();
				
				for (int i=0; i < pvp_deck.units.Count; i++)
				{
					pvp_deck.units[i].SetupPassiveSkill();
				}
				return (int)c_target.CalculateFightingValue(pvp_deck);
			}
		}
		
		public int guildId() {
			// Returns 0 when guildData is null.
			return (guildData != null) ? guildData.userGuildStatus.guildId : 0;
			
		}

		/// <summary>
		/// ウエポンスキルが開放されているかどうかを返す
		/// </summary>
		public bool IsEnableWeaponSkill
		{
			get{ return (status.isWeaponSkillOpen); }
		}

		/// <summary>
		/// 武器の売却＆交換が開放されているかどうかを返す
		/// </summary>
		public bool IsEnableWeaponTrade
		{
			get{ return (status.isWeaponTradeOpen); }
		}

		/// <summary>
		/// カードの売却＆交換が開放されているかどうかを返す
		/// </summary>
		public bool IsEnableCardTrade
		{
			get{ return (status.isCardTradeOpen); }
		}

		/// <summary>
		/// 頭装備が開放されているかどうかを返す
		/// </summary>
		public bool IsEnableAccessory
		{
			get{ return (status.isAccessoryOpen); }
		}

		//persist側で保持している各デッキの情報を更新する(装着武器、頭装備)
		public void RefreshDecks()
		{
			// Each unit's card, weapon and accessory are looked up by id in the stock lists.
			// FirstOrDefault leaves null when no stock entry matches.
			foreach (var deck in decks)
			{
				foreach (var unit in deck.units)
				{
					unit.Card = stockCards.Where(c => c.ucId == unit.ucId).FirstOrDefault();
                    unit.Weapon = stockWeapons.Where(w => w.uwId == unit.uwId).FirstOrDefault();
					unit.Accessory = stockAccessories.Where(a => a.uaId == unit.uaId).FirstOrDefault();

					//  キャラクター詳細レベルアップ倍率補正
					unit.TownParam = unit.TownParam;

					unit.SetupPassiveSkill();
				}
	            // This loop sits inside the decks loop, so it runs once per deck and decks[0]
	            // always exists here. PvP units take their weapon and accessory ids from the unit
	            // with the same ucId in decks[0], keeping "-1" when none shares it.
	            foreach (var unit in pvp_deck.units)
	            {
	                unit.Card = stockCards.Where(c => c.ucId == unit.ucId).FirstOrDefault();
                    string tmp_uwId = "-1";
                    string tmp_uaId = "-1";
                    foreach (var tmp_unit in decks[0].units)
                    {
                        if (tmp_unit.ucId == unit.ucId)
                        {
                            tmp_uwId = tmp_unit.uwId;
                            tmp_uaId = tmp_unit.uaId;
                            break;
                        }
                    }
                    unit.Weapon = stockWeapons.Where(w => w.uwId == tmp_uwId).FirstOrDefault();
					unit.Accessory = stockAccessories.Where(a => a.uaId == tmp_uaId).FirstOrDefault();

					//  キャラクター詳細レベルアップ倍率補正
					unit.TownParam = unit.TownParam;

					unit.SetupPassiveSkill();
	            }
			}
			
			// Runs after every unit has been relinked so that the retinue setup sees the refreshed
			// units.
			SetupRetinuesParam();
		}
		
		/// <summary>
		/// During an explore quest, both get and set go to GlobalDataManager's explore deck.
		/// Otherwise deckNo is read from the global player's status, not from this instance's
		/// status.
		/// </summary>
		public DeckModel.Param CurrentDeck
		{
			get {
				if(Singleton<GlobalDataManager>.I.isExploreQuest)
				{
					return Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest;
				}
				
				if (decks == null || decks.Count <= 0)
				{
					return null;
				}

				// A deckNo outside 0..decks.Count-1 reads the first deck, matching the setter.
				int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;
				if(deckNo < 0 || deckNo >= decks.Count)
				{
					deckNo = 0;
				}

				return decks[deckNo];
			}
			set {
				if(Singleton<GlobalDataManager>.I.isExploreQuest)
				{
					Singleton<GlobalDataManager>.I.m_ExploreDeckForQuest = value;
				}
				else
				{
					if (decks == null || decks.Count <= 0)
					{
						return;
					}
					
					int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo;

					// Unlike the getter, the setter also writes the corrected 0 back into the
					// global status. With no decks at all, the setter does nothing.
					if(deckNo < 0 || deckNo >= decks.Count)
					{
						// デッキ数が足りない場合は強制調整
						Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo = 0;
					}
	
					decks[deckNo] = value;
				}
			}
		}

		/// <summary>
		/// Searches decks in list order and returns the first unit whose card has heroFlag 1, or
		/// null when no deck has one.
		/// </summary>
		public UnitModel.Param GetHeroUnit()
		{
			foreach(DeckModel.Param deck in decks)
			{
				UnitModel.Param unit = deck.units.Find((UnitModel.Param o) => { return 1 == (o.Card.heroFlag); });
				if (unit != null)
				{
					return unit;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses the first stock entry with this iId. Returns 0 when no entry exists.
		/// </summary>
		public int GetStockItemNum(int iId)
		{
			int num = 0;

			foreach (ItemModel.Param item in stockItems)
			{
				if (item.iId == iId)
				{
					num = item.num;
					break;
				}
			}

			return num;
		}

		/// <summary>
		/// Replaces the first stock card with the same ucId, moving the new one to the end of the
		/// list, then rebuilds the deck links. If no card matches, nothing is added and no refresh
		/// runs.
		/// </summary>
		public void UpdateCard(CardModel.Param card)
		{
			if(card == null)return;
			for(int i = 0; i < stockCards.Count; i++)
			{
				CardModel.Param tmp = stockCards[i];
				if(tmp != null && tmp.ucId == card.ucId)
				{
					stockCards.RemoveAt(i);
					stockCards.Add(card);
					RefreshDecks();
					return;
				}
			}
		}
	}
	public Param result;
}

public class PlayerRankModel : BaseModel
{
	public class Param
	{
		public int rank;
		public int stamina_max;
		public string name = string.Empty;
	}
	public Param result;
}

public class PresentListModel : BaseModel
{
	public class Param
	{
		public List<PresentModel.Param> userPresents = new List<PresentModel.Param>();
		public int userPresentNum;
		public int pageNumMax;
		
		/// <summary>
		/// Alias that returns the same list instance as userPresents, not a copy.
		/// </summary>
		public List<PresentModel.Param> presents { get { return userPresents; } }
	}
	public Param result = new Param();

	public static string URL = "ajax/present/list";
}

public class PresentListSendParam
{
	/// <summary>
	/// Page number sent with the present list request. The response's pageNumMax gives the upper
	/// bound.
	/// </summary>
	public int page;
}
