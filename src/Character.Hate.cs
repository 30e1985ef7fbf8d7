/*
 * Handles a character's hate bookkeeping, color and stealth-shader effects, timing colliders,
 * status-color stacking and status-ailment dispatch. UpdateHate runs per frame to drop dead
 * targets and decay each entry's Volatilization, while AddHate and AddHateToHateMap grow entries,
 * spreading a party player's hate over the whole party. Stealth shaders are swapped in by
 * SetupStealthShader, which records each material's original shader in materialShaderMap, and
 * swapped back by ResetStealthShader, which empties the map. SetupStatusImplFromAilments picks one
 * ailment from attack or weapon data and applies it unless the defence blocks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
	@addtogroup character
	@{
 */
public partial class Character : StageObject
{
    /// <summary>
    /// 色を変える
    /// </summary>
	public virtual void SetAddColor(Color color)
    {
        // Runs only in play mode; each renderer in toonRenderers has its own material's _AddColor
        // set, so the tint stays on this character.
        if (!Application.isPlaying) return;
		foreach(Renderer renderer in toonRenderers) {
			renderer.material.SetColor("_AddColor", color);
		}
	}

	/// <summary>
	/// Passes only if the skill id is a key in ActionSkillTable.Datas and the entry stored under it
	/// is not null.
	/// </summary>
	protected bool IsValidSkill(int skillId)
	{
		if (ActionSkillTable.Datas.ContainsKey(skillId) == false)
		{
			return false;
		}

		ActionSkillTable.Data actionSkillData = ActionSkillTable.Datas[skillId];
		if (actionSkillData == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Walks HateMap once per frame, dropping entries whose target is gone or dead and lowering
	/// each live entry's Volatilization by the 3D delta time; Accumulation is not touched here.
	/// </summary>
	public void UpdateHate()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		deleteList.Clear();

		// HateMap.Count is read on every pass, so it stays correct while entries are removed.
		for (int i = 0; i < this.HateMap.Count; ++i)
		{
			Character.HateWrapper val = this.HateMap[i];

			if (val.Key == null || val.Key.IsDead())  // チリになったやつのヘイトなんかいらん
			{
				this.HateMap.RemoveAt(i);
				// Moves the index back one after RemoveAt so the entry that slid into slot i is
				// still checked.
				--i;
				continue;
			}

			// Entries whose target object is inactive are kept but don't decay, so their hate
			// waits until the object comes back.
			if (val.Key.gameObject.activeInHierarchy == false)
				continue; // 非アクティブなゲームオブジェクトのヘイトを減らさないのは従来どおり

			// Decay stops at zero: with Volatilization 0.01 and a delta of 0.016 the value would
			// reach -0.006, so it is clamped to 0.
			if (val.Value.Volatilization > 0.0f)
			{
				val.Value.Volatilization -= deltaTime;
				
				if (val.Value.Volatilization < 0.0f)
				{
					val.Value.Volatilization = 0.0f;
				}
			}
		}
	}

	/// <summary>
	/// Hate from a player who belongs to the party and stands in an Enemy relationship to this
	/// character is split out to every living party member, each getting the full amounts; any
	/// other source adds hate only to itself.
	/// </summary>
	public void AddHate(StageObject chara, float volatilization, float accumulation)
	{
		// InGameManager以外にこの値は用いないので、初期化前でもないかぎりキャンセル
		if (Singleton<InGameManager>.IsValid() == false)
		{
			return;
		}

		// PartyMemberだったらPartyMemberのヘイトリストへ加算
		Player resolvedPlayer = chara as Player;

		// IsPartyChara returns true for every slot in 2P co-op, so there any Player that passes
		// the relationship check takes the party branch.
		bool isPartyMemberPlayer = resolvedPlayer != null && this.IsPartyChara(resolvedPlayer.PlayerSlotNo);

        bool isMatchedRer = isPartyMemberPlayer && this.IsMatchedRerationShip(chara, Relationship.Type.Enemy);

		if (isPartyMemberPlayer && isMatchedRer)
		{
			// 2Pの場合には、このキャラクターが1Pパーティ所属になっているか、
			// 2Pキャラクタ相手になっているかどうかで対象が変更になる
			if (Singleton<CoopManager>.I.IsCoop2p)
			{
				// The side that gets hate depends on whose character dealt it: partyMembers if
				// CoopManager counts the slot as its own, buddyMembers if not.
				List<Player> candidates = Singleton<CoopManager>.I.IsMyChara(resolvedPlayer.PlayerSlotNo) 
					? Singleton<InGameManager>.I.partyMembers
					: Singleton<InGameManager>.I.buddyMembers;
				
				foreach (var player in candidates)
				{
					// パーティメンバー全員に加算
					if (player != null && player.IsAlive())
					{
						AddHateToHateMap(player, volatilization, accumulation);
					}
				}
			}
			else
			{
				// Outside 2P co-op, slots 0 to 3 of InGameManager.players are the party, which
				// matches the range IsPartyChara accepts.
				for (int i = 0; i < 4; ++i)
				{
				// パーティメンバー全員に加算
					Player player = Singleton<InGameManager>.I.players[i];
					if (player != null && player.IsAlive())
					{
						AddHateToHateMap(player, volatilization, accumulation);
					}
				}
			}
		}
		else
		{
			// Covers non-players, players outside the party and party players whose relationship
			// to this character is not Enemy.
			AddHateToHateMap(chara, volatilization, accumulation);
		}
	}

	/// <summary>
	/// Adds to the entry for chara, creating one if needed; hate aimed at this character itself or
	/// at a character with the Stealth status is dropped with no entry made.
	/// </summary>
	protected void AddHateToHateMap(StageObject chara, float volatilization, float accumulation)
	{
		if (chara == this) // 最近Playerを標的にしているので、ストーキングしないように
		{
			return;
		}

		Character resolvedChara = chara as Character;

		if (resolvedChara != null && resolvedChara.GetStatus(Refer.Status.Stealth) != null)
		{
			return; // ステルス状態のキャラクターはターゲットしない
		}

		// Entries are matched by reference on Key, so the same target never has two entries.
		var findWhere = new System.Predicate<HateWrapper>((HateWrapper h) => { return h.Key == chara; });

		Character.HateWrapper found = HateMap.Find(findWhere);

		// A new Hate starts from its default values and then takes the given amounts, so it ends
		// up as default plus volatilization and accumulation.
		if (found == null)
		{
			var newHate = new Hate();
			newHate.Volatilization += volatilization;
			newHate.Accumulation += accumulation;

			HateMap.Add(new Character.HateWrapper(chara, newHate));
		}
		else
		{
			found.Value.Volatilization += volatilization;
			found.Value.Accumulation += accumulation;
		}
	}

	/// <summary>
	/// Slots 0 to 3 are party slots; -1 or 4 gives false unless 2P co-op is on, in which case every
	/// slot counts.
	/// </summary>
	public bool IsPartyChara(int playerSlotNo)
	{
		// 2PならPartyCharaとして扱う
		if (Singleton<CoopManager>.I.IsCoop2p)
		{
			return true;
		}

		return 0 <= playerSlotNo && playerSlotNo < 4;
	}

	// アタッカーのUpを混ぜ込むヤツ <TailAttack>
	public override HealData CreateHealData(
			AttackTable.HitData hit, // 命令データ
			float upRate,           // 回復量増幅レート
			bool isDrawFont        // ダメージ値を表示(font?)
		)
	{
		var attacker = this;
		
		// The caller's upRate is added to this character's own heal up rate, e.g. 0.2 + 0.1 gives
		// 0.3, and the flat heal up value is passed through unchanged.
		float resolvedUpRate = attacker.GetHealUpRate() + upRate;
		int resolvedUpValue = attacker.GetHealUpValue();
		
		return new HealData(this.AttackValue, hit, 0, isDrawFont, resolvedUpRate, resolvedUpValue);
	}

	public override SpHealData CreateSpHealData(
			AttackTable.HitData hit, // 命令データ
			float upRate,           // 回復量増幅レート
			bool isDrawFont,        // ダメージ値を表示(font?)
			StageObject attacker
		)
	{
		return new SpHealData(this.AttackValue, hit, upRate, isDrawFont, attacker);
	}

	public override SpDamageData CreateSpDamageData(
			AttackTable.HitData hit,           // 命令データ
			float upRate,                     // 回復量増幅レート
			bool isDrawFont,                  // ダメージ値を表示(font?)
			Vector3 attackerPosition         // 回復を撃った人の座標
		)
	{
		return new SpDamageData(this.AttackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	public virtual void SetHitMode(bool bHit)
	{
	}

	public virtual bool IsHitMode()
	{
		return true;
	}

	public virtual bool IsEnemy()
	{
		if (stageEnemyData != null)
			return true;
		return false;
	}

	public virtual bool IsDisplayMinimap()
	{
		return true;
	}

	/**
	 敵キャラクターのHPバーを見た時に判定を使い回します。
	 */
	public void SetJustTouchTime(bool isEnable)
	{
		// Builds the collider the first time it is enabled and reuses it afterwards; disabling
		// only deactivates it.
		if (isEnable)
		{
			if( m_JustDodgeCollider == null )
			{
				// With neither InGameManager nor PvpManager alive there is nothing to parent the
				// collider to, so none is built and it stays null.
				if (Singleton<InGameManager>.IsValid() == false && Singleton<PvpManager>.IsValid() == false)
				{
					return;
				}

				Object prefab = Resources.Load("Character/Prefabs/JustDodgeCollider");
				GameObject obj = Instantiate(prefab) as GameObject;
				m_JustDodgeCollider = obj.GetComponent<JustDodgeCollider>();
				m_JustDodgeCollider.onTriggerEnter = OnEnterJustDodge;

				//当たり判定が急に大きくなったので大きさを調整
				if (Singleton<InGameManager>.IsValid()) {	
					// Under InGameManager the scale is reset to one before the size-up rate below
					// is applied; under PvpManager the prefab's scale is kept.
					m_JustDodgeCollider.transform.parent	= Singleton<InGameManager>.I.transform;
					m_JustDodgeCollider.transform.localScale = Vector3.one;
				}
				else if (Singleton<PvpManager>.IsValid())
				{
					m_JustDodgeCollider.transform.parent	= Singleton<PvpManager>.I.transform;
				}

				// Only x and z grow, by the rate: a rate of 0.5 on scale 1 gives x and z of 1.5
				// and leaves y at 1.
				if( JustDodgeColliderSizeUpRate > 0 )
				{
					Vector3 vScale = m_JustDodgeCollider.transform.localScale;
					vScale.x = vScale.x + vScale.x * JustDodgeColliderSizeUpRate;
					vScale.z = vScale.z + vScale.z * JustDodgeColliderSizeUpRate;
					m_JustDodgeCollider.transform.localScale = vScale;
				}
			}

			// The collider is placed at this character's position once on enable and is not
			// parented to the character, so it stays put afterwards.
			if(m_JustDodgeCollider != null)
			{
				m_JustDodgeCollider.gameObject.SetActive(true);
				m_JustDodgeCollider.transform.position = transform.position;
			}
		}
		else
		{
			if( m_JustDodgeCollider != null )
			{
				m_JustDodgeCollider.gameObject.SetActive(false);
			}
		}
	}

	public void SetupAttackUpFlash(float time)
	{
		// Stops a running HitFlash tween so it can't overwrite the color while the attack-up flash
		// plays.
		iTween.StopByName(gameObject, "HitFlash");

		SetAddColor(attackUpFlashColor);
		// iTween calls OnUpdateAttackUpColor by name with a value going from 1 down to 0 over time
		// seconds.
		iTween.ValueTo(gameObject, iTween.Hash(
			"name",		"AttackUpFlash",
			"from",		1.0f,
			"to",		0.0f, 
			"time",		time,
			"easetype",	iTween.EaseType.easeInQuad,
			"onupdate",	"OnUpdateAttackUpColor"
			));
	}

	private void OnUpdateAttackUpColor(float value)
	{
		// As the value goes from 1 to 0 the added color moves from attackFlashColor to black.
		SetAddColor(Color.Lerp(Color.black, attackFlashColor, value));
	}

	public virtual bool IsShowNameBossAppear()
	{
		return true;
	}

	//--------------------------------------------------------------
	/// Stealth
	public override bool IsStealth()
	{
		// Having the Stealth status counts as stealthed even when the base class says otherwise.
		if (null != GetStatus(Refer.Status.Stealth))
		{
			return true;
		}
		return base.IsStealth();
	}

	public override void SetupStealthShader()
	{
		SetStealthColor();

		// The effects are detached before the renderer search and reattached after it, so their
		// renderers are not found and don't turn the stealth color.
		var effectList = GetComponentsInChildren<EffectController>();

		// エフェクトが1色にならないように一時的に外す
		Transform[] effectTransform = new Transform[effectList.Length];
		for (int i = 0; i < effectList.Length; ++i)
		{
			effectTransform[i] = effectList[i].myTransform.parent;
			effectList[i].myTransform.parent = null;
		}

		foreach (var meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			if ( Singleton<GraphicsManager>.I.IsShadowMaterial(meshRenderer.material) )
				continue;

			foreach (var material in meshRenderer.materials)
			{
				// The original shader is stored only the first time a material is seen, so a
				// second call doesn't record the stealth shader as the original.
				if (materialShaderMap.ContainsKey(material) == false)
				{
					materialShaderMap[material] = material.shader;
				}

				SetStealthShader(material);
			}

			IsActiveStealthShader = true;
		}

		// Skinned meshes change only their main material, while the MeshRenderer loop above
		// changes every material on the renderer.
		foreach (var skinnedMeshRenderer in GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			if ( Singleton<GraphicsManager>.I.IsShadowMaterial(skinnedMeshRenderer.material) )
				continue;

			if (materialShaderMap.ContainsKey(skinnedMeshRenderer.material) == false)
			{
				materialShaderMap[skinnedMeshRenderer.material] = skinnedMeshRenderer.material.shader;
			}

			SetStealthShader(skinnedMeshRenderer.material);
		}

		// Puts every effect back under the parent it had before, using the same index order in
		// which the parents were saved.
		for (int i = 0; i < effectList.Length; ++i)
		{
			effectList[i].myTransform.parent = effectTransform[i];
		}
	}

	private void SetStealthShader(Material material)
	{
		// Materials with noOutLine in their name get a separate shader found by name and only the
		// main color; all others get the CharacterManager stealth shader and an outline alpha of
		// StealthOutlineAlpha.
		if (material.name.Contains("noOutLine"))
		{
			Shader shader = Shader.Find("Custom/Character/StealthWithoutOutLine");
			material.shader = shader;
			material.SetColor("_Color", StealthMainColor);
		}
		else
		{
			material.shader = Singleton<CharacterManager>.I.stealthShader;
			material.SetColor("_Color", StealthMainColor);
			Color outColor = material.GetColor("_OutlineColor");
			outColor.a = StealthOutlineAlpha;
			material.SetColor("_OutlineColor", outColor);
		}
	}

	/// <summary>
	/// Rebuilds the stealth color from the current StatusColor and applies it again to every
	/// material recorded by SetupStealthShader.
	/// </summary>
	protected void UpdateStealthShader()
	{
		SetStealthColor();
		foreach (var material in materialShaderMap.Keys)
		{
			SetStealthShader(material);
		}
	}

	private void SetStealthColor()
	{
		// Takes the RGB of StatusColor and uses StealthMainColorAlpha as its alpha.
		var color = StatusColor;
		color.a = StealthMainColorAlpha;
		StealthMainColor = color;
	}

	public void ResetStealthShader()
	{
		// Puts each recorded material's shader back and sets its _Color to white.
		foreach (var material in materialShaderMap.Keys)
		{
			material.SetColor("_Color", Color.white);
			var shader = materialShaderMap[material];
			material.shader = shader;
			IsActiveStealthShader = false;
		}
		// Emptying the map lets the next SetupStealthShader record original shaders from scratch.
		materialShaderMap.Clear();
	}

	/**
	 猪馬専用
	 */
	public virtual void ShowExplamationMark()
	{
		if (Singleton<InGameManager>.IsValid() == false)
		{
			return;
		}

		if (null != statusTransform)
		{
			Singleton<InGameManager>.I.InGameUI.RequestExplamationMark(statusTransform);
		}
	}

	public virtual bool IsRunning()
	{
		if(MoveState == MoveStateType.Run)
		{
			return true;
		}
		return false;
	}
	/**
	     ローリングアクション中かどうか
	 */
	public virtual bool IsRolling()
	{
		// Counts only while the current state is a CharacterStateAction whose IsRolling is set;
		// any other state gives false.
		var resolvedState = this.StateContext.CurrentState as CharacterStateAction;

		if (resolvedState != null && resolvedState.IsRolling)
		{
			return true;
		}

		return false;
	}
	
	public virtual bool IsTelepo()
	{
		// True only when the equipped weapon is a Rod and IsRolling holds.
		return EquipWeapon.type == Refer.WeaponType.Rod && IsRolling();
	}

	/**
	      皐月の捕食アクション中かどうか
	 */
	public virtual bool IsPredation()
	{
		// Compares the current state's id, cast to StateID, with StateID.Predation.
		StateID nowStateId = (StateID)this.StateContext.CurrentState.GetID();
		if(nowStateId == StateID.Predation)
		{
			return true;
		}
		return false;
	}
	/**
	     PCIDが飛翔中
	*/
	public virtual bool IsFlying()
	{
		return false;
	}

	public virtual bool IsUseDirectRotatePathfinding()
	{
		return true;
	}

	// centerで使う、radiusは弾の当たり判定ですよ
	public bool IsInsideRadius(StageObject obj, float radius, float degree = 360f)
	{
		// Uses no offset, so the check is made from this character's own position.
		return IsInsideRadius(obj, Vector3.zero, radius, degree);
	}

	protected bool IsInsideRadius(StageObject obj, Vector3 offset, float radius, float degree = 360f)
	{
		// Both positions are flattened to the ground plane, so height difference is ignored.
		var targetPosition = obj.GetWeakPointTransform(null).position;
		var myPosition = this.transform.position + offset;

		var toTarget = (targetPosition - myPosition);
		toTarget.y = 0;

		// Reach is the given radius plus the target's weak point radius: 1 and 0.5 give 1.5, so
		// the squared distance must be below 2.25.
		float radiusSum = radius + obj.GetWeakPointRadius();

		if (toTarget.sqrMagnitude < radiusSum * radiusSum)
		{
			float dot = Vector3.Dot(this.myTransform.forward, toTarget.normalized);
			// The cone is degree wide around forward: for 90 the limit is cos 45° ≈ 0.707; for the
			// default 360 it is cos 180° = -1, so every direction passes except straight behind.
			return dot > Mathf.Cos(Mathf.Deg2Rad * degree * 0.5f);
		}

		return false;
	}

	public void IsValidDamageHit(AttackCollision ac)
	{
		// Only runs for characters whose controller is a PvpAIController; in any other case it
		// returns without acting.
		if (controller == null || ac == null)
		{
			return;
		}

		PvpAIController controller2d = this.controller as PvpAIController;
		if (controller2d == null)
		{
			return;
		}

		// The hit must be a valid, damaging attack; heal, buff, status recovery, SP heal and rule
		// effects, and states that can't take damage, are filtered out here.
		if (IsValidAttackCollision(ac) && !IsHealAttackCollision(ac.hit.effect)
			&& !IsReinforcementAttackCollision(ac.hit.effect, ac.hit.value)
			&& !IsStatusRecoveryAttackCollision(ac.hit.effect)
			&& !IsSpHealAttackCollision(ac.hit.effect)
			&& !IsRuleAttackCollision(ac.hit.effect)
			&& IsDamageableState(gameObject, ac))
		{
			bool resolvedTouchJustDodge = false;
			if (ac.hit != null && ac.hit.effect == (int)Refer.TargetEffect.TouchJustDodgeAtkUp)
			{
				resolvedTouchJustDodge = true;
			}
			// While IsNoDamage is set, only a TouchJustDodgeAtkUp hit gets through.
			if (this.IsNoDamage && !resolvedTouchJustDodge) return; // 無敵状態(ジャストアクション与ダメ増加は適用)

			if (IsDamageHit(ac) && !IsSpDamageAttackCollision(ac) && !IsSpPoisonAttackCollision(ac))
			{
				DamageData pvpDamageData = CreateDamageData(this.gameObject, ac, false);	// ここのダメージ計算はフォーカス側を使ってた
				// The damage is scaled by one plus the pre-status amp and cut to an int: 100 with
				// an amp of 0.2 gives 120.
				pvpDamageData.DamageValue = (int)(pvpDamageData.DamageValue * (1 + GetPreStatusDamageAmp(pvpDamageData)));
				controller2d.OnTiming(pvpDamageData);

				// After the controller is told of the timing, the just-dodge handler fires at end
				// of frame if its collider exists.
				StartCoroutine(TriggerJustTiming(ac));
			}
		}
	}

	protected IEnumerator TriggerJustTiming(AttackCollision ac)
	{
		// Waits until the end of the current frame before calling OnEnterJustDodge.
		yield return new WaitForEndOfFrame();

		if (m_JustDodgeCollider != null)
		{
			OnEnterJustDodge(ac);
		}
	}

	/// <summary>
	/// Works like SetJustTouchTime, but its collider is parented to this character and set as its
	/// owner, so it follows the character.
	/// </summary>
	public void SetTimingCollider(bool isEnable)
	{
		if (isEnable)
		{
			if (m_TimingCollider == null)
			{
				if (Singleton<InGameManager>.IsValid() == false && Singleton<PvpManager>.IsValid() == false)
				{
					return;
				}
				Object prefab = Resources.Load("Character/Prefabs/JustTimingCollider");
				GameObject obj = Instantiate(prefab) as GameObject;
				m_TimingCollider = obj.GetComponent<JustTimingCollider>();
				m_TimingCollider.owner = this;
				m_TimingCollider.transform.parent = transform;
				m_TimingCollider.transform.localScale = Vector3.one;
			}

			if (m_TimingCollider != null)
			{
				m_TimingCollider.gameObject.SetActive(true);
				m_TimingCollider.transform.position = transform.position;
			}
		}
		else
		{
			if (m_TimingCollider != null)
			{
				m_TimingCollider.gameObject.SetActive(false);
			}
		}
	}

	public virtual void OnHitFookShot()
	{

	}

	public void CanTouchAndLookTarget(bool isCanTouchAndLookTarget)
	{
		SetLookTargetForAction(isCanTouchAndLookTarget);
		IsCanTouchAndLookTarget = isCanTouchAndLookTarget;
	}

	public void BlockOverrideSpeed(bool isBlock)
	{
		IsBlockOverrideSpeed = isBlock;
	}

	public virtual void PickUpCarryableObject( CarryableObjectBase co )
	{
	}

	public virtual void LoseCarryableObject( int carryableObjectId, bool foceIdleMotion, bool foceDamage )
	{
	}

	public virtual bool isCarrying()
	{
		return false;
	}
	
	public virtual void setCarryingLoseFoceIdele( bool foceIdle )
	{
	}
	
	public virtual void setCarryingLoseFoceDamage( bool foceDamage )
	{
	}
	
	public virtual bool IsValidCarrying()
	{
		return false;
	}

	public virtual void RemoveCarrying()
	{
	}

	public virtual void RemoveCarryingImpl( Vector3 carryableObjectTransformPos )
	{
	}

	/// <summary>
	/// Holds the color that the status color stack currently shows; SetStealthColor builds the
	/// stealth color from it.
	/// </summary>
	public Color StatusColor { get { return _statusColor; } set { _statusColor = value; } }
	
	//. ステータスカラーを追加
	public void SetStatusColor( MonoBehaviour owner, Color color )
	{
		// Entries are keyed by the owner's instance id, one entry per owner.
		statusColorStack.Add( owner.GetInstanceID(), color );
		UpdateStatusColor();
	}
	
	//. ステータスカラーを削除
	public void RemoveStatusColor( MonoBehaviour owner )
	{
		statusColorStack.Remove( owner.GetInstanceID() );
		UpdateStatusColor();
	}
	
	//. 現行のステータスカラーを更新
	protected void UpdateStatusColor()
	{
		// With no entries StatusColor keeps whatever value it had last.
		if ( statusColorStack == null ) return;

		int count = statusColorStack.Count;
		if ( count <= 0 ) return;

		// The entry at the last position, count-1, becomes the current color.
		Color color = (Color)statusColorStack[ count-1 ];
		StatusColor = color;
	}

	public CharacterStatus GetStatus(Refer.Status statusId)
	{
		// Indexed directly by the enum value; a slot with no status gives null.
		return statusList[(int)statusId];
	}

	public void ForEachStatus(System.Action<CharacterStatus> visit)
	{
		// Visits the slots from 0 up to Refer.Status.Num and skips null ones; a null statusList
		// means nothing is visited.
		int statusCount = (int)Refer.Status.Num;
		if (statusList != null)
		{
			for (int i = 0; i < statusCount; ++i)
			{
				CharacterStatus characterStatus = statusList[i];
				if (characterStatus != null)
				{
					visit.Invoke(characterStatus);
				}
			}
		}
	}

	public bool HaveBadStatus()
	{
		// Stops at the first status whose IsBad is true.
		int statusCount = (int)Refer.Status.Num;

		// ちいさいループで許してください
		for (int i = 0; i < statusCount; ++i)
		{
			CharacterStatus status = GetStatus((Refer.Status)i);
			bool resolvedBad = status != null && status.IsBad();

			if (resolvedBad)
			{
				return true;
			}
		}

		return false;
	}

	public CharacterStatus[] GetStatusList()
	{
		return statusList;
	}

	/// <summary>
	/// Returns the applied status, or null if none applies or the defence blocks it; each ailment
	/// is blocked when IsPreventStatusAilments is set or its block flag equals IGNORE.
	/// </summary>
	protected CharacterStatus SetupStatusImplFromAilments(
		StageObject attacker, int attackId, int hitId,
		bool isFaint, bool isFromHit
	)
	{
		AttackTable.HitData hit = null;
		Refer.AbnormalState abnormalState = Refer.AbnormalState.None;
		int val1 = 0;
		int val2 = 0;

		// スタン処理の場合 はじめに出して、ダウン(気絶)
		if (isFaint)
		{
			// A faint goes straight to Stun with hit still null, before any attack or weapon data
			// is read.
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.faint != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return Stun(hit);
			}
			else
			{
				return null;
			}
		}

		// From a hit, the ailment and hit data come from the attack table and val1 and val2 stay
		// 0.
		if (isFromHit == true && AttackTable.Datas.ContainsKey(attackId))
		{
			hit = AttackTable.Datas[attackId].hitDatas[hitId];
			abnormalState = (Refer.AbnormalState)hit.stat;
		}
		else if (!isFromHit)
		{	// isFromHit == false
			// Not from a hit, the ailment and its two values come from the attacker's weapon; a
			// non-Character attacker or no weapon leaves None, which ends as null.
			Character attackerChara = attacker as Character;

			if(attackerChara != null && attackerChara.EquipWeapon != null)
			{
				WeaponModel.Param weaponParam = attackerChara.EquipWeapon.param;
				val1 = weaponParam.statVal1;
				val2 = weaponParam.statVal2;
				abnormalState = (Refer.AbnormalState)weaponParam.stat;
			}
		}
		else
		{
			// Reached when the hit's attack id is not in AttackTable, so no ailment is applied.
			return null;
		}
		
		// 異常には個別に処理する。統合しない。
		switch(abnormalState)
		{
		// Darkness takes only the hit data, not the weapon values.
		case Refer.AbnormalState.Dark:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.dark != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return SetupDarkness(hit);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Flame:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.flame != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return SetupBurning(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Freeze:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.freeze != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return Freeze(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
			// DevilFreeze is gated by the same freeze block flag as Freeze.
			case Refer.AbnormalState.DevilFreeze:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.freeze != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return DevilFreeze(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Poison:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.poison != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return Poison(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		// SpPoison takes only val1.
		case Refer.AbnormalState.SpPoison:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.spPoison != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return SpPoison(hit, isFromHit, val1);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Shock:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.shock != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return Shock(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Slow:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.slow != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
			    return SpeedDown(hit, isFromHit, val1, val2 );
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Sleep:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.sleep != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return Sleep(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.Confusion:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.confusion != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return Confusion(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		case Refer.AbnormalState.ChocolateCovered:
			if(! defence.IsPreventStatusAilments && defence.StatusAilmentsBlock.chocolateCovered != (int)Refer.DefenceBlockAilmentsFlag.IGNORE)
			{
				return ChocolateCovered(hit, isFromHit, val1, val2);
			}
			else
			{
				return null;
			}
		// None and any ailment without a case give null.
		default:
			break;
		}

		return null;
	}
}
