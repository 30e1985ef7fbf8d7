/*
 * Handles the co-op packets a player receives, including SP heal, damage and distribution, shield,
 * charge, carry removal and skill taps. The original (authoritative) copy applies the change
 * itself, while other copies mostly just show it. The rest of the class keeps the shield state and
 * its effect, reads race-killer rates from master data, and runs the skill tap windows. A tap
 * window works like this: StartTapOnSkill or StartTapOnSkill2 parses comma-separated action
 * indexes into tapIndexes and hooks a UserController tap delegate. Each tap then plays the next
 * indexed action object and is broadcast as a SKILL_TOUCH packet, which OnPuppetTapOnSkill replays
 * on other clients. StopTapOnSkill and EndTapOnSkill2 reset the shared counters and timers and
 * unhook the delegate.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public partial class Player : Character
{
    // ====================================================================================================
    /// <summary>
    /// 更新(傀儡)
    /// </summary>
    private void UpdatePuppet()
    {
        // Only the standalone or original instance checks the puppet's lifetime, so Death below is
        // never called from a remote copy.
        if (IsStandalone == false && IsOriginal == false)
            return;

        // 敵操作権の確認
        if (IsEnemyPuppet == false)
            return;

        // 自身がすでに死んでいるなら
        if (IsDead())
            return;

        // 親が死んだら強制的に死亡
        var ring_leader = Singleton<StageManager>.I.GetStageObject(puppetRingleaderObjectId);
        // A ring leader id that no longer resolves counts the same as a dead leader, so the puppet
        // dies as soon as its leader is gone or dead.
        if (null == ring_leader || ring_leader.IsDead() == true)
        {
            Death();
            return;
        }
    }

    // ====================================================================================================
    public override bool HandleCoopEvent(Coop_Model_Base model)
    {
        // Each handled packet type is cast to its model class and applied, and the method returns
        // true. Types not listed here go to the base class, and its result is returned unchanged.
        PACKET_TYPE packet_type = model.packet_type;
        switch (packet_type)
        {
        case PACKET_TYPE.SP:
            {
                var param = (Coop_Model_Sp)model;
                // The SP value is added directly on every copy, with no IsDead or IsOriginal
                // check, unlike the other SP packets.
                Sp += param.SP;
            }
            break;

        case PACKET_TYPE.SP_HEAL:
            {
                var param = (Coop_Model_SpHeal)model;
                var d_param = param.ConvertToSpHealData();

                if (IsDead() == false)
                {
                    // Only the original copy applies the heal through SpHeal. Other copies only
                    // evaluate and show the heal value.
                    if (IsOriginal == true)
                    {
                        // オリジナルなら直接反映
                        SpHeal(d_param, false, true, false);
                    }
                    else
                    {
                        // ダメージ表記演出
                        if (d_param.Attacker == this)
                        {
                            // When this player is the healer, its own number is shown only for
                            // target types that include the caster, so FriendWithoutMyself is left
                            // out here.
                            if (d_param.TargetType == Refer.AttackTarget.Myself
                            ||  d_param.TargetType == Refer.AttackTarget.Friend)
                            {
                                EvaluateSpHeal(d_param.HealValue, d_param.IsDrawFont);
                            }
                        }
                        else
                        {
                            // When another player healed, only the friend-targeting types show a
                            // number on this player; Myself belongs to the caster alone.
                            if (d_param.TargetType == Refer.AttackTarget.Friend
                            ||  d_param.TargetType == Refer.AttackTarget.FriendWithoutMyself
                            ||  d_param.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
                            {
                                EvaluateSpHeal(d_param.HealValue, d_param.IsDrawFont);
                            }
                        }

                        // コネクト
                        if (Singleton<CoopManager>.I.IsCoop2p == true
                        &&  param.HealReserves == true)
                        {
                            // In two-player co-op the heal is also passed on to reserves when the
                            // packet asks for it.
                            SpHealReserves(d_param);
                        }
                    }
                }
            }
            break;

        case PACKET_TYPE.SP_DAMAGE:
            {
                var param = (Coop_Model_SpDamage)model;
                var d_param = param.ConvertToSpDamageData();

                if (IsDead() == false)
                {
                    if (IsOriginal == true)
                    {
                        // The original copy applies SP damage for real; the else branch only shows
                        // the value from the attacker's position.
                        SpDamage(d_param);
                    }
                    else
                    {
                        EvaluateSpDamage (d_param.DamageValue, d_param.IsDrawFont, d_param.AttackerPosition);

                        // コネクト
                        if (Singleton<CoopManager>.I.IsCoop2p == true
                        &&  param.DamageReserves == true)
                        {
                            SpDamageReserves(d_param);
                        }
                    }
                }
            }
            break;

        case PACKET_TYPE.SKILL_TOUCH:
            {
                var param = (Coop_Model_SkillTouch)model;
                if (null != param)
                {
                    // A remote player's skill tap is replayed with the index, invalid time and
                    // version it was sent with.
                    OnPuppetTapOnSkill(param.index, param.invalidTime, param.version);
                }
            }
            break;

        case PACKET_TYPE.SP_DISTRIBUTE:
            {
                var param = (Coop_Model_SpDistribute)model;
                var d_param = param.ConvertToSpDamageData();
                if (false == IsDead())
                {
                    if (true == IsOriginal)
                    {
                        // The original copy spreads the SP using its own slot number and then
                        // shows the distribute effect.
                        SpDistribute(d_param, PlayerSlotNo);
                        CreateSpDistributeEffect();
                    }
                    else if(true == Singleton<CoopManager>.I.IsCoop2p)
                    {
                        // In two-player co-op, non-original copies show the value on the player in
                        // the packet's old slot. If that slot is null, no effect is created.
                        var player = Singleton<InGameManager>.I.players[param.oldPlayerSlotNo];
                        if (null != player)
                        {
                            player.EvaluateSpDistribute(d_param.DamageValue, false);
                            CreateSpDistributeEffect();
                        }
                    }
                }
            }
            break;

        case PACKET_TYPE.SHIELD:
            {
                var param = (Coop_Model_Shield)model;
                if (null != param)
                {
                    // isSync false keeps a received shield state from being broadcast back out
                    // again.
                    SetShielding(param.isShield, false);
                }
            }
            break;

        case PACKET_TYPE.CHARGE:
            {
                var param = (Coop_Model_Charge)model;
                if (null != param)
                {
                    SetChargeAttackMode(param.isEnable, param.mode, false);
                }
            }
            break;

        case PACKET_TYPE.REMOVE_CARRYING:
            {
                var param = (Coop_Model_RemoveCarrying)model;
                if(null != param)
                {
                    RemoveCarryingImpl(param.CarryableObjectPos);
                }
            }
            break;  // 処理終了

        default:

            // Returning the base result lets Character handle and report the packet types this
            // class does not.
            return base.HandleCoopEvent(model);
        }

        return true;
    }

    //-----------------------------------------------------------------------------------------
    // モーション関連
    // 移動中を判定
    public virtual bool IsWalkPlaying()
    {
        // Either plain walking or walking while carrying counts. The motion type, weapon type and
        // job style pick which animation set is checked.
        return Motion.IsWalkPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene)
            || Motion.IsCarryWalkPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene);
    }

    // 移動中を判定
    public virtual bool IsRunPlaying()
    {
        return Motion.IsRunPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene)
            || Motion.IsCarryRunPlaying(animation, (int)unit.Card.motionType, EquipWeapon.type, jobStyleScene);
    }

    //------------------------------------------------------------------------------
    // 飛行状態の取得
    public override bool IsFlying()
    {
        if (unit == null) return false;
        // Only a RiderLance unit can fly. Carrying always overrides this, and otherwise flying is
        // the same as running.
        if (unit.Card.WeaponType != Refer.WeaponType.RiderLance) return false;
        // ペット輸送中なら絶対にfalse
        if (isCarrying() == true) return false;

        return IsRunning();
    }

    protected override DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack)
    {
        DamageData damageData = ac.CreateDamageData(defence, isBackAttack);
        damageData.HitObjName = hitObj.name;

        // フレンドと敵しかダメージを受けないようにする(GUARD等はノーダメ)
        if (Singleton<InGameManager>.IsValid())
        {
            if (!Singleton<CoopManager>.I.IsCoop)
            {
                // Applies only offline and only to slot 4. Any attacker that is neither a Player
                // nor a Monster has both damage and element damage set to 0, and in co-op this
                // zeroing is skipped.
                if (this.PlayerSlotNo == 4)
                {
                    Player  attacker_player  = ac.Attacker as Player;
                    Monster attacker_monster = ac.Attacker as Monster;

                    if (    attacker_player  == null
                    &&  attacker_monster == null)
                    {
                        damageData.DamageValue = 0;
                        damageData.ElementDamageValue = 0;
                    }
                }
            }
        }

        return damageData;
    }

    public override HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont)
    {
        // 回復力UPの適応
        float healUpRate = GetHealUpRate() + upRate;
        int healUpValue = GetHealUpValue();
        return new HealData(AttackValue, hit, ActionSkillBuffRate, isDrawFont, healUpRate, healUpValue);
    }

    public override SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker)
    {
        // SP回復力UPの適応
        float healUpRate = upRate + ActionSkillBuffRate;
        return new SpHealData(AttackValue, hit, healUpRate, isDrawFont, attacker);
    }

    public override SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
    {
        return new SpDamageData(AttackValue, hit, upRate, isDrawFont, attackerPosition);
    }

    public void PlaySE(GachaCharacterEvent.SEType type)
    {
    }

    public void OnBackLightEnable()
    {
    }

    public void OnRareryLogo()
    {
    }

    public void OnChangeTexture1()
    {
    }

    public void OnChangeTexture2()
    {
    }

    public int GetMinNeedSPForActionSkill()
    {
        // Starts at int.MaxValue, so that value is returned when none of slots 0 to 3 holds a
        // valid skill id. For example, slots needing 30 and 20 SP with one empty slot give 20.
        int minSp = int.MaxValue;
        for (int slot = 0; slot < 4; slot++)
        {
            int id = GetSlotActionSkillId(slot);
            if (id >= 0 && ActionSkillTable.Datas.ContainsKey(id))
            {
                int needSp = GetNeedSPforActionSkill(id);
                if (needSp < minSp)
                {
                    minSp = needSp;
                }
            }
        }

        return minSp;
    }

    public override int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData)
    {
        int skillId = asData.skillId;
        // Results are cached per skill id and not cleared in this class, so the first computed
        // value is reused on later calls.
        if (_cachedSkillAttackValueDic.ContainsKey(skillId)) return _cachedSkillAttackValueDic[skillId];

        float healUpRate = GetHealUpRate();
        int healUpValue = GetHealUpValue();
        int value = ActionSkillTable.CalculateAttackValueForAI(AttackValue, ActionSkillBuffRate, asData, healUpRate, healUpValue);

        _cachedSkillAttackValueDic[skillId] = value;
        return value;
    }

    // 回復スキルを持っているかどうか
    public bool IsHealer()
    {
        // The nullable field caches the answer from the first call. The card's two action skills
        // are checked first, then the two weapon skills, and the first heal skill found makes the
        // answer true.
        if (_isHealer.HasValue) return _isHealer.Value;

        int as1 = (int)unit.Card.asId1;
        if (IsHealActionSkill(as1)) { _isHealer = true; return _isHealer.Value; }

        int as2 = (int)unit.Card.asId2;
        if (IsHealActionSkill(as2)) { _isHealer = true; return _isHealer.Value; }

        if (IsHealActionSkill(weaponActionSkill1)) { _isHealer = true; return _isHealer.Value; }
        if (IsHealActionSkill(weaponActionSkill2)) { _isHealer = true; return _isHealer.Value; }

        _isHealer = false;
        return _isHealer.Value;
    }

    private bool IsHealActionSkill(int asId)
    {
        // Unknown skill ids, including negative or empty slot ids, are treated as non-heal.
        if (ActionSkillTable.Datas.ContainsKey(asId) == false) return false;

        var data = ActionSkillTable.Datas[asId];
        if (data.category == Refer.ActionSkillCategory.Heal) return true;

        return false;
    }

    public override bool IsEnemy()
    {
        // A player is an enemy if it is an enemy puppet or was created with stage enemy data.
        if (IsEnemyPuppet == true) return true;
        if (stageEnemyData != null) return true;
        return false;
    }

    public override bool IsAlive()
    {
        // An enemy puppet never counts as alive, even while not dead.
        return !IsDead() && !IsEnemyPuppet;
    }

    public bool IsRaceKillerTarget(int targetRace, int groupId)
    {
        // A race or group of 0 never matches. Otherwise the first group with this id must contain
        // a race entry equal to targetRace.
        if (targetRace == 0 || groupId == 0)
            return false;

        bool ret = false;
        RaceKillerMasterModel.Param rkm = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;
        RaceKillerMasterModel.TargetGroup group = rkm.groups.Find(grp => grp.groupId == groupId);
        if (group != null)
        {
            RaceKillerMasterModel.RaceParam race = group.raceParams.Find(rcp => rcp.race == targetRace);
            if (race != null)
            {
                ret = true;
            }
        }

        return ret;
    }

    private float getRaceKillerRateTarget(int race, int groupId)
    {
        if (race == 0 || groupId == 0)
            return 0.0f;

        float rate = 0f;
        // bFirst makes the first matching entry's rate be taken even when it is 0 or lower; after
        // that only larger rates replace it, so the highest match wins.
        bool bFirst = false;

        RaceKillerMasterModel.Param rkm = Singleton<GlobalDataManager>.I.m_RaceKillerMaster;
        RaceKillerMasterModel.TargetGroup group = rkm.groups.Find(grp => grp.groupId == groupId);
        if (group != null)
        {
            foreach (RaceKillerMasterModel.RaceParam rcp in group.raceParams)
            {
                if (rcp.race == race)
                {
                    // The ratio is a percentage, e.g. 150 becomes 1.5.
                    float _rate = (float)rcp.ratio / 100f;
                    if (rate < _rate || bFirst == false)
                    {
                        rate = _rate;
                        bFirst = true;
                    }
                }
            }
        }

        return rate;
    }

    public float GetRaceKillerRatePS(List<int> targetRaces)
    {
        float rate_value = 0f;

        // For each race-killer passive skill, the best rate among the target races is taken, and
        // these best rates are summed over skills. For example, best rates of 0.5 and 0.2 give
        // 0.7.
        foreach (RaceKillerSkillData data in psRaceKillerSkillData)
        {
            bool bFind = false;
            float tmp_value = 0f;
            bool bFirst = false;

            foreach (int race in targetRaces)
            {
                if (IsRaceKillerTarget(race, data.groupId))
                {
                    bFind = true;
                    float _value = getRaceKillerRateTarget(race, data.groupId);
                    if (tmp_value < _value || bFirst == false)
                    {
                        tmp_value = _value;
                        bFirst = true;
                    }
                }
            }

            if (bFind)
                rate_value += tmp_value;
        }

        return rate_value;
    }

    public float GetRaceKillerRateAS(List<int> targetRaces, AttackTable.HitData hitData)
    {
        float rate_value = 0f;

        // The group id for an action skill comes from the hit data's Num0, truncated to int.
        int groupId = (int)hitData.Num0;

        bool bFind = false;
        float tmp_value = 0f;
        bool bFirst = false;

        foreach (int race in targetRaces)
        {
            if (IsRaceKillerTarget(race, groupId))
            {
                bFind = true;
                float _value = getRaceKillerRateTarget(race, groupId);
                if (tmp_value < _value || bFirst == false)
                {
                    tmp_value = _value;
                    bFirst = true;
                }
            }
        }

        if (bFind)
            rate_value += tmp_value;

        return rate_value;
    }

    public float GetRaceKillerRateAdd(List<int> targetRaces, int groupId)
    {
        float rate_value = 0f;

        // A group id of 0 or lower yields 0. BuffBoostRate is added only when at least one target
        // race matched.
        if (groupId > 0)
        {
            bool bFind = false;
            float tmp_value = 0f;
            bool bFirst = false;

            foreach (int race in targetRaces)
            {
                if (IsRaceKillerTarget(race, groupId))
                {
                    bFind = true;
                    float _value = getRaceKillerRateTarget(race, groupId);
                    if (tmp_value < _value || bFirst == false)
                    {
                        tmp_value = _value;
                        bFirst = true;
                    }
                }
            }

            if (bFind)
                rate_value = tmp_value + BuffBoostRate;
        }

        return rate_value;
    }

    private void PlaySEVoice(string se)
    {
        // Voice SE is skipped entirely when the voice volume is 0 or lower.
        if (0.0f >= Singleton<GlobalDataManager>.I.m_Config.volumeVoice)
            return;

        Singleton<SoundManager>.I.PlaySE(se, false, 0f, true);
    }

    public bool IsShieldActive()
    {
        // シールドが壊れている or HPがゼロならfalse
        if (IsShieldBreak)
            return false;
        if (ShieldValue <= 0)
            return false;

        // ダウンの状態でシールド状態にするとキャラがシールド状態のまま起き上がるのを防ぐ
        int stateID = (StateContext != null && StateContext.CurrentState != null) ? StateContext.CurrentState.GetID() : -1;
        switch (stateID)
        {
        case 0:
        case 2:
            break;
        default:
            return false;
        }

        if (false == isShielding)
            return false;

        return true;
    }

    public void SetShielding(bool isEnable, bool isSync = true)
    {
        // Players with no shield capacity ignore shield requests entirely.
        if (0 >= ShieldValueMax)
            return;

        // Only in PvP is enabling refused for a broken or empty shield; elsewhere enabling goes
        // ahead regardless.
        if (Singleton<PvpManager>.IsValid())
        {
            if (isEnable == true)
            {
                if (IsShieldBreak == true || ShieldValue <= 0)
                    return;
            }
        }

        // 内部処理
        isShielding = isEnable;
        if (isEnable == true)
        {
            CreateShieldEffect();

            // With the lancer improvement, raising the shield opens the just-guard window, which
            // UpdateJustGurd closes after justGurdTime. Lowering the shield closes the window at
            // once.
            if (LancerImproveEnable == true)
            {
                // ランサー強化
                isJustGurdJudging = true;
                justGurdTimer = 0f;
            }
        }
        else
        {
            DeleteShieldEffect();

            if (LancerImproveEnable == true)
            {
                // ランサー強化
                isJustGurdJudging = false;
                justGurdTimer = 0f;
            }
        }

        // CoopManager validity is checked before its instance is used.
        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        // オンライン
        if (isCoop)
        {
            // Only locally started changes broadcast; packets received through HandleCoopEvent
            // pass isSync false.
            if (isSync)
            {
                var shield = new Coop_Model_Shield();
                shield.isShield = isEnable;
                shield.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(shield);
            }
        }
    }

    protected void CreateShieldEffect()
    {
        // Any existing effect is destroyed first, so only one shield effect is held in
        // m_ShieldEffect.
        DeleteShieldEffect();

        EffectManager.Effect effectName = EffectManager.Effect.Shield;
        if (LancerImproveEnable)
        {
            // ランサー強化
            effectName = EffectManager.Effect.Shield2;

            // このエフェクトがSEを持つので
            Singleton<SoundManager>.I.PlaySE(SoundManager.SE.skill_ch_L_01.ToString(), false, 0f, false);
        }

        m_ShieldEffect = Singleton<EffectManager>.I.Create(effectName, myTransform);
        m_ShieldEffect.Parent = myTransform;
        m_ShieldEffect.LocalPosition = Vector3.zero;
        m_ShieldEffect.isDependRotation = false;

        // The default inner color and alpha power are read from the particle materials. If several
        // particles have the property, the last one wins, and UpdateShieldEffect blends from these
        // values.
        foreach (ParticleSystem p in m_ShieldEffect.particles)
        {
            if (p.renderer.material.HasProperty("_InnerColor"))
            {
                m_ShieldEffectDefaultColor = p.renderer.material.GetColor("_InnerColor");
            }

            if (p.renderer.material.HasProperty("_AlphaPower"))
            {
                m_ShieldEffectDefaultAlphaPower = p.renderer.material.GetFloat("_AlphaPower");
            }
        }

        // The generation effect lasts 0.2 s, or justGurdTime with the lancer improvement.
        // UpdateShieldEffect then swaps it for the UpdateShield effect.
        shieldGenerateEffectTimer = 0.2f;

        if (LancerImproveEnable)
        {
            // ランサー強化
            shieldGenerateEffectTimer = Singleton<GlobalDataManager>.I.m_Player.info.justGurdTime;
        }

        // Called at once so the color and alpha match the current shield value on the first frame.
        UpdateShieldEffect();
    }

    protected void UpdateShieldEffect()
    {
        if (m_ShieldEffect == null)
            return;

        if (shieldGenerateEffectTimer > 0f)
        {
            // When the generation timer runs out, the effect is replaced and the default color and
            // alpha are read again from the new effect's materials.
            shieldGenerateEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
            if (shieldGenerateEffectTimer <= 0f)
            {
                DeleteShieldEffect();
                m_ShieldEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.UpdateShield, myTransform);
                m_ShieldEffect.Parent = myTransform;
                m_ShieldEffect.LocalPosition = Vector3.zero;
                m_ShieldEffect.isDependRotation = false;

                foreach (ParticleSystem p in m_ShieldEffect.particles)
                {
                    if (p.renderer.material.HasProperty("_InnerColor"))
                    {
                        m_ShieldEffectDefaultColor = p.renderer.material.GetColor("_InnerColor");
                    }

                    if (p.renderer.material.HasProperty("_AlphaPower"))
                    {
                        m_ShieldEffectDefaultAlphaPower = p.renderer.material.GetFloat("_AlphaPower");
                    }
                }
            }
        }

        // The hit timer counts down and is clamped at 0.
        shieldHitEffectTimer -= Singleton<TimeManager>.I.DeltaTime3D;
        if (shieldHitEffectTimer < 0f)
        {
            shieldHitEffectTimer = 0f;
        }

        foreach (ParticleSystem p in m_ShieldEffect.particles)
        {
            if (!p.renderer.material.HasProperty("_AlphaPower"))
                continue;

            var startValue = m_ShieldEffectDefaultAlphaPower;
            var endValue = 0.2f;
            // Alpha runs from the default at timer 0 to 0.2 when the timer equals its max. For
            // example, a default of 1.0 with the timer at half its max gives 0.6.
            var f = startValue + (endValue - startValue) * (shieldHitEffectTimer / shieldHitEffectTimerMax);

            p.renderer.material.SetFloat("_AlphaPower", f);
        }

        {
            Color defaultColor = Color.red;
            Color shieldDefaultColor = m_ShieldEffectDefaultColor;
            // r is the remaining shield fraction. For example, 30 of 100 gives 30% default color
            // and 70% red, with alpha fixed at 0.5, and a max of 0 or lower gives full red.
            float r = (ShieldValueMax <= 0 ? 0f : (float)ShieldValue / (float)ShieldValueMax);
            var colorA =
                shieldDefaultColor * r +
                defaultColor * (1f - r);
            colorA.a = 0.5f;

            foreach (ParticleSystem p in m_ShieldEffect.particles)
            {
                // The two ring particles keep their own colors.
                if (p.name == "Ig_ring_A" || p.name == "Ig_ring_B")
                    continue;

                if (p.renderer.material.HasProperty("_InnerColor"))
                {
                    p.renderer.material.SetColor("_InnerColor", colorA);
                }

                if (p.renderer.material.HasProperty("_TintColor"))
                {
                    p.renderer.material.SetColor("_TintColor", colorA);
                }
            }
        }
    }

    protected void DeleteShieldEffect()
    {
        if (m_ShieldEffect != null)
        {
            Singleton<EffectManager>.I.Destroy(m_ShieldEffect);
            m_ShieldEffect = null;
        }
    }

    private void UpdateJustGurd()
    {
        if (!isJustGurdJudging)
            return;

        // The window closes once the accumulated time reaches justGurdTime.
        justGurdTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (Singleton<GlobalDataManager>.I.m_Player.info.justGurdTime <= justGurdTimer)
        {
            isJustGurdJudging = false;
            justGurdTimer = 0f;
        }
    }

    public void SkipCurrentActionObject(object[] args)
    {
        PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
        if (state == null)
            return;

        // The action id playing now is captured so the coroutine stops if the state moves to
        // another action.
        StartCoroutine(SkipCurrentPlayActionObject(args, state.nowPlayingActionId));
    }

    // 任意の時に先に進めるため上書き用のコルーチンで実装
    private IEnumerator SkipCurrentPlayActionObject(object[] args, int targetActionId)
    {
        CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION condition = (CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION)args[0];

        while (true)
        {
            // The condition is checked once per frame, at the end of the frame, until the skip
            // happens or the action changes.
            yield return new WaitForEndOfFrame();

            PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
            if (state == null)
                yield break;

            if (state.nowPlayingActionId != targetActionId)
                yield break;

            switch (condition)
            {
            case CharacterStateAction.SKIP_ACTION_OBJECT_CONDITION.TARGET_DISTANCE:
                {
                    if (TargetObject == null)
                        yield break;

                    float targetDistance = (float)args[1];
                    // Distance is measured to the target's surface, i.e. the center distance minus
                    // the radius. For example, 5 apart with radius 1.5 gives 3.5, which skips when
                    // targetDistance is 4.
                    float distance = (TargetObject.myTransform.position - myTransform.position).magnitude - TargetObject.GetRadius();
                    if (targetDistance > distance)
                    {
                        // This calls the int overload, which tells the current action state to
                        // skip the action object.
                        SkipCurrentPlayActionObject(targetActionId);
                        yield break;
                    }
                }
                break;

            // Any other condition ends the coroutine at once.
            default:
                yield break;
            }
        }
    }

    private void SkipCurrentPlayActionObject(int targetActionId)
    {
        PlayerStateAction state = StateContext.CurrentState as PlayerStateAction;
        if (state == null)
            return;

        state.SkipCurrentActionObject(targetActionId);
    }

    public void SetCanUserControll()
    {
        // These three methods set the two UserController flags in different pairs; other
        // controller types are left untouched.
        UserController user = controller as UserController;
        if (user == null)
            return;

        user.CanControll = true;
        user.FixedPosition = false;
    }

    public void SetCanUserControllFixedPos()
    {
        UserController user = controller as UserController;
        if (user == null)
            return;

        user.CanControll = true;
        user.FixedPosition = true;
    }

    public void ResetCanUserControll()
    {
        UserController user = controller as UserController;
        if (user == null)
            return;

        user.CanControll = false;
        user.FixedPosition = false;
    }

    public void StartTapOnSkill(object[] args)
    {
        // args[0] is a comma-separated index list and args[1] the time limit. Only negative
        // entries are dropped, and an entry that fails to parse becomes 0 and is kept. For
        // example, "3,-1,5" yields [3,5].
        var indexes = (string)args[0];
        var limitTime = (float)args[1];

        IsTouchableOnSkill = true;
        foreach (var index in indexes.Split(','))
        {
            int i = -1;
            int.TryParse(index, out i);
            if (0 <= i)
            {
                tapIndexes.Add(i);
            }
        }
        // tapIndexes is appended to rather than replaced here, so it depends on EndTapOnSkill
        // having cleared it.
        maxTapNumOnSkill = tapIndexes.Count();
        touchableLimitTime = limitTime;

        var user = controller as UserController;
        if (user != null)
            user.OnShortTapDelegate += OnTapOnSkill;
    }

    private void OnTapOnSkill(Vector2 pos)
    {
        if (!IsTouchableOnSkill)
            return;
        if (!IsSkillPlaying)
            return;

        CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
        if (stateAction == null)
            return;

        // Once the allowed taps are used up, the next tap closes the window instead of playing
        // anything.
        if (maxTapNumOnSkill <= tapNumOnSkill)
        {
            StopTapOnSkill();
            return;
        }

        // Only the first tap caches the current action object, before any tap action plays.
        if (tapNumOnSkill == 0)
        {
            stateAction.CacheCurrentActionObject();
        }
        tapNumOnSkill++;

        // The tap count picks the action, e.g. the second tap plays tapIndexes[1].
        int index = tapIndexes[tapNumOnSkill - 1];
        stateAction.PlayTapActionObject(index);

        if (Singleton<CoopManager>.I.IsCoop)
        {
            // Only the owning copy broadcasts. Version 1 with invalid time 0 marks this tap mode
            // for OnPuppetTapOnSkill.
            if (IsOriginal || IsStandalone)
            {
                var skillTapModel = new Coop_Model_SkillTouch();
                skillTapModel.index = index;
                skillTapModel.invalidTime = 0f;
                skillTapModel.version = 1;
                skillTapModel.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
                Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(skillTapModel);
            }
        }
    }

    private void OnPuppetTapOnSkill(int index, float invalidTime, int version)
    {
        CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
        if (stateAction == null)
            return;

        // Version 2 comes from the StartTapOnSkill2 mode. A miss with forceEndFlag ends any tap
        // action playing; otherwise the first packet caches the action object and opens that mode.
        if (2 == version) // 自由入力の次
        {
            var is_miss = (index == MISS_ACTION_INDEX);
            if (is_miss && forceEndFlag)
            {
                if (stateAction.IsPlayingTapActionObject()) stateAction.EndTapActionObject();
            }
            else if (tapNumOnSkill == 0)
            {
                stateAction.CacheCurrentActionObject();
                IsTouchableOnSkill2 = true;
            }

            IsSkipMissAction = true;

            // A miss still plays its action but does not count as a tap.
            if (false == is_miss) tapNumOnSkill++;

            PlayTapAction(stateAction, index, invalidTime);
        }
        else
        {
            // For other versions the index comes from the packet rather than from tapIndexes, and
            // the count is checked against maxTapNumOnSkill as on the owner.
            if (tapNumOnSkill == 0)
            {
                stateAction.CacheCurrentActionObject();
                IsTouchableOnSkill = true;
            }

            if (maxTapNumOnSkill <= tapNumOnSkill)
            {
                StopTapOnSkill();
                return;
            }

            tapNumOnSkill++;

            stateAction.PlayTapActionObject(index);
        }
    }

    public void StopTapOnSkill()
    {
        // The flag is cleared before the reset, so any tap arriving later is ignored by
        // OnTapOnSkill.
        IsTouchableOnSkill = false;
        EndTapOnSkill();

        var user = controller as UserController;
        if (user != null)
            user.OnShortTapDelegate -= OnTapOnSkill;
    }

    private void UpdateTouchableStateOnSkill()
    {
        // The window closes once the accumulated time reaches touchableLimitTime.
        touchableTimer += Singleton<TimeManager>.I.DeltaTime3D;
        if (touchableTimer >= touchableLimitTime)
        {
            StopTapOnSkill();
        }

        // AIを受け持つスキルも実装する場合はここで上記条件を満たしたら、OnTapOnSkillを叩く
        if (controller is FriendAIController)
        {
            // Friend AI taps at even intervals. For example, a 3 s limit with 3 taps gives taps at
            // 1 s and 2 s, and at 3 s the window has already been closed above.
            var interval = touchableLimitTime / maxTapNumOnSkill;
            if (touchableTimer >= (tapNumOnSkill + 1) * interval)
            {
                OnTapOnSkill(Vector2.zero);
            }
        }
    }

    private void EndTapOnSkill()
    {
        // Resets every counter and timer and ends the current tap action object, if the state is
        // an action state.
        tapIndexes.Clear();
        tapNumOnSkill = 0;
        maxTapNumOnSkill = 0;
        touchableLimitTime = 0f;
        touchableTimer = 0f;

        var stateAction = StateContext.CurrentState as CharacterStateAction;
        if (stateAction != null)
        {
            stateAction.EndTapActionObject();
        }
    }

    bool IsTouchableOnSkill2 { get; set; }
    bool IsStartMissAction { get; set; }
    bool IsSkipMissAction { get; set; }

    private void TapSkillSetup(string indexes, string tapInvalidTime, float limitTime)
    {
        // The index list and the invalid-time list are read pairwise, up to the shorter length.
        // For example, "0,4,6" with "0.5,0.5" gives indexes [0,4] and times [0.5,0.5], and an
        // unparsable entry becomes 0 in either list.
        var index_array = indexes.Split(',');
        var invalid_time_array = tapInvalidTime.Split(',');

        int count = index_array.Length;
        if (count != invalid_time_array.Length)
        {
            count = Mathf.Min(count, invalid_time_array.Length);
        }

        for(int i = 0; i < count; i++)
        {
            var index_str = index_array[i];
            int index = -1;
            int.TryParse(index_str, out index);
            if (0 <= index)
            {
                tapIndexes.Add(index);
            }

            var invalid_time_str = invalid_time_array[i];
            float invalid_time = 0f;
            float.TryParse(invalid_time_str, out invalid_time);
            if (0.0f <= invalid_time)
            {
                tapInvalidLimitTimeList.Add(invalid_time);
            }
        }

        var action_count = tapIndexes.Count();

        maxTapNumOnSkill = action_count;
        touchableLimitTime = limitTime;

        touchableTimer = 0f;
        tapInvalidTimer = 0f;
    }

    private void EndTapOnSkill2()
    {
        // tapNum is saved before the reset because it decides which delegate to remove, the same
        // test StartTapOnSkill2 used when adding it.
        var prevTapNum = tapNum;

        EndTapOnSkill();

        tapInvalidLimitTimeList.Clear();
        tapInvalidTimer = 0f;

        tapNum = 0;
        successTime = 0f;
        missNum = 0;
        forceEndFlag = false;

        IsTouchableOnSkill2 = false;
        IsStartMissAction = false;
        IsSkipMissAction = false;

        var user = controller as UserController;
        if (user != null)
        {
            if (2 == prevTapNum)
            {
                user.OnDFShortTapDelegate -= OnTapOnSkill2;
            }
            else
            {
                user.OnShortTapDelegate -= OnTapOnSkill2;
            }
        }
    }

    public void CheckStatusAction(object[] args)
    {
        var status = (Refer.Status)args[0];
        var actionId = (int)args[1];

        var chara = GetStatus(status);
        // The skill plays only if GetStatus returns something, a state context exists, the current
        // state is not predation and actionId is positive. The action skill is restarted and the
        // player set idle first.
        if (null != chara && null != StateContext && !(StateContext.CurrentState is CharacterStatePredation) && 0 < actionId)
        {
            ActionSkillReStart();
            Idle();
            PlaySkill(actionId);
        }
    }

    public void StartTapOnSkill2(object[] args)
    {
        var indexes = (string)args[0];
        var tapInvalidTime = (string)args[1];
        var limitTime = (float)args[2];
        // args[3] to args[6] are kept in fields that EndTapOnSkill2 later resets.
        tapNum = (int)args[3];
        successTime = (float)args[4];
        missNum = (int)args[5];
        forceEndFlag = (bool)args[6];

        TapSkillSetup(indexes, tapInvalidTime, limitTime);

        // At least two indexes are needed and the first must be 0; otherwise the mode stops at
        // once with the miss action skipped.
        if ((1 >= maxTapNumOnSkill) || (0 != tapIndexes[0]))
        {
            IsSkipMissAction = true;
            StopTapOnSkill2();
            return;
        }
        // The leading entry is excluded from the count, e.g. "0,3,5" gives 2 taps.
        maxTapNumOnSkill--;


        var user = controller as UserController;
        if (user != null)
        {
            // A tapNum of 2 hooks the DF short tap delegate instead of the normal one.
            if (2 == tapNum)
            {
                user.OnDFShortTapDelegate += OnTapOnSkill2;
            }
            else
            {
                user.OnShortTapDelegate += OnTapOnSkill2;
            }
        }

        IsTouchableOnSkill2 = true;
        IsStartMissAction = false;
        IsSkipMissAction = false;
    }
}
