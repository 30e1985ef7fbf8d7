/*
 * Describes the user-info response, whose Param carries profile fields, account flags and a large
 * set of combat tuning values, many with client-side defaults. Int flags are surfaced as bool
 * properties, and short field names get longer read-only aliases that return the same objects.
 * Name display goes through the static GetMaskedName, which swaps a fixed placeholder name for a
 * localized message, and the instance method delegates to it. Small nested classes shape the list
 * entries and ranges used by Param, and RequestInputInviteCode pairs an invite code with its own
 * endpoint path.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ユーザー情報モデル。
/// </summary>
public class UserInfoModel : BaseModel
{
    public Param result = new Param();
    /// <summary>
    /// Compared by exact ordinal string equality in GetMaskedName and IsModiedName, so any
    /// difference in case or spacing counts as a different name.
    /// </summary>
    public const string SYS_DEFAULT_NAME = "/brarovik_wcat"; // この文言は、ユーザー名の初期値として許される文字です

    /// <summary>
    /// URL取得。
    /// </summary>
    public static string URL = "ajax/user/info";

    /// <summary>
    /// ユーザー名を伏字にして返す。
    /// </summary>
    public static string GetMaskedName(string aName)
    {
        // Any name other than the placeholder, including null, is returned as is; only an exact
        // match is replaced by the message text.
        if (aName != SYS_DEFAULT_NAME) return aName;

        return Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SYS_NAME_DEFAULT_0);
    }

    [Serializable]
    public class Param
    {
        public int id;
        public string name = string.Empty;
        public string comment = string.Empty;
        public string lastLogin = string.Empty;
        public int pvp_rank;
        public string inviteCode = string.Empty;
        /// <summary>
        /// These two flags start true, unlike the other bools here, which stay false until the
        /// response sets them.
        /// </summary>
        public bool codeDispFlag = true;
        public bool isLowMemmodeOpen = true;

        public int vipLevel;
        /// <summary>
        /// Stored as ints; the IsParentPassSet and IsStopperSet properties read any nonzero value
        /// as true.
        /// </summary>
        public int isParentPassSet;
        public int isStopperSet;
        /// <summary>
        /// IsAdvanced is true when either this flag or isAdvancedUserGoogle is set.
        /// </summary>
        public bool isAdvancedUser;
        public bool isAdvancedUserGoogle;
        public bool isSetGooglePassword;
        public string advancedUserMail;
        public bool inputInviteFlag;
        public bool communityFlag;
        public string birthday=string.Empty;
		public bool shortageSPisPuniconOpenLonger;

        // 各属性数補正
        public List<XorInt> additionalSPR;
        /// <summary>
        /// Only the value 1 makes IsCoopLeaderSkill true; 0, 2 or any other value reads as false.
        /// </summary>
        public int icls;
        public List<float> hitsDownRate;         // 各属性被ダメージ軽減
        public bool lancerImproveOpen;              // ランサー強化開始かどうか
        public bool isRodSpecialAction;             // ロッド属性特性のオン/オフ(1:オン、0:オフ)
        public bool isNewHitSpecification;          // 新9属性の威力/与ダメージ補正のオン/オフ(1:オン、0:オフ)
        /// <summary>
        /// Null until assigned, so criticalOccurrenceRange and criticalDamageUpRange can return
        /// null.
        /// </summary>
        public CriticalRange cor;                   // クリティカル発生率範囲
        public CriticalRange cdr;                   // クリティカル被ダメージ軽減率範囲
        public int rollingToExtinguish;             // ローリングで真紅状態を解除するか

        public List<float> sensorRadius = new List<float>();
        public List<AdditonalSPRAttacks> additionalSPRAttack = new List<AdditonalSPRAttacks>();
        public List<AttackCancelTimes> pmct = new List<AttackCancelTimes>();
        public List<AttackCancelTimes> expmct = new List<AttackCancelTimes>();
        public List<XorInt> sprCap = new List<XorInt>();
        public List<float> shieldVitalRate = new List<float>();
        public float defDamageCutRate = 0.1f;
        public XorInt defDamageCutUnderValue = (XorInt)200;
        /// <summary>
        /// Zero or negative leaves IsActiveSlowThinkDelay false; any positive delay turns it on.
        /// </summary>
        public float slowThinkDelayTime;           // スロー化状態での思考ディレイ時間
        public float chargeJustGurdTime = 0.120f;
        public float justGurdTime = 0.5f;
        public XorInt shieldLvUpGurdNum = (XorInt)(-1);
        public float justGurdSprRatio = 0.2f;
        public float shieldCutRatio = 0.8f;
        public float shieldRecoverRate= 0.033333335f;
        public List<float> walkSpeed = new List<float>();
        public List<float> runSpeed = new List<float>();
        public List<ChargeBoost> chargeShotRangeBoost = new List<ChargeBoost>();
        public List<ChargeBoost> chargeActionRangeBoost = new List<ChargeBoost>();
        public List<ChargeBoost> chargeShotAtkBoost = new List<ChargeBoost>();
        public List<float> justTouchLimit = new List<float>();
        public List<ChargeTimes> chargeTime = new List<ChargeTimes>();
        public List<ChargeBestTime> chargeBestTime = new List<ChargeBestTime>();
        public List<RollingAttack> rollingAttack = new List<RollingAttack>();
        public List<MentalUpsage> mentalUpsage = new List<MentalUpsage>();
        public List<float> bowAttenuatorRange = new List<float>();
        public List<float> bowAttenuatorAmp = new List<float>();
        public float badStatusGainMinimum = 0.1f;
        public int decoyPlacementMax = 1;
        public int killBuffCountMax = 30;

        // PVP: AI変更
        public List<PvpAITrigger> pvpAITriggerList = new List<PvpAITrigger>();

        // チューシンダ
        public float orchestraTimeMax = 60;
        public float orchestraPointMax = 100;
        public float orchestraUpRateMax = 0.5f;
        public float orchestraCutRateMax = 0.2f;

        // ロブレジャー：弾コライダーサイズ（縦）
        public float bulletColliderSizeY = 5.0f;

        // ブーメランローリング追加処理停止距離
        public float boomerangRemoveDistance = 0.3f;

        // ブーメランローリング：被ダメージ軽減率(今は使ってない)
        public float boomerangAttenuation = 0.2f;

        // パンプキンボム回復抑制時間
        public float pumpkinBombHealDisableTime = 2f;

        /**
         * ローリングキル時にパンプキンボムHP回復ができる回数.
         * この人数以下しかローリングキルしていないときだけハンマーは回復する。
         */
        public int pumpkinBombHealMax = 1;

        /// <summary>
        /// 振り向きチャージ闘気削減率
        /// </summary>
        public float reduceChargeRateMax = 0.1f;

        /// <summary>
        /// Raw lists behind criticalHitThresholds, criticalOccurrenceCoefficients and
        /// criticalDamageCoefficients; they start empty.
        /// </summary>
        public List<int> cht = new List<int>();
        public List<float> coc = new List<float>();
        public List<float> cdc = new List<float>();

        /// <summary>
        /// Seeds three per-index lists: sensorRadius gets 8 entries (6 at indices 4 and 5, 4
        /// elsewhere), shieldVitalRate 9 entries (1.5 only at index 4), justTouchLimit 8 entries
        /// (0.5 only at index 6). AddRange appends, so these defaults stay at the front if more
        /// entries are added later.
        /// </summary>
        public Param()
        {
            sensorRadius.AddRange(new float[] { 4f, 4f, 4f, 4f, 6f, 6f, 4f, 4f });
            shieldVitalRate.AddRange(new float[] { 0f, 0f, 0f, 0f, 1.5f, 0f, 0f, 0f, 0f });
            justTouchLimit.AddRange(new float[] { 0f, 0f, 0f, 0f, 0f, 0f, 0.5f, 0f });
        }

        /// <summary>
        /// These aliases hand out the same list and range objects as the short fields, so editing
        /// through either name changes both.
        /// </summary>
        public List<int> criticalHitThresholds { get { return cht; } }
        public List<float> criticalOccurrenceCoefficients { get { return coc; } }
        public List<float> criticalDamageCoefficients { get { return cdc; } }
        public CriticalRange criticalOccurrenceRange { get { return cor; } }
        public CriticalRange criticalDamageUpRange { get { return cdr; } }
        public bool IsActiveSlowThinkDelay { get { return slowThinkDelayTime > 0; } }
        /// <summary>
        /// Any nonzero isShadowCloneGainSP counts as on; its field default of 1 makes this true on
        /// a fresh Param.
        /// </summary>
        public bool IsShadowCloneGainSP { get { return isShadowCloneGainSP != 0; } } //allows users to gain sp while a shadowclone is active. 1 = Yes, 0 = No
        /// <summary>
        /// Reading treats any nonzero as set, while writing stores 1 or 0, so a stored 2 reads true
        /// and becomes 1 after assigning true.
        /// </summary>
        public bool IsParentPassSet
        {
            get { return isParentPassSet != 0; }
            set { this.isParentPassSet = value ? 1 : 0; }
        }
        public bool IsStopperSet
        {
            get { return isStopperSet != 0; }
            set { this.isStopperSet = value ? 1 : 0; }
        }
        public bool IsAdvanced { get { return isAdvancedUser || isAdvancedUserGoogle; } }
        /// <summary>
        /// True whenever name is anything but the exact placeholder.
        /// </summary>
        public bool IsModiedName { get { return name != SYS_DEFAULT_NAME; } }
        public bool IsCoopLeaderSkill { get { return icls == 1; } }

        /// <summary>
        /// Delegates to the static GetMaskedName with this name, so the same placeholder check
        /// applies.
        /// </summary>
        public string GetMaskedName()
        {
            return UserInfoModel.GetMaskedName(name);
        }

        /// <summary>
        /// Swaps half-width brackets for full-width ones and adds a tab after each closing one, so
        /// "a[b]c" becomes "a［b］", a tab, then "c". Throws if name is null, since Replace is called
        /// on it.
        /// </summary>
        public string GetSanitizedName()
        {
            string sanitized = name;
            sanitized = sanitized.Replace("[", "［");
            sanitized = sanitized.Replace("]", "］\t");
            return sanitized;
        }

        public int isShadowCloneGainSP = 1;

        /// <summary>
        /// バンディット：属性気絶・属性凍結コンボ数に対する与ダメージ強化度
        /// </summary>
        public BadstatusDamageUp badstatusDamageUp = new BadstatusDamageUp();
        /// <summary>
        /// Both strengths default to 0.0, outside the commented 0.1 to 0.6 range until the response
        /// sets them.
        /// </summary>
        public class BadstatusDamageUp
        {
            public float freeze = 0.0f;             // 0.1 - 0.6 与ダメージが3%から15%UPしていく
            public float sleep = 0.0f;              // 0.1 - 0.6 与ダメージが3%から15%UPしていく
        }

        /// <summary>
        /// バンディット：属性付加の回避・抵抗率
        /// </summary>
        public BadstatusGainDownRatio badstatusGainDownRatio = new BadstatusGainDownRatio();
        /// <summary>
        /// Every rate defaults to 1.0, the top of each commented range.
        /// </summary>
        public class BadstatusGainDownRatio
        {
            public float flame = 1.0f;          // 0.90 - 1.0 延焼になる確率が0%からそれぞれ10%UP
            public float slow = 1.0f;           // 0.90 - 1.0 鈍足になる確率が0%からそれぞれ10%UP
            public float shock = 1.0f;          // 0.90 - 1.0 感電になる確率が0%からそれぞれ10%UP
            public float sleep = 1.0f;          // 0.90 - 1.0 睡眠になる確率が0%からそれぞれ10%UP
            public float poison = 1.0f;         // 0.90 - 1.0 毒になる確率が0%からそれぞれ10%UP
            public float dark = 1.0f;           // 0.96 - 1.0 暗闇になる確率が0%からそれぞれ4%UP
            public float freeze = 1.0f;         // 0.98 - 1.0 冷凍になる確率が0%からそれぞれ2%UP
            public float faint = 1.0f;          // 0.98 - 1.0 気絶になる確率が0%からそれぞれ2%UP
            public float knockback = 1.0f;      // 0.96 - 1.0 吹き飛ばし量がそれぞれ4%UP
            public float sppoison = 1.0f;       // 0.90 - 1.0 減衰になる確率が0%からそれぞれ10%UP
            public float confusion = 1.0f;      // 0.90 - 1.0 混乱になる確率が0%からそれぞれ10%UP
            public float devilFreeze = 1.0f;    // 魔法凍結になる確率が0%からそれぞれ10%UP 0.9-1.0
            public float chocolateCovered = 1.0f; // チョコ状態になる確率	0.9-1.0
        };

        /// <summary>
        /// PVP：AI変更リストの要素
        /// </summary>
        public class PvpAITrigger
        {
            public float charge;            // 敵のチャージ量範囲
            public float timing;
            public List<PvpAIShield> shield; //要素数３固定。行動ごとの防具レベル調整

            /// <summary>
            /// 防御関連
            /// </summary>
            public class PvpAIShield
            {
                public float min;           // 防具レベルの最低レベル。これ以下は100%
                public float max;           // 防具レベルの最高レベル。これ以上も100%
                public float ratio;
            }
        }
    }

    /// <summary>
    /// Each entry holds its own spr list, so additionalSPRAttack is in effect a list of lists.
    /// </summary>
    public class AdditonalSPRAttacks
    {
        public List<XorInt> spr = new List<XorInt>();
    }

    /// <summary>
    /// Shared by pmct and expmct; each entry wraps one list of cancel times.
    /// </summary>
    public class AttackCancelTimes
    {
        public List<float> ct = new List<float>();
    }

    /// <summary>
    /// 大技チャージ時間情報
    /// </summary>
    public class ChargeTimes
    {
        public List<float> ct = new List<float>();
    }

    public class ChargeBestTime
    {
        public float ct;                         // チャージタイム
        public float lt;                         // チャージリバウンド開始時間
    }

    /// <summary>
    /// ローリングキル情報
    /// </summary>
    public class RollingAttack
    {
        public float rt;                         // ローリングキル取得時間
    }

    /// <summary>
    /// 特殊技発動時間情報
    /// </summary>
    public class MentalUpsage
    {
        public int ahc;                          // 溜め心発動種別
        public float tm;                         // 溜め始めから再侵食可能になるまでの時間[秒]
        public float act;                        // 技使用から再侵食可能になるまでの時間[秒]
    }

    /// <summary>
    /// コンボ対応補正情報
    /// </summary>
    public class ChargeBoost
    {
        /// <summary>
        /// Entry type for chargeShotRangeBoost, chargeActionRangeBoost and chargeShotAtkBoost, each
        /// holding one list of boost values.
        /// </summary>
        public List<float> boost = new List<float>();
    }

    /// <summary>
    /// Used for both cor and cdr as a min and max pair.
    /// </summary>
    [Serializable]
    public class CriticalRange
    {
        public float min;
        public float max;
    }

    /// <summary>
    /// Request shape for entering an invite code, carrying its own endpoint path instead of
    /// deriving from BaseModel.
    /// </summary>
    public class RequestInputInviteCode
    {
        public string inviteCode;

        /// <summary>
        /// URL取得。
        /// </summary>
        public static string URL = "ajax/user/inputinvitecode";
    }
}
