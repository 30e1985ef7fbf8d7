/*
 * Receives hits on a character and turns them into outcomes. Damage lets at most one active
 * barrier status absorb a non-slip hit by zeroing its values, then defers to the base class, flags
 * the character as recently damaged and runs the reaction. KnockBack works out the ailment's
 * knockback kind (a full knockback becomes a bend-backward under PvP) and builds a flat direction
 * away from the attacker before switching into a damage or blast state. Death notifies the
 * controller, enters the dead state, records the kill on the stage data, and releases attack
 * colliders and effects. Effects started here are tracked in playingEffects so they can be stopped
 * one at a time or all at once, and HandleCoopEvent applies incoming coop packets, rebroadcasting
 * some of them when IsOriginal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/** キャラクター. */
public partial class Character : StageObject
{
	/// <summary>
	/// Chooses which attack and hit ids feed the ailment setup. An attack-enchant status uses its
	/// enchant ids and any other status uses the plain ones. The fourth argument is always false
	/// here, and isFromHit is passed through unchanged.
	/// </summary>
	protected void SetupAilementsStatus(StatusData status, bool isFromHit)
	{
		if (status.IsAttackEnchant()) {
			SetupStatusFromAilments(
				status.Attacker,
				status.EnchantAttackId, status.EnchantHitId,
				false, isFromHit);
		}
		else {
			SetupStatusFromAilments(
				status.Attacker,
				status.AttackId, status.HitId,
				false, isFromHit);
		}
	}

	/// <summary>
	/// Returns the damage the base class applied. Barriers are checked in a fixed priority:
	/// revenge, then the plain damage barrier, then the defence barrier. Only the first one present
	/// reacts, even when several are active at once.
	/// </summary>
	public override int Damage(DamageData damage)
	{
		// Slip damage skips every barrier and mental concentration check, so it reaches the base
		// class with its values intact.
		if (!damage.IsSlipDamage) {
			CharacterStatusDamageBarrier dmgBarrier = GetStatus(Refer.Status.DamageBarrier) as CharacterStatusDamageBarrier;
			CharacterStatusRevengeBarrier revengeBarrier = GetStatus(Refer.Status.RevengeBarrier) as CharacterStatusRevengeBarrier;
			CharacterStatusDamageBarrierOfDefence dmgBarrierOfDefence = GetStatus(Refer.Status.DamageBarrierOfDefence) as CharacterStatusDamageBarrierOfDefence;
			CharacterStatusMentalConcentration mentalConcentration = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;

			bool isBarrier = false;

			// The revenge barrier only counts when the hit has an attacker. With no attacker the
			// chain falls through to the next barrier.
			if (null != revengeBarrier && damage.Attacker != null) {
				revengeBarrier.OnDamage(damage);
				isBarrier = true;
			}
			else if (null != dmgBarrier) {
				// The plain damage barrier is handed null rather than the hit, so it reacts
				// without seeing the damage values.
				dmgBarrier.OnDamage(null);
				isBarrier = true;
			}
			else if (null != dmgBarrierOfDefence) {
				// When the defence barrier's OnDamage returns false, the hit is also marked as
				// guarded. Either way it counts as absorbed.
				if (!dmgBarrierOfDefence.OnDamage(damage)) {
					damage.IsGuard = true;
				}
				isBarrier = true;
			}
			else if (mentalConcentration != null) {
				// Mental concentration does not absorb the hit. It is activated and its
				// action-skill finish runs, but isBarrier stays false and the hit keeps its
				// values.
				mentalConcentration.isActivate = true;
				mentalConcentration.OnActionSkillFinish();
			}

			// Zeroing both the physical and element values means the hit still goes through
			// base.Damage, but with both amounts at zero. IsBarrier marks the hit as absorbed for
			// later code.
			if (isBarrier) {
				damage.IsBarrier = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}

		int appliedDamage = base.Damage(damage);

		// Death is checked after the base call, so a killing blow returns before the damage flag
		// is set or the reaction runs.
		if (IsDead()) {
			return appliedDamage;
		}

		// Unity cannot start a coroutine on an inactive object, so the flag is only raised when
		// ResetDamageFlag can run and clear it. Otherwise isDamage is left untouched.
		if (gameObject.activeInHierarchy) {
			isDamage = true;
			StartCoroutine("ResetDamageFlag");
		}

		// The reaction runs even when a barrier absorbed the hit.
		OnDamageReaction(damage);
		return appliedDamage;
	}

	/// <summary>
	/// ランサーの盾が状態異常を防げるかどうか
	/// </summary>
	private bool IsBadStatusBlockByShield()
	{
		// Only a Player with LancerImproveEnable set can block, and then the result follows
		// IsShieldActive. Every other character returns false.
		bool isBlockable = false;
		if (this is Player) {
			Player player = (Player)this;
			if (player.LancerImproveEnable) {
				isBlockable = player.IsShieldActive();
			}
		}
		return isBlockable;
	}

	/// <summary>
	/// ノックバック可能かどうか 
	/// </summary>
	protected virtual bool CanKnockBack()
	{
		// A super-armor action suppresses knockback. Overrides may add further conditions.
		if (IsDuringSuperArmorAction()) {
			return false;
		}

		return true;
	}

	protected CharacterState KnockBack(StatusData status, Vector3 attackerPosition)
	{
		// A carried object is dropped only when some knockback actually happens. With
		// KnockBackType.None, carrying continues.
		StatusAilments.KnockBackType knockBackType = statusAilments.GetKnockBackType();
		if (isCarrying() && knockBackType != StatusAilments.KnockBackType.None) {
			setCarryingLoseFoceIdele(true);
			setCarryingLoseFoceDamage(true);
			RemoveCarrying();
		}

		// PvPモードでは簡易的にノックバック移動とはで差し替える
		if (Singleton<PvpManager>.IsValid()) {
			// When PvpManager is valid, a full KnockBack becomes a BendBackward, so this path
			// never enters the blast state in PvP. Other kinds pass through unchanged.
			knockBackType = knockBackType == StatusAilments.KnockBackType.KnockBack
							? StatusAilments.KnockBackType.BendBackward
							: knockBackType;
		}

		return KnockBack(knockBackType, status, attackerPosition);
	}

	protected CharacterState KnockBack(
		StatusAilments.KnockBackType type,
		StatusData status,
		Vector3 attackerPosition)
	{
		// The direction points from the attacker to this character with height removed, so the
		// knockback stays horizontal. If both positions coincide on the ground plane, Unity's
		// Normalize leaves a zero vector.
		Vector3 direction = myTransform.position - attackerPosition;
		direction.y = 0.0f;
		direction.Normalize();
		int knockBackMoveSpeed;

		switch (type) {
		case StatusAilments.KnockBackType.KnockBack:
			// Only a full knockback is scaled, by the hit's knockBackSpeed from the attack table;
			// for example, a speed of 5 gives a velocity of length 5. Other kinds, or an attack id
			// absent from the table, keep the unit-length (or zero) direction.
			if (AttackTable.Datas.ContainsKey(status.AttackId)) {
				knockBackMoveSpeed = AttackTable.Datas[status.AttackId].hitDatas[status.HitId].knockBackSpeed;
				direction *= knockBackMoveSpeed;
			}
			break;
		}
		return KnockBack(type, direction);
	}

	protected CharacterState KnockBack(StatusAilments.KnockBackType type, Vector3 velocity)
	{
		// The stored knockback value for this type is cleared before the reaction, whatever
		// happens below.
		statusAilments.ClearKnockBackValue(type);

		switch (type) {
		case StatusAilments.KnockBackType.Pushed:
			// When IsKnockBackMove is false, the push still runs with a zero velocity, so the
			// character reacts without moving.
			if (IsKnockBackMove()) {
				velocity *= 1f;
			}
			else {
				velocity = Vector3.zero;
			}
			// A push never changes state, so the method returns null for it.
			statusAilments.KnockBackPushed(velocity);
			break;
		case StatusAilments.KnockBackType.BendBackward:
			// A bend-backward is ignored while the Shock status is present, and execution falls
			// through to return null.
			if (null == GetStatus(Refer.Status.Shock)) {
				if (IsKnockBackMove()) {
					velocity *= 1f;
				}
				else {
					velocity = Vector3.zero;
				}
				// The controller is forced to idle before the damage state is entered.
				if (null != controller) {
					controller.OnForceCharacterToIdle();
				}
				return DamageKnockBack(velocity);
			}
			break;
		case StatusAilments.KnockBackType.KnockBack:
			if (null != controller) {
				controller.OnForceCharacterToIdle();
			}
			// A full knockback ignores IsKnockBackMove and always hands its velocity to the blast
			// state.
			return DamageBlast(velocity);
		}
		// Null means no state change happened. Otherwise the caller receives the new state.
		return null;
	}

	/// <summary>
	/// Overrides return false to keep knockback reactions but cancel their movement.
	/// </summary>
	protected virtual	bool IsKnockBackMove()
	{
		return true;
	}

	/// <summary>
	/// スパルムのこしぬけ判定が発動するかどうか 
	/// </summary>
	protected virtual bool CanFaint()
	{
		// Uses the same super-armor rule as CanKnockBack, so each can be overridden on its own.
		if (IsDuringSuperArmorAction()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 被弾可能かどうか.※backgroundのみ.
	/// </summary>
	protected virtual bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		// Puppets, a missing state context or current state, rolling, and action states flagged
		// IsNoDamage all refuse the hit. hitObj and ac are not read here and are left for
		// overrides.
		if (IsPuppet) {
			return false;
		}

		if (StateContext == null) {
			return false;
		}

		if (StateContext.CurrentState == null) {
			return false;
		}

		switch ((Character.StateID)StateContext.CurrentState.GetID()) {
		case StateID.Rolling:
			return false;
		}

		CharacterStateAction stateAction = StateContext.CurrentState as CharacterStateAction;
		if (stateAction != null
			&& stateAction.IsNoDamage) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// 被弾判定判定.
	/// </summary>
	/// <returns><c>true</c>, if damage hit was isd, <c>false</c> otherwise.</returns>
	/// <param name="attackCollision">Attack collision.</param>
	protected virtual bool IsDamageHit(AttackCollision attackCollision)
	{
		// Sure-hit attacks skip the roll. Otherwise DamageData.IsHit decides from the attack's
		// HitValue and this character's Agi.
		if (attackCollision.attack.IsSurehit) {
			return true;
		}

		int hitPer = attackCollision.attack.HitValue;
		return DamageData.IsHit(hitPer, Agi);
	}

	/// <summary>
	/// HP吸収かどうか.
	/// </summary>
	protected virtual bool IsDrainHit(Refer.Status s)
	{
		// Only the self and friend HP-drain statuses count. Overrides may widen the set.
		switch (s) {
		case Refer.Status.DrainMyself:
		case Refer.Status.DrainFriend:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// SP吸収かどうか.
	/// </summary>
	protected virtual bool IsDrainSpHit(Refer.Status s)
	{
		switch (s) {
		case Refer.Status.DrainSpMyself:
		case Refer.Status.DrainSpFriend:
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// Each hit in Damage starts a new copy of this coroutine, so isDamage goes false 0.3 seconds
	/// after the earliest pending hit, not the latest one.
	/// </summary>
	IEnumerator ResetDamageFlag()
	{
		yield return new WaitForSeconds(0.3f);
		isDamage = false;
	}

	private void ResetDamageNum()
	{
		DamageNum = 0;
	}

	public virtual void ResetNonTargetingTimer()
	{
	}

	/// <summary>
	/// 登録つスキルのIDからカード挙動が直接操作かどうかの判定.
	/// </summary>
	/// <returns><c>true</c> if this instance is action skill the specified skillId; otherwise, <c>false</c>.</returns>
	public bool IsActionSkill(int skillId)
	{
		// Reads the hundreds digit of the id. For 1234: 1234/100 = 12, and 12 % 10 = 2, so it
		// counts. For 1134 the digit is 1, so it does not. Negative ids give a negative digit and
		// never count.
		if ((skillId / 100 % 10) >= 2) {
			return true;
		}
		return false;
	}

	public bool IsSpecialActionSkill(int skillId)
	{
		// Reads the tens digit instead. For 1295: 1295/10 = 129, and 129 % 10 = 9, so it returns
		// true. Any tens digit below 9 returns false.
		if ((skillId / 10 % 10) >= 9) {
			return true;
		}
		return false;
	}

	public bool IsIgnoreWeoponTypeSkill(int skillId)
	{
		// Only ids 18 and 19 qualify. No other check is made.
		if (skillId == 18 || skillId == 19) {
			return true;
		}
		return false;
	}

	public override void Death(int skillId, StageObject attacker)
	{
		// The skill id and attacker are ignored, and the death runs exactly like the parameterless
		// one.
		Death();
	}

	public override void Death()
	{
		// The controller and targeting are shut down and the base death runs before the dead state
		// is set.
		if (controller != null) {
			controller.Death();
		}

		LostTarget();

		base.Death();

		if (this is Monster) {
			// Monsters always set the dead state with the second flag true.
			StateContext.SetState(new CharacterStateDead(this), true);
		}
		else {
			// どさくさ対応.IsOriginalを0.3msごとに切り替えると何かIsOriginal=falseが死亡遷移をキャンセルしてる.
			bool isRemote = false;
			// Other characters pass true only when original or standalone, so a remote copy enters
			// the dead state with false.
			if (IsOriginal || IsStandalone) {
				isRemote = true;
			}

			StateContext.SetState(new CharacterStateDead(this), isRemote);
		}

		// The death event fires only when a last attacking player has been recorded.
		if (m_LastAttackPlayer != null) {
			OnDeathEvent(m_LastAttackPlayer);
		}

		// 撃破数を更新.
		UpdateDeathStatistics();

		// The angle area is erased over 0.5 seconds, and the field is cleared so a second Death
		// call does not erase it again.
		if (effectArea != null) {
			EraseAngleArea(effectArea, 0.5f);
			effectArea = null;
		}

		StopEffect(EffectManager.Effect.AlwaysHitAttackWarning);
		StopCoroutine("UpdateAlwaysHitAttackColor");

		// Passing true includes inactive children, so disabled attack colliders are released too.
		foreach (AttackCollision attackCol in GetComponentsInChildren<AttackCollision>(true)) {
			attackCol.Release();
		}

		// Stage bookkeeping needs InGameManager. Without it, the death ends here.
		if (!Singleton<InGameManager>.IsValid()) {
			return;
		}

		DeathEnemyRecode();
	}

	public void DeathEnemyRecode()
	{
		// Marks the enemy dead on its own data and on the current stage's entry with the same data
		// id. A missing stage or enemy leaves only the local flag set.
		if (stageEnemyData != null) {
			stageEnemyData.isOnceDead = true;

			if (Singleton<InGameManager>.I.stages.ContainsKey(Singleton<InGameManager>.I.currentStageId)) {
				InGameManager.Stage stage = Singleton<InGameManager>.I.stages[Singleton<InGameManager>.I.currentStageId];
				if (stage != null) {
					InGameManager.Enemy enemy = stage.enemies.Find(o => o.data.id == stageEnemyData.data.id);
					if (enemy != null) {
						enemy.isOnceDead = true;
					}
				}
			}

			// Enemies whose appear value is 6, 7 or 8 are kept out of destroyEnemyIds. An id
			// already in the list is not added again, so repeated deaths of one enemy are recorded
			// once.
			if (IsEnableReflectedResultValue()) {
				if (stageEnemyData.data.appear != 6
					&& stageEnemyData.data.appear != 7
					&& stageEnemyData.data.appear != 8)
				{
					if (Singleton<InGameManager>.I.result.destroyEnemyIds.FindIndex(o => o.value == stageEnemyData.data.id) == -1) {
						Singleton<InGameManager>.I.result.destroyEnemyIds.Add((XorInt)stageEnemyData.data.id);
					}
				}
			}
		}
	}

	/** 死亡状態かどうか. */
	public override bool IsDead()
	{
		// A missing state context or current state counts as dead. Damage and HandleCoopEvent
		// therefore treat uninitialised or torn-down characters as dead.
		if (StateContext == null) {
			return true;
		}

		if (StateContext.CurrentState == null) {
			return true;
		}

		return StateContext.CurrentState is CharacterStateDead;
	}

	/** 完全に死んだかどうか. */
	public virtual bool IsDeadComplete()
	{
		if (StateContext == null) {
			return true;
		}

		if (StateContext.CurrentState == null) {
			return true;
		}

		// A living character returns false. Only a dead state reports completion, through
		// IsCompleteDead.
		CharacterStateDead state = StateContext.CurrentState as CharacterStateDead;
		if (state == null) {
			return false;
		}

		return state.IsCompleteDead;
	}

	protected override void DropItems(Item[] items)
	{
		// isItemDroped limits drops to one per stage enemy, and enemies with appear 7 or 8 never
		// drop. Characters without stage data always defer to the base.
		if (stageEnemyData != null) {
			if (stageEnemyData.isItemDroped) {
				return;
			}

			if (stageEnemyData.data.appear == 7 ||
				stageEnemyData.data.appear == 8)
			{
				return;
			}
		}

		base.DropItems(items);

		if (stageEnemyData != null) {
			// The flag is set after the base call, whatever the base actually dropped.
			stageEnemyData.isItemDroped = true;
		}
	}

	/// <summary>
	/// タイムアタック用のスコア加算値.
	/// </summary>
	/// <returns>The time attack score value.</returns>
	public override float GetTimeAttackScoreValue()
	{
		// InGameManager.Enemyの情報で判断.
		if (stageEnemyData != null
			&& (int)stageEnemyData.param.scoreKey1 == 1) {
			// scoreVal1 is scaled by 0.001, so 2500 yields 2.5. Only enemies whose scoreKey1 is 1
			// use it.
			return (int)stageEnemyData.param.scoreVal1 * 0.001f;
		}
		return base.GetTimeAttackScoreValue();
	}

	public override float GetTimeAttackMinusScoreValue()
	{
		// InGameManager.Enemyの情報で判断.
		if (stageEnemyData != null
		    && (int)stageEnemyData.param.scoreKey1 == 1) {
			// Uses the same scale, negated, so a scoreVal1_2 of 2500 gives -2.5.
			return -(int)stageEnemyData.param.scoreVal1_2 * 0.001f;
		}
		return base.GetTimeAttackMinusScoreValue();
	}

	public virtual bool IsEnablePush()
	{
		return true;
	}

	protected virtual bool IsEnableRotate()
	{
		return true;
	}

	public CharacterState DamageKnockBack(Vector3 velocity)
	{
		CharacterStateDamage state = new CharacterStateDamage(this);
		state.moveTime = 0.25f;
		// Speed is twice the velocity's length over a fixed 0.25 seconds. A length of 4 moves at 8
		// for 0.25 s, covering about 2 units. A zero velocity normalizes to zero, so the state
		// plays without moving.
		state.moveSpeed = velocity.magnitude * 2f;
		state.moveDirection = velocity.normalized;
		StateContext.SetState(state, true);

		return state;
	}

	public virtual CharacterState DamageBlast(Vector3 velocity)
	{
		CharacterStateDamageBlast state = new CharacterStateDamageBlast(this);
		// The velocity is handed to the blast state unchanged.
		state.Velocity = velocity;
		StateContext.SetState(state, true);

		return state;
	}

	public virtual CharacterState DamageUpper()
	{
		CharacterStateDamageUpper state = new CharacterStateDamageUpper(this);
		StateContext.SetState(state, true);

		return state;
	}
	public void PlayBGM( object[] args )
	{
		if (!Singleton<SoundManager>.IsValid()) {
			return;
		}

		// Expects args[0] to be a string and args[1] a bool. A shorter array or other types throw
		// on the index or cast.
		string name = (string)args[0];
		bool isLoop = (bool)args[1];
		Singleton<SoundManager>.I.Play( name, isLoop);
	}

	public void PlayBGM(string bgmName, bool isLoop)
	{
		if (!Singleton<SoundManager>.IsValid()) {
			return;
		}
		
		Singleton<SoundManager>.I.Play(bgmName, isLoop);
	}

	public void PlayBGMOneShot(string bgmName)
	{	
		if (!Singleton<SoundManager>.IsValid()) {
			return;
		}
		
		// Differs from PlayBGM only in the fixed false loop flag, the null third argument and the
		// true fourth argument.
		Singleton<SoundManager>.I.Play(bgmName, false, null, true);
	}

	/// <summary>
	/// ボイス再生.引数によるコール用.
	/// </summary>
	/// <param name="num">Number.</param>
	public virtual void PlayVoiceNum(int num)
	{
		// Numbers outside VoiceType are ignored rather than cast.
		if (Enum.IsDefined(typeof(SoundManager.VoiceType), num)) {
			PlayVoice((SoundManager.VoiceType)num);
		}
	}

	/// <summary>
	/// ボイス再生.引数によるコール用.指定したキャラのボイスをランダムで1つ.
	/// </summary>
	/// <param name="args">Arguments.</param>
	public virtual void PlayVoiceRandomNum(object[] args)
	{
		// Reads exactly five ints from args, so fewer elements or non-int values throw. Entries of
		// -1 or below are dropped, so {3, -1, 7, -1, -1} picks 3 or 7 with equal odds.
		List<int> arg = new List<int>();
		// オブジェクトで渡しているので5つとる.
		for (int i=0;i<5;i++) {
			int r = (int)args[i];
			// -1だと再生されないので、-1は除外.
			if ( r > -1 ) {
				arg.Add(r);
			}
		}
		if ( arg.Count <= 0 ) {
			return;
		}
		// The integer overload of Random.Range excludes its maximum, so rand falls in 0 to
		// Count-1.
		int rand = UnityEngine.Random.Range(0, arg.Count);
		if ( rand >= arg.Count) {
			return;
		}
		PlayVoiceNum(arg[rand]);
	}

	/// <summary>
	/// ボイス再生.
	/// </summary>
	/// <param name="type">Type.</param>
	public virtual void PlayVoice(SoundManager.VoiceType type)
	{
	}

	public virtual void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (StateContext != null) {
			StateContext.OnDestroy();
		}

		if (hpBar != null) {
			// In play mode Destroy is used. Outside play mode DestroyImmediate removes the bar and
			// name plate at once.
			if (Application.isPlaying) {
				Destroy(hpBar.gameObject);

				if (nameOverhead != null) {
					Destroy(nameOverhead.gameObject);
					nameOverhead = null;
				}
			}
			else {
				DestroyImmediate(hpBar.gameObject);

				if (nameOverhead != null) {
					DestroyImmediate(nameOverhead.gameObject);
					nameOverhead = null;
				}
			}
			hpBar = null;
		}

		// Mini-map removal needs both the manager and its InGameUI.
		if (Singleton<InGameManager>.IsValid() && null != Singleton<InGameManager>.I.InGameUI)
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.RemoveCharacter(this);
		}

		if (ShadowRoot != null) {
			Destroy(ShadowRoot);
			ShadowRoot = null;
		}

		if (m_JustDodgeCollider != null) {
			Destroy(m_JustDodgeCollider);
			m_JustDodgeCollider = null;
		}

		// Effects are stopped last, after the state context and UI objects are torn down.
		StopEffectAll();
	}

	// Effectを再生する.引数によるコール用.
	public void PlayEffect( object[] args )
	{
		// Expects args[0] to be an int effect id and args[1] a node name.
		int e = (int)args[0];
		string pn = (string)args[1];
		EffectController ef = PlayEffect(e, pn, Vector3.zero);
	}

	/// <summary>
	/// 指定したノードにエフェクトを再生する.
	/// </summary>
	/// <param name="effect">列挙体のエフェクトID.</param>
	/// <param name="parent_node_name">親ノード名.</param>
	/// <param name="offset">再生位置のオフセット.</param>
	public EffectController PlayEffect(EffectManager.Effect effect, string parent_node_name, Vector3 offset)
	{
		return PlayEffect((int)effect, parent_node_name, offset);
	}

	/// <summary>
	/// 指定したノードにエフェクトを再生する.
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	/// <param name="parent_node_name">親ノード名.</param>
	/// <param name="offset">再生位置のオフセット.</param>
	public virtual EffectController PlayEffect(int id, string parent_node_name, Vector3 offset)
	{
		// Falls back to this character's own transform when no node name is given or the named
		// node is not found. The effect is reset to the parent's origin with identity rotation and
		// unit scale. Every created effect goes into playingEffects, which the StopEffect and
		// IsPlayEffect methods rely on.
		if (!Singleton<EffectManager>.IsValid()) {
			return null;
		}

		Transform parent = null;
		if (!string.IsNullOrEmpty(parent_node_name)) {
			parent = SearchTransform(parent_node_name);
		}

		if (parent == null) {
			parent = myTransform;
		}

		EffectController ef = Singleton<EffectManager>.I.Create(id, parent);
		if (ef == null) {
			return null;
		}

		ef.Parent = parent;
		ef.LocalPosition = Vector3.zero;
		ef.LocalRotation = Quaternion.identity;
		ef.LocalScale = Vector3.one;
		playingEffects.Add(ef);
		return ef;
	}

	/// <summary>
	/// エフェクト停止.(単体).
	/// </summary>
	/// <param name="effect">エフェクトID.</param>
	public void StopEffect(EffectManager.Effect effect)
	{
		StopEffect((int)effect);
	}

	/// <summary>
	/// エフェクト停止.(単体).
	/// </summary>
	/// <param name="id">エフェクトID.</param>
	public void StopEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid()) {
			return;
		}

		// Only the first tracked effect with this id is removed and destroyed, and others with the
		// same id keep playing. A null entry found here is removed without a Destroy call.
		int idx = playingEffects.FindIndex(e => e.Id == id);
		if (idx < 0) {
			return;
		}

		EffectController ef = playingEffects[idx];
		playingEffects.RemoveAt(idx);
		if (ef != null) {
			Singleton<EffectManager>.I.Destroy(ef, true);
		}
	}

	/// <summary>
	/// エフェクト停止.(単体.指定されたエフェクトコントローラ).
	/// </summary>
	/// <param name="ef">エフェクトコントローラ.</param>
	public void StopEffect(EffectController ef)
	{
		if (!Singleton<EffectManager>.IsValid()) {
			return;
		}

		// The controller is destroyed even if this character was not tracking it.
		if (ef != null) {
			playingEffects.Remove(ef);
			Singleton<EffectManager>.I.Destroy(ef, true);
		}
	}

	/// <summary>
	/// エフェクト停止.(全て).
	/// </summary>
	public void StopEffectAll()
	{
		if (Singleton<EffectManager>.IsValid()) {
			// The list is cleared even when the manager is gone, which drops the references
			// without destroying them.
			foreach (EffectController ef in playingEffects) {
				Singleton<EffectManager>.I.Destroy(ef, true);
			}
		}
		playingEffects.Clear();
	}

	public bool IsPlayEffect(EffectManager.Effect effect)
	{
		return IsPlayEffect((int)effect);
	}

	public bool IsPlayEffect(int id)
	{
		if (!Singleton<EffectManager>.IsValid()) {
			return false;
		}
		// Searches only this character's list, so effects not started through PlayEffect are not
		// seen.
		return null != playingEffects.Find(e => e.Id == id);
	}

	/// <summary>
	/// 歩き速度取得.
	/// </summary>
	/// <returns>The walk speed.</returns>
	public virtual float GetWalkSpeed()
	{
		return WalkSpeed;
	}

	/// <summary>
	/// 走り速度取得.
	/// </summary>
	/// <returns>The run speed.</returns>
	public virtual float GetRunSpeed()
	{
		return RunSpeed;
	}

	/// <summary>
	/// 行動スキルによるアピールを行う時にアピールを行うかどうかを指定する.
	/// </summary>
	/// <param name="isLook">プレイヤーに向くかどうか.</param>
	public void SetLookTargetForAction(bool isLook)
	{
		// Only an action state is affected. In any other state the call does nothing.
		if (StateContext != null) {
			IState states = StateContext.CurrentState;
			if (states != null) {
				CharacterStateAction skillState = states as CharacterStateAction;
				if (skillState != null) {
					skillState.isLookTarget = isLook;
				}
			}
		}
	}

	public void SetLookTargetForActionSemiAuto(bool isLook)
	{
		// The manual-direction flag is set whether or not an action state exists.
		m_IsManualDirection = true;
		SetLookTargetForAction(isLook);
	}

	/// <summary>
	/// 行動スキル実行時のセンサー範囲の拡張.
	/// </summary>
	/// <param name="expandRange">拡張する値.</param>
	public void SetSensorUp(float expandRange)
	{
		// The range is stored before SetupSensorArea runs so the rebuilt area can use it.
		// ResetSensorUp only clears the value and does not rebuild.
		sensorUpValueForAction = expandRange;
		SetupSensorArea();
	}

	/// <summary>
	/// 行動スキル実行時のセンサー範囲の拡張情報をリセット.
	/// </summary>
	public void ResetSensorUp()
	{
		sensorUpValueForAction = 0f;
	}

	public virtual int GetNormalAttackSkillId(int index)
	{
		return 0;
	}

	public virtual int GetSpecialAttackSkillId(int index)
	{
		return 0;
	}

	public override void SetupDefaultShader()
	{
		base.SetupDefaultShader();

		// Reading Renderer.material gives each renderer its own material instance in Unity, so
		// these changes affect only this character.
		foreach (Renderer renderer in toonRenderers) {
			if (renderer == null) {
				continue;
			}

			renderer.material.shader = GetDefaultShader();
			renderer.material.SetColor("_OutlineColor", defaultOutlineColor);
		}
		isUpdateOutline = true;
	}

	public override void ResetColor()
	{
		foreach (Renderer renderer in toonRenderers) {
			if (renderer == null) {
				continue;
			}

			// Sets the add colour to black and the multiply colour to white, then restores the
			// shader and outline as SetupDefaultShader does, but leaves isUpdateOutline unchanged.
			if (renderer.material == null) {
				continue;
			}

			renderer.material.SetColor("_AddColor", Color.black);
			renderer.material.SetColor("_MulColor", Color.white);

			renderer.material.shader = GetDefaultShader();
			renderer.material.SetColor("_OutlineColor", defaultOutlineColor);
		}	
	}

	public virtual Shader GetDefaultShader()
	{
		// Returns CharacterManager's shared outline shader, which assumes the manager exists.
		return Singleton<CharacterManager>.I.outlineShader;
	}

	/// <summary>
	/// スプレー通り抜け用。Unlitに変える。
	/// </summary>
	public void SetupUnlitShader()
	{
		// The shader is looked up by name once and applied to each toon renderer.
		// SetupDefaultShader or ResetColor restores the default.
		Shader shader = Shader.Find ("Mobile/Unlit Mul Color");
		foreach (Renderer renderer in toonRenderers) {
			if (renderer == null) {
				continue;
			}
			
			renderer.material.shader = shader;
		}
	}

	/// <summary>
	/// スプレー通り抜け用。
	/// </summary>
	public void SetVisible(bool isVisible)
	{
		foreach (Renderer renderer in toonRenderers) {
			if (renderer == null) {
				continue;
			}
			
			// Only toon renderers are toggled. Any other renderers on the character keep their
			// state.
			renderer.enabled = isVisible;
		}
	}

	public override void SetupTargetShader()
	{
		base.SetupTargetShader();

		foreach (Renderer renderer in toonRenderers) {
			if (renderer == null) {
				continue;
			}

			// Adds a red outline on top of the base target setup.
			renderer.material.SetColor("_OutlineColor", Color.red);
		}		
	}

	public override void SetupManualTargetShader()
	{
		base.SetupTargetShader();

		foreach (Renderer renderer in toonRenderers) {
			if (renderer == null) {
				continue;
			}
			
			renderer.material.SetColor("_ Color", Color.red);
		}
	}

	/// <summary>
	/// Every packet type handled here returns true, including those that end up doing nothing.
	/// Unknown types go to the base class, and its result is returned.
	/// </summary>
	public override bool HandleCoopEvent(Coop_Model_Base model)
	{
		switch (model.packet_type) {
		case PACKET_TYPE.POSITION:
			// Positions are ignored while the character is in a cannon warp, its standby state, or
			// a capsule. The break exits the switch and still returns true.
			if (StateContext != null) {
				IState p_state = StateContext.CurrentState;
				if (p_state is CharacterStateCannonWarp) {
					break;
				}
				else if (p_state is CharacterStateStandbyCannonWarp) {
					break;
				}
                else if( p_state is CharacterStateInCapsule)
                {
                    break;
                }
			}

			Coop_Model_Position transModel = (Coop_Model_Position)model;
			myTransform.position = transModel.position;
			// direction is a yaw in degrees around world up.
			myTransform.rotation = Quaternion.AngleAxis(transModel.direction, Vector3.up);

			// Only the original instance rebroadcasts. Copies apply the packet without sending it
			// on.
			if (IsOriginal) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(
					model, model.GetType(), false);
			}
			break;

		case PACKET_TYPE.STATUS:
		{
			Coop_Model_Status statusModel = (Coop_Model_Status)model;
			StatusData status = statusModel.ConvertToStatusData();
			if (!IsDead()) {
				// 抗力闘気（回復）対応.効果が回復の場合はCoopのIsOriginal切り替えの影響を無視して反映する.
				int effectId = -1;
				AttackTable.HitData hitData = null;
				// Effect 27 is routed to the recovery functions instead of the status ones. An
				// attack id absent from the table leaves effectId at -1.
				if (AttackTable.Datas.ContainsKey(status.AttackId)) {
					hitData = AttackTable.Datas[status.AttackId].hitDatas[status.HitId];
					if (hitData != null) {
						effectId = hitData.effect;
					}
				}
				if (effectId == 27)
				{
					// The original applies the recovery. A copy only evaluates it, and in
					// two-player coop it also reserves it for the other side.
					if (IsOriginal) {
						StatusRecovery(status);
					}
					else {
						EvaluateStatusRecovery(status);

						// セッション時パートナー側が1Pだったら2P側に適用するため応答予約.
						if (Singleton<CoopManager>.I.IsCoop2p) {
							StatusRecoveryReserves(status);
						}
					}
				}
				else {
					// Ordinary statuses use the same split: the original applies them through
					// Status, and a copy only evaluates them.
					if (IsOriginal) {
						Status(status);
					}
					else {
						EvaluateStatusData(status);
					}
				}
			}
			break;
		}

		case PACKET_TYPE.TARGET:
		{
			Coop_Model_Target targetModel = (Coop_Model_Target)model;
			// The target id is resolved through StageManager, and the result is passed on as it
			// is.
			StageObject targetObj = Singleton<StageManager>.I.GetStageObject(targetModel.TargetObjectId);
			SetTargetObjectImpl(targetObj);

			if (IsOriginal) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(
					model, model.GetType(), false);
			}
			break;
		}

		case PACKET_TYPE.HATE:
		{
			Coop_Model_Hate hateModel = (Coop_Model_Hate)model;
			// The whole hate map is replaced, not merged.
			hates = hateModel.HateMap;

			if (IsOriginal) {
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(
					model, model.GetType(), false);
			}
			break;
		}

		case PACKET_TYPE.HEAL:
		{
			Coop_Model_Heal healModel = (Coop_Model_Heal)model;
			HealData healData = healModel.ConvertToHealData();
			if (!IsDead()) {
				if (IsOriginal) {
					Heal(healData);
				}
				else {
					EvaluateHeal(healData.HealValue, healData.IsDrawFont);

					// セッション時パートナー側が1Pだったら2P側に適用するため応答予約.
					if (Singleton<CoopManager>.I.IsCoop2p
						&& healModel.HealReserves) {
						HealReserves(healData);
					}
				}
			}
			break;
		}
		case PACKET_TYPE.SHADOW_CLONE_CRUSH:
		{
			// The clone status is looked up on this object's own components. Without it, the
			// packet is dropped but still reported as handled.
			Coop_Model_ShadowCloneCrush model_ef = model as Coop_Model_ShadowCloneCrush;
			CharacterStatusShadowClone sc = GetComponent<CharacterStatusShadowClone>();
			if ( sc != null ) {
				sc.DestroyShadowClone( model_ef.bodyId );
			}
		}
		break;
		case PACKET_TYPE.SHADOW_CLONE_FUNNEL_CRUSH:
		{
			Coop_Model_ShadowCloneFunnelCrush model_ef = model as Coop_Model_ShadowCloneFunnelCrush;
			CharacterStatusShadowCloneFunnel sc = GetComponent<CharacterStatusShadowCloneFunnel>();
			if ( sc != null ) {
				sc.DestroyShadowClone( model_ef.bodyId );
			}
		}
		break;
		case PACKET_TYPE.SHADOW_CLONE_ROUND_CRUSH:
		{
			Coop_Model_ShadowCloneRoundCrush model_ef = model as Coop_Model_ShadowCloneRoundCrush;
			CharacterStatusShadowCloneRound sc = GetComponent<CharacterStatusShadowCloneRound>();
			if ( sc != null ) {
				sc.DestroyMine( model_ef.bodyId , model_ef.isBurst , model_ef.isChase , true );
			}
		}
		break;
		case PACKET_TYPE.SHADOW_CLONE_STAND_CRUSH:
		{
			Coop_Model_ShadowCloneStandCrush model_ef = model as Coop_Model_ShadowCloneStandCrush;
			CharacterStatusShadowCloneStand sc = GetComponent<CharacterStatusShadowCloneStand>();
			if ( sc != null ) {
				sc.ReservePacket( model_ef );
			}
		}
		break;
		case PACKET_TYPE.PUMPKINBOM_CRUSH:
		{
			Coop_Model_PumpkinBomCrush model_ef = model as Coop_Model_PumpkinBomCrush;

			PumpkinBomb pb = null;
			// A heal bomb whose weapon bullet id differs from the packet's is skipped even if its
			// body id matches. The first bomb with the matching body id bursts.
			foreach ( GameObject obj in bullets ) {
				PumpkinBomb b = obj.GetComponent<PumpkinBomb>();
				if ( b == null ) continue;

				PumpkinBombHeal pbh = b as PumpkinBombHeal;
				if ( pbh != null && pbh.weaponData.burretId != model_ef.bulletId ) {
					continue;
				}

				if ( b.Id == model_ef.bodyId ) {
					pb = b;
					break;
				}
			}
			if ( pb != null ) {
				pb.Burst();
			}
		}
		break;

		case PACKET_TYPE.STATUS_END:
		{
			Coop_Model_StatusEnd model_ef = model as Coop_Model_StatusEnd;
			// The named status is ended only if it is currently active.
			CharacterStatus status = GetStatus( model_ef.Status );
			if ( status != null ) {
				status.End();
			}
		}
		break;
		case PACKET_TYPE.ACTION_SKILL_MOVE:
		{
			Coop_Model_ActionSkillMove model_ef = (Coop_Model_ActionSkillMove)model;
			// The model applies the move data to this character itself.
			model_ef.ConvertToActionSkillMoveData( this );
		}
		break;
		default:
			return base.HandleCoopEvent(model);
		}

		return true;
	}

	public bool IsPlaying()
	{
		return Motion.IsPlaying(animation, currentAnimationName);
	}

	protected override bool CurrentStateCanDie()
	{
		// Predation and resurrection states block dying, and other states defer to the base. A
		// current state must exist here.
		switch((StateID)StateContext.CurrentState.GetID()) {
		case StateID.Predation:
		case StateID.Resurrection:
			return false;
		}
		return base.CurrentStateCanDie();
	}

	protected override bool PrepareToDie()
	{
		CharacterStatusResurrection resurrection
			= GetStatus(Refer.Status.Resurrection) as CharacterStatusResurrection;

		// Returns false to cancel death while resurrections remain. With a ResurrectionCount of 2,
		// the first two lethal hits enter the resurrection state with HpRate and the third one
		// dies. resurrectionCount is not reset here.
		if (resurrection != null
			&& resurrectionCount < resurrection.ResurrectionCount) {
			resurrectionCount += 1;
			var state = new CharacterStateResurrection(this, resurrection.HpRate);
			var isRemote = IsOriginal || IsStandalone;
			StateContext.SetState(state, isRemote);
			return false;
		}

		return true;
	}

	public virtual	void SetMulColor(Color color)
	{
		// Does nothing outside play mode. In play mode it sets _Color on each toon renderer's
		// material.
		if (!Application.isPlaying) {
			return;
		}

		foreach (Renderer renderer in toonRenderers) {
			if (renderer != null) {
				renderer.material.SetColor("_Color", color);
			}
		}
	}
}
