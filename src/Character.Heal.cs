/*
 * Routes HP heals, SP heals and SP damage to characters and classifies status-effect ids for
 * collision checks. In a coop session each entry point builds a Coop_Model packet addressed by
 * stage object id. An original or standalone object broadcasts the packet and applies the change
 * locally, while a mirror only forwards the packet to the host. In Coop2p the *Reserves helpers
 * also spread the effect to buddy or party members. Outside coop the player's own character
 * (myChara) fans the effect out to the friends from CharacterManager, and any other character
 * applies it only to itself. The regen variants let a recipient heal only when it holds a party
 * regen status whose IsAll flag is set.
 */
using UnityEngine;

/// <summary>
/// キャラクター(基本クラス)
/// </summary>
public partial class Character : StageObject
{
	//-------------------------------------------------------------------------
	/*!
		@brief	ステータス変化攻撃の強化更新判定
		@param[in]	acHitEffectId	技の有する付加効果
		@param[in]	acHitValue	効果値
		@retval	true	対象
		@retval	false	対象外
	*/
	//-------------------------------------------------------------------------
	protected bool IsReinforcementAttackCollision(int acHitEffectId, int acHitValue)
	{
		// The id is compared as a Refer.Status. The cases in this first group return true whatever
		// acHitValue is.
		switch((Refer.Status) acHitEffectId)
		{
			// リジェネ系は無条件に変化対象とする
			case Refer.Status.Regen								:
			case Refer.Status.PartyRegen						:
			case Refer.Status.PartySPRegen						:
			case Refer.Status.ShadowCloneRound					:
			case Refer.Status.SimpleRegen						:
			case Refer.Status.SimpleSPRegen						:
			case Refer.Status.MentalConcentration				:
			case Refer.Status.ShadowCloneChase					:
			case Refer.Status.CounterAttackBuff					:
			case Refer.Status.Absorption						:
			case Refer.Status.GenericAbsorption					:
			case Refer.Status.ShadowCloneFunnelAuto				:
			case Refer.Status.ShadowCloneStand					:
			case Refer.Status.SkillSpDownTimes					:	// ビンゴ専用
			case Refer.Status.SkillAtkUpTimes					:	// スキルアクション用
			{
				return true;
			}
			// ターン制技があたれば対象とする系
			case Refer.Status.AtkUpTimes						:
			{
				// AtkUpTimes is a separate case, but it also returns true without looking at the
				// effect value.
				return true;
			}
			// 効果値で判定する技
			default												:
			{
				// Every other id is accepted only when its effect value is zero. For example,
				// AtkUp with value 5 returns false here, while AtkUp with value 0 goes on to the
				// inner switch and returns true.
				if(acHitValue != 0) { return false; }

				switch((Refer.Status) acHitEffectId)
				{
					case Refer.Status.AtkUp							:
					case Refer.Status.DefUp							:
					case Refer.Status.HitUp							:
					case Refer.Status.ElementDamageUp				:
					case Refer.Status.DamageDown					:
					case Refer.Status.DamageReflection				:
					case Refer.Status.AttackDrain					:
					case Refer.Status.Smart							:
					case Refer.Status.DamageCut						:
					case Refer.Status.ShadowClone					:
					case Refer.Status.ElementUp						:
					case Refer.Status.Stealth						:
					case Refer.Status.SpeedUp						:
					case Refer.Status.AttackSpeedUp					:
					case Refer.Status.AtkDown						:
					case Refer.Status.DefDown						:
					case Refer.Status.DebuffSpeedDown				:
					case Refer.Status.DamageBarrier					:
					case Refer.Status.ForceTarget					:
					case Refer.Status.HealUp						:
					case Refer.Status.RaceKillerAdd					:
					case Refer.Status.RevengeBarrier				:
					case Refer.Status.OrchestraBuff					:
					case Refer.Status.OrchestraAtkBuff				:
					case Refer.Status.OrchestraDefBuff				:
					case Refer.Status.OrchestraSpeedBuff			:
					case Refer.Status.OrchestraAtkSpeedBuff			:
					case Refer.Status.OrchestraDamageCutBuff		:
					case Refer.Status.ShadowCloneFunnel				:
					case Refer.Status.Resurrection					:
					case Refer.Status.Transform						:
					case Refer.Status.StatusBarrier					:
					case Refer.Status.MentalConcentration			:
					case Refer.Status.TransAmSystem					:
					case Refer.Status.ChangeNormalAttack			:
					case Refer.Status.NogateAttackBarrier			:	//!< 非デバフ攻撃
					case Refer.Status.ShieldLevelBuff				:	//!< 盾の所持数によってバフ量が上昇
					case Refer.Status.DamageBarrierOfDefence		:	//!< 被ダメ一定以下時に発動するバリア
					case Refer.Status.AbnormalAcumulationGrant		:
					{
						return true;
					}
					case Refer.Status.MentalUpsage					:
					{
						return true;
					}
				}

				// Zero-valued ids that are not in the inner list are rejected.
				return false;
			}
		}
	}

	//-------------------------------------------------------------------------
	/*!
		@brief	ルール効果技の攻撃対象判定
		@param[in]	acHitEffectId	技の有する付加効果
		@retval	true	対象
		@retval	false	対象外
	*/
	//-------------------------------------------------------------------------
	protected bool IsRuleAttackCollision(int acHitEffectId)
	{
		// Ids of 105 and above are rejected before the switch is reached. Below that bound, only
		// the four Rule* statuses return true.
		if(105 > acHitEffectId)
		{
			switch((Refer.Status) acHitEffectId)
			{
				// ルールステータス系スキルのみ対象とする
				case Refer.Status.RuleNoSkill				:
				case Refer.Status.RuleNoRolling				:
				case Refer.Status.RuleNoRun					:
				case Refer.Status.RuleNoChange				:
				{
					return true;
				}
			}
		}
		return false;
	}

    /*!
     * @brief   回復処理
     * @param   healData    
     * @detail  全体共有に影響を受けるバッファー回復時に使用する
     */
    public override void Heal(HealData healData)
    {
        // Forwards to the full overload with healReserves false and coopReserves true. Friend-heal
        // paths in RegenHeal re-enter through here, so those calls go through the coop routing
        // again.
        Heal(healData, false, true);
    }

	/// <summary>
	/// healReserves is only copied into the coop packet. coopReserves decides whether HealReserves
	/// runs in Coop2p, and RegenHealReserves passes false so that its nested heals do not spread
	/// again.
	/// </summary>
	public void Heal(HealData healData, bool healReserves, bool coopReserves = true)
	{
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isCoop)
		{
			Coop_Model_Heal transrate = new Coop_Model_Heal(healData, healReserves);

			// The packet carries the target's stage object id so that the receiver can find the
			// character to heal.
			transrate.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			// Only the owning side (original or standalone) applies the heal locally. A mirror
			// sends the packet to the host and applies nothing here.
			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Heal>(
					transrate, true, null);

				EvaluateHeal(healData.HealValue, healData.IsDrawFont);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Heal>(
					transrate, true, null);
			}

			// Reserve spreading happens on both owning and mirror objects, after the packet is
			// sent.
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				if (coopReserves)
				{
					HealReserves(healData);
				}
			}
		}
        else if (this == characterManager.myChara)
		{
			// With Myself or Friend the player heals itself. FriendWithoutMyself skips this step,
			// but the friend loop below still runs.
			if (healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
			{
				EvaluateHeal(healData.HealValue, healData.IsDrawFont);
			}

			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
				{
					// myChara is skipped because it was handled above. The helper is also skipped,
					// so it never receives this fan-out.
					if (friend == characterManager.myChara || friend == characterManager.helper)
					{
						continue;
					}

					friend.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
		}
		else
		{
			// Outside coop, a character other than myChara heals only itself, whatever the target
			// type.
			EvaluateHeal(healData.HealValue, healData.IsDrawFont);
		}
	}

	protected void HealReserves(HealData healData)
	{
		// Without an InGameManager there are no player, buddy or party lists to read, so nothing
		// spreads.
		if (!Singleton<InGameManager>.IsValid())
		{
			return;
		}

		// buddyPlayerSlotNo indexes the players array directly, so it must be a valid slot.
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		// This block and the myChara block below are independent. If this character is both the
		// buddy and myChara, both lists are walked.
		if (this == buddyPlayer)
		{
			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character buddyMember in Singleton<InGameManager>.I.buddyMembers)
				{
					if (buddyMember == characterManager.myChara)
					{
						continue;
					}

					if (buddyMember == buddyPlayer)
					{
						continue;
					}

					// Buddy members are healed with the damage font turned off, whatever the value
					// of IsDrawFont.
					buddyMember.EvaluateHeal(healData.HealValue, false);
				}
			}
		}

		if (this == characterManager.myChara)
		{
			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == characterManager.myChara)
					{
						continue;
					}

					// The buddy player is left out of the party fan-out, so it is not healed by
					// both paths.
					if (partyMember == buddyPlayer)
					{
						continue;
					}

					partyMember.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
		}
	}

    /// <summary>
    /// Works like Heal, but every local or forwarded heal is gated on IsPartyRegenAll for the
    /// character that would receive it.
    /// </summary>
    public void RegenHeal(HealData healData, bool healReserves = false)
	{
        var isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isCoop)
		{
			Coop_Model_Heal transrate = new Coop_Model_Heal(healData, healReserves);

			transrate.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				// The packet is only broadcast when this character itself has an all-party regen.
				// Otherwise nothing is sent or applied here.
				if (IsPartyRegenAll())
				{
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Heal>(
						transrate, true, null);

					EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
			else if (IsMirror)
			{
				if (IsPartyRegenAll())
				{
					Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Heal>(
						transrate, true, null);
				}
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				// RegenHealReserves runs in Coop2p whether this object is the original or a
				// mirror.
				RegenHealReserves(healData);

                // In single-player Coop2p the buddy player is healed directly when it has an
                // all-party regen, without a packet.
                if (Singleton<CoopManager>.I.IsSinglePlayer())
                {
                    var buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
                    if (buddyPlayer.IsPartyRegenAll())
                    {
                        buddyPlayer.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
                    }
                }
			}
			else if (Singleton<CoopManager>.I.IsCoop)
			{
				// In other coop modes with several players, only the host heals friends. It limits
				// them to living friends controlled by FriendAIController, and each one goes back
				// through Heal and the coop routing.
				if (!Singleton<CoopManager>.I.IsSinglePlayer())
				{
					if (Singleton<CoopManager>.I.IsHostPlayer())
					{
						foreach (Character character in Singleton<CharacterManager>.I.GetFriends())
						{							
							if (character.IsDead())
							{
								continue;
							}

							var fai = character.controller as FriendAIController;
							if (fai != null)
							{
								if (character.IsPartyRegenAll())
								{
									character.Heal(healData);
								}
							}
						}
					}
				}
				else
				{
					// In single-player coop, every living friend except myChara that has an
					// all-party regen is healed through Heal.
					foreach (var character in Singleton<CharacterManager>.I.GetFriends())
					{
						if (character == Singleton<CharacterManager>.I.myChara)
						{
							continue;
						}

						if (character.IsDead())
						{
							continue;
						}

						if (character.IsPartyRegenAll())
						{
							character.Heal(healData);
						}
					}
				}
			}
		}
		else if (this == characterManager.myChara)
		{
			// Outside coop, myChara heals itself only for Myself or Friend targets, and only if it
			// has an all-party regen.
			if (healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
			{
				if (IsPartyRegenAll())
				{
					EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				}
			}

			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
				{
					if (friend == characterManager.myChara)
					{
						continue;
					}

					// Each friend is checked against its own regen status, not against myChara's.
					if (friend.IsPartyRegenAll())
					{
						friend.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
					}
				}
			}
		}
		else
		{
			// Other characters outside coop heal themselves without the IsPartyRegenAll check.
			EvaluateHeal(healData.HealValue, healData.IsDrawFont);
		}
	}

	/// <summary>
	/// The PvP version checks only that a PartyRegen status exists, without reading IsAll, and
	/// never builds a coop packet.
	/// </summary>
	public void RegenHealInPvp(HealData healData, Character owner, bool healReserves = false)
	{
		if (healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
		{
			if (GetStatus(Refer.Status.PartyRegen) != null)
			{
				EvaluateHeal(healData.HealValue, healData.IsDrawFont);
			}
		}

		if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
		{
			// Teammates come from owner.TeamID, and the owner is skipped. If this character is not
			// the owner, it can be healed both above and in this loop.
			foreach (Character friend in Singleton<CharacterManager>.I.GetPvpTeams(owner.TeamID))
			{
				if (friend == owner)
				{
					continue;
				}

				if (friend.GetStatus(Refer.Status.PartyRegen) != null)
				{
					friend.EvaluateHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
		}
	}

	/// <summary>
	/// Same logic as RegenHealInPvp, applied to SP through the PartySPRegen status.
	/// </summary>
	public void RegenSpHealInPvp(SpHealData healData, Character owner, bool healReserves = false)
	{
		if (healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
		{
			if (GetStatus(Refer.Status.PartySPRegen) != null)
			{
				EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
			}
		}

		if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
		{
			foreach (Character friend in Singleton<CharacterManager>.I.GetPvpTeams(owner.TeamID))
			{
				if (friend == owner)
				{
					continue;
				}

				if (friend.GetStatus(Refer.Status.PartySPRegen) != null)
				{
					friend.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
		}
	}

	/// <summary>
	/// Like HealReserves, but it only covers the party side, and each member must have an all-party
	/// regen.
	/// </summary>
	protected void RegenHealReserves(HealData healData)
	{
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		if (this == characterManager.myChara)
		{
			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == characterManager.myChara)
					{
						continue;
					}

					if (partyMember == buddyPlayer)
					{
						continue;
					}

					if (partyMember.IsPartyRegenAll())
					{
						// coopReserves is false, so the nested Heal does not start another round
						// of reserve spreading.
						partyMember.Heal(healData, false, false);
					}
				}
			}
		}
	}

	private bool IsPartyRegenAll()
	{
		// Returns false when the status is missing or is not a CharacterStatusPartyRegen. Returns
		// true only when IsAll is set.
		var status = GetStatus (Refer.Status.PartyRegen) as CharacterStatusPartyRegen;

		if (status != null && status.IsAll)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// forceEvaluate only matters on the final non-coop branch, where it makes a non-player,
	/// non-helper target evaluate for any target type.
	/// </summary>
	public void SpHeal(SpHealData spHealData, bool healReserves = false, bool coopReserves = true, bool forceEvaluate = false)
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isCoop)
		{
			Coop_Model_SpHeal transrate = new Coop_Model_SpHeal(spHealData, healReserves);

			transrate.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpHeal>(
					transrate, true, null);

				// When the source of the SP heal is this character, it heals itself only for
				// Myself or Friend. A heal from someone else also counts for FriendWithoutMyself
				// and FriendAndReservesWithoutMyself.
				if (spHealData.Attacker == this)
				{
					if (spHealData.TargetType == Refer.AttackTarget.Myself || spHealData.TargetType == Refer.AttackTarget.Friend)
					{
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
					}
				}
				else if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
				{
					EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}
			}
			else if (IsMirror)
			{
				// As in Heal, the mirror only forwards the packet to the host and applies nothing.
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpHeal>(
					transrate, true, null);
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				if (coopReserves)
				{
					SpHealReserves(spHealData);	
				}
			}
		}
		else
		{
			// The cast yields null when Attacker is not a Character. That value then goes to
			// IsHelper.
			var helper = spHealData.Attacker as Character;

			// An SP heal cast by the helper reaches myChara's friends through myChara. That loop
			// skips only the helper, so myChara itself is healed if GetFriends includes it.
			if (Singleton<CharacterManager>.I.IsHelper(helper))
			{
				if (this == characterManager.myChara)
				{
					if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
					{
						foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
						{
							if (friend == characterManager.helper)
							{
								continue;
							}

							friend.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
						}
					}
				}
				else
				{
					// A non-player target of a helper heal evaluates only itself, and only for
					// Myself or Friend.
					if (spHealData.TargetType == Refer.AttackTarget.Myself || spHealData.TargetType == Refer.AttackTarget.Friend)
					{
						EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
					}
				}
			}
			else if (this == characterManager.myChara)
			{
				if (spHealData.TargetType == Refer.AttackTarget.Myself || spHealData.TargetType == Refer.AttackTarget.Friend)
				{
					EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}

				if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
				{
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
					{
						if (friend == characterManager.myChara)
						{
							continue;
						}

						// For a heal not cast by the helper, myChara's fan-out skips both myChara
						// (already handled above) and the helper.
						if (friend == characterManager.helper)
						{
							continue;
						}

						friend.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
					}
				}
			}
			else
			{
				// Any other character applies the SP heal to itself for friend-type targets, or
				// when forceEvaluate is set.
				if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself || forceEvaluate)
				{
					EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}
			}
		}
	}

	protected void SpHealReserves(SpHealData spHealData)
	{
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		// Same two-part structure as HealReserves, with FriendAndReservesWithoutMyself added as an
		// accepted target. Unlike HealReserves, there is no InGameManager validity check before
		// the players array is read.
		if (this == buddyPlayer)
		{
			if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
			{
				foreach (Character buddyMember in Singleton<InGameManager>.I.buddyMembers)
				{
					if (buddyMember == characterManager.myChara)
					{
						continue;
					}

					if (buddyMember == buddyPlayer)
					{
						continue;
					}

					// Buddy members get the SP heal with the font turned off.
					buddyMember.EvaluateSpHeal(spHealData.HealValue, false);
				}
			}
		}

		if (this == characterManager.myChara)
		{
			if (spHealData.TargetType == Refer.AttackTarget.Friend || spHealData.TargetType == Refer.AttackTarget.FriendWithoutMyself || spHealData.TargetType == Refer.AttackTarget.FriendAndReservesWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == characterManager.myChara)
					{
						continue;
					}

					if (partyMember == buddyPlayer)
					{
						continue;
					}

					partyMember.EvaluateSpHeal(spHealData.HealValue, spHealData.IsDrawFont);
				}
			}
		}
	}

	/// <summary>
	/// The SP counterpart of RegenHeal, gated on IsPartySpRegenAll instead of the HP regen status.
	/// </summary>
	public void SpRegenHeal(SpHealData healData, bool healReserves = false)
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isCoop)
		{
			Coop_Model_SpHeal transrate = new Coop_Model_SpHeal(healData, healReserves);

			transrate.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				if (IsPartySpRegenAll())
				{
					Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpHeal>(
						transrate, true, null);

					EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
				}
			}
			else if (IsMirror)
			{
				if (IsPartySpRegenAll())
				{
					Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpHeal>(
						transrate, true, null);
				}
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				// Spreads to party members first. In single-player Coop2p it then heals the buddy
				// directly when the buddy has an all-party SP regen.
				SpRegenHealReserves(healData);

                if (Singleton<CoopManager>.I.IsSinglePlayer())
                {
                    var buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];
                    if (buddyPlayer.IsPartySpRegenAll())
                    {
                        buddyPlayer.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
                    }
                }
			}
			else if (Singleton<CoopManager>.I.IsCoop)
			{
				if (!Singleton<CoopManager>.I.IsSinglePlayer())
				{
					if (Singleton<CoopManager>.I.IsHostPlayer())
					{
						foreach (Character character in Singleton<CharacterManager>.I.GetFriends())
						{
							if (character.IsDead())
							{
								continue;
							}

							var fai = character.controller as FriendAIController;
							if (fai != null)
							{
								if (character.IsPartySpRegenAll())
								{
									// Friends are re-entered through SpHeal with coopReserves true
									// and forceEvaluate false, so they go through the full coop
									// routing.
									character.SpHeal(healData, false, true, false);
								}
							}
						}
					}
				}
				else
				{
					foreach (var character in Singleton<CharacterManager>.I.GetFriends())
					{
						if (character == Singleton<CharacterManager>.I.myChara)
						{
							continue;
						}

						if (character.IsDead())
						{
							continue;
						}

						if (character.IsPartySpRegenAll())
						{
							character.SpHeal(healData, false, true, false);
						}
					}
				}
			}
		}
		else if (this == characterManager.myChara)
		{
			if (healData.TargetType == Refer.AttackTarget.Myself || healData.TargetType == Refer.AttackTarget.Friend)
			{
				if (IsPartySpRegenAll())
				{
					EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
				}
			}

			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
				{
					if (friend == characterManager.myChara)
					{
						continue;
					}

					if (friend.IsPartySpRegenAll())
					{
						friend.EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
					}
				}
			}
		}
		else
		{
			// Outside coop, a character other than myChara applies the SP heal to itself without
			// the regen check.
			EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
		}
	}

	protected void SpRegenHealReserves(SpHealData healData)
	{
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		if (this == characterManager.myChara)
		{
			if (healData.TargetType == Refer.AttackTarget.Friend || healData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character partyMember in Singleton<InGameManager>.I.partyMembers)
				{
					if (partyMember == characterManager.myChara)
					{
						continue;
					}

					if (partyMember == buddyPlayer)
					{
						continue;
					}

					if (partyMember.IsPartySpRegenAll())
					{
						// coopReserves is false, so the nested SpHeal does not call SpHealReserves
						// again.
						partyMember.SpHeal(healData, false, false, false);
					}
				}
			}
		}
	}

	private bool IsPartySpRegenAll()
	{
		// Returns true only when a CharacterStatusSpPartyRegen is present and its IsAll flag is
		// set.
		var status = GetStatus (Refer.Status.PartySPRegen) as CharacterStatusSpPartyRegen;

		if (status != null && status.IsAll)
		{
			return true;
		}

		return false;
	}

	public void SpDamage(SpDamageData spDamageData)
	{
		// Forwards with damageReserves false. The flag is only carried in the packet.
		SpDamage(spDamageData, false);
	}

	/// <summary>
	/// SP damage is routed like Heal, with the attacker position also passed to EvaluateSpDamage.
	/// In Coop2p, SpDamageReserves always runs because there is no coopReserves switch.
	/// </summary>
	public void SpDamage(SpDamageData spDamageData, bool damageReserves)
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

		if (isCoop)
		{
			Coop_Model_SpDamage transrate = new Coop_Model_SpDamage(spDamageData, damageReserves);

			transrate.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);

			if (IsOriginal || IsStandalone)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpDamage>(
					transrate, true, null);

				EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
			}
			else if (IsMirror)
			{
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpDamage>(
					transrate, true, null);
			}

			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				SpDamageReserves(spDamageData);
			}
		}
		else if (this == characterManager.myChara)
		{
			// Outside coop, myChara also takes the damage when the target type is Enemy, not only
			// Myself or Friend.
			if (spDamageData.TargetType == Refer.AttackTarget.Myself || spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.Enemy)
			{
				EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
			}

			if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself)
			{
				foreach (Character friend in Singleton<CharacterManager>.I.GetFriends())
				{
					if (friend == characterManager.myChara)
					{
						continue;
					}

					// The fan-out skips myChara and the helper. For Friend targets, myChara is
					// already damaged above.
					if (friend == characterManager.helper)
					{
						continue;
					}

					friend.EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
				}
			}
		}
		else
		{
			// Any other character outside coop takes the SP damage itself, whatever the target
			// type.
			EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
		}
	}
}
