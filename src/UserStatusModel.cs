/*
 * Holds a player's status as plain public fields in Param and derives display values from them:
 * progress fractions for experience and battle pass, a boost end time parsed from text, VIP step
 * data read from a two-slot array, and unlock flags combined with constants or a global switch.
 * BoostElement and BoostInfo model per-resource boosts. An element counts as active when its ratio
 * exceeds 1, and its time check resets the ratio to 1 once the parsed end time is not after the
 * current UTC time, so IsValid reflects expiry only after ValidateWithDateTime has run.
 * AddParameter and its card, tribe and passive-skill entries are flat holders of per-weapon-type
 * stat increases and related lists, with no logic of their own.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Message;
using System.Globalization;

/// <summary>
/// ユーザー ステータス読込
/// </summary>
public class UserStatusModel : BaseModel
{
	//-----------------------
	// Const変数
	//-----------------------
	public static string URL = "ajax/user/status";

	[Serializable]
	public class Param
	{
		/// <summary>
		/// jobNum counts unlocked jobs, and 7 is its default. IsUnlockedRiderLance compares against
		/// the next constant, so at this value rider lance reads as locked.
		/// </summary>
		private const int JOB_NUM_DEFAULT = 7;					// 通常ユーザ職ナンバー
		/// <summary>
		/// IsUnlockedRiderLance is true once jobNum reaches this value: 7 gives false, and 8 or
		/// more gives true.
		/// </summary>
		private const int JOB_NUM_ADD_RIDERLANCE = 8;			// ライダーランス追加ユーザ職ナンバー

		public int tutorialRetinue;
		public int level;
		public int exp;
		public int expPrev;
		public int expNext;
		public string townMissionAccessToken  = string.Empty;      //!< タウンミッション遷移URL
		public WcatDateTime townMissionClearExpire = new WcatDateTime();            //!< タウンミッションクリア達成の報酬受取り表示の期限を返す
		public WcatDateTime townMissionNewExpire = new WcatDateTime();                            //!< タウンミッション新規表示の期限を返す

		public int  crystal;
		public int  money;
		public int  soul;
		public int  deckNo;                //!< キャラクターが選択中のデッキID
		public int  maxCost;
		public int  maxWeapon;                            //!< 所持上限（武器）
		public int  maxFollow;                            //!< 所持上限（扈従）
		public int  presentNum;                           //!< プレゼントの総数
		public int  noReadNum;                            //!< 未読のプレゼントの数
		public int  canInviteCount;
		public bool isAccessoryOpen = true;                        //!< アクセサリー欄解放
		/// <summary>
		/// Until assigned, both hold the default job count of 7, so rider lance reads as locked and
		/// the top tribe id is 7.
		/// </summary>
		public int  jobNum = JOB_NUM_DEFAULT;             //!< 解放職数
		public int  maxTribeId = JOB_NUM_DEFAULT;         //!< 最大のtribeId
		public bool isWeaponSkillOpen;                    //!< 武器スロット解放（true:解放状態）
		public bool isWeaponTradeOpen;                    //!< 武器交換解放（true:解放状態）
		public bool isCardTradeOpen;                      //!< カード交換解放（true:解放状態）
		/// <summary>
		/// This is the raw flag only. Read IsUnlockedWSword instead, which also requires the global
		/// double-sword permission.
		/// </summary>
		public bool _IsUnlockedWSword = true;                    //!< 双剣武器が解放されているか
		public int  hasTownMission;                       //!< 特訓受取り完了ボタン表示の判定に使用する
		public int  hasTownMissionNew;                    //!< 特訓おすすめ表示の判定に使用する
		public int  hasTownMissionClear;                  //!< 特訓受取り完了ボタン表示の判定に使用する

		public int boostType;                             //!< ブースト中の有無 (0=なし 1=あり) ※ブースト期間内の判定は boostEndDate で行う
		public int boostEffectTime;                       //!< ブースト中の場合のみ有効。ブーストが完全に終わるまでの時間(秒)
		public int boostItemId;                           //!< ブースト中の場合のみ有効。使われているブーストアイテム
		/// <summary>
		/// BoostEndDate below parses only boostEndDateUtc; nothing in this class reads this field.
		/// </summary>
		public UserStatusModel.BoostDate boostEndDate = new UserStatusModel.BoostDate();             //!< ブースト終了日時 (ブースト期間中の場合は日時が入る。非ブースト中は null になるかも知れないので注意する)
		public UserStatusModel.BoostDate boostEndDateUtc = new UserStatusModel.BoostDate();          //!< ブースト終了日時(UTC)

		public int autoBattleTimes;											// 残りのオートバトル回数
		public int maxAutoBattleTimes;										// 最大のオートバトル回数

        public bool hasExtraAutoBattleTimes;

		/// <summary>
		/// Read as a pair: index 0 is the VIP level that grants more auto battles, and index 1 is
		/// the number added. For example, {5, 3} means level 5 adds 3.
		/// </summary>
		public int[] moreAutoBattleTimesVipLevel;							// 回数追加のVIPレベル
		public int maxVipLevel;												// 最大のVIPレベル
        public int vipLevel = 0;                                               //!< VIPレベル
		public int totalBoughtGold;											//!< 累計購入金額(total_buy_gold)
		public int vipNextLevelRequiredGold;		                        // VIPレベル上げに必要な累計購入金額
		/// <summary>
		/// These three codes are cast straight to VIP_SHOW_TYPE by the properties below without
		/// range checks, so values other than 0, 1 or 2 become unnamed enum values.
		/// </summary>
		public int	godGachaEnable;													//シークレットガチャ （暗転の場合はサーバー側で切ってるが０番でメッセージ表示のケースもある）
		public int	advancedBlackMarketEnable;									//シークレットブラックマーケット
		public int	secretBlackMarketEnable;									//シークレットブラックマーケット
		public EventRemind eventRemind = new EventRemind();
		public int point = 0;//!< マッチングポイント
		public int arenaPoint = 0;                                            //!< アリーナポイント
        public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();
        public BoostInfo boostInfo = new BoostInfo();
		public int bp;												//!< battlepass
		public int bpLevel;												//!< battlepass
		public int bpPrev;												//!< battlepass
		public int bpNext;												//!< battlepass
		public string bpName = string.Empty;												//!< battlepass

		/// <summary>
		/// Derived from jobNum alone; this record has no separate unlock flag for rider lance.
		/// </summary>
		public bool IsUnlockedRiderLance { get { return JOB_NUM_ADD_RIDERLANCE <= jobNum; } }

		/// <summary>
		/// 双剣武器解放フラグ
		/// </summary>
		public bool IsUnlockedWSword
		{
			get
			{
				// Both the stored flag and the global double-sword permission must be true, so
				// setting the property to true cannot override a global refusal.
				return this._IsUnlockedWSword && Singleton<GlobalDataManager>.I.doAllowDoubleSword();
			}
			set
			{
				this._IsUnlockedWSword = value;
			}
		}

		/// <summary>
		/// オートバトル回数増加VIPレベル
		/// </summary>
		/// <value>The next auto battle times vip level.</value>
		public int NextAutoBattleTimesVipLevel
		{
			get
			{
				// A null or empty array gives -1 as a marker for no further step, which must be
				// tested before the value is treated as a level.
				if(this.moreAutoBattleTimesVipLevel == null || this.moreAutoBattleTimesVipLevel.Length < 1)
				{
					return -1;
				}
				// [0] が次のレベル
				return this.moreAutoBattleTimesVipLevel[0];
			}
		}

		/// <summary>
		/// オートバトル回数増加数
		/// </summary>
		/// <value>The next auto battle add times.</value>
		public int NextAutoBattleAddTimes
		{
			get
			{
				// Returns 0 unless at least two entries are listed, since the add count is read
				// from index 1.
				if(this.moreAutoBattleTimesVipLevel == null || this.moreAutoBattleTimesVipLevel.Length < 2)
				{
					return 0;
				}
				// [1] が次のレベルのオートバトル回数追加数
				return this.moreAutoBattleTimesVipLevel[1];
			}
		}

		//シークレットガチャ 暗転してるか
		public UserStatusModel.VIP_SHOW_TYPE GodGachaEnable { get { return (UserStatusModel.VIP_SHOW_TYPE)godGachaEnable; } }

		//シークレットブラックマーケット暗転
		public UserStatusModel.VIP_SHOW_TYPE AdvancedBlackMarketEnable { get { return (UserStatusModel.VIP_SHOW_TYPE)advancedBlackMarketEnable; } }

		//シークレットブラックマーケット暗転
		public UserStatusModel.VIP_SHOW_TYPE SecretBlackMarketEnable { get { return (UserStatusModel.VIP_SHOW_TYPE)secretBlackMarketEnable; } }

		/// <summary>
		/// Read-only alias for the point field; arenaPoint is separate.
		/// </summary>
		public int Cp { get { return point; } }

		/// <summary>
		/// Alias for money, so writing gold writes money.
		/// </summary>
		public int gold
		{
			get { return money; }
			set { money = value; }
		}

		public DateTime BoostEndDate
		{
			get
			{
				DateTime dt;

				// Tries the plain seconds format first and then six fractional-second digits, both
				// under InvariantCulture so the device locale cannot change the result. The parsed
				// DateTime has Kind Unspecified even though it comes from the UTC field.
				bool result = DateTime.TryParseExact(boostEndDateUtc.date, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);

				if(result == false)
				{
					// 不明なフォーマットで来た場合はこっち
					result = DateTime.TryParseExact(boostEndDateUtc.date, "yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);
				}

				// %%% サーバーから、空文字が返ってきた場合は NULL として扱う
				if(result == false)
				{
					// Any text that neither format accepts, including null, ends up here as
					// DateTime.MinValue rather than throwing.
					dt = DateTime.MinValue;
				}
				return dt;
			}
		}

		/// <summary>
		/// Same value as maxTribeId, exposed read-only.
		/// </summary>
		public int GetMaxTribeID { get { return this.maxTribeId; } }

		/// <summary>
		/// Date text plus timezone metadata, the same shape as BoostDate; nothing in this class
		/// parses it.
		/// </summary>
		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
		/// <summary>
		/// グロバル変数に持たせておきたいマイページ演出に必要なものだけ
		/// </summary>
		public class EventRemind
		{
			public int coopEvent;
			public int shopEvent;
			public int bannerEvent;                                     //!< おすすめバナー表示用フラグ
			public bool blackmarket_refresh_flag;
			public int can_loginstamp;
			public int city_countdown = -1;                         //!< city画面に出す予定のイベントのカウントダウンのタイムスタンプ ない場合は-1
			public string blackmarket_next_refresh_time = string.Empty;
		}

		public int RelativeBp { get { return bp - bpPrev; } }	//!< battlepass
		public int RelativeBpNext { get { return bpNext - bpPrev; } }	//!< battlepass
		/// <summary>
		/// Fraction of the current battle-pass step. With bpPrev 100, bpNext 200 and bp 150 it is
		/// 50 / 100 = 0.5. A span of zero or less yields 1, and the value is not clamped, so a bp
		/// beyond bpNext gives more than 1.
		/// </summary>
		public float BpProgress01 { get { return (0 < RelativeBpNext) ? (float)RelativeBp / (float)RelativeBpNext : 1f; } }

		public int Exp { get { return exp; } set { exp = value; } }
		public int ExpPrev { get { return expPrev; } set { expPrev = value; } }
		public int ExpNext { get { return expNext; } set { expNext = value; } }
		public int RelativeExp { get { return Exp - ExpPrev; } }
		public int RelativeExpNext { get { return ExpNext - ExpPrev; } }
		/// <summary>
		/// Same scheme for experience: expPrev 0, expNext 40 and exp 10 give 0.25, and a
		/// non-positive span yields 1.
		/// </summary>
		public float ExpProgress01 { get { return (0 < RelativeExpNext) ? (float)RelativeExp / (float)RelativeExpNext : 1f; } }

		/// <summary>
		/// Only a tutorialRetinue of 0 reports true; any other value, negative included, reports
		/// false.
		/// </summary>
		public bool IsInRetinueToturial { get { return this.tutorialRetinue == 0; } }
	} // end class
	/// <summary>
	/// Values 0 to 2 follow declaration order, and the int fields godGachaEnable,
	/// advancedBlackMarketEnable and secretBlackMarketEnable map onto them by that order.
	/// </summary>
	public enum VIP_SHOW_TYPE
	{
		NOT_SHOW = 0,	//通常表示
		SHOW_DARK,		//暗転
		SHOW,			//暗転だががメッセージ出す
	}

	//----------------------------------------------------
	/// <summary>
	/// ブーストデータ
	/// </summary>
	//----------------------------------------------------
	[Serializable]
	public class BoostDate
	{
		public string date;				/// 日時情報
		public int timezone_type;		/// 今回は使わないけど、タイムゾーンを区別するための情報らしい
		public string timezone;			/// タイムゾーン
	}

	[Serializable]
	public class BoostElement	//!< ブーストの要素
	{
		/// <summary>
		/// IsValid treats only ratios above 1 as an active boost, and ValidateWithDateTime writes 1
		/// back when the end time has passed.
		/// </summary>
		public int boostRatio;						//!< 1=original ブースト効果のお話
		public string boostEndDate;					//!< ブースト終了時刻
		public int boostEffectTime;					//!< ブースト終了までの秒数
		public DateTime BoostEndDate
		{
			get
			{
				DateTime dt;
				// Same two-format parse as Param.BoostEndDate; unparsable or null text yields
				// DateTime.MinValue.
				if(!DateTime.TryParseExact(this.boostEndDate, "yyyy-MM-dd HH:mm:ss",
										   CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
				{
					if(!DateTime.TryParseExact(this.boostEndDate, "yyyy-MM-dd HH:mm:ss.ffffff",
											   CultureInfo.InvariantCulture, DateTimeStyles.None, out dt))
					{
						dt = DateTime.MinValue;
					}
				}
				return dt;
			}
		}
		public bool IsValid()
		{
			return this.boostRatio > 1;
		}
		public bool ValidateWithDateTime()
		{
			// Compares raw ticks with UtcNow, so the parsed text is taken as UTC. An end time one
			// hour ahead leaves a positive span, and the result falls through to IsValid. A past
			// or unparsable (MinValue) end time gives a non-positive span.
			TimeSpan ts = new System.TimeSpan(this.BoostEndDate.Ticks - DateTime.UtcNow.Ticks);
			if(ts.Ticks <= 0)
			{
				//ブースト終了
				this.boostRatio = 1;
				// The reset is a lasting side effect: later IsValid and IsBoosted calls see this
				// element as inactive until its ratio is set again.
				return false;
			}
			return this.IsValid();
		}
	}

	[Serializable]
	public class BoostInfo	//!< ブーストデータ
	{
		public BoostElement money = new BoostElement();
		public BoostElement soul = new BoostElement();
		public BoostElement exp = new BoostElement();
		public BoostElement love = new BoostElement();
		public BoostElement rune = new BoostElement();
		public List<int> warningIids = new List<int>();	//意志力上昇などでNPCキャラ表示を変える対象のアイテム
		/// <summary>
		/// Checks ratios only, not end times, so an expired element still counts until its
		/// ValidateWithDateTime has run.
		/// </summary>
		public bool IsBoosted()
		{
			return this.money.IsValid() || this.soul.IsValid() || this.exp.IsValid() || this.love.IsValid() || this.rune.IsValid();
		}
		public bool ValidateWithDateTime()
		{
			// The || chain short-circuits in the order money, soul, exp, love, rune. Once one
			// element is still active, the elements after it are not checked, and any expired ones
			// among them keep their old ratio.
			return this.money.ValidateWithDateTime() || this.soul.ValidateWithDateTime() || this.exp.ValidateWithDateTime() || this.love.ValidateWithDateTime() || this.rune.ValidateWithDateTime();
		}
		/// <summary>
		/// True when the item id is in warningIids; an empty list gives false for every id.
		/// </summary>
		public bool IsOverwriteItemId(int iId)
		{
			return this.warningIids.Contains(iId);
		}
	}

	/// <summary>
	/// ステータス POST用ステータスモデル
	/// </summary>
	[Serializable]
	public class AddParamCard
	{
		/// <summary>
		/// Per-card stat increases keyed by cardId; AddParameter.addExt holds a list of these.
		/// </summary>
		public int cardId;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}
	/// <summary>
	/// ステータス POST用部族モデル
	/// </summary>
	[Serializable]
	public class AddParamTribe
	{
		/// <summary>
		/// Per-tribe stat increases keyed by tribeType; AddParameter.addTribe holds a list of
		/// these.
		/// </summary>
		public int tribeType;
		public float hpUp;
		public float spUp;
		public float atkUp;
		public float defUp;
		public float hitUp;
		public float agiUp;
	}
	[Serializable]
	public class AddPassiveSkill
	{
		public List<int> cardIds;
		public List<int> tribeTypes;
		public List<int> jobTypes;
		public int allFlag;
		/// <summary>
		/// The -1 here and in psNum5 and psNum6 is set through the explicit XorInt cast; the other
		/// XorInt fields keep their type's default.
		/// </summary>
		public XorInt psId = (XorInt)(-1);
		public string psName;
		public string psDesc;
		public XorInt psType;
		public XorInt psNum1;
		public XorInt psNum2;
		public XorInt psNum3;
		public XorInt psNum4;
		public XorInt psNum5 = (XorInt)(-1);
		public XorInt psNum6 = (XorInt)(-1);
	}

	/// <summary>
	/// ステータス POST用モデル
	/// </summary>
	[Serializable]
	public class AddParameter
	{
		// 費用・所持数
		public int costUp;
		public int weaponUp;
		public int followUp;
		public int loveUp;
		// 剣
		public float swordHpUp;
		public float swordSpUp;
		public float swordAtkUp;
		public float swordDefUp;
		public float swordHitUp;
		public float swordAgiUp;
		// 拳
		public float gloveHpUp;
		public float gloveSpUp;
		public float gloveAtkUp;
		public float gloveDefUp;
		public float gloveHitUp;
		public float gloveAgiUp;
		// 槍
		public float spearHpUp;
		public float spearSpUp;
		public float spearAtkUp;
		public float spearDefUp;
		public float spearHitUp;
		public float spearAgiUp;
		// 斧
		public float axeHpUp;
		public float axeSpUp;
		public float axeAtkUp;
		public float axeDefUp;
		public float axeHitUp;
		public float axeAgiUp;
		// 弓
		public float bowHpUp;
		public float bowSpUp;
		public float bowAtkUp;
		public float bowDefUp;
		public float bowHitUp;
		public float bowAgiUp;
		// 杖
		public float rodHpUp;
		public float rodSpUp;
		public float rodAtkUp;
		public float rodDefUp;
		public float rodHitUp;
		public float rodAgiUp;
		// 双剣
		public float wswordHpUp;
		public float wswordSpUp;
		public float wswordAtkUp;
		public float wswordDefUp;
		public float wswordHitUp;
		public float wswordAgiUp;
		// ライダー
		public float riderHpUp;
		public float riderSpUp;
		public float riderAtkUp;
		public float riderDefUp;
		public float riderHitUp;
		public float riderAgiUp;
		//カード上昇効果
		public List<AddParamCard> addExt = new List<AddParamCard>();
		//部族上昇効果
		public List<AddParamTribe> addTribe = new List<AddParamTribe>();
		//パッシブスキル効果
		public List<AddPassiveSkill> addPS = new List<AddPassiveSkill>();
		//貯金・ソゥルストーン
		public int addTotalMoneyMax;
		public int addTotalSoulMax;
		// ファンネルアシー
		public float funassyiHpUp;
		public float funassyiSpUp;
		public float funassyiAtkUp;
		public float funassyiDefUp;
		public float funassyiHitUp;
		public float funassyiAgiUp;
	}
}
