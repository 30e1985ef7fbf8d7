/*
 * Runs the player-side handling of SP changes, skill costs, damage states, death and the puppet
 * switch that turns an ally into an enemy boss. SP heals are raised by the in-game or PvP leader
 * skill and then clamped to the range 0 to MaxSp. CanUseSkill checks four slots, using
 * GetSlotActionSkillId for each skill id and GetNeedSPforActionSkill for each cost. Death runs the
 * base logic and then CommonDeath; OnCompleteDead later clears puppet state and, depending on the
 * coop mode, hands control to a party member or buddy, or deactivates the object. SetupPuppet and
 * ClearPuppet share IsEnemyPuppet, prevPlayerController, puppetEffectCtrl and
 * puppetRingleaderObjectId, and the MaxHp getter also reads IsEnemyPuppet. The remaining handlers
 * unpack object[] argument arrays to fire bullets or area attacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 味方キャラクター
/// </summary>
public partial class Player : Character
{
	/// <summary>
	/// SP回復値を評価する
	/// </summary>
	/// <param name="spHealValue">回復量SP</param>
	/// <param name="isDrawFont">回復文字描画するか</param>
	protected override void EvaluateSpHeal(int spHealValue, bool isDrawFont)
	{
		// A dead character gains no SP, and no heal text is drawn.
		if(IsDead())
			return;
		
		// Only one bonus source is used, and the in-game manager wins when both managers are
		// valid.
		if(Singleton<InGameManager>.IsValid())
		{
			// SP回復量UP
			float spHealUpRate = Singleton<InGameManager>.I.InGameLeaderSkill.GetSpHealUpRate(EquipWeapon.type);
			// The rate is added on top of the base amount: a heal of 20 with a rate of 0.5 adds
			// Util.Ftoi(10.0), and a rate of 0 leaves the heal unchanged.
			spHealValue += Util.Ftoi((float)spHealValue * spHealUpRate);
		}
		else if(Singleton<PvpManager>.IsValid())
		{
			// Team 0 uses its own side's leader skill. Any other team id uses the opponent's
			// leader skill, and nothing is added when that skill is null.
			if(TeamID == 0)
			{
				if(Singleton<PvpManager>.I.m_cSelfLeaderSkill != null)
					// SP回復量UP
					spHealValue += Util.Ftoi((float)spHealValue * Singleton<PvpManager>.I.m_cSelfLeaderSkill.GetSpHealUpRate(EquipWeapon.type));
			}
			else
			{
				if(Singleton<PvpManager>.I.m_cTargetLeaderSkill != null)
					// SP回復量UP
					spHealValue += Util.Ftoi((float)spHealValue * Singleton<PvpManager>.I.m_cTargetLeaderSkill.GetSpHealUpRate(EquipWeapon.type));
			}
		}
		
		// The cap is applied first and the floor of zero after it. Example: Sp 90, MaxSp 100, heal
		// 30 gives total 100. A negative heal can lower SP but never below zero.
		int total = Mathf.Min((int)MaxSp, (int)Sp + spHealValue);
		Sp = (XorInt)Mathf.Max(0, total);
		// The drawn number is the boosted heal, not the amount actually gained after clamping.
		if(isDrawFont)
			DrawSpHealText(spHealValue);
	}
	
	/// <summary>
	/// SPダメージを評価する
	/// </summary>
	/// <param name="spDamageValue">SPダメージ値</param>
	/// <param name="isDrawFont">ダメージ文字描画するか</param>
	/// <param name="attackerPosition">攻撃を与えた者の座標</param>
	protected override void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition)
	{
		// A dead character gets no flash, effect, sound, camera shake or icon shake.
		if(IsDead())
			return;
		
		SetHitFlash();
		// Sp is cast to int for the subtraction and stored back as XorInt. Example: Sp 10 and
		// damage 25 gives 0.
		Sp = (XorInt)Mathf.Max(0, (int)Sp - spDamageValue);
		if(isDrawFont)
			DrawSpDamageText(spDamageValue, attackerPosition);
		
		// ダメージエフェクト
		Singleton<EffectManager>.I.Create(EffectManager.Effect.Damage, myTransform);
		Singleton<SoundManager>.I.Play(SoundManager.SE.damage, false);
		
		// The camera shakes only when a user controller drives this character.
		if(controller != null && controller.IsUser())
			Singleton<StageManager>.I.mainCamera.Shake(Vector3.up * 0.2f, 0.3f);
		
		// HelperIconをbrink
		if(PlayerSlotNo >= 0 && Singleton<InGameManager>.IsValid())
		{
			// Outside 2-player coop, slot 4 counts as the buddy. In 2-player coop, the buddy slot
			// is read from CoopManager.buddyPlayerSlotNo.
			bool isMyBuddy = !Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == 4;
			bool isCoopBuddy = Singleton<CoopManager>.I.IsCoop2p && PlayerSlotNo == Singleton<CoopManager>.I.buddyPlayerSlotNo;
			// Icon order: the buddy icon first, then the own-character icon, then the icon for
			// this slot.
			if(isMyBuddy || isCoopBuddy)
				Singleton<InGameManager>.I.InGameUI.ShakeHelperIcon();
			else if(Singleton<CharacterManager>.I.myChara == this)
				Singleton<InGameManager>.I.InGameUI.ShakeMyCharaIcon();
			else
				Singleton<InGameManager>.I.InGameUI.ShakeCharaIcon(PlayerSlotNo);
		}
	}
	
	/// <summary>
	/// SP吸収を評価する
	/// </summary>
	/// <param name="spDamageValue">SPダメージ値</param>
	/// <param name="isDrawFont">ダメージ文字描画するか</param>
	protected override void EvaluateSpDistribute(int spDamageValue, bool isDrawFont)
	{
		// Lowers SP the same way as damage, but without flash, effect, sound or shake.
		if(IsDead())
			return;
		
		Sp = (XorInt)Mathf.Max(0, (int)Sp - spDamageValue);
		if(isDrawFont)
			DrawSpDistributeText(spDamageValue);
	}
	
	/// <summary>
	/// 回復文字の表示位置を返す（非表示中はUIアイコンの位置）
	/// </summary>
	protected override Vector3 GetHealFontPosition()
	{
		// Only an object that is inactive in the hierarchy places its heal text on its UI icon; an
		// active one uses the base position.
		if(!gameObject.activeInHierarchy && Singleton<InGameManager>.IsValid())
		{
			int uiSlotNo = PlayerSlotNo;
			// In 2-player coop the slot is mapped to a UI index. Otherwise PlayerSlotNo is used as
			// the index directly.
			if(Singleton<CoopManager>.I.IsCoop2p)
				uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(uiSlotNo);
			
			// Negative or too-large UI indexes, and a null entry, fall through to the base
			// position.
			if(uiSlotNo >= 0 && uiSlotNo < Singleton<InGameManager>.I.InGameUI.playerInfos.Length)
			{
				UI_InGamePlayer playerInfo = Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo];
				if(playerInfo != null)
					return playerInfo.transform.position;
			}
		}
		return base.GetHealFontPosition();
	}
	
	/// <summary>
	/// ボイス再生
	/// </summary>
	public override void PlayVoice(SoundManager.VoiceType type)
	{
		// Plays the voice of the card held by this player's unit.
		PlayVoice(unit.Card.cardId, type);
	}
	
	/// <summary>
	/// 指定カードのボイス再生
	/// </summary>
	public override void PlayVoice(int cardId, SoundManager.VoiceType type)
	{
		// Does nothing when the SoundManager singleton isn't valid.
		if(!Singleton<SoundManager>.IsValid())
			return;
		
		Singleton<SoundManager>.I.PlayVoice(cardId, type);
	}
	
	/// <summary>
	/// HPUIの更新
	/// </summary>
	public void SetHpInfo()
	{
		// SetupPuppet calls this to redraw the HP display after it refills HP.
		SetHpSlider();
	}
	
	/// <summary>
	/// SPが足りているアクティブスキルがあるか
	/// </summary>
	/// <returns>true:スキル使用できる/false:スキル使用できない</returns>
	public bool CanUseSkill()
	{
		// Checks slots 0 to 3, the two character skills and the two weapon skills, and returns on
		// the first skill that is affordable.
		for(int i = 0; i < 4; i++)
		{
			int skillId = GetSlotActionSkillId(i);
			// The ContainsKey check matters because GetNeedSPforActionSkill returns 0 for unknown
			// ids, so HasSkillSp alone would report an unknown id as usable.
			if(skillId >= 0 && ActionSkillTable.Datas.ContainsKey(skillId) && HasSkillSp(skillId))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// スロットのアクティブスキルIDを返す
	/// </summary>
	/// <param name="slotNo">0:Aスキル1</param>
	/// <returns>-1:アクティブスキル未設定</returns>
	public int GetSlotActionSkillId(int slotNo)
	{
		int skillId;
		// Any slot below 2 takes this branch, negative ones included; only slot 0 maps to asId1.
		if(slotNo < 2)
		{
			skillId = (int)(slotNo == 0 ? unit.Card.asId1 : unit.Card.asId2);
		}
		else if(slotNo == 2)
		{
			skillId = weaponActionSkill1;
		}
		else if(slotNo == 3)
		{
			skillId = weaponActionSkill2;
		}
		else
		{
			// Slots above 3 give -1, which CanUseSkill skips.
			skillId = -1;
		}
		return skillId;
	}
	
	/// <summary>スキルタイプを返す</summary>
	public CharacterStateAction.SKILL_TYPE GetSkillType(int slotNo)
	{
		// Uses the same slot split as GetSlotActionSkillId. Example: slot 2 gives the weapon skill
		// type and slot 5 gives NONE.
		if (slotNo <= 1)
		{
			return CharacterStateAction.SKILL_TYPE.CHARA_ACTION_SKIL;
		}
		else if (slotNo <= 3)
		{
			return CharacterStateAction.SKILL_TYPE.WEAPON_ACTION_SKILL;
		}
		else
		{
			return CharacterStateAction.SKILL_TYPE.NONE;
		}
	}
	
	/// <summary>
	/// アクティブスキル使用に必要なSPが足りているか
	/// </summary>
	/// <returns>true:SP足りている</returns>
	public bool HasSkillSp(int actionSkillId)
	{
		// Having exactly the needed SP is enough: Sp 30 with a cost of 30 returns true.
		int needSp = GetNeedSPforActionSkill(actionSkillId);
		if((int)Sp < needSp)
			return false;
		
		return true;
	}
	
	/// <summary>
	/// アクティブスキル使用に必要なSPを、SP消費軽減などを加味して取得する
	/// </summary>
	/// <returns>必要SP</returns>
	public int GetNeedSPforActionSkill(int actionSkillId)
	{
		// A skill id missing from the table costs 0 SP.
		if(!ActionSkillTable.Datas.ContainsKey(actionSkillId))
			return 0;
		
		// 常時効果の消費軽減と味方スキル使用コスト低減ぶん
		float spCostCut = SpCostReductionRate + FollowerSkillSpCostOffRate;
		// 条件による消費増減と、リーダースキルによる消費増減を加味
		float cutRate = 1f - spCostCut + spConditionRate + spLeaderSkillRate;
		// 必要SPの下限は1割
		if(cutRate < 0.1f)
			cutRate = 0.1f;
		
		// 必要SP * cutRate
		float needSp = ActionSkillTable.Datas[actionSkillId].sp * cutRate;
		// Example: table sp 100, reductions 0.2 and 0.1, condition rate 0.05 and leader rate 0
		// give cutRate 0.75 and needSp 75.0 before Util.Ftoi. Reductions totalling 1.2 would give
		// -0.2, which the floor raises to 0.1, so the cost is 10.
		return Util.Ftoi(needSp);
	}
	
	#region Damage
	/// <summary>
	/// 吹っ飛ばしダメージモーションと挙動
	/// </summary>
	public override CharacterState DamageBlast(Vector3 velocity)
	{
		// A new state object is made for each hit. Velocity is set before SetState, so it is
		// already in place when the context switches.
		PlayerStateDamageBlast state = new PlayerStateDamageBlast(this);
		state.Velocity = velocity;
		StateContext.SetState(state);
		// The state is returned so the caller can configure it further.
		return state;
	}
	
	/// <summary>
	/// 打ち上げダメージモーションと挙動
	/// </summary>
	public override CharacterState DamageUpper()
	{
		PlayerStateDamageUpper state = new PlayerStateDamageUpper(this);
		StateContext.SetState(state);
		return state;
	}
	
	/// <summary>死亡モーション再生</summary>
	public override void PlayMotionDie()
	{
		// The base die handling runs first. Then a crossfade chosen by weapon type and job style
		// plays.
		base.PlayMotionDie();
		Motion.CrossFadeDie(animation, EquipWeapon.type, jobStyleScene, ref currentAnimationName);
	}
	
	/// <summary>味方死亡処理の更新</summary>
	protected override bool UpdateDie(DamageData damage)
	{
		// Puppet-flagged characters skip the base die update and report false.
		if(IsPuppet)
			return false;
		
		return base.UpdateDie(damage);
	}
	
	/// <summary>
	/// 味方が死んだ
	/// </summary>
	/// <param name="skillId">倒されたスキルID</param>
	/// <param name="attacker">倒した者</param>
	public override void Death(int skillId, StageObject attacker)
	{
		// In a scenario, neither the base death nor CommonDeath runs.
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
			return;
		
		base.Death(skillId, attacker);
		
		CommonDeath();
	}
	
	/// <summary>
	/// 味方が死んだ
	/// </summary>
	public override void Death()
	{
		if(Singleton<InGameManager>.IsValid() && Singleton<InGameManager>.I.IsScenario)
			return;
		
		base.Death();
		
		CommonDeath();
	}
	
	/// <summary>
	/// 味方死亡共通処理
	/// </summary>
	private void CommonDeath()
	{
		// Anything the player is carrying is released.
		if(isCarrying())
			RemoveCarrying();
		
		// 操作キャラ変更不可に設定
		if(PlayerSlotNo != -1 && Singleton<InGameManager>.IsValid())
		{
			// Slot -1, and slot 4 outside 2-player coop, leave the UI alone. A negative UI index
			// from GetUISlotNo also skips the update.
			if(PlayerSlotNo != 4 || Singleton<CoopManager>.I.IsCoop2p)	// 多人数マルチの場合は除外
			{
				int uiSlotNo = Singleton<InGameManager>.I.InGameUI.GetUISlotNo(PlayerSlotNo);
				if(uiSlotNo >= 0)
					Singleton<InGameManager>.I.InGameUI.playerInfos[uiSlotNo].IsPlayerChangeable = false;
			}
		}
		
		// closeDialogs
		if(Singleton<CoopManager>.I.IsCoop && Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo) && !IsEnemyPuppet)
			Singleton<CoopManager>.I.CloseCoopDialogs();
		
		// 倒したらKill時バフのスタックをクリア
		if(IsGainBuffValid())
			OnKillBuff.ClearStack();
		
		// PvP無効化なキャラだったらカメラから消す
		if(Singleton<PvpManager>.IsValid())
		{
			// The team counts as finished unless some non-null character with the same
			// non-negative TeamID is still alive. The loop scans every character without breaking
			// early.
			bool isInvalidTeam = true;
			for(int i = 0; i < Singleton<CharacterManager>.I.characters.Count; ++i)
			{
				if(Singleton<CharacterManager>.I.characters[i] != null
					&& Singleton<CharacterManager>.I.characters[i].TeamID >= 0
					&& Singleton<CharacterManager>.I.characters[i].TeamID == this.TeamID
					&& Singleton<CharacterManager>.I.characters[i].IsAlive())
				{
					// 生きているぞ！
					isInvalidTeam = false;
				}					
			}
			
			// The camera is cleared for this character only when none of its team is alive.
			if(isInvalidTeam)
				Singleton<PvpManager>.I.ClearCamera(this);
		}
	}
	#endregion
	
	#region Puppet
	/// <summary>
	/// 味方化開始演出
	/// </summary>
	public void PrePuppet()
	{
		// Without a valid EffectManager, nothing changes and any earlier puppet effect stays
		// attached.
		if(Singleton<EffectManager>.IsValid())
		{
			if(null != puppetEffectCtrl)
			{
				// Any existing effect is destroyed first, so only one puppet effect is attached at
				// a time.
				Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
				puppetEffectCtrl = null;
			}
			puppetEffectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.PrePuppet, statusTransform);
			if(null != puppetEffectCtrl)
			{
				// The effect is parented to statusTransform at the local origin with unit scale,
				// and it doesn't follow rotation.
				puppetEffectCtrl.Parent = statusTransform;
				puppetEffectCtrl.LocalPosition = Vector3.zero;
				puppetEffectCtrl.LocalScale = Vector3.one;
				puppetEffectCtrl.isDependRotation = false;
			}
		}
	}
	
	/// <summary>
	/// 敵を操り人形化スキルの影響を反映
	/// </summary>
	public void SetupPuppet(int ringleaderObjectId)
	{
		// A second call does nothing, so the first ringleader id and saved controller are kept.
		if(IsEnemyPuppet)
			return;
		
		// The flag is set before Hp = MaxHp, so the getter already returns five times the base
		// value. Example: a base of 1000 gives Hp 5000.
		IsEnemyPuppet = true;
		
		puppetRingleaderObjectId = ringleaderObjectId;
		
		// HP最大化
		Hp = MaxHp;
		Sp = MaxSp;
		Idle();
		SetHpInfo();
		ResetColor();
		// The collider is switched back on so the puppet can be hit.
		collider.enabled = true;
		
		// ステ情報をモンスター化
		QuestGenerateModel.Stage.EnemyParam smon = new QuestGenerateModel.Stage.EnemyParam();
		// The enemy profile is copied from this player's current stats, and its hp uses the
		// boosted MaxHp.
		smon.smonId = (XorInt)(-1);
		smon.monsterId = (XorInt)30000000;
		smon.hp = (XorInt)MaxHp;
		smon.atk = (XorInt)AttackValue;
		smon.def = (XorInt)defence.DefenseValue;
		smon.hit = (XorInt)Hit;
		smon.agi = (XorInt)Agi;
		smon.scale = baseScale;
		smon.level = (XorInt)unit.Level;
		smon.weaponId = (XorInt)EquipWeapon.weaponId;
		smon.range = 100.0f;
		QuestGenerateModel.Stage.Enemy enemyFormat = new QuestGenerateModel.Stage.Enemy();
		enemyFormat.id = -1;
		enemyFormat.spawnId = -1;
		enemyFormat.group = -1;
		enemyFormat.smonId = -1;
		enemyFormat.appear = 6;
		enemyFormat.boss = 1;
		// OnCompleteDead checks for a non-null stageEnemyData before it runs the base completion.
		InGameManager.Enemy enemyData = new InGameManager.Enemy(smon, enemyFormat);
		enemyData.isItemDroped = true;
		stageEnemyData = enemyData;
		
		// 敵対化
		TeamID = 1;
		
		// タゲ対象にする
		IsTargetable = true;
		
		// Hate entries are cleared whenever the side changes, both here and in ClearPuppet.
		HateMap.Clear();
		
		// HPバーを色分け
		if(0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length)
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		
		// レイヤー変更
		Util.SetLayerInChildren(transform, "Monster");
		
		// AIセット
		if(CoopMode == CoopModeType.STANDALONE || CoopMode == CoopModeType.OFFLINE)
		{
			// Saved so ClearPuppet can restore it.
			prevPlayerController = controller;
			// The user controller is kept but disabled, so ClearPuppet can turn it back on. Other
			// coop modes keep the current controller.
			prevPlayerController.enabled = false;
			// An existing EnemyAIController is reused if one is present; otherwise one is added.
			EnemyAIController ai = gameObject.GetComponent<EnemyAIController>();
			if(null == ai)
				ai = gameObject.AddComponent<EnemyAIController>();
			ai.SetupAIController("AISystem/Player/EnemyAI_Puppet");
			controller = ai;
		}
		
		// 操り人形エフェクト
		if(Singleton<EffectManager>.IsValid())
		{
			if(null != puppetEffectCtrl)
			{	// no clear effect, just destory it; don't play the same effect in same time.
				Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
				puppetEffectCtrl = null;
			}
			puppetEffectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.SetupPuppet, statusTransform);
			if(null != puppetEffectCtrl)
			{
				puppetEffectCtrl.Parent = statusTransform;
				puppetEffectCtrl.LocalPosition = Vector3.zero;
				puppetEffectCtrl.LocalScale = Vector3.one;
				puppetEffectCtrl.isDependRotation = false;
			}
		}
		
		// 感知エリアの大きさ調整
		if(null != SensorArea)
			SensorArea.radius = GetSensorRadius();
	}
	
	/// <summary>
	/// 敵を操り人形化スキルの影響を解除
	/// </summary>
	public void ClearPuppet()
	{
		// There is nothing to undo unless SetupPuppet has run.
		if(IsEnemyPuppet == false)
			return;
		
		// Drops the enemy profile built in SetupPuppet.
		stageEnemyData = null;
		// The character returns to the user's team id.
		TeamID = InGameManager.GetUserTeamId();
		IsTargetable = false;
		
		HateMap.Clear();
		
		// HPバーを色分け
		if(0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length)
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		
		// EnemyAIComponentを破棄する
		EnemyAIController ai = gameObject.GetComponent<EnemyAIController>();
		// Unity's Destroy removes the component at the end of the frame, not at once.
		if(null != ai)
			Destroy(ai);
		
		// The own character gets its saved controller back. Other characters get friend AI in
		// single player, or their saved controller otherwise.
		if(Singleton<CharacterManager>.I.myChara == this)
		{
			// レイヤー変更
			Util.SetLayerInChildren(transform, "Player");
			
			// MyChara用のコントローラを戻す
			if(null != prevPlayerController)
			{
				prevPlayerController.enabled = true;
				controller = prevPlayerController;
				prevPlayerController = null;
			}
		}
		else
		{
			// レイヤー変更
			Util.SetLayerInChildren(transform, "Friend");
			
			// AIセット（フレンドと同じAIで動かす）
			if(Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsSinglePlayer())
			{
				// The friend AI follows myChara. The saved controller is dropped without being
				// re-enabled.
				FriendAIController friendai = gameObject.GetComponent<FriendAIController>();
				if (null == friendai)
					friendai = gameObject.AddComponent<FriendAIController>();
				if (null == friendai.owner)
					friendai.AttachOwner();
				friendai.SetLeaderCharacter(Singleton<CharacterManager>.I.myChara);
				friendai.SetupAIController(EquipWeapon.type, 0);
				controller = friendai;
				prevPlayerController = null;
			}
			else if(null != prevPlayerController)
			{
				// Outside single player, the saved controller is restored if one exists.
				prevPlayerController.enabled = true;
				controller = prevPlayerController;
				prevPlayerController = null;
			}
		}
		
		// 操り人形エフェクト
		if(Singleton<EffectManager>.IsValid() && null != puppetEffectCtrl)
		{
			Singleton<EffectManager>.I.Destroy(puppetEffectCtrl);
			puppetEffectCtrl = null;
		}
		// The clear effect replaces the puppet effect and is attached the same way SetupPuppet
		// attaches its effect.
		puppetEffectCtrl = Singleton<EffectManager>.I.Create(EffectManager.Effect.ClearPuppt, statusTransform);
		if(null != puppetEffectCtrl)
		{
			puppetEffectCtrl.Parent = statusTransform;
			puppetEffectCtrl.LocalPosition = Vector3.zero;
			puppetEffectCtrl.LocalScale = Vector3.one;
			puppetEffectCtrl.isDependRotation = false;
		}
		
		// 感知エリアの大きさ調整
		if(null != SensorArea)
			SensorArea.radius = GetSensorRadius();
		
		// The flag is cleared last, so MaxHp still returns the boosted value for the steps above.
		// Hp itself isn't changed here.
		IsEnemyPuppet = false;
		puppetRingleaderObjectId = -1;
	}
	#endregion
	
	/// <summary>最大HP</summary>
	public override int MaxHp
	{
		get
		{
			int ret = base.MaxHp;
			if(IsEnemyPuppet)
				ret *= 5;
			return ret;
		}
		set { base.MaxHp = value; }
	}
	
	protected override bool IsEnableReflectedResultValue()
	{
		return false == IsEnemyPuppet;
	}
	
	/// <summary>
	/// 味方の完全死亡時の処理
	/// </summary>
	public override void OnCompleteDead()
	{
		// Hides the HP bar and releases anything carried before deciding who takes over.
		if(hpBar != null)
			hpBar.DispOff();
		if(isCarrying())
			RemoveCarrying();
		
		// When isFin is true, the leader handover below is skipped.
		bool isFin = false;
		if(controller == null)
			isFin = true;
		
		// 操り人形状態を解除
		ClearPuppet();
		
		// A non-user controller ends the handling here; only characters with stageEnemyData get
		// the base completion.
		if(controller != null && controller.IsUser() == false)
		{
			if(stageEnemyData != null)
				base.OnCompleteDead();
			isFin = true;
		}
		
		// In 4-player coop, the death is reported to CoopManager.
		bool isCoop4 = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop4;
		if(isCoop4)
		{
			Singleton<CoopManager>.I.OnCoopCharacterDeath(this);
			isFin = true;
		}
		
		if(Singleton<CharacterManager>.I.myChara != this)
		{
			isFin = true;
		}
		
		// In 2-player coop, one's own party character goes to the party handover and anyone else
		// goes to buddy handling.
		if(Singleton<CoopManager>.I.IsCoop2p)
		{
			if(Singleton<CoopManager>.I.IsMyChara(PlayerSlotNo))
				OnCompleteDeadCoopParty();
			else
				OnBuddyDead();
			isFin = true;
		}
		
		// Getting past this point needs a user controller, myChara == this, and neither 4-player
		// nor 2-player coop.
		if(isFin)
			return;

		Character newMyChara = null;
		List<Character> friends = Singleton<CharacterManager>.I.SearchAliveFriends();
		if(friends.Count > 0)
		{
			// とりあえず死ぬ前の子がNewTarget
			int index = 0;
			// The first alive friend becomes the new controlled character, and the others are set
			// to follow it.
			foreach(Player friend in friends)
			{
				if(index == 0)
				{
					newMyChara = friend;
					int slotNo = 0;
					if(Singleton<InGameManager>.IsValid())
					{
						// slotNo is the position of newMyChara in players. Example: for players
						// [A, B, C] with C chosen, slotNo is 2.
						foreach(var chara in Singleton<InGameManager>.I.players)
						{
							if(chara == newMyChara)
								break;
							
							slotNo++;
						}
						InGameManager.AppearPlayerInfo appearInfo = new InGameManager.AppearPlayerInfo();
						// The character that appears gets a 2-second window without damage.
						appearInfo.noDamageTimer = 2.0f;
						Singleton<InGameManager>.I.AppearPlayer(slotNo, appearInfo);
					}
				}
				else if(friend.controller != null)
				{
					((FriendAIController)friend.controller).SetLeaderCharacter(newMyChara);
				}
				index++;
			}
		}
		
		// ターゲットが見つけられない
		if(newMyChara == null && Singleton<CharacterManager>.IsValid() && Singleton<CharacterManager>.I.myChara == this)
		{
			// Clear Target
			if(Singleton<InGameManager>.IsValid())
				Singleton<InGameManager>.I.LastPlayingPlayer = this;
			// With no one left, this player is stored as the last one playing and myChara is
			// cleared.
			Singleton<CharacterManager>.I.myChara = null;
		}
		
		// 退場
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Handles a 2-player coop death in one's own party. It picks the first alive member of
	/// partyMembers, makes it appear, tells CoopManager about the change, and points the other
	/// members' friend AI at it.
	/// </summary>
	private void OnCompleteDeadCoopParty()
	{
		if(!Singleton<InGameManager>.IsValid())
			return;
		
		// 自分のパーティーだった場合
		Character newMyChara = null;
		List<Player> players = Singleton<InGameManager>.I.partyMembers;
		if(players.Count > 0)
		{
			// とりあえず死ぬ前の子がNewTarget
			int index = 0;
			foreach(Player player in players)
			{
				// Dead members don't advance the index, so the first alive member becomes the
				// leader.
				if(!player.IsAlive())
					continue;
				
				if(index == 0)
				{
					newMyChara = player;
					int slotNo = 0;
					if(Singleton<InGameManager>.IsValid())
					{
						foreach(var chara in Singleton<InGameManager>.I.players)
						{
							if(chara == newMyChara)
								break;
							
							slotNo++;
						}
						InGameManager.AppearPlayerInfo appearInfo = new InGameManager.AppearPlayerInfo();
						appearInfo.noDamageTimer = 2.0f;
						Singleton<InGameManager>.I.AppearPlayer(slotNo, appearInfo);
						
						Singleton<CoopManager>.I.OnCoopCharacterChange(slotNo);
					}
				}
				else if(player.controller != null)
				{
					// The as-cast skips controllers that aren't FriendAIController.
					FriendAIController ai = player.controller as FriendAIController;
					if(ai != null)
					{
						ai.SetLeaderCharacter(newMyChara);
					}
				}
				index++;
			}
		}
		
		// ターゲットが見つけられない
		if(newMyChara == null)
		{
			// With no alive member, the party death is reported and this object stays active.
			Singleton<CoopManager>.I.OnCoopPartyDeath();
		}
		else
		{
			// If the coop quest has failed, the method returns before the object is deactivated.
			if(Singleton<CoopManager>.I.CheckCoopQuestFailed())
				return;
			
			// 退場
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>救援スロットのキャラが死亡</summary>
	private void OnBuddyDead()
	{
		// A buddy is replaced only in single player with a valid in-game manager; otherwise only
		// the quest check at the end runs.
		if(Singleton<CoopManager>.I.IsSinglePlayer() && Singleton<InGameManager>.IsValid())
		{
			// The current leader is captured before any change, so the buddies keep following it.
			Player prevLeader = Singleton<InGameManager>.I.players[Singleton<InGameManager>.I.CurrentCharacterSlotNo];
			Character newLeader = null;
			List<Player> players = Singleton<InGameManager>.I.buddyMembers;
			if(players.Count > 0)
			{
				int index = 0;
				foreach(Player player in players)
				{
					if(!player.IsAlive())
						continue;
					
					if(index == 0)
					{
						newLeader = player;
						int slotNo = 0;
						if(Singleton<InGameManager>.IsValid())
						{
							foreach (var member in Singleton<InGameManager>.I.players)
							{
								if(member == newLeader)
									break;
								
								slotNo++;
							}
							Player chara = newLeader as Player;
							{
								FriendAIController ai = chara.gameObject.GetComponent<FriendAIController>();
								if (null == ai)
									ai = chara.gameObject.AddComponent<FriendAIController>();
								
								// The owner is assigned directly here, not through AttachOwner.
								ai.owner = newLeader;
								ai.SetupAIController(chara.EquipWeapon.type, 0);
								chara.controller = ai;
								chara.CoopMode = CoopModeType.STANDALONE;
								
								// Updating buddyPlayerSlotNo moves EvaluateSpDamage's buddy-icon
								// check to the new buddy.
								Singleton<CoopManager>.I.buddyPlayerSlotNo = slotNo;
								Singleton<CoopManager>.I.buddyPlayer = Singleton<InGameManager>.I.players[slotNo].unit;
								
								// The new buddy appears where the dead one stood, and the dead one
								// is deactivated.
								chara.transform.position = transform.position;
								Singleton<InGameManager>.I.PlayAppearAnimation(chara);
								Singleton<InGameManager>.I.InGameUI.PlayAppearBuddyChara(chara);
								gameObject.SetActive(false);
							}
						}
					}
					// This runs for every alive buddy, the newly chosen one included, and points
					// each friend AI at prevLeader.
					if(player.controller != null)
					{
						FriendAIController ai = player.controller as FriendAIController;
						if(ai != null)
						{
							ai.SetLeaderCharacter(prevLeader);
						}
					}
					index++;
				}
			}
		}
		
		// The quest check runs in every case; nothing follows the return.
		if(Singleton<CoopManager>.I.CheckCoopQuestFailed())
			return;
	}
	
	#region adhoc
	/// <summary>
	/// キャラの色の設定
	/// </summary>
	public override void SetMulColor(Color color)
	{
		// While stealthed, the stealth shader update replaces the color argument.
		if(IsStealth())
		{
			UpdateStealthShader();
		}
		else
		{
			base.SetMulColor(color);
		}
	}
	
	/// <summary>
	/// キャラのAdd色の設定
	/// </summary>
	public override void SetAddColor(Color color)
	{
		// The add color is also pushed to the weapon renderers, and each renderer is touched only
		// when its matching model exists.
		base.SetAddColor(color);
		if(EquipWeapon != null)
		{
			if(EquipWeapon.model != null)
				EquipWeapon.renderer.material.SetColor("_AddColor", color);
			
			if(EquipWeapon.model2 != null)
				EquipWeapon.renderer2.material.SetColor("_AddColor", color);
		}
	}
	
	/// <summary>プレイヤーの特定テイストのカメラアニメーションを再生</summary>
	public void PlayCameraAnime(string path)
	{
		// The prefab at path is loaded, instantiated under this character, and played by a
		// CameraAnimePlayer added to root3D on each call.
		GameObject obj = (GameObject)GameObject.Instantiate(Resources.Load(path));
		obj.transform.parent = myTransform;
		Singleton<CameraManager>.I.root3D.gameObject.AddComponent<CameraAnimePlayer>().Play(obj);
	}
	
	/// <summary>
	/// 軌跡表示・非表示
	/// </summary>
	/// <param name="is_visible">軌跡を表示する</param>
	private void OAWeaponTrail(bool is_visible)
	{
		if(EquipWeapon != null)
			EquipWeapon.SetTrailActive(is_visible);
	}
	
	/// <summary>足の位置取得</summary>
	public Transform GetFootTransform(bool is_right)
	{
		return is_right ? footR.transform : footL.transform;
	}
	
	/// <summary>足の位置取得</summary>
	public Vector3 GetFootPos(bool is_right)
	{
		return GetFootTransform(is_right).position;
	}
	
	/// <summary>
	/// 歩行移動速度
	/// </summary>
	public override float GetWalkSpeed()
	{
		// Walk and run speeds both scale with the same MoveSpeedCoefficient.
		return baseWalkSpeed * MoveSpeedCoefficient;
	}
	
	/// <summary>
	/// 走り移動速度
	/// </summary>
	public override float GetRunSpeed()
	{
		return baseRunSpeed * MoveSpeedCoefficient;
	}
	
	/// <summary>
	/// ターゲット上空から弾を落とす
	/// args[0] : Hit Info Index
	/// args[1] : 発射角度
	/// </summary>
	private void MeteorStrike(object[] args)
	{
		// Arguments are unboxed by exact type, so a boxed value of a different type throws
		// InvalidCastException.
		int index = (int)args[0];
		float footAngle = (float)args[1];
		// The default drop point is 2 units ahead of the character. A target's position replaces
		// it, and the point is then raised 5 units.
		Vector3 groundPos = myTransform.position + myTransform.rotation * (Vector3.forward * 2);
		if(TargetObject != null)
			groundPos = TargetObject.myTransform.position;
		groundPos += Vector3.up * 5f;
		// アクションスキルステートかどうか
		// EnemyとPlayerで継承クラス違うので、Enemyに対称的に書くかくらいの苦しみが付き物
		int skillId = -1;
		// skillId stays -1 unless the current state is an action state.
		if(StateContext != null && StateContext.CurrentState != null)
		{
			var actionState = StateContext.CurrentState as CharacterStateAction;
			if(actionState != null)
				skillId = actionState.SkillId;
		}
		
		int attackValue = GetAttackValue(currentAttack.hitDatas[index]);
		// The bullet id is fixed at 17 and the bullet points straight down.
		var bullet = Shoot(currentAttack.hitDatas[index], 17, footAngle, groundPos, Util.LookRotation(Vector3.down), attackValue, Hit, myTransform);
		if(bullet.attackCollision != null)
			bullet.attackCollision.skillId = skillId;	///Copy from CharacterStateAction
	}
	
	/// <summary>
	/// アクティブスキル弾発射処理
	/// args[0] : Hit Info Index
	/// args[1] : 発射角度
	/// args[2] : bulletId
	/// args[3] : ターゲットUP 落下開始位置
	/// args[4] : ターゲットUP 落下方向
	/// args[5] : ターゲットUP 落下到着時角度
	/// args[6] : 別のbulletIdを使う場合
	/// </summary>
	private void DropBullet(object[] args)
	{
		int index = (int)args[0];
		float footAngle = (float)args[1];
		int bulletId = (int)args[2];
		float startHeight = 5f;
		int type = 0;
		float forwardAngle = 0f;
		int usingBulletId = -1;
		// Arguments 3 to 6 are read only when there are at least 7 entries; otherwise the height
		// is 5, the type 0 and the extra angle 0.
		if(6 < args.Length)
		{
			startHeight = (float)args[3];
			type = (int)args[4];
			forwardAngle = (float)args[5];
			usingBulletId = (int)args[6];
		}
		
		Vector3 groundPos = myTransform.position + myTransform.rotation * (Vector3.forward * 2);
		if(TargetObject != null)
			groundPos = TargetObject.myTransform.position;
		groundPos += Vector3.up * startHeight;
		// アクションスキルステートかどうか
		// EnemyとPlayerで継承クラス違うので、Enemyに対称的に書くかくらいの苦しみが付き物
		int skillId = -1;
		if(StateContext != null && StateContext.CurrentState != null)
		{
			var actionState = StateContext.CurrentState as CharacterStateAction;
			if(actionState != null)
				skillId = actionState.SkillId;
		}
		
		int attackValue = GetAttackValue(currentAttack.hitDatas[index]);
		
		Quaternion quaternion = Util.LookRotation(Vector3.down);
		// Types 1 and 2 add this character's yaw or its opposite. Types 3 and 4 do the same with
		// the target's yaw, but only when a target exists. Any other type keeps the bullet
		// pointing straight down.
		switch(type){
			case 1:
				quaternion.eulerAngles = quaternion.eulerAngles + Vector3.up * myTransform.localEulerAngles.y;
				break;
			case 2:
				quaternion.eulerAngles = quaternion.eulerAngles + Vector3.up * (myTransform.localEulerAngles.y+180);
				break;
			case 3:
				if(TargetObject != null)
				{
					quaternion.eulerAngles = quaternion.eulerAngles + Vector3.up * TargetObject.myTransform.localEulerAngles.y;
				}
				break;
			case 4:
				if (TargetObject != null)
				{
					quaternion.eulerAngles = quaternion.eulerAngles + Vector3.up * (TargetObject.myTransform.localEulerAngles.y + 180);
				}
				break;
		}
		
		// forwardAngle is added in every case, after the type-based yaw.
		quaternion.eulerAngles += Vector3.up*forwardAngle;
		var bullet = Shoot(currentAttack.hitDatas[index], bulletId, footAngle, groundPos, quaternion, attackValue, Hit, myTransform);
		if(bullet.attackCollision != null)
			bullet.attackCollision.skillId = skillId;	///Copy from CharacterStateAction
		// Overwriting bulletId after the shot lets later lookups such as ChangeBulletBurstIds find
		// this bullet by usingBulletId.
		if(0 <= usingBulletId)
			bullet.bulletId = usingBulletId;
	}
	
	/// <summary>
	/// 弾の爆発ポイントを変更
	/// </summary>
	private void ChangeBulletBurstIds(object[] args)
	{
		// Does nothing when there is no bullet list.
		if(null == bullets)
			return;
		
		int bulletId = (int)args[0];
		string burstIds = (string)args[1];
		bool isBurst = (bool)args[2];
		// A negative bulletId is a no-op.
		if(bulletId < 0)
			return;
		
		BulletController targetBullet = null;
		// Only the first bullet with a matching id is changed.
		foreach(GameObject bullet in bullets)
		{
			BulletController bulletCtrl = bullet.GetComponent<BulletController>();
			if(bulletCtrl == null)
				continue;
			if(bulletCtrl.bulletId != bulletId)
				continue;
			
			targetBullet = bulletCtrl;
			break;
		}
		// A bullet that has already burst is left unchanged.
		if(targetBullet == null || targetBullet.IsBursted)
		{
			return;
		}
		
		List<int> burstIndexs = new List<int>();
		if(string.IsNullOrEmpty(burstIds) == false)
		{
			// Example: "1,x,3" gives [1, 3], and entries that don't parse are dropped.
			string[] tmp_indexs = burstIds.Split(',');
			foreach(string index in tmp_indexs)
			{
				int tmp_index;
				if(int.TryParse(index, out tmp_index))
					burstIndexs.Add(tmp_index);
			}
		}
		// An empty list is stored as null.
		targetBullet.burstIndexs = burstIndexs.Count <= 0 ? null : burstIndexs;
		if(isBurst)
			targetBullet.Burst();
	}
	
	private void ChangeBulletBurstIdsForCharge(object[] args)
	{
		var state = StateContext.CurrentState as PlayerStateAction;
		if(state == null)
			return;
		
		int index = 0;
		int bulletId = (int)args[index++];
		string burstIds = (string)args[index++];
		bool isBurst = (bool)args[index++];
		int chargeMode = (int)args[index++];
		// Example: args [id, "1,2", true, 2, "3"] use "3" when ActionChargeMode is 2 or higher and
		// keep "1,2" below that.
		if(chargeMode <= state.ActionChargeMode)
			burstIds = (string)args[index++];
		ChangeBulletBurstIds(new object[] { bulletId, burstIds, isBurst });
	}
	
	/// <summary>
	/// 滞空弾発射処理
	/// args[n]:ほかは同じっちゃ同じ。[6]が0.0fなら補正なし
	/// </summary>
	private void ShootHoveringBullet(object[] args)
	{
		BulletController bullet = Shoot(args);
		// If the bullet isn't a hovering bullet, argument 6 is ignored.
		HoveringBulletController hoveringBullet = bullet as HoveringBulletController;
		if(hoveringBullet == null)
			return;
		
		hoveringBullet.defaultDistance = (float)args[6];
	}
	
	/// <summary>
	/// [7]のチャージ段階以上で発射する
	/// </summary>
	public void ShootDependOnCharge(object[] args)
	{
		var state = StateContext.CurrentState as PlayerStateAction;
		if(state == null)
			return;
		
		// args[7] counts from 1. Example: 2 needs ActionChargeMode of 1 or more, and 1 fires at
		// any mode from 0.
		int useChargeMode = (int)args[7] - 1;
		if(useChargeMode <= state.ActionChargeMode)
			Shoot(args);
	}
	#endregion
	
	/// <summary>
	/// スキル使用前のSP割合に応じて、攻撃を範囲内のキャラクターだけに発射する
	/// (リアルタイム)
	/// </summary>
	public void AttackInsideAreaDependOnSP(object[] args)
	{
		var state = StateContext.CurrentState as PlayerStateAction;
		if(state == null)
			return;
		
		int index = (int)args[0];
		bool isUnder = (bool)args[1];
		// The percentage is computed with integer division. Example: SpBeforeSkill 45 and MaxSp
		// 150 give 30, and 149 of 150 gives 99.
		int checkSp = (int)args[2];
		
		// スキル使用前SPの割合（%）
		int beforeSkillSp = state.SpBeforeSkill * 100 / (int)MaxSp;
		// isUnder fires the attack when the stored percentage is at or below checkSp; otherwise it
		// fires when it is at or above. Both bounds include checkSp itself.
		if(isUnder)
		{
			if(beforeSkillSp <= checkSp)
			{
				// Both branches pass false as the second argument.
				AttackInsideArea_Impl(index, false);
			}
		}
		else
		{
			if(beforeSkillSp >= checkSp)
			{
				AttackInsideArea_Impl(index, false);
			}
		}
	}
	
	/// <summary>指定攻撃の攻撃判定を返す</summary>
	/// <param name="skillId">スキルID</param>
	public virtual int GetNormalAttackSkillIndex(int skillId)
	{
		// Returns the last two digits of the id, so 1215 gives 15.
		return skillId % 100;
	}
	
	/// <summary>指定攻撃の攻撃判定を返す</summary>
	/// <param name="skillId">スキルID</param>
	public virtual int GetSpecialAttackSkillIndex(int skillId)
	{
		// Returns the last digit of the id, so 1215 gives 5.
		return skillId % 10;
	}
}
