/*
 * Handles how a player takes hits, guards, heals and starts skills. Damage screens each hit
 * (return or appear phase, counter window, invincibility), marks shield, just-guard and
 * random-guard results on the DamageData, then passes it to the base class. CalculateDamage lowers
 * the value by the summed cut rate, weapon corrections, shield absorption and any barrier.
 * IsDamageableState decides whether a hit registers at all. PlaySkill checks nothing itself: it
 * deducts SP, totals the charge-up rates and hands them to Skill, which installs a
 * PlayerStateAction. The fields chargeMode, spBeforeSkill and counterTime carry state between
 * these paths.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public partial class Player : Character
{
	/// <summary>
	/// Sets the stage-clear state's flag only when a StageManager exists and its current state is
	/// the stage-clear state; in any other case the call does nothing.
	/// </summary>
	public void EndWinMotion()
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return;
		}

		StageManagerStateStageClear stageClear = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStateStageClear;
		if (stageClear == null)
		{
			return;
		}

		stageClear.IsEndWinMotion = true;
	}
	
	public override void PlayMotionStandUp()
	{
		// currentAnimationName is passed by ref so Motion can record the clip it cross-fades to.
		Motion.CrossFadeStandUp(animation, EquipWeapon.type, this.jobStyleScene, ref currentAnimationName);
	}

	/// <summary>
	/// Drops anything carried, works out the display name and the motion and weapon types,
	/// optionally plays a voice, logs the emotion and then starts a cancelable action. It returns
	/// whatever PlayActionPath returns.
	/// </summary>
	public CharacterStateAction PlayEmotion(Refer.EmotionType emotionType, bool isVoice = true)
	{
		// These defaults stay in use when unit or its Card is null: type 0 and an empty name.
		int motionType = 0;
		int weaponType = 0;
		string charaName = string.Empty;

		// 運んでいたら降ろす
		if (this.isCarrying())
			this.RemoveCarrying();

		if (this.unit != null)
		{
			charaName = this.unit.Name;
			// The slot index is range-checked before SlotList is indexed, and in coop the client's
			// user name replaces the unit name.
			if (Singleton<CoopManager>.IsValid() &&
				Singleton<CoopManager>.I.IsCoop &&
				this.PlayerSlotNo != -1 &&
				Singleton<CoopManager>.I.SlotList.Length > this.PlayerSlotNo && 
				Singleton<CoopManager>.I.SlotList[this.PlayerSlotNo] != null)
			{
				var clientInfo = Singleton<CoopManager>.I.SlotList[this.PlayerSlotNo].clientInfo;
				if (clientInfo != null)
				{
					charaName = clientInfo.userName;
				}
			}

			if (this.unit.Card != null)
			{
				motionType = (int)this.unit.Card.motionType;
				weaponType = (int)this.unit.Card.WeaponType;
			}
		}
		
		// モーションに釣られてボイスが再生されてしまうのでオプションで
		if (isVoice)	this.PlayEmotionVoice(emotionType);
		
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.AddEmotionLog(charaName, emotionType);
		}

		// The emotion's enum value is offset by 30 before the lookup, so an emotion with value 2
		// asks for common action 32.
		string actionName = Motion.GetActionNameByCommon(30 + (int)emotionType, motionType, weaponType, this.jobStyleScene);
		CharacterStateAction action = this.PlayActionPath(actionName, Character.ActingActionMode.IsCancelable);
		return action;
	}

	/// <summary>
	/// Maps each emotion to a voice; an emotion not listed in the switch plays no voice.
	/// </summary>
	void PlayEmotionVoice(Refer.EmotionType emotionType)
	{
		switch (emotionType)
		{
		case Refer.EmotionType.Banzai:
			this.PlayVoice(SoundManager.VoiceType.Happy);
			break;
		case Refer.EmotionType.Bowing:
			this.PlayVoice(SoundManager.VoiceType.Greet1);
			break;
		case Refer.EmotionType.Distress:
			this.PlayVoice(SoundManager.VoiceType.Sad);
			break;
		case Refer.EmotionType.Dogeza:
			this.PlayVoice(SoundManager.VoiceType.Sad);
			break;
		case Refer.EmotionType.Handwaving:
			this.PlayVoice(SoundManager.VoiceType.Greet1);
			break;
		case Refer.EmotionType.HighFive:
			this.PlayVoice(SoundManager.VoiceType.Happy);
			break;
		}
	}

	/// <summary>
	/// Death is refused when there is no state, when the state is one of the five listed states, or
	/// when the base rule refuses.
	/// </summary>
	protected override bool CurrentStateCanDie()
	{
		if (this.StateContext.CurrentState == null)
			return false;

		int stateId = this.StateContext.CurrentState.GetID();
		if (stateId == (int)Character.StateID.Rolling
			|| stateId == (int)Character.StateID.StandbyCannonWarp
			|| stateId == (int)Character.StateID.CannonWarp
			|| stateId == (int)Character.StateID.StepIn
			|| stateId == (int)Character.StateID.Isaribi
			|| !base.CurrentStateCanDie())
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// An active shield counts as super armor even when the base check says no.
	/// </summary>
	protected override bool IsDuringSuperArmorAction()
	{
		bool isSuperArmor = base.IsDuringSuperArmorAction();
		if (!isSuperArmor && this.IsShieldActive())
		{
			isSuperArmor = true;
		}
		return isSuperArmor;
	}
	
	public override int Damage(DamageData damage)
	{
		//クエストの進捗状況報告の為の被ダメージ計算用
		damage.ShieldValue = (int)this.ShieldValue;
		// Hits during return or appear are dropped before any other check, including the counter
		// check.
		if (IsReturning || IsAppearing)
		{
			return 0;
		}
		//幻影武者(カウンター)の場合
		if (counterTime > 0.0f && damage.Attacker != null && damage.Attacker is Character)
		{
			//鏡や幻影武者に反射するため、攻撃元のCharacterを取得
			SetTargetObject(damage.Attacker);
			// counterTime is zeroed after the counter, so only the first qualifying hit in the
			// window triggers it and still deals no damage.
			CounterAttack();
			counterTime = 0.0f;
			return 0;
		}

		//無敵系のフラグが立ったキャラは通常ダメージを受けない。
		if (IsNoDamage && !damage.IsDestruct)
			return 0;

		// Slip damage skips the shield. Just guard needs the judging window and an attacker that
		// is a Character.
		if (!damage.IsSlipDamage && this.IsShieldActive())
		{
			if (this.isJustGurdJudging && damage.Attacker is Character)
			{
				// A just guard cancels the hit completely and reports the shield as full.
				damage.IsShield = true;
				damage.IsJustGurd = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
				damage.IsIgnoreDamage = true;
				damage.ShieldValue = (int)ShieldValueMax;
			}
			else
			{
				//どれだけのダメージが発生するか計算
				damage.IsShield = false;
				int damageValue = this.CalculateDamage(damage);
				damage.IsShield = true;
				//計算したダメージ分のシールド保持量を減少させる
				damage.ShieldValue = Mathf.Clamp((int)ShieldValue - damageValue, 0, (int)ShieldValueMax);
				if (damage.ShieldValue <= 0)
				{
					damage.IsShieldBreak = true;
				}

			} 
		}

		if (this.hasGuard)
		{
			// Random.Range(0f, 1f) returns a float in [0, 1], so a guardRate of 0.3 zeroes about
			// 30% of hits. A guarded hit still goes through base.Damage.
			float rate = UnityEngine.Random.Range(0f, 1f);
			if (rate < this.guardRate)
			{
				damage.IsGuard = true;
				damage.DamageValue = 0;
				damage.ElementDamageValue = 0;
			}
		}
		//最後にOnDamageを呼ぶ場合はこちら
		return base.Damage(damage);
	}

	/// <summary>
	/// Plays the just-guard feedback, counters a melee attacker, then gives SP and optionally HP.
	/// </summary>
	private void SuccessJustGurd(DamageData damage)
	{
		//ジャスガ成功演出
		CachedObject cachedObj = Singleton<CachedObjectManager>.I.BorrowObject(Resources.Load("Common/Prefabs/JustGuardFont") as GameObject);
		GameObject spr = cachedObj.gameObject;
		spr.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot;
		// Projects the player's 3D position to the screen and back into the 2D UI camera's world
		// space so the font appears over the player.
		Vector3 p = Singleton<CameraManager>.I.root2D.camera.ScreenToWorldPoint(Singleton<CameraManager>.I.root3D.camera.WorldToScreenPoint(myTransform.position));
		p.z = -0.05f;
		spr.transform.position = p;
		// Any earlier just-guard effect is removed first, so only one exists at a time.
		this.DeleteJustGurdEffect();
		this.m_JustGurdEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.JustGurd, myTransform);
		this.m_JustGurdEffect.Parent = myTransform;
		this.m_JustGurdEffect.LocalPosition = Vector3.zero;
		this.m_JustGurdEffect.isDependRotation = false;
		
		//ジャスガ音
		Singleton<SoundManager>.I.PlaySE(SoundManager.SE.just_guard.ToString(), false, 0.0f, false);

		//カウンター
		int specialAttackSkillId = GetSpecialAttackSkillId(0);
		// The counter uses the first attack ID of special attack skill slot 0.
		int attackId = ActionSkillTable.Datas[specialAttackSkillId].attackIds[0];

		// The counter hit is built only when IsOriginal or IsStandalone is true, and only for
		// attackers that are in hit mode, not long range and not projectiles.
		if ((IsOriginal || IsStandalone) )
		{
			if (!damage.IsProjectileWeapon)
			{
				//投げ物はジャストガードしてもカウンターが発動しない
				if (damage.Attacker != null && !damage.IsLongRange)
				{
					Character attacker = damage.Attacker as Character;

					if (attacker != null && attacker.IsHitMode())
					{

						if (AttackTable.Datas.ContainsKey(attackId))
						{

							AttackTable.Data attackData = AttackTable.Datas[attackId];

							AttackCollision attackCollision = AttackCollision.CreateAttackBoxCollision(
									this
								, this.gameObject
								, attackData
								, 0
								, Vector3.zero
								, Vector3.zero
								, string.Empty
								, 1.0f
							);
							// The collision is marked to cut SP gain and ignore damage, and is
							// applied straight to the attacker through BeHurt.
							attackCollision.isForcedCutSpAdd = true;
							attackCollision.attack.IsIgnoreDamage = true;

							attacker.BeHurt(this.gameObject, attackCollision);
						}
					}
				}
			}
		}

		//自身のSP回復
		bool prvCanUseSkill_s = this.CanUseSkill();

		// With MaxSp 100, justGurdSprRatio 0.1 and shieldSPRUpValue 5, this gives 15; a
		// justGuardSpRecoverRate of 0.05 adds 5 more, for 20.
		int spValue = Util.Ftoi((int)this.MaxSp * Singleton<GlobalDataManager>.I.m_Player.info.justGurdSprRatio) + Util.Ftoi(this.shieldSPRUpValue);

		//ジャスガ時SP回復
		if (justGuardSpRecoverRate > 0f)
		{
			spValue += Util.Ftoi((int)this.MaxSp * this.justGuardSpRecoverRate);
		}

		this.AddSp(spValue, true, true);
		this.UpdatePunicon();

		if (!prvCanUseSkill_s && this.CanUseSkill())
		{
			this.PlayCanUseSkillEffect();
		}

		if (justGuardHpRecoverRate > 0f)
		{
			// The heal itself goes through EvaluateHeal with no font. The number shown adds only
			// the leader-skill heal bonus and appears 0.2 seconds later.
			int recoverVal = Util.Ftoi(this.MaxHp * justGuardHpRecoverRate);
			EvaluateHeal(recoverVal, false);

			int font_recoverVal = recoverVal;
			int font_healUp = Util.Ftoi((float)recoverVal * (Singleton<InGameManager>.I.InGameLeaderSkill.GetHealUpRate(EquipWeapon.type, unit.Card.TribeTypes)));
			font_recoverVal += font_healUp;

			StartCoroutine(DrawHpFontLater(font_recoverVal, 0.2f));
		}
	}

	/// <summary>
	/// Coroutine that waits the given seconds, then draws the heal number.
	/// </summary>
	private IEnumerator DrawHpFontLater(int recoverVal, float wait)
	{
		yield return new WaitForSeconds(wait);
		DrawHealText(recoverVal);
	}

	public void CreateChatchGuardEffect()
	{
		// Any existing catch-guard effect is destroyed first. The new one is parented at the
		// player's origin and does not follow the player's rotation.
		this.DeleteChatchGuardEffect();
		this.m_ChatchGurdEffect = Singleton<EffectManager>.I.Create(EffectManager.Effect.CatchGuard, myTransform);
		this.m_ChatchGurdEffect.Parent = myTransform;
		this.m_ChatchGurdEffect.LocalPosition = Vector3.zero;
		this.m_ChatchGurdEffect.isDependRotation = false;
	}

	void DeleteChatchGuardEffect()
	{
		if (this.m_ChatchGurdEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(this.m_ChatchGurdEffect);
			this.m_ChatchGurdEffect = null;
		}
	}

	/// <summary>
	/// Builds the shield-level buff from the second hit data (index 1) of the special skill's first
	/// attack, applies it and resets gurdNum to 0.
	/// </summary>
	void SetShieldLevelBuff()
	{
		//▼シールド段階能力上昇
		int specialAttackSkillId = GetSpecialAttackSkillId(0);
		int attackId = ActionSkillTable.Datas[specialAttackSkillId].attackIds[0];
		
		CharacterStatusShieldLevelBuff shieldLevelBuff = SetupShieldLevelBuff(AttackTable.Datas[attackId].hitDatas[1]);
		
		SetStatusList(shieldLevelBuff);
		
		this.gurdNum = 0;
	}

	private void DeleteJustGurdEffect()
	{
		if (this.m_JustGurdEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(this.m_JustGurdEffect);
			this.m_JustGurdEffect = null;
		}
	}

	/// <summary>
	/// Only Player attackers use this rule; any other attacker uses the base rule.
	/// </summary>
	protected override bool IsAttackPuppet(AttackCollision ac)
	{
		Player playerAttacker = ac.Attacker as Player;
		if (null == playerAttacker)
		{
			return base.IsAttackPuppet(ac);
		}

		// A puppet player attacking a player affects it only when neither side is an enemy puppet
		// and the hit is not a heal, reinforcement, status-recovery or SP-heal effect.
		bool canCure = playerAttacker.IsPuppet && !this.IsEnemyPuppet && !playerAttacker.IsEnemyPuppet;
		return this.IsHealAttackCollision(ac.hit.effect) || this.IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value) || this.IsStatusRecoveryAttackCollision(ac.hit.effect) || this.IsSpHealAttackCollision(ac.hit.effect)
			? false : canCure;
	}
	
	/// <summary>
	/// The checks run in order and return false at the first one that fails; a hit registers only
	/// if all of them pass.
	/// </summary>
	protected override bool IsDamageableState(GameObject hitObj, AttackCollision ac)
	{
		//回復対象と判定させるか
		if (this.IsPuppet)
			return false;

		if (this.StateContext == null)
			return false;

		//ステートがなかったら判定させない
		if (this.StateContext.CurrentState == null)
			return false;

		//デコイキャラがまだ消えてないときに殺されないようにするか
		if (IsReturning || IsAppearing)
			return false;

		if (!this.IsEnemy())
		{
			//敵以外のキャラクターの判定
			Character.StateID state = (Character.StateID)this.StateContext.CurrentState.GetID();

			//当たり判定を付けない行動パターン(キャノン移動時のワープなど)
			switch (state)
			{
				// Immobile is listed only to state that it keeps collision; the five states below
				// it ignore hits.
				case Character.StateID.Immobile:
					break;
				case Character.StateID.DamageBlast:
				case Character.StateID.DamageUpper:
				case Character.StateID.Rolling:
				case Character.StateID.StandbyCannonWarp:
				case Character.StateID.CannonWarp:
				case Character.StateID.InCapsule:
					return false;
			}
		}

		//回避できない飛び道具なのに飛行状態でよければ避けるように
		if (null != ac.Attacker)
		{
			PlacementObject attackerPlacementObject = ac.Attacker as PlacementObject;
			// A flying player avoids attacks from placement objects that report IsDisableFlying.
			if (null != attackerPlacementObject && attackerPlacementObject.IsDisableFlying() && this.IsFlying())
			{
				return false;
			}            
		}
		
		CharacterStateAction stateAction = this.StateContext.CurrentState as CharacterStateAction;
		
		if (stateAction != null)
		{
			if (stateAction.IsNoDamage)
			{
				//その他自分で明示したらダメージ受けない
				return false;
			}
			
			// This applies only when the player is not driven by stage enemy data. During its own
			// action skill the player ignores hits unless the counter window is open or the attack
			// is always-hit, either by hit effect or by skill category.
			if (stageEnemyData == null)
			{
				//特殊攻撃を「自分が特殊攻撃をしていないとき」は判定させない
				bool isAlwaysHitAttack = false;
				if (ac != null && ac.hit != null && ac.hit.effect == (int)AttackTable.AttackEffect.ALWAYS_HIT_ATTACK)
				{
					isAlwaysHitAttack = true;
				}
				if (ActionSkillTable.Datas.ContainsKey(ac.skillId))
				{
					ActionSkillTable.Data skillData = ActionSkillTable.Datas[ac.skillId];
					if (skillData != null && skillData.category == Refer.ActionSkillCategory.AlwaysHitAttack)
					{
						isAlwaysHitAttack = true;
					}
				}				
				if (IsActionSkill(stateAction.SkillId) && counterTime <= 0f && !isAlwaysHitAttack)
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Adds up the damage-cut rates from the leader skill, follower, statuses, kills, the
	/// charge-time buffer and defense. The result is capped at 0.9.
	/// </summary>
	private float CalculateDamageCut()
	{
		float cut = Singleton<GlobalDataManager>.I.m_Player.info.defDamageCutRate;
		int under = (int)Singleton<GlobalDataManager>.I.m_Player.info.defDamageCutUnderValue;

		InGameLeaderSkill InGameLeaderSkillSkill;
		// The leader skill comes from InGameManager if it exists. Otherwise PvP picks it by
		// TeamID, 0 for own and 1 for target; any other team gets none.
		if (Singleton<InGameManager>.IsValid())
		{
			InGameLeaderSkillSkill = Singleton<InGameManager>.I.InGameLeaderSkill;
		}
		else if (Singleton<PvpManager>.IsValid())
		{
			if (this.TeamID == 0)
			{
				InGameLeaderSkillSkill = Singleton<PvpManager>.I.m_cSelfLeaderSkill;
			}
			else if (this.TeamID == 1)
			{
				InGameLeaderSkillSkill = Singleton<PvpManager>.I.m_cTargetLeaderSkill;
			}
			else
			{
				InGameLeaderSkillSkill = null;
			}
		}
		else
		{
			InGameLeaderSkillSkill = null;
		}
		
		float result = this.damageTakenOffRate + this.FollowerSkillDamageTakenOffRate;
		result += InGameLeaderSkillSkill != null ? InGameLeaderSkillSkill.GetDamageTakenDownRate(this.EquipWeapon.type, this.unit.Card.TribeTypes) : 0f;
		//上昇した防御力からのダメージ軽減率を計算する
		result += this.GetStatusUpRate(Refer.Status.DamageCut);
		result += this.GetStatusUpRate(Refer.Status.DamageDown);
		result += this.killDamageCutRate;

		// アクションスキルチャージ中のダメージカット上昇率
		result += this.damageCutRateTmp;
		
		if (cut > 0)
		{
			// With defense 300, under 100 and cut 0.05, this adds 200 × 0.05 / 100 = 0.1. Defense
			// below `under` adds nothing.
			result += Mathf.Max(this.defence.DefenseValue - under, 0) * cut / 100;
		}
		
		// Passing result as the minimum makes this an upper cap of 0.9 only. Negative totals pass
		// through and raise the damage.
		result = Mathf.Clamp(result, result, 0.9f);
		return result;
	}

	/// <summary>
	/// Destruct damage skips the cut rate, the bow and sword corrections and shield absorption, but
	/// the barrier and the minimum of 1 still apply.
	/// </summary>
	protected override int CalculateDamage(DamageData damage)
	{
		int result = base.CalculateDamage(damage);
		if (!damage.IsDestruct)
		{
			//防御力比軽減効果
			float cutRate = this.CalculateDamageCut();

			// A base of 1000 with a cut of 0.3 gives 700.
			result = (int)(result * (1f - cutRate));

			//弓の場合は距離比でダメージを補正
			float correction = this.GetBowDistanceCorrection(damage);
			result = this.CalculateCorrectionDamage(damage, result, correction);

			float swordCorrection = GetSwordHitNumCorrection(damage);
			result = this.CalculateCorrectionDamage(damage, result, swordCorrection);

			if (damage.IsShield)
			{

				// With shield 200, damage 700 and shieldCutRatio 0.5, the shield part becomes 100
				// and the overflow stays 500, for 600 in total.
				int shieldUse = Mathf.Min(result, (int)this.ShieldValue);
				int damageUse = Mathf.Max(0, result - (int)this.ShieldValue);
				
				float shieldCutRate = Singleton<GlobalDataManager>.I.m_Player.info.shieldCutRatio;
				result = (int)(shieldUse * (1f - shieldCutRate)) + damageUse;
			}
		}
		
		CharacterStatusNogateAttackBarrier barrier = this.GetStatus(Refer.Status.NogateAttackBarrier) as CharacterStatusNogateAttackBarrier;
		// If the barrier takes the hit, its own reported damage replaces the result.
		if (barrier != null && barrier.OnDamage(result))
		{
			result = barrier.GetDamage();
		}
		// Every hit deals at least 1 unless it is a barrier hit or is marked to ignore damage; a
		// just guard therefore leaves 0.
		if (damage.IsBarrier == false && damage.IsIgnoreDamage == false && result <= 0)
			result = 1;

		return result;
	}

	/// <summary>
	/// Patience leaves the player at 1 HP after a lethal hit. The threshold is the smaller of
	/// PatienceHp, raised to at least 2, and the follower's patience HP.
	/// </summary>
	protected override int AdjustDamageValue(int damageValue)
	{
		//忍耐判定
		if(this.HasPatience || this.FollowerSkillHasPatience)
		{
			int patienceHp = Math.Max(2, (int)this.PatienceHp);
			if (this.Hp >= Math.Min(patienceHp, this.FollowerSkillPatienceHp) && damageValue >= this.Hp)
			{
				// With Hp 50, a threshold of 2 and 80 damage, the damage becomes 49.
				damageValue = this.Hp -1;
			}
		}

		return damageValue;
	}

	protected override void OnDamageReaction(DamageData damage)
	{
		base.OnDamageReaction(damage);

		this.SetHpInfo();

		if (this.controller != null && this.controller.IsUser())
		{
			// The camera shakes only when the damaged player is user-controlled.
			Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f, true);
		}

		// キャラアイコン揺らす
		if (this.PlayerSlotNo >= 0 && Singleton<InGameManager>.IsValid())
		{
			// The helper is slot 4 outside two-player coop and the buddy's slot inside it.
			// Otherwise the local character's icon shakes, and any other player's icon shakes by
			// slot.
			bool isHelper1p = !Singleton<CoopManager>.I.IsCoop2p && this.PlayerSlotNo == 4;
			bool isHelper2p = Singleton<CoopManager>.I.IsCoop2p && (this.PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo);


			if (isHelper1p || isHelper2p)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
			}
			else if (Singleton<CharacterManager>.I.myChara == this)
			{
				Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
			}
			else
			{
				Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(this.PlayerSlotNo);
			}
		}
	}

	/// <summary>
	/// Each hit counts a chain and ends stealth in normal play. In PvP it counts a chain against
	/// the character that was hit.
	/// </summary>
	public override void OnHitAttack(StageObject other)
	{
		if (Singleton<InGameManager>.IsValid())
		{
			// チェイン加算
			Singleton<InGameManager>.I.CountUpChain();

			this.EndStealth();
		}
		
		if (Singleton<PvpManager>.IsValid())
		{
			// PvP：加算処理
			Singleton<PvpManager>.I.CountUpChain(other);
		}
	}

	protected override void UpdateDeadLog()
	{
		base.UpdateDeadLog();
		if (Singleton<PvpManager>.IsValid())
		{
			// In PvP each death raises the death count and records the play time, keyed by the
			// unit's UcId.
			var result = Singleton<PvpManager>.I.getPvpResult(this);
			if (this.IsDead())
			{
				result.TotalDeadCount += 1;
				result.DeadTime.Add(this.unit.UcId , Singleton<PvpManager>.I.GetPlayingTime());
			}
		}
	}

	/// <summary>
	/// Passes straight through to the base effect and returns its font.
	/// </summary>
	protected override DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition)
	{
		var font = base.PlayDamageEffect(hitObj, damage, damageValue, elementDamageValue, attackerPosition);
		return font;
	}

	public override List<Character> GetCharactersInsideSensorArea()
	{
		// Returns an empty list, never null, when there is no sensor area. The filter leaves the
		// player itself out by comparing game objects.
		if (this.SensorArea == null)
			return new List<Character>();

		return this.SensorArea.GetCharactersInside((owner, chara) => owner.gameObject != chara.gameObject);
	}
	
	/// <summary>
	/// Returns the nearest character matching the relation, measured to its weak point, or null
	/// when none match.
	/// </summary>
	public override Character GetNearestCharacterInsideSensorArea(Relationship.Type targetRelation)
	{
		var charas = this.GetCharactersInsideSensorArea();
		if (charas == null || charas.Count <= 0)
		{
			return null;
		}

		Character retChara = null;

		// With one character only the relation is checked; no distance is needed.
		if (charas.Count == 1)
		{
			if (this.IsMatchedRerationShip(charas[0], targetRelation))
			{
				retChara = charas[0];
			}
		}
		else if (charas.Count > 1)
		{
			float minDistance = Mathf.Infinity;

			foreach (var chara in charas)
			{
				if (this.IsMatchedRerationShip(chara, targetRelation))
				{

					// Squared distances keep the same order as real distances without a square
					// root.
					float sqrDistance = (chara.GetWeakPointTransform().position - this.myTransform.position).sqrMagnitude;
					if (sqrDistance < minDistance)
					{
						retChara = chara;
						minDistance = sqrDistance;
					}
				}
			}
		}
		return retChara;
	}

	public override void LostTarget()
	{
		base.LostTarget();
		// The sensor area is rebuilt after the base class drops the target.
		SetupSensorArea();
	}

	public override void ResetNonTargetingTimer()
	{
		base.ResetNonTargetingTimer();
		// NonTargetingTimer is zeroed after the base reset.
		NonTargetingTimer = 0.0f;
	}

	/// <summary>
	/// Removes the counter effect. It goes idle unless the current action's object loops; in that
	/// case it moves the action on to its next step.
	/// </summary>
	private void CounterAttack()
	{
		if (counterEffect != null)
		{
			Singleton<EffectManager>.I.Destroy(counterEffect);
			counterEffect = null;
		}

		CharacterStateAction state = this.StateContext.CurrentState as CharacterStateAction;
		if (state == null)
		{
			this.Idle();
			return;
		}

		ActionObjectTable aot = state.actions[state.nowPlayingActionId].aot;
		if (!aot.currentActionObj.isLoop)
		{
			this.Idle();
			return;
		}
		state.ForcePlayNextAction();
	}

	public override void StepIn(Vector3 dir)
	{
		// Each step-in makes a new state that carries the given direction as its forward vector.
		PlayerStateStepIn stateStepIn = new PlayerStateStepIn(this);
		stateStepIn.Forward = dir;
		this.StateContext.SetState(stateStepIn);
	}

	/// <summary>
	/// A skill can start only when the player is alive, no skill is playing, none of the seven
	/// blocking statuses is present and there is enough SP.
	/// </summary>
	public bool IsEnablePlaySkill(int actionskillId)
	{
		if (IsDead())
		{
			return false;
		}
		
		if (IsSkillPlaying)
		{
			return false;
		}
		
		if (this.GetStatus(Refer.Status.SkillBan) != null)
		{
			return false;
		}
		if (this.GetStatus(Refer.Status.Stun) != null)
		{
			return false;
		}
		if (this.GetStatus(Refer.Status.Freeze) != null)
		{
			return false;
		}
		if (this.GetStatus(Refer.Status.DevilFreeze) != null)
		{
			return false;
		}
		if (this.GetStatus(Refer.Status.Shock) != null)
		{
			return false;
		}
		if (this.GetStatus(Refer.Status.Sleep) != null)
		{
			return false;
		}
		if (this.GetStatus(Refer.Status.Stickiness) != null)
		{
			return false;
		}
		if (!HasSkillSp(actionskillId))
		{
			return false;
		}
		return true;
	}

	public bool PlaySkill(int actionSkillId, CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE)
	{
		if (isCarrying()) RemoveCarrying();

		if (IsSkillPlaying)
		{
			return false;
		}
		
		// SP is taken before the state is built. spBeforeSkill keeps the old value so Skill can
		// pass it on to the action state.
		int usedSp = GetNeedSPforActionSkill(actionSkillId);
		spBeforeSkill = (int)Sp;
		Sp = (XorInt)((int)Sp - usedSp);

		if (Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop)
		{
			// In coop the original instance broadcasts the SP change as a negative amount.
			var request = new Coop_Model_Sp(-usedSp);
			request.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			if (IsOriginal)
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(request);
		}

		float skillUpRate = 0.0f;
		
		//アクションスキルカスタムによるチャージアップ計算
		float customSkillUpRate = 0.0f;
		float customSkillUpRateTmp = 0.0f;
		float chargeModeSkillRate = 0;

		//装備スキルの発動判定チェック
		if (this.EquipWeapon != null)
		{
			// Weapon types index the tables from 1, so type 3 reads entry 2.
			int weaponIndex = (int)this.EquipWeapon.type - 1;

			if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost.Count > weaponIndex)
			{
				// A chargeMode of -1 means no charge. Passive charge-up entries at or below the
				// current mode add their damage rate on top of the table boost.
				if (chargeMode != -1 &&
					Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost[weaponIndex].boost.Count > chargeMode)
				{
					chargeModeSkillRate = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotAtkBoost[weaponIndex].boost[chargeMode];
					if (chargeUpInfoArray != null)
					{
						foreach (PassiveSkill.ChargeUpInfo info in chargeUpInfoArray)
						{
							if (info.chargeMode <= chargeMode)
							{
								chargeModeSkillRate += info.damageUpRate;
							}
						}
					}
				}
			}
		}
		
		CharacterStatusSkillAtkUpTimes status_skillAtkUp = GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
		if (status_skillAtkUp != null)
		{
			status_skillAtkUp.OnActionSkillStart();
		}

		bool hasMentalConcentration = false;
		// 精神統一によるアクションスキル上昇率
		float mentalConcentrationSkillRate = 0f;
		CharacterStatusMentalConcentration status_MC = GetStatus(Refer.Status.MentalConcentration) as CharacterStatusMentalConcentration;
		if (status_MC != null)
		{
			mentalConcentrationSkillRate = status_MC.GetActionSkillUpRate();
			// Mental concentration, upsage and shield-level buff each reset chargeMode to 0 and
			// add their own rate to the total.
			chargeMode = 0;
			hasMentalConcentration = true;
			status_MC.OnActionSkillStart();
		}

		// 奥義
		float mentalUpsageSkillRate = 0f;
		CharacterStatusMentalUpsage status_MU = GetStatus(Refer.Status.MentalUpsage) as CharacterStatusMentalUpsage;
		if (status_MU != null)
		{
			mentalUpsageSkillRate += status_MU.GetMentalUpsageActionSkillUpRate();
			chargeMode = 0;
			hasMentalConcentration = true;
			status_MU.OnActionSkillStart();
		}
		
		// シールド段階能力値変化
		float shieldLevelBuffRate = 0f;
		CharacterStatusShieldLevelBuff status_SlB = GetStatus(Refer.Status.ShieldLevelBuff) as CharacterStatusShieldLevelBuff;
		if( status_SlB != null)
		{
			shieldLevelBuffRate += status_SlB.GetActionSkillUpRatio();
			chargeMode = 0;
			hasMentalConcentration = true;
			status_SlB.OnActionSkillStart();
		}

		// まとめてチャージ度加算
		customSkillUpRate += chargeModeSkillRate + mentalConcentrationSkillRate + mentalUpsageSkillRate + shieldLevelBuffRate;

		//スキルカスタムの計算はアクションスキルのみ計算する
		if (ActionSkillTable.Datas[actionSkillId].IsActionSkill())
		{
			// The sound is chosen here while chargeMode still holds the real charge, or 0 if a
			// buff reset it.
			if(chargeMode == -1)
			{
				Singleton<SoundManager>.I.Play(SoundManager.SE.skill_cam, false, 0f);
			}
			else if (customSkillUpRate > 0f)
			{
				switch (chargeMode)
				{
				case 0:
					Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo1, false, 0f);
					break;
				case 1:
					Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo2, false, 0f);
					break;
				default:
					Singleton<SoundManager>.I.Play(SoundManager.SE.skill_ch_mo3, false, 0f);
					break;
				}
			}

			this.PlayEffect(EffectManager.Effect.SkillCam, this.name, Vector3.zero);
		}

		// アクションスキルチャージ中の上昇率
		customSkillUpRateTmp = actionUpRateTmp;

		//スキル使用時の補正値を合計する
		customSkillUpRateTmp += customSkillUpRate;
		// チャージアイコンのアニメーション処理で使用
		if (hasMentalConcentration)
		{
			// chargeMode is set to 2 only after the sound is chosen, so the buffs change the icon
			// animation but not the sound.
			chargeMode = 2;
		}

		// skillUpRate is always 0 here; all the charge and buff rates, plus actionUpRateTmp,
		// travel as the to-the-end rate.
		CharacterStateAction state = this.Skill(actionSkillId, skillType, skillUpRate, customSkillUpRateTmp);
		// IsSkillPlaying is set after Skill runs. The return value tells the caller whether a
		// state was created.
		IsSkillPlaying = true;
		
		return !(null == state);
	}
	
	/// <summary>
	/// Returns null for an invalid skill. Otherwise it installs a PlayerStateAction that carries
	/// chargeMode and spBeforeSkill.
	/// </summary>
	public CharacterStateAction Skill(int skillId, CharacterStateAction.SKILL_TYPE skillType, float upRate = 0, float upRateToTheEnd = 0, bool isNoDamage = false)
	{
		if (!this.IsValidSkill(skillId))
		{
			return null;
		}

		PlayerStateAction stateAction = new PlayerStateAction(this);
		stateAction.Setup(skillId);
		stateAction.SkillType = skillType;
		stateAction.ActionUpRate = upRate;
		stateAction.ActionUpRateToTheEnd = upRateToTheEnd;
		stateAction.IsNoDamage = isNoDamage;
		// SP保存
		stateAction.ActionChargeMode = chargeMode;
		stateAction.SpBeforeSkill = spBeforeSkill;
		stateAction.FunnelAttackEnable = true;

		this.StateContext.SetState(stateAction);

		// Any weapon except Bow and Rod clears IsFirstAttack when a skill starts.
		switch (this.EquipWeapon.type)
		{
		case Refer.WeaponType.Bow:
		case Refer.WeaponType.Rod:
			break;
		default:
			this.IsFirstAttack = false;
			break;
		}

		return stateAction;
	}

	public override CharacterStateAction Skill(int skillId)
	{
		// Drops anything carried, then starts the skill with type NONE and zero rates.
		if (isCarrying()) RemoveCarrying();
		return this.Skill(skillId, CharacterStateAction.SKILL_TYPE.NONE);
	}
	
	/// <summary>
	/// Stage enemy data overrides everything else. Otherwise the radius comes from the weapon
	/// table, or falls back to 4, or 6 for Bow and Rod.
	/// </summary>
	public override float GetSensorRadius()
	{
		if (this.stageEnemyData != null)
		{
			return this.stageEnemyData.param.range;
		}
		float radius = 4f;
		float maxChargeUpRate = 1f;

		if (EquipWeapon != null)
		{
			int weaponIndex = (int)this.EquipWeapon.type - 1;

			//死角射程の参照範囲変更
			if (Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius.Count > weaponIndex)
			{
				radius = Singleton<GlobalDataManager>.I.m_Player.info.sensorRadius[weaponIndex];
			}
			else
			{
				switch (this.EquipWeapon.type)
				{
				case Refer.WeaponType.Bow:
				case Refer.WeaponType.Rod:
					radius = 6f;
					break;
				}
			}

			//チャージによるセンサー範囲の増減
			int actionChargeMode = -1;
			bool isActionSkill = false;
			// The charge mode comes from the running action state if there is one, otherwise from
			// the player's chargeMode.
			if (this.StateContext.CurrentState != null && this.StateContext.CurrentState is PlayerStateAction)
			{
				PlayerStateAction playerAction = this.StateContext.CurrentState as PlayerStateAction;
				actionChargeMode = playerAction.ActionChargeMode;
				isActionSkill = this.IsActionSkill(playerAction.SkillId);
			}
			else
			{
				actionChargeMode = chargeMode;
			}

			// Action skills use the action range boost table and passive action rates; all other
			// cases use the shot range boost table and passive sensor rates.
			if (isActionSkill)
			{
				if (Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost.Count > weaponIndex)
				{
					if (actionChargeMode != -1 &&
					Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponIndex].boost.Count > actionChargeMode)
					{
						maxChargeUpRate = Singleton<GlobalDataManager>.I.m_Player.info.chargeActionRangeBoost[weaponIndex].boost[actionChargeMode];
						if (chargeUpInfoArray != null)
						{
							foreach (PassiveSkill.ChargeUpInfo info in chargeUpInfoArray)
							{
								if (info.chargeMode <= actionChargeMode)
								{
									maxChargeUpRate += info.actionSencerUpRate;
								}
							}
						}
					}
				}
			}
			else
			{
				if (Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost.Count > weaponIndex)
				{
					if (actionChargeMode != -1 &&
						Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponIndex].boost.Count > actionChargeMode)
					{
						maxChargeUpRate = Singleton<GlobalDataManager>.I.m_Player.info.chargeShotRangeBoost[weaponIndex].boost[actionChargeMode];
						if (chargeUpInfoArray != null)
						{
							foreach (PassiveSkill.ChargeUpInfo info in chargeUpInfoArray)
							{
								if (info.chargeMode <= actionChargeMode)
								{
									maxChargeUpRate += info.sencerUpRate;
								}
							}
						}
					}
				}
			}
		}
		// With radius 4, sensorUpRate 0.25 and both flat values at 0, the base is 5; a boost of
		// 1.2 makes it 6.
		return GetSensorRadiusSkilled(radius) * maxChargeUpRate;
	}

	/// <summary>
	/// The rate scales the radius first, and then the two flat bonuses are added.
	/// </summary>
	private float GetSensorRadiusSkilled(float radius)
	{
		return (1.0f + this.sensorUpRate) * radius + this.sensorUpValue + this.sensorUpValueForAction;
	}

	private float GetShieldUpRate()
	{
		return 1.0f + this.shieldUpRate;
	}
	
	/// <summary>
	/// Takes a share of the old player's SP, limited to the room left below MaxSp. Old SP 80 at a
	/// rate of 0.5 offers 40; with 30 of room, 30 is given.
	/// </summary>
	private void SpDistribute(Player oldPlayer)
	{
		int distributeValue = (int)(((int)oldPlayer.Sp) * oldPlayer.spDistributeRate);

		int canUseValue = (int)MaxSp - (int)Sp;
		if (canUseValue < distributeValue)
		{
			distributeValue = canUseValue;
		}
		
		// Nothing happens, not even the effect, unless some SP is given.
		if (distributeValue > 0)
		{
			SpHealData spHealParam = new SpHealData(
				distributeValue,
				true,
				Refer.AttackTarget.Myself,
				this
				);

			SpDamageData spDamage = new SpDamageData(
				distributeValue,
				true,
				Refer.AttackTarget.Myself
			);

			this.SpHeal(spHealParam, false, true);
			this.SpDistribute(spDamage, oldPlayer.PlayerSlotNo);
			
			this.CreateSpDistributeEffect();
		}

	}

	private void CreateSpDistributeEffect()
	{
		// The previous receive effect is destroyed before the new one is made. The parent is set
		// only if creation succeeded.
		if (spReceiveEf != null)
		{
			Singleton<EffectManager>.I.Destroy(spReceiveEf);
		}
		spReceiveEf = Singleton<EffectManager>.I.Create(EffectManager.Effect.SpReceive, myTransform);
		if (spReceiveEf != null)
		{
			spReceiveEf.Parent = myTransform;
		}
	}

	protected override void EvaluateHeal(int healValue, bool isDrawFont)
	{
		// The leader skill is picked the same way as in CalculateDamageCut.
		InGameLeaderSkill InGameLeaderSkillSkill;
		if (Singleton<InGameManager>.IsValid())
		{
			InGameLeaderSkillSkill = Singleton<InGameManager>.I.InGameLeaderSkill;
		}
		else if (Singleton<PvpManager>.IsValid())
		{
			if (this.TeamID == 0)
			{
				InGameLeaderSkillSkill = Singleton<PvpManager>.I.m_cSelfLeaderSkill;
			}
			else if (this.TeamID == 1)
			{
				InGameLeaderSkillSkill = Singleton<PvpManager>.I.m_cTargetLeaderSkill;
			}
			else
			{
				InGameLeaderSkillSkill = null;
			}
		}
		else
		{
			InGameLeaderSkillSkill = null;
		}
		
		healValue += InGameLeaderSkillSkill != null ? Util.Ftoi((float)healValue * (InGameLeaderSkillSkill.GetHealUpRate(this.EquipWeapon.type, this.unit.Card.TribeTypes))) : 0;
		// The follower bonus builds on the value that already includes the leader bonus: 100 at
		// 0.2 becomes 120, and at 0.1 becomes 132.
		healValue += Util.Ftoi((float)healValue * this.FollowerSkillHealUpRate);
		
		if (Singleton<PvpManager>.IsValid())
		{
			// In PvP the heal is scaled by the weapon's heal rate, so a rate of 1.5 multiplies
			// by 1.5 and a rate below 1 reduces the heal.
			healValue = Util.Ftoi((float)healValue * (float)PvpCardPropertyManager.GetHealRate((int)this.EquipWeapon.type));
		}

		base.EvaluateHeal(healValue, isDrawFont);
		
		// HP info is refreshed after the base applies the heal.
		this.SetHpInfo();
	}
}
