/*
 * Computes the outcome of one hit and carries it as a data object: physical damage, element
 * damage, critical and efficacy flags, and the hit effect and sound. The main Setup fills the
 * object from an attack, the attacker, the defence and optional hit data. It goes through a fixed
 * order: a critical roll and the PvP weapon matchup, then skill or normal attack stats, then
 * efficacy, hit effect, physical damage and element damage. Each step reads flags and fields that
 * the steps before it stored on the instance. The second Setup copies finished values straight in.
 * PlayHitEffect and DrawDamageText then show the stored result as effects, sound and floating
 * damage fonts.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the result of one hit. The main Setup leaves its damage, efficacy and effect values in the
/// properties, and PlayHitEffect reads them later to show the hit.
/// </summary>
public class DamageData {
    /// <summary>
    /// Efficacy runs from strongest to weakest. SetupHitEfficacy picks it from the defender's block
    /// value for the attack's weapon attribute, and SetupHitEffect maps each value to an effect id
    /// and a sound.
    /// </summary>
    public enum Efficacy {
        Excellent,
        Great,
        Normal,
        Bad
    }


    /// <summary>
    /// Physical damage after all multipliers. It can still be scaled afterwards by
    /// ApplyDivergenceDamage or ApplySimultaneousAtkDamage.
    /// </summary>
    public int DamageValue {
        get;
        set;
    }
    /// <summary>
    /// Element of the hit. It stays None unless the hit data and the attacker supply one, and it
    /// picks both the defender's element block and the colour of the element damage text.
    /// </summary>
    public Refer.ElementType Element { get; private set; }
    /// <summary>
    /// Element damage, which is ElementAttack times the defender's element correction. Because the
    /// correction can drop to -1, this value can be negative, and only positive values are drawn as
    /// text.
    /// </summary>
    public int ElementDamageValue {
        get;
        set;
    }
    public int ShieldDamageValue {
        get;
        set;
    }

    public Vector3 AttackerPosition {
        get;
        set;
    }
    public StageObject Attacker {
        get;
        set;
    }
    /// <summary>
    /// Set from the defence's DefenseValue in the main Setup, or copied in by the second Setup.
    /// </summary>
    public XorInt DefenceValue {
        get;
        set;
    }

    /// <summary>
    /// Defaults to -1. It is passed into the action skill and just dodge checks, and it selects the
    /// category buff rates.
    /// </summary>
    public int SkillId {
        get;
        set;
    }

    /// <summary>
    /// Stays -1 unless the hit carries a drain effect and the attacking player's shadow clone stand
    /// status supplies an action skill id.
    /// </summary>
    public int DrainSkillId {
        get;
        set;
    }

    public string HitObjName {
        get;
        set;
    }
    /// <summary>
    /// Decided by SetupHitEfficacy and then SetupHitEfficacyWithSkill. PlayHitEffect sets it to
    /// Excellent again when a critical font is shown.
    /// </summary>
    public DamageData.Efficacy HitEfficacy {
        get;
        private set;
    }
    /// <summary>
    /// Effect id that PlayHitEffect creates on the defender. SetupHitEffect sets it from the
    /// efficacy and the critical state.
    /// </summary>
    public int HitEffect {
        get;
        set;
    }
    /// <summary>
    /// Copied from the hit data's orderId. It stays 0 when no hit data is given.
    /// </summary>
    public int HitId {
        get;
        private set;
    }
    /// <summary>
    /// Sound picked by SetupHitEffect from the weapon attribute and the efficacy. PlayHitEffect may
    /// replace it with a shield, shield break or guard sound before playing it.
    /// </summary>
    public SoundManager.SE HitSE {
        get;
        set;
    }
    /// <summary>
    /// Rolled once in Setup, only against Character defenders and only for hits that are not slip
    /// damage. A destruct effect clears it afterwards.
    /// </summary>
    public bool IsCritical {
        get;
        private set;
    }
    public bool IsGuard {
        get;
        set;
    }
    public bool IsShield {
        get;
        set;
    }
    public bool IsJustGurd {
        get;
        set;
    }
    public bool IsShieldBreak {
        get;
        set;
    }
    public int ShieldValue {
        get;
        set;
    }
    public bool IsProjectileWeapon {
        get;
        private set;
    }
    public bool IsBow {
        get;
        private set;
    }
    public bool IsBackAttack {
        get;
        private set;
    }
    public bool IsSlipDamage {
        get;
        private set;
    }
    public bool IsDestruct {
        get;
        set;
    }
    public bool IsInstantDeath {
        get;
        set;
    }
    public bool IsForcedCutSpAdd {
        get;
        set;
    }
    public bool IsCounterDamage {
        get;
        set;
    }
    public bool IsBarrier {
        get;
        set;
    }

    public bool IsIgnoreDamage {
        get;
        set;
    }

    public bool IsLongRange {
        get;
        set;
    }

    /// <summary>
    /// Colour type handed to every damage font that DrawDamageText creates.
    /// </summary>
    public DamageFont.ColorType FontColorType {
        get;
        set;
    }
    /// <summary>
    /// Not set by the main Setup. It is filled only through the constructor default, the second
    /// Setup or its public setter.
    /// </summary>
    public int HitNum {
        get;
        set;
    }
    /// <summary>
    /// Distance between the attacker and defender positions. It is 0 when either one is missing or
    /// distance use is turned off in Setup.
    /// </summary>
    public float Distance {
        get;
        set;
    }
    /// <summary>
    /// Weapon attribute of the hit. The hit data's own attribute wins, and the equipped weapon's
    /// attribute is used when that one is None. It chooses the defender block used for efficacy,
    /// damage correction and the hit sound.
    /// </summary>
    public Refer.WeaponAttribute AttackerWeaponAttribute {
        get;
        private set;
    }
    /// <summary>
    /// Group id from the attacking player's race killer status. It stays 0 when the attacker has no
    /// such status.
    /// </summary>
    public int RaceKillerGroupId {
        get;
        set;
    }

    /// <summary>
    /// Element attack power worked out in Setup from the hit data, the player's buffs and the
    /// leader skill. CalculateElementDamage turns it into ElementDamageValue.
    /// </summary>
    private int ElementAttack { get; set; }
    /// <summary>
    /// Defender block values copied from the defence in Setup. GetGuardValue,
    /// GetWeaponAttributeCorrection and GetDefenseElementAttributeCorrection read them, so those
    /// calls are only valid after Setup has run.
    /// </summary>
    private WeaponAttributeBlock defenderWeaponAttributeBlock;
    private AttributeBlock defenderAttributeBlock;
    /// <summary>
    /// Per-element invalid flags from the defence. A set flag makes that element's correction 0 and
    /// so cancels the element damage.
    /// </summary>
    private ElementInvalid elementInvalid;
    /// <summary>
    /// Effect id created by PlayHitEffect when IsShieldBreak is set. It is a public field, so it
    /// can be changed per instance.
    /// </summary>
    public int shieldBreakEffectId = 1309;

    /// <summary>
    /// Divisors for the three defence bands in CalcBaseDamage. Each band uses a larger divisor, so
    /// every extra defence point beyond a threshold reduces damage less.
    /// </summary>
    private const float lowDefenceCoeff = 2.0f;
    private const float midDefenceCoeff = 3.5f;
    private const float highDefenceCoeff = 5.0f;
    /// <summary>
    /// Band limits for CalcBaseDamage. Defence below th1 uses the low divisor, th1 up to th2 uses
    /// the middle one, and anything above th2 uses the high one.
    /// </summary>
    private const float th1 = 130;
    private const float th2 = 200;

    //PvP属性相性倍率
    private float OppositeRate = 1.0f;   //PvP用属性系数
    private int OppositeType = 0;        //PvP属性相性的表示(1 有利 2 不利)
    /// <summary>
    /// Weapon type indices of the two PvP fighters, each clamped to the range 0 to jobNum. They
    /// index the row and column of PvpOppositeManager.VecAttack.
    /// </summary>
    public int PvpAttackerWeaponType = 0;
    public int PvpDefencerWeaponType = 0;


    /// <summary>
    /// SkillId and DrainSkillId start at -1, the same value Setup writes when no drain skill
    /// applies. Efficacy starts at Normal and the font colour starts at ToEnemy.
    /// </summary>
    public DamageData() {
        DamageValue = 0;
        AttackerPosition = Vector3.zero;
        Attacker = null;
        SkillId = -1;

        DrainSkillId = -1;

        HitObjName = string.Empty;
        HitEfficacy = Efficacy.Normal;

        HitId = 0;
        IsCritical = false;
        IsGuard = false;
        IsShield = false;
        IsJustGurd = false;
        IsShieldBreak = false;
        IsProjectileWeapon = false;
        IsBow = false;
        IsBackAttack = false;
        IsDestruct = false;
        IsInstantDeath = false;
        IsCounterDamage = false;
        IsForcedCutSpAdd = false;
        IsBarrier = false;
        IsIgnoreDamage = false;
        IsLongRange = false;
        Element = Refer.ElementType.None;
        ElementAttack = 0;
        FontColorType = DamageFont.ColorType.ToEnemy;
        HitNum = 0;
        Distance = 0.0f;
        ShieldValue = 0;
        RaceKillerGroupId = 0;
    }
    /// <summary>
    /// Turns defence into an effective value through three bands and returns half of attack minus
    /// that value, never less than 1. For defence 250: 130/2 = 65, plus 70/3.5 = 20, plus the
    /// remaining 50/5 = 10, which gives 95. With attack 300 the result is (300 - 95)/2 = 102.5.
    /// </summary>
    private float CalcBaseDamage(float attackerBaseAttack, float defenderBaseDefense) {
        //防御力上昇による軽減補正適応後の防御力
        float FinalDefnece = 0.0f;

        // Below th1, for example defence 100, the result is simply 100/2 = 50. The else branch
        // adds the full low band and then works only on the defence left over.
        if (defenderBaseDefense < th1 ) {
            FinalDefnece = defenderBaseDefense / lowDefenceCoeff;
        } else {
            FinalDefnece += th1 / lowDefenceCoeff ;

            defenderBaseDefense -= th1;

            if ( defenderBaseDefense < (th2 - th1) ) {
                FinalDefnece += defenderBaseDefense / midDefenceCoeff;
            } else {
                FinalDefnece += (th2 - th1) / midDefenceCoeff;
                defenderBaseDefense -= (th2 - th1);
                FinalDefnece += defenderBaseDefense / highDefenceCoeff;
            }
        }

        // A critical halves the effective defence after the bands. In the example, 95 becomes
        // 47.5, so the base damage rises to (300 - 47.5)/2 = 126.25.
        if(IsCritical ) {
            FinalDefnece = FinalDefnece / 2 ;//クリティカル倍率
        }

        //基礎ダメージ＝（攻撃側基礎攻撃力－防御側基礎防御力）／２
        float baseDamage = (attackerBaseAttack - FinalDefnece) / 2;
        // In PvP the weapon matchup rate from Setup scales the base damage before the minimum of 1
        // is applied. OppositeRate keeps its initial 1.0 when Setup never looked up a matchup.
        if (Singleton<PvpManager>.IsValid()) {
            baseDamage *= OppositeRate;
        }

        // The floor of 1 keeps a heavily defended target from taking zero or negative base damage.
        float FinalAttack = Mathf.Max(1.0f, baseDamage);

        return FinalAttack;
    }

    /// <summary>
    /// Chooses how the hit value becomes a probability, forces it to 1 for back attacks, and then
    /// rolls once against it.
    /// </summary>
    private bool CheckCriticalOccur(int hitValue, bool isBackAttack) {
        float criticalRate = 0.0f;
        // Under the new hit rules the rate comes from the banded thresholds. Otherwise hit value
        // is read in thousandths, so 250 gives a 0.25 chance.
        if (Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification) {
            criticalRate = CalculateCriticalOccurrenceRate(hitValue);
        } else {
            criticalRate = (float)hitValue / 1000.0f;
        }

        if (isBackAttack) {
            //バックアタック時はクリティカル発生率を100%にする
            criticalRate = 1.0f;
        }

        // A guarded or barrier-blocked hit can never be critical, even a back attack whose rate is
        // 1.
        return (!IsGuard && !IsBarrier && (Random.Range(0f, 1f) <= criticalRate));
    }

    /// <summary>
    /// クリティカルの発生率を取得
    /// </summary>
    private float CalculateCriticalOccurrenceRate(int hitValue) {
        // Uses the shared critical thresholds with the occurrence coefficients, and clamps the
        // result to the occurrence range from the player info.
        return CalculateAccumuratedRate(hitValue,
            Singleton<GlobalDataManager>.I.m_Player.info.criticalHitThresholds,
            Singleton<GlobalDataManager>.I.m_Player.info.criticalOccurrenceCoefficients,
            Singleton<GlobalDataManager>.I.m_Player.info.criticalOccurrenceRange
        );
    }

    /// <summary>
    /// クリティカルのダメージアップ率を取得
    /// </summary>
    /// <param name="hitValue"></param>
    /// <returns></returns>
    private float CalculateCriticalDamageUpRate(int hitValue) {
        // Uses the same thresholds as the occurrence rate but with the damage coefficients and the
        // damage-up range. Setup adds the result to the critical damage rate only on the new hit
        // rules.
        return CalculateAccumuratedRate(hitValue,
            Singleton<GlobalDataManager>.I.m_Player.info.criticalHitThresholds,
            Singleton<GlobalDataManager>.I.m_Player.info.criticalDamageCoefficients,
            Singleton<GlobalDataManager>.I.m_Player.info.criticalDamageUpRange
        );
    }

    /// <summary>
    /// 区切られた条件に応じて累計的に計算する。(例えば、クリティカル発生率やクリティカルダメージアップなど)
    /// rangeで最大上昇率と最小上昇率を設定する
    /// </summary>
    /// <returns>The culmination rate.</returns>
    /// <param name="hitValue">Hit value.</param>
    /// <param name="thresholds">Hit thresholds.</param>
    /// <param name="coefficients">Accrual coefficients.</param>
    /// <param name="range">Final accrual range for clamp.</param>
    private float CalculateAccumuratedRate(int hitValue, List<int> thresholds, List<float> coefficients, UserInfoModel.CriticalRange range) {
        //述語：パラメータで計算する率
        float ansRate = 0.0f;
        //述語：前段階の率
        float previousRate = 0.0f;
        // tmpHitValue keeps the original hit value for the threshold checks, while hitValue is
        // reduced by each band that is used up. Take thresholds 100 and 200, coefficients 1 and
        // 0.5, and hit value 150. Band one adds 100 × 0.001 = 0.1, and the remaining 50 × 0.0005 =
        // 0.025 gives 0.125 before the clamp.
        int tmpHitValue = hitValue;

        for (int ii = 0; ii < thresholds.Count; ++ii) {
            int targetHitValueThreshold = thresholds[ii];
            // Coefficients are read in thousandths. The coefficients list must have at least as
            // many entries as thresholds, because both are read with the same index.
            previousRate = coefficients[ii] * 0.001f;

            // When the original value is under this threshold, the value left over is charged at
            // this band's rate and the loop stops.
            if (tmpHitValue < targetHitValueThreshold) {
                ansRate += hitValue * previousRate;
                break;
            }

            // Band widths are the differences between neighbouring thresholds, so the thresholds
            // are treated as cumulative and in rising order.
            if (ii > 0) {
                targetHitValueThreshold -= thresholds[ii - 1];
            }
            ansRate += targetHitValueThreshold * previousRate;
            hitValue -= targetHitValueThreshold;
        }

        // With an empty threshold list, or a hit value past the last threshold, only the fully
        // used bands count. The sum is then clamped to the configured minimum and maximum.
        return Mathf.Clamp(ansRate, range.min, range.max);
    }

    /// <summary>
    /// 命中値による追加属性
    /// </summary>
    private void SetupHitEfficacyWithSkill() {
        // Runs the normal efficacy choice first. A penetrating attacker whose penetration also
        // covers weapon resistance then lifts a Bad result up to Normal.
        SetupHitEfficacy();

        //風化攻撃時は属性 Normal = 有効属性
        if (Attacker != null) {
            if (Attacker.IsPenetrate(IsCritical)) {
                if (Attacker.IsPenetrateWeaponRegist(IsCritical)) {
                    if (HitEfficacy == Efficacy.Bad) {
                        HitEfficacy = Efficacy.Normal;
                    }
                }
            }
        }
    }

    /// <summary>
    /// 命中値による追加属性
    /// </summary>
    private void SetupHitEfficacy() {
        //クリティカルは属性 Excellent = すごく効く
        if (IsCritical) {
            // Every path below assigns HitEfficacy again: a PvP advantage or disadvantage returns
            // early, and otherwise the block chain always picks a value.
            HitEfficacy = Efficacy.Excellent; //すごく効く
        }

        //PVP属性相性による属性設定
        if (Singleton<PvpManager>.IsValid()) {
            // OppositeType 1 or 2 comes from Setup's matchup lookup. In both cases the block value
            // is not consulted.
            switch (OppositeType) {
                case 1: // 有利
                    HitEfficacy = Efficacy.Excellent;
                    return;   //有利・不利時は命中値変換を行わない
                case 2: // 不利
                    HitEfficacy = Efficacy.Bad;
                    return;  //有利・不利時は命中値変換を行わない
            }
        }

        //命中値による追加属性
        int weaponAttributBlock = GetGuardValue(AttackerWeaponAttribute);
        // Examples: a block of -60 gives Excellent, -10 gives Great, 0 or a None attribute (block
        // 0) gives Normal, and 21 or more gives Bad.
        if (weaponAttributBlock <= -50) {
            HitEfficacy = Efficacy.Excellent; //すごく効く
        } else if (weaponAttributBlock <= -10) {
            HitEfficacy = Efficacy.Great; //大変効いた
        } else if (weaponAttributBlock <= 20) {
            HitEfficacy = Efficacy.Normal; //効いた
        } else {
            HitEfficacy = Efficacy.Bad; //効いていない
        }
    }

    /// <summary>
    ///ダメージをセットアップします
    /// </summary>
    /// <param name='attack'>
    /// Attack.
    /// </param>
    /// <param name='defense'>
    /// Defense.
    /// </param>
    private int CalculateDamage(
        AttackCollision.Attack attack, StageObject.Defence defense,
        Refer.ValueType? damageValueType, int? damageValue, float damageUpRate, float criticalDamageUpRate) {
        // Returns 0 for guard, barrier or ignored damage. Otherwise it works out a value from the
        // value type, and for most types it then adds the damage-up and critical-up rates.
        int value = 0;

        //ガード防御の場合ダメージは発生しない
        if (IsGuard || IsBarrier || IsIgnoreDamage) {
            return value;
        }

        // Both the type and the value come from hit data. Without hit data, the raw attack value
        // is taken and only the up rates are applied.
        if (damageValueType != null && damageValue != null) {
            //乱数設定
            float randomValue = Random.Range(0.95f, 1.05f);
            // A penetrating attacker turns every value type, including fixed and HP-percentage
            // ones, into the defence-ignoring calculation.
            if (Attacker != null) {
                if (Attacker.IsPenetrate(IsCritical)) {
                    damageValueType = Refer.ValueType.DeffenseIgnore;
                }
            }

            //ダメージ判定
            if (damageValueType == Refer.ValueType.Rate || damageValueType == Refer.ValueType.Rate10) {
                //割合ダメージ
                float baseDamage = CalcBaseDamage(attack.AttackValue, defense.DefenseValue);
                // Example for Rate: a base of 100 against a slash block of 20 gives a correction
                // of -0.2, so 100 × 0.8 × a random 0.95–1.05. Then damageValue 150 scales that 80
                // to 120. Rate10 is handled exactly like Rate.
                value = (int)((baseDamage * (1.0f + GetWeaponAttributeCorrection())) * randomValue);

                // damageValue is a percentage of the corrected damage. Values of 0 or below, and
                // rounding that truncates to zero, are lifted to 1 just below.
                value = (int)(value * (damageValue.Value / 100.0f));

                if (value <= 0) {
                    value = 1;
                }
            } else if (damageValueType == Refer.ValueType.Direct) {
                //攻撃力は固定値
                value = damageValue.Value;
            } else if (damageValueType == Refer.ValueType.DeffenseIgnore) {
                //防御力無視
                float baseDamage = CalcBaseDamage(attack.AttackValue, 0);
                //風化属性時の攻撃補正値はDefに対して減算される、士気高揚時の攻撃補正値は防御を無視する
                if (Attacker != null) {
                    // Under weapon-resistance penetration a negative correction is clamped to 0.
                    // The defender's resistance then cannot lower damage, while a weakness
                    // (positive correction) still raises it.
                    if (Attacker.IsPenetrateWeaponRegist(IsCritical)) {
                        float tmpAttributeValue = GetWeaponAttributeCorrection();
                        tmpAttributeValue = Mathf.Max(tmpAttributeValue, 0.0f);
                        value = (int)((baseDamage * (1.0f + tmpAttributeValue)) * randomValue);
                    } else {
                        value = (int)((baseDamage * (1.0f + GetWeaponAttributeCorrection())) * randomValue);
                    }
                } else {
                    value = (int)((baseDamage * (1.0f + GetWeaponAttributeCorrection())) * randomValue);
                }
                value = (int)(value * (damageValue.Value / 100.0f));

                if (value <= 0) {
                    value = 1;
                }
            } else if (damageValueType == Refer.ValueType.MaxHpRateFix) {
                //最大体力割合固定
                if (defense.defencer != null) {
                    // Rounded up against max HP: MaxHp 1000 at 5 gives 50. With no defender the
                    // value falls through to the minimum of 1.
                    value = Mathf.CeilToInt(defense.defencer.MaxHp * (damageValue.Value / 100.0f));
                }
                if (value <= 0) {
                    value = 1;
                }

                //味方判定だったら固定でも回復させない
                if (defense.defencer != null && attack.TeamId == defense.defencer.TeamID) {
                    // Against a target on the same team, the fixed percentage is returned before
                    // any up rates are added.
                    return value;
                }
            } else if (damageValueType == Refer.ValueType.NowHpRateFix) {
                //現在の体力割合固定
                if (defense.defencer != null) {
                    // Same as the max HP case, but based on the defender's current Hp. The result
                    // therefore shrinks as the target is worn down, and it is still at least 1.
                    value = Mathf.CeilToInt(defense.defencer.Hp * (damageValue.Value / 100.0f));
                }

                if (value <= 0) {
                    value = 1;
                }

                //味方判定だったら固定でも回復させない
                if (defense.defencer != null && attack.TeamId == defense.defencer.TeamID) {
                    return value;
                }
            }
        } else {
            // With no hit data, damage is the attack value itself and the defence is not
            // subtracted.
            value = attack.AttackValue;
        }

        // The rates add to each other and each step truncates. For 120 with rates 0.1 + 0 + 0.2,
        // 36 is added to give 156. A critical rate of 0.5 then adds 78 to give 234.
        value += (int)(value * (attack.DamageUpRate + attack.GetActionUpRate() + damageUpRate));
        value += (int)(value * criticalDamageUpRate);

        return value;
    }

    /// <summary>
    ///属性ダメージをセットアップします
    /// </summary>
    /// <param name='attack'>
    /// Attack.
    /// </param>
    /// <param name='defense'>
    /// Defense.
    /// </param>
    private int CalculateElementDamage(AttackCollision.Attack attack, StageObject.Defence defense) {

        // Only IgnoreDamage cancels element damage here. Guard and barrier do not zero it in this
        // method.
        if (IsIgnoreDamage) {
            return 0;
        }

        // Example: ElementAttack 200 against a fire block of 30 gives 200 × 0.7 = 140. A block of
        // 250 would clamp the correction to -1 and give -200.
        return Util.Ftoi(ElementAttack * GetDefenseElementAttributeCorrection(Element));
    }

    /// <summary>
    ///ダメージをセットアップします
    /// </summary>
    /// <param name='attack'>
    /// アタック情報.
    /// </param>
    /// <param name='attacker'>
    /// アタッカーステージオブジェクト.
    /// </param>
    /// <param name='defence'>
    /// ディフェンス情報.
    /// </param>
    /// <param name='hitData'>
    /// ヒットデータ.
    /// </param>
    /// <param name='fontColorType'>
    /// 表示フォント色種別.
    /// </param>
    public void Setup(AttackCollision.Attack attack, StageObject attacker, int skillId, StageObject.Defence defence, AttackTable.HitData hitData,
        bool isBackAttack = false, bool isSlipDamage = false, bool isForcedCutSpAdd = false,
        DamageFont.ColorType fontColorType = DamageFont.ColorType.ToEnemy, bool isDistanceAttenator = true) {

        // The defender block values and element invalid flags are cached first, because the
        // efficacy, damage and element steps later in this method read them.
        Attacker = attacker;
        DefenceValue = (XorInt)defence.DefenseValue;
        SkillId = skillId;
        defenderWeaponAttributeBlock = defence.WeaponAttributeBlock;
        defenderAttributeBlock = defence.AttributeBlock;
        elementInvalid = defence.ElementInvalid;
        FontColorType = fontColorType;

        IsBackAttack = isBackAttack;
        IsSlipDamage = isSlipDamage;
        IsForcedCutSpAdd = isForcedCutSpAdd;
        IsProjectileWeapon = attack.IsFlying;
        IsIgnoreDamage = attack.IsIgnoreDamage;

        // Distance is measured only when both objects exist and distance use is turned on.
        // Otherwise it is 0.
        if (attacker != null && defence.defencer != null && isDistanceAttenator != false) {
            Distance = Vector3.Distance(attacker.myTransform.position, defence.defencer.myTransform.position);
        } else {
            Distance = 0.0f;
        }

        //スリップダメージページは攻撃倍率、防御倍率は存在しないので攻撃力をそのまま反映する為クリティカルは100％発生しない
        if (defence.defencer != null && defence.defencer is Character && !IsSlipDamage) {
            // The critical roll and the PvP matchup happen before the hit data is read, so
            // IsCritical is already set when the critical damage-up rate is checked below.
            IsCritical = CheckCriticalOccur(attack.HitValue, isBackAttack);
            if (Singleton<PvpManager>.IsValid() && Attacker != null) {
                // Both weapon types are clamped into the matchup table. A table rate above 1 marks
                // an advantage (1), and a rate below 1 marks a disadvantage (2).
                PvpAttackerWeaponType = (int)(Attacker as Character).EquipWeapon.type;
                PvpAttackerWeaponType = Mathf.Clamp(PvpAttackerWeaponType, 0, Singleton<GlobalDataManager>.I.m_Player.status.jobNum);
                PvpDefencerWeaponType = (int)(defence.defencer as Character).EquipWeapon.type;
                PvpDefencerWeaponType = Mathf.Clamp(PvpDefencerWeaponType, 0, Singleton<GlobalDataManager>.I.m_Player.status.jobNum);
                // At exactly 1.0, OppositeType is left at whatever value it already had.
                OppositeRate = PvpOppositeManager.VecAttack[PvpAttackerWeaponType, PvpDefencerWeaponType];
                if (OppositeRate > 1.0f) {
                    OppositeType = 1;
                } else if (OppositeRate < 1.0f) {
                    OppositeType = 2;
                }
            }
        }

        // ######################## ダメージ関連のステータス取得 ######################## //
        Refer.ValueType? damageValueType = null;
        int? damageValue = null;

        float actionSkillDamageUpRate = 0.0f;
        float criticalDamageUpRate = 0.0f;

        // Without hit data no type or value is set, so CalculateDamage falls back to the raw
        // attack value and efficacy uses a None attribute.
        if (hitData != null) {
            HitId = hitData.orderId;

            IsLongRange = hitData.IsLongRange;
            // A destruct hit clears any critical that was already rolled. The hit effect, the
            // halved defence and the critical damage-up rate then all treat it as a normal hit.
            IsDestruct = (hitData.effect == (int)Refer.Status.Destruct); //一定確率で即死させる
            if (IsDestruct) {
                IsCritical = false;
            }

            DrainSkillId = -1;
            // DrainSkillId is reset first and set again only for the four drain effects.
            if (hitData.effect == (int)Refer.Status.Drain
                 || hitData.effect == (int)Refer.Status.DrainL
                 || hitData.effect == (int)Refer.Status.DrainI
                 || hitData.effect == (int)Refer.Status.DrainLI) {
                // For a player hit that is not an action skill, the shadow clone stand status
                // supplies its action skill id as the drain skill.
                var player = Attacker as Player;
                if (player != null && !player.IsActionSkill(skillId)) {
                    var statusShadowCloneStand = player.GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
                    if (statusShadowCloneStand != null) {
                        DrainSkillId = statusShadowCloneStand.GetActionSkillId();
                    }
                }
            }

            // Characters with a weapon go through the skill or normal path. Characters without a
            // weapon take element and value straight from the hit data, and non-characters take
            // only the value.
            Character character = attacker as Character;
            if (character != null) {
                if (character.EquipWeapon != null) {
                    //PLAYER or CLONE
                    Player attackerPlayer = character as Player;
                    // Action skills add buff rates only when CanAddBuffRate allows it. Otherwise
                    // the raw element attack and hit value are used.
                    if (character.IsActionSkill(skillId)) {
                        AttackerWeaponAttribute = GetActionWeaponAttribute(hitData.attribute, character.EquipWeapon.WeaponAttribute);
                        Element = attackerPlayer.GetElement(hitData, true);
                        int tmpTargetElementAttack = attackerPlayer.GetElementAttack(hitData, true);
                        //設定によって変化
                        if (CanAddBuffRate(attacker: attacker, hitData: hitData, defence: defence)) {
                            //属性攻撃力
                            float valueRate = attackerPlayer.ActionSkillBuffRate + attackerPlayer.GetActionSkillCategoryElementAtkBuffRate(SkillId);
                            // Example: an element attack of 100 with a combined rate of 0.2
                            // becomes 120. The leader skill and player modifiers then adjust it,
                            // and the action-up rate adds a share of the result.
                            ElementAttack = tmpTargetElementAttack + Util.Ftoi(tmpTargetElementAttack * valueRate);
                            ElementAttack = CalcElemetAttackForActionSkill(elementAttack: ElementAttack, element: (int)Element, attackerPlayer: attackerPlayer);
                            float tmpElementAttack = ElementAttack * attack.GetActionUpRate();
                            ElementAttack = Util.Ftoi(ElementAttack + tmpElementAttack);
                            //攻撃力
                            valueRate = attackerPlayer.ActionSkillBuffRate + attackerPlayer.GetActionSkillCategoryAtkBuffRate(SkillId) + attack.SkillDamageUpRate;
                            // The skill's damage percentage grows by the same kind of rate. For
                            // example, 150 with a rate of 0.3 becomes 195.
                            damageValue = hitData.value + Util.Ftoi(hitData.value * valueRate);
                            //与ダメ
                            actionSkillDamageUpRate = attackerPlayer.ActionSkillDamageRate;
                        } else {
                            //属性攻撃力
                            ElementAttack = tmpTargetElementAttack;
                            //攻撃力
                            damageValue = hitData.value;
                        }
                    } else {
                        //属性（＋攻撃力）属性防御計算 武器の属性を使用
                        //通常攻撃
                        AttackerWeaponAttribute = GetActionWeaponAttribute(hitData.attribute, character.EquipWeapon.WeaponAttribute);
                        // The normal attack path asks for the hit data's element only when the hit
                        // data sets one.
                        Element = attackerPlayer.GetElement(hitData, hitData.elem == (int)Refer.ElementType.None ? false : true);
                        int tmpTargetElementAttack = attackerPlayer.GetElementAttack(hitData, hitData.elem == (int)Refer.ElementType.None ? false : true);
                        // Normal attacks use the normal-attack variants of the element modifiers,
                        // and the player's attack damage-up rate goes into the damage-up rate.
                        ElementAttack = CalcElementAttackForNormal(elementAttack: tmpTargetElementAttack, element: (int)Element, attackerPlayer : attackerPlayer);
                        damageValue = hitData.value;
                        actionSkillDamageUpRate += attackerPlayer.AttackDamageUpRate;

                        // A just dodge counter adds the counter attack buff rate and the player's
                        // counter damage-up rate.
                        if (attackerPlayer.IsJustDodgeAttack(skillId)) {
                            actionSkillDamageUpRate += character.GetStatusUpRate(Refer.Status.CounterAttackBuff) + attackerPlayer.CounterAttackDamageUpRate;
                        }
                    }

                    // IsBow follows the equipped weapon type, not the hit data.
                    if (character.EquipWeapon.type == Refer.WeaponType.Bow) {
                        IsBow = true;
                    }
                    // A back attack adds a fixed amount to the percentage value and also adds its
                    // own damage-up rate.
                    if (IsBackAttack) {
                        damageValue += (int)attackerPlayer.BackAttackDamageUpValue;
                        actionSkillDamageUpRate += attackerPlayer.BackAttackDamageUpRate;
                    }

                    // The critical damage-up only applies under the new hit rules and when the
                    // attacker is not an enemy. It is worked out from the same hit value as the
                    // roll.
                    if (IsCritical && Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification && !character.IsEnemy()) {
                        criticalDamageUpRate += CalculateCriticalDamageUpRate(attack.HitValue);
                    }
                } else {
                    // A character without a weapon uses the hit data's element and element attack
                    // unchanged.
                    Element = (Refer.ElementType)hitData.elem;
                    ElementAttack = hitData.elemAtk;
                    damageValue = hitData.value;
                }
                    
                Player player = attacker as Player;
                if (player != null) {
                    //即死持ち
                    if (player.HasInstantDeath) {
                        // A single roll against InstantDeathRate: a rate of 0.1 succeeds when the
                        // random value is below 0.1.
                        float ratio = UnityEngine.Random.Range(0.0f, 1.0f);
                        if (ratio < player.InstantDeathRate) {
                            IsInstantDeath = true;
                        }
                    }
                    //種族キラー
                    var raceKillerAdd = player.GetStatus(Refer.Status.RaceKillerAdd) as CharacterStatusRaceKillerAdd;
                    // Only a present race killer status overwrites the group id. Otherwise the
                    // previous value stays.
                    if (raceKillerAdd != null) {
                        RaceKillerGroupId = raceKillerAdd.GroupId;
                    }
                }
            } else {
                // A non-character attacker uses only the hit data's value. Element attack and
                // weapon attribute keep their earlier values.
                damageValue = hitData.value;
            }

            // The value type is always taken from the hit data whenever hit data exists, whatever
            // branch ran above.
            damageValueType = (Refer.ValueType)hitData.type;
        }

        // 攻撃の結果得られる属性を計算
        SetupHitEfficacyWithSkill();

        // This must run after the efficacy is final, because both the effect id and the sound are
        // picked from HitEfficacy and AttackerWeaponAttribute.
        SetupHitEffect();

        // CalculateDamage reads IsCritical, OppositeRate and AttackerWeaponAttribute, so it must
        // come after the steps above.
        DamageValue = CalculateDamage(attack: attack, defense : defence, damageValueType: damageValueType, damageValue: damageValue, damageUpRate: actionSkillDamageUpRate, criticalDamageUpRate: criticalDamageUpRate);

        if (Singleton<PvpManager>.IsValid()) {
            //huffy付きのヒットタイプ倍率
            if (hitData != null) {
                // In PvP the final damage is also scaled by the hit data's adjust factor and
                // rounded up. For example, 101 × 0.5 gives 51.
                DamageValue = Mathf.CeilToInt(DamageValue * hitData.adjust);
            }
        }

        // Element damage comes last because it needs Element, ElementAttack and the invalid flags
        // that were set above.
        ElementDamageValue = CalculateElementDamage(attack, defence);
    }
        
    /// <summary>
    /// Splits both damage values evenly by integer division. 101 split by 2 gives 50, and the
    /// remainder is dropped.
    /// </summary>
    public void ApplyDivergenceDamage(int divisionNum) {
        // A count below 1 leaves the damage unchanged and avoids dividing by zero.
        if( divisionNum < 1 ) {
            return;
        }

        DamageValue /= divisionNum;
        ElementDamageValue /= divisionNum;
    }

    /// <summary>
    /// Scales damage by the number of simultaneous attackers, capped at the hit data's num1, and by
    /// num0 as a percentage.
    /// </summary>
    public void ApplySimultaneousAtkDamage( int simNum, AttackTable.HitData hitData ) {
        if( simNum < 1 ) {
            return;
        }

        // Example: with 3 attackers, num1 2 and num0 60, simNum becomes 2. Damage 100 becomes 100
        // × 2 × 0.6 = 120.
        if( simNum >= hitData.num1 ) {
            simNum = hitData.num1;
        }

        // The hit data must not be null here, because its fields are read directly.
        float subRate = hitData.num0 * 0.01f;
        DamageValue = (int)((float)DamageValue * (float)simNum * subRate);
        ElementDamageValue = (int)((float)ElementDamageValue * (float)simNum * subRate);
    }

    /// <summary>
    /// A hit data attribute other than None overrides the equipped weapon's attribute.
    /// </summary>
    private Refer.WeaponAttribute GetActionWeaponAttribute(int attribute, Refer.WeaponAttribute attackerEquipWeaponAttribute) {
        Refer.WeaponAttribute tmpAttribute = Refer.WeaponAttribute.None;
        //0ならば武器の属性を使用
        if (attribute != (int)Refer.WeaponAttribute.None) {
            tmpAttribute = (Refer.WeaponAttribute)attribute;
        } else {
            tmpAttribute = attackerEquipWeaponAttribute;
        }
        return tmpAttribute;
    }

    /// <summary>
    ///ダメージをセットアップします
    /// </summary>
    /// <param name='damageValue'>
    /// Damage value.
    /// </param>
    /// <param name='defenceValue'>
    /// Defence value.
    /// </param>
    /// <param name='element'>
    /// Element.
    /// </param>
    /// <param name='elementDamageValue'>
    /// Element damage value.
    /// </param>
    /// <param name='attackerPosition'>
    /// Attacker position.
    /// </param>
    /// <param name='attacker'>
    /// Attacker.
    /// </param>
    /// <param name='hitObjName'>
    /// Hit object name.
    /// </param>
    /// <param name='hitEfficacy'>
    /// Hit efficacy.
    /// </param>
    /// <param name='hitEffect'>
    /// Hit effect.
    /// </param>
    /// <param name='hitId'>
    /// Hit identifier.
    /// </param>
    /// <param name='hitSE'>
    /// Hit se.
    /// </param>
    /// <param name='isCritical'>
    /// If set to <c>true</c> is critical.
    /// </param>
    /// <param name='isGuard'>
    /// If set to <c>true</c> is guard.
    /// </param>
    /// <param name='isBackAttack'>
    /// If set to <c>true</c> is back attack.
    /// </param>
    /// <param name='isSlipDamage'>
    /// If set to <c>true</c> is slip damage.
    /// </param>
    /// <param name='isCounterDamage'>
    /// If set to <c>true</c> is counter damage.
    /// </param>
    /// <param name='isDestruct'>
    /// If set to <c>true</c> is destruct.
    /// </param>
    /// <param name='isBarrier'>
    /// If set to <c>true</c> is barrier.
    /// </param>
    /// <param name='isIgnoreDamage'>
    /// If set to <c>true</c> is ignore damage.
    /// </param>
    /// <param name='fontColorType'>
    /// Font color type.
    /// </param>
    /// <param name='hitNum'>
    /// Hit number.
    /// </param>
    public void Setup(int damageValue, int defenceValue,
                      Refer.ElementType element, int elementDamageValue,
                      Vector3 attackerPosition, StageObject attacker, int skillId, int drainSkillId, string hitObjName,
                      DamageData.Efficacy hitEfficacy, int hitEffect, int hitId, SoundManager.SE hitSE, bool isCritical,
                      bool isGuard, bool isProjectileWeapon, bool isBow, bool isBackAttack, bool isSlipDamage, bool isDestruct,
                      bool isForcedCutSpAdd, bool isCounterDamage, int hitNum, bool isInstantDeath,
                      DamageFont.ColorType fontColorType, float distance,
                      bool isShield, bool isJustGurd, bool isShieldBreak, int shieldValue,
                      bool isBarrier, bool isIgnoreDamage, int raceKillerGroupId
                      ) {
        // Copies finished values without any calculation. AttackerWeaponAttribute, IsLongRange and
        // the cached defender blocks keep whatever they held before.
        DamageValue = damageValue;
        DefenceValue = (XorInt)defenceValue;
        Element = element;
        ElementDamageValue = elementDamageValue;

        AttackerPosition = attackerPosition;
        Attacker = attacker;
        SkillId = skillId;
        DrainSkillId = drainSkillId;

        HitObjName = hitObjName;
        HitEfficacy = hitEfficacy;
        HitEffect = hitEffect;
        HitId = hitId;
        HitSE = hitSE;
        IsCritical = isCritical;
        IsGuard = isGuard;
        IsProjectileWeapon = isProjectileWeapon;
        IsBow = isBow;
        IsBackAttack = isBackAttack;
        IsSlipDamage = isSlipDamage;
        IsDestruct = isDestruct;
        IsForcedCutSpAdd = isForcedCutSpAdd;
        IsCounterDamage = isCounterDamage;
        IsBarrier = isBarrier;
        IsIgnoreDamage = isIgnoreDamage;
        FontColorType = fontColorType;
        HitNum = hitNum;
        IsInstantDeath = isInstantDeath;
        Distance = distance;

        IsShield = isShield;
        IsJustGurd = isJustGurd;
        IsShieldBreak = isShieldBreak;
        ShieldValue = shieldValue;

        RaceKillerGroupId = raceKillerGroupId;
    }

    public static bool IsHit(int baseHit, int baseAgi) {
        return true;
    }

    /// <summary>
    /// Returns the defender's block for the given weapon attribute. None and any other value give
    /// 0, which SetupHitEfficacy treats as Normal.
    /// </summary>
    protected int GetGuardValue(Refer.WeaponAttribute weaponAttribute) {
        switch (weaponAttribute) {
            case Refer.WeaponAttribute.Slash:
                return defenderWeaponAttributeBlock.SlashBlock;
            case Refer.WeaponAttribute.Beat:
                return defenderWeaponAttributeBlock.BeatBlock;
            case Refer.WeaponAttribute.Stab:
                return defenderWeaponAttributeBlock.StabBlock;
            case Refer.WeaponAttribute.Magic:
                return defenderWeaponAttributeBlock.MagicBlock;
            default:
                break;
        }
        return 0;
    }

    /// <summary>
    /// Resets the sound to None first. Guarded and barrier hits keep the default effect and have no
    /// sound until PlayHitEffect sets a shield or guard sound.
    /// </summary>
    protected void SetupHitEffect() {
        HitEffect = 3; //default 効いた

        HitSE = SoundManager.SE.None;
        if (IsGuard || IsBarrier) {
            return;
        }

        // Effect ids follow the efficacy. Bad falls into the else branch.
        if (HitEfficacy == Efficacy.Excellent) {						//すごく効く
            HitEffect = 10;
        } else if (HitEfficacy == Efficacy.Great) {				//大変効いた
            HitEffect = 4;
        } else if (HitEfficacy == Efficacy.Normal) {			//効いた
            HitEffect = 3;
        } else {
            HitEffect = 9;
        }

        // For each weapon attribute, Excellent and Great play the large hit sound, Normal plays
        // the small one and Bad plays the ineffective sound. Any other attribute plays the generic
        // damage sound.
        switch (AttackerWeaponAttribute) {
            case Refer.WeaponAttribute.Slash:								//剣
                HitSE = SoundManager.SE.sword_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great) {						//すごく効く
                    HitSE = SoundManager.SE.sword_hit_large;
                } else if (HitEfficacy == Efficacy.Bad) {				//効いていない
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            case Refer.WeaponAttribute.Beat:								//打撃（サブから使用しない）
                HitSE = SoundManager.SE.hammer_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great) {						//すごく効く
                    HitSE = SoundManager.SE.hammer_hit_large;
                } else if (HitEfficacy == Efficacy.Bad) {				//効いていない
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            case Refer.WeaponAttribute.Stab: //槍
                HitSE = SoundManager.SE.lance_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great) {						//すごく効く
                    HitSE = SoundManager.SE.lance_hit_large;
                } else if (HitEfficacy == Efficacy.Bad) {				//効いていない
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            case Refer.WeaponAttribute.Magic:								//魔法
                HitSE = SoundManager.SE.magic_hit_small;
                if (HitEfficacy == Efficacy.Excellent || HitEfficacy == Efficacy.Great) {						//すごく効く
                    HitSE = SoundManager.SE.magic_hit_large;
                } else if (HitEfficacy == Efficacy.Bad) {				//効いていない
                    HitSE = SoundManager.SE.ineffective;
                }
                break;
            default:
                HitSE = SoundManager.SE.damage;//その他
                break;
        }

        //クリティカルヒット
        if (AttackerWeaponAttribute != Refer.WeaponAttribute.None) {
            // Under the new hit rules, a critical with a weapon attribute replaces the
            // efficacy-based effect id.
            if (IsCritical) {
                // HitEffect was already set from the efficacy above, so this override wins only in
                // this case.
                if (Singleton<GlobalDataManager>.I.m_Player.info.isNewHitSpecification) {
                    HitEffect = 241;
                }
            }
        }
    }

    /// <summary>
    /// 当たったエフェクトを再生
    /// </summary>
    public DamageFont PlayHitEffect(int value, int elementDamageValue, Vector3 fontStartPosition, Vector3 attackerPosition, StageObject parent, bool isDispFont = true) {
        // The hit effect is created only in Quality graphics mode. The shield break effect below
        // is created in every mode.
        if (Singleton<GlobalDataManager>.I.m_Config.graphicsMode == ConfigModel.Param.GraphicsModeType.Quality) {
            Singleton<EffectManager>.I.Create(HitEffect, parent.myTransform);
        }
        // Shield break takes priority over the shield and barrier sounds.
        if (IsShieldBreak) {
            Singleton<EffectManager>.I.Create(shieldBreakEffectId, parent.myTransform);
            HitSE = SoundManager.SE.shield_break;
        } else if (IsShield || IsBarrier) {
            HitSE = SoundManager.SE.shield;
        }
        // Guard swaps in the guard sound only when some sound is set. After SetupHitEffect a
        // guarded hit has None, so the guard sound needs a shield flag to have set one above.
        if (HitSE != SoundManager.SE.None) {
            if (IsGuard) {
                HitSE = SoundManager.SE.guard;
            }
            Singleton<SoundManager>.I.Play(HitSE, false, 0.0f);
        }
        // Barrier, ignored damage or a caller that turns fonts off returns after the effects and
        // sound, and no text is drawn.
        if (isDispFont == false || IsBarrier || IsIgnoreDamage) {
            return null;
        }
        DamageFont f = null;
        // The guard path shows only the guard label and returns null, because no damage number is
        // drawn for it.
        if (IsGuard) { // ガード！
            // Fonts are borrowed from the cached object pool. When both managers are valid, the
            // PvP parent is assigned last and wins.
            CachedObject c = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/GuardFont") as GameObject);
            GameObject guride = c.gameObject;
            if (Singleton<InGameManager>.IsValid()) {
                guride.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
            }
            if (Singleton<PvpManager>.IsValid()) {
                guride.transform.parent = Singleton<PvpManager>.I.uiPvpInGame.planelParent.transform;
            }
            // The defender's 3D position is projected to screen space and then into the 2D UI
            // camera. The z value puts the label at a fixed depth in front of the UI.
            Vector3 guridepos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.myTransform.position));
            guridepos.z = -0.05f;
            guride.transform.position = guridepos;
        } else {
            if (IsBarrier) {
                return null;
            }
            if (IsCritical) {
                CachedObject c = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/CriticalFont") as GameObject);
                GameObject critical = c.gameObject;
                if (Singleton<InGameManager>.IsValid()) {
                    critical.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
                }
                if (Singleton<PvpManager>.IsValid()) {
                    critical.transform.parent = Singleton<PvpManager>.I.uiPvpInGame.planelParent.transform;
                }
                // The critical label sits above the defender by its Height, using the same 3D to
                // 2D projection as the guard label.
                Vector3 criticalpos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(parent.myTransform.position + Vector3.up * parent.Height));
                criticalpos.z = -0.06f;
                critical.transform.position = criticalpos;

                // The damage number of a critical is always drawn with Excellent styling, whatever
                // efficacy was computed.
                HitEfficacy = Efficacy.Excellent; //すごく効く
            }
            
            // Returns the main damage font. The element font is placed from its width and is not
            // returned.
            f = DrawDamageText(false, value, fontStartPosition, attackerPosition, Vector3.zero, HitEfficacy);

            if (elementDamageValue > 0) {
                // Element damage appears to the right of the main number, offset by half its width
                // plus 1, and drawn at three quarters scale.
                DamageFont element = DrawDamageText(true, elementDamageValue, fontStartPosition, attackerPosition, new Vector3(f.GetWidth() * 0.5f + 1, 0, 0), Efficacy.Normal);
                element.transform.localScale = Vector3.one * 0.75f;
                // Only the five listed elements get a colour. Any other element keeps the font's
                // own colour.
                switch (Element) {
                    case Refer.ElementType.Fire:
                        element.SetColor(new Color(1.0f, 0.43137254901960786f, 0.2784313725490196f, 1.0f));
                        break;
                    case Refer.ElementType.Water:
                        element.SetColor(new Color(0.2f, 0.75f, 1.0f, 1.0f));
                        break;
                    case Refer.ElementType.Thunder:
                        element.SetColor(new Color(1.0f, 1.0f, 0.5f, 1.0f));
                        break;
                    case Refer.ElementType.Dark:
                        element.SetColor(Color_Dark);
                        break;
                    case Refer.ElementType.Light:
                        element.SetColor(Color_Light);
                        break;
                    default:
                        break;
                }
            }
        }

        return f;
    }

    /// <summary>
    /// Fixed text colours for dark and light element damage.
    /// </summary>
    private static readonly Color Color_Dark = new Color(0.60784316f, 0.50980392156862748f, 1.0f, 1.0f );
    private static readonly Color Color_Light = new Color(1.0f, 0.82352941176470584f, 0.54901960784313729f, 1.0f);

    /// <summary>
    /// ダメージフォント描画
    /// </summary>
    protected virtual DamageFont DrawDamageText(bool isPlus, int damage_value, Vector3 fontStartPosition, Vector3 attacker_pos, Vector3 offset2D, DamageData.Efficacy damageEfficacy) {
        // Each call borrows a new pooled font and gives it a parent, a clamped position and its
        // value.
        CachedObject c = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/DamageFont") as GameObject);
        DamageFont f = c.GetComponent<DamageFont>();
        // 600 is the width used when neither manager is valid. Otherwise the active UI's panel
        // width is used, and PvP wins when both are valid.
        float panelWidth = 600;
        if (Singleton<InGameManager>.IsValid()) {
            panelWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
        }
        if (Singleton<PvpManager>.IsValid()) {
            panelWidth = Singleton<PvpManager>.I.uiPvpInGame.panelWidth;
        }
        f.panelWidth = panelWidth;
        if (Singleton<InGameManager>.IsValid()) {
            f.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
        }
        if (Singleton<PvpManager>.IsValid()) {
            f.transform.parent = Singleton<PvpManager>.I.uiPvpInGame.planelParent.transform;
        }

        // The x value is clamped so the whole font stays on the panel. With a width of 80, x = 10
        // becomes 40, and on a 600 panel x = 590 becomes 560.
        Vector3 startpos = Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(fontStartPosition);
        float fontHalfWidth = f.GetWidth() * 0.5f;
        if (startpos.x < fontHalfWidth) {
            startpos.x = fontHalfWidth;
        } else if (panelWidth - fontHalfWidth < startpos.x) {
            startpos.x = panelWidth - fontHalfWidth;
        }

        // The start point passed to Setup is taken before the offset, while the transform uses the
        // offset position. Element text can therefore start at the same point and be drawn off to
        // the side.
        Vector3 s2dpos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(startpos);
        s2dpos.z = -0.05f;

        startpos += offset2D; //オフセット追加
        startpos = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(startpos);
        startpos.z = 0.0f;

        f.transform.position = startpos;
        f.transform.localScale = Vector3.one;
        // The scale is reset because pooled objects can come back with a changed scale. The
        // element text path, for example, sets 0.75.
        f.Setup(isPlus, damage_value, s2dpos, attacker_pos, offset2D, damageEfficacy, FontColorType);

        return f;
    }

    //属性補正0～100
    //x/100=a x倍小数点で指定
    private float GetDefenseElementAttributeCorrection(Refer.ElementType type) {
        // Returns 1 minus block/100 for the hit's element. None, elements not listed and invalid
        // elements give 0.
        float correction = 0.0f;
        switch (type) {
            case Refer.ElementType.None:
                correction = 0f;
                break;
            case Refer.ElementType.Fire:
                if (elementInvalid.IsFireInvalid) {
                    correction = 0f;
                } else {
                    // A block of 30 gives 0.7, and a block of -50 gives 1.5, which raises element
                    // damage.
                    correction = 1f - (defenderAttributeBlock.FireBlock / 100f);
                }
                break;
            case Refer.ElementType.Water:
                if (elementInvalid.IsWaterInvalid) {
                    correction = 0f;
                } else {
                    correction = 1f - (defenderAttributeBlock.WaterBlock / 100f);
                }
                break;
            case Refer.ElementType.Thunder:
                if (elementInvalid.IsThunderInvalid) {
                    correction = 0f;
                } else {
                    correction = 1f - (defenderAttributeBlock.ThunderBlock / 100f);
                }
                break;
            case Refer.ElementType.Dark:
                if (elementInvalid.IsDarkInvalid) {
                    correction = 0f;
                } else {
                    correction = 1f - (defenderAttributeBlock.DarkBlock / 100f);
                }
                break;
            case Refer.ElementType.Light:
                if (elementInvalid.IsLightInvalid) {
                    correction = 0f;
                } else {
                    correction = 1f - (defenderAttributeBlock.LightBlock / 100f);
                }
                break;
        }
        // Only the lower end is clamped. Any block above 200 gives -1, and there is no upper
        // limit.
        if (correction < -1.0f) {
            correction = -1.0f;
        }
        return correction;
    }

    //属性補正0～100
    //x/100 =a x倍小数点で指定
    private float GetWeaponAttributeCorrection() {
        // Returns the negated block as a fraction: a block of 20 gives -0.2, and a block of -30
        // gives +0.3. CalculateDamage uses it as 1 plus this value.
        float Value = 0.0f;

        switch (AttackerWeaponAttribute) {
            case Refer.WeaponAttribute.None:
                Value = 0f;
                break;
            case Refer.WeaponAttribute.Slash:		//斬属性 ※注意、移動速度とかと違ってプラス減算値になったら上昇になっちゃう
                Value = -(defenderWeaponAttributeBlock.SlashBlock / 100f);
                break;
            case Refer.WeaponAttribute.Beat:
                Value = -(defenderWeaponAttributeBlock.BeatBlock / 100f);
                break;
            case Refer.WeaponAttribute.Stab:
                Value = -(defenderWeaponAttributeBlock.StabBlock / 100f);
                break;
            case Refer.WeaponAttribute.Magic:
                Value = -(defenderWeaponAttributeBlock.MagicBlock / 100f);
                break;
        }

        return Value;
    }

    /// <summary>
    /// Buffs are refused for enemy attackers. An attacker that is not a character passes this
    /// check.
    /// </summary>
    private bool CanAddBuffRate(StageObject attacker, AttackTable.HitData hitData, StageObject.Defence defence) {
        Character attCharacter = attacker as Character;
        if (attCharacter != null && attCharacter.IsEnemy()) { //攻撃者が敵の場合は補正計算を行わない
            return false;
        }
        // A destruct effect allows buffs only when the defender is an enemy character. Every other
        // effect allows them.
        Refer.Status status = (Refer.Status)hitData.effect;
        switch (status) {
            //デストラクトならば建物まで効果対象
            case Refer.Status.Destruct:
                Character defenceCharacter = defence.defencer as Character;
                if (defenceCharacter != null && defenceCharacter.IsEnemy()) {
                    return true;
                }
                break;
            default:
                return true;
        }
        return false;
    }

    /// <summary>
    /// Adds the fixed bonuses first, then the rate-based amounts, each worked out on the running
    /// total. Later rates therefore compound on the earlier ones.
    /// </summary>
    private int CalcElemetAttackForActionSkill(int elementAttack, int element, Player attackerPlayer) {
        InGameLeaderSkill inGameLeaderSkill = null;
        // The leader skill comes from the in-game manager if it is valid. In PvP, team 0 uses the
        // self leader skill and other teams the target one. Without either there are no leader
        // bonuses.
        if (Singleton<InGameManager>.IsValid()) {
            inGameLeaderSkill = Singleton<InGameManager>.I.InGameLeaderSkill;
        } else if (Singleton<PvpManager>.IsValid()) {
            Player tmpPlayer = Attacker as Player;
            if (tmpPlayer != null) {
                if (tmpPlayer.TeamID == 0) {
                    inGameLeaderSkill = Singleton<PvpManager>.I.m_cSelfLeaderSkill;
                } else {
                    inGameLeaderSkill = Singleton<PvpManager>.I.m_cTargetLeaderSkill;
                }
            }
        }

        // Example: 100 with a fixed +10 and +5 makes 115. Leader fixed bonuses of +5 and +5 bring
        // it to 125 before any rate is applied.
        int retElementAttack = elementAttack + attackerPlayer.GetElementActionSkillUpFixed(element);
        retElementAttack += attackerPlayer.GetElementUpFixed(element);
        if (inGameLeaderSkill != null) {
            retElementAttack += inGameLeaderSkill.GetElementActionSkillUpFixed(attackerPlayer.EquipWeapon.type, element);
            retElementAttack += inGameLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
        }

        retElementAttack += attackerPlayer.GetElementActionSkillUpRateValue(retElementAttack, element);//属性変化(割合)
        retElementAttack += attackerPlayer.GetElementUpRateValue(retElementAttack, element);           //属性変化(割合)
        if (inGameLeaderSkill != null) {
            // The leader rates compound. Starting from 125, a rate of 0.2 adds 25 to make 150, and
            // a next rate of 0.1 adds 15 to make 165.
            retElementAttack += Util.Ftoi(retElementAttack * inGameLeaderSkill.GetElementActionSkillUpRate(attackerPlayer.EquipWeapon.type, element));           //属性変化(アクションスキル変化率)
            retElementAttack += Util.Ftoi(retElementAttack * inGameLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes));    //属性変化(属性変化率)
        }

        return retElementAttack;
    }

    /// <summary>
    /// Same order and leader skill choice as the action skill version, but it uses the
    /// normal-attack fixed bonuses and rates instead of the action skill ones.
    /// </summary>
    private int CalcElementAttackForNormal(int elementAttack, int element, Player attackerPlayer) {
        InGameLeaderSkill inGameLeaderSkill = null;
        if (Singleton<InGameManager>.IsValid()) {
            inGameLeaderSkill = Singleton<InGameManager>.I.InGameLeaderSkill;
        } else if (Singleton<PvpManager>.IsValid()) {
            Player tmpPlayer = Attacker as Player;
            if (tmpPlayer != null) {
                if (tmpPlayer.TeamID == 0) {
                    inGameLeaderSkill = Singleton<PvpManager>.I.m_cSelfLeaderSkill;
                } else {
                    inGameLeaderSkill = Singleton<PvpManager>.I.m_cTargetLeaderSkill;
                }
            }
        }

        // The shared element bonuses (GetElementUpFixed, GetElementUpRateValue, GetElementUpRate)
        // are applied in both the normal and the action skill paths.
        int retElementAttack = elementAttack + attackerPlayer.GetElementNormalUpFixed(element);
        retElementAttack += attackerPlayer.GetElementUpFixed(element);
        if (inGameLeaderSkill != null) {
            retElementAttack += inGameLeaderSkill.GetElementNormalUpFixed(attackerPlayer.EquipWeapon.type, element);
            retElementAttack += inGameLeaderSkill.GetElementUpFixed(attackerPlayer.EquipWeapon.type, element);
        }

        retElementAttack += attackerPlayer.GetElementNormalUpRateValue(retElementAttack, element);//属性変化(割合)
        retElementAttack += attackerPlayer.GetElementUpRateValue(retElementAttack, element);       //属性変化(割合)
        if (inGameLeaderSkill != null) {
            // Each leader rate is applied to the total that already includes every earlier bonus,
            // so the same rate gives more on a larger base.
            retElementAttack += Util.Ftoi(retElementAttack * inGameLeaderSkill.GetElementNormalUpRate(attackerPlayer.EquipWeapon.type, element));     //属性変化(アクションスキル変化率)
            retElementAttack += Util.Ftoi(retElementAttack * inGameLeaderSkill.GetElementUpRate(attackerPlayer.EquipWeapon.type, element, attackerPlayer.unit.Card.TribeTypes));//属性変化(属性変化率)
        }

        return retElementAttack;
    }
}
