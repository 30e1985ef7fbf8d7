/*
 * Handles how a character takes hits and the movement, motion and targeting hooks that action
 * states and subclasses call into. A trigger hit reaches BeHurt, which drops dead or invincible
 * targets, gets the AttackCollision and sorts its hit effect into heal, buff, status recovery,
 * skill-gauge heal, rule status, skill-gauge damage or poison, or ordinary damage, in that order.
 * Ordinary damage goes through DamageProcess, which scales the damage, applies the status first
 * and then feeds the dealt amount to the HP and SP drain handlers. Those handlers share heal data
 * out to allies depending on the CoopManager mode. The movement helpers only act while the current
 * state is a CharacterStateAction and do nothing otherwise.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Character : StageObject
{
	/// <summary>
	/// 遅延思考のカウンタの初期化
	/// </summary>
	public virtual void InitThinkDelayCounter()
	{
		// The counter is refilled only when the player info turns slow think delay on; otherwise
		// m_ThinkDelayTimeRemain keeps whatever value it had before.
		if( Singleton<GlobalDataManager>.IsValid() &&
			Singleton<GlobalDataManager>.I.m_Player.info.IsActiveSlowThinkDelay )
		{
			m_ThinkDelayTimeRemain = m_ThinkDelayTimeMax;
		}
	}

	/// <summary>
	/// 遅延思考カウンタの更新
	/// </summary>
	public virtual void UpdateThinkDelayCounter()
	{
		// The countdown stops once the value reaches zero or below, so the last frame's
		// subtraction can leave it slightly negative.
		if(m_ThinkDelayTimeRemain > 0.0f &&
			Singleton<TimeManager>.IsValid())
		{
			// 経過時間分減算
			m_ThinkDelayTimeRemain -= Singleton<TimeManager>.I.DeltaTime3D;
		}
	}

	/// <summary>
	/// アクション終了後
	/// </summary>
	/// <param name="state">ステート</param>
	public virtual void OnActionEndAfter( IState state )
	{
	}

	/// <summary>
	/// 防御状態へ
	/// </summary>
	public virtual void Guard()
	{
		// The parameterless form always guards for 1.0 time units.
		Guard( 1.0f );
	}
	public virtual void Guard( float time )
	{
		// Each call builds a new guard state and replaces the current state, so a guard already
		// running restarts with the new time.
		CharacterStateGuard state = new CharacterStateGuard( this );
		state.time = time;
		StateContext.SetState( state );
	}
	public virtual void OnGuardEnd()
	{
	}

	//------------MotionManager系のメソッドのラップAPI--------------///
	// 以下のメソッドはMotonManagerの機能をstaticで利用する代わりに
	// Characterクラスに所属するメソッドを用いることによるデメリットを解消するためのラップメソッドである
	// そのため、MotionManager.CorssFadeを直接呼ぶことは避け、
	// 必ずMotionManagerをラップしたAPIを叩くように
	// シンプルなステートマシンの場合、LightMotionState.Chracterクラスをベースとしたいわゆるx_chara.***でよい
	// ただ、可読性の向上や、スケール拡大化時の再生速度スピードアップを行う（というかデメリット回避）のためのメソッドを別途記述している
	public virtual void PlayMotionIdle()
	{
	}
	/// <summary>
	/// These motion hooks are empty in this class and only play something where a subclass
	/// overrides them.
	/// </summary>
	public virtual void PlayMotionIdleCharge()
	{
	}
	public virtual void PlayMotionIdleStun()
	{
	}
	public virtual void PlayMotionEmergencyDetour()
	{
	}
	public virtual void PlayMotionSkillWaiting()
	{
	}
	public virtual void PlayMotionGuard()
	{
	}
	public virtual void PlayMotionGuardEnd()
	{
	}
	public virtual void PlayMotionWalk()
	{
	}
	public virtual void PlayChargeWalk()
	{
	}
	public virtual void PlayWalkStealthily( bool isRight )
	{
	}
	public virtual void PlayMotionRun()
	{
	}
	public virtual void PlayMotionDamage()
	{
	}
	public virtual void PlayMotionDie()
	{
	}
	public virtual void PlayMotionDieLoop()
	{
	}
	public virtual void PlayMotionWin()
	{
	}
	public virtual void PlayMotionStepIn()
	{

	}
	public virtual void PlayMotionStandUp()
	{

	}
	public virtual void PlayMotionDownStart()
	{

	}
	public virtual void PlayMotionDown()
	{
	}
	public virtual void PlayMotionDownEnd()
	{
	}
	public virtual void PlayMotionStartFlying()
	{

	}
	public virtual void PlayMotionStartLanding()
	{

	}
	//--------------------------------------------------------------------//
	public void PlayMotionDirect( int id )
	{
		// The resolved name is stored so that PlayCurrentMotion can replay the same clip later.
		currentAnimationName = GetMotionName( id );
		Motion.CrossFade( animation, currentAnimationName, -1f );
	}
	public void PlayCurrentMotion()
	{
		// Replays whatever PlayMotionDirect last stored in currentAnimationName.
		Motion.CrossFade( animation, currentAnimationName, -1f );
	}
	/// <summary>
	/// For example, id 123 gives "anm_00000123"; ids longer than eight digits are printed in full.
	/// </summary>
	protected virtual string GetMotionName( int id )
	{
		// The id is zero-padded to eight digits.
		return string.Format( "anm_{0:00000000}", id );
	}
	//--------------------------------------------------------------------//

	// cf.非緊急事態指定を契機にキャラ毎に必要になった、便利かつ非効率的な機能には
	// 可能な限り子クラスに実装し、障害となる波及自体もラップを交えて解消している
	// ただし、次のオーバーライドを使用する場合は物理的に重いので、overrideの再考
	public virtual List<Character> GetCharactersInsideSensorArea()
	{
		// The base class sees no one and returns a new empty list on every call, never null.
		return new List<Character>();	// 空
	}
	public virtual Character GetNearestCharacterInsideSensorArea( Relationship.Type targetRelation )
	{
		// The base class never finds a target; callers must handle null.
		return null;	// 空
	}
	/// <summary>
	/// 指定範囲内で指定角度内のFookShotポイントを取得する
	/// </summary>
	public FookShotTarget GetNearestFookShotTarget( float radius, float degree )
	{
		// Returns null when there is no stage manager or no target list; an empty list also ends
		// with null.
		if( ! Singleton<StageManager>.IsValid() )
		{
			return null;
		}

		List<FookShotTarget> targetList = Singleton<StageManager>.I.GetFookShotTargetObject();
		if( null == targetList )
		{
			return null;
		}

		// 範囲内から指定角度内に入っている対象の中から、最も近い対象を返す
		FookShotTarget nearest = null;
		float len = float.MaxValue;

		foreach( FookShotTarget target in targetList )
		{
			// The offset is flattened to the horizontal plane, so height differences do not affect
			// range or angle.
			Vector3 diff = target.GetWeakPointTransform( null ).position - myTransform.position;
			diff.y = 0.0f;

			// 中心までが届いていないと、端が触れていても反応しないので、
			// ターゲット側の半径も追加で加算
			float addition = target.GetWeakPointRadius();
			// Squared lengths are compared, so no square root is taken. For example, radius 3 and
			// weak point radius 1 accept sqrMagnitude below 16, meaning a horizontal distance
			// under 4.
			float dist = radius + addition;
			float nowDist = diff.sqrMagnitude;

			if( nowDist < dist * dist )
			{
				// The cone is centred on the character's forward direction with a half angle of
				// degree/2; with degree 90 the dot product must exceed cos 45°, about 0.707. A
				// target at exactly the character's position has a zero normalized offset and so a
				// dot of 0.
				float dot = Vector3.Dot( myTransform.forward, diff.normalized );
				if( dot > Mathf.Cos( Mathf.Deg2Rad * degree * 0.5f ) )
				{
					// Among the targets that pass both tests, the one with the smallest squared
					// distance wins; a tie keeps the earlier entry in the list.
					if( len > nowDist )
					{
						nearest = target;
						len = nowDist;
					}
				}
			}
		}

		return nearest;
	}

	public virtual void LostTarget()
	{
		// Whether a target existed is recorded before it is cleared, because the Idle transition
		// below depends on it.
		bool isLostTarget = ( TargetObject != null );

		TargetObject = null;

		IState state = StateContext.CurrentState;
		// Only the Battle state falls back to Idle; in any other state, clearing the target does
		// nothing more.
		if( state != null && state.GetID() == (int)Character.StateID.Battle )
		{
			if( isLostTarget )
			{
				Idle();
			}
		}
	}

	/// <summary>
	/// 死亡終了後
	/// </summary>
	public virtual void OnCompleteDead()
	{
		// Stage enemies with table data take the staged path below; other characters are only
		// depopped.
		if( stageEnemyData != null )
		{
			if( DepopCharacter != null )
			{
				// 1戦目限定である状態を付与して蘇生
				if( stageEnemyData.data.stageParam == (int)ConstValue.STAGE_PARAM.STAGE_PARAM_TRANSLUCENT )
				{
					// Translucent enemies are depopped with false and then stay on the field with
					// hit detection turned off, looping their death motion.
					DepopCharacter.Invoke( this, false );

					// あたり判定を消しつつ所定の行動を取る
					SetHitMode( false );
					PlayMotionDieLoop();
				}
				else
				{
					DepopCharacter.Invoke( this, true );
				}
			}

			if( Singleton<InGameManager>.IsValid() )
			{
				// The death time is recorded whether or not a DepopCharacter handler is set.
				stageEnemyData.deadTime = Singleton<InGameManager>.I.playingTimer;
			}

			// The death effect and sound play only for enemies that are neither translucent nor
			// dead-body type.
			if( stageEnemyData.data.stageParam != (int)ConstValue.STAGE_PARAM.STAGE_PARAM_TRANSLUCENT &&
				stageEnemyData.data.stageParam != (int)ConstValue.STAGE_PARAM.DEAD_BODY )
			{
				EffectController ec = Singleton<EffectManager>.I.Create( EffectManager.Effect.Dead, myTransform );
				if( ec != null )
				{
					ec.PlayDefault();
				}
				Singleton<SoundManager>.I.Play( SoundManager.SE.dead, false, 0f );
			}
		}
		else
		{

			if( DepopCharacter != null )
			{
				DepopCharacter.Invoke( this, true );
			}
		}
	}

	public virtual float GetSensorRadius()
	{
		// A negative _sensorRadius means the value has not been computed yet. It is computed once
		// and cached, so a later change to baseScale has no effect on it. Example: baseScale 1.5
		// gives 6.
		if( _sensorRadius < 0f )
		{
			_sensorRadius = 4f * baseScale;
		}

		return _sensorRadius;
	}
	public override float GetRadius()
	{
		if( null != characterController )
		{
			// Same lazy caching as the sensor radius: a controller radius of 0.5 at baseScale 2
			// caches 1.0. Without a CharacterController the base implementation is used.
			if( _radius < 0f )
			{
				_radius = characterController.radius * baseScale;
			}

			return _radius;
		}

		return base.GetRadius();
	}

	/// <summary>
	/// Animationを再生(ファイル名を指定で再生)
	/// </summary>
	/// <param name="anime_name">再生するアニメーション名</param>
	public void PlayAnime(string anime_name)
	{
		// Plays a clip by its raw name without updating currentAnimationName, so PlayCurrentMotion
		// will not replay it.
		Motion.CrossFade( animation, anime_name , -1 );
	}

	/// <summary>
	/// 移動速度を減少
	/// </summary>
	/// <param name="args">[初速度,デクリメント単位(0.1秒当たり)]</param>
	public void SetMoveDecelerate( object[] args )
	{
		// Each element has to be a boxed float; unboxing a boxed int or double throws
		// InvalidCastException. The other object[] overloads below follow the same rule.
		float speed = (float)args[ 0 ];
		float time  = (float)args[ 1 ];
		
		SetMoveDecelerate( speed, time );
	}
	public void SetMoveDecelerate( float speed, float time )
	{
		// Outside an action state the request is dropped without any error.
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartMoveDecelerate( speed, time );
	}

	/// <summary>
	/// 移動速度を入れ物で上書き （Easing）
	/// </summary>
	/// <param name="args">[初速度,減衰速度,デクリメント単位]</param>
	public void SetMoveEaseInQuad( object[] args )
	{
		SetMoveEase( args, iTween.EaseType.easeInQuad );
	}
	public void SetMoveEaseOutQuad( object[] args )
	{
		SetMoveEase( args, iTween.EaseType.easeOutQuad );
	}
	public void SetMoveEaseInOutQuad( object[] args )
	{
		SetMoveEase( args, iTween.EaseType.easeInOutQuad );
	}
	public void SetMoveEase( object[] args, iTween.EaseType easeType )
	{
		// Argument order is start speed, target speed, then duration.
		float from = (float)args[ 0 ];
		float to  = (float)args[ 1 ];
		float time  = (float)args[ 2 ];
	
		SetMoveEase( from, to, time, easeType );
	}
	public void SetMoveEase( float from, float to, float time, iTween.EaseType ease )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartMoveEase( from, to, time, ease );
	}

	public void StartDirectionRotate( object[] args )
	{
		float angle = (float)args[ 0 ];
		float time  = (float)args[ 1 ];

		StartDirectionRotate( angle, time );
	}
	public void StartDirectionRotate( float angle, float time )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartDirectionRotate( angle, time );
	}

	public void StartDirectionRotateEasing( object[] args )
	{
		float angle = (float)args[ 0 ];
		float time = (float)args[ 1 ];

		StartDirectionRotateEasing( angle, time );
	}

	public void StartDirectionRotateEasing( float angle, float time )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartDirectionRotateEasing( angle, time );
	}

	public void StartMoveRotateEasing( object[] args )
	{
		float angle = (float)args[ 0 ];
		float time = (float)args[ 1 ];

		StartMoveRotateEasing( angle, time );
	}

	public void StartMoveRotateEasing( float angle, float time )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartMoveRotateEasing( angle, time );
	}

	public void SetMoveUniformlyByDirectCall( float speed, bool isForced = false )
	{
		if( isForced )
		{
			SetMoveUniformly( speed );
		}
		else
		{
			// Without isForced, a raised IsBlockOverrideSpeed makes this call do nothing; isForced
			// skips that check.
			if( !IsBlockOverrideSpeed )
			{
				SetMoveUniformly( speed );
			}
		}
	}
	/// <summary>
	/// 移動速度を指定
	/// </summary>
	/// <param name="speed">等速度</param>
	public void SetMoveUniformly( float speed )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		// BeforeSetSpeed is updated only when the speed is actually applied to an action state.
		BeforeSetSpeed = speed;
		state.moveSpeed = speed;
	}

	/// <summary>
	/// 移動方向を指定
	/// </summary>
	/// <param name="rotate">y軸回転</param>
	public void SetMoveDirection( float rotate )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		// Only the yaw is set, so the movement direction always stays horizontal.
		state.moveRotation = Quaternion.Euler( 0, rotate, 0 );
	}
	/// <summary>
	/// 指定ターゲットまでの移動
	/// </summary>
	/// <param name="time">移動時間</param>
	protected void SetMoveToTargetTimeAction( float time )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartMoveToTargetTime( time );
	}
	
	/// <summary>
	/// 指定ターゲットまでのローリング回避移動
	/// </summary>
	/// <param name="time">移動時間</param>
	protected void SetMoveToRollTimeAction( float time )
	{
		CharacterStateAction state = StateContext.CurrentState as CharacterStateAction;
		if( state == null )
		{
			return;
		}
		state.StartMoveToRollTime( time );
	}
	
	public override Vector3 GetCenterPosition()
	{
		if( rootTransform != null )
		{
			// When there is no root transform, a point 0.2 units above the character's origin is
			// used instead.
			return rootTransform.position;
		}
		return myTransform.position + Vector3.up* 0.2f;
	}

	public override Vector3 GetCollisionCenterPosition()
	{
		if( null != characterController )
		{
			// The controller's center is added as a world offset without applying rotation or
			// scale.
			return myTransform.position + characterController.center;
		}

		return base.GetCollisionCenterPosition();
	}

	/// <summary>
	/// GameObjectのTriggerColliderレイヤのスクリプトから指定（AttackTimingのブレ補正）
	/// </summary>
	/// <param name="collider">hitTriggerのColliderから呼ばれるはず</param>
	public void OnTimingTriggerEnter( Collider collider )
	{
		// Colliders without an AttackCollision are ignored.
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		if( ac == null )
		{
			return;
		}

		// Hands the collision to IsValidDamageHit ahead of the regular BeHurt call that
		// OnTriggerEnter makes.
		IsValidDamageHit( ac );
	}

	/// <summary>
	/// AI操作時のタイミング補正を使用するかを決定
	/// </summary>
	public bool IsValidTimingAttack()
	{
		// 判定に使う武器インデックス
		int lWeaponIndex = 0;
		// Without an equipped weapon, index 0 is used.
		if(EquipWeapon != null)
		{
			// [1(WeaponType.None)始まりの・・・] > [0始まりの武器インデックス]へ変換
			lWeaponIndex = (int)EquipWeapon.type - 1;
		}

		// 仮に配列外参照していたら、計算しない
		if( lWeaponIndex < Singleton<GlobalDataManager>.I.m_Player.info.pvpAITriggerList.Count &&
			Singleton<GlobalDataManager>.I.m_Player.info.pvpAITriggerList[lWeaponIndex].timing > 0.0f)
		{
			// Unity's integer Random.Range excludes its maximum, so the roll is 0 to 98. Example:
			// timing 0.3 makes the threshold 30, so 30 of the 99 possible rolls pass.
			bool IsValidTiming = ( UnityEngine.Random.Range( 0, 99 ) < Singleton<GlobalDataManager>.I.m_Player.info.pvpAITriggerList[lWeaponIndex].timing * 100.0f );
			if(IsValidTiming)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// GameObjectのTriggerColliderレイヤのスクリプトから指定
	/// </summary>
	/// <param name="collider">hitTriggerのColliderから呼ばれるはず</param>
	private void OnTriggerEnter(Collider collider)
	{
		// The timing path is tried only during PvP and depends on a fresh random roll for every
		// trigger. BeHurt below runs in every case.
		if ( Singleton<PvpManager>.IsValid() )
		{
			// AIだったら・・・
			bool IsValidTiming = IsValidTimingAttack();
			if (IsValidTiming)
			{
				// 判定ブレを補正する
				OnTimingTriggerEnter(collider);
			}
		}

		// 生存している == 攻撃されている可能性を持つ
		BeHurt( gameObject, collider );
	}
	public void BeHurt( GameObject hitObj, Collider collider )
	{
		// Dead characters ignore hits, and so do characters in an invincible skill.
		if( true == this.IsDead() )
		{
			return;
		}

		// 無敵状態なら処理をそのまま終了
		if( IsDuringInvincibleAction() )
		{
			return;
		}

		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		if( null == ac )
		{
			return;
		}
		BeHurt( hitObj, ac );
	}

	/// <summary>
	/// 無敵状態かどうかの判別
	/// </summary>
	/// <returns></returns>
	private bool IsDuringInvincibleAction()
	{
		// 無敵状態
		Character.StateID lStateId = (Character.StateID)StateContext.CurrentState.GetID();
		// Invincibility comes only from an action state running a skill id that is in
		// ActionSkillTable; any other state or an unknown id counts as not invincible.
		if( StateID.Action == lStateId )
		{
			CharacterStateAction lCharacterStatus = StateContext.CurrentState as CharacterStateAction;
			if( lCharacterStatus.SkillId != -1 )
			{
				if( !ActionSkillTable.Datas.ContainsKey( lCharacterStatus.SkillId ) )
				{
					return false;
				}
				ActionSkillTable.Data lActionSkillData = ActionSkillTable.Datas[lCharacterStatus.SkillId];
				if( lActionSkillData == null )
				{
					return false;
				}

				return lActionSkillData.isInvincible;
			}
		}

		return false;
	}

	/// <summary>
	/// 発動中のアクションがスーパーアーマーかどうかの判別
	/// </summary>
	/// <returns></returns>
	protected virtual bool IsDuringSuperArmorAction()
	{
		// スーパーアーマー状態
		Character.StateID lStateId = (Character.StateID)StateContext.CurrentState.GetID();
		// While an action state runs a registered skill, the skill's flag alone decides the result
		// and the barrier check below is never reached.
		if( StateID.Action == lStateId )
		{
			CharacterStateAction lCharacterStatus = StateContext.CurrentState as CharacterStateAction;
			if( lCharacterStatus.SkillId != -1 )
			{
				if( !ActionSkillTable.Datas.ContainsKey( lCharacterStatus.SkillId ) )
				{
					return false;
				}
				ActionSkillTable.Data lActionSkillData = ActionSkillTable.Datas[lCharacterStatus.SkillId];
				if( lActionSkillData == null )
				{
					return false;
				}

				return lActionSkillData.isSuperArmor;
			}
		}
		
		// バリア状態
		if( null != GetStatus( Refer.Status.DamageBarrier ) )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 発動中のアクションが指定Itemカテゴリかどうかの判定
	/// </summary>
	/// <param name="category"></param>
	/// <returns></returns>
	private bool IsDuringActionSkillCategory( int category )
	{
		// アクション状態
		Character.StateID lStateId = (Character.StateID)StateContext.CurrentState.GetID();
		if( StateID.Action == lStateId )
		{
			CharacterStateAction lCharacterStatus = StateContext.CurrentState as CharacterStateAction;
			if( lCharacterStatus.SkillId != -1 )
			{
				if( !ActionSkillTable.Datas.ContainsKey( lCharacterStatus.SkillId ) )
				{
					return false;
				}
				ActionSkillTable.Data lActionSkillData = ActionSkillTable.Datas[lCharacterStatus.SkillId];
				if( lActionSkillData == null )
				{
					return false;
				}
				// Compares the skill's category, cast to int, with the given category number.
				return ( (int)lActionSkillData.category == category );
			}
		}

		return false;
	}
	/// <summary>
	/// ステータスアクション判定
	/// </summary>
	/// <returns></returns>
	protected bool IsDuringActionSkill()
	{
		// アクション状態
		Character.StateID lStateId = (Character.StateID)StateContext.CurrentState.GetID();
		if( StateID.Action == lStateId )
		{
			CharacterStateAction lCharacterStatus = StateContext.CurrentState as CharacterStateAction;
			if( lCharacterStatus.SkillId != -1 )
			{
				if( !ActionSkillTable.Datas.ContainsKey( lCharacterStatus.SkillId ) )
				{
					return false;
				}
				ActionSkillTable.Data lActionSkillData = ActionSkillTable.Datas[lCharacterStatus.SkillId];
				if( lActionSkillData == null )
				{
					return false;
				}

				// After the same table checks as above, the answer is left to IsActionSkill for
				// the running skill id.
				return IsActionSkill( lCharacterStatus.SkillId );
			}
		}

		return false;
	}

	/// <summary>
	/// attackColision経由で飛んできたメソッド。AttackのHitDataを元に処理を行う
	/// </summary>
	/// <param name="ac">ダメージを与えたAttackに、きちんと紐付いたComponentが入っている必要がある</param>
	public void BeHurt( GameObject hitObj, AttackCollision ac )
	{
		// 不正な Attack Collision
		if( false == IsValidAttackCollision( ac ) )
		{
			// Invalid collisions are rejected before any effect is read, so the branches below can
			// use ac.hit safely.
			return;
		}
		
		// 回復判定
		if( IsHealAttackCollision( ac.hit.effect ) )
		{
			// 回復判定
			HealData healData = ac.CreateHealData( true );
			Heal( healData );
		}
		// 能力強化
		else if( IsReinforcementAttackCollision( ac.hit.effect, ac.hit.value ) )
		{
			// レベルアップ
			StatusData status = ac.CreateStatusData();
			Status( status );
			// 周りに波及
			if( IsSpreadableStatus( ac.hit.effect ) )
			{
				// The spread is attempted only when this effect type allows it, and
				// SpreadReinforcement adds its own checks.
				SpreadReinforcement( ac.Attacker, status );
			}
		}
		//弱体回復
		else if( IsStatusRecoveryAttackCollision( ac.hit.effect ) )
		{
			// 状態異常解除
			StatusData status = ac.CreateStatusData();
			StatusRecovery( status );
		}
		else if( IsSpHealAttackCollision( ac.hit.effect ) )
		{
			// スキル回復
			SpHealData spHealData = ac.CreateSpHealData( true );
			SpHeal( spHealData );
		}
		else if( IsRuleAttackCollision( ac.hit.effect ) )
		{
			// ルール
			StatusData status = ac.CreateStatusData();
			Status( status );
		}
		else
		{
			// 当たる可能性のある状態
			if( IsDamageableState( hitObj, ac ) )
			{
				// アクション中のノーダメージ設定
				bool lIsEnableActionNoDamage = false;
				// An invincible-effect hit counts as action no-damage, which lets it get through
				// the event no-damage flag below.
				if( ac != null &&
					ac.hit != null &&
					ac.hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_INVINCIBLE )
				{
					// Hitトリガー
					lIsEnableActionNoDamage = true;
				}

				// イベント用のノーダメージ設定（アクション中のみ許可）
				if( IsNoDamage && !lIsEnableActionNoDamage )
				{
					return;
				}
			
				// ダメージ判定
				if( IsDamageHit(ac) )
				{
					// Just-touch time is reset before any damage type is applied.
					SetJustTouchTime( false );
					// スキルゲージダメージ判定
					if( IsSpDamageAttackCollision( ac ) )
					{
						SpDamageData spDamageData;
						if( ac.Attacker != null )
						{
							spDamageData = ac.CreateSpDamageData( true );
						}
						else
						{
							// 投げられた側は、HitDataを正しくスキルゲージ用に変換できない。
							// 無理やりAtttackDataのActionゲージアップ率を入れてデータを作る。
							spDamageData = CreateSpDamageData( ac.hit, ac.attack.GetActionUpRate(), true, myTransform.position );
						}

						SpDamage( spDamageData );
					}
					else if( IsSpPoisonAttackCollision( ac ) )
					{
						// スキルゲージダメージ判定
						SpDamageData spDamageData;
						if( ac.Attacker != null )
						{
							spDamageData = ac.CreateSpDamageData( true );
						}
						else
						{
							// 投げられた側は、HitDataを正しくスキルゲージ用に変換できない。
							// 無理やりAtttackDataのActionゲージアップ率を入れてデータを作る。
							spDamageData = CreateSpDamageData( ac.hit, ac.attack.GetActionUpRate(), true, myTransform.position );
						}

						SpDamage( spDamageData );

						// 毒はフラグが立ってないとダメージが出ない要素持ち。
						StatusData status = ac.CreateStatusData();
						// Poison applies gauge damage first and then its status; the status is
						// what makes the poison deal damage.
						Status( status );
					}
					else
					{
						DamageProcess( hitObj, ac.Attacker, ac.hit, ac.CreateStatusData(), CreateDamageData( hitObj, ac, false) );
					}
				}
			}
		}
	}

	/// <summary>
	/// 攻撃側が一人だけ（見方によっての計算必要）
	/// </summary>
	/// <param name="attacker"></param>
	/// <param name="srcStatus"></param>
	protected void SpreadReinforcement( StageObject attacker, StatusData srcStatus )
	{
		if( attacker == null )
		{
			return;
		}

		// Only spreads a buff that this character cast on itself, and only when its
		// EnableSpreadReinforcement flag is set.
		if( attacker != this || !attacker.EnableSpreadReinforcement )
		{
			return;
		}

		// Targets every non-null, non-enemy character other than this one; the living ones then
		// receive the same StatusData instance.
		List<Character> cs = Singleton<CharacterManager>.I.characters.FindAll( x => x != null && !x.IsEnemy() && x != this );

		foreach( Character c in cs )
		{
			if (c == null) { continue; }
			if( !c.IsDead() )
			{
				c.Status( srcStatus );
			}
		}
	}

	/// <summary>
	/// ダメージを受ける前のステータス補正込み
	/// </summary>
	/// <param name="hitObj"></param>
	/// <param name="attacker"></param>
	/// <param name="hit"></param>
	/// <param name="status"></param>
	/// <param name="damage"></param>
	protected virtual void DamageProcess( GameObject hitObj, StageObject attacker, AttackTable.HitData hit, StatusData status, DamageData damage )
	{
		if( null != attacker )
		{
			// The attacker is told about the hit before any damage is calculated.
			attacker.OnHitAttack( this );
		}

		// Example: 100 damage with a pre-status amp of 0.2 becomes 120; the cast to int drops any
		// fraction.
		damage.DamageValue = (int)( damage.DamageValue * ( 1f + GetPreStatusDamageAmp( damage ) ) );

		Status( status ); //先にHPが0になってはならないので
		int damageValue = Damage( damage );

		// Both drains use the value Damage returned, not the amount that was requested.
		UpdateDrain( attacker, hit, damageValue );
		UpdateDrainSp( attacker, hit, damageValue );
	}

	/// <summary>
	/// 時間攻撃用補正
	/// </summary>
	/// <param name="damage"></param>
	private void SubTimeAttack( DamageData damage )
	{
		// バリアはスルー
		if( true == damage.IsBarrier )
		{
			return;
		}

		// スリップダメージ
		if( true == damage.IsSlipDamage )
		{
			return;
		}

		// 攻撃してません
		if( damage.Attacker == null )
		{
			return;
		}

		// プレイヤー以外
		if( gameObject.layer != LayerMask.NameToLayer( "Player" ) )
		{
			return;
		}

		// Only a negative value has an effect. Example: -2 reduces TimeAttackRestTime by 2, and
		// the same amount is shown at the character's center.
		float lTimeAttackMinusScore = damage.Attacker.GetTimeAttackMinusScoreValue();
		// 減る（といいつつマイナスが入る）
		if( 0.0f > lTimeAttackMinusScore )
		{
			// 時間攻撃時、 一定値がタイムから引かせるようにマイナス値を追加する
			Singleton<InGameManager>.I.TimeAttackRestTime += lTimeAttackMinusScore;
			// 残り時間減少分の通知
			Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime( lTimeAttackMinusScore, GetCenterPosition() );
		}
	}

	/// <summary>
	/// 必殺技発動後にジャストガードすれば動きを止められる
	/// </summary>
	/// <param name="collider"></param>
	protected void OnEnterJustDodge( Collider collider )
	{
		AttackCollision ac = collider.gameObject.GetComponent<AttackCollision>();
		OnEnterJustDodge( ac );
	}
	/// <summary>
	/// ジャストガードすれば動きを止められる
	/// </summary>
	/// <param name="ac"></param>
	protected void OnEnterJustDodge( AttackCollision ac )
	{
		// ヒット先がいない場合は処理しない
		if( null == ac )
		{
			return;
		}

		// ジャスト回避による動きを止められる時間を設定（0秒なら処理しない　＊個別にStateを作られた場合の処置として）
		if( 0.0f >= justTouchAttackLimit )
		{
			return;
		}

		// 無敵状態なら処理をそのまま終了
		if( IsDead() || IsDuringInvincibleAction() )
		{
			return;
		}

		// 不正な Attack Collision
		if( false == IsValidAttackCollision( ac ) )
		{
			return;
		}

		// 回復判定
		if( IsHealAttackCollision( ac.hit.effect ) )
		{
			// ジャスト回避対象外
			return;
		}

		// 能力強化
		if( IsReinforcementAttackCollision( ac.hit.effect, ac.hit.value ) )
		{
			return;
		}

		//弱体回復
		if( IsStatusRecoveryAttackCollision( ac.hit.effect ) )
		{
			return;
		}

		// スキル回復
		if( IsSpHealAttackCollision( ac.hit.effect ) )
		{
			return;
		}

		// スキルゲージダメージ判定
		if( IsSpDamageAttackCollision( ac ) )
		{
			return;
		}
		// スキル毒判定
		if( IsSpPoisonAttackCollision( ac ) )
		{
			return;
		}
		
		// ジャスト回避時間内 ＝ 確定回避時間内
		if( 0.0f < JustTouchAttackTime )
		{
			// ジャスト回避の猶予を発動とする
			return;
		}

		//ジャスト回避判定
		bool lIsJustTouch = false;

		// 遠距離攻撃以外の場合はジャスト回避判定
		if( ac.Attacker is Character )
		{
			BulletController lBulletController = ac.gameObject.GetComponent<BulletController>();
			if( null == lBulletController )
			{
				lIsJustTouch = true;
			}
			// 弾が移動中でジャスト回避有効時間内ならジャスト回避判定する
			else if(lBulletController.IsMoving && lBulletController.IsValidJustTime())
			{
				lIsJustTouch = true;
			}
		}

		// 適正なジャスト回避の状態
		if( lIsJustTouch )
		{
			SetJustTouchTime( false );

			// 確率回避時間の付与
			JustTouchAttackTime = justTouchAttackLimit;
			// ステータスパネル上にジャスト回避表示
			SetupAttackUpFlash( JustTouchAttackTime );
			// 音を鳴らす
			Singleton<SoundManager>.I.Play( SoundManager.SE.se_as_00070004_1, false, 0.0f );
			// ジャスト回避エフェクトを鳴らす
			EffectController effect = Singleton<EffectManager>.I.Create( EffectManager.Effect.JustDodge, myTransform );
			if( effect != null )
			{
				effect.Parent = myTransform;
			}

			// 統合先のマネージャを元にジャスト回避マークを出す
			if( Singleton<InGameManager>.IsValid() )
			{
				Singleton<InGameManager>.I.InGameUI.RequestJustTouchMark( statusTransform );
			}
			else if( Singleton<PvpManager>.IsValid() )
			{
				Singleton<PvpManager>.I.RequestJustTouchMark( statusTransform );
			}
		}
	}

	protected override void UpdateDrainSp( StageObject attacker, AttackTable.HitData hit, int damageValue )
	{
		if( null == attacker )
		{
			return;
		}

		// Only SP drain effects are handled; any other effect leaves SP as it is.
		if( IsDrainSpHit( (Refer.Status)hit.effect ) )
		{
			SpHealData healData = CreateDrainSpHealData( hit, damageValue );
			// A plain SP drain refills only the attacker's own gauge.
			if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SP_DRAIN )
			{

				attacker.SpHeal( healData );
			}
			else if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SP_DRAIN_F )
			{
				// 攻撃側がコープ(味方ゲージも回復)
				if( Singleton<CoopManager>.I.IsCoop2p )
				{
					if( ! Singleton<CoopManager>.I.IsSinglePlayer() )
					{
						Singleton<CharacterManager>.I.myChara.SpHeal( healData, true, true );
					}
					else
					{
						// 2pが生存しているかの確認
						Singleton<CharacterManager>.I.myChara.SpHeal( healData, true, true );
						Player buddy = Singleton<InGameManager>.I.players[ Singleton<CoopManager>.I.buddyPlayerSlotNo];
						buddy.SpHeal( healData, true, true );
					}
				}
				else if( Singleton<CoopManager>.I.IsCoop )
				{
					// ホストプレイヤー
					if( ! Singleton<CoopManager>.I.IsSinglePlayer() )
					{
						// ホストプレイヤーにSP回復
						Singleton<CharacterManager>.I.myChara.SpHeal( healData );
						// ホストプレイヤー
						if( Singleton<CoopManager>.I.IsHostPlayer() )
						{
							List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
							foreach( var friend in friends )
							{
								if( friend.IsDead() )
								{
									continue;
								}
								FriendAIController friendAI = friend.controller as FriendAIController;
								if( friendAI != null )
								{
									friend.SpHeal( healData );
								}
							}
						}
					}
					// ソロプレイ時
					else
					{
						// In single-player coop, every living friend is healed.
						List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
						foreach( var friend in friends )
						{
							if( friend.IsDead() )
							{
								continue;
							}

							friend.SpHeal( healData );
						}
					}
				}
				else
				{
					// Neither coop mode applies here.
					Character character = attacker as Character; //自動値のキャラ
					// 攻撃したキャラがヘルパーの場合
					if( Singleton<CharacterManager>.I.IsHelper( character ) )
					{
						// 味方ゲージを回復
						character.SpHeal( healData );
						// 味方存在時（2名）は通常回復
						if( Singleton<CharacterManager>.I.myChara != null )
						{
							Singleton<CharacterManager>.I.myChara.SpHeal( healData );
						}
					}
					else
					{
						// 攻撃したキャラにSP回復
						if( character != null )
						{
							character.SpHeal( healData );
						}
						// 味方が生きていればSP回復
						Character helper = Singleton<CharacterManager>.I.helper;
						if( helper != null && ! helper.IsDead() )
						{
							helper.SpHeal( healData );
						}
					}
				}
			}
		}
	}

	SpHealData CreateDrainSpHealData( AttackTable.HitData hit, int damageValue )
	{
		int addSp = 0;
		bool valid = false;
		if( 1 <= damageValue )
		{
			valid = true;
			// Num0 counts in tenths of a percent and a positive Num1 adds to it. Example: damage
			// 500 with Num0 5 and Num1 0 gives per 50, and 500 × 50 × 0.001 = 25 SP.
			float per = ( hit.Num0 * 10 );
			if( 0f < hit.Num1 )
			{
				per += hit.Num1;
			}
			addSp = Util.Ftoi( damageValue * per * 0.001f );

			// Any hit that deals at least 1 damage gives at least 1 SP; 0 damage gives 0 SP and
			// marks the data invalid.
			if( 0 >= addSp )
			{
				addSp = 1;
			}
		}

		Refer.AttackTarget t = (Refer.AttackTarget)hit.target;
		// The drain effect overrides the table's target: a plain drain aims at Myself, and the
		// friend variant aims at Friend.
		if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SP_DRAIN )
		{
			t = Refer.AttackTarget.Myself;
		}
		else if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SP_DRAIN_F )
		{
			t = Refer.AttackTarget.Friend;
		}

		return new SpHealData( addSp, valid, t, null );
	}

	protected override void UpdateDrain( StageObject attacker, AttackTable.HitData hit, int damageValue )
	{
		if( null == attacker )
		{
			return;
		}

		// Effect-based drain comes first; the AttackDrain status on this character is checked only
		// when the hit is not a drain effect.
		if( IsDrainHit( (Refer.Status)hit.effect ) )
		{
			HealData healData = CreateDrainHealData( hit, damageValue );
			if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_DRAIN )
			{
				attacker.Heal( healData );//回復
			}
			else if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_DRAIN_F )
			{
				// 攻撃側がコープ(味方も回復)
				if( Singleton<CoopManager>.I.IsCoop2p )
				{
					if( ! Singleton<CoopManager>.I.IsSinglePlayer() )
					{
						Singleton<CharacterManager>.I.myChara.Heal( healData, true, true );
					}
					else
					{
						// 2pが生存しているかの確認
						Singleton<CharacterManager>.I.myChara.Heal( healData, true, true );
						// Unlike the SP version, the buddy is healed only when an InGameManager
						// exists.
						if( Singleton<InGameManager>.IsValid() )
						{
							Player buddy = Singleton<InGameManager>.I.players[ Singleton<CoopManager>.I.buddyPlayerSlotNo];
							buddy.Heal( healData, true, true );
						}
					}
				}
				else if( Singleton<CoopManager>.I.IsCoop )
				{
					// ホストプレイヤー
					if( ! Singleton<CoopManager>.I.IsSinglePlayer() )
					{
						// ホストプレイヤーにDrain回復
						Singleton<CharacterManager>.I.myChara.Heal( healData );
						// ホストプレイヤー
						if( Singleton<CoopManager>.I.IsHostPlayer() )
						{
							List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
							foreach( var friend in friends )
							{
								if( friend.IsDead() )
								{
									continue;
								}
								FriendAIController friendAI = friend.controller as FriendAIController;
								if( friendAI != null )
								{
									friend.Heal( healData );
								}
							}
						}
					}
					// ソロプレイ時
					else
					{
						List<Character> friends = Singleton<CharacterManager>.I.GetFriends();
						foreach( var friend in friends )
						{
							if( friend.IsDead() )
							{
								continue;
							}

							friend.Heal( healData );
						}
					}
				}
				else
				{
					// With no coop mode, the attacker is always healed, along with the local
					// character when the attacker is a helper, or a living helper otherwise.
					Character character = attacker as Character; //自動値のキャラ

					if( Singleton<CharacterManager>.I.IsHelper( character ) )
					{
						// 攻撃したキャラのHP回復
						attacker.Heal( healData );
						// 味方が生きていればHP回復
						if( Singleton<CharacterManager>.I.myChara != null )
						{
							Singleton<CharacterManager>.I.myChara.Heal( healData );
						}
					}
					else
					{
						// 攻撃したキャラのHP回復
						attacker.Heal( healData );
						// 味方が生きていればHP回復
						Character helper = Singleton<CharacterManager>.I.helper;
						if( helper != null && ! helper.IsDead() )
						{
							helper.Heal( healData );
						}
					}
				}
			}
		}
		else if( null != GetStatus( Refer.Status.AttackDrain ) )
		{
			HealData healData = CreateAttackDrainHealData( damageValue );
			// The heal amount comes from GetStatusUpValue applied to the damage dealt, and it
			// always goes to the attacker.
			attacker.Heal( healData );//回復
		}
	}

	HealData CreateDrainHealData( AttackTable.HitData hit, int damageValue )
	{
		// Uses the same per-mille formula as the SP drain, but a result of 0 or less gives 0 HP
		// with valid false instead of a minimum of 1.
		float per = ( hit.Num0 * 10 );
		if( 0f < hit.Num1 )
		{
			per += hit.Num1;
		}
		int addHp = Util.Ftoi( damageValue * per * 0.001f );

		bool valid = true;

		if( 0 >= addHp )
		{
			addHp = 0;
			valid = false;
		}

		Refer.AttackTarget t = (Refer.AttackTarget)hit.target;
		if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_DRAIN )
		{
			t = Refer.AttackTarget.Myself;
		}
		else if( hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_DRAIN_F )
		{
			t = Refer.AttackTarget.Friend;
		}

		return new HealData( addHp, valid, t );
	}
	HealData CreateAttackDrainHealData( int damageValue )
	{
		// AttackDrainのステータスから計算
		int addHp = GetStatusUpValue(damageValue, Refer.Status.AttackDrain);

		bool valid = true;
		if( 0 >= addHp )
		{
			addHp = 0;
			valid = false;
		}
		return new HealData( addHp, valid, Refer.AttackTarget.Myself );
	}

	/// <summary>
	/// 回復判定
	/// </summary>
	/// <param name="acHitEffectId">Attackコリジョンのエフェクト種別</param>
	/// <returns>回復判定</returns>
	protected bool IsHealAttackCollision( int acHitEffectId )
	{
		// True only for the heal effect id.
		if( (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_HEAL == acHitEffectId )
		{
			//回復
			return true;
		}

		return false;
	}
	/// <summary>
	/// 味方専用（スキルゲージ回復）判定
	/// </summary>
	/// <param name="acHitEffectId">Attackコリジョンのエフェクト種別</param>
	/// <returns></returns>
	protected bool IsSpHealAttackCollision( int acHitEffectId )
	{
		// True only for the skill-gauge effect id, which restores the gauge.
		if( (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SKILL_GAUGE == acHitEffectId )
		{
			//回復
			return true;
		}

		return false;
	}

	/// <summary>
	/// スキルゲージダメージ状態判定
	/// </summary>
	/// <param name="ac">Attackコリジョン</param>
	/// <returns></returns>
	protected bool IsSpDamageAttackCollision(AttackCollision ac)
	{
		// Unlike the id-based checks, this one reads ac.hit, so it needs a collision that has hit
		// data.
		if(ac.hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SKILL_DAMAGE)
		{
			// スキルゲージダメージ
			return true;
		}
		return false;
	}

	/// <summary>
	/// スキル毒状態判定
	/// </summary>
	/// <param name="ac">Attackコリジョン</param>
	/// <returns></returns>
	protected bool IsSpPoisonAttackCollision( AttackCollision ac )
	{
		// Poison is checked separately because BeHurt also applies a status for it after the gauge
		// damage.
		if( ac.hit.effect == (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_SKILL_POISON )
		{
			// スキル毒
			return true;
		}
		return false;
	}

	// ステート回復系
	protected bool IsStatusRecoveryAttackCollision( int acHitEffectId )
	{
		// True only for the anti-obstruction effect, which BeHurt sends to StatusRecovery.
		if( (int)ConstValue.ATTACK_TABLE_EFFECT_TYPE.EFFECT_ANTI_OBSTRUCTION == acHitEffectId )
		{
			//状態異常回復
			return true;
		}
		return false;
	}
}
