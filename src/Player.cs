/*
 * Holds the player character's per-instance combat state as one part of the partial Player class:
 * movement defaults, shield and guard values, skill and buff rates, per-element attack bonuses,
 * and bone and renderer references. The follower-skill properties combine fixed values from
 * unit.FollowersInfo and unit.Card with GetConditionBuffRate, which sums up to four
 * MixedConditionBuff objects, each checked against its own gauge (HP, SP, combo index or
 * randomValue). The per-element bonus arrays are filled by the Add* methods and read back by index
 * through the Get* methods, and the kill buff adds its own per-element rates for normal attacks
 * and action skills. Awake sets the idle state, looks up bones and renderers by name, and resets
 * the stat fields. OnDestroy releases the effects the player still holds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// プレイヤー
/// </summary>
public partial class Player : Character
{
    /// <summary>
    /// Awake copies this and the run speed into baseWalkSpeed and baseRunSpeed, so these constants
    /// are the values each player starts from.
    /// </summary>
    private const float DefaultWalkSpeed = 2.5f;
    private const float DefaultRunSpeed = 3.5f;
    public const float DeadChangeNoDamageTime = 2f;
    private const float TIME_REGENERATION = 5f;             // 1回復するまでの時間

    // モーションタイプ
    public int motionType;
    // カットインシーン判定
    public CardModel.Param.JobStyleScene jobStyleScene;

    public int skill2category;
    public int skill3category;

    /// <summary>
    /// Returns the transform that Awake found under the name "WepPos_R"; before Awake runs, the
    /// backing field still has its default value.
    /// </summary>
    public Transform AttachHandR{ get { return attachHandR; } }
    public Transform AttachHandL{ get { return attachHandL; } }

    /// <summary>
    /// Awake sets this to -1, so any other value has been assigned by code outside Awake.
    /// </summary>
    public int PlayerSlotNo{ get; set; }
    /// <summary>
    /// Awake sets this to true.
    /// </summary>
    public bool IsFirstAttack{ get; set; }

    private Transform attachHandR;	// 武器接続Transform(右手)
    private Transform attachHandL;	// 武器接続Transform(左手)
    private Transform footR;		// 右足Transform
    private Transform footL;		// 左足Transform
    private bool isSkillUsable;	// スキルは使用可能？
    /// <summary>
    /// The follower-skill properties read unit.Card and unit.FollowersInfo without a null check, so
    /// unit must be assigned before any of them is read.
    /// </summary>
    public UnitModel.Param unit; // ユニットの形態情報を保持しているクラス
    public ControllerBase prevPlayerController;
    private EffectController puppetEffectCtrl = null;
    public XorFloat ShieldRecoverRate;	//リカバリー回復割合
    public static readonly XorFloat ShieldBreakTimeMax = (XorFloat)0f;	//ガードブレイク回復時間

    private float baseWalkSpeed = 2.5f;
    private float baseRunSpeed = 3.5f;
    /// <summary>
    /// Starts at -1 until an object ID is stored.
    /// </summary>
    private int puppetRingleaderObjectId = -1;

    // ランサー
    // 槍のシールド
    private EffectController m_ShieldEffect = null;	// シールド時のエフェクト
    private EffectController m_JustGurdEffect = null;	// ジャストガードエフェクト
    private EffectController m_ChatchGurdEffect = null;	// 看破ガードエフェクト

    private Color m_ShieldEffectDefaultColor = Color.white;
    private float m_ShieldEffectDefaultAlphaPower = 1.571429f;

    /// <summary>
    /// Lancer shield state; the two timers below count toward shieldHitEffectTimerMax and similar
    /// limits.
    /// </summary>
    private bool isShielding = false;	// シールド中か
    private float shieldGenerateEffectTimer = 0;
    private float shieldHitEffectTimer = 0;
    /// <summary>
    /// Upper bound, in seconds, for shieldHitEffectTimer.
    /// </summary>
    private float shieldHitEffectTimerMax = 0.33f;

    // アックスジャストガード
    public bool isJustGurdJudging = false;	//ジャストガード時間表示
    /// <summary>
    /// Length of the current just-guard window, used together with isJustGurdJudging.
    /// </summary>
    float justGurdTimer = 0;				//ジャストガード時間
    int gurdNum = 0;            //ジャストガードを成功させた回数

    //回避
    public int rollingActionId;

    // スタッフのチャージ
    private int chargeMode = -1;
    private EffectController m_ChargeEffect = null;

    // 完全回避判定を行うスキルID
    private static readonly int[] justDodgeSkillIds = new int[9];
    /// <summary>
    /// Runs once before the first use of Player. Only slots 1 and 7 of the nine-slot table get a
    /// skill ID, and the other seven slots stay 0.
    /// </summary>
    static Player() {
        justDodgeSkillIds[1] = 10191;
        justDodgeSkillIds[7] = 70190;
    }

    // 発気SP上昇値格納
    private Dictionary<int, float> counterSPRUpValue = new Dictionary<int, float>();

    // コストダウンの割合
    private float spConditionRate = 0f;
    // リーダースキルのコストダウンの割合
    private float spLeaderSkillRate = 0f;

    // HP上昇値
    private float hpUpRate = 0f;
    // SP上昇値
    private float spUpRate = 0f;
    // ATK上昇値
    private float atkUpRate = 0f;
    // DEF上昇値
    private float defUpRate = 0f;
    // HIT上昇値
    private float hitUpRate = 0f;

    // HP上昇値
    private float hpUpValue = 0f;
    // SP上昇値
    private float spUpValue = 0f;
    // ATK上昇値
    private float atkUpValue = 0f;
    // DEF上昇値
    private float defUpValue = 0f;
    // HIT上昇値
    private float hitUpValue = 0f;

    // 物理ダメージカット
    private float damageTakenOffRate = 0f;
    // 飛行物理ダメージカット
    private float damageTakenOffFlyingRate = 0f;
    // HP回復
    public int hpRegenerationValue = 0;
    // HP回復
    public float hpRegenerationRate = 0f;
    /// <summary>
    /// Counts time toward the next regeneration tick; hpRegenerationRate and
    /// FollowerSkillHpRegenerationRate shorten that interval.
    /// </summary>
    float hpRegenerationRateTimer = 0;
    // SENSOR UP
    private float sensorUpRate = 0f;
    private float sensorUpValue = 0f;
    // KILL GAIN HP
    private float hpKillGainValue = 0f;
    private float hpKillGainRate = 0f;
    // KILL GAIN SP
    private float spKillGainValue = 0f;
    private float spKillGainRate = 0f;
    // 衝撃無効
    private float shieldUpValue = 0f;
    private float shieldUpRate = 0f;
    private float shieldSPRUpValue = 0f;
    /// <summary>
    /// Integer SP-recovery bonus, kept apart from the sprUp property further down.
    /// </summary>
    private int sprUpValue = 0;
    // SP最大値UP
    private int sprMaxUpValue = 0;
    /// <summary>
    /// Portion of SP shared out to others, stored as a rate.
    /// </summary>
    private float spDistributeRate = 0f;

    // キル時のゲインがあるか?
    private bool hasKIllGain;

    /// <summary>
    /// Clears every kill-gain rate and value together with the hasKIllGain flag, so a player reused
    /// for a new setup carries no gain from the previous one.
    /// </summary>
    private void InitKillGainParams() {
        hpKillGainRate = 0f;
        hpKillGainValue = 0f;
        spKillGainRate = 0f;
        spKillGainValue = 0f;
        hasKIllGain = false;
    }

    /// <summary>
    /// Penetration mode taken from passive skills.
    /// </summary>
    private PassiveSkill.PenetrateType m_penetrateType;

    /// <summary>
    /// Awake seeds this with the spawn position, so the first frame-to-frame distance starts from
    /// where the player was placed.
    /// </summary>
    private Vector3 prevFramePosition = Vector3.zero;

    /// <summary>
    /// Tap-judgement state: a cooldown between accepted taps, the time of the last success, and
    /// counts of hits and misses.
    /// </summary>
    private float tapInvalidTimer = 0;
    private float successTime = 0;
    private int tapNum = 0;
    private int missNum = 0;

    //スキルをキャンセル開始判定するアクションインデックス
    private static readonly int MISS_ACTION_INDEX = 0;

    // 強制終了フラグ
    private bool forceEndFlag = false;

    //引き寄せのスキル
    private bool isAttracted = false;				//引き寄せ状態であるか
    /// <summary>
    /// Attraction pull: the radius that triggers it, the fraction of the remaining distance covered
    /// each step, and an offset added to the target point.
    /// </summary>
    private float attractRadius;				//引き寄せが発動する距離（半径)
    private float attractSpeed;				//引き寄せ速度（現在座標から何割進むか）
    private Vector3 attractOffset;	//引き寄せ座標の補正値

    /// <summary>キルバフを使用しているか</summary>
    private bool hasKillBuff;

    /// <summary>キルバフ関連のパラメーター保持</summary>
    private KillBuffParam OnKillBuff;

    private bool hasCounterBuff;
    /// <summary>
    /// Created with the field, unlike OnKillBuff, so it is never null.
    /// </summary>
    private CounterBuffParam OnCounterBuff = new CounterBuffParam();

    private bool hasParameterUpBuffNumBoost;
    private ParameterUpBuffNumBoost OnParameterUpBuffNumBoost = new ParameterUpBuffNumBoost();

    /// <summary>
    /// Written out in full because both the System and UnityEngine namespaces are imported, and
    /// plain Random would be ambiguous.
    /// </summary>
    private System.Random random = new System.Random();
    private readonly Color32 _spPoisonColor = new Color32(0, 120, 20, 255);
    private readonly Color32 sripTileColor = new Color32(101, 196, 225, 255);

    /// <summary>キルバフ関連のパラメーター初期化</summary>
    private void InitKillBuff() {
        // Creates the instance only once, so later calls reset the same object instead of
        // replacing it. Code that still holds the old reference keeps seeing current values.
        if ( OnKillBuff == null ) {
            OnKillBuff = new KillBuffParam();
        }

        // Init runs after creation as well, so a new object and a reused one end up in the same
        // reset state.
        OnKillBuff.Init();
        hasKillBuff = false;
    }

    /// <summary>メンタル消費（切れ）バフに関するパラメーターを保持しているクラス</summary>
    public MentalUpsageParam ParamMentalUpsage {
        // Returns null until paramMentalUpsage is assigned, so callers must check for null.
        get {
            return paramMentalUpsage;
        }
    }
    private MentalUpsageParam paramMentalUpsage = null;

    /// <summary>MentalConsumptionReductionバフを使用しているか 攻撃時に消費するMPが減少するか</summary>
    private bool isEnableMentalUpsage = false;
    public float tmpAttackSpeedUp = 0f;
    /// <summary>
    /// Gauge value that chanceConditionBuff is checked against in GetConditionBuffRate and
    /// IsDebuffInvalid.
    /// </summary>
    private int randomValue;

    #region フォロワー固有スキル

    //HP回復(固定値)
    public int FollowerSkillHpUp{
        // Returns the fixed follower bonus as it is. Unlike the rate properties below, no
        // conditional buff is added.
        get{
            return unit.FollowersInfo.AddHp;
        }
    }
    //SP回復(固定値) SP回復力とは関係ないので注意
    public int FollowerSkillSpUp{
        get{
            return unit.FollowersInfo.AddSp;
        }
    }
    //攻撃力UP(固定値)
    public int FollowerSkillAtkUp{
        get{
            // Each stat is cast to int before the sum. Example: atk 100 and addAtk 20 with
            // AddATKRate 0.1 plus a conditional 0.05 pass 120 × 0.15 = 18 to GetMinAddValue.
            float addValue = (int)unit.Card.atk + (int)unit.Card.addAtk;
            float addRate = unit.FollowersInfo.AddATKRate + GetConditionBuffRate(Refer.RetinueSkillCategory.AtkUp);
            return CNFeatureManager.I.GetMinAddValue(addValue * addRate);
        }
    }
    //防御力UP(固定値)
    public int FollowerSkillDefUp{
        get{
            // Same as the attack bonus above, built from def and addDef and the DefUp category.
            float addValue = (int)unit.Card.def + (int)unit.Card.addDef;
            float addRate = unit.FollowersInfo.AddDEFRate + GetConditionBuffRate(Refer.RetinueSkillCategory.DefUp);
            return CNFeatureManager.I.GetMinAddValue(addValue * addRate);
        }
    }
    //命中UP(固定値)
    public int FollowerSkillHitUp{
        get{
            // Same as the attack bonus above, built from hit and addHit and the HitUp category.
            float addValue = (int)unit.Card.hit + (int)unit.Card.addHit;
            float addRate = unit.FollowersInfo.AddHITRate + GetConditionBuffRate(Refer.RetinueSkillCategory.HitUp);
            return CNFeatureManager.I.GetMinAddValue(addValue * addRate);
        }
    }
    //回復UP % 
    public float FollowerSkillHealUpRate{
        get{
            // Each rate property here adds the fixed follower rate to the conditional rate for the
            // matching category. With no conditional buffs set, the follower rate is returned
            // unchanged.
            return unit.FollowersInfo.AddHealUpRate + GetConditionBuffRate(Refer.RetinueSkillCategory.HealUp);
        }
    }
    //ダメージUP % 
    public float FollowerSkillDamageUpRate{
        get{
            return unit.FollowersInfo.AddDamageUp + GetConditionBuffRate(Refer.RetinueSkillCategory.DamageUp);
        }
    }
    //攻撃を受けた時のダメージ軽減 %
    public float FollowerSkillDamageTakenOffRate{
        get{
            return unit.FollowersInfo.AddDamageTakenDownRate + GetConditionBuffRate(Refer.RetinueSkillCategory.DamageTakenDown);
        }
    }
    //ダメージの一部吸収 %
    public float FollowerSkillDamageHpAbsorptionRate{
        get{
            return unit.FollowersInfo.AddHpAbsorptionRate + GetConditionBuffRate(Refer.RetinueSkillCategory.Absorption);
        }
    }
    //反撃率 %
    public float FollowerSkillCounterRate{
        get{
            return unit.FollowersInfo.AddCounterRate + GetConditionBuffRate(Refer.RetinueSkillCategory.Counter);
        }
    }
    //コストダウン %
    public float FollowerSkillSpCostOffRate{
        get{
            return unit.FollowersInfo.AddSpCostOffRate + GetConditionBuffRate(Refer.RetinueSkillCategory.SpCostOff);
        }
    }
    //行動時バフ倍率を上げる %
    public float FollowerSkillAddActionSkillBuffRate{
        get{
            return unit.FollowersInfo.AddAttackSkillBuffRate + GetConditionBuffRate(Refer.RetinueSkillCategory.AttackSkillBuff);
        }
    }
    //火炎デバフ無効
    public int followerSkillFlameBlock;
    /// <summary>
    /// The conditional rate is truncated to int before the addition. For example, a summed rate of
    /// 0.9 adds nothing, while 1.0 or more adds one block count per whole unit.
    /// </summary>
    public int FollowerSkillFlameBlock {
        get {
            return followerSkillFlameBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.FlameDebuffBlock);
        }
    }
    public bool followerSkillIsBurningInvalid;
    /// <summary>
    /// True if either the fixed flag or any conditional buff marks this debuff as invalid.
    /// </summary>
    public bool FollowerSkillIsBurningInvalid {
        get {
            return followerSkillIsBurningInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.FlameDebuffBlock);
        }
    }
    //スローデバフ無効
    public int followerSkillSlowBlock;
    public int FollowerSkillSlowBlock {
        get {
            return followerSkillSlowBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.SlowDeBuffBlock);
        }
    }
    public bool followerSkillIsSlowInvalid;
    public bool FollowerSkillIsSlowInvalid {
        get {
            return followerSkillIsSlowInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.SlowDeBuffBlock);
        }
    }
    //麻痺デバフ無効
    public int followerSkillShockBlock;
    public int FollowerSkillShockBlock {
        get {
            return followerSkillShockBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.ShockDebuffBlock);
        }
    }
    public bool followerSkillIsShockInvalid;
    public bool FollowerSkillIsShockInvalid {
        get {
            return followerSkillIsShockInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.ShockDebuffBlock);
        }
    }
    //毒デバフ無効
    public int followerSkillPoisonBlock;
    public int FollowerSkillPoisonBlock {
        get {
            return followerSkillPoisonBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.PoisionDebuffBlock);
        }
    }
    public bool followerSkillIsPoisonInvalid;
    public bool FollowerSkillIsPoisonInvalid {
        get {
            return followerSkillIsPoisonInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.PoisionDebuffBlock);
        }
    }
    //暗闇
    public int followerSkillDarkBlock;
    public int FollowerSkillDarkBlock {
        get {
            return followerSkillDarkBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.DarkDebuffBlock);
        }
    }
    public bool followerSkillIsDarkInvalid;
    public bool FollowerSkillIsDarkInvalid {
        get {
            return followerSkillIsDarkInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.DarkDebuffBlock);
        }
    }
    //凍結
    public int followerSkillFreezeBlock;
    public int FollowerSkillFreezeBlock {
        get {
            return followerSkillFreezeBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.FreezeDebuffBlock);
        }
    }
    public bool followerSkillIsFreezeInvalid;
    public bool FollowerSkillIsFreezeInvalid {
        get {
            return followerSkillIsFreezeInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.FreezeDebuffBlock);
        }
    }
    //気絶
    public int followerSkillFaintBlock;
    public int FollowerSkillFaintBlock {
        get {
            return followerSkillFaintBlock + (int)GetConditionBuffRate(Refer.RetinueSkillCategory.StunDebuffBlock);
        }
    }
    public bool followerSkillIsStunInvalid;
    public bool FollowerSkillIsStunInvalid {
        get {
            return followerSkillIsStunInvalid || IsDebuffInvalid(Refer.RetinueSkillCategory.StunDebuffBlock);
        }
    }
    //属性耐性(火)
    public int FollowerSkillFireBlock{
        get{
            // The summed rate is scaled to a percentage before conversion. For example, 0.15 +
            // 0.05 gives 20 before Util.Ftoi.
            return Util.Ftoi( (unit.FollowersInfo.AddFireBlockRate + GetConditionBuffRate(Refer.RetinueSkillCategory.FireBlock))*100f );
        }
    }
    //属性耐性(水)
    public int FollowerSkillWaterBlock{
        get{
            return Util.Ftoi( (unit.FollowersInfo.AddWaterBlockRate + GetConditionBuffRate(Refer.RetinueSkillCategory.WaterBlock))*100f );
        }
    }
    //属性耐性(雷)
    public int FollowerSkillThunderBlock{
        get{
            return Util.Ftoi( (unit.FollowersInfo.AddThunderBlockRate + GetConditionBuffRate(Refer.RetinueSkillCategory.ThunderBlock))*100f );
        }
    }
    public bool FollowerSkillHasPatience{
        get{
            // The conditional part counts only when its rate is above zero.
            return unit.FollowersInfo.HasPatience || GetConditionBuffRate(Refer.RetinueSkillCategory.Patience) > 0f;
        }
    }
    //死にかけプレイヤー（瀕死時HP率固定値）
    public int FollowerSkillPatienceHp{
        // Chooses between two HP fractions. With base 0.3 and extra 0.2, the extra rate is used
        // (0.2 × MaxHp). With base 0.3 and extra 0.5, the base rate is used. With base 0 and extra
        // 0.2, neither test passes, so MaxHp is returned.
        get{
            float base_rate = unit.FollowersInfo.AddPatienceRate;
            float extra_rate = GetConditionBuffRate(Refer.RetinueSkillCategory.Patience);
            if( 0f < extra_rate && extra_rate < base_rate ){
                return Util.Ftoi( extra_rate*MaxHp );
            }
            if(base_rate>0){
                return Util.Ftoi( base_rate*MaxHp );
            }
            return MaxHp;
        }
    }
    //再生が発動するまでの時間（短縮率）
    public float FollowerSkillHpRegenerationRate{
        get{
            // Adds the conditional Regeneration rate to the follower's fixed regeneration-time
            // reduction.
            return unit.FollowersInfo.AddHpRegenerationRate + GetConditionBuffRate(Refer.RetinueSkillCategory.Regeneration);
        }
    }


    #endregion

    // 条件付きバフ
    private MixedConditionBuff hpConditionBuff;
    /// <summary>
    /// Each of these may be null, and GetConditionBuffRate and IsDebuffInvalid skip a null buff.
    /// </summary>
    private MixedConditionBuff spConditionBuff;
    private MixedConditionBuff comboConditionBuff;
    private MixedConditionBuff chanceConditionBuff;

    /// <summary>
    /// Adds the rate from each condition buff that is set, each checked against its own gauge: Hp,
    /// Sp truncated to int, the normal-attack combo index, and randomValue. Returns 0 when none is
    /// set. The combo index falls back to 1 when there is no UserController, and it is looked up
    /// with GetComponent on every call.
    /// </summary>
    float GetConditionBuffRate(Refer.RetinueSkillCategory categoty)
    {
        float rate = 0f;
        if( hpConditionBuff != null ){
            rate += hpConditionBuff.GetConditionBuffRate( categoty , Hp );
        }
        if( spConditionBuff != null ){
            rate += spConditionBuff.GetConditionBuffRate( categoty , (int)Sp );
        }
        if( comboConditionBuff != null ){
            UserController uc = gameObject.GetComponent<UserController>();
            int comboCount = uc!=null?uc.NormalAttackIndex:1;
            rate += comboConditionBuff.GetConditionBuffRate( categoty , comboCount );
        }
        if( chanceConditionBuff != null ){
            rate += chanceConditionBuff.GetConditionBuffRate( categoty , randomValue );
        }
        return rate;
    }

    /// <summary>
    /// Uses the same gauges as GetConditionBuffRate but combines the results with OR. Because ||
    /// short-circuits, buffs after the first one that returns true are not queried.
    /// </summary>
    bool IsDebuffInvalid(Refer.RetinueSkillCategory categoty)
    {
        bool isInvalid = false;
        if( hpConditionBuff != null ){
            isInvalid = isInvalid || hpConditionBuff.IsDebuffInvalid( categoty , Hp );
        }
        if( spConditionBuff != null ){
            isInvalid = isInvalid || spConditionBuff.IsDebuffInvalid( categoty , (int)Sp );
        }
        if( comboConditionBuff != null ){
            UserController uc = gameObject.GetComponent<UserController>();
            int comboCount = uc!=null?uc.NormalAttackIndex:1;
            isInvalid = isInvalid || comboConditionBuff.IsDebuffInvalid( categoty , comboCount );
        }
        if( chanceConditionBuff != null ){
            isInvalid = isInvalid || chanceConditionBuff.IsDebuffInvalid( categoty , randomValue );
        }
        return isInvalid;
    }

    /// <summary>
    /// killHealUpRate is added on top of the base heal rate in GetHealUpRate.
    /// </summary>
    private float killHealUpRate = 0f;
    private float killDamageCutRate = 0f;

    // ハンデキャップ系
    // ハンデキャップ
    public QuestGenerateModel.Handicap questHandicap;

    private int handicapSpr;

    /// <summary>
    /// Stealth forces false on read only. The setter still writes to the base, so the stored value
    /// applies again once stealth ends.
    /// </summary>
    public override bool IsTargetable
    {
        get
        {
            if (IsStealth())
                return false;
            else
                return base.IsTargetable;
        }
        set
        {
            base.IsTargetable = value;
        }
    }

    public bool handicapSkillBanned;

    /// <summary>
    /// Awake creates an empty list, so the property is null only before Awake.
    /// </summary>
    public List<PassiveSkill> PassiveSkills{get;private set;}

    public List<int> HandicapBanSkillSlotList = new List<int>();

    public bool IsEnemyPuppet { get; set; }     // 自らの分身か。敵に使われている状態です

    public override bool EnableSpreadReinforcement
    {
        get
        {
            return m_EnableSpreadReinforcement;
        }

        protected set
        {
            m_EnableSpreadReinforcement = value;
        }
    }
    /// <summary>
    /// Backing field for EnableSpreadReinforcement. Only this class and its subclasses can change
    /// it, through the protected setter.
    /// </summary>
    protected bool m_EnableSpreadReinforcement = false;

    /// <summary>
    /// Stored as a float, but ShieldValue exposes an int. Reading casts to int, which truncates
    /// toward zero, so a stored 7.6 reads back as 7.
    /// </summary>
    private XorFloat ShieldValueFloat { get; set;}
    public XorInt ShieldValue{
		set { ShieldValueFloat = (XorFloat)((int)value); }
		get { return (XorInt)((int)ShieldValueFloat); }
	}
    public XorInt ShieldValueMax { get; private set;}
    public bool IsShieldBreak{ get; private set;}
    public XorFloat ShieldBreakTime{ get; private set;}


    [SerializeField]
    private float _actionSkillBuffRate;

    /// <summary>
    /// Every assignment, including the one in Awake, calls ClearCachedSkillAttackValueForAI before
    /// the new value is stored.
    /// </summary>
    public float ActionSkillBuffRate
    {
        get { return _actionSkillBuffRate;  }
        private set
        {
            ClearCachedSkillAttackValueForAI();
            _actionSkillBuffRate = value;
        }
    }

    /// <summary>
    /// ランサー強化が可能な状態か.
    /// </summary>
    public bool LancerImproveEnable{
        // Needs both the global lancer-improve flag and a shield maximum above zero, so a player
        // with no shield never qualifies.
        get{
            return (
                     (Singleton<GlobalDataManager>.I.m_Player.info.lancerImproveOpen == true) &&
                     ((int)ShieldValueMax > 0) 
                   );
        }
    }
    public float SpCostReductionRate { get; private set;}
    public float DamageHpAbsorptionRate { get; private set;}
    public float CounterRate { get; private set;}
    public float CounterSpRecoverValue { get; private set;}
    public float BackAttackDamageUpValue { get; private set; }
    public float BackAttackDamageUpRate { get; private set; }
    public float CounterAttackDamageUpRate { get; private set; }
    public float CounterAttackElementUpRate { get; private set; }
    /// <summary>
    /// Extra tolerance added to the just-guard timing window.
    /// </summary>
    public float JustTouchTimeUpRate { get; private set; }	//ジャストガード時間のブレ許容
    private float attackDamageUpRate = 0f;
    public float AttackDamageUpRate
    {
        get {return attackDamageUpRate;}
        private set {attackDamageUpRate = value;}
    }

    private float actionUpRateTmp = 0f;
    /// <summary>
    /// Reads the rate from the SkillSpDownTimes status. It is 0 when that status is missing or is
    /// not a CharacterStatusSkillSpDownTimes.
    /// </summary>
    private float nextSkillSpDownRate
    {
        get
        {
            float nextSkillSpDown = 0;
            CharacterStatusSkillSpDownTimes skillSpDownTImes = GetStatus(Refer.Status.SkillSpDownTimes) as CharacterStatusSkillSpDownTimes;
            if (skillSpDownTImes != null ) nextSkillSpDown = skillSpDownTImes.GetRate();
            return nextSkillSpDown;
        }
    }

    public float ActionUpRate { get; set; }

    public float ActionUpRateToTheEnd { get; set; }

    public float ActionSkillDamageRate { get; set; }

    private float damageCutRateTmp = 0f;
    private float reduceChargeTimeRate = 0f;
    /// <summary>
    /// Only this class can set it, and Awake resets it to 0.
    /// </summary>
    public float ReduceChargeTimeRate
    {
        get { return reduceChargeTimeRate; }
        private set { reduceChargeTimeRate = value; }
    }
    private float justGuardHpRecoverRate = 0f;
    private float justGuardSpRecoverRate = 0f;

    // ガード
    private bool hasGuard;
    /// <summary>
    /// Guard and counter state: the guard rate, the SP recorded before a skill, and timers for
    /// counter and ground damage.
    /// </summary>
    private float guardRate;
    private int spBeforeSkill;
    private float counterTime;
    private bool isGroundDamaged;
    private float groundDamageCounter;

    // 属性攻撃力UP
    [SerializeField]
    private float[] elementUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

    /// <summary>
    /// Like elementUpRateArray, this has one slot per name in ElementType, and element values cast
    /// to int are used as indexes. Any element value outside 0 to count-1 therefore throws.
    /// </summary>
    [SerializeField]
    private int[] elementUpFixedArray = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];

    /// <summary>
    /// Returns the live array, not a copy, so writing into it changes the player's own values.
    /// </summary>
    public float[] ElementUpRateArray
    {
        get { return elementUpRateArray; }
    }

    public int[] ElementUpFixedArray
    {
        get { return elementUpFixedArray; }
    }

    /// <summary>
    /// Adds element by element. A shorter input leaves the remaining slots unchanged, and a longer
    /// one throws IndexOutOfRangeException partway through the loop.
    /// </summary>
    public void AddElementUpRate(float[] upRateArray)
    {
        for (int i = 0; i < upRateArray.Length; i++)
        {
            elementUpRateArray[i] += upRateArray[i];
        }
    }

    public float GetElementUpRate(int elementType)
    {
        return elementUpRateArray[elementType];
    }

    /// <summary>
    /// 攻撃力+属性攻撃力UPから算出した値を返す
    /// </summary>
    public int GetElementUpRateValue(int attackValue, int elementType)
    {
        // Example: attackValue 200 with an element rate of 0.1 gives 20. If the current skill
        // counts as a just-dodge attack, CounterAttackElementUpRate (say 0.05) is added first,
        // giving 200 × 0.15 = 30 before Util.Ftoi.
        float upRate = GetElementUpRate(elementType);
        if (IsJustDodgeAttack(GetCurrentSkillId()))
        {
            upRate += CounterAttackElementUpRate;
        }
        return Util.Ftoi(attackValue * upRate);
    }

    /// <summary>
    /// Adds fixed element bonuses element by element, with the same length rules as
    /// AddElementUpRate.
    /// </summary>
    public void AddElementUpFixed(int[] upFixedArray)
    {
        for (int i = 0; i < upFixedArray.Length; i++)
        {
            elementUpFixedArray[i] += upFixedArray[i];
        }
    }

    public int GetElementUpFixed(int elementType)
    {
        return elementUpFixedArray[elementType];
    }

    // 属性攻撃力UP(アクションスキル)
    [SerializeField]
    private float[] elementActionSkillUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

    [SerializeField]
    private int[] elementActionSkillUpFixedArray = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];

    public float[] ElementActionSkillUpRateArray
    {
        get { return elementActionSkillUpRateArray; }
    }

    public int[] ElementActionSkillUpFixedArray
    {
        get { return elementActionSkillUpFixedArray; }
    }

    // 属性攻撃力UP(通常攻撃のみ)
    [SerializeField]
    private int[] elementNormalUpFixedArray = new int[Enum.GetNames(typeof(Refer.ElementType)).Length];

    [SerializeField]
    private float[] elementNormalUpRateArray = new float[Enum.GetNames(typeof(Refer.ElementType)).Length];

    public int[] ElementNormalUpFixedArray
    {
        get { return elementNormalUpFixedArray; }
    }

    public float[] ElementNormalUpRateArray
    {
        get { return elementNormalUpRateArray; }
    }

    public void AddElementNormalUpRate(float[] upRateArray)
    {
        for (int i = 0; i < upRateArray.Length; i++)
        {
            elementNormalUpRateArray[i] += upRateArray[i];
        }
    }

    public float GetElementNormalUpRate(int elementType)
    {
        // OnKillBuff stays null until InitKillBuff runs. After that, its per-element normal-attack
        // rate is added to the base rate.
        float add = (OnKillBuff == null ? 0f : OnKillBuff.addElementNormalUpRateArray[elementType]);
        return elementNormalUpRateArray[elementType] + add;
    }

    public int GetElementNormalUpRateValue(int attackValue, int elementType)
    {
        // Scales attackValue by the combined normal-attack rate. For example, 150 × 0.2 = 30
        // before Util.Ftoi.
        float upRate = GetElementNormalUpRate(elementType);
        return Util.Ftoi(attackValue * upRate);
    }

    public void AddElementNormalUpFixed(int[] upFixedArray)
    {
        for (int i = 0; i < upFixedArray.Length; i++)
        {
            elementNormalUpFixedArray[i] += upFixedArray[i];
        }
    }

    public int GetElementNormalUpFixed(int elementType)
    {
        return elementNormalUpFixedArray[elementType];
    }

    public void AddElementActionSkillUpRate(float[] upRateArray)
    {
        for (int i = 0; i < upRateArray.Length; i++)
        {
            elementActionSkillUpRateArray[i] += upRateArray[i];
        }
    }

    public float GetElementActionSkillUpRate(int elementType)
    {
        // Same pattern as the normal-attack rate, using the kill buff's action-skill array.
        float add = (OnKillBuff == null ? 0f : OnKillBuff.addElementActionSkillUpRateArray[elementType]);
        return elementActionSkillUpRateArray[elementType] + add;
    }

    public int GetElementActionSkillUpRateValue(int attackValue, int elementType)
    {
        float upRate = GetElementActionSkillUpRate(elementType);
        return Util.Ftoi(attackValue * upRate);
    }

    public void AddElementActionSkillUpFixed(int[] upFixedArray)
    {
        for (int i = 0; i < upFixedArray.Length; i++)
        {
            elementActionSkillUpFixedArray[i] += upFixedArray[i];
        }
    }

    public int GetElementActionSkillUpFixed(int elementType)
    {
        return elementActionSkillUpFixedArray[elementType];
    }

    // カテゴリ・属性攻撃力UP率
    [SerializeField]
    private PassiveSkill.ActionSkillCategoryBuff[] actionSkillCategoryBuffArray
        = new PassiveSkill.ActionSkillCategoryBuff[Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length];

    /// <summary>
    /// Fills every slot with a new ActionSkillCategoryBuff. The Set and Get methods below read and
    /// add to these slots, so this must run before them.
    /// </summary>
    private void InitActionSkillCategoryBuff()
    {
        int buffArrayNum = Enum.GetNames(typeof(Refer.ActionSkillCategory)).Length;

        for (int i = 0; i < buffArrayNum; i++)
        {
            actionSkillCategoryBuffArray[i] = new PassiveSkill.ActionSkillCategoryBuff();
        }
    }

    /// <summary>
    /// Adds the attack and element-attack rates to the existing values rather than replacing them.
    /// Input slot i goes to category slot i, so the input must follow the same category order.
    /// </summary>
    private void SetActionSkillCategoryBuff(PassiveSkill.ActionSkillCategoryBuff[] array)
    {
        for (int i = 0; i < array.Length; i++)
        {
            actionSkillCategoryBuffArray[i].atkUpRate += array[i].atkUpRate;
            actionSkillCategoryBuffArray[i].elementAtkUpRate += array[i].elementAtkUpRate;
        }
    }

    /// <summary>
    /// Returns 0 for a skill ID missing from ActionSkillTable. Otherwise it looks up the skill's
    /// category and returns the attack rate stored for that category.
    /// </summary>
    public float GetActionSkillCategoryAtkBuffRate(int skillId)
    {
        float atkUpRate = 0f;

        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            atkUpRate = actionSkillCategoryBuffArray[(int)skillData.category].atkUpRate;
        }

        return atkUpRate;
    }

    /// <summary>
    /// Same lookup as GetActionSkillCategoryAtkBuffRate, returning the element-attack rate instead.
    /// </summary>
    public float GetActionSkillCategoryElementAtkBuffRate(int skillId)
    {
        float elementAtkUpRate = 0f;

        if (ActionSkillTable.Datas.ContainsKey(skillId))
        {
            ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
            elementAtkUpRate = actionSkillCategoryBuffArray[(int)skillData.category].elementAtkUpRate;
        }

        return elementAtkUpRate;
    }

    // パッシブスキルの発動条件
    private float patienceRate = 100f;
    private List<Player.PassiveSkillCondition> hpEnoughConditions = new List<Player.PassiveSkillCondition>();
    private List<Player.PassiveSkillCondition> hpPinchConditions = new List<Player.PassiveSkillCondition>();
    private List<Player.PassiveSkillMultiCondition> multiHpEnoughConditions = new List<Player.PassiveSkillMultiCondition>();
    private List<Player.PassiveSkillMultiCondition> multiHpPinchConditions = new List<Player.PassiveSkillMultiCondition>();
    private List<Player.PassiveSkillMultiSpCondition> multiSpEnoughConditions = new List<Player.PassiveSkillMultiSpCondition>();
    private List<Player.PassiveSkillMultiSpCondition> multiSpPinchConditions = new List<Player.PassiveSkillMultiSpCondition>();
    private List<Player.StatusAilmentCondition> statusAilmentCondtions = new List<Player.StatusAilmentCondition>();
    private List<Player.StatusAilmentConditionDown> statusAilmentCondtionsDown = new List<Player.StatusAilmentConditionDown>();
    private List<PassiveSkill.ChargeUpInfo> chargeUpInfoArray = new List<PassiveSkill.ChargeUpInfo>();
    private List<PassiveSkill.HpSpRatioUpParam> hpSpRatioUpConditions = new List<PassiveSkill.HpSpRatioUpParam>();
    /// <summary>
    /// -1 means no weapon action skill is stored in this slot.
    /// </summary>
    private int weaponActionSkill1 = -1;
    private int weaponActionSkill2 = -1;
    public List<Player.RaceKillerSkillData> psRaceKillerSkillData = new List<Player.RaceKillerSkillData>();

    /// <summary>
    /// For action skills the element comes from the hit data. For normal attacks, an ElementUp
    /// status wins first. Next, a ShadowCloneFunnel status uses the hit's element unless that
    /// element is Guard. Otherwise the equipped weapon's element is used.
    /// </summary>
    public Refer.ElementType GetElement(AttackTable.HitData hit, bool isActionSkill)
    {
        if (isActionSkill)
        {
            return (Refer.ElementType)hit.elem; // スキル／アクションスキル：ヒットデータによって決まる
        }
        else    // 通常攻撃：スキルによって決まる
        {
            CharacterStatusElementUp statusElementUp = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
            if (statusElementUp != null) return statusElementUp.GetElement();

            CharacterStatusShadowCloneFunnel statusShadowCloneFunnel = GetStatus(Refer.Status.ShadowCloneFunnel) as CharacterStatusShadowCloneFunnel;
			if( statusShadowCloneFunnel != null ){
                Refer.ElementType funnelType = (Refer.ElementType)hit.elem;
				if( funnelType != Refer.ElementType.Guard ){
                	return funnelType;
				}
            }

            // どちらでもない通常攻撃：武器の攻撃属性
            return this.EquipWeapon.Element;
        }
    }

    /// <summary>
    /// Same priority as GetElement, except there is no ShadowCloneFunnel branch, so a normal attack
    /// under that status takes the weapon's element attack.
    /// </summary>
    public int GetElementAttack(AttackTable.HitData hit, bool isActionSkill)
    {
        if (isActionSkill)
        {
            return hit.elemAtk; // スキル／アクションスキル：ヒットデータによって決まる
        }
        else
        {
            CharacterStatusElementUp statusElementUp = GetStatus(Refer.Status.ElementUp) as CharacterStatusElementUp;
            if (statusElementUp != null) return statusElementUp.GetElementAttack();

            // どちらでもない通常攻撃：武器の攻撃属性
            return this.EquipWeapon.ElementAttack;
        }
    }
    public XorInt PatienceHp{ get; private set; }
    public bool HasPatience{ get; private set; }
    public bool HasInstantDeath { get; private set; }
    public float InstantDeathRate { get; private set; }
    /// <summary>
    /// Wrapped in XorInt like the shield values. GetConditionBuffRate and IsDebuffInvalid read Sp
    /// as an int.
    /// </summary>
    public XorInt Sp{ get; set; }
    public XorInt MaxSp{ get; set; }
    private int sprUp { get; set; }
    private int sprMaxUp { get; set; }
    public int ComboNum{ get; private set; }

    public bool IsReturning{ get; set; }
    public bool IsAppearing{ get; set; }
    public float NonTargetingTimer{ get; set; }

    /// <summary>移動動作を急遽行わないための、暫定的な対応</summary>
    public bool IsIgnoreMove { get; set; }

    /// <summary>
    /// Adds the kill-heal bonus to the base heal rate. For example, a base 0.1 plus 0.05 gives
    /// 0.15.
    /// </summary>
    public override float GetHealUpRate()
    {
        float rate = base.GetHealUpRate();
        return rate + killHealUpRate;
    }

    protected override void Awake()
    {
        // The base Awake runs first, and the rest of this method relies on members it sets up,
        // such as myTransform.
        base.Awake();

        //状態のコンテキストを生成
        this.StateContext = new PlayerStateContext();
        //初期値の状態
        this.StateContext.SetState(new CharacterStateIdle(this), true);

        // Bones are found by exact name. The head transform used for status display falls back to
        // the root transform when no "Head" is found.
        attachHandR = SearchTransform("WepPos_R");
        attachHandL = SearchTransform("WepPos_L");
        footR = SearchTransform("Foot_R");
        footL = SearchTransform("Foot_L");
        statusTransform = SearchTransform("Head");
        if (statusTransform == null) statusTransform = myTransform;

        // Passing false skips inactive children. If several renderers share the name "head" or
        // "body", the last one found is kept.
        SkinnedMeshRenderer[] skinnedMeshRenderers = GetComponentsInChildren<SkinnedMeshRenderer>(false);
        foreach (SkinnedMeshRenderer skinned in skinnedMeshRenderers)
        {
            if (skinned.name == "head")
            {
                headRenderer = skinned;
            }
            else if (skinned.name == "body")
            {
                bodyRenderer = skinned;
            }
        }

        IsFirstAttack = true;

        PassiveSkills = new List<PassiveSkill>();

        TeamID = 0;

        Hp = MaxHp = int.MaxValue;
        SpCostReductionRate = 0;
        HasPatience = false;
        Height = 1;
        DamageHpAbsorptionRate = 0;
        CounterRate = 0;
        // This assignment goes through the setter, so it also calls
        // ClearCachedSkillAttackValueForAI.
        ActionSkillBuffRate = 0;
        IsReturning = false;
        IsAppearing = false;
        IsNoDamage = false;
        NoDamageTimer = 0f;
        NonTargetingTimer = 0f;
        PlayerSlotNo = -1;
        HasInstantDeath = false;
        InstantDeathRate = 0;
        // Goes through the overridden setter and stores the value in the base, whatever the
        // stealth state.
        IsTargetable = true;
        IsIgnoreMove = false;

        // Sets the stored previous position to the spawn position, matching the current position.
        prevFramePosition = myTransform.position;

        baseWalkSpeed = DefaultWalkSpeed;
        baseRunSpeed = DefaultRunSpeed;

        CounterSpRecoverValue = 0;

        ReduceChargeTimeRate = 0f;

        justGuardHpRecoverRate = 0f;
        justGuardSpRecoverRate = 0f;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // The puppet effect is destroyed only while the EffectManager singleton is still valid,
        // and the field is then cleared.
        if (Singleton<EffectManager>.IsValid() && puppetEffectCtrl != null)
        {
            Singleton<EffectManager>.I.Destroy(puppetEffectCtrl, true);
            puppetEffectCtrl = null;
        }

        // These helpers release the shield, charge, just-guard and catch-guard effects in turn.
        DeleteShieldEffect();
        DeleteChargeEffect();
        DeleteJustGurdEffect();
        DeleteChatchGuardEffect();

        if (spReceiveEf != null)
        {
            Singleton<EffectManager>.I.Destroy(spReceiveEf, true);
        }
    }
	
	public System.Action OnStart;

    public SkinnedMeshRenderer headRenderer;
    public SkinnedMeshRenderer bodyRenderer;

    EffectController counterEffect = null;
    private EffectController spReceiveEf;
    /// <summary>
    /// Nullable, so it can hold "not yet known" as a third state apart from true and false.
    /// </summary>
    private bool? _isHealer;

    /// <summary>
    /// State for taps during a skill: whether taps are accepted, counts against a maximum, and a
    /// time limit with its running timer.
    /// </summary>
    private bool IsTouchableOnSkill = false;
    private int tapNumOnSkill = 0;
    private int maxTapNumOnSkill = 0;
    private float touchableLimitTime = 0f;
    private float touchableTimer = 0f;

    /// <summary>
    /// Per-tap indexes and invalid-time limits, kept in two parallel lists.
    /// </summary>
    private List<int> tapIndexes = new List<int>();
    private List<float> tapInvalidLimitTimeList = new List<float>();
}
