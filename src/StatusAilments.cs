/*
 * Tracks how far each kind of status ailment has built up on one character and decides when an
 * ailment or a knockback tier fires. Hits feed AddStatusGain or AddStatusGain_PVP, which scale
 * each gain by a per-type resistance factor and add it to an accumulator. Update advances by the
 * 3D frame delta, so it is meant to run each frame: it bleeds every accumulator down and times the
 * short pushed-back state. The Is* checks and GetKnockBackType compare the accumulators with
 * thresholds from the StatusAilmentsBlock, and an Is* check that fires clears its accumulator.
 * UpdateAilmentRegist lowers one type's resistance factor each time it is called, so later gains
 * of that type shrink.
 */
using UnityEngine;

/// <summary>
/// 状態異常管理クラス
/// </summary>

// 状態異常クラス
public class StatusAilments
{
    private StatusAilmentsBlock statusAilmentsBlock;		/// ごうけいの状態異常耐性値ブロック

    /// <summary>
    /// Indexed by the integer value of StatusAilmentsType, as are the three arrays below.
    /// </summary>
    private int[] currentHoardings;		///< 現在の状態異常蓄積値
    private float[] currentRegistFactors;		///< 現在の状態異常への抵抗率
	private float[] gainRegistFactors;			// 状態異常への獲得抵抗率
    private float[] hoardingTimers;		///< 現在の状態異常蓄積値に対する時間によるダウン

    private int statusAilmentsTypeNum;			///< 状態以上の種類数

	private const float knockBackPushedTimer_max = 0.25f;	// ノックバック時間
	private float knockBackPushedTimer;							// ノックバック時間カウンタ

// 状態異常の種類
	private enum StatusAilmentsType {
        Flame,			///< 炎上
        Slow,			///< 減速
        Shock,			///< 感電
        Sleep,			///< 睡眠
        Poison,			///< 毒
        Dark,			///< 暗闇
        Freeze,			///< 凍結
        Faint,			///< 気絶
        KnockBack,		///< ノックバック
        SpPoison,		///< SP毒
        Confusion,		///< 混乱
        DevilFreeze,    ///< 絶対零度
        ChocolateCovered,    ///< チョコがけ

        Undefined,		// 不定
	}

// 状態以上の効果の種類
	public enum KnockBackType {
		None,			// なし
		Pushed,			// ちょっと後ろに押される
		BendBackward,	// 上半身をそらして後ろへひっくり返る
		KnockBack,		// ふっ飛ぶ
	}

	private float registFactor = 1; 		// 状態異常防衛了の抵抗率

	/// <summary>
	/// ノックバック中かどうか
	/// </summary>
	public bool IsDuringKnockBackPushed { get; private set; }

	/// <summary>
	/// ノックバックされる速度
	/// </summary>
	public Vector3 KnockBackPushedVelocity { get; private set; }

    // コンストラクタ
    public StatusAilments(StatusAilmentsBlock statusAilmentsBlock)
    {
		// Undefined is left out of the count, so every array has one slot per real ailment and
		// Undefined must stay the last enum member for the indexes to line up.
		statusAilmentsTypeNum = System.Enum.GetNames(typeof(StatusAilmentsType)).Length - 1;
		currentHoardings	= new int	[statusAilmentsTypeNum];	// 状態異常への蓄積量
		currentRegistFactors= new float	[statusAilmentsTypeNum];	// 状態異常への抵抗率
		// currentRegistFactors is already allocated here, and InitRegistFactor allocates
		// gainRegistFactors itself.
		InitRegistFactor();			// 状態異常への抵抗率を設定
        hoardingTimers		= new float	[statusAilmentsTypeNum]; 	// 状態異常クリアタイマー

        // Stored after the arrays; the threshold checks and GetKnockBackType read this block, so a
        // null block makes those calls throw.
        this.statusAilmentsBlock = statusAilmentsBlock;				// 状態異常耐性値ブロック
    }
    
	/// <summary>
	/// 状態異常への耐性値を初期化
	/// </summary>
    private void InitRegistFactor() {
		// The null checks let this run on arrays that already exist; it then resets their
		// contents.
		if (currentRegistFactors == null) {
			currentRegistFactors = new float[statusAilmentsTypeNum];
		}
		if (gainRegistFactors == null) {
			gainRegistFactors = new float[statusAilmentsTypeNum];
		}
		// A factor of 1 means gains are taken in full until UpdateAilmentRegist lowers it.
		for (int i=0; i<statusAilmentsTypeNum; i++)
		{
			currentRegistFactors[i] = 1;
			gainRegistFactors[i] = 1;
		}

		// The gain-down ratios come from the global player info for every instance, and each one
		// becomes the multiplier UpdateAilmentRegist applies to that type's factor.
		UserInfoModel.Param.BadstatusGainDownRatio ratio = GlobalDataManager.I.m_Player.info.badstatusGainDownRatio;
		gainRegistFactors[(int)StatusAilmentsType.Dark] 	= ratio.dark;
		gainRegistFactors[(int)StatusAilmentsType.Faint] 	= ratio.faint;
		gainRegistFactors[(int)StatusAilmentsType.Flame] 	= ratio.flame;
		gainRegistFactors[(int)StatusAilmentsType.Freeze] 	= ratio.freeze;
		gainRegistFactors[(int)StatusAilmentsType.KnockBack] 	= ratio.knockback;
		gainRegistFactors[(int)StatusAilmentsType.Poison] 	= ratio.poison;
		gainRegistFactors[(int)StatusAilmentsType.Shock] 	= ratio.shock;
		gainRegistFactors[(int)StatusAilmentsType.Slow] 	= ratio.slow;
		gainRegistFactors[(int)StatusAilmentsType.Sleep] 	= ratio.sleep;
		gainRegistFactors[(int)StatusAilmentsType.SpPoison] = ratio.sppoison;
		gainRegistFactors[(int)StatusAilmentsType.Confusion]	= ratio.confusion;
		gainRegistFactors[(int)StatusAilmentsType.DevilFreeze]	= ratio.devilFreeze;
		gainRegistFactors[(int)StatusAilmentsType.ChocolateCovered]	= ratio.chocolateCovered;
    }

	/// <summary>
	/// 更新
	/// </summary>
    public void Update()
    {
		// Each type's timer runs on 3D time whether or not that type has any build-up. After more
		// than 2 seconds the timer restarts from 0 without carrying the overflow, and the
		// accumulator drops by 2 with a floor of 0. For example, 5 becomes 3, then 1, then 0 over
		// roughly 6 seconds.
		for (int type = 0; type < statusAilmentsTypeNum; ++type) {
            // それぞれの状態異常タイマーを満了状態へ更新
            hoardingTimers[type] += TimeManager.I.DeltaTime3D;
            // 状態異常タイマーが一定時間（満了）に達したら
            if (hoardingTimers[type] > 2.0f) {
                // タイマーを0に戻す
				hoardingTimers[type] = 0.0f;
                // その状態異常の現在蓄積値を2減らす
				currentHoardings[type] -= 2;
                // 0以下にならないように調整
                if (currentHoardings[type] < 0) {
					currentHoardings[type] = 0;
				}
			}
		}

		// Runs after the decay loop on each call.
		UpdateKnockBackPushed();		// ノックバック後押し更新
	}

	// ノックバック後押し更新
	void UpdateKnockBackPushed() {
		// After KnockBackPushed, the flag clears once more than 0.25 seconds of 3D time have
		// passed. KnockBackPushedVelocity keeps its last value after that.
		if (IsDuringKnockBackPushed) {
			knockBackPushedTimer += TimeManager.I.DeltaTime3D;
			if (knockBackPushedTimer > knockBackPushedTimer_max) {
				IsDuringKnockBackPushed = false;
			}
		}
	}

    // ノックバック状態異常起こるかの確認
	public KnockBackType GetKnockBackType() {
		// Tiers are checked from strongest to weakest, so the highest tier reached wins, and a
		// zero threshold turns that tier off. For example, with thresholds {10, 20, 30} a build-up
		// of 25 gives BendBackward. The block's knockBack array needs at least three entries.
		if (currentHoardings[(int)StatusAilments.StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[2]
			&& statusAilmentsBlock.knockBack[2] != 0) return KnockBackType.KnockBack;
		if (currentHoardings[(int)StatusAilments.StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[1]
			 && statusAilmentsBlock.knockBack[1] != 0) return KnockBackType.BendBackward;
		if (currentHoardings[(int)StatusAilments.StatusAilmentsType.KnockBack] >= statusAilmentsBlock.knockBack[0]
			 && statusAilmentsBlock.knockBack[0] != 0) return KnockBackType.Pushed;
		
		return KnockBackType.None;
	}

    // ノックバック状態異常を解除する
    public void ClearKnockBackValue(KnockBackType type) {
		// Pushed and None leave the build-up in place, so it keeps rising toward the stronger
		// tiers.
		switch(type) {
		case KnockBackType.KnockBack:
		case KnockBackType.BendBackward:
			currentHoardings[(int)StatusAilments.StatusAilmentsType.KnockBack] = 0;
			break;
		}
	}

	// ノックバックで後ろに押される
	public void KnockBackPushed(Vector3 velocity) {
		// Calling this again during a push restarts the timer and replaces the velocity, which is
		// stored at twice the given value.
		IsDuringKnockBackPushed = true;
		KnockBackPushedVelocity = velocity * 2;
		knockBackPushedTimer = 0f;
	}

    /// <summary>
    /// 状態異常獲得。キャラクター変化での防衛了の抵抗率を反映。
    /// </summary>
    /// <param name="character">Character.</param>
    /// <param name="status">Status.</param>
    /// <param name="isDuringSuperArmor">気絶、ノックバック耐性チェック判定</param>
    public void AddStatusGain(Character character, StatusData status, bool isDuringSuperArmor) {
		// Under super armour, faint and knockback gain nothing. Each ailment below only gains
		// while the character does not already have that status.
		if (!isDuringSuperArmor) {
			// 気絶
			if (character.GetStatus(Refer.Status.Stun) == null) {
				AddGainRegisted(StatusAilmentsType.Faint, status.FaintGain);
			}
			// ノックバック
			if (character.GetStatus(Refer.Status.KnockBack) == null) {
				AddGainRegisted(StatusAilmentsType.KnockBack, status.KnockBackGain);
			}
		}

		// 技による防御無視チェック
		Character attaker = status.Attacker as Character;
		// The early returns below apply only when the attacker is a Character with a weapon and
		// the skill is not in its action list. They skip the elemental gains, but the faint and
		// knockback gains above have already been added.
		if (attaker != null && attaker.EquipWeapon != null) {
			WeaponModel.Param weapon = attaker.EquipWeapon.param;	// 武器の情報
			// 技のIDがキャラの技一覧の中になかった場合
			if (!attaker.IsActionSkill(status.SkillId)) {
				Player p = attaker as Player;
				bool isStandAttackStatus = p != null && p.IsStandAttackStatus(status);

				// 投写武器のチャージ攻撃
				if (attaker == character
				 && weapon.WeaponType == Refer.WeaponType.Rod
				 && character.IsSpecialActionSkill(status.SkillId)) {
					return;
				}
				// グローブのS攻撃
				if (attaker == character
				 && weapon.WeaponType == Refer.WeaponType.Glove
				 && character.IsSpecialActionSkill(status.SkillId)) {
					return;
				}
				// 自分がダメージを食らって、以下の場合防御関係の状態異常を無視
				if (attaker == character) {
					// ジャスト回避反撃
					if (p != null && p.IsJustDodgeAttack(status.SkillId)) {
						return;
					}
					// 立ち強攻撃が当たった時
					if (isStandAttackStatus) {
						return;
					}
				}
				// 技の行動中は防御関係の状態異常の獲得を無視
				if (status.IsIgnoreDamage) {
					return;
				}
			}
		}

		// 炎上
		if (character.GetStatus(Refer.Status.Burning) == null) {
			AddGainRegisted(StatusAilmentsType.Flame, status.FlameGain);
		}
		// 速度低下
        if (character.GetStatus(Refer.Status.SpeedDown) == null) {
			AddGainRegisted(StatusAilmentsType.Slow, status.SlowGain);
		}
		// 感電
		if (character.GetStatus(Refer.Status.Shock) == null) {
			AddGainRegisted(StatusAilmentsType.Shock, status.ShockGain);
		}
		// 毒
		if (character.GetStatus(Refer.Status.Poison) == null) {
			AddGainRegisted(StatusAilmentsType.Poison, status.PoisonGain);
		}
		// 暗闇
		if (character.GetStatus(Refer.Status.Darkness) == null) {
			AddGainRegisted(StatusAilmentsType.Dark, status.DarkGain);
		}
		// 凍結
		if (character.GetStatus(Refer.Status.Freeze) == null) {
			AddGainRegisted(StatusAilmentsType.Freeze, status.FreezeGain);
		}
		// SP毒
		if (character.GetStatus(Refer.Status.SpPoison) == null) {
			AddGainRegisted(StatusAilmentsType.SpPoison, status.SpPoisonGain);
		}
		// 睡眠
		if (character.GetStatus(Refer.Status.Sleep) == null) {
			AddGainRegisted(StatusAilmentsType.Sleep, status.SleepGain);
		}

        // 絶対零度氷塊
        if (character.GetStatus(Refer.Status.DevilFreeze) == null)
        {
            AddGainRegisted(StatusAilmentsType.DevilFreeze, status.DevilFreezeGain);
        }
        // 混乱
        if (character.GetStatus(Refer.Status.Confusion) == null)
        {
            AddGainRegisted(StatusAilmentsType.Confusion, status.ConfusionGain);
        }
        // チョコレートがけ
        if (character.GetStatus(Refer.Status.ChocolateCovered) == null)
        {
            AddGainRegisted(StatusAilmentsType.ChocolateCovered, status.ChocolateGain);
        }
    }

    /// <summary>
    /// 状態異常の耐性を再計算する
    /// </summary>
    public void UpdateAilmentRegist(int statusId) {
		// Ids outside 0 to 104 are ignored, and any exception from the cast and update is
		// swallowed.
		if (statusId >= 0 && statusId < 105) {
			try {
				Refer.Status status = (Refer.Status)statusId;
				UpdateAilmentRegist(status);
			} catch (System.Exception) {
				// Refer.Statusに登録されてない番号の場合（カスタムされたスキルIDなど）
			}
		}
    }
    public void UpdateAilmentRegist(Refer.Status status) {
		// Statuses that do not map to an ailment leave all factors unchanged.
		var type = ParseStatusAilmentsType(status);
		if (type != StatusAilmentsType.Undefined) {
			UpdateAilmentRegist(type);
		}
    }
	private StatusAilmentsType ParseStatusAilmentsType(Refer.Status status) {
		StatusAilmentsType type = StatusAilmentsType.Undefined;

		// Statuses without a case here, Confusion among them, map to Undefined.
		switch (status) {
		// ノックバック
		case Refer.Status.KnockBack:
			type = StatusAilmentsType.KnockBack;
			break;
		// 炎上
		case Refer.Status.Burning:
			type = StatusAilmentsType.Flame;
			break;
		// 感電
		case Refer.Status.Shock:
			type = StatusAilmentsType.Shock;
			break;
		// 暗闇
		case Refer.Status.Darkness:
			type = StatusAilmentsType.Dark;
			break;
		// 凍結
		case Refer.Status.Freeze:
			type = StatusAilmentsType.Freeze;
			break;
		// 気絶
		case Refer.Status.Stun:
			type = StatusAilmentsType.Faint;
			break;
		// 速度低下
		case Refer.Status.SpeedDown:
			type = StatusAilmentsType.Slow;
			break;
		// 毒
		case Refer.Status.Poison:
			type = StatusAilmentsType.Poison;
			break;
		// 絶対零度氷塊
		case Refer.Status.DevilFreeze:
			type = StatusAilmentsType.DevilFreeze;
			break;
		// SP毒
		case Refer.Status.SpPoison:
			type = StatusAilmentsType.SpPoison;
			break;
		// 睡眠
		case Refer.Status.Sleep:
			type = StatusAilmentsType.Sleep;
			break;
		// チョコがけ
		case Refer.Status.ChocolateCovered:
			type = StatusAilmentsType.ChocolateCovered;
			break;
		default:
			break;
		}

		return type;
	}

	// 状態異常獲得抵抗率下限
	public float GainRegistFacterMinimum {
		// Lower limit for every resistance factor, read from the global player info on each
		// access.
		get { return GlobalDataManager.I.m_Player.info.badStatusGainMinimum; }
	}

	/// <summary>
	/// 状態異常の種類ごとに耐久率を再計算
	/// </summary>
	private void UpdateAilmentRegist(StatusAilmentsType type) {
		// Each call compounds. For example, with factor 1, ratio 0.8 and a minimum of 0.5, calls
		// give 0.8, 0.64, 0.512 and then 0.5. Nothing in this class raises a factor again except
		// InitRegistFactor.
		int t = (int)type;
		float registFactor = currentRegistFactors[t];
		
		// 再計算
		registFactor = Mathf.Max(registFactor * gainRegistFactors[t], GainRegistFacterMinimum);

		// 代入
		currentRegistFactors[t] = registFactor;
	}

    /// <summary>
    /// 状態異常獲得したときに実際に蓄積される値を計算
    /// </summary>
    private int GetGainRegisted(StatusAilmentsType type, int gain) {
		// A zero gain adds nothing. Any other gain adds at least 1, so negative gains also add 1.
		if (gain == 0) return 0;

		int t = (int)type;

		// キャラの耐性率反映
		int temp = (int)(currentRegistFactors[t] * (float)gain);
		
        // 最低1の状態異常は蓄積される(そこから抵抗率は反映される)
        return Mathf.Max(1, temp);
	}
    /// <summary>
    /// 状態異常の蓄積値更新
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="gain">Gain.</param>
    private void AddGainRegisted(StatusAilmentsType type, int gain) {
		// There is no upper limit here; only the Is* checks, ResetHarding and ClearKnockBackValue
		// bring a value back down, apart from the decay in Update.
		currentHoardings[(int)type] += GetGainRegisted(type, gain);
	}

	/// <summary>
	/// 状態異常獲得
	/// </summary>
	/// <param name="character">対象キャラ</param>
	/// <param name="status">状態データ</param>
	/// <param name="isDuringSuperArmor">スーパーアーマー中であるか</param>
	public void AddStatusGain_PVP(Character character, StatusData status, bool isDuringSuperArmor) {
		// 技による防御無視チェック
		Character attaker = status.Attacker as Character;
		// Nothing is added unless the attacker is a Character with a weapon. The rate is applied
		// and truncated to int before AddGainRegisted scales the result again by the resistance
		// factor. For example, weapon faint 5 plus FaintGain 3 at rate 0.5 gives 4, and a factor
		// of 0.8 then gives 3.
		if (attaker != null && attaker.EquipWeapon != null) {
			float rate = 1f;							// 補正値
			WeaponModel.Param weapon = attaker.EquipWeapon.param;	// 武器の情報
			
			// 技のIDがキャラの技一覧の中にある場合
			if (attaker.IsActionSkill(status.SkillId)) {

                // 防衛了状態異常
                if (!isDuringSuperArmor)
                {
                    // 気絶
                    if (character.GetStatus(Refer.Status.Stun) == null)
                    {
                        rate = PvpStatusGainRateManager.GetRate(Refer.Status.Stun);		// PvP補正値取得

                        AddGainRegisted(StatusAilmentsType.Faint, (int)((weapon.faint + status.FaintGain) * rate));
                    }
                    // ノックバック
                    if (character.GetStatus(Refer.Status.KnockBack) == null)
                    {
                        rate = PvpStatusGainRateManager.GetRate(Refer.Status.KnockBack);		// PvP補正値取得

                        AddGainRegisted(StatusAilmentsType.KnockBack, (int)((weapon.knockBack + status.KnockBackGain) * rate));
                    }
                }

                // 炎上
                if (character.GetStatus(Refer.Status.Burning) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.Burning);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Flame, (int)(status.FlameGain * rate));
                }
                // 速度低下
                if (character.GetStatus(Refer.Status.SpeedDown) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.SpeedDown);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Slow, (int)(status.SlowGain * rate));
                }
                // 感電
                if (character.GetStatus(Refer.Status.Shock) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.Shock);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Shock, (int)(status.ShockGain * rate));
                }
                // 毒
                if (character.GetStatus(Refer.Status.Poison) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.Poison);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Poison, (int)(status.PoisonGain * rate));
                }
                // 暗闇
                if (character.GetStatus(Refer.Status.Darkness) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.Darkness);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Dark, (int)(status.DarkGain * rate));
                }
                // 凍結
                if (character.GetStatus(Refer.Status.Freeze) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.Freeze);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Freeze, (int)(status.FreezeGain * rate));
                }
                // SP毒
                if (character.GetStatus(Refer.Status.SpPoison) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.SpPoison);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.SpPoison, (int)(status.SpPoisonGain * rate));
                }
                // 睡眠
                if (character.GetStatus(Refer.Status.Sleep) == null)
                {
                    rate = PvpStatusGainRateManager.GetRate(Refer.Status.Sleep);		// PvP補正値取得

                    AddGainRegisted(StatusAilmentsType.Sleep, (int)(status.SleepGain * rate));
                }
            }
			// 通常時武器の状態異常
			else {
                // 防衛了状態異常
                if (!isDuringSuperArmor)
                {
                    // 気絶
                    if (character.GetStatus(Refer.Status.Stun) == null)
                    {
                        rate = PvpStatusGainRateManager.GetRate(Refer.Status.Stun);		// PvP補正値取得

                        AddGainRegisted(StatusAilmentsType.Faint, (int)((weapon.faint + status.FaintGain) * rate));
                    }
                    // ノックバック
                    if (character.GetStatus(Refer.Status.KnockBack) == null)
                    {
                        rate = PvpStatusGainRateManager.GetRate(Refer.Status.KnockBack);		// PvP補正値取得

                        AddGainRegisted(StatusAilmentsType.KnockBack, (int)((weapon.knockBack + status.KnockBackGain) * rate));
                    }
                }

                // weapon.stat picks a single ailment by code 1 to 8, and any other value adds no
                // elemental build-up.
                switch (weapon.stat)
                {
                    case 1:	// 炎上
                        if (character.GetStatus(Refer.Status.Burning) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.Burning);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Flame, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 2: // 速度低下
                        if (character.GetStatus(Refer.Status.SpeedDown) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.SpeedDown);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Slow, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 3: // 感電
                        if (character.GetStatus(Refer.Status.Shock) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.Shock);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Shock, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 4: // 毒
                        if (character.GetStatus(Refer.Status.Poison) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.Poison);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Poison, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 5: // 暗闇
                        if (character.GetStatus(Refer.Status.Darkness) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.Darkness);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Dark, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 6: // 凍結
                        if (character.GetStatus(Refer.Status.Freeze) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.Freeze);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Freeze, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 7: // SP毒
                        if (character.GetStatus(Refer.Status.SpPoison) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.SpPoison);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.SpPoison, (int)(weapon.statGain * rate));
                        }
                        break;
                    case 8: // 睡眠	
                        if (character.GetStatus(Refer.Status.Sleep) == null)
                        {
                            rate = PvpStatusGainRateManager.GetRate(Refer.Status.Sleep);		// PvP補正値取得

                            AddGainRegisted(StatusAilmentsType.Sleep, (int)(weapon.statGain * rate));
                        }
                        break;
                }
            }
        }
	}

	/// <summary>
	/// 状態異常蓄積をリセットする
	/// </summary>
	/// <param name="stat">Stat.</param>
	public void ResetHarding(Refer.Status stat) {
		// Only the accumulator matching the given status is cleared. Statuses not listed here
		// change nothing, and the timers and factors are left alone.
		if (stat == Refer.Status.Burning) {
			currentHoardings[(int)StatusAilmentsType.Flame] = 0;
		}
		if (stat == Refer.Status.SpeedDown) {
			currentHoardings[(int)StatusAilmentsType.Slow] = 0;
		}
		if (stat == Refer.Status.Shock) {
			currentHoardings[(int)StatusAilmentsType.Shock] = 0;
		}
		if (stat == Refer.Status.Poison) {
			currentHoardings[(int)StatusAilmentsType.Poison] = 0;
		}
		if (stat == Refer.Status.Darkness) {
			currentHoardings[(int)StatusAilmentsType.Dark] = 0;
		}
		if (stat == Refer.Status.Freeze) {
			currentHoardings[(int)StatusAilmentsType.Freeze] = 0;
		}
        if (stat == Refer.Status.DevilFreeze)
        {
            currentHoardings[(int)StatusAilmentsType.DevilFreeze] = 0;
        }
		if (stat == Refer.Status.Sleep) {
			currentHoardings[(int)StatusAilmentsType.Sleep] = 0;
		}
		if (stat == Refer.Status.Stun) {
			currentHoardings[(int)StatusAilmentsType.Faint] = 0;
		}
		if (stat == Refer.Status.KnockBack) {
			currentHoardings[(int)StatusAilmentsType.KnockBack] = 0;
		}
		if (stat == Refer.Status.SpPoison) {
			currentHoardings[(int)StatusAilmentsType.SpPoison] = 0;
		}
		if (stat == Refer.Status.Confusion) {
			currentHoardings[(int)StatusAilmentsType.Confusion] = 0;
		}
        if (stat == Refer.Status.ChocolateCovered)
        {
            currentHoardings[(int)StatusAilmentsType.ChocolateCovered] = 0;
        }
    }

	/// <summary>
	/// 自身の攻撃、武器による効果かどうか
	/// </summary>
	public bool IsFromHit(StatusData status) {
		// Returns false only when the attacker is a Character with a weapon, the skill is not in
		// its action list, and the hit is not a player's standing attack that carries a status
		// gain. Hits with no Character attacker count as true.
		Character attaker = status.Attacker as Character;
		if (attaker != null) {
			if (attaker.EquipWeapon != null) {
				// 技のIDが攻撃キャラの技一覧の中にある場合
				if (attaker.IsActionSkill(status.SkillId)) {
					return true;
				// 状態異常の付与がある立ち攻撃が敵に当たった時のみ味方を状態異常にする（立ち攻撃でスキル持ち同士が荒れるのを防ぐ）
				} else {
					Player p = attaker as Player;
					// 攻撃キャラがプレイヤーで立ち攻撃の場合
					if (p != null && p.IsStandAttackStatus(status) && status.IsGainStatus()) {
						return true;
					}

					return false;
				}
			} else {
				// 武器持ってない攻撃ならやっちゃう
				return true;
			}
		}
		return true;
	}
	
	// 気絶値を超えているかチェック
    public bool IsFaint()
    {
        // Reaching the threshold uses up the whole build-up, so each true result needs a fresh
        // fill. The other threshold checks below follow the same pattern, each with its own block
        // field.
        if (statusAilmentsBlock.faint == 0) return false; // 0の場合は耐性がないのでスルー

        // 気絶判定に引っかかった場合
        if (currentHoardings[(int)StatusAilmentsType.Faint] >= statusAilmentsBlock.faint)
        {
            // 値をクリアして
            currentHoardings[(int)StatusAilmentsType.Faint] = 0;
            // trueを返す
            return true;
        }

		return false;
	}
	// 炎上値を超えているかチェック
	public bool IsFlame() {
		// For example, with a flame threshold of 30, a build-up of 30 or more returns true once
		// and starts again from 0.
		if (statusAilmentsBlock.flame == 0) return false; // 0の場合は耐性がないのでスルー
		
		// 炎上判定に引っかかった場合
		if (currentHoardings[(int)StatusAilmentsType.Flame] >= statusAilmentsBlock.flame) {
			// 値をクリアして
			currentHoardings[(int)StatusAilmentsType.Flame] = 0;
			// trueを返す
			return true;
		}
		
		return false;
	}
	// 速度低下値を超えているかチェック
	public bool IsSlow() {
		if (statusAilmentsBlock.slow == 0) return false; // 0の場合は耐性がないのでスルー
		
		// 速度低下判定に引っかかった場合
		if (currentHoardings[(int)StatusAilmentsType.Slow] >= statusAilmentsBlock.slow) {
			// 値をクリアして
			currentHoardings[(int)StatusAilmentsType.Slow] = 0;
			// trueを返す
			return true;
		}
		
		return false;
	}
	// 感電値を超えているかチェック
	public bool IsShock() {
		if (statusAilmentsBlock.shock == 0) return false; // 0の場合は耐性がないのでスルー
		
		// 感電判定に引っかかった場合
		if (currentHoardings[(int)StatusAilmentsType.Shock] >= statusAilmentsBlock.shock) {
			// 値をクリアして
			currentHoardings[(int)StatusAilmentsType.Shock] = 0;
			// trueを返す
			return true;
		}
		
		return false;
	}
	// 毒値を超えているかチェック
	public bool IsPoison() {
		if (statusAilmentsBlock.poison == 0) return false; // 0の場合は耐性がないのでスルー
		
		// 毒判定に引っかかった場合
		if (currentHoardings[(int)StatusAilmentsType.Poison] >= statusAilmentsBlock.poison) {
			// 値をクリアして
			currentHoardings[(int)StatusAilmentsType.Poison] = 0;
			// trueを返す
			return true;
		}
		
		return false;
	}
	// 暗闇値を超えているかチェック
	public bool IsDark() {
		if (statusAilmentsBlock.dark == 0) return false; // 0の場合は耐性がないのでスルー
		
		// 暗闇判定に引っかかった場合
		if (currentHoardings[(int)StatusAilmentsType.Dark] >= statusAilmentsBlock.dark) {
			// 値をクリアして
			currentHoardings[(int)StatusAilmentsType.Dark] = 0;
			// trueを返す
			return true;
		}
		
		return false;
	}
	// 凍結値を超えているかチェック
	public bool IsFreeze() {
		if (statusAilmentsBlock.freeze == 0) return false; // 0の場合は耐性がないのでスルー
		
		// 凍結判定に引っかかった場合
		if (currentHoardings[(int)StatusAilmentsType.Freeze] >= statusAilmentsBlock.freeze) {
			// 値をクリアして
			currentHoardings[(int)StatusAilmentsType.Freeze] = 0;
			// trueを返す
			return true;
		}
		
		return false;
	}

    // 絶対零度氷塊値を超えているかチェック
    public bool IsDevilFreeze()
    {
        if (statusAilmentsBlock.freeze == 0) return false; // 0の場合は耐性がないのでスルー

        // 絶対零度氷塊判定に引っかかった場合
        if (currentHoardings[(int)StatusAilmentsType.DevilFreeze] >= statusAilmentsBlock.freeze)
        {
            // 値をクリアして
            currentHoardings[(int)StatusAilmentsType.DevilFreeze] = 0;
            // trueを返す
            return true;
        }

        return false;
    }

    // SP毒値を超えているかチェック
    public bool IsSpPoison()
    {
        if (statusAilmentsBlock.spPoison == 0) return false; // 0の場合は耐性がないのでスルー
        
        // SP毒判定に引っかかった場合
        if (currentHoardings[(int)StatusAilmentsType.SpPoison] >= statusAilmentsBlock.spPoison)
        {
            // 値をクリアして
            currentHoardings[(int)StatusAilmentsType.SpPoison] = 0;
            // trueを返す
            return true;
        }
        
        return false;
    }
    // 睡眠値を超えているかチェック
    public bool IsSleep()
    {
        if (statusAilmentsBlock.sleep == 0) return false; // 0の場合は耐性がないのでスルー
        
        // 睡眠判定に引っかかった場合
        if (currentHoardings[(int)StatusAilmentsType.Sleep] >= statusAilmentsBlock.sleep)
        {
            // 値をクリアして
            currentHoardings[(int)StatusAilmentsType.Sleep] = 0;
            // trueを返す
            return true;
        }
        
        return false;
    }
    // 混乱値を超えているかチェック
    public bool IsConfusion()
    {
        if (statusAilmentsBlock.confusion == 0) return false; // 0の場合は耐性がないのでスルー
        
        // 混乱判定に引っかかった場合
        if (currentHoardings[(int)StatusAilmentsType.Confusion] >= statusAilmentsBlock.confusion)
        {
            // 値をクリアして
            currentHoardings[(int)StatusAilmentsType.Confusion] = 0;
            // trueを返す
            return true;
        }
        
        return false;
    }

    // チョコがけ値を超えているかチェック
    public bool IsChocoCovered()
    {
        // Like the other checks, the first call after the threshold is reached clears the
        // build-up, so a second call in the same frame returns false.
        if (statusAilmentsBlock.chocolateCovered == 0) return false; // 0の場合は耐性がないのでスルー

        // チョコレートがけ判定に引っかかった場合
        if (currentHoardings[(int)StatusAilmentsType.ChocolateCovered] >= statusAilmentsBlock.chocolateCovered)
        {
            // 値をクリアして
            currentHoardings[(int)StatusAilmentsType.ChocolateCovered] = 0;
            // trueを返す
            return true;
        }

        return false;
    }
}
