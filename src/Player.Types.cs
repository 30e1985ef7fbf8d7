/*
 * Implements several unrelated pieces of player behaviour, followed by two shadow-clone
 * components. The tap phase of skill 2 moves through timers and flags shared by OnTapOnSkill2,
 * StopTapOnSkill2 and the per-frame UpdateTouchableStateOnSkill2. A requested miss is only
 * recorded in IsStartMissAction and is played on the next update. Other members handle on-kill
 * HP/SP/buff gains, quest handicaps and banned skill slots, penetration rules merged from passive
 * skills, pulling opponents toward the player, and carrying objects with coop packets. ShadowClone
 * ignores hits during a guarantee time and then vanishes on hostile contact; ShadowCloneChase
 * fires one bullet and destroys itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class Player : Character
{
    /// <summary>
    /// Handles one tap during the skill-2 touch window. tapNumOnSkill is incremented before it is
    /// used as an index, so entry 1 belongs to the first tap and entry maxTapNumOnSkill to the
    /// last. Both tap arrays therefore need at least maxTapNumOnSkill + 1 entries.
    /// </summary>
    private void OnTapOnSkill2(Vector2 pos)
    {
        // Once the miss action has played, later taps are ignored.
        if (IsSkipMissAction)
        {
            return;
        }
        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;
        if (!CheckTapAction(csa))
        {
            return;
        }
        // A tap after the last allowed one ends the phase instead of playing.
        if (maxTapNumOnSkill <= tapNumOnSkill)
        {
            StopTapOnSkill2();
            return;
        }
        // A tap that comes before successTime only flags a miss, which the next update plays. For
        // example, with successTime 0.5 and touchableTimer 0.3 the tap becomes a miss.
        if (successTime > touchableTimer)
        {
            IsStartMissAction = true;
            return;
        }
        // On the first successful tap the current action object is cached, before any tap action
        // replaces it.
        if (tapNumOnSkill == 0)
        {
            csa.CacheCurrentActionObject();
        }
        tapNumOnSkill++;
        int index = tapIndexes[tapNumOnSkill];
        float invalid = tapInvalidLimitTimeList[tapNumOnSkill];
        PlayTapAction(csa, index, invalid, true);
    }

    /// <summary>
    /// Plays the miss entry of the tap tables. It returns false when the tap checks fail, and the
    /// caller then drops the pending miss without marking it as played.
    /// </summary>
    private bool OnTapOnMiss()
    {
        CharacterStateAction csa = StateContext.CurrentState as CharacterStateAction;
        if (!CheckTapAction(csa))
        {
            return false;
        }
        // With forceEndFlag set, a tap action that is still playing is ended first so the miss can
        // start. Otherwise the action is cached only if no tap has happened yet, matching
        // OnTapOnSkill2.
        if (forceEndFlag)
        {
            if (csa.IsPlayingTapActionObject())
            {
                csa.EndTapActionObject();
            }
        }
        else if (tapNumOnSkill == 0)
        {
            csa.CacheCurrentActionObject();
        }
        int index = tapIndexes[MISS_ACTION_INDEX];
        float invalid = tapInvalidLimitTimeList[MISS_ACTION_INDEX];
        PlayTapAction(csa, index, invalid, true);
        return true;
    }

    /// <summary>
    /// Taps are accepted only while all four conditions hold. The last one, a positive
    /// tapInvalidTimer, is the cooldown that PlayTapAction sets after each tap.
    /// </summary>
    private bool CheckTapAction(CharacterStateAction csa)
    {
        if (csa == null)
        {
            return false;
        }
        if (!IsTouchableOnSkill2)
        {
            return false;
        }
        if (!IsSkillPlaying)
        {
            return false;
        }
        if (tapInvalidTimer > 0f)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Starts the tap action and the cooldown. The cooldown is also subtracted from touchableTimer,
    /// which pushes the window end and the successTime check back by the same amount. For example,
    /// with timer 1.0 and invalidTime 0.4 the timer drops to 0.6.
    /// </summary>
    private void PlayTapAction(CharacterStateAction csa, int index, float invalidTime, bool isSendPacket = true)
    {
        csa.PlayTapActionObject(index);
        tapInvalidTimer = invalidTime;
        touchableTimer -= invalidTime;
        // Only the original or standalone character broadcasts in coop, so copies of this player
        // do not echo the event. The version field is the literal 2, the same value as
        // TapSkillVersion.eTapSkillVer_2.
        if (isSendPacket && Singleton<CoopManager>.I.IsCoop && (IsOriginal || IsStandalone))
        {
            Coop_Model_SkillTouch req = new Coop_Model_SkillTouch();
            req.index = index;
            req.invalidTime = invalidTime;
            req.version = 2;
            req.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SkillTouch>(req, true, null);
        }
    }

    /// <summary>
    /// Ends the tap phase, but too few taps first force the miss action. For example, with missNum
    /// 2, two taps set IsStartMissAction. After the miss plays, IsSkipMissAction lets the next call
    /// reach EndTapOnSkill2.
    /// </summary>
    public void StopTapOnSkill2()
    {
        if (!IsTouchableOnSkill2)
        {
            return;
        }
        if (tapNumOnSkill <= missNum && !IsSkipMissAction)
        {
            IsStartMissAction = true;
            return;
        }
        EndTapOnSkill2();
    }

    /// <summary>
    /// Runs once per frame during the touch window. A pending miss is handled before the timers
    /// move.
    /// </summary>
    private void UpdateTouchableStateOnSkill2()
    {
        if (IsStartMissAction)
        {
            // If the miss plays, this frame ends without advancing any timer. If it fails, the
            // flag is cleared and the frame continues normally.
            if (OnTapOnMiss())
            {
                IsSkipMissAction = true;
                IsStartMissAction = false;
                return;
            }
            IsStartMissAction = false;
        }
        float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
        touchableTimer += deltaTime;
        if (tapInvalidTimer > 0f)
        {
            tapInvalidTimer -= deltaTime;
        }
        // A timeout goes through StopTapOnSkill2, so it can still turn into a miss that the next
        // frame plays.
        if (touchableTimer >= touchableLimitTime)
        {
            StopTapOnSkill2();
        }
        // AI-controlled friends tap by themselves at evenly spaced times. With touchableLimitTime
        // 3 and maxTapNumOnSkill 5, rate is 0.6, so the next tap is due once the timer reaches
        // taps × 0.6. Taps never come before successTime. Because each tap lowers the timer by its
        // cooldown, real spacing can be longer than rate.
        if (controller as FriendAIController != null)
        {
            float rate = touchableLimitTime / ((float)maxTapNumOnSkill);
            if (touchableTimer >= ((float)tapNumOnSkill) * rate)
            {
                if (successTime > touchableTimer)
                {
                    return;
                }
                OnTapOnSkill2(Vector2.zero);
            }
        }
    }

    /// <summary>
    /// Marks the RuleNoChange status as changed when the player has one. Otherwise it does nothing.
    /// </summary>
    public void enableRuleNoChange()
    {
        if (GetStatus(Refer.Status.RuleNoChange) == null)
        {
            return;
        }
        CharacterStatusRuleNoChange status = GetStatus(Refer.Status.RuleNoChange) as CharacterStatusRuleNoChange;
        status.setChanged();
    }

    /// <summary>
    /// A null victim grants nothing. Any other kill applies the same gains as a direct OnKillGain
    /// call.
    /// </summary>
    public void OnKill(Character character)
    {
        if (character == null)
        {
            return;
        }
        OnKillGain();
    }

    /// <summary>
    /// The HP/SP gain and the kill buff are checked separately, so either one can apply without the
    /// other.
    /// </summary>
    public void OnKillGain()
    {
        if (hasKIllGain)
        {
            GainHP();
            GainSP();
        }
        if (hasKillBuff)
        {
            GainBuff();
        }
    }

    private bool IsGainBuffValid()
    {
        return (hasKillBuff && OnKillBuff != null);
    }

    /// <summary>
    /// The effect is spawned only when StackBuff reports a change to the stack. It is parented at
    /// the player's origin with unit scale and does not follow the player's rotation.
    /// </summary>
    private void GainBuff()
    {
        if (!IsGainBuffValid())
        {
            return;
        }
        bool updated = OnKillBuff.StackBuff();
        if (updated)
        {
            int effectId = 0x5d9;
            EffectController controller = Singleton<EffectManager>.I.Create(effectId, this.myTransform);
            if (controller != null)
            {
                controller.Parent = this.myTransform;
                controller.LocalPosition = Vector3.zero;
                controller.LocalScale = Vector3.one;
                controller.isDependRotation = false;
            }
        }
    }

    /// <summary>
    /// The amount is MaxHp × hpKillGainRate + hpKillGainValue, converted to int by Util.Ftoi. For
    /// example, 1000 × 0.05 + 10 gives a heal of 60. A negative result deals that much damage to
    /// the player instead, and zero does nothing.
    /// </summary>
    private void GainHP()
    {
        int hpGain = Util.Ftoi((((float) MaxHp) * hpKillGainRate) + hpKillGainValue);
        if (hpGain > 0)
        {
            HealData healData = new HealData(hpGain, true, Refer.AttackTarget.Myself);
            Heal(healData);
        }
        else if (hpGain <= -1)
        {
            // The negative gain becomes a self-inflicted damage packet using the player's own
            // defence, marked IsDestruct.
            int damage = Mathf.Abs(hpGain);
            AttackCollision.Attack info = new AttackCollision.Attack();
            info.AttackValue = damage;
            DamageData damageData = new DamageData();
            damageData.Setup(info, null, -1, this.defence, null, false, true, false, DamageFont.ColorType.ToUser, true);
            damageData.IsDestruct = true;
            this.Damage(damageData);
        }
    }

    private void GainSP()
    {
        // Works like GainHP, with MaxSp converted to int first. A positive amount heals SP, and a
        // negative one removes SP through SpDamage.
        int spGain = Util.Ftoi((((int) MaxSp) * spKillGainRate) + spKillGainValue);
        if (spGain > 0)
        {
            Refer.AttackTarget target = Refer.AttackTarget.Myself;
            SpHealData healData = new SpHealData(spGain, true, target, this);
            this.SpHeal(healData, false, true, false);
        }
        else if (spGain <= -1)
        {
            SpDamageData damageData = new SpDamageData(Mathf.Abs(spGain), true, Refer.AttackTarget.Myself, default(Vector3));
            this.SpDamage(damageData);
        }
    }

    /// <summary>
    /// Mental upsage works only while it is enabled and its parameter object exists.
    /// OnHitAttackMentalUpsage forwards hits only in that case.
    /// </summary>
    public bool IsMentalUpsageValid()
    {
        return (isEnableMentalUpsage && paramMentalUpsage != null);
    }

    public void OnHitAttackMentalUpsage(int skillId)
    {
        if (IsMentalUpsageValid())
        {
            paramMentalUpsage.OnHitAttack(skillId);
        }
    }

    /// <summary>
    /// Reloads the handicap from the in-game manager each time it is called. When no valid handicap
    /// applies, stats and the ban list are left as they are.
    /// </summary>
    public void SetupHandicap()
    {
        questHandicap = null;
        if (Singleton<InGameManager>.IsValid())
        {
            questHandicap = Singleton<InGameManager>.I.generate.handicap;
        }

        if ((questHandicap != null) && questHandicap.IsHandicap)
        {
            if (questHandicap.IsHandicapHP)
            {
                // Starting HP is clamped to the range 1..MaxHp, so an InitHP of 0 still leaves 1
                // HP.
                Hp = Mathf.Max(1, (int)questHandicap.InitHP);
                if (Hp > MaxHp)
                {
                    Hp = MaxHp;
                }
            }

            if (questHandicap.IsHandicapSP)
            {
                // Starting SP is clamped to the range 0..MaxSp.
                Sp = (XorInt)(Mathf.Max(0, (int)questHandicap.InitSP));
                if ((int)Sp > (int)MaxSp)
                {
                    Sp = MaxSp;
                }
            }

            // A zero AddSPR keeps the current handicapSpr rather than resetting it.
            if ((int)questHandicap.AddSPR != 0)
            {
                handicapSpr = (int)questHandicap.AddSPR;
            }

            SetBanSkill();
        }
    }

    /// <summary>
    /// Rebuilds the banned slot list from the four action-skill slots, 0 to 3.
    /// </summary>
    private void SetBanSkill()
    {
        if (questHandicap == null)
        {
            return;
        }
        HandicapBanSkillSlotList.Clear();
        handicapSkillBanned = false;
        for (int i = 0; i < 4; i++)
        {
            int skillId = GetSlotActionSkillId(i);
            // A negative skill ID means the slot is empty. A non-negative ID is used directly as
            // an index into ActionSkillTable.Datas.
            if (skillId >= 0)
            {
                ActionSkillTable.Data actionSkill = ActionSkillTable.Datas[skillId];
                // Only these four categories can be banned. A skill in any other category is never
                // added.
                switch (actionSkill.category)
                {
                    case Refer.ActionSkillCategory.Heal:
                    {
                        if (questHandicap.IsBanOnHeal)
                        {
                            AddBanSlot(i);
                        }
                        break;
                    }
                    case Refer.ActionSkillCategory.NearAttack:
                    {
                        if (questHandicap.IsBanOnNearAttack)
                        {
                            AddBanSlot(i);
                        }
                        break;
                    }
                    case Refer.ActionSkillCategory.FarAttack:
                    {
                        if (questHandicap.IsBanOnFarAttack)
                        {
                            AddBanSlot(i);
                        }
                        break;
                    }
                    case Refer.ActionSkillCategory.Reinforcement:
                    {
                        if (questHandicap.IsBanOnReinforcement)
                        {
                            AddBanSlot(i);
                        }
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps each slot at most once. handicapSkillBanned turns true as soon as one slot is banned.
    /// </summary>
    private void AddBanSlot(int slotNo)
    {
        if (!HandicapBanSkillSlotList.Contains(slotNo))
        {
            HandicapBanSkillSlotList.Add(slotNo);
            handicapSkillBanned = true;
        }
    }

    /// <summary>
    /// IsBanSkillBySlotNo simply checks whether the slot is in the banned list.
    /// </summary>
    public bool IsBanSkillBySlotNo(int slotNo)
    {
        if (HandicapBanSkillSlotList.Contains(slotNo))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Merges a passive skill's penetration type into m_penetrateType, keeping the strongest one.
    /// The order from strongest is ALWAYS_IGNORE_REGIST, ALWAYS, ONCRITICAL_IGNORE_REGIST,
    /// ONCRITICAL, then NONE. For example, with ONCRITICAL already set, an ALWAYS skill upgrades
    /// it, and a later ONCRITICAL skill leaves ALWAYS in place.
    /// </summary>
    private void UpdatePassiveSkillPenetrate(PassiveSkill ps)
    {
        switch (m_penetrateType)
        {
            case PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST:
                return;
            case PassiveSkill.PenetrateType.ALWAYS:
                if (ps.penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST)
                {
                    m_penetrateType = ps.penetrateType;
                }
                break;
            case PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST:
                if ((ps.penetrateType != PassiveSkill.PenetrateType.NONE) && (ps.penetrateType != PassiveSkill.PenetrateType.ONCRITICAL))
                {
                    m_penetrateType = ps.penetrateType;
                }
                break;
            case PassiveSkill.PenetrateType.ONCRITICAL:
                if (ps.penetrateType != PassiveSkill.PenetrateType.NONE)
                {
                    m_penetrateType = ps.penetrateType;
                }
                break;
            // From NONE, or any value not listed, the incoming type is taken as it is.
            default:
                m_penetrateType = ps.penetrateType;
                break;
        }
    }

    /// <summary>
    /// Both ALWAYS types always penetrate, and both ONCRITICAL types penetrate only on a critical
    /// hit.
    /// </summary>
    public override bool IsPenetrate(bool IsCritical)
    {
        if ((m_penetrateType == PassiveSkill.PenetrateType.ALWAYS) || (m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST))
        {
            return true;
        }
        if ((m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL) || (m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST))
        {
            return IsCritical;
        }
        return false;
    }

    /// <summary>
    /// Only the two IGNORE_REGIST types penetrate weapon resistance, and the ONCRITICAL one only on
    /// a critical hit.
    /// </summary>
    public override bool IsPenetrateWeaponRegist(bool IsCritical)
    {
        if (m_penetrateType == PassiveSkill.PenetrateType.ALWAYS_IGNORE_REGIST)
        {
            return true;
        }
        if (m_penetrateType == PassiveSkill.PenetrateType.ONCRITICAL_IGNORE_REGIST)
        {
            return IsCritical;
        }
        return false;
    }

    /// <summary>
    /// A player cannot be pushed while it has no current state or is in a cannon warp or capsule
    /// state. UpdateAttracted also uses this check to skip such players.
    /// </summary>
    public override bool IsEnablePush()
    {
        if (this.StateContext.CurrentState == null)
        {
            return false;
        }
        if ((this.StateContext == null) || (this.StateContext.CurrentState == null))
        {
            return false;
        }
        switch (((Character.StateID)this.StateContext.CurrentState.GetID()))
        {
            case Character.StateID.StandbyCannonWarp:
                return false;

            case Character.StateID.CannonWarp:
                return false;

            case Character.StateID.InCapsule:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Rotation is blocked only without a current state or while standing by for a cannon warp.
    /// </summary>
    protected override bool IsEnableRotate()
    {
        if (this.StateContext.CurrentState == null)
        {
            return false;
        }
        switch (((Character.StateID)this.StateContext.CurrentState.GetID()))
        {
            case Character.StateID.StandbyCannonWarp:
                return false;
        }
        return true;
    }

    /// <summary>
    /// Unpacks the argument array: a bool, a radius and a speed, plus an optional local offset at
    /// index 3. The offset is rotated into world space using the player's rotation at the moment of
    /// the call, so later turning does not move it.
    /// </summary>
    protected void Attracted(object[] args)
    {
        bool isAttracted = (bool)args[0];
        float attractRadius = (float)args[1];
        float attractSpeed = (float)args[2];
        Vector3 attractOffset = Vector3.zero;
        if (3 < args.Length)
        {
            Vector3 offset = (Vector3)args[3];
            offset = myTransform.rotation * offset;
            attractOffset = offset;
        }
        Attracted(isAttracted, attractRadius, attractSpeed, attractOffset);
    }

    /// <summary>
    /// Only toggles the flag, keeping the radius, speed and offset from the last full call.
    /// </summary>
    protected void Attracted(bool isAttracted)
    {
        this.isAttracted = isAttracted;
    }

    protected void Attracted(bool isAttracted, float attractRadius, float attractSpeed, Vector3 attractOffset)
    {
        this.isAttracted = isAttracted;
        this.attractRadius = attractRadius;
        this.attractSpeed = attractSpeed;
        this.attractOffset = attractOffset;
    }

    /// <summary>
    /// While attraction is on, pulls the opposing side each frame toward the player position plus
    /// attractOffset. On the user team that means enemies; otherwise it means user players.
    /// </summary>
    protected void UpdateAttracted()
    {
        if (!isAttracted)
        {
            return;
        }
        List<Character> enemies = (TeamID == InGameManager.GetUserTeamId()) ? 
                                   Singleton<CharacterManager>.I.GetEnemies() : Singleton<CharacterManager>.I.GetUserPlayers();
        if (enemies == null)
        {
            return;
        }
        // A radius of zero or less disables the distance filter, so every opponent is pulled.
        if (0f < attractRadius)
        {
            enemies = enemies.FindAll((Character o) =>
            {
                return IsInsideRadius(o, attractOffset, attractRadius);
            });
        }
        foreach (Character enemy in enemies)
        {
            if (enemy == null) continue;
			if (!enemy.gameObject.activeInHierarchy) continue;
			if (enemy.IsDead()) continue;
			if (!enemy.characterController.enabled) continue;
			if (!enemy.IsAttractEnabled) continue;
			if (!enemy.IsHitMode()) continue;
			if (enemy is Player && !enemy.IsEnablePush()) continue;
			// Height is dropped so the pull is horizontal only.
			Vector3 offset = (myTransform.position + attractOffset) - enemy.myTransform.position;
			offset.y = 0f;
			// The step is capped at attractSpeed. At a distance of 5 with speed 2 the velocity has
			// length 2, while at a distance of 1 the raw offset is used. SimpleMove treats this as
			// a speed per second and adds gravity.
			Vector3 velocity = (attractSpeed < offset.magnitude) ? (offset.normalized * attractSpeed) : offset;
			enemy.characterController.SimpleMove(velocity);
        }
    }

    public void OnAppear()
    {
        CharacterStatusOrchestraBuff.CheckBGM(this);
    }

    /// <summary>
    /// Passing true takes the character out of the "Telepo" layer only if it is currently in it.
    /// The layer goes back to "Player" or "Monster", and the "HitForOtherChara" child is
    /// re-enabled.
    /// </summary>
    private void SetTelepoMode(bool bHit)
    {
        if (bHit)
        {
            if (base.gameObject.layer == LayerMask.NameToLayer("Telepo"))
            {
                base.gameObject.layer = LayerMask.NameToLayer(!IsEnemy() ? "Player" : "Monster");
                base.transform.FindChild("HitForOtherChara").gameObject.SetActive(true);
            }
        }
        else
        {
            // Passing false always moves the character to "Telepo", but the hit child is disabled
            // only for enemies.
            base.gameObject.layer = LayerMask.NameToLayer("Telepo");
            if (IsEnemy())
            {
                base.transform.FindChild("HitForOtherChara").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Both overloads return false when the player has no ShadowCloneStand status. Otherwise the
    /// status decides whether the attack and hit IDs belong to the stand.
    /// </summary>
    public bool IsStandAttackStatus(StatusData status)
    {
        CharacterStatusShadowCloneStand stand = GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
        return (stand != null && stand.IsStandAttack(status.AttackId, status.HitId));
    }

    public bool IsStandAttackStatus(int attackId, int hitId)
    {
        CharacterStatusShadowCloneStand stand = GetStatus(Refer.Status.ShadowCloneStand) as CharacterStatusShadowCloneStand;
        return (stand != null && stand.IsStandAttack(attackId, hitId));
    }

    /// <summary>
    /// Any user charge is reset first. The carrying status is then built from the object's first
    /// hit data and tied to the object ID before it is added. The object is notified after that,
    /// and the player switches to idle.
    /// </summary>
    public override void PickUpCarryableObject(CarryableObjectBase co)
    {
        UserController uc = controller as UserController;
        if (uc != null)
        {
            uc.ResetCharge();
        }
        CharacterStatusCarrying status = SetupCarrying(co.AttackData.hitDatas[0]);
        status.setCarryableObject(co.objectId);
        AddStatus(status);
        co.OnPickedUpObject();
        PlayMotionIdle();
    }

    /// <summary>
    /// The object is looked up by ID and may no longer exist. Idle is forced only if the player is
    /// still alive.
    /// </summary>
    public override void LoseCarryableObject(int carryableObjectId, bool foceIdleMotion, bool foceDamage)
    {
        CarryableObjectBase co = Singleton<StageManager>.I.GetCarryableObject(carryableObjectId);
        if (co != null)
        {
            co.ForceDamage = foceDamage;
            co.OnLoseObject();
        }
        if (foceIdleMotion && !IsDead())
        {
            PlayMotionIdle();
        }
    }

    /// <summary>
    /// isCarrying is true only with a Carrying status whose EnableCarrying is set.
    /// </summary>
    public override bool isCarrying()
    {
        CharacterStatusCarrying status = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if ((status != null) && status.EnableCarrying)
        {
            return true;
        }
        return false;
    }

    public override void setCarryingLoseFoceIdele(bool foceIdle)
    {
        CharacterStatusCarrying status = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if (status != null)
        {
            status.FoceIdleMotion = foceIdle;
        }
    }

    public override void setCarryingLoseFoceDamage(bool foceDamage)
    {
        CharacterStatusCarrying status = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if (status != null)
        {
            status.FoceDamage = foceDamage;
        }
    }

    /// <summary>
    /// Picking up is refused during an action skill, while returning or appearing, while already
    /// carrying, or when dead.
    /// </summary>
    public override bool IsValidCarrying()
    {
        bool hasValid = true;
        if (IsDuringActionSkill())
        {
            hasValid = false;
        }
        if (IsReturning || IsAppearing)
        {
            hasValid = false;
        }
        if (isCarrying())
        {
            hasValid = false;
        }
        if (IsDead())
        {
            hasValid = false;
        }
        return hasValid;
    }

    /// <summary>
    /// A status with IsKeepCarry blocks removal entirely. In coop the current position is
    /// broadcast, and the local removal then uses that same position.
    /// </summary>
    public override void RemoveCarrying()
    {
        CharacterStatusCarrying status = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if ((status != null) && status.IsKeepCarry)
        {
            return;
        }
        bool isValid = Singleton<CoopManager>.IsValid();
        bool isCoop = isValid && Singleton<CoopManager>.I.IsCoop;
        if (isCoop)
        {
            Coop_Model_RemoveCarrying req = new Coop_Model_RemoveCarrying();
            req.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
            req.CarryableObjectPos = myTransform.position;
            Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_RemoveCarrying>(req, true, null);
        }
        this.RemoveCarryingImpl(this.myTransform.position);
    }

    /// <summary>
    /// The object ID is read from the status before RemoveStatus runs, because after removal there
    /// is no status left to find the object. The object is moved to the given position if it still
    /// exists.
    /// </summary>
    public override void RemoveCarryingImpl(Vector3 carryableObjectTransformPos)
    {
        CharacterStatusCarrying status = GetStatus(Refer.Status.Carrying) as CharacterStatusCarrying;
        if (status != null)
        {
            CarryableObjectBase co = Singleton<StageManager>.I.GetCarryableObject(status.ObjectId);
            if (co != null)
            {
                co.MoveTransformPosition = carryableObjectTransformPos;
            }
        }
        RemoveStatus(Refer.Status.Carrying);
    }

    /// <summary>
    /// Player-specific state IDs. ShadowCloneChase compares the owner's current state against
    /// Attack and AttackEnd.
    /// </summary>
    public enum StateID
    {
        Attack = 0x1f,
        AttackEnd = 0x20,
        Skill = 0x21,
        Max = 0x22
    }

    private enum TapSkillVersion
    {
        eTapSkillVer_1 = 1,
        eTapSkillVer_2 = 2
    }

    private class PassiveSkillCondition
    {
        public int invokeHp;
        public float invokeHpRate;
        public float boostRate;
    }

    private class PassiveSkillMultiCondition
    {
        public int invokeHp;
        public float invokeHpRate;
        public float boostRate;
        public float atkBoostRate;
        public float defBoostRate;
        public float hitBoostRate;
        public float atkSpeedBoostRate;
        public float moveSpeedBoostRate;
        public float spBoostRate;
    }

    private class PassiveSkillMultiSpCondition
    {
        public int invokeSp;
        public float invokeSpRate;
        public float attackBoostRate;
        public float actionBoostRate;
    }

    /// <summary>
    /// Holds the stat increases a passive skill applies under a target status.
    /// </summary>
    private class StatusAilmentCondition
    {
        public Refer.Status targetStatus;
        public int atkUpValue;
        public int defUpValue;
        public int hitUpValue;
        public float atkUpRate;
        public float defUpRate;
        public float hitUpRate;
        public float atkSpdRate;
        public float moveSpdRate;
        public float actionSkillUpRate;

        public StatusAilmentCondition(PassiveSkill ps)
        {
            this.targetStatus = (Refer.Status) ps.StatusAilmentUpTarget;
            // ValueType 0 stores flat values. ValueType 1 stores fractions, so 15 becomes 0.15,
            // and only this mode sets attack-speed and move-speed rates. Any other ValueType
            // leaves every field at zero.
            switch (ps.ValueType)
            {
                case 0:
                    this.atkUpValue = ps.StatusAilmentUpAttack;
                    this.defUpValue = ps.StatusAilmentUpDef;
                    this.hitUpValue = ps.StatusAilmentUpHit;
                    break;

                case 1:
                    this.atkUpRate = ((float) ps.StatusAilmentUpAttack) / 100f;
                    this.defUpRate = ((float) ps.StatusAilmentUpDef) / 100f;
                    this.hitUpRate = ((float) ps.StatusAilmentUpHit) / 100f;
                    this.atkSpdRate = ((float) ps.StatusAilmentUpAtkSpeed) / 100f;
                    this.moveSpdRate = ((float) ps.StatusAilmentUpMoveSpeed) / 100f;
                    break;
            }
        }

        /// <summary>
        /// This constructor sets only the target status and the action-skill rate.
        /// </summary>
        public StatusAilmentCondition(int StatusAilmentUpTarget, float actionSkillUp)
        {
            this.targetStatus = (Refer.Status) StatusAilmentUpTarget;
            this.actionSkillUpRate = actionSkillUp;
        }
    }

    private class StatusAilmentConditionDown
    {
        public Refer.Status targetStatus;
        public int atkDownValue;
        public int defDownValue;
        public int hitDownValue;
        public float atkDownRate;
        public float defDownRate;
        public float hitDownRate;

        /// <summary>
        /// Same rules as StatusAilmentCondition: ValueType 0 gives flat decreases, 1 gives
        /// fractions of 100, and any other value leaves everything at zero.
        /// </summary>
        public StatusAilmentConditionDown(PassiveSkill ps)
        {
            this.targetStatus = (Refer.Status) ps.StatusAilmentDownTarget;
            switch (ps.ValueType)
            {
                case 0:
                    this.atkDownValue = ps.StatusAilmentDownAttack;
                    this.defDownValue = ps.StatusAilmentDownDef;
                    this.hitDownValue = ps.StatusAilmentDownHit;
                    break;

                case 1:
                    this.atkDownRate = ((float) ps.StatusAilmentDownAttack) / 100f;
                    this.defDownRate = ((float) ps.StatusAilmentDownDef) / 100f;
                    this.hitDownRate = ((float) ps.StatusAilmentDownHit) / 100f;
                    break;
            }
        }
    }

    public class RaceKillerSkillData
    {
        public int groupId;
    }
}

public class ShadowClone : MonoBehaviour
{
    public Character owner;
    public EffectController effectController;
    private float m_GuaranteeTimeRemain;
    private float m_GuaranteeTime;
    public int id;

    public Transform shootTransform;

    /// <summary>
    /// ShootPos is looked up once at start and stays null if the child is missing.
    /// </summary>
    private void Start()
    {
        shootTransform = transform.FindChild("ShootPos");
    }

    /// <summary>
    /// The clone destroys itself as soon as its owner is dead, even while the guarantee time is
    /// running.
    /// </summary>
    protected virtual void Update()
    {
        // 生成保証時間を更新
        UpdateGuaranteeTime();
        //分身のownerがDeadしていたらDestroy
        if (owner.IsDead())
        {
            GameObject.Destroy(gameObject);
            return;
        }
    }

    // Trigger
    protected virtual void OnTriggerEnter(Collider collider)
    {
        // Contacts are ignored entirely during the guarantee time.
        if (IsInGuaranteeTime())
        {
            return;
        }

        // Contacts are ignored outside the stage's Playing state. In coop they are also ignored
        // when the owner is a puppet, so only the owning side decides whether the clone vanishes.
        if (Singleton<StageManager>.IsValid() && !(Singleton<StageManager>.I.StateContext.CurrentState is StageManagerStatePlaying))
        {
            return;
        }

        if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop && owner.IsPuppet)
        {
            return;
        }

        // Stage Event
        if (collider.gameObject.layer == LayerMask.NameToLayer("StageEvent"))
        {
            // Stage event volumes never affect the clone, while stage geometry always makes it
            // vanish.
            return;
        }

        // Stage
        if (collider.gameObject.layer == LayerMask.NameToLayer("Stage"))
        {
            Vanish();
            return;
        }

        // StageObject
        StageObject obj = collider.GetComponent<StageObject>();
        // A placement object that does not interact with clones is ignored, and its attack
        // collision is not checked either. Any other stage object that is not a friend of the
        // owner makes the clone vanish.
        if (obj != null)
        {
            PlacementObject po = obj as PlacementObject;
            if (null != po)
            {
                if (!po.IsHitShadowClone)
                {
                    return;
                }
            }
            if (!owner.IsMatchedRerationShip(obj, Relationship.Type.Friend))
            {
                Vanish();
                return;
            }
        }

        // AttackCollision
        AttackCollision attack = collider.GetComponent<AttackCollision>();
        // An attack from a placement object that cannot kill clones is ignored. An attack whose
        // attacker is not a friend of the owner makes the clone vanish.
        if (attack != null)
        {
            if ((attack.Attacker != null) && (attack.Attacker is PlacementObject))
            {
                PlacementObject AttackOwner = attack.Attacker as PlacementObject;
                if (AttackOwner != null)
                {
                    if (!AttackOwner.DoesKillShadowClone)
                    {
                        return;
                    }
                }
            }

            if (!owner.IsMatchedRerationShip(attack.Attacker, Relationship.Type.Friend))
            {
                Vanish();
                return;
            }
        }
    }

    // 消える
    private void Vanish()
    {
        // The death effect is created at the clone's transform before the clone is destroyed.
        Singleton<EffectManager>.I.Create(EffectManager.Effect.Death, transform);
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Runs however the clone is destroyed. Its effect goes through EffectManager when that exists,
    /// and otherwise the effect object is destroyed directly.
    /// </summary>
    private void OnDestroy()
    {
        // エフェクトを消す
        if (effectController != null)
        {
            if (Singleton<EffectManager>.IsValid())
            {
                Singleton<EffectManager>.I.Destroy(effectController, true);
            }
            else
            {
                GameObject.Destroy(effectController.gameObject);
            }
            effectController = null;
        }

        // In coop, only the original owner broadcasts the crush, identified by the clone's id and
        // the owner's stage object ID.
        bool isValid = Singleton<CoopManager>.IsValid();
        bool isCoop = isValid && Singleton<CoopManager>.I.IsCoop;
        if (!isCoop)
        {
            return;
        }

        if (!owner.IsOriginal)
        {
            return;
        }

        Coop_Model_ShadowCloneCrush req = new Coop_Model_ShadowCloneCrush();
        req.bodyId = id;
        req.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(owner);
        Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_ShadowCloneCrush>(req, true, null);
    }

    // 分身が生成される保証時間を作成
    public void Setup(float guaranteeTime)
    {
        // Setup restarts the guarantee timer. A negative time is clamped to 0, which means no
        // guarantee.
        m_GuaranteeTime = guaranteeTime;
        InitGuaranteeTime();
    }

    // 分身が生成される保証時間を初期化
    private void InitGuaranteeTime()
    {
        m_GuaranteeTimeRemain = Mathf.Max(0f, m_GuaranteeTime);
    }

    // 分身が生成される保証時間を更新
    private void UpdateGuaranteeTime()
    {
        // Without a TimeManager the guarantee ends at once. The remaining time never drops below
        // zero.
        if (Singleton<TimeManager>.IsValid())
        {
            m_GuaranteeTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
        }
        else
        {
            m_GuaranteeTimeRemain = 0f;
        }
        if (m_GuaranteeTimeRemain < 0f)
        {
            m_GuaranteeTimeRemain = 0f;
        }
    }

    // 分身が生成される保証時間中か？
    public bool IsInGuaranteeTime()
    {
        // The guarantee holds only while some time is left.
        return (m_GuaranteeTimeRemain > 0f);
    }
}

public class ShadowCloneChase : ShadowCloneRound
{
    private GlobalDataManager.ProjectileWeapon projectileWeapon;
    private BulletController bulletController;
    private float bulletSpeed;
    private float searchRange;

    public bool IsCheseCheck { get; set; }
    public void Setup(int id, Character owner, EffectController effect, int burstEffectId, AttackTable.HitData hit, float rot, float spd, GlobalDataManager.ProjectileWeapon projectileWeapon)
    {
        // The weapon is stored before base.Setup runs. After it, range is replaced with the
        // weapon's burst range and speed is fixed at 80.
        this.projectileWeapon = projectileWeapon;
        base.Setup(id, owner, effect, burstEffectId, hit, rot);
        // データから設定
        this.bulletSpeed = spd;
        this.range = projectileWeapon.burstRange;
        Player p = owner as Player;
        // A Player owner searches within its sensor radius. Any other owner searches twice the
        // burst range, so a range of 3 gives 6.
        if (p != null)
            this.searchRange = owner.GetSensorRadius();
        else
            this.searchRange = range * 2f;
        
        // IsCheseCheck starts true, which enables the base Update and trigger handling until the
        // clone shoots.
        IsCheseCheck = true;
        speed = 80f;
    }

    public bool IsInsideEnemy()
    {
        // Searches for characters around the clone using the owner's team and searchRange, and
        // returns true when at least one is found.
        List<Character> targets = GetCharactersInside(owner.TeamID, searchRange);
        return (targets != null) && (targets.Count > 0);
    }

    public BulletController Shoot(bool isForce = false)
    {
        //ゲーム中かの判定
        if (Singleton<StageManager>.I.GetStageStateId() != StageManager.StateID.Playing)
        {
            // No shot is fired outside the Playing state, without a weapon, once a bullet exists,
            // or after shooting. A stored bulletController therefore limits each clone to one
            // bullet.
            return null;
        }
        if ((projectileWeapon == null) || (bulletController != null) || !IsCheseCheck)
        {
            return null;
        }
        // isForce skips only the hit check, not the other conditions.
        if (!isForce && !IsHitCheck())
        {
            return null;
        }
        // The clone does not fire while its owner is in the Attack or AttackEnd state.
        if (owner.StateContext.CurrentState.GetID() == (int)Player.StateID.Attack ||
            owner.StateContext.CurrentState.GetID() == (int)Player.StateID.AttackEnd)
        {
            return null;
        }
        // The bullet uses the owner's attack value for this hit and starts at the effect's local
        // position.
        int attack = owner.GetAttackValue(hit);
        bulletController = owner.Shoot(hit, projectileWeapon.burretId, bulletSpeed, 0f, null, effectController.myTransform.localPosition, attack, owner.Hit,false);
        // If creation fails, no flags change and the shot can be tried again later.
        if (bulletController == null)
        {
            return null;
        }
        // After a successful shot the clone tags the bullet with its skill, stops chasing, sends
        // its packet and destroys itself.
        bulletController.SkillId = this.skillId;
        IsCheseCheck = false;
        SendPacket(false);
        GameObject.Destroy(this.gameObject);
        return bulletController;
    }

    /// <summary>
    /// OnTriggerEnter and Update both pass through to the base class only while IsCheseCheck is
    /// true.
    /// </summary>
    protected override void OnTriggerEnter(Collider collider)
    {
        if (IsCheseCheck)
        {
            base.OnTriggerEnter(collider);
        }
    }

    protected override void Update()
    {
        if (IsCheseCheck)
        {
            base.Update();
        }
    }
}
