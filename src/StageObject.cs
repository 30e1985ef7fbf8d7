/*
 * Serves as the shared base MonoBehaviour for objects placed on a stage. It keeps HP, max HP and
 * team id in baseData.questData, drives an IStateContext each frame, and turns incoming damage,
 * heals and deaths into HP changes, UI fonts and dropped items. Damage flows from Damage, or from
 * a DAMAGE packet in HandleCoopEvent, through EvaluateDamageData and DecreaseHpAndShowHpBar into
 * UpdateDie, which calls Death and so DropItems over the list SetupItems filled. coopMode decides
 * which side evaluates damage and fall deaths (ORIGINAL and STANDALONE) and where coop packets go.
 * Projectiles come from three chained Shoot overloads that resolve a start point, then a
 * direction, then the object and its components. Awake must run first, because it caches
 * myTransform and Height, which most position queries read.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

/// <summary>
/// キャラクターやギミックが継承するステージに設置されているゲームオブジェクトクラス
/// </summary>
[ExecuteInEditMode]
public class StageObject : MonoBehaviour {
	/// <summary>
	/// The state ids the state contexts sync by: a character's states report Character.StateID
	/// (DAMAGE, ATTACK), the carried and kicked objects their own.
	/// </summary>
	public enum State
	{
		/// <summary>
		/// DAMAGE and ATTACK take their numbers from Character.StateID, so a state id compares
		/// equal across both enums after a cast. LIFTING is 0x100 and the members after it count up
		/// from there: KICK is 0x101, CALL_ARROW_IN 0x102 and CALL_ARROW_OUT 0x103.
		/// </summary>
		DAMAGE = (int)Character.StateID.Damage,
		ATTACK = (int)Character.StateID.Action,
		LIFTING = 0x100,
		KICK,
		CALL_ARROW_IN,
		CALL_ARROW_OUT,
	}

	#region フィールド
	#region シリアライズフィールド
	/// <summary>
	/// Update, GetCurrentSkillId and OnDrawGizmos each check this for null and do nothing while it
	/// is unset, so an object whose subclass never assigns a context skips its per-frame state and
	/// death logic.
	/// </summary>
	[SerializeField]
	private IStateContext stateContext; // StateContext は継承先の初期化で取得

	/// <summary>
	/// Starts false and is read only through the virtual IsTargetable, so a subclass override of
	/// that property takes precedence over this stored value.
	/// </summary>
	[SerializeField]
	bool isTargetable = false;

	/// <summary>
	/// 受信クラス
	/// </summary>
	private PacketReceiver packetReceiver;

	/// <summary>
	/// イベントディスパッチャクラス
	/// </summary>
	private CoopEventDispatcher coopEventDispatcher;
	#endregion // シリアライズフィールド

	/// <summary>
	/// ゲームオブジェクトに保存するデータの元
	/// </summary>
	public InGameManager.Data baseData;

	/// <summary>
	/// ヒットポイント（HP）ゲージ(下部)
	/// </summary>
	protected UI_Life hpBar = null;
	/// <summary>
	/// UI親パネル
	/// </summary>
	protected GameObject hpBarParentPanel = null;
	/// <summary>
	/// 名前表示(上部)
	/// </summary>
	protected UI_Name nameOverhead = null;

	/// <summary>
	/// 攻撃力
	/// </summary>
	[SerializeField]
	private XorInt attackValue;

	/// <summary>
	/// 命中値
	/// </summary>
	[SerializeField]
	private XorInt hit;

	/// <summary>
	/// 速さ
	/// </summary>
	[SerializeField]
	private XorInt agi;

	/// <summary>
	/// 攻撃対象
	/// </summary>
	public StageObject targetObject = null;

	/// <summary>
	/// マニュアル操作中
	/// </summary>
	protected bool m_IsManualDirection = false;

	/// <summary>
	/// ManualMoveから操作可能なモーション
	/// </summary>
	protected bool m_IsInOrderMove = false;

	/// <summary>
	/// 自身の Transform キャッシュ用
	/// </summary>
	public Transform myTransform = null;

	/// <summary>
	/// 表示用カメラ
	/// </summary>
	public Camera dispCamera = null;

	/// <summary>
	/// トゥーン、アウトラインをアップデートするか否か
	/// </summary>
	protected bool isUpdateOutline = false;
	
	/// <summary>
	/// アタッチされている回復数値用のUI
	/// </summary>
	protected HealFont healFont;

	/// <summary>
	/// SpHealFont
	/// </summary>
	protected SpHealFont spHealFont;

	/// <summary>
	/// SpDamageFont
	/// </summary>
	protected SpDamageFont spDamageFont;

	/// <summary>
	/// Coopのモード
	/// </summary>
	private CoopModeType coopMode = CoopModeType.STANDALONE;

	/// <summary>
	/// トゥーンレンダラー（RTTをコントロールしたいのでPrivateではない）
	/// </summary>
	protected List<Renderer> toonRenderers = new List<Renderer>();

	/// <summary>
	/// 防御情報
	/// </summary>
	public Defence defence = new Defence();

	/// <summary>
	/// 落とすアイテム
	/// </summary>
	protected List<Item> items = new List<Item>();

	/// <summary>
	/// 発射した弾
	/// </summary>
	public List<GameObject> bullets = new List<GameObject>();

	/// <summary>
	/// アウトラインの太さ
	/// </summary>
	protected float outLineSize = 0.003f;
	#endregion

	#region プロパティ

	/// <summary>
	/// Plain accessor over the serialized field; assigning null here stops Update from running
	/// states, fall checks and death checks.
	/// </summary>
	public IStateContext StateContext {
		get { return stateContext; }
		set { stateContext = value; }
	}

	/// <summary>
	/// AI用攻撃対象になるかどうかのプロパティ
	/// </summary>
	public virtual bool IsTargetable {
		get { return isTargetable; }
		set { isTargetable = value; }
	}

	/// <summary>
	/// 攻撃対象にするかどうか？
	/// </summary>
	public void SetTargetable(bool enable) {
		// Goes through the virtual property rather than the field, so a subclass that overrides
		// IsTargetable also sees this call.
		this.IsTargetable = enable;
	}

	/// <summary>
	/// 貫通攻撃か？
	/// </summary>
	public virtual bool IsPenetrate(bool IsCritical) {
		// Base objects never penetrate, whatever the critical flag; subclasses override this to
		// decide per hit.
		return false;
	}

	/// <summary>
	/// 武器耐性突破の攻撃か？
	/// </summary>
	public virtual bool IsPenetrateWeaponRegist(bool IsCritical) {
		return false;
	}
	
	/// <summary>
	///  周囲に攻撃属性を広げるスキルの場合 true
	/// </summary>
	public virtual bool EnableSpreadReinforcement {
		// The getter always reports false and the setter discards its value, so assigning it on a
		// base object has no effect.
		get { return false;  }
		protected set { }
	}
	
	/// <summary>
	/// 馬の魅了状態か否か
	/// </summary>
	public virtual bool IsHighHateTarget() {
		return false;
	}

	/// <summary>
	/// 馬の邪念状態か否か
	/// </summary>
	public virtual bool IsChocolateCovered() {
		return false;
	}

	/// <summary>
	/// 状態異常無効を持っているか
	/// </summary>
	public virtual bool HasBadStatusKiller {
		// As with EnableSpreadReinforcement, the setter ignores the value and the getter stays
		// false unless a subclass overrides both.
		get { return false; }
		set { }
	}

	/// <summary>
	/// 状態異常無効中はダメージ増減
	/// </summary>
	public virtual float GetBadStatusKillerAmp(int statudId) {
		// Returns zero amplification for every status id on a base object.
		return 0f;
	}

	/// <summary>
	/// 協力プレイのモード
	/// </summary>
	public CoopModeType CoopMode {
		get { return coopMode; }
		set { coopMode = value; }
	}

	/// <summary>
	/// ダメージ判定、ドロップアイテムを持つなどの親としてふるまっているか
	/// </summary>
	public bool IsOriginal {
		// The four mode checks are exclusive, and OFFLINE matches none of them, so an OFFLINE
		// object skips both the fall check in Update and the local damage evaluation in Damage.
		get { return coopMode == CoopModeType.ORIGINAL; }
	}

	/// <summary>
	/// 通信対戦では、ダメージ判定、ドロップアイテムなどの親でない
	/// </summary>
	public bool IsMirror {
		get { return coopMode == CoopModeType.MIRROR; }
	}
	
	/// <summary>
	/// ほかプレイヤに操作を委譲する
	/// </summary>
	public bool IsPuppet {
		get { return coopMode == CoopModeType.PUPPET; }
	}
	
	/// <summary>
	/// 通信なしでフィールドを動き回る
	/// </summary>
	public bool IsStandalone {
		get { return coopMode == CoopModeType.STANDALONE; }
	}

	public List<Renderer> ToonRenderers {
		get { return toonRenderers; }
	}

	/// <summary>
	/// パケット受信クラス
	/// </summary>
	public PacketReceiver PacketReceiver
	{
		get
		{
			if (packetReceiver == null) {
				// Created on first access if Awake did not already add it, so reading this
				// property outside coop still attaches a component to the game object.
				packetReceiver = gameObject.AddComponent<PacketReceiver>();
			}
			return packetReceiver;
		}
	}

	/// <summary>
	/// イベントディスパッチャクラス
	/// </summary>
	public CoopEventDispatcher CoopEventDispatcher
	{
		get
		{
			if (coopEventDispatcher == null) {
				// Same lazy creation as PacketReceiver: the component is added on first use when
				// Awake skipped it because the session was not coop.
				coopEventDispatcher = gameObject.AddComponent<CoopEventDispatcher>();
			}
			return coopEventDispatcher;
		}
	}

	/// <summary>
	/// HP値（クエストデータ以外のゲームデータは壊す可能性があるので使わない）
	/// </summary>
	public int Hp {
		get {
			// Without baseData or questData the getter reports int.MaxValue, so the object counts
			// as alive in every Hp > 0 check, and the setter silently drops the write.
			if(baseData == null) return int.MaxValue;
			if(baseData.questData == null) return int.MaxValue;
			return baseData.questData.hp;
		}
		set {
			if(baseData == null) return;
			if(baseData.questData == null) return;
			baseData.questData.hp = value;
		}
	}
	
	/// <summary>
	/// 最大HP
	/// </summary>
	public virtual int MaxHp {
		get {
			if(baseData == null) return int.MaxValue;
			if(baseData.questData == null) return int.MaxValue;
			// Falls back to int.MaxValue like Hp, so an object with no quest data has HpRate 1
			// (MaxValue / MaxValue).
			return baseData.questData.maxHp;
		}
		set {
			if(baseData == null) return;
			if(baseData.questData == null) return;
			baseData.questData.maxHp = value;
		}
	}
	
	/// <summary>
	/// HPレート
	/// </summary>
	public float HpRate {
		// Float division of the two properties; for example Hp 50 and MaxHp 200 give 0.25.
		get{ return ((float)Hp / (float)MaxHp); }
	}


	/// <summary>
	/// チームID
	/// </summary>
	public int TeamID {
		get {
			// -1 when no quest data exists; SetupHpBar's range check then fails and the bar keeps
			// its default colour.
			if(baseData == null) return -1;
			if(baseData.questData == null) return -1;
			return baseData.questData.teamID;
		}
		set {
			if(baseData == null) return;
			if(baseData.questData == null) return;
			baseData.questData.teamID = value;
		}
	}

	/// <summary>
	/// 高さ
	/// </summary>
	public float Height {
		// Filled in Awake from the collider shape; subclasses may reassign it through the
		// protected setter.
		get;
		protected set;
	}

	/// <summary>
	/// 攻撃力
	/// </summary>
	public int AttackValue {
		get { return attackValue; }
		set { 
			// A changed attack value clears the per-skill AI cache, because those cached numbers
			// were computed from the old value; writing the same value keeps the cache.
			if((int)this.attackValue != value)
				ClearCachedSkillAttackValueForAI();
			this.attackValue = value; }
	}

	/// <summary>
	/// 命中値
	/// </summary>
	public int Hit {
		// The stored XorInt converts to int on read and back on write; only subclasses may write.
		get { return hit; }
		protected set { hit = value; }
	}

	/// <summary>
	/// 速さ
	/// </summary>
	public int Agi {
		// Converted to and from the XorInt field the same way as Hit.
		get { return agi; }
		protected set { agi = value; }
	}

	/// <summary>
	/// 攻撃対象取得プロパティ
	/// </summary>
	public StageObject TargetObject { 
		get { return targetObject; }
		set { targetObject = value; }
	}

	/// <summary>
	/// 弾を発射中か
	/// </summary>
	public bool IsShoot {
		// Awake clears it and a successful Shoot sets it; nothing in this class resets it
		// afterwards.
		get; protected set;
	}

	#region MoveControl
	/// <summary>
	/// プレイヤーが操作可能の状態かどうかのプロパティ
	/// </summary>
	public bool IsManualDirection {
		// Needs both the manual flag and the in-order-move flag; the second Shoot overload aims by
		// the object's own rotation when this is true.
		get { return m_IsManualDirection && m_IsInOrderMove; }
	}
	#endregion
	#endregion

	#region アタッチ推奨オブジェクト
	/// <summary>
	/// Per-object defence data kept in the public defence field; CreateDamageData and
	/// TryCalcSelfDamageValue pass it into damage setup, and Awake resets IsPreventStatusAilments
	/// to false.
	/// </summary>
	[Serializable]
	public class Defence {
		/// <summary>
		/// 防御力
		/// </summary>
		[SerializeField] XorInt defenseValue;
		public int DefenseValue {
			get { return defenseValue; }
			set { defenseValue = value; }
		}
		
		/// <summary>
		/// Not assigned anywhere in this class.
		/// </summary>
		public StageObject defencer = null;
		/// <summary>
		/// 武器属性有効無効ブロック
		/// </summary>
		[SerializeField]
		WeaponAttributeBlock weaponAttributeBlock = new WeaponAttributeBlock();
		public WeaponAttributeBlock WeaponAttributeBlock {
			get { return weaponAttributeBlock; }
			set { weaponAttributeBlock = value; }
		}
		
		/// <summary>
		/// 攻撃属性有効無効ブロック
		/// </summary>
		[SerializeField]
		AttributeBlock attributeBlock = new AttributeBlock();
		public AttributeBlock AttributeBlock {
			get { return attributeBlock; }
			set { attributeBlock = value; }
		}

		/// <summary>
		/// 属性無効
		/// </summary>
		[SerializeField]
		ElementInvalid elementInvalid = new ElementInvalid();
		public ElementInvalid ElementInvalid {
			get { return elementInvalid; }
			set { elementInvalid = value; }
		}

		/// <summary>
		/// 状態異常耐性
		/// </summary>
		[SerializeField]
		StatusAilmentsBlock statusAilmentsBlock = new StatusAilmentsBlock();
		public StatusAilmentsBlock StatusAilmentsBlock {
			get { return statusAilmentsBlock; }
			set { statusAilmentsBlock = value; }
		}

		/// <summary>
		/// 状態異常を防げるかのプロパティ
		/// </summary>
		public bool IsPreventStatusAilments {
			// Auto-property that is not serialized, unlike the blocks above; Awake sets it to
			// false on the owning object.
			get;
			set;
		}
	}
	#endregion

	#region 構造体
	#region ゲームデータ構造体
	/// <summary>
	/// Defaults of int.MaxValue for hp and maxHp and -1 for teamID match the fallbacks the Hp,
	/// MaxHp and TeamID properties use when no data exists. CreateQuestData returns a fresh
	/// instance with these values.
	/// </summary>
	[Serializable]
	public class QuestData {
		// アタッチ推奨のクエスト専用クラスデータ
		public XorInt hp = 2147483647;	// HPの値
		public XorInt maxHp = 2147483647;	// HPの最大値
		public int teamID = -1;
	};
	#endregion // ゲームデータ構造体

	/// <summary>
	/// コリジョンのウィークポイント情報
	/// </summary>
	private struct WeakPoint {
		/// <summary>
		/// One entry per weak-point transform, keyed by instanceID; collider may be null when the
		/// transform had none and the radius came from GetRadius.
		/// </summary>
		public Transform  trans;
		public Collider   collider;
		public float      radius;
		public int        instanceID;
		
		public WeakPoint(Transform t, Collider c, float r, int instanceId) {
			trans      = t;
			collider   = c;
			radius     = r;
			instanceID = instanceId;
		}
	}
	/// <summary>
	/// Searched linearly by GetWeakpointIndex and grown by GetWeakPointRadius; entries are never
	/// removed or refreshed.
	/// </summary>
	private List<WeakPoint> weakpoint_cache = new List<WeakPoint>();

	/// <summary>The slots of the bad-status killer tables that stand for kinds of ailments.</summary>
	public enum BadStatusKiller {
		/// <summary>
		/// The enum value is taken from Refer.Status.BadStatus.
		/// </summary>
		BadStatus = Refer.Status.BadStatus,	// any ailment
	}

	/// <summary>
	/// The field coopMode starts at STANDALONE; the IsOriginal, IsMirror, IsPuppet and IsStandalone
	/// properties each test one member.
	/// </summary>
	public enum CoopModeType{
		ORIGINAL,	// ダメージ判定、ドロップアイテムを持つなどの親としてふるまっているか
		MIRROR,		// 通信対戦では、ダメージ判定、ドロップアイテムなどの親でない
		PUPPET,		// ほかプレイヤに操作を委譲する

		STANDALONE,	// 通信なしでフィールドを動き回る
		OFFLINE,	// 通信のないクエスト
	}
	#endregion // 構造体

	#region Transform (ヒエラルキー下の Transform を探す)
	/// <summary>
	/// Name-to-transform cache filled by SearchTransform; when several children share a name, the
	/// first one scanned is kept.
	/// </summary>
	private Dictionary<string, Transform> transforms = new Dictionary<string, Transform>();
	#endregion // Transform

	/// <summary>
	/// 攻撃移動速度アニメーション係数
	/// </summary>
	[SerializeField]
	private float defaultAttackSpeedRate = 1.0f;
	/// <summary>
	/// 攻撃速度係数
	/// </summary>
	[SerializeField]
	private float attackSpeedRate = 1.0f;	// 攻撃速度
	/// <summary>
	/// Base value that ResetAttackSpeedRate restores; only subclasses can set it.
	/// </summary>
	public float DefaultAttackSpeedRate {
		get { return defaultAttackSpeedRate; }
		protected set { defaultAttackSpeedRate = value; }
	}
	public float AttackSpeedRate {
		get { return attackSpeedRate; }
		set { 
			// Outside an InGameManager or PvpManager scene the write is ignored entirely.
			// Otherwise the value is clamped to at least 0.1 and pushed to the animation: setting
			// 0.05 stores 0.1, and setting 1.5 stores 1.5 and applies it to the normal-attack
			// clips.
			if(!Singleton<InGameManager>.IsValid() &&
			   !Singleton<PvpManager>.IsValid()){
				return;
			}
			attackSpeedRate = Mathf.Max(0.1f, value);
			SetupMotionSpeed(attackSpeedRate);
		}
	}
	
	public void SetupMotionSpeed(float speed){
		// Uses the legacy Animation component; objects without one return at once.
		if(animation == null)
			return;
		
		// Only clips whose names Motion.IsNormalAttackMotion accepts change speed; every other
		// clip keeps its current speed.
		foreach(AnimationState state in animation){
			string modelName = state.name;
			if(Motion.IsNormalAttackMotion(modelName)){
				state.speed = speed;
			}
		}
	}
	
	public virtual void ResetAttackSpeedRate(){
		// Goes through the AttackSpeedRate setter, so the manager check and the 0.1 minimum apply;
		// outside a stage scene the rate is not restored.
		AttackSpeedRate = DefaultAttackSpeedRate;
	}

	/// <summary>
	/// Awake
	/// </summary>
	virtual protected void Awake() {
		// Clears the target and the shooting flag before anything else reads them.
		TargetObject = null;
		IsShoot = false;

		// In a coop session both network components are added eagerly; otherwise they are created
		// lazily by their properties.
		if( Singleton<CoopManager>.IsValid() && 
			Singleton<CoopManager>.I.IsCoop ) {
			coopEventDispatcher = gameObject.AddComponent<CoopEventDispatcher>();
			packetReceiver = gameObject.AddComponent<PacketReceiver>();
		}

		// 高さの更新
		if(collider != null) {
			// Matches exact collider types, so any other collider, such as a CharacterController,
			// leaves Height at its default of 0. For example, a SphereCollider of radius 0.5 gives
			// 1, and a CapsuleCollider of height 2 gives 2.
			Type type = collider.GetType();

			if(type == typeof(SphereCollider)) {
				SphereCollider tmp = collider as SphereCollider;
				Height = tmp.radius * 2f;
			} else if(type == typeof(CapsuleCollider)) {
				CapsuleCollider tmp = collider as CapsuleCollider;
				Height = tmp.height;
			} else if(type == typeof(BoxCollider)) {
				BoxCollider tmp = collider as BoxCollider;
				Height = tmp.size.y;
			}
		} else {
			// With no collider at all, Height is 1.
			Height = 1f;
		}

		// Cached here because Update, GetCenterPosition, SearchTransform and the Shoot overloads
		// all read myTransform and would fail before Awake ran.
		myTransform = transform;

		defence.IsPreventStatusAilments = false;
	}

	/// <summary>
	/// クエスト用のクエストデータを作成する
	/// 継承先で、アイテム開放状況などの情報をデフォルト値として
	/// 設定してくる
	/// </summary>
	virtual public StageObject.QuestData CreateQuestData() {
		// Base data with the QuestData defaults; subclasses return data filled with their own
		// initial values.
		return new StageObject.QuestData();
	}

	/// <summary>
	/// 開始
	/// </summary>
	virtual protected void Start() {

	}
	/// <summary>
	/// 更新
	/// </summary>
	virtual protected void Update() {
		// No context or no current state means no state update, no fall check and no death check
		// this frame.
		if( StateContext == null ) {
			return;
		}

		if( StateContext.CurrentState == null ) {
			return;
		}

		StateContext.Update();	// stateの切替も含むのでこの順番。

		// Checked again because StateContext.Update can leave the context without a current state.
		if( StateContext.CurrentState == null ) {
			return;
		}

		// 2013.12.03: モンスター専用処理ではなく、全キャラクター共通処理
		// キャラ死亡前に、落ちてもまだ生き返る可能性があるから、
		// 仮に-10以下にしている.
		if( myTransform.position.y < -10 && Hp > 0 ) {
			// 落下した場合はHPを0にする
			if( IsOriginal || IsStandalone ) {
				// Only the owning side (ORIGINAL or STANDALONE) applies the fall. An object below
				// y = -10 with positive Hp gets Hp 0, and the UpdateDie call below can then kill
				// it in the same frame.
				OnFallDown();
			}
		}

		// Runs every frame with no damage data, so a death found here always uses the
		// attacker-less Death overload.
		UpdateDie(null);
	}

	/// <summary>
	/// 落下した時
	/// </summary>
	virtual protected void OnFallDown(){
		// The base fall response only zeroes Hp; death itself happens through UpdateDie.
		Hp = 0;
	}

	virtual protected void LateUpdate() {
		
	}

	/// <summary>
	/// 現在の状態が死ねる状態か
	/// </summary>
	protected virtual bool CurrentStateCanDie() {
		// In the base class IsDead is always false, so this check passes every frame while Hp
		// stays at or below zero.
		return !IsDead();
	}

	/// <summary>
	/// 死亡するときの強制的な処理
	/// </summary>
	protected virtual bool PrepareToDie() {
		return true;
	}

	/// <summary>
	/// 死亡チェック
	/// </summary>
	protected virtual bool UpdateDie(DamageData damage){
		// The checks run in order: the state must allow death, Hp must be at most 0, and
		// PrepareToDie must agree. It returns true only when Death was actually called.
		if( ! CurrentStateCanDie() ) {
			return false;
		}
		if( Hp > 0 ) {
			return false;
		}
		if( ! PrepareToDie() ) {
			return false;
		}
		// The attacker-aware Death runs only when the damage carries a skill id other than -1 and
		// a non-null attacker; otherwise the plain Death runs.
		if( damage != null && damage.SkillId != -1 && damage.Attacker != null ) {
			Death(damage.SkillId, damage.Attacker);
		} else {
			Death();
		}
		return true;
	}

	virtual protected void OnDisable() {

	}
	virtual protected void OnDestroy() {
		// Destroys each projectile object still held in bullets, so projectiles do not outlive the
		// object that fired them.
		foreach( var bullet in bullets ) {
			if(bullets != null) {
				Destroy(bullet);
			}
		}
	}

	/// <summary>
	/// 死亡
	/// </summary>
	virtual public void Death(int skillId, StageObject attacker) {
		// The base version ignores the skill and the attacker and falls through to the plain
		// Death.
		Death();
	}

	/// <summary>
	/// 死亡
	/// </summary>
	virtual public void Death() {
		// ToArray passes a snapshot of the drop list, so DropItems works on a copy. The HP bar is
		// then emptied, hidden and cleared of its icon.
		DropItems(items.ToArray());
		if(hpBar != null) hpBar.fillAmount = 0;
		HideHpBar();
		SetupIcon(UI_Life.IconType.None);
	}

	/// <summary>
	/// HPバーをセットアップ
	/// </summary>
	virtual public void SetupHpBar() {
		// Without a UIManager no bar is created, and every later HP-bar call becomes a no-op
		// through its null checks.
		if( ! Singleton<UIManager>.IsValid() ) {
			return;
		}
		hpBarParentPanel = Singleton<UIManager>.I.UIHpBars.gameObject;
		// Instantiates a new prefab on every call and parents it under the UI manager's HP-bar
		// container at unit scale.
		hpBar = ((GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/UI_Life"))).GetComponent<UI_Life>();
		hpBar.parent = this;
		hpBar.transform.parent = hpBarParentPanel.transform;
		hpBar.transform.localScale = Vector3.one;

		// チームカラーの適用
		if( 0 <= TeamID && TeamID < Singleton<GlobalDataManager>.I.TeamColors.Length ) {
			hpBar.color = Singleton<GlobalDataManager>.I.TeamColors[TeamID];
		}

		// Starts hidden; DecreaseHpAndShowHpBar and ShowHPBar show it later.
		HideHpBar();
	}

	virtual protected void SetHpSlider() {
		if(hpBar == null) return;

		// Fill is Hp / MaxHp, guarded against MaxHp of 0; for example Hp 30 of 120 gives 0.25.
		if( Hp <= 0 ) {
			hpBar.fillAmount = 0;
		} else {
			hpBar.fillAmount = MaxHp > 0 ? (float)Hp / (float)MaxHp : 0;
		}
	}

	public void HideHpBar() {
		if(hpBar == null) { return; }
		hpBar.DispOff();
	}

	protected virtual void DecreaseHpAndShowHpBar(int damageValue, float displayTime){
		// Damage past zero is recorded as overkill and HP is clamped. For example, Hp 20 taking 50
		// goes to -30, so 30 is recorded, Hp becomes 0 and the bar is not shown. Hp 100 taking 40
		// leaves 60 and shows the bar for displayTime seconds.
		Hp -= damageValue;
		if( Hp < 0 ) {
			UpdateOverDamageStatistics( -1 * Hp );
			Hp = 0;
		} else if(hpBar != null)	hpBar.DispOn(displayTime);
		SetHpSlider();
	}

	public virtual void ShowHPBar() {
		// Shows the bar for a fixed 3 seconds.
		if(hpBar != null)	hpBar.DispOn(3.0f);
	}

	public virtual DamageData CreateDamage() {
		// Base objects create no damage data; subclasses that attack override this.
		return null;
	}

	public virtual int TryCalcSelfDamageValue( AttackTable.HitData hitData )
	{
		// Builds a neutral attack (not flying, team -1, not sure-hit, no damage increase) aimed at
		// this object's own defence. It returns only the physical part from CalculateDamage, with
		// no element damage and no HP change.
		AttackCollision.Attack attackData = new AttackCollision.Attack();
		attackData.IsFlying = false;
		attackData.TeamId = -1;
		attackData.IsSurehit = false;
		attackData.DamageUpRate = 0f;

		var data = new DamageData();	// ダメージ計算のためのデータ
		data.Setup( attackData, this, -1, defence, hitData, true, false, false, DamageFont.ColorType.ToEnemy, true );
		return CalculateDamage( data );		// ダメージ計算処理の実行
	}

	virtual protected DamageData CreateDamageData(GameObject hitObj, AttackCollision ac, bool isBackAttack) {
		// The collision builds the damage from this object's defence; the name of the collider
		// that was hit is stored on it for later handling.
		var damage = ac.CreateDamageData(defence, isBackAttack);
		damage.HitObjName = hitObj.name;
		
		return damage;
	}

	virtual protected int CalculateDamage(DamageData damage) {
		// The base class passes the precomputed value through; subclasses apply their own defence
		// and modifiers here.
		int calcDamage = damage.DamageValue;

		return calcDamage;
	}

	virtual protected  int CalculateElementDamage(DamageData damage) {
		// Same pass-through as CalculateDamage, but for the element part.
		int calcElementDamage = damage.ElementDamageValue;

		return calcElementDamage;
	}

	/// <summary>
	/// Gives the same sum as EvaluateDamageData without effects, HP change or SP update, for
	/// example 120 physical plus 30 element returns 150.
	/// </summary>
	public int GetDamageDataValue( DamageData damage )
	{
		// ダメージ計算処理
		int damageValue = CalculateDamage( damage );
		int elementDamageValue = CalculateElementDamage( damage );

		return damageValue + elementDamageValue;
	}

	virtual protected int EvaluateDamageData(DamageData damage) {
		// ダメージ計算処理
		int damageValue = CalculateDamage(damage);
		int elementDamageValue = CalculateElementDamage(damage);
		// The hit effect shows the unadjusted physical and element values, while HP drops by
		// AdjustDamageValue of their sum. SP sees only the physical part, and the return value is
		// the unadjusted sum. For example, 100 and 20 display as 100/20, Hp falls by Adjust(120),
		// and 120 is returned.
		PlayDamageEffect(this, damage, damageValue, elementDamageValue, damage.AttackerPosition);	// ヒットエフェクト

		DecreaseHpAndShowHpBar(AdjustDamageValue(damageValue + elementDamageValue), 3.0f);

		UpdatePlayerSp(damage, damageValue);

		return damageValue + elementDamageValue;
	}
	
	/// <summary>
	/// Hook for subclasses to scale or cap the amount actually removed from HP; the base class
	/// changes nothing.
	/// </summary>
	virtual protected int AdjustDamageValue(int damageValue){
		return damageValue;
	}
	
	/// <summary>
	/// No-op hook called with the physical damage only.
	/// </summary>
	virtual protected void UpdatePlayerSp(DamageData damage, int damageValue){
	}

	public virtual int Damage(DamageData damage) {
		int damageValue = 0;

		// パケット送信
		if( Singleton<CoopManager>.I.IsCoop && !IsPuppet &&!damage.IsCounterDamage){
			var model = new Coop_Model_Damage(damage);
			model.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			
			if(IsOriginal || IsStandalone){
				Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(model, true, null);
			}
			else if(IsMirror){
				Singleton<CoopManager>.I.SendInGameEventPacketToHost(model, true, null);
			}
		}
		
		// Only ORIGINAL and STANDALONE objects evaluate damage here; for other modes the method
		// returns 0. OnDamageReaction runs only when UpdateDie reports that this damage killed the
		// object.
		if(IsOriginal || IsStandalone) {
			damageValue = EvaluateDamageData(damage);
			if(UpdateDie(damage)){
				OnDamageReaction(damage);
			}
		}

		return damageValue;
	}

	virtual protected DamageFont PlayDamageEffect(StageObject hitObj, DamageData damage, int damageValue, int elementDamageValue, Vector3 attackerPosition) {
		// The effect is placed at this object's centre, not at hitObj, even though hitObj is
		// passed on to PlayHitEffect.
		Vector3 targetPos = GetCenterPosition();
		return damage.PlayHitEffect(damageValue, elementDamageValue, targetPos, attackerPosition, hitObj, false);
	}

	virtual protected void OnDamageReaction(DamageData damage){
		// The base reaction is the hit flash, which is itself an empty hook here.
		SetHitFlash();
	}

	virtual public bool IsDead() {
		// Base objects never die by this test; UpdateDie, EvaluateHeal and Shoot's target check
		// all depend on the override.
		return false;
	}
	virtual public bool IsAlive() {
		// Defined as the negation of IsDead, so overriding IsDead alone is enough.
		return !IsDead();
	}

	virtual protected void SetHitFlash() {
		
	}

	/// <summary>
	/// 色リセット
	/// </summary>
	virtual public void ResetColor() {
		
	}

	/// <summary>
	/// HP回復
	/// </summary>
	virtual public void Heal(HealData healData)
	{
		// Unpacks the heal data and delegates to EvaluateHeal, which a subclass can override.
		EvaluateHeal(healData.HealValue, healData.IsDrawFont);
	}

	virtual protected void EvaluateHeal( int healValue, bool isDrawFont ) 
	{
		// Dead objects get no heal and no font.
		if( IsDead() ) {
			return;
		}

		// HP以上に回復しないように
		Hp = Mathf.Min(MaxHp, Hp + healValue);

		if(isDrawFont) {
			DrawHealText(healValue);
		}
	}

	/// <summary>
	/// 回復テキストを表示 3D面に表示
	/// </summary>
	protected void DrawHealText(int heal_value) {
		// Borrowed from the object pool once and then reused for later heals, being reparented on
		// each call.
		if( healFont == null ) {
			healFont = Singleton<CachedObjectManager>.I.
				BorrowObject( Resources.Load( "Common/Prefabs/HealFont" ) as GameObject ).
				GetComponent<HealFont>();
		}

		if( Singleton<InGameManager>.IsValid() ) {
			// In-game fonts sit under the damage-font root; in PvP they go under the UIManager
			// root, and with neither manager the parent is left unchanged.
			healFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		} else if( Singleton<PvpManager>.IsValid() ) {
			healFont.transform.parent = Singleton<UIManager>.I.UIRoot.transform;
		}

		Vector3 position = GetHealFontPosition();
		position.z = -0.05f;
		healFont.transform.localScale = Vector3.one;
		healFont.ReSetup(heal_value , position);
	}

	virtual protected Vector3 GetHealFontPosition()
	{
		// Screen-space position of the object's centre, from CameraManager.
		return Singleton<CameraManager>.I.Get2DPosition(GetCenterPosition());
	}

	/// <summary>
	/// SP回復
	/// </summary>
	virtual public void SpHeal(SpHealData healData) {
		// Unpacks the SP heal data and delegates to the overridable EvaluateSpHeal.
		EvaluateSpHeal(healData.HealValue, healData.IsDrawFont);
	}

	/// <summary>
	/// Empty hook; subclasses with SP apply the heal and may call DrawSpHealText.
	/// </summary>
	virtual protected void EvaluateSpHeal(int spHealValue, bool isDrawFont) {
		// nop
	}

	/// <summary>
	/// SP被ダメージ
	/// </summary>
	virtual protected void EvaluateSpDamage(int spDamageValue, bool isDrawFont, Vector3 attackerPosition) {
		// nop
	}

	/// <summary>
	/// Empty hook for SP spent on distribution; DrawSpDistributeText is the matching display.
	/// </summary>
	virtual protected void EvaluateSpDistribute(int spDamageValue, bool isDrawFont) {
		// nop
	}

	/// <summary>
	/// SP回復数値のフォント表示
	/// </summary>
	protected void DrawSpHealText(int heal_value) {
		// Pooled once and reused, like healFont.
		if(spHealFont == null) {
			spHealFont = Singleton<CachedObjectManager>.I.BorrowObject(
				Resources.Load("Common/Prefabs/SpHealFont") as GameObject).GetComponent<SpHealFont>();
		}

		if( Singleton<InGameManager>.IsValid() ) {
			spHealFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		} else if( Singleton<PvpManager>.IsValid() ) {
			// PvP parents the font under the PvP in-game UI rather than the UIManager root that
			// DrawHealText uses.
			spHealFont.transform.parent = Singleton<PvpManager>.I.uiPvpInGame.transform;
		}

		Vector3 position = GetHealFontPosition();
		position.z = -0.05f;
		spHealFont.transform.localScale = Vector3.one;
		// Passes the font's current value plus the new heal, so consecutive heals on the reused
		// font add up; for example, a shown 5 followed by a heal of 3 displays 8.
		spHealFont.Setup(spHealFont.value + heal_value, position);
	}

	/// <summary>
	/// SPダメージ表示
	/// </summary>
	protected void DrawSpDamageText(int damageValue, Vector3 attackerPosition) {
		if( spDamageFont == null ) {
			// Instantiated directly rather than borrowed from the pool, then kept for later calls;
			// it is reparented only when an InGameManager exists.
			spDamageFont = ((GameObject)Instantiate( Resources.Load( "Common/Prefabs/SpDamageFont" ) )).GetComponent<SpDamageFont>();
		}

		if( Singleton<InGameManager>.IsValid() ) {
			spDamageFont.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;
		}

		Vector3 position = GetHealFontPosition();
		position.z = -0.05f;

		spDamageFont.transform.localScale = Vector3.one;
		
		// Without a known attacker position the direction is straight down. A position of exactly
		// Vector3.zero counts as unknown; otherwise the direction runs from the attacker to this
		// object's centre.
		Vector3 attackerVec = Vector3.down;
		if( attackerPosition != Vector3.zero ) {
			attackerVec = GetCenterPosition() - attackerPosition;
		}

		spDamageFont.Setup( damageValue, position, attackerVec );
	}

	/// <summary>
	/// SPスキル消費表示
	/// </summary>
	protected void DrawSpDistributeText(int distributeValue) {
		// Borrows a new pooled font on every call, unlike the heal fonts, and needs an
		// InGameManager for its parent.
		CachedObject cashedObject = Singleton<CachedObjectManager>.I.BorrowObject(
				Resources.Load( "Common/Prefabs/SpDistributeFont" ) as GameObject);

		SpDistributeFont font = cashedObject.GetComponent<SpDistributeFont>();

		font.transform.parent = Singleton<InGameManager>.I.InGameUI.damageFontRoot.transform;

		Vector3 position = GetHealFontPosition();
		position.z = -0.05f;
		font.transform.localScale = Vector3.one;
		font.Setup(distributeValue, position);
	}

	/// <summary>
	/// 中心の座標を取得
	/// </summary>
	virtual public Vector3 GetCenterPosition() {
		// The base centre is the transform position; subclasses can offset it, and heal fonts,
		// drops and hit effects all use it.
		return myTransform.position;
	}

	/// <summary>
	/// 弱点の Transform を取得
	/// </summary>
	/// <returns>ウィークポイント情報</returns>
	/// <param name="attacker">攻撃を仕掛けてくるObject</param>
	virtual public Transform GetWeakPointTransform(StageObject attacker = null) {
		// The base weak point ignores the attacker and is the object's own transform.
		return myTransform;
	}
	
	virtual public Vector3 GetWeakPointPosition(StageObject attacker) {
		// Resolves through the virtual GetWeakPointTransform, so subclass weak points apply here.
		return GetWeakPointTransform(attacker).position;
	}

	/// <summary>
	/// ターゲットのカーソルを表示する座標のトランスフォームを返す
	/// 基本的にはコリジョンの座標が適当だが、
	/// ターゲットの向きを持ったトランスフォームが必要な場合はその VarGumi を返すこと
	/// </summary>
	/// <returns>VarGumi かコリジョンの Transform</returns>
	virtual public Transform GetTargetCursorTransform() {
		// Base cursor anchor is the object's own transform.
		return myTransform;
	}

	/// <summary>
	/// ヒエラルキー下から指定された名前の Transform をサーチ。
	/// キャッシュがあるならそれを返す
	/// </summary>
	/// <param name="name">サーチする Transform の名前</param>
	/// <returns>見つかった Transform を返す。無かったら null</returns>
	public Transform SearchTransform(string name) {
		// A miss, or an empty cache, scans every active transform under myTransform, including
		// itself, and caches each name not yet stored. It returns the last match in scan order,
		// while the cache keeps the first, and later calls return the cached one. Names that never
		// match rescan on every call.
		if (transforms.Count == 0 || transforms.ContainsKey(name) == false) {
			Transform childTrans = null;
			foreach (Transform child in myTransform.GetComponentsInChildren<Transform>()) {
				if (transforms.ContainsKey(child.name) == false) {
					transforms.Add(child.name, child);
				}

				if (child.name == name) {
					childTrans = child;
				}
			}
			return childTrans;
		}
		else {
			return transforms[name];
		}
	}

	/// <summary>
	/// Instance ID をキーとして、WeakPoint データのインデックスを検索する
	/// </summary>
	/// <returns>見つかったらそのインデックス。見つからなかったら -1</returns>
	/// <param name="instanceId">探していた Instance のキー</param>
	private int GetWeakpointIndex(int instanceId) {
		// Linear scan; the list holds one entry per distinct weak-point transform seen.
		for (int i = 0; i < weakpoint_cache.Count; i++) {
			if (weakpoint_cache[i].instanceID == instanceId) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// 弱点のコリジョンの半径を返す
	/// 初参照の場合は TransformID をキーとしてキャッシュして返す
	/// </summary>
	/// <returns>弱点のコリジョンの半径</returns>
	public float GetWeakPointRadius() {
		// Always asks for the weak point with a null attacker and caches the radius per transform
		// instance id, so the collider is examined only once per transform.
		Transform t = GetWeakPointTransform(null);
		int index = GetWeakpointIndex(t.GetInstanceID());

		// キャッシュがあったらキャッシュを返す
		if (index >= 0) {
			return weakpoint_cache[index].radius;
		} else { // 初回参照は弱点からコライダをサーチしてキャッシュする
			Collider c = t.collider;
			float radius;
			// With no collider on the weak point, the object's own GetRadius is cached in its
			// place.
			if (c == null) {
				radius = GetRadius();
				weakpoint_cache.Add(new WeakPoint(t, c, radius, t.GetInstanceID()));
				return radius;
			}

			Type type = c.GetType();
			// Unlike GetRadius and Awake, this also handles CharacterController. Radii are in the
			// collider's local units, without transform scale.
			if(type == typeof(CharacterController)) {
				CharacterController tmp = c as CharacterController;
				radius = tmp.radius;
			} else if(type == typeof(SphereCollider)) {
				SphereCollider tmp = c as SphereCollider;
				radius = tmp.radius;
			} else if(type == typeof(CapsuleCollider)) {
				CapsuleCollider tmp = c as CapsuleCollider;
				radius = tmp.radius;
			} else if(type == typeof(BoxCollider)) {
				BoxCollider tmp = c as BoxCollider;
				Vector3 size = tmp.size;
				// A box uses half its horizontal diagonal. For example, size (2, 4, 2) becomes (2,
				// 0, 2), with magnitude about 2.83, giving a radius of about 1.41.
				size.y = 0;
				radius = size.magnitude * 0.5f;
			} else {
				radius = GetRadius();
			}

			weakpoint_cache.Add(new WeakPoint(t, c, radius, t.GetInstanceID()));
			return radius;
		}
	}

	/// <summary>
	/// コリジョンの中心の座標を返す
	/// </summary>
	/// <returns>コリジョンの中心</returns>
	virtual public Vector3 GetCollisionCenterPosition() {
		// The collider's centre is added unrotated and unscaled. For example, position (1, 0, 1)
		// with a capsule centre of (0, 1, 0) gives (1, 1, 1); other collider types fall back to
		// the plain position.
		if (this.collider != null) {
			Type type = collider.GetType();

			if(type == typeof(SphereCollider)) {
				SphereCollider tmp = collider as SphereCollider;
				return myTransform.position + tmp.center;
			} else if(type == typeof(CapsuleCollider)) {
				CapsuleCollider tmp = collider as CapsuleCollider;
				return myTransform.position + tmp.center;
			} else if(type == typeof(BoxCollider)) {
				BoxCollider tmp = collider as BoxCollider;
				return myTransform.position + tmp.center;
			}
		}

		return myTransform.position;
	}

	/// <summary>
	/// 影をセットアップする
	/// </summary>
	virtual public GameObject SetupShadow(float radius) {
		// Scales the shadow prefab to the diameter, so a radius of 0.5 gives unit scale, and
		// parents it to this object.
		GameObject tmp = (GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/Shadow"));
		tmp.transform.parent = myTransform;
		tmp.transform.localScale = Vector3.one * radius * 2.0f;
		return tmp;
	}

	/// <summary>
	/// 落とすアイテム情報をセットアップ
	/// </summary>
	public void SetupItems(int gold, int exp, Refer.ItemType itemType, int itemNum, int cardId, int cardNum, int weaponId, int ornamentId, int itemId, string dropExtra) {
		// gold and exp always add drops when positive, and itemType then adds at most one more.
		// itemNum is used only for Gold and Soul; Weapon, TownDecoration and Item always drop one.
		// For example, gold 100, exp 20 and a Card drop give several gold items, one soul of 20
		// and one card.
		Item item = null;
		if(gold > 0) {
			items.AddRange(CreateGoldDropItems(gold));
		}		
		if(exp > 0) {
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num  = exp;
			items.Add(item);
		}		

		// Reset so the exp item already added is not added a second time when itemType adds
		// nothing.
		item = null;
		switch(itemType){
		case Refer.ItemType.None:break;
		case Refer.ItemType.Gold:
			items.AddRange(CreateGoldDropItems(itemNum));
			break;
		case Refer.ItemType.Soul:
			item = new Item();
			item.type = Refer.ItemType.Soul;
			item.num  = itemNum;
			item.extra = dropExtra;
			break;
		case Refer.ItemType.Other1:
			break;
		case Refer.ItemType.Card:
			item = new Item();
			item.type = Refer.ItemType.Card;
			item.num  = cardNum;
			item.id  = cardId;
			item.extra = dropExtra;
			break;
		case Refer.ItemType.Weapon:
			item = new Item();
			item.type = Refer.ItemType.Weapon;
			item.num  = 1;
			item.id  = weaponId;
			item.extra = dropExtra;
			break;
		case Refer.ItemType.TownDecoration:
			item = new Item();
			item.type = Refer.ItemType.TownDecoration;
			item.num  = 1;
			item.id  = ornamentId;
			item.extra = dropExtra;
			break;
		case Refer.ItemType.Item:
			item = new Item();
			item.type = Refer.ItemType.Item;
			item.num  = 1;
			item.id  = itemId;
			item.extra = dropExtra;
			break;
		}
		if(item != null) {
			items.Add(item);
		}
	}

	/// <summary>
	/// Zero gold gives an empty list. Otherwise the gold is split into near-equal piles plus a
	/// remainder, and the piles always sum to the input.
	/// </summary>
	protected List<Item> CreateGoldDropItems(int gold) {
		List<Item> items = new List<Item>();
		if( gold == 0 ) {
			return items;
		}

		// 複数落とす
		int restGold = gold;
		// Random.Range with ints excludes its maximum, so the divisor is 2 to 5. For example, gold
		// 100 with divisor 3 gives 33, 33, 33 and a last pile of 1; with divisor 5 it gives five
		// piles of 20. Gold 3 with divisor 4 gives eachGold 0, so the whole 3 becomes one item.
		int eachGold = restGold / UnityEngine.Random.Range(2, 6);
		if(eachGold > 0) {
			while(eachGold < restGold) {
				Item item = new Item();
				item.type = Refer.ItemType.Gold;
				item.num  = eachGold;
				restGold -= eachGold;
				items.Add(item);
			}
		}
		Item lastItem = new Item();
		lastItem.type = Refer.ItemType.Gold;
		lastItem.num  = restGold;
		items.Add(lastItem);
		return items;
	}

	protected List<Item> CreateHpDropItems(int hp, int num){
		List<Item> items = new List<Item> ();
		// Makes num identical HP drops of hp each; a num of zero or less gives an empty list.
		for (int i = 0; i < num; i++) {
			Item hpitem = new Item();
			hpitem.type = Refer.ItemType.Hp;
			hpitem.num = hp;
			items.Add(hpitem);
		}
		return items;
	}

	protected List<Item> CreateSpDropItems(int sp, int num, Refer.AttackTarget attackTarget = Refer.AttackTarget.Friend) {
		List<Item> items = new List<Item> ();
		for (int i = 0; i < num; i++) {
			Item spitem = new Item();
			spitem.type = Refer.ItemType.Sp;
			spitem.num = sp;
			// The attack target is stored as its int value, Friend by default.
			spitem.target = (int)attackTarget;
			items.Add(spitem);
		}
		return items;
	}

	/// <summary>
	/// アイテムを落とします
	/// </summary>
	virtual protected void DropItems(Item[] items) {
		// Each item is dropped first; then, in a time-attack game, a non-zero score from
		// GetTimeAttackScoreValue is added at the centre.
		foreach(Item item in items) {
			DropItem(item);
		}

		if( Singleton<InGameManager>.IsValid() ) {
			if( Singleton<InGameManager>.I.IsTimeAttack ) {
				var addScore = GetTimeAttackScoreValue();
				if( addScore != 0f ) {
					DropTimeAttackScore(addScore, GetCenterPosition());
				}
			}
		}
	}

	/// <summary>
	/// アイテム１つコマンドを受け取ってドロップアイテムを生成する
	/// </summary>
	protected void DropItem(Item item) {
		// Gold, Soul, Card, Sp and Hp are pooled prefabs. Weapon, TownDecoration and Item create
		// new objects and attach a DropItem component here, while the pooled ones rely on whatever
		// components the prefab carries.
		if(item == null) return;

		GameObject itemObj = null;
		DropItem dropItem = null;
		switch(item.type) {
		case Refer.ItemType.Gold:
			itemObj = (GameObject)Resources.Load("Item/Prefabs/coins");
			itemObj = Singleton<CachedObjectManager>.I.BorrowObject(itemObj).gameObject;
			itemObj.transform.position = GetCenterPosition();
			itemObj.transform.rotation = Quaternion.identity;
			break;
		case Refer.ItemType.Soul:
			itemObj = (GameObject)Resources.Load("Item/Prefabs/soul");
			itemObj = Singleton<CachedObjectManager>.I.BorrowObject(itemObj).gameObject;
			itemObj.transform.position = GetCenterPosition();
			itemObj.transform.rotation = Quaternion.identity;
			break;
		case Refer.ItemType.Card:
			itemObj = (GameObject)Resources.Load("Item/Prefabs/cards");
			itemObj = Singleton<CachedObjectManager>.I.BorrowObject(itemObj).gameObject;
			itemObj.transform.position = GetCenterPosition();
			itemObj.transform.rotation = Quaternion.identity;
			break;
		case Refer.ItemType.Weapon:
		{
			itemObj = new GameObject("DropWeapon");
			dropItem = itemObj.AddComponent<DropItem>();
			dropItem.Init();
			var modelObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath((int)item.id)), GetCenterPosition(), Quaternion.identity);
			modelObj.transform.parent = itemObj.transform;
			modelObj.transform.localPosition = Vector3.zero;
			modelObj.transform.localScale = Vector3.one;
			dropItem.model = modelObj;

			// The weapon type is the id divided by 10000 with integer division; for example, id
			// 30512 gives type 3. A double sword adds a second model, and the two models are
			// turned +40 and -40 degrees around the vertical axis.
			Refer.WeaponType weaponType = (Refer.WeaponType)(item.id / 10000);
			if (weaponType == Refer.WeaponType.DoubleSword)
			{
				modelObj.transform.localRotation = Quaternion.Euler(0, 40, 0);
				modelObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(WeaponModel.GetModelPath((int)item.id, true)), GetCenterPosition(), Quaternion.identity);
				modelObj.transform.parent = itemObj.transform;
				modelObj.transform.localRotation = Quaternion.Euler(0, -40, 0);
				modelObj.transform.localPosition = Vector3.zero;
				modelObj.transform.localScale = Vector3.one;
				dropItem.model2 = modelObj;
			}

			// The light-up effect sits 0.5 units along the 3D camera root's forward direction, or
			// world forward when there is no root.
			var dropDirection = Vector3.forward;
			if(Singleton<CameraManager>.I.root3D != null) {
				dropDirection = Singleton<CameraManager>.I.root3D.transform.forward;
			}

			var objLight = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity));
			objLight.transform.parent = itemObj.transform;
			objLight.transform.localPosition = dropDirection * 0.5f;
			objLight.transform.localScale = Vector3.one;
		}
		break;
		case Refer.ItemType.TownDecoration: {
				itemObj = new GameObject("DropDecoration");
				dropItem = itemObj.AddComponent<DropItem>();
				dropItem.Init();
			// The decoration id is padded to four digits, so id 12 loads the model path for
			// "deco_0012".
			var modelObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(BuildingModel.BuildingInfo.GetModelPath("deco_"+item.id.ToString("0000"))), GetCenterPosition(), Quaternion.identity);
				modelObj.transform.parent = itemObj.transform;
				modelObj.transform.localPosition = Vector3.zero;
				modelObj.transform.localScale = Vector3.one;
				dropItem.model = modelObj;

				var dropDirection = Vector3.forward;
				if(Singleton<CameraManager>.I.root3D != null) {
					dropDirection = Singleton<CameraManager>.I.root3D.transform.forward;
				}

				var objLight = ((GameObject)Instantiate(Resources.Load("Common/Prefabs/DropItemLightUp"), GetCenterPosition(), Quaternion.identity));
				objLight.transform.parent = itemObj.transform;
				objLight.transform.localPosition = dropDirection * 0.5f;
				objLight.transform.localScale = Vector3.one;
			}
			break;
		case Refer.ItemType.Item:
		{
			int debrisItem = 0;
			// extra is parsed as an int, and unparsable text counts as 0. Two specific values pick
			// fixed debris prefabs, and any other value loads the model for item.id.
			if(!int.TryParse(item.extra, out debrisItem))debrisItem = 0;
			
			if( debrisItem == 97 ) {
				itemObj = (GameObject)Instantiate(Resources.Load("Resources_CN/Item/Item_Debris_Chara"), GetCenterPosition(), Quaternion.identity);
			}
			else if( debrisItem == 98 ) {
				itemObj = (GameObject)Instantiate(Resources.Load("Resources_CN/Item/Item_Debris_Weapon"), GetCenterPosition(), Quaternion.identity);
			}
			else {
				// アイテムドロップ
				itemObj = (GameObject)Instantiate(Singleton<ResourceManager>.I.Load(ItemModel.GetModelPath((int)(item.id))), GetCenterPosition(), Quaternion.identity);
			}
			dropItem = itemObj.AddComponent<DropItem>();
			dropItem.Init();
			dropItem.model = itemObj;
		}
		break;
		case Refer.ItemType.Sp:
			itemObj = (GameObject)Resources.Load("Item/Prefabs/SphereSP");
			itemObj = Singleton<CachedObjectManager>.I.BorrowObject(itemObj).gameObject;
			itemObj.transform.position = GetCenterPosition();
			itemObj.transform.rotation = Quaternion.identity;
			// Sp and Hp spheres worth 10 or more are shown at double their current scale.
			if(item.num >= 10) {
				itemObj.transform.localScale *= 2f;
			}
			break;
		case Refer.ItemType.Hp:
			itemObj = (GameObject)Resources.Load("Item/Prefabs/SphereHP");
			itemObj = Singleton<CachedObjectManager>.I.BorrowObject(itemObj).gameObject;
			itemObj.transform.position = GetCenterPosition();
			itemObj.transform.rotation = Quaternion.identity;
			if(item.num >= 10) {
				itemObj.transform.localScale *= 2f;
			}
			break;
		case Refer.ItemType.None:
			break;
		}

		// None, Other1 and any unhandled type create no object and stop here.
		if(itemObj == null) return;

		if(Singleton<InGameManager>.IsValid()) {
			itemObj.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		}
		// The position is set again after reparenting, and the DropItem component found, if any,
		// receives the item data.
		itemObj.transform.position = GetCenterPosition();
		DropItem p = itemObj.GetComponent<DropItem>();
		if(p != null) {
			p.m_Item = item;
		}
		if(Singleton<StageManager>.IsValid()) {
			Singleton<StageManager>.I.dropItems.Add(p);
		}
	}

	/// <summary>
	/// The base score is 0, so DropItems adds nothing in time attack unless a subclass overrides
	/// this.
	/// </summary>
	virtual public float GetTimeAttackScoreValue() {
		return 0f;
	}

	virtual public float GetTimeAttackMinusScoreValue() {
		return 0f;
	}
	
	public void DropTimeAttackScore(float addScore, Vector3 start3DPos) {
		// Needs an InGameManager; it adds the score to the remaining time and plays its UI from
		// the given 3D position.
		Singleton<InGameManager>.I.TimeAttackRestTime += addScore;
		Singleton<InGameManager>.I.InGameUI.PlayTimeAttackScoreTime(addScore, start3DPos);
	}

	/// <summary>
	/// 半径を返す
	/// </summary>
	/// <returns>半径</returns>
	virtual public float GetRadius() {
		// Cached in _radius once computed, since any value above -0.01 counts as cached; only
		// sphere, capsule and box colliders fill the cache. With no collider the result is 0.
		if (this.collider != null) {
			if (_radius > -0.01f) {
				return _radius;
			}
			else {
				Type type = collider.GetType();

				if(type == typeof(SphereCollider)) {
					SphereCollider tmp = this.collider as SphereCollider;
					_radius = tmp.radius;
				} else if(type == typeof(CapsuleCollider)) {
					CapsuleCollider tmp = this.collider as CapsuleCollider;
					_radius = tmp.radius;
				} else if(type == typeof(BoxCollider)) {
					BoxCollider tmp = this.collider as BoxCollider;
					Vector3 size = tmp.size;
					size.y = 0;
					_radius = size.magnitude * 0.5f;
				}

				return _radius;
			}
		}

		return 0f;
	}
	/// <summary>
	/// Negative infinity marks "not computed yet" for GetRadius.
	/// </summary>
	private float _radius = float.NegativeInfinity;

	/// <summary>
	/// 子供階層のトランスフォームから指定された名前を持ったトランスフォームを探してくる
	/// </summary>
	static public Transform FindTransformInChildren(Transform parent, string name) {
		// Skips the parent itself and returns the first active descendant with the name. The
		// parameterless GetComponentsInChildren already lists every active descendant, so the
		// recursion only re-searches subtrees the loop would reach anyway.
		foreach (Transform t in parent.GetComponentsInChildren<Transform>()) {
			if (parent == t) {
				continue;
			}

			if (t.name == name) {
				return t;
			}

			// 再帰的に
			Transform temp = FindTransformInChildren(t, name);
			if (temp != null) {
				return temp;
			}
		}

		return null;
	}

	/// <summary>
	/// 武器属性利用時のダメージの効能を取得
	/// </summary>
	/// <param name="weaponType">Target's weapon.</param>
	virtual public DamageData.Efficacy GetDamageEfficary(Refer.WeaponAttribute weaponType) {
		// Base objects treat every weapon attribute as normal efficacy.
		return DamageData.Efficacy.Normal;
	}

	/// <summary>
	/// 攻撃をヒットしたときが呼ばれる
	/// </summary>
	/// <param name="other">攻撃対象StageObject</param>
	virtual public void OnHitAttack(StageObject other) { }

	/// <summary>
	/// オブジェクトのデフォルトシェーダー設定 (セルシェーダー)
	/// </summary>
	virtual public void SetupDefaultShader() { }

	/// <summary>
	/// オブジェクトのターゲットシェーダー設定 (リム)
	/// </summary>
	virtual public void SetupTargetShader() { }

	/// <summary>
	/// オブジェクトのマニュアルターゲットシェーダー設定 (リム)
	/// </summary>
	virtual public void SetupManualTargetShader() { }

	/// <summary>
	/// このオブジェクトがステルスしているときのシェーダー
	/// </summary>
	virtual public void SetupStealthShader() { }
	
	/// <summary>
	/// Coopイベントを処理
	/// 処理できなければfalse
	/// </summary>
	virtual public bool HandleCoopEvent(Coop_Model_Base model) {
		// Only DAMAGE packets are handled, and they return true in every mode; any other packet
		// type returns false so the caller can try elsewhere.
		switch(model.packet_type){
		case PACKET_TYPE.DAMAGE:
			// ダメージを受けた
			Coop_Model_Damage model_dmg = (Coop_Model_Damage) model;
			DamageData dmg = model_dmg.ConvertToDamageData();
			
			// The owner runs the full Damage path, which broadcasts again while coop is active,
			// then applies drain with its own result. Every other mode evaluates the received
			// damage directly, applies drain and runs the death check itself.
			if(IsOriginal){	// orignal はダメージ計算を行って 値を送る
				int localDamageValue = Damage(dmg);
				
				HandleCoopUpdateDorain(dmg, localDamageValue);
			}else{	// Mirror は結果だけをうけとり、ダメージ表示をして、やられモーションをする
				int hostDamageValue = EvaluateDamageData(dmg);
				
				HandleCoopUpdateDorain(dmg, hostDamageValue);
				
				UpdateDie(dmg);
			}
			
			return true;
		default:
			break;
		}
		
		return false;
	}
	
	void HandleCoopUpdateDorain(DamageData damage, int damageValue){
		// A drain skill id above 0 takes precedence over the hit's skill id; for example,
		// DrainSkillId 0 and SkillId 12 use skill 12.
		int skillId = damage.DrainSkillId <= 0 ? damage.SkillId :damage.DrainSkillId;
		
		if( ! ActionSkillTable.Datas.ContainsKey(skillId) )	return;
		ActionSkillTable.Data skillData = ActionSkillTable.Datas[skillId];
		
		// Only the skill's first attack id is looked up, and the hit index must be inside that
		// attack's hit list; a missing table entry or an out-of-range index skips drain
		// altogether.
		if( ! AttackTable.Datas.ContainsKey(skillData.attackIds[0]) )	return;
		AttackTable.Data atkData = AttackTable.Datas[skillData.attackIds[0]];
		
		if( damage.HitId < atkData.hitDatas.Count){
			UpdateDrain( damage.Attacker, atkData.hitDatas[damage.HitId], damageValue);
			UpdateDrainSp( damage.Attacker, atkData.hitDatas[damage.HitId], damageValue);
		}
	}
	
	/// <summary>
	/// Empty drain hooks for subclasses, given the attacker, the hit data and the damage dealt.
	/// </summary>
	virtual protected void UpdateDrain(StageObject attacker, AttackTable.HitData hit, int damageValue){
	}
	
	virtual protected void UpdateDrainSp(StageObject attacker, AttackTable.HitData hit, int damageValue){
	}

	/// <summary>
	/// 弾の生成
	/// </summary>
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, float rotateY, string name, Vector3 offset, int attackValue, int hit, bool chaseFlag = false) {
		// Fires only inside a PvP or in-game scene.
		if(!Singleton<PvpManager>.IsValid() && !Singleton<InGameManager>.IsValid()) {
			return null;
		}

		// 弾の設定
		if (type < 0 || Singleton<GlobalDataManager>.I.projectileWeapons.Count <= type) {
			return null;
		}

		// 弾設定用情報をマスタから取得取得
		GlobalDataManager.ProjectileWeapon projWeapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == type);
		if (projWeapon == null) {
			return null;
		}
		
		Vector3 startPos = Vector3.zero;
		Transform startTransform = myTransform;
		// Without a named transform, w = 0 makes the offset a direction that is rotated and scaled
		// but not translated. It is then added to the centre or to the position, depending on
		// isStartCenter.
		if(string.IsNullOrEmpty(name)){
			// 行列計算
			Vector4 offsetV = myTransform.localToWorldMatrix * ( new Vector4(offset.x, offset.y, offset.z, 0.0f));
			if(projWeapon.isStartCenter) {
				startPos = GetCenterPosition() + new Vector3(offsetV.x, offsetV.y, offsetV.z);
			} else {
				startPos = myTransform.position + new Vector3(offsetV.x, offsetV.y, offsetV.z);
			}
		}
		else{
			// With a named transform, w = 1 treats the offset as a point in that transform's local
			// space, so the product is already the world start position, and that transform is
			// passed on as the start transform.
			startTransform = SearchTransform(name);
			
			Vector4 offsetV = startTransform.localToWorldMatrix * (new Vector4(offset.x, offset.y, offset.z, 01.0f));
			
			startPos = new Vector3(offsetV.x, offsetV.y, offsetV.z);
		}
		
		return Shoot(hitData, type, speed, startPos, rotateY, attackValue, hit, startTransform, chaseFlag);
	}

	/// <summary>
	/// 弾の生成
	/// </summary>
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, Vector3 startPos, float rotateY, int attackValue, int hit, Transform startTransform, bool chaseFlag = false) {
		// 弾設定用情報をマスタから取得取得
		GlobalDataManager.ProjectileWeapon projWeapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == type);
		// The direction comes from own rotation in manual mode, from aiming at a live target's
		// weak point otherwise, and from own rotation when there is no live target. rotateY is
		// then applied as an extra yaw, so 15 turns the shot 15 degrees about the vertical axis.
		if (projWeapon == null) {
			return null;
		}

		Quaternion startDirection = Quaternion.identity;

		bool isExistTarget = false;

		// 回転量計算
		if( TargetObject != null )
		{
			if( TargetObject.IsAlive() )
				isExistTarget = true;
		}

		// 角度計算
		if(IsManualDirection) {
			// マニュアル操作時
			startDirection = myTransform.rotation * Quaternion.Euler(0, rotateY, 0);
		} else if( isExistTarget ) {
			// ターゲットオブジェクト方向に発射
			Vector3 targetPos = TargetObject.GetWeakPointPosition(this);
			Vector3 diff = targetPos - startPos;
			// Horizontal projectiles drop the height difference so they aim level; without
			// isTargetDirection the target only matters for choosing this branch, and the shot
			// still follows the object's own rotation.
			if(projWeapon.isHorizontal) {
				diff.y = 0;
			}
			Quaternion dirRot = projWeapon.isTargetDirection ? Util.LookRotation(diff) : myTransform.rotation;
			startDirection = dirRot * Quaternion.Euler(0, rotateY, 0);
		} else {
			// 自分自身の向きに発射
			startDirection = myTransform.rotation * Quaternion.Euler(0, rotateY, 0);
		}

		return Shoot(hitData, type, speed, startPos, startDirection, attackValue, hit, startTransform, chaseFlag);
	}

	/// <summary>
	/// 弾の生成
	/// </summary>
	public BulletController Shoot(AttackTable.HitData hitData, int type, float speed, Vector3 startPos, Quaternion startDirection, int attackValue, int hit, Transform startTransform, bool chaseFlag = false) {
		// The weapon data is looked up again here because this overload can be called directly.
		GlobalDataManager.ProjectileWeapon projWeapon = Singleton<GlobalDataManager>.I.projectileWeapons.Find(o => o.burretId == type);
		if (projWeapon == null) {
			return null;
		}

		// 生成
		UnityEngine.Object asset = null;
		GameObject projObj = null;
		// A negative prefab id builds a bare object at the origin with a non-gravity rigidbody and
		// a trigger box. Its height comes from the player info, and no start position or rotation
		// is applied here.
		if( projWeapon.prefabId < 0 ) {
			projObj = ( new GameObject( "wep_blt_" + projWeapon.prefabId ) );
			Rigidbody rigid = projObj.AddComponent<Rigidbody>();
			rigid.useGravity = false;
			BoxCollider box      = projObj.AddComponent<BoxCollider>();
			box.isTrigger        = true;
			Vector3      size    = box.size;
			size.y               = Singleton<GlobalDataManager>.I.m_Player.info.bulletColliderSizeY;
			box.size             = size;
		}
		else {
			// The bullet prefab loads from resources or from the bundled asset; a missing bundle
			// or asset returns null before anything is added to bullets.
			if(!NetworkManager.UseAssetBundle){
				string path = AssetModel.WeaponBullet.GetAssetPath(projWeapon.prefabId);
				asset = Singleton<ResourceManager>.I.Load(path);
			}
			else{
				AssetModel assetModel = Singleton<ResourceManager>.I.GetAssetModel( AssetModel.WeaponBullet.GetUnionAssetPath() );
				if(assetModel == null){
					return null;
				}
				asset = assetModel.assetBundle.Load( AssetModel.WeaponBullet.GetAssetPath(projWeapon.prefabId) );
			}

			if(asset == null){
				return null;
			}
			projObj = ((GameObject)Instantiate(asset, startPos, startDirection));
		}
		// Tracked so that OnDestroy removes it along with this object.
		bullets.Add(projObj);

		if( Singleton<PvpManager>.IsValid() ) {
			projObj.transform.parent = Singleton<PvpManager>.I.fieldRoot.transform;
		} else if( Singleton<InGameManager>.IsValid() ) {
			projObj.transform.parent = Singleton<InGameManager>.I.objectRoot.transform;
		}

		// 使用者のレイヤーから弾のレイヤーを決定
		int myLayer = gameObject.layer;
		if( myLayer == LayerMask.NameToLayer( "Monster" ) ) {
			projObj.layer = LayerMask.NameToLayer( "MonsterAction" );
		} else if( myLayer == LayerMask.NameToLayer( "Player" ) ||
				   myLayer == LayerMask.NameToLayer( "Friend" ) ) {
			projObj.layer = LayerMask.NameToLayer( "PlayerAction" );
		} else if( myLayer == LayerMask.NameToLayer( "StageObject" )  ||
				   myLayer == LayerMask.NameToLayer( "BreakableStageObject" ) ) {
			projObj.layer = LayerMask.NameToLayer( "StageAction" );
		}		

		// スクリプトアタッチ
		BulletController bulletController = null;
		if( !string.IsNullOrEmpty(projWeapon.scriptName) ) {
			// The controller type is added by name; the chase listener is attached only when the
			// shooter is a Player and chaseFlag is set.
			bulletController = (BulletController)projObj.AddComponent(projWeapon.scriptName);
			bulletController.SetupBulletController(this, speed, attackValue, hitData);

			if(chaseFlag){
				Player _player = this as Player;
				if(_player != null){
					PlayerChaseBulletListener projectileListener = gameObject.AddComponent<PlayerChaseBulletListener>();
					projectileListener.Setup(_player,bulletController);
				}
			}
		}
		// A weapon without a usable script yields no bullet, so the object is untracked,
		// destroyed, and null is returned.
		if( bulletController == null ) {
			bullets.Remove(projObj);
			Destroy(projObj);
			return null;
		}
		// 直近のスキルIDを登録する
		bulletController.SkillId = GetCurrentSkillId();
		bulletController.AttackId = hitData.attackId;

		// An attack collision is attached only when the weapon defines no bursts; with bursts,
		// none is added here.
		if( !projWeapon.Bursts.Any() ) {
			var ac      = projObj.AddComponent<AttackCollision>();
			bulletController.attackCollision = ac;
			SetupShootAttackCollision(ac, projWeapon.lifeTime, hitData, attackValue, hit);
		}

		// SE
		if(!string.IsNullOrEmpty(projWeapon.se)) {
			Singleton<SoundManager>.I.PlaySE(projWeapon.se, false, 0f, false);
		}

		if( projWeapon.isTrail ){
			GameObject trailObj = ((GameObject)GameObject.Instantiate(Resources.Load("Common/Prefabs/ArrowTrail")));
			trailObj.SetActive(true);
			trailObj.transform.parent = projObj.transform;
			trailObj.transform.localPosition = Vector3.zero;
			trailObj.transform.localScale = Vector3.one;
		}
		
		// Setup runs last, after the collision, sound and trail are in place; then IsShoot is
		// raised.
		bulletController.Setup(projWeapon, startTransform);
		
		IsShoot = true;
		
		return bulletController;
	}

	/// <summary>
	/// AI用に現在のスキルIDを取得
	/// </summary>
	protected int GetCurrentSkillId() {

		// Returns -1 when there is no context, no current state, or a state that is not a
		// CharacterStateAction.
		if( StateContext == null ) {
			return -1;
		}

		if( StateContext.CurrentState == null ) {
			return -1;
		}

		var ai      = StateContext.CurrentState as CharacterStateAction;
		if( ai == null ) {
			return -1;
		}

		// スキルID獲得
		return ai.SkillId;
	}

	/// <summary>
	/// 矢の攻撃判定
	/// </summary>
	private void SetupShootAttackCollision(AttackCollision ac, float acLifeTime, AttackTable.HitData hitData, int attackValue, int hit) {
		// Marks the collision as a flying attack owned by this object, then gives it the lifetime,
		// attack value and hit value.
		ac.attack.IsFlying = true;
		ac.SetupAttacker(this);
		ac.hit = hitData;
		ac.SetCollisionData(acLifeTime, attackValue, hit);
	}

	/// <summary>
	/// このオブジェクトから見て、引数のターゲットが、指定されたタイプの関係性にあるか判定する
	/// キャラクタ以外のカテゴリから呼ばれたときは、無視する
	/// </summary>
	public bool IsMatchedRerationShip(StageObject target, Relationship.Type type) {
		// Uses this object's own TeamID as the viewing side.
		return IsMatchedRerationShip( target, type, TeamID );
	}

	/// <summary>
	/// このオブジェクトから見て、引数のターゲットが、指定されたタイプの関係性にあるか判定する
	/// </summary>
	public static bool IsMatchedRerationShip(StageObject target, Relationship.Type type, int teamId) {
		// Non-Character targets match no relationship. A same-team non-NPC is a Friend, and
		// everyone else, including same-team NPCs, is an Enemy. For example, team 1 looking at a
		// team-1 NPC gets Enemy.
		var targetChar = target as Character;
		if( targetChar != null ) {
			var targetType = (teamId == targetChar.TeamID) && !targetChar.IsNPC ? Relationship.Type.Friend : Relationship.Type.Enemy;
			if( type == targetType ) {
				return true;
			}
		}

		return false;
	}

	virtual protected void OnDrawGizmos() {
		// 状態デバッグ用
		if( StateContext != null ) {
			// Delegates gizmo drawing to the state context when one is set.
			StateContext.OnDrawGizmos();
		}
	}

	/// <summary>
	/// 上にUIで出ているネームを消したり戻したりするメソッド
	/// 主にシネマティックをやるときに使用
	/// </summary>
	public void SetActiveUIName(bool isVisible){
		// Safe to call before any name UI exists; it does nothing then.
		if(nameOverhead != null && nameOverhead.gameObject != null){
			nameOverhead.gameObject.SetActive(isVisible);
		}
	}
	/// <summary>
	/// 回復データを作成する
	/// スキルに、"攻撃力依存の回復のスキル"が存在するので設定した
	/// </summary>
	/// params
	///  AttackTable.HitData hit -> skill の hitdatas[i] をいれる
	///  bool isDrawFont -> 見えない回復スキルの時は false にすればいい
	virtual public HealData CreateHealData(AttackTable.HitData hit, float upRate, bool isDrawFont) {
		// Passes the stored attack value, so heals can scale with attack, and fixes the last two
		// arguments at 0.
		return new HealData(this.attackValue, hit, upRate, isDrawFont, 0f, 0);
	}

	virtual public SpHealData CreateSpHealData(AttackTable.HitData hit, float upRate, bool isDrawFont, StageObject attacker) {
		// Like CreateHealData, the SP variants build their data from the current attack value, the
		// hit data and upRate.
		return new SpHealData(attackValue, hit, upRate, isDrawFont, attacker);
	}
	
	virtual public SpDamageData CreateSpDamageData(AttackTable.HitData hit, float upRate, bool isDrawFont, Vector3 attackerPosition)
	{
		return new SpDamageData(attackValue, hit, upRate, isDrawFont, attackerPosition);
	}

	/// <summary>
	/// Maps skill id to the computed AI attack value; the AttackValue setter clears it whenever the
	/// attack changes.
	/// </summary>
	protected Dictionary<int, int> _cachedSkillAttackValueDic = new Dictionary<int, int>();
	/// <summary>
	/// AI戦闘用攻撃力計算
	/// </summary>
	virtual public int GetCachedSkillAttackValueForAI(ActionSkillTable.Data asData) 
	{
		int _skillId = asData.skillId;
		
		// For example, the first request for skill 5 computes and stores its value, and later
		// requests return the stored one until the attack value changes.
		if(_cachedSkillAttackValueDic.ContainsKey(_skillId))
			return _cachedSkillAttackValueDic[_skillId];

		// Only the current attack value and the skill data vary; the other arguments are passed as
		// 0.
		int _attackvalue = ActionSkillTable.CalculateAttackValueForAI( AttackValue, 0, asData, 0, 0);
		
		_cachedSkillAttackValueDic[_skillId] = _attackvalue;
			
		return _attackvalue;
	}


	public void ClearCachedSkillAttackValueForAI() 
	{	
		// Called by the AttackValue setter, and public so that other changes to attack inputs can
		// clear stale values.
		_cachedSkillAttackValueDic.Clear();
	}

	/// <summary>
	/// 越えダメージを記録する
	/// </summary>
	/// <param name="overDamage">Over damage.</param>
	public void UpdateOverDamageStatistics( int overDamage ) {
		// Overkill is added to the game result total only while an InGameManager exists.
		if(Singleton<InGameManager>.IsValid()){
			var result = Singleton<InGameManager>.I.result;
			result.TotalPlayOverDamageNum += overDamage;
		}
	}

	/// <summary>
	/// ミミックっぽいか判定する。
	/// 現在はモンスターのみ判定する。
	/// </summary>
	virtual public bool IsMimicry(Character finder) {
		// Base objects never look like mimics to any finder.
		return false;
	}

	/// <summary>
	/// ステルス属性かどうかを取得する。
	/// </summary>
	/// <returns><c>true</c>, if stealth was ised, <c>false</c> otherwise.</returns>
	virtual public bool IsStealth() {
		// Base objects are never stealthed.
		return false;
	}

	/// <summary>
	/// 同座標の animation を返す
	/// </summary>
	/// <returns>あったら返す、無かったら null</returns>
	public Animation GetAnimation() {
		// Returns null when no Animation component sits on this game object.
		return GetComponent<Animation>();
	}

	public void SetupIcon(UI_Life.IconType icon){
		// No-op until SetupHpBar has created the bar.
		if(null == hpBar) {
			return;
		}
		hpBar.SetupIcon(icon);
	}

	/// <summary>
	/// 攻撃対象の優先度スコアを返す.
	/// 小さい場合がターゲットする優先度が高い。
	/// </summary>
	/// <returns>The priority score.</returns>
	public virtual float GetPriorityScore () { return 0; }
	
	/// <summary>
	/// 攻撃テーブルのデータを返す.
	/// </summary>
	/// <returns>[null の場合有り]</returns>
	public virtual AttackTable.Data getAttackTableData () { return null; }
}
