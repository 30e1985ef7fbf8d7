/*
 * Defines a scene character's shared runtime state and its per-frame loop: movement speeds and
 * direction, a hate list, status buff and debuff math, a per-status bad-status-killer table,
 * animation clip registration, enemy stat setup and bullet firing. Awake builds a trigger capsule
 * with a rigidbody around the body and seeds the default speeds, then Start gathers the toon
 * renderers that later frames tint and outline. Each Update runs the controller's thinking, counts
 * down the just-touch timer and, only while a state is active, advances ailments, position and
 * color. LateUpdate sizes every toon outline from camera distance, and SetHitFlash tweens those
 * same renderers.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Network;
using UnityEngine;

public partial class Character : StageObject
{
	protected const float LabelHeight = 1f;

	/// <summary>
	/// Alpha is zero in both flash colors, so only the RGB channels carry the tint.
	/// </summary>
	protected static UnityEngine.Color attackFlashColor = new UnityEngine.Color(0.75f, 0f, 0f, 0f);

	protected static UnityEngine.Color alwaysHitAttackFlashMulColor = new UnityEngine.Color(1f, 0.5f, 0.5f);

	protected int groupID;

	protected Transform rootTransform;

	protected CharacterManager characterManager;

	public CharacterController characterController;

	public ControllerBase controller;

	[SerializeField]
	protected List<GameObject> shadows = new List<GameObject>();

	[SerializeField]
	protected List<GameObject> rootShadows = new List<GameObject>();

	private ActingActionMode m_ActingAction;

	private Vector3 _moveDirection = Vector3.zero;

	private float rotateSpeed = 10f;

	public List<string> animationNames = new List<string>();

	[NonSerialized]
	public InGameManager.Enemy stageEnemyData;

	[NonSerialized]
	public AttackTable.Data currentAttack;

	protected bool isLookDamage = true;

	private bool isGravity = true;

	protected float AddSpeedRate;

	protected float AddHpEnoughSpeedRate;

	protected float m_MoveSpeedCoefficient;

	protected static UnityEngine.Color defaultOutlineColor = new Color32(64, 34, 17, 255);

	public string currentAnimationName;

	[HideInInspector]
	public Transform statusTransform;

	[HideInInspector]
	public float baseScale = 1f;

	[HideInInspector]
	public bool isDamage;

	/// <summary>
	/// Hate entries are matched by their StageObject key through a linear search; the initial
	/// capacity of 40 only presizes the list.
	/// </summary>
	private List<HateWrapper> hates = new List<HateWrapper>(40);

	private Vector3 prevVelocity = Vector3.zero;

	protected bool isSlipping;

	protected StatusAilments statusAilments;

	protected MonsterTable.Data monsterData;

	protected XorInt baseAttackValue;

	protected XorInt baseDefenseValue;

	protected XorInt baseHit;

	protected XorInt baseAgi;

	private List<StageObject> deleteList = new List<StageObject>();

	static int totalAttackCount;

	protected float justTouchAttackLimit;

	protected JustDodgeCollider m_JustDodgeCollider;

	public float JustDodgeColliderSizeUpRate;

	private Dictionary<Material, Shader> materialShaderMap = new Dictionary<Material, Shader>();

	public Color StealthMainColor;

	public float StealthMainColorAlpha = 0.4f;

	public float StealthOutlineAlpha = 0.5f;

	public float BuffTimeUpRate;

	public float BuffTimeUpValue;

	public float BuffBoostRate;

	public float OrchestraBuffBoostRate;

	protected float sensorUpValueForAction;

	public float HealUpRate;

	public int HealUpValue;

	/// <summary>
	/// One slot per status id, 105 in all, the same size as statusList; InitBadStatusKiller zeroes
	/// every slot.
	/// </summary>
	protected float[] BadStatusKiller = new float[105];

	protected bool m_HasBadStatusKiller;

	[SerializeField]
	private int resurrectionCount;

	protected StageObject ownerHandlingTargetObject;

	public FookShotTarget FookTarget;

	public bool IsBlockOverrideSpeed;

	public bool IsCanTouchAndLookTarget;

	public bool IsNowUserTouching;

	public float BeforeSetSpeed;

	private int targetId;

	private bool isNPC;

	public int GroupID
	{
		get
		{
			return this.groupID;
		}
		set
		{
			this.groupID = value;
		}
	}

	public GameObject ShadowRoot { get; set; }

	public AngleArea SensorArea { get; set; }

	public Vector3 TargetPosition { get; set; }

	public UnityEngine.Quaternion TargetRotate { get; set; }

	public Weapon EquipWeapon { get; set; }

	public ActingActionMode ActingAction
	{
		get
		{
			return m_ActingAction;
		}
		set
		{
			m_ActingAction = value;
		}
	}

	public bool IsActingAction()
	{
		return ActingActionMode.None != ActingAction;
	}

	public bool IsSkillPlaying { get; set; }

	public MoveStateType MoveState { get; set; }

	public Action<Character, bool> DepopCharacter { get; set; }

	public Vector3 MoveDirection
	{
		get
		{
			return this._moveDirection;
		}
		set
		{
			this._moveDirection = value;
			// Assigning any direction, even a zero vector, marks the direction valid again.
			this.IsInvalidDirection = false;
		}
	}

	public bool IsInvalidDirection { get; set; }

	public float MoveSpeed { get; set; }

	public float RotateSpeed
	{
		get
		{
			return this.rotateSpeed;
		}
		set
		{
			this.rotateSpeed = value;
		}
	}

	public bool IsGravity
	{
		get
		{
			return this.isGravity;
		}
		set
		{
			this.isGravity = value;
		}
	}

	public float MoveSpeedCoefficient
	{
		get
		{
			// The combined rate is floored at 0.1 so stacked slowdowns never stop or reverse
			// movement: AddSpeedRate -0.5 plus AddHpEnoughSpeedRate -0.6 gives 1 - 1.1 = -0.1,
			// raised to 0.1, so a base coefficient of 1 yields 0.1.
			var speedRate = Math.Max(0.1f, 1f + AddSpeedRate + AddHpEnoughSpeedRate);
			return m_MoveSpeedCoefficient * speedRate;
		}
		set
		{
			m_MoveSpeedCoefficient = value;
		}
	}

	public float WalkSpeed { get; set; }

	public float RunSpeed { get; set; }

	public int DamageNum { get; set; }

	public bool IsMoveEnd { get; set; }

	public List<HateWrapper> HateMap
	{
		get
		{
			return this.hates;
		}
	}

	public bool ContainsHateMap(StageObject key)
	{
		// Compares keys by reference and stops at the first match.
		return this.hates.Find(h => h.Key == key) != null;
	}

	public void RemoveFromHateMap(StageObject key)
	{
		// Only the first entry with this key is removed; any later duplicate stays in the list.
		int index = this.hates.FindIndex(h => h.Key == key);
		if (index >= 0)
		{
			this.hates.RemoveAt(index);
		}
	}

	public UnityEngine.Vector3 PushVelocity { get; set; }

	public FieldCamera MainCamera { get; set; }

	public bool IsNoDamage { get; set; }

	public float NoDamageTimer { get; set; }

	public bool IsNonTarget { get; protected set; }

	public int Race { get; private set; }

	public int Race2 { get; private set; }

	public int Race3 { get; private set; }

	public float AddHateRatio { get; protected set; }

	public float AddHatePlus { get; protected set; }

	public UnityEngine.Vector3 InitialTransformScale { get; private set; }

	public float JustTouchAttackTime { get; set; }

	public float GetBuffTime(float time)
	{
		// The rate scales the duration first and the flat value is added afterwards: 10 seconds
		// with rate 0.2 and value 3 gives 10 * 1.2 + 3 = 15.
		return time * (1 + this.BuffTimeUpRate) + this.BuffTimeUpValue;
	}

	public float BadStatusAddUpRate { get; set; }

	public bool IsXiaoXin { get; set; }

	public virtual float GetHealUpRate()
	{
		float statusUpRate = 0f;
		// The HealUp status adds to the rate only when its hit type is Rate or MaxHpRateFix; a
		// flat-value HealUp goes through GetHealUpValue instead.
		if (IsStatusUpRate(Refer.Status.HealUp))
		{
			statusUpRate += GetStatusUpRate(Refer.Status.HealUp);
		}
		return this.HealUpRate + statusUpRate;
	}

	public int GetHealUpValue()
	{
		int statusUpValue = 0;
		// This is the complement of GetHealUpRate, so one HealUp status never adds to both the
		// rate and the flat value; AttackValue is only used as the base when the status is
		// rate-typed, and here that branch is excluded.
		if (!IsStatusUpRate(Refer.Status.HealUp))
		{
			statusUpValue += GetStatusUpValue(this.AttackValue, Refer.Status.HealUp);
		}
		return this.HealUpValue + statusUpValue;
	}

	public override bool HasBadStatusKiller
	{
		get
		{
			return this.m_HasBadStatusKiller;
		}
		set
		{
			this.m_HasBadStatusKiller = value;
		}
	}

	protected virtual void InitBadStatusKiller()
	{
		this.HasBadStatusKiller = false;
		for (int i = 0; i < 105; i++)
		{
			this.BadStatusKiller[i] = 0f;
		}
	}

	public override float GetBadStatusKillerAmp(int statudId)
	{
		if (this.BadStatusKiller == null)
		{
			return 0f;
		}
		// Ids at or above 105 fall outside the table and read as no amplification.
		if (statudId < 105)
		{
			return this.BadStatusKiller[statudId];
		}
		return 0f;
	}

	public virtual bool IsAttractEnabled
	{
		get
		{
			return true;
		}
	}

	public int ResurrectionCount
	{
		get
		{
			return this.resurrectionCount;
		}
		set
		{
			this.resurrectionCount = value;
		}
	}

	public StageObject OwnerHandlingTargetObject
	{
		get
		{
			return ownerHandlingTargetObject;
		}
		set
		{
			ownerHandlingTargetObject = value;
		}
	}

	public int TargetId
	{
		get
		{
			return this.targetId;
		}
		set
		{
			this.targetId = value;
		}
	}

	public bool IsNPC
	{
		get
		{
			return this.isNPC;
		}
		set
		{
			this.isNPC = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// The scale is captured before anything else in the character can change it, so
		// InitialTransformScale holds the authored scale.
		this.InitialTransformScale = this.myTransform.localScale;
		this.isUpdateOutline = true;
		// The coefficient must be set before the two speeds below are derived; with both add rates
		// still zero the multiplier is 1, so both speeds start at 1.5.
		this.MoveSpeedCoefficient = 1f;
		this.WalkSpeed = 1.5f * this.MoveSpeedCoefficient;
		this.RunSpeed = 1.5f * this.MoveSpeedCoefficient;
		this.TargetRotate = UnityEngine.Quaternion.identity;
		this.MoveState = MoveStateType.Stop;
		this.characterManager = Singleton<CharacterManager>.I;
		this.characterController = this.SetupCharacterController();
		// A child trigger capsule, slightly larger than the CharacterController (height +0.1,
		// radius ×1.2), lets characters sense each other on the CharacterPusher layer without
		// solid collision.
		var colliderObject = new GameObject("HitForOtherChara");
		colliderObject.transform.parent = myTransform;
		colliderObject.transform.localPosition = UnityEngine.Vector3.zero;
		colliderObject.transform.localScale = UnityEngine.Vector3.one;
		if (null != characterController)
		{
			var collider = colliderObject.AddComponent<CapsuleCollider>();
			collider.isTrigger = true;
			collider.height = characterController.height + 0.1f;
			collider.radius = characterController.radius * 1.2f;
			collider.center = characterController.center;

			colliderObject.gameObject.layer = LayerMask.NameToLayer("CharacterPusher");

			var listner = colliderObject.AddComponent<CharacterPushListener>();
			listner.parentChara = this;
		}
		// The rigidbody is added even when no controller exists and no capsule was created;
		// gravity is off so it does not pull the child object down.
		var rigidbody = colliderObject.AddComponent<Rigidbody>();
		rigidbody.useGravity = false;
		this.IsSkillPlaying = false;
		this.currentAnimationName = string.Empty;
		this.rootTransform = SearchTransform("Root");
		// The defence component is pointed back at this character before the stat and killer
		// tables are initialised.
		defence.defencer = this;
		SetStatusColor(this, UnityEngine.Color.white);
		Race = 0;
		Race2 = 0;
		Race3 = 0;
		AddHateRatio = 1f;
		AddHatePlus = 0f;
		InitAttenuatorMap();
		this.InitBadStatusKiller();
	}

	protected virtual UnityEngine.CharacterController SetupCharacterController()
	{
		// An existing CharacterController is reused, and one is added only when none is present;
		// subclasses can override this to return something else, including null.
		var cc = this.GetComponent<UnityEngine.CharacterController>();
		if (null == cc)
		{
			cc = this.gameObject.AddComponent<UnityEngine.CharacterController>();
		}
		return cc;
	}

	protected override void Start()
	{
		// Toon renderers are collected before base.Start runs, from both plain and skinned meshes,
		// keeping only those whose shared material the GraphicsManager treats as toon.
		foreach (MeshRenderer renderer in GetComponentsInChildren<MeshRenderer>())
		{
			if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(renderer.sharedMaterial))
			{
				toonRenderers.Add(renderer);
			}
		}
		foreach (SkinnedMeshRenderer renderer in GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			if (Singleton<GraphicsManager>.I.IsToonRenderesMaterial(renderer.sharedMaterial))
			{
				toonRenderers.Add(renderer);
			}
		}
		base.Start();
		if (this.SensorArea != null)
		{
			// Renderers under the sensor area are dropped so that the outline and flash passes
			// leave that area alone.
			foreach (var n in this.SensorArea.gameObject.GetComponentsInChildren<Renderer>())
			{
				toonRenderers.Remove(n);
			}
		}
		if (this.EquipWeapon != null)
		{
			// Weapon types are stored from 1, so 1 is subtracted to index the just-touch limit
			// table from 0.
			int index = (int)this.EquipWeapon.type - 1;
			this.justTouchAttackLimit = Singleton<GlobalDataManager>.I.m_Player.info.justTouchLimit[index];
		}
	}

	protected override void Update()
	{
		if (this.controller != null)
		{
			// The controller thinks only while a stage or a town manager exists; when neither
			// does, the controller is left idle.
			if (Singleton<StageManager>.IsValid())
			{
				this.controller.Thinking();
			}
			else if (Singleton<TownManager>.IsValid())
			{
				this.controller.Thinking();
			}
			// A disabled controller clears any pending just-touch window so it cannot fire later.
			if (!this.controller.enabled)
			{
				this.JustTouchAttackTime = 0f;
				this.SetJustTouchTime(false);
			}
		}
		base.Update();
		if (this.JustTouchAttackTime > 0f)
		{
			// The timer is not clamped, so it can end slightly below zero; callers test it with >
			// 0.
			this.JustTouchAttackTime -= Singleton<TimeManager>.I.DeltaTime3D;
		}
		// With no state context or no current state, everything below is skipped for the frame,
		// including ailments, position, think delay and color.
		if (this.StateContext == null || this.StateContext.CurrentState == null)
		{
			return;
		}
		if (this.statusAilments != null)
		{
			// Ailment timers advance only in an in-game or PvP session.
			if (Singleton<InGameManager>.IsValid() || Singleton<PvpManager>.IsValid())
			{
				this.statusAilments.Update();
			}
		}
		this.UpdatePosition();
		this.UpdateThinkDelayCounter();
		SetMulColor(this.StatusColor);
	}

	protected override void LateUpdate()
	{
		if (!UnityEngine.Application.isPlaying)
		{
			return;
		}
		if (!Singleton<CameraManager>.IsValid())
		{
			return;
		}
		var cameraManager = Singleton<CameraManager>.I;
		if (this.toonRenderers.Count <= 0)
		{
			return;
		}
		if (!this.isUpdateOutline)
		{
			return;
		}
		Camera cam = this.dispCamera;
		if (cam == null)
		{
			cam = cameraManager.root3D;
		}
		if (cam != null)
		{
			// Converts camera distance to a 0–1 depth ratio, which Mathf.Lerp clamps. For example,
			// with near 0.3, far 100.3 and a distance of 50.3, param is 0.5; a min of 0.002 and a
			// max of 0.006 give 0.004, and a field of view of 30 halves that to 0.002.
			float dit = (cam.transform.position - this.myTransform.position).magnitude - cam.nearClipPlane;
			float param = dit / (cam.farClipPlane - cam.nearClipPlane);
			this.outLineSize = Mathf.Lerp(cameraManager.outlineMinDistanceSize, cameraManager.outlineMaxDistanceSize, param);
			this.outLineSize *= cam.fieldOfView / 60f;
		}
		else
		{
			// Without any camera a fixed outline width is used.
			this.outLineSize = 0.003f;
		}
		foreach (var r in this.toonRenderers)
		{
			if (r != null)
			{
				// Reading Renderer.material gives each renderer its own material instance, so the
				// width is set per character rather than on the shared asset.
				r.material.SetFloat("_Outline", this.outLineSize);
			}
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		this.PushVelocity = UnityEngine.Vector3.zero;
	}

	/// <summary>
	/// Status groups kept as static tables so that they are allocated only once for all characters.
	/// </summary>
	private static readonly Refer.Status[] badStatuses = new Refer.Status[]
	{
		Refer.Status.Poison,
		Refer.Status.SpPoison,
		Refer.Status.Freeze,
		Refer.Status.DevilFreeze,
		Refer.Status.Shock,
		Refer.Status.Sleep,
		Refer.Status.SpeedDown,
		Refer.Status.Conversion,
		Refer.Status.Burning,
		Refer.Status.SkillBan,
		Refer.Status.Darkness,
		Refer.Status.Stickiness,
		Refer.Status.Confusion,
		Refer.Status.ChocolateCovered
	};

	private static readonly Refer.Status[] debuffStatuses = new Refer.Status[]
	{
		Refer.Status.AtkDown,
		Refer.Status.DefDown
	};

	private static readonly Refer.Status[] buffBoostableStatuses = new Refer.Status[]
	{
		Refer.Status.SpeedUp,
		Refer.Status.AtkUp,
		Refer.Status.DefUp,
		Refer.Status.HitUp,
		Refer.Status.ElementDamageUp,
		Refer.Status.AttackDrain,
		Refer.Status.Smart,
		Refer.Status.DamageCut,
		Refer.Status.DamageDown,
		Refer.Status.DamageReflection,
		Refer.Status.ElementUp,
		Refer.Status.AttackSpeedUp,
		Refer.Status.HealUp,
		Refer.Status.AtkUpTimes,
		Refer.Status.RaceKillerAdd,
		Refer.Status.SkillAtkUpTimes,
		Refer.Status.SkillSpDownTimes,
		Refer.Status.OrchestraBuff,
		Refer.Status.OrchestraAtkBuff,
		Refer.Status.OrchestraDefBuff,
		Refer.Status.OrchestraSpeedBuff,
		Refer.Status.OrchestraAtkSpeedBuff,
		Refer.Status.OrchestraDamageCutBuff,
		Refer.Status.Transform,
		Refer.Status.CounterAttackBuff,
		Refer.Status.AbnormalAcumulationGrant
	};


	protected override void SetHitFlash()
	{
		foreach (var r in toonRenderers)
		{
			if (r != null)
			{
				// The flash color is applied immediately, before the tween starts fading it.
				r.material.SetColor("_AddColor", hitFlashColor);
			}
		}
		// Any flash already running is completed first, so overlapping hits restart the fade
		// instead of stacking two tweens on the same property.
		iTween.StopAndCompleteByName(base.gameObject, "HitFlash");
		Action<float> action = delegate(float value)
		               {
		      foreach (var r in toonRenderers)
		      {
		          if (r != null)
		          {
		              r.material.SetColor("_AddColor", UnityEngine.Color.Lerp(hitFlashColor, UnityEngine.Color.black, value));
		          }
		      }
		      return;
		  };
		// Tweens a value from 0 to 1 over 0.5 seconds with ease-in, moving _AddColor from the
		// flash color to black; the id combines the running hit counter so each tween's id
		// differs.
		iTween.ValueTo(base.gameObject, iTween.Hash(new object[]
		                                  {
		"id",
		"hit" + Character.hitTotalCount.ToString(),
		"name",
		"HitFlash",
		"from",
		0f,
		"to",
		1f,
		"time",
		0.5f,
		"easetype",
		iTween.EaseType.easeInQuad,
		"onupdate",
		action
		                                  }));
		Character.hitTotalCount++;
		// The counter wraps back to 0 when it reaches int.MaxValue, so the increment never
		// overflows.
		if (Character.hitTotalCount >= 2147483647)
		{
			Character.hitTotalCount = 0;
		}
	}

	protected virtual void UpdateParameter()
	{
	}

	public bool IsHitRaycastTarget()
	{
		if (TargetObject == null)
		{
			return false;
		}
		// The direction is flattened to the horizontal plane while the origin keeps its height, so
		// the ray tests for walls or objects at this character's center height over the horizontal
		// distance to the target.
		UnityEngine.Vector3 a = TargetObject.GetCenterPosition() - GetCenterPosition();
		a.y = 0f;
		// Returns true when the Stage or StageObject layer blocks that horizontal line, and false
		// when there is no target.
		return Physics.Raycast(GetCenterPosition(), a, a.magnitude, 1 << UnityEngine.LayerMask.NameToLayer("Stage") | 1 << UnityEngine.LayerMask.NameToLayer("StageObject"));
	}

	private static readonly Refer.Status[] callbackStatus = new Refer.Status[]
	{
		Refer.Status.SkillAtkUpTimes,
		Refer.Status.MentalConcentration,
		Refer.Status.ShadowCloneStand,
		Refer.Status.SkillSpDownTimes,
		Refer.Status.MentalUpsage,
		Refer.Status.ShieldLevelBuff
	};

	public float GetStatusUpRate(Refer.Status status)
	{
		CharacterStatus characterStatus = GetStatus(status);
		if (characterStatus == null)
		{
			return 0f;
		}
		if (this.IsBuffBoostableStatus(status))
		{
			// A boostable status adds BuffBoostRate to its own rate; any other status returns its
			// rate unchanged.
			return characterStatus.GetRate() + this.BuffBoostRate;
		}
		return characterStatus.GetRate();
	}

	public bool IsStatusUpRate(Refer.Status status)
	{
		CharacterStatus characterStatus = GetStatus(status);
		// Rate and MaxHpRateFix both count as rate-typed; a missing status is never rate-typed.
		return characterStatus != null && (characterStatus.hit.type == (int)Refer.ValueType.Rate || characterStatus.hit.type == (int)Refer.ValueType.MaxHpRateFix);
	}

	public int GetStatusUpValue(int baseValue, Refer.Status status)
	{
		CharacterStatus characterStatus = GetStatus(status);
		if (characterStatus == null)
		{
			return 0;
		}
		// Flat-value statuses ignore baseValue: Num0 of 20 with a boost of 0.5 gives 30 when the
		// status is boostable.
		if (characterStatus.hit.type == (int)Refer.ValueType.Value)
		{
			if (IsBuffBoostableStatus(status))
			{
				return Util.Ftoi(characterStatus.hit.Num0 * (1f + this.BuffBoostRate));
			}
			return Util.Ftoi(characterStatus.hit.Num0);
		}
		else
		{
			// Rate-typed statuses scale baseValue: a base of 200 with rate 0.1 and boost 0.05
			// gives 200 * 0.15 = 30; a status of any other type contributes 0.
			if (characterStatus.hit.type == (int)Refer.ValueType.Rate || characterStatus.hit.type == (int)Refer.ValueType.MaxHpRateFix)
			{
				if (IsBuffBoostableStatus(status))
				{
					return Util.Ftoi(baseValue * (characterStatus.GetRate() + this.BuffBoostRate));
				}
				return Util.Ftoi(baseValue * characterStatus.GetRate());
			}
			return 0;
		}
	}

	public void AddAnimationClip(UnityEngine.AnimationClip clip)
	{
		if (clip == null)
		{
			return;
		}
		// A clip whose name is already registered is skipped, which keeps animationNames free of
		// duplicates.
		if (this.animation.GetClip(clip.name) == null)
		{
			this.animation.AddClip(clip, clip.name);
			this.animationNames.Add(clip.name);
		}
	}

	public void AddAnimationClip(UnityEngine.AnimationClip clip, string animationClipName)
	{
		if (clip == null)
		{
			return;
		}
		// This overload does not check for an existing name, so repeated calls can list the same
		// name more than once in animationNames.
		this.animation.AddClip(clip, animationClipName);
		this.animationNames.Add(animationClipName);
	}

	public void SetupItems(QuestGenerateModel.Stage.EnemyParam param, QuestGenerateModel.Stage.Enemy src)
	{
		// Enum and numeric casts adapt the generator's enemy records to the general SetupItems
		// overload.
		SetupItems((int)param.gold, (int)param.exp, (Refer.ItemType)src.dropId, src.dropNum, src.cardId, src.cardNum, src.weaponId, src.ornamentId, src.itemId, src.dropExtra);
	}

	public virtual void SetupParameterFromEnemyData(InGameManager.Enemy enemy)
	{
		this.monsterData = MonsterTable.Datas[(int)enemy.param.monsterId];
		var mon = this.monsterData;
		// Each chained assignment stores the unmodified stat in its XorInt base field and copies
		// the same number into the live stat, so later buffs can be recomputed from the base.
		this.AttackValue = (int)(this.baseAttackValue = enemy.param.atk);
		this.defence.DefenseValue = (int)(this.baseDefenseValue = enemy.param.def);
		this.Hit = (int)(this.baseHit = enemy.param.hit);
		this.Agi = (int)(this.baseAgi = enemy.param.agi);
		this.defence.AttributeBlock.FireBlock = mon.fireBlock;
		this.defence.AttributeBlock.WaterBlock = mon.waterBlock;
		this.defence.AttributeBlock.ThunderBlock = mon.thunderBlock;
		this.defence.AttributeBlock.DarkBlock = mon.darkBlock;
		this.defence.AttributeBlock.LightBlock = mon.lightBlock;
		this.defence.WeaponAttributeBlock.SlashBlock = mon.slashBlock;
		this.defence.WeaponAttributeBlock.BeatBlock = mon.beatBlock;
		this.defence.WeaponAttributeBlock.StabBlock = mon.stabBlock;
		this.defence.WeaponAttributeBlock.MagicBlock = mon.magicBlock;
		// The three knockback resistances fill indices 0 to 2 of the block's array.
		this.defence.StatusAilmentsBlock.knockBack[0] = mon.knockBack1;
		this.defence.StatusAilmentsBlock.knockBack[1] = mon.knockBack2;
		this.defence.StatusAilmentsBlock.knockBack[2] = mon.knockBack3;
		this.defence.StatusAilmentsBlock.faint = mon.faint;
		this.defence.StatusAilmentsBlock.flame = mon.flame;
		this.defence.StatusAilmentsBlock.slow = mon.slow;
		this.defence.StatusAilmentsBlock.shock = mon.shock;
		this.defence.StatusAilmentsBlock.poison = mon.poison;
		this.defence.StatusAilmentsBlock.dark = mon.dark;
		this.defence.StatusAilmentsBlock.freeze = mon.freeze;
		this.defence.StatusAilmentsBlock.sleep = mon.sleep;
		// StatusAilments is built from the block after every resistance has been copied into it.
		this.statusAilments = new StatusAilments(this.defence.StatusAilmentsBlock);
		this.Height = mon.height;
		this.Race = mon.race;
		this.Race2 = mon.race2;
		this.Race3 = mon.race3;
	}

	public virtual string GetAnimePath()
	{
		return string.Empty;
	}

	protected BulletController Shoot(object[] args)
	{
		// Arguments are positional: hit id, bullet type, speed, Y rotation, name and offset, plus
		// an optional seventh chase flag that defaults to false.
		int hitId = (int)args[0];
		int type = (int)args[1];
		float speed = (float)args[2];
		float rotateY = (float)args[3];
		string name = (string)args[4];
		UnityEngine.Vector3 offset = (UnityEngine.Vector3)args[5];
		bool chaseFlag = false;
		if (6 < args.Length)
		{
			chaseFlag = (bool)args[6];
		}
		return Shoot(hitId, type, speed, rotateY, name, offset, chaseFlag);
	}

	public BulletController Shoot(int hitId, int type, float speed, float rotateY, string name, UnityEngine.Vector3 offset, bool chaseFlag = false)
	{
		// Without a current attack there is no hit data to fire, so no bullet is made and the
		// result is null.
		if (this.currentAttack == null)
		{
			return null;
		}
		int skillId = -1;
		CharacterStateAction.SKILL_TYPE skillType = CharacterStateAction.SKILL_TYPE.NONE;

		// The skill id and type come from the current state only when it is a
		// CharacterStateAction; otherwise they stay at -1 and NONE.
		if (this.StateContext != null && this.StateContext.CurrentState != null)
		{
			CharacterStateAction stateAction = this.StateContext.CurrentState as CharacterStateAction;
			if (stateAction != null)
			{
				skillId = stateAction.SkillId;
				skillType = stateAction.SkillType;
			}
		}
		// Attack power is computed once and reused, so the clone shots below scale from the same
		// number.
		int atk = this.GetAttackValue(this.currentAttack.hitDatas[hitId]);
		BulletController result = this.Shoot(this.currentAttack.hitDatas[hitId], type, speed, rotateY, name, offset, atk, this.Hit, chaseFlag);
		if (result.attackCollision != null)
		{
			result.attackCollision.skillId = skillId;
		}
		CharacterStatus status = GetStatus(Refer.Status.ShadowClone);
		if (status != null)
		{
			CharacterStatusShadowClone statusSclone = (CharacterStatusShadowClone)status;
			if (null != statusSclone && statusSclone.IsCloneableSkillType(skillType))
			{
				foreach (ShadowClone sclone in statusSclone.ShadowClones)
				{
					if (sclone == null)
					{
						continue;
					}
					// Each clone fires the same hit with scaled power, from its own shoot
					// transform and without chasing: an attack of 100 with AttackScale 0.5 fires
					// at 50.
					float f = (float)atk * statusSclone.AttackScale;
					int ati = Util.Ftoi(f);
					// The return value is overwritten here, so when clones fire, the caller
					// receives the last clone's bullet rather than the main one.
					result = this.Shoot(this.currentAttack.hitDatas[hitId], type, speed, sclone.shootTransform.position, rotateY, ati, this.Hit, sclone.shootTransform, false);
					if (result.attackCollision != null)
					{
						result.attackCollision.skillId = skillId;
						// Clone hits are marked isForcedCutSpAdd unless the player's data allows
						// shadow clones to gain SP.
						if (!Singleton<GlobalDataManager>.I.m_Player.info.IsShadowCloneGainSP)
						{
							result.attackCollision.isForcedCutSpAdd = true;
						}
					}
				}
			}
		}
		return result;
	}

	protected BulletController ShootParabolaBullet(object[] args)
	{
		int hitId = (int)args[0];
		int type = (int)args[1];
		float speed = (float)args[2];
		float rotateY = (float)args[3];
		string name = (string)args[4];
		UnityEngine.Vector3 offset = (UnityEngine.Vector3)args[5];
		float topsAngleY = (float)args[6];
		float distanceMin = (float)args[7];
		float distanceMax = (float)args[8];
		float heightOffset = (float)args[9];
		bool targetSort = (bool)args[10];
		// Fires through the normal Shoot path first; a bullet that is not a parabola controller is
		// returned without any arc setup.
		BulletController bullet = Shoot(hitId, type, speed, rotateY, name, offset);
		BulletParabolaController parabola = bullet as BulletParabolaController;
		if (parabola == null)
		{
			return bullet;
		}
		// With targetSort and a live target the arc lands on the target; otherwise it is aimed
		// along this character's forward, turned by rotateY, at a random distance between the
		// minimum and the maximum.
		if (targetSort && TargetObject != null)
		{
			parabola.SetEndPosition(TargetObject.myTransform.position);
		}
		else
		{
			UnityEngine.Vector3 dir = UnityEngine.Quaternion.Euler(0f, rotateY, 0f) * this.myTransform.forward;
			parabola.SetDirection(dir);
			float dist = UnityEngine.Random.Range(distanceMin, distanceMax);
			parabola.SetDistance(dist);
			parabola.SetHeightOffset(heightOffset);
		}
		// Setup runs after the end point or direction is chosen, so the arc uses those settings.
		parabola.Setup(speed, topsAngleY);
		return bullet;
	}

	protected BulletController ShootCannonShellBulletTidemark(object[] args)
	{
		int hitId = (int)args[0];
		int bulletId = (int)args[1];
		string type = (string)args[2];
		UnityEngine.Vector3 offset = (UnityEngine.Vector3)args[3];
		bool targetSort = (bool)args[4];
		UnityEngine.Vector3 cannonShellArriveOffset = (UnityEngine.Vector3)args[5];
		float arriveDelayTime = (float)args[6];
		// Cannon shells are fired with zero speed and zero rotation.
		BulletController bullet = Shoot(hitId, bulletId, 0f, 0f, type, offset);
		BulletCannonShellController cannon = bullet as BulletCannonShellController;
		if (cannon == null)
		{
			return bullet;
		}
		if (targetSort && TargetObject != null)
		{
			// The arrival point is either the target's position or the offset taken relative to
			// the shell's spawn position.
			cannonShellArriveOffset = TargetObject.myTransform.position;
		}
		else
		{
			cannonShellArriveOffset = cannonShellArriveOffset + cannon.transform.position;
		}
		cannon.SetupTidemark(arriveDelayTime, cannonShellArriveOffset);
		return bullet;
	}

	protected JustTimingCollider m_TimingCollider;

	private static readonly Refer.Status[] relatedSpeedStatuses = new Refer.Status[]
	{
		Refer.Status.SpeedUp,
		Refer.Status.SpeedDown,
		Refer.Status.DebuffSpeedDown
	};

	private static readonly Refer.Status[] relatedBarrierStatuses = new Refer.Status[]
	{
		Refer.Status.DamageBarrier,
		Refer.Status.DamageBarrierOfDefence
	};

	private static UnityEngine.Color attackUpFlashColor = new UnityEngine.Color(0.75f, 0.75f, 0f, 0f);

	public bool IsActiveStealthShader;

	[SerializeField]
	private UnityEngine.Color _statusColor;

	/// <summary>
	/// OrderedDictionary keeps the order in which entries are inserted.
	/// </summary>
	private OrderedDictionary statusColorStack = new OrderedDictionary();

	protected AngleArea effectArea;

	public int currentAtkVal;

	private List<Character> cacheCharaList = new List<Character>(20);

	private List<PlacementObject> cachePlacementObjectList = new List<PlacementObject>(50);

	[SerializeField]
	private float m_ThinkDelayTimeRemain;

	private float m_ThinkDelayTimeMax;

	/// <summary>
	/// Negative infinity is the initial value of both radii.
	/// </summary>
	private float _sensorRadius = float.NegativeInfinity;

	private float _radius = float.NegativeInfinity;

	/// <summary>
	/// Indexed by status id, with the same 105 slots as BadStatusKiller.
	/// </summary>
	private CharacterStatus[] statusList = new CharacterStatus[105];

	private List<AttenuatorData> m_AttenuatorMap = new List<AttenuatorData>();

	protected static int hitTotalCount;

	protected static UnityEngine.Color hitFlashColor = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 0f);

	protected Player m_LastAttackPlayer;

	private List<EffectController> playingEffects = new List<EffectController>(10);
}
