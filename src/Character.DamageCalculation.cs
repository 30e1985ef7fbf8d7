/*
 * Applies combat effects to a character: SP changes, status recovery, hit filtering, damage
 * adjustment, post-damage bookkeeping and incoming status effects. In coop, the original or
 * standalone copy broadcasts a packet and applies the effect locally, while a mirror only sends
 * the packet to the host. In two-player coop the reserve-member fan-out also runs. Offline, the
 * local character applies the effect to itself and to friends according to the target type. Bow
 * attenuation reads m_AttenuatorMap, which InitAttenuatorMap fills from global player data; if the
 * map is empty, the bow factor stays 1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// キャラクター基底
public partial class Character : StageObject
{
	/// <summary>
	/// Passes SP damage on to members who are not on the field. It does nothing for Myself or Enemy
	/// targets. When this character is the buddy, it loops over buddyMembers; when it is the local
	/// character, it loops over partyMembers. Both loops skip the local character and the buddy, so
	/// neither is hit twice.
	/// </summary>
	protected void		SpDamageReserves		(SpDamageData spDamageData)
	{
		if (Singleton<InGameManager>.IsValid() == false) {
			return;
		}

		// The slot is read from CoopManager, so CoopManager must be available even though only
		// InGameManager is checked above.
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		if (this == buddyPlayer) {
			if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself) {
				foreach (Character battleMember in Singleton<InGameManager>.I.buddyMembers) {
					if (battleMember == characterManager.myChara) {
						continue;
					}
					if (battleMember == buddyPlayer) {
						continue;
					}
					// The buddy's members always get false for the font flag, so no damage number
					// is drawn for them; the party loop below passes IsDrawFont through.
					battleMember.EvaluateSpDamage(spDamageData.DamageValue, false, spDamageData.AttackerPosition);
				}
			}
		}

		if (this == characterManager.myChara) {
			if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself) {
				foreach (Character battleMember in Singleton<InGameManager>.I.partyMembers) {
					if (battleMember == characterManager.myChara) {
						continue;
					}
					if (battleMember == buddyPlayer) {
						continue;
					}
					battleMember.EvaluateSpDamage(spDamageData.DamageValue, spDamageData.IsDrawFont, spDamageData.AttackerPosition);
				}
			}
		}
	}

	/// <summary>
	/// Shorthand that never asks for the reserve fan-out flag in the coop packet.
	/// </summary>
	public void	SpDistribute	(SpDamageData spDamageData, int slotNo)
	{
		SpDistribute(spDamageData, false, slotNo);
	}

	/// <summary>
	/// Adds SP to the player in slotNo, and in offline play to friends as well. An empty slot stops
	/// everything, including the packet.
	/// </summary>
	public void	SpDistribute	(SpDamageData spDamageData, bool damageReserves, int slotNo)
	{
		Player receiverPlayer = Singleton<InGameManager>.I.players[slotNo];
		if (receiverPlayer == null) {
			return;
		}

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop) {
			Coop_Model_SpDistribute spDistribute = new Coop_Model_SpDistribute(spDamageData, damageReserves, slotNo);
			spDistribute.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			// A mirror does not apply the SP itself here, so in coop only the original or
			// standalone side calls EvaluateSpDistribute on the receiver.
			if (IsOriginal || IsStandalone) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_SpDistribute>(spDistribute);
				receiverPlayer.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
			} else if (IsMirror) {
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_SpDistribute>(spDistribute);
			}

			// This runs for both original and mirror copies, after the packet is built or sent.
			if (Singleton<CoopManager>.I.IsCoop2p) {
				SpDistributeReserves(spDamageData);
			}
		} else {
			// Offline, only the local character fans out. FriendWithoutMyself skips the receiver
			// but still reaches friends. For example, Friend reaches the receiver plus every
			// friend except the local character and the helper.
			if (this == characterManager.myChara) {
				if (spDamageData.TargetType == Refer.AttackTarget.Myself ||
						spDamageData.TargetType == Refer.AttackTarget.Friend ||
						spDamageData.TargetType == Refer.AttackTarget.Enemy) {
					receiverPlayer.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
				}
				if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself) {
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends()) {
						if (friend == characterManager.myChara) {
							continue;
						}
						if (friend == characterManager.helper) {
							continue;
						}
						friend.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
					}
				}
			} else {
				// A character that is not local applies the SP to itself and ignores the receiver
				// in slotNo.
				EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
			}
		}
	}

	/// <summary>
	/// Same routing as SpDamageReserves, but it adds SP instead of dealing SP damage.
	/// </summary>
	protected void		SpDistributeReserves	(SpDamageData spDamageData)
	{
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		if (this == buddyPlayer) {
			if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself) {
				foreach (Character battleMember in Singleton<InGameManager>.I.buddyMembers) {
					if (battleMember == characterManager.myChara) {
						continue;
					}
					if (battleMember == buddyPlayer) {
						continue;
					}
					battleMember.EvaluateSpDistribute(spDamageData.DamageValue, false);
				}
			}
		}

		if (this == characterManager.myChara) {
			if (spDamageData.TargetType == Refer.AttackTarget.Friend || spDamageData.TargetType == Refer.AttackTarget.FriendWithoutMyself) {
				foreach (Character battleMember in Singleton<InGameManager>.I.partyMembers) {
					if (battleMember == characterManager.myChara) {
						continue;
					}
					if (battleMember == buddyPlayer) {
						continue;
					}
					battleMember.EvaluateSpDistribute(spDamageData.DamageValue, spDamageData.IsDrawFont);
				}
			}
		}
	}

	/// <summary>
	/// Sends or applies a status recovery. A missing attack id or a null hit entry makes the call a
	/// no-op before any packet is sent.
	/// </summary>
	public void			StatusRecovery		(StatusData status)
	{
		AttackTable.HitData hitData = null;
		if (AttackTable.Datas.ContainsKey(status.AttackId)) {
			hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		} else {
			return;
		}

		if (hitData == null) {
			return;
		}

		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop) {
			Coop_Model_Status status_event = new Coop_Model_Status(status);
			status_event.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (IsOriginal || IsStandalone) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>(status_event);
				EvaluateStatusRecovery(status);
			} else if (IsMirror) {
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>(status_event);
			}

			if (Singleton<CoopManager>.I.IsCoop2p) {
				StatusRecoveryReserves(status);
			}
		} else {
			if (this == characterManager.myChara) {
				// Offline targeting reads the hit table's target, not a field of the status. Here
				// FriendAndReservesWithoutMyself plays the role that FriendWithoutMyself plays for
				// SP: it reaches friends but not the caster.
				if (hitData.target == (int)Refer.AttackTarget.Myself || hitData.target == (int)Refer.AttackTarget.Friend) {
					EvaluateStatusRecovery(status);
				}
				if (hitData.target == (int)Refer.AttackTarget.Friend || hitData.target == (int)Refer.AttackTarget.FriendAndReservesWithoutMyself) {
					foreach (Character friend in Singleton<CharacterManager>.I.GetFriends()) {
						if (friend == characterManager.myChara) {
							continue;
						}
						if (friend == characterManager.helper) {
							continue;
						}
						friend.EvaluateStatusRecovery(status);
					}
				}
			} else {
				EvaluateStatusRecovery(status);
			}
		}
	}

	/// <summary>
	/// Reserve fan-out for status recovery. The hit lookup is repeated so the target type can be
	/// checked independently of the caller.
	/// </summary>
	protected void		StatusRecoveryReserves	(StatusData status)
	{
		AttackTable.HitData hitData = null;
		if (AttackTable.Datas.ContainsKey(status.AttackId)) {
			hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		} else {
			return;
		}

		if (hitData == null) {
			return;
		}

		if (Singleton<InGameManager>.IsValid() == false) {
			return;
		}
		Player buddyPlayer = Singleton<InGameManager>.I.players[Singleton<CoopManager>.I.buddyPlayerSlotNo];

		if (this == buddyPlayer) {
			if (hitData.target == (int)Refer.AttackTarget.Friend || hitData.target == (int)Refer.AttackTarget.FriendAndReservesWithoutMyself) {
				foreach (Character battleMember in Singleton<InGameManager>.I.buddyMembers) {
					if (battleMember == characterManager.myChara) {
						continue;
					}
					if (battleMember == buddyPlayer) {
						continue;
					}
					battleMember.EvaluateStatusRecovery(status);
				}
			}
		}

		if (this == characterManager.myChara) {
			if (hitData.target == (int)Refer.AttackTarget.Friend || hitData.target == (int)Refer.AttackTarget.FriendAndReservesWithoutMyself) {
				foreach (Character battleMember in Singleton<InGameManager>.I.partyMembers) {
					if (battleMember == characterManager.myChara) {
						continue;
					}
					if (battleMember == buddyPlayer) {
						continue;
					}
					battleMember.EvaluateStatusRecovery(status);
				}
			}
		}
	}

	/// <summary>
	/// Only hits whose effect is StatusRecovery have any result. Num0 is truncated to an int, so
	/// 3.7 becomes 3.
	/// </summary>
	private void		EvaluateStatusRecovery	(StatusData status)
	{
		AttackTable.HitData hitData = null;
		if (AttackTable.Datas.ContainsKey(status.AttackId)) {
			hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
		} else {
			return;
		}

		if (hitData == null) {
			return;
		}

		if ((Refer.Status)hitData.effect != Refer.Status.StatusRecovery) {
		} else {
			int value = (int)hitData.Num0;

			ReflectStatusRecovery(value);
		}
	}

	/// <summary>
	/// Decides whether a collision may affect this character. Collisions with no attacker, or whose
	/// attacker is on a stage layer, count as environmental. They hit everything except objects on
	/// the Monster or CharacterIgnore layers, and skip the relationship rules.
	/// </summary>
	protected virtual bool IsValidAttackCollision(AttackCollision ac)
	{
		if (ac == null) {
			return false;
		}
		
		if (ac.hit == null) {
			return false;
		}
		
		bool bAttackerNone = false;
		
		if (ac.Attacker == null) {
			bAttackerNone = true;
		} else {
			
			int layer = ac.Attacker.gameObject.layer;
			
			bAttackerNone |= layer == LayerMask.NameToLayer("StageAction");
			bAttackerNone |= layer == LayerMask.NameToLayer("StageObject");
			bAttackerNone |= layer == LayerMask.NameToLayer("BreakableStageObject");
			bAttackerNone |= layer == LayerMask.NameToLayer("HitStageOnly");
		}

		if (bAttackerNone) {
			
			if (this.gameObject.layer == LayerMask.NameToLayer("Monster")
				|| this.gameObject.layer == LayerMask.NameToLayer("CharacterIgnore")) {
				return false;
			}

			return true;
		} else {
			if (IsAttackPuppet(ac)) {
				return false;
			}

			// A heal bomb does nothing until it has burst.
			PumpkinBombHeal pumpkinBombHeal = ac.gameObject.GetComponent<PumpkinBombHeal>();
			if (pumpkinBombHeal != null
				&& pumpkinBombHeal.IsBursted == false)
			{
				return false;
			}

			if (IsValidAttackRelationship(ac))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// True only when the attacker is a puppet Character and the hit is not a heal, reinforcement,
	/// status recovery or SP heal. This means a puppet's supporting hits still land.
	/// </summary>
	protected virtual bool IsAttackPuppet(AttackCollision ac)
	{
		Character atkObj = ac.Attacker as Character;
		if (null == atkObj) {
			return false;
		}

		return (
			false == IsHealAttackCollision(ac.hit.effect)
			&& false == IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value)
			&& false == IsStatusRecoveryAttackCollision(ac.hit.effect)
			&& false == IsSpHealAttackCollision(ac.hit.effect)
			&& atkObj.IsPuppet);
	}

	/// <summary>
	/// Maps the hit's target type to a yes or no for this character. An unknown type falls through
	/// to false.
	/// </summary>
	public bool		IsValidAttackRelationship(AttackCollision ac)
	{
		StageObject attacker = ac.Attacker;

		Refer.AttackTarget attackTarget = ((Refer.AttackTarget)ac.hit.target);
		switch (attackTarget)
		{
			case Refer.AttackTarget.All:
				return true;
			// A null attacker passes this case, because null is never equal to this.
			case Refer.AttackTarget.AllWithoutMyself:
				return (attacker != this);
			// Enemy hits must also match one of this character's races. With a null attacker,
			// Enemy, Friend and both friend-variant cases break out and return false.
			case Refer.AttackTarget.Enemy:
				if (attacker != null)
					return IsMatchedRerationShip(attacker, Relationship.Type.Enemy) && IsValidAttackTargetType(ac);
				break;
			case Refer.AttackTarget.Friend:
				if (attacker != null)
					return IsMatchedRerationShip(attacker, Relationship.Type.Friend);
				break;
			case Refer.AttackTarget.FriendWithoutMyself:
				if (attacker != null && IsMatchedRerationShip(attacker, Relationship.Type.Friend))
					return attacker != this;
				break;
			case Refer.AttackTarget.Myself:
				return (attacker == this);
			case Refer.AttackTarget.FriendAndReservesWithoutMyself:
				if (attacker != null && IsMatchedRerationShip(attacker, Relationship.Type.Friend)) {
					return true;
				}
				break;
		}
		return false;
	}

	/// <summary>
	/// RaceType.All passes any character; otherwise any of the three race slots may match.
	/// </summary>
	private bool	IsValidAttackTargetType(AttackCollision ac)
	{
		if (ac.hit.targetType == (int)Refer.RaceType.All) {
			return true;
		}

		return (ac.hit.targetType == this.Race || ac.hit.targetType == this.Race2 || ac.hit.targetType == this.Race3);
	}

	/// <summary>
	/// Starts from the base damage. Invincibility returns 0 early, so it is not raised by the
	/// minimum-damage floor below. The adjust rate stays 0 in this method.
	/// </summary>
	protected override int			CalculateDamage				(DamageData damage)
	{
		float damageAdjustRate = 0f;
		float damageDownRate= 0f;
		int damageValue = base.CalculateDamage(damage);

		// ダメージ無効状態
		if (GetStatus(Refer.Status.Invincible) != null) {
			damageValue = 0;
			return damageValue;
		}

		// プレイヤー以外の場合
		if (!(this is Player)) {
			// Only non-players subtract the DamageDown rate. For example, base 200 with a rate of
			// 0.25 gives (int)(200 × 0.75) = 150.
			damageDownRate += GetStatusUpRate(Refer.Status.DamageDown);
		}

		// A down rate of 1 or more drives the value to 0 or below. With 1.2, 200 becomes -40,
		// which the next check raises to 1 unless the hit was guarded, barriered or ignored.
		damageValue = (int)(damageValue * (1f + damageAdjustRate - damageDownRate));

		// 防御時は最小値チェックをしていない
		if (!damage.IsGuard && !damage.IsBarrier && !damage.IsIgnoreDamage && damageValue <= 0)
			damageValue = 1;

		return damageValue;
	}

	/// <summary>
	/// Returns an additive damage bonus from this character's current statuses. Destruct damage
	/// gets none.
	/// </summary>
	protected float		GetPreStatusDamageAmp		(DamageData damageData)
	{
		if (damageData.IsDestruct) {
			return 0;
		}

		float damageAmp = 0f;
		float sleepDamagedUp = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.sleep;
		float freezeDamageUp = Singleton<GlobalDataManager>.I.m_Player.info.badstatusDamageUp.freeze;

		// The sleep bonus applies whatever the attacker, even when there is none.
		if (GetStatus(Refer.Status.Sleep) != null) {
			damageAmp += sleepDamagedUp;
		}
		if (damageData.Attacker != null) {
			if (damageData.Attacker is Character) {
				// The freeze bonus needs a Character attacker using a Beat weapon against a frozen
				// or devil-frozen target.
				if (GetStatus(Refer.Status.Freeze) != null || GetStatus(Refer.Status.DevilFreeze) != null) {
					if (damageData.AttackerWeaponAttribute == Refer.WeaponAttribute.Beat) {
						damageAmp += freezeDamageUp;
					}
				}
			}

			if (damageData.Attacker.HasBadStatusKiller) {
				// statusList is indexed directly by status id below this count, so the list needs
				// at least that many entries.
				int statusNum = 105;
				bool isBadStatusAdded = false;

				for (int statusId = 0; statusId < statusNum; statusId ++) {
					if (null != statusList[statusId]) {
						// The generic BadStatus amp is added once, at the first present status
						// that counts as bad. Every present status also adds its own amp. For
						// example, two bad statuses give the generic amp once plus two specific
						// amps.
						if (!isBadStatusAdded && CheckCharacterBadStates((Refer.Status)statusId)) {
							damageAmp += damageData.Attacker.GetBadStatusKillerAmp((int)StageObject.BadStatusKiller.BadStatus);
							isBadStatusAdded = true;
						}
						damageAmp += damageData.Attacker.GetBadStatusKillerAmp(statusId);
					}
				}
			}
		}

		return damageAmp;
	}

	/// <summary>
	/// Rebuilds the list in place from the global range list. Each range is paired with the amp at
	/// the same index, or with 0 when the amp list is shorter.
	/// </summary>
	private void InitAttenuatorMap()
	{
		if (m_AttenuatorMap == null) {
			m_AttenuatorMap = new List<AttenuatorData>();
		}
		m_AttenuatorMap.Clear();

		foreach (float range in Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorRange) {
			// IndexOf returns the first match, so a repeated range takes the amp of its first
			// occurrence.
			int index = Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorRange.IndexOf(range);
			float amp = 0;
			if (Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorAmp.Count > index) {
				amp = Singleton<GlobalDataManager>.I.m_Player.info.bowAttenuatorAmp[index];
			}
			m_AttenuatorMap.Add(new AttenuatorData(){ range = range, val = amp});
		}
	}

	// 弓ダメージ距離補正
	protected float GetBowDistanceCorrection(DamageData damage)
	{
		float ret = 1f;
		Player player = damage.Attacker as Player;
		if (player != null && player.EquipWeapon != null && player.EquipWeapon.type == Refer.WeaponType.Bow) {
			if (damage.SkillId != -1 && !player.IsActionSkill(damage.SkillId)) {
				float distance = damage.Distance;
				foreach (var map in m_AttenuatorMap) {
					if (map.range < distance) {
						ret = map.val;
					}
				}
			}
		}

		return ret;
	}

	// 剣ヒット数減衰補正
	protected float		GetSwordHitNumCorrection		(DamageData damage)
	{
		float ret = 1f;
		Player player = damage.Attacker as Player;
		if (player != null && player.EquipWeapon != null) {

			float hitsDamageRateAmp = 0f;

			// Without a global table, only DoubleSword gets a fixed 0.5.
			if (Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate == null) {
				// 旧補正方法（仮）
				// ダブルソード
				if (player.EquipWeapon.type == Refer.WeaponType.DoubleSword)
					hitsDamageRateAmp = 0.5f;
			} else {
				// The table is indexed by weapon type minus one. An index past its end returns 1.
				int weaponTypeIndex = (int)player.EquipWeapon.type - 1;

				if (Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate.Count <= weaponTypeIndex) {
					return ret;
				}

				hitsDamageRateAmp = Singleton<GlobalDataManager>.I.m_Player.info.hitsDownRate[weaponTypeIndex];
			}

			// A rate of 0 means no reduction, not zero damage.
			if (hitsDamageRateAmp == 0f) {
				return ret;
			}

			if (damage.SkillId != -1 && !player.IsActionSkill(damage.SkillId)) {
				for(int i = 0; i < damage.HitNum; i++) {
					ret *= hitsDamageRateAmp;
				}
			}
		}
		
		return ret;
	}

	// 補正後のダメージを算出
	protected int	CalculateCorrectionDamage	(DamageData damage, int damageValue, float correction)
	{
		if (damageValue > 0) {
			damageValue = (int)(damageValue * correction);

			if (damageValue < 1) {
				damageValue = 1;
			}
		}
		return damageValue;
	}

	/// <summary>
	/// Runs after the base class applies the damage, then handles effects that follow it. Destruct
	/// damage and self-damage skip attacker absorption.
	/// </summary>
	protected override int			EvaluateDamageData		(DamageData damage)
	{
		int damageValue = base.EvaluateDamageData(damage);

		if (GetStatus(Refer.Status.DevilFreeze) is CharacterStatusDevilFreeze) {
			CharacterStatusDevilFreeze status = GetStatus(Refer.Status.DevilFreeze) as CharacterStatusDevilFreeze;
			status.OnDamageCount();
		}

		// 与ダメージによるスキルゲージメント
		Player attacker = damage.Attacker as Player;
		if (attacker != null && !damage.IsDestruct && attacker != this) {

			float absorbHPRate = attacker.DamageHpAbsorptionRate;

			CharacterStatusAbsorption absorbSK = attacker.GetStatus(Refer.Status.Absorption) as CharacterStatusAbsorption;
			CharacterStatusAbsorption genericAbsorbSK = attacker.GetStatus(Refer.Status.GenericAbsorption) as CharacterStatusAbsorption;
			// Putting both statuses in one array sums both absorption rates in one pass; an absent
			// status is skipped.
			CharacterStatusAbsorption[] absorbArray = new CharacterStatusAbsorption[]{ absorbSK, genericAbsorbSK };

			for (int i = 0; i < absorbArray.Length; i++) {
				CharacterStatusAbsorption absorb = absorbArray[i];
				if (absorb != null) {
					if (attacker.IsActionSkill(damage.SkillId)) {
						absorbHPRate += absorb.GetActionSkillAbsorptionRate();
					} else {
						absorbHPRate += absorb.GetNormalAttackAbsorptionRate();
					}
				}
			}

			// HP吸収
			{
				// The total rate, including the follower rate, scales the final damage. The
				// attacker is healed only when the rounded value is positive, but the
				// last-attacker record and mental usage update either way.
				int minAddValue = CNFeatureManager.I.GetMinAddValue(damageValue * (absorbHPRate + attacker.FollowerSkillDamageHpAbsorptionRate));
				if (0 < minAddValue) {
					HealData healData = new HealData(minAddValue, true, Refer.AttackTarget.Myself);
					attacker.Heal(healData);
				}
			
				m_LastAttackPlayer = attacker;

				attacker.OnHitAttackMentalUpsage(damage.SkillId);
			}
		}

		// Controller notification is skipped during predation. In PvP it also needs an attacker or
		// a skill id, so damage with neither source does not notify.
		if (StateContext != null && StateContext.CurrentState != null
			&& StateContext.CurrentState.GetID() != (int)Character.StateID.Predation)
		{
			if (controller != null)
			{
				if (Singleton<PvpManager>.IsValid()) {
					if (damage.Attacker != null || damage.SkillId != -1) {
						controller.OnDamage(damage);
					}
				} else {
					controller.OnDamage(damage);
				}
			}
		}

		if (Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsTimeAttack) {
			SubTimeAttack(damage);
		}

		// ダメージ統計
		UpdateDamageStatistics(damage, damageValue);

		return damageValue;
	}

	// 死亡イベント
	protected virtual void			OnDeathEvent			(Player killer)
	{
		// A null or already dead killer gets no kill credit.
		if (killer == null) {
			return;
		}

		if (killer.IsAlive()) {
			killer.OnKill(this);
		}
	}

	protected override void	UpdatePlayerSp					(DamageData damage, int damageValue)
	{
		// Guarded and barriered hits give the attacker no SP, and only Player attackers gain any.
		if (damage.IsGuard || damage.IsBarrier) {
			return;
		}

		Player player = damage.Attacker as Player;	
		if (player != null) {
			player.AddSpByHitDamage(damage, damageValue);
		}
	}

	/// <summary>
	/// The effect is centred on this character, with the attacker position passed through for
	/// direction.
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition) {
		return damage.PlayHitEffect(damageValue, elementDamageValue, GetCenterPosition(), attackerPosition, hitObj);
	}

	// ダメージ統計
	private void	UpdateDamageStatistics	(DamageData damage, int damageValue)
	{
		if (damage.IsJustGurd) {
			return;
		}

		DamageNum ++;

		if (Singleton<StageManager>.IsValid() == false) {
			return;
		}
		if (Singleton<StageManager>.I.StateContext == null) {
			return;
		}
		if (Singleton<StageManager>.I.StateContext.CurrentState.GetID() != (int)StageManager.StageManagerStateID.Playing) {
			return;
		}

		// Without InGameManager, only PvP records stats, into this character's own result entry.
		if (Singleton<InGameManager>.IsValid() == false) {
			if (Singleton<PvpManager>.IsValid()) {
				PvpManager.Result result = Singleton<PvpManager>.I.getPvpResult(this);

				result.TotalDamageCount++;
				result.TotalDamageAmount += damageValue;
			}
		} else {
			if (controller == null) {
				return;
			}

			// Team 0 counts damage taken by user-controlled characters, including hits from
			// placement objects. Other teams count damage dealt by user-controlled Characters to
			// non-user targets, and keep the largest single hit.
			if (TeamID == 0) {
				if (controller.IsUser() == false) {
					return;
				}

				if (Singleton<InGameManager>.IsValid() == false) {
					return;
				}

				if (controller == null) {
					return;
				}
				if (controller.IsUser() == false) {
					return;
				}

				if (IsEnableReflectedResultValue()) {
					InGameManager.Result result = Singleton<InGameManager>.I.result;
					
					result.TotalDamageNum ++;
					result.TotalDamageAmount += damageValue;

					if (damage.Attacker is PlacementObject) {	// 支援オブジェクトからのダメージ
						result.TotalDamageNumFromPlacementObject ++;
					}
				}
			} else {
				if (controller.IsUser() == false) {
					Character attackerC = damage.Attacker as Character;
					if (attackerC != null && attackerC.controller.IsUser()) {
						InGameManager.Result result = Singleton<InGameManager>.I.result;
						result.TotalPlayDamageNum += damageValue;
						if (Singleton<InGameManager>.I.result.MaxHitDamageNum < damageValue) {
							Singleton<InGameManager>.I.result.MaxHitDamageNum = damageValue;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Hook that lets a subclass keep its damage and death out of the in-game result; the base
	/// allows it.
	/// </summary>
	protected virtual bool IsEnableReflectedResultValue()
	{
		return true;
	}

	// 死亡統計
	private void	UpdateDeathStatistics	()
	{
		// 死亡数の更新
		if (TeamID == 0 && Singleton<InGameManager>.IsValid() && IsDead() && IsEnableReflectedResultValue() && controller != null)
		{
			if (Singleton<InGameManager>.IsValid() == false) {
				return;
			}

			if (controller.IsUser()) {
				// プレイヤーの死亡
				InGameManager.Result result = Singleton<InGameManager>.I.result;
				result.TotalDeadNum ++;
			} else if (controller is FriendAIController || controller is NetworkController) {
				// ヘルパー、他プレイヤーの死亡
				InGameManager.Result result = Singleton<InGameManager>.I.result;
				result.TotalHelperDeadNum ++;
			}
		}

		// 死亡記録
		UpdateDeadLog();
	}

	// 死亡記録
	protected virtual void			UpdateDeadLog					()
	{
		
	}

	/// <summary>
	/// A shield block is stamped onto the status before it is sent, so receivers see the same flag.
	/// Puppets send nothing. Only original or standalone copies evaluate the status locally.
	/// </summary>
	public virtual void			Status					(StatusData status)
	{
		if (IsBadStatusBlockByShield())
			status.IsBadStatusBlock = true;

		// 通信対戦
		if (Singleton<CoopManager>.I.IsCoop && !IsPuppet) {
			Coop_Model_Status status_event = new Coop_Model_Status(status);
			status_event.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (IsOriginal || IsStandalone) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast<Coop_Model_Status>(status_event);
			} else if (IsMirror) {
				Singleton<CoopManager>.I.SendInGameEventPacketToHost<Coop_Model_Status>(status_event);
			}
		}

		if (IsOriginal || IsStandalone) {
			EvaluateStatusData(status);
		}
	}

	/// <summary>
	/// Order matters here. Sleep is broken first and remembered, so the same hit cannot put the
	/// character straight back to sleep. Freeze and stun are noted before removal, so an existing
	/// freeze or stun is cleared but not immediately re-applied.
	/// </summary>
	private void EvaluateStatusData(StatusData status) {

		bool bFreezeEnable = false, bStunEnable = false, bSleepAisleEnable = false;

		// スリープ→ブレイク
		if (GetStatus(Refer.Status.Sleep) != null) {
			BreakSleep();
			bSleepAisleEnable = true;
		}

		// フリーズ状態異常時はフリーズのステータスをあらかじめ残しておいて
		// アンフリーズを実行しないようにしておく
		if (GetStatus(Refer.Status.Freeze) != null) {
			bFreezeEnable = true;
		}
		// スタン状態異常時もフリーズのアンフリーズと同様の処理
		if (GetStatus(Refer.Status.Stun) != null) {
			bStunEnable = true;
		}

		// 状態異常の実行
		RemoveStatus(Refer.Status.Freeze);
		RemoveStatus(Refer.Status.Stun);

		bool bConvertAilments = false;
		
		// A blocked status or a missing ailment tracker skips every ailment. Each active ailment
		// is set up with its force-hit flag, which overrides isFromHit when set.
		if (statusAilments != null && status.IsBadStatusBlock == false) {
			if (Singleton<PvpManager>.IsValid()) {
				statusAilments.AddStatusGain_PVP(this, status, IsDuringSuperArmorAction());
			} else {
				statusAilments.AddStatusGain(this, status, IsDuringSuperArmorAction());
			}

			bool isFromHit = statusAilments.IsFromHit(status);

			if (statusAilments.IsSlow()) {
				SetupAilementsStatus(status, (status.IsSlowForceHit ? true : isFromHit));
				bConvertAilments = true;
			}

			if (statusAilments.IsPoison()) {
				SetupAilementsStatus(status, (status.IsPoisonForceHit ? true : isFromHit));
				bConvertAilments = true;
			}
			if (statusAilments.IsDark()) {
				SetupAilementsStatus(status, (status.IsDarkForceHit ? true : isFromHit));
				bConvertAilments = true;
			}
			if (statusAilments.IsFlame()) {
				SetupAilementsStatus(status, (status.IsFlameForceHit ? true : isFromHit));
				bConvertAilments = true;
			}
			if (statusAilments.IsConfusion()) {
				SetupAilementsStatus(status, (status.IsConfusionForceHit ? true : isFromHit));
				bConvertAilments = true;
			}
			if (statusAilments.IsShock()) {
				SetupAilementsStatus(status, (status.IsShockForceHit ? true : isFromHit));
				bConvertAilments = true;
				if (controller != null) {
					controller.OnForceCharacterToIdle();
				}
			}
			if (statusAilments.IsDevilFreeze()) {								// 悪魔状態異常・フリーズ
				SetupAilementsStatus(status, (status.IsDevilFreezeForceHit ? true : isFromHit));
				bConvertAilments = true;
				if (controller != null) {
					controller.OnForceCharacterToIdle();
				}
			}
			// Normal freeze is not applied while devil freeze is active.
			if (GetStatus(Refer.Status.DevilFreeze) == null && statusAilments.IsFreeze() && !bFreezeEnable) {		// フリーズ状態異常 (悪魔状態異常はスルー・　悪魔フリーズはフリーズではない）
				SetupAilementsStatus(status, (status.IsFreezeForceHit ? true : isFromHit));
				bConvertAilments = true;
				if (controller != null) {
					controller.OnForceCharacterToIdle();
				}
			}
			if (statusAilments.IsSleep() && !bSleepAisleEnable) {						// スリープ状態異常
				SetupAilementsStatus(status, (status.IsSleepForceHit ? true : isFromHit));
				bConvertAilments = true;
				if (controller != null) {
					controller.OnForceCharacterToIdle();
				}
			}

			// Faint uses the ailment-specific setup and requires CanFaint.
			if (CanFaint() && statusAilments.IsFaint() && !bStunEnable) {							// スタン状態異常
				SetupStatusFromAilments(status.Attacker, status.AttackId, status.HitId		// 気絶拡張処理：relatingStatusIDは使わない
				                        , true, isFromHit);
				bConvertAilments = true;
				if (controller != null) {
					controller.OnForceCharacterToIdle();
				}
			}
			if (statusAilments.IsSpPoison()) {										// SP毒
				SetupAilementsStatus(status, (status.IsSpPoisonForceHit ? true : isFromHit));
				bConvertAilments = true;
			}
			if (statusAilments.IsChocoCovered()) {
				SetupAilementsStatus(status, (status.IsChocolateForceHit ? true : isFromHit));
				bConvertAilments = true;
			}
		}

		// When no ailment was set up, the status is applied directly, carrying the block flag.
		if (!bConvertAilments) {
			SetupStatus(status.Attacker, status.ActionUpRate, status.AttackId, status.HitId
				, status.IsBadStatusBlock);
		}


		CharacterState state = null;
		if (CanKnockBack() && status.IsStatusKnockBack) {				// ノックバック
			state = KnockBack(status, status.AttackerPosition);
		}

		// A status that does not cause knockback still ends a Move state by returning the
		// character to idle.
		if (state == null && StateContext.CurrentState.GetID() == (int)Character.StateID.Move) {	// Moveはステータスで上書きされたら正常化させる vol.10115
			Idle(false);
		}
	}
}
