/*
 * Represents one placed town building: it loads and tints its model, runs a StateContext state
 * machine, shows resource production through floating icons, lets the player drag it to a new grid
 * cell and sends the outcome to TownManager. Every frame Update advances the state, recomputes
 * production and bank storage from Data (master row), Info (placed record) and Level, refreshes
 * the mission balloon and eases the transform toward positionLT. LateUpdate then recolours the
 * placement area and keeps the construction gauge over the model. Data must be assigned before
 * CreateModelObject runs, and OnMoving must run before OnMovingEnd, which rebuilds the model from
 * the clone OnMoving made. Grid cells are two world units wide, and the transform marks the
 * footprint corner while the model sits at its centre.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using Master;

public class Building : StageObject
{
	/// <summary>
	/// Several methods cast StateContext.CurrentState.GetID() to this enum, so the member order has
	/// to match the IDs the state classes report. Max comes after the last real state.
	/// </summary>
	public enum State
	{
		Idle,
		Construction,
		ConstructionComplete,
		Selecting,
		Destroy,

		Max,
	}
	/// <summary>
	/// The status of a placed building's record (TownModel.BuiltBuildingInfo.status).
	/// </summary>
	public enum Status
	{
		COMPLETE = 0,		// 完成
		CONSTRUCTING = 1,	// 建設中 (レベルアップ中)
		DECONSTRUCT = 2,	// 解体中
		SELF_ERECTTING = 3,	// 自身出現加工中
	}
	/// <summary>
	/// OnMoving sets this mode and OnMovingEnd resets it to None. Any value other than None turns
	/// on the green/red placement colouring in LateUpdate and makes the touch handlers respond.
	/// </summary>
	public enum MoveMode
	{
		None,
		ConstructMove,
		ConstructCrystalMove,	//!< 建築中(クリスタル消費)
		BuildingMove,
		StorageMove,	//!< 倉庫移動
	}
	/// <summary>
	/// Values are explicit ids with gaps, and they are compared against Info.bId or Data.bId. An id
	/// with no matching member still casts to a Type value; it simply equals none of the named
	/// cases.
	/// </summary>
	public enum Type
	{
		CityBases = 0,
		Restaurant = 1,
		Spa = 2,
		Inn = 3,
		Armory = 4,
		Shop = 5,
		SwordLaboratory = 6,
		GlobeLaboratory = 7,
		SpearLaboratory = 8,
		AxeLaboratory = 9,
		BowLaboratory = 10,
		RodLaboratory = 11,
		SwordTrainingCenter = 12,
		GlobeTrainingCenter = 13,
		SpearTrainingCenter = 14,
		AxeTrainingCenter = 15,
		BowTrainingCenter = 16,
		MagicTrainingCenter = 17,
		GoldMine = 18,
		Bank = 19,
		House = 22,
		Obstacle = 23,
		MissionBoard = 42,
		ExploreEntrance = 43,
		Unknown = -1,
	}
	/// <summary>
	/// Backing field for MoveStateMode, written only by OnMoving and OnMovingEnd.
	/// </summary>
	private MoveMode moveStateMode = MoveMode.None;
	/// <summary>
	/// Cell saved when a move starts, so that a cancelled move can snap the building back without a
	/// lerp.
	/// </summary>
	int prevMovePosX = 0;
	int prevMovePosZ = 0;
	//---------------------------------------
	// 建物データ
	public int Level { get; set; }
	public int GridX { get; set; }
	public int GridZ { get; set; }
	public int PosX { get; set; }
	public int PosZ { get; set; }
	/// <summary> 掘り起こすときに渡したときの生産値 </summary>
	public int ProductionValue { get; set; }
	public MoveMode MoveStateMode { get { return moveStateMode;} }
	/// <summary>
	/// UpdatePosition moves rotationY toward rotationYEnd with LerpAngle every frame. LerpAngle
	/// takes the shorter way round, so going from 350 to 10 passes through 0 rather than 180.
	/// </summary>
	public float rotationY = 0f;
	public float rotationYEnd = 0f;
	public TownModel.BuiltBuildingInfo Info { get; set;}
	public BuildingModel.Param Data { get; set; }
	public TownMasterModel.UnionInfo UnionInfo { get; set; }
	/// <summary>
	/// Marks a building placed during the startup construction flow. It turns on gauge positioning
	/// in LateUpdate, allows production reads during the construction states, and routes
	/// OnMovingEnd to the construct requests.
	/// </summary>
	public bool isStartup = false;
	public DateTime ProductionStartTime		{ get; set; }
	public DateTime ConstructStartTime		{ get; set; }
	public Refer.TownDirectionType DirectionType
	{
		get { return directionType; }
		set { directionType = value; }
	}
	public bool IsUpdateDirectionType { get; set; }
	//---------------------------------------
	// モデル
	[SerializeField]
	private Shader selectAreaShader;
	[SerializeField]
	private Shader defaultBuildingShader;
	[SerializeField]
	private Shader selectBuildingShader;
	[SerializeField]
	private Shader shadowBuildingShader;
	/// <summary>
	/// Footprint quad created in OnMoving. It is destroyed in OnMovingEnd or OnDestroy, whichever
	/// comes first.
	/// </summary>
	GameObject moveRectArea = null;
	bool isMoveDragging = false;
	/// <summary>
	/// Stays true while CoroutineCreateModelObject waits for its prefab, and OnSelect ignores taps
	/// during that time.
	/// </summary>
	private bool isCreateModel = false;
	private Character character = null;
	private GameObject modelObject = null;
	private Refer.TownDirectionType directionType;
	private Logo completeLogo = null;
	/// <summary>
	/// UpdatePosition only snaps and lerps the transform while this is true, unless its force
	/// argument is set.
	/// </summary>
	private bool isMoving = false;

	public Character Character { get { return character; } }
	public GameObject ModelObject { get { return modelObject; } }

	//! ゲーム開始時の建設中の建物画像
	public GameObject ProgressObject { get; private set; }
	public UISlider ProgressSlider { get; private set; }
	public UILabel ProgressLabel { get; private set; }
	/// <summary>
	/// Multiplied with progressOffset in LateUpdate: (0,-0.2,0) times -50 gives (0,10,0), which
	/// lifts the gauge anchor 10 units above the model.
	/// </summary>
	protected const float progressHeight = -50.0f;
	protected Vector3 progressOffset = Vector3.down * 0.2f;
	protected GameObject productionValueIconObject = null;
	protected ProductionValueIcon productionValueIcon = null;

	protected GameObject townMissionBalloonObject = null;
	protected TownMissionBalloon townMissionBalloon = null;

	protected GameObject soulProductionValueIconObject = null;
	protected SoulProductionValueIcon soulProductionValueIcon = null;
	
	protected GameObject runeProductionValueIconObject = null;
	protected RuneProductionValueIcon runeProductionValueIcon = null;
	
	protected GameObject fountainProductionValueIconObject = null;
	protected FountainProductionValueIcon fountainProductionValueIcon = null;

	protected GameObject loveProductionValueIconObject = null;
	protected LoveProductionValueIcon loveProductionValueIcon = null;

	protected GameObject townAddValueObject = null;
	protected UI_TownAddValue townAddValue = null;


	/// <summary>
	/// Fill level chosen by UpdateProduction and UpdateStorage. Half turns on the *_0000 child
	/// objects and Full turns on the *_0100 ones.
	/// </summary>
	private enum AccumulateType
	{
		None,
		Half,
		Full,
	}
	/// <summary>
	/// The gauge and mission balloon are created only when a UIManager exists. They are parented
	/// under its FieldPanel and start hidden. The state machine always starts in Idle.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		if (Singleton<UIManager>.IsValid())
		{
			this.ProgressObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/" + "UI_ConstructionGauge")) as GameObject;
			this.ProgressObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			this.ProgressObject.transform.localScale = Vector3.one;
			this.ProgressSlider = this.ProgressObject.GetComponent<UISlider>();
			this.ProgressSlider.value = 0.0f;
			this.ProgressLabel = ProgressObject.transform.Find("Label").GetComponent<UILabel>();
			this.ProgressObject.SetActive(false);

			this.townMissionBalloonObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/" + "UI_TownMissionBalloon")) as GameObject;
			this.townMissionBalloonObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
			this.townMissionBalloonObject.transform.localScale = Vector3.one;
			this.townMissionBalloon = this.townMissionBalloonObject.GetComponent<TownMissionBalloon>();
			this.townMissionBalloonObject.SetActive(false);
		}

		{
			// Created here, before any Update or On* call, because those methods read
			// StateContext.CurrentState without a null check.
			this.StateContext = new StateContext<Building>();
			this.StateContext.SetState(new BuildingStateIdle(this));
		}
	}
	/// <summary>
	/// Arrows are reset here because a building destroyed mid-move would otherwise leave them
	/// shown. Gesture handlers are removed because the static events would keep calling this object
	/// otherwise.
	/// </summary>
	protected override void OnDestroy()
	{
		// 矢印のリセット
		if (Singleton<TownManager>.IsValid())
		{
			Singleton<TownManager>.I.ResetArrows();
			Singleton<TownManager>.I.SetArrowsEnable(false);
		}

		// Removing a handler that was never added has no effect on a C# event, so this call is
		// harmless when no move was in progress.
		this.ClearGesture();
		this.DestroyModelObject();

		if (null != this.ProgressObject)
		{
			GameObject.Destroy(this.ProgressObject);
			this.ProgressObject = null;
		}

		if (null != this.productionValueIconObject)
		{
			GameObject.Destroy(this.productionValueIconObject);
			this.productionValueIconObject = null;
		}
		if (null != this.soulProductionValueIconObject)
		{
			GameObject.Destroy(this.soulProductionValueIconObject);
			this.soulProductionValueIconObject = null;
		}
		if(null != this.runeProductionValueIconObject)
		{
			GameObject.Destroy(this.runeProductionValueIconObject);
			this.runeProductionValueIconObject = null;
		}
		if (null != this.fountainProductionValueIconObject)
		{
			GameObject.Destroy(this.fountainProductionValueIconObject);
			this.fountainProductionValueIconObject = null;
		}
		if (null != this.loveProductionValueIconObject)
		{
			GameObject.Destroy(this.loveProductionValueIconObject);
			this.loveProductionValueIconObject = null;
		}
		if (null != this.townAddValueObject)
		{
			GameObject.Destroy(this.townAddValueObject);
			this.townAddValueObject = null;
		}
		if (null != this.townMissionBalloonObject)
		{
			GameObject.Destroy(this.townMissionBalloonObject);
			this.townMissionBalloonObject = null;
		}

		if (null != this.moveRectArea)
		{
			GameObject.Destroy(this.moveRectArea);
			this.moveRectArea = null;
		}
		base.OnDestroy();
	}
	// 開始時の処理
	protected override void Start()
	{
		base.Start();
	}
	// フレーム毎に呼び出される更新処理
	protected override void Update()
	{
		// The base frame update runs only for rows whose Data.category equals 5; the state machine
		// and the rest of this method run for every building.
		if (Data != null && Data.category == 5)
		{
			base.Update();
		}

		if (this.StateContext != null)
		{
			this.StateContext.Update();
		}

		// modelObject exists only after CreateModelObject has run, and that method already reads
		// Data, so Data is not null-checked here.
		if (this.modelObject != null && Data.resourceType != (int)Refer.BuildingResourceType.None)
		{
			this.UpdateProduction();
			this.UpdateStorage();
		}

		this.UpdateTownMission();

		// A rate of 0.8 covers 80% of the remaining distance each frame while moving. For example,
		// a gap of 10 units shrinks to 2 and then to 0.4.
		this.UpdatePosition(0.8f, false);
	}
	// フレーム毎に呼び出される更新処理
	protected override void LateUpdate()
	{
		if (Data != null && Data.category == 5)
		{
			base.LateUpdate();
		}

		// Recolours the footprint every frame while a move is active: green where TownManager
		// accepts the current cell, red where it does not.
		if (this.MoveStateMode != MoveMode.None && this.moveRectArea != null)
		{
			if (Singleton<TownManager>.I.IsEnablePlacement(this))
			{
				this.moveRectArea.renderer.material.color = Color.green;
			}
			else
			{
				this.moveRectArea.renderer.material.color = Color.red;
			}
		}

		// The gauge is shrunk when the camera pulls back past half of kMaxDistance. If that half
		// were 50 and polar.d were 80, the scale would be 50/80 = 0.625. Closer than that, the
		// scale stays 1.
		if (null != this.modelObject && this.isStartup)
		{
			TownCamera camera = CameraManager.I.root3D.GetComponent<TownCamera>();

			Polar polar = camera.GetCurrentModePolar();

			if (TownCamera.kMaxDistance/2.0f < polar.d)
			{
				float scale = (TownCamera.kMaxDistance/2.0f) / polar.d;
				this.ProgressObject.transform.localScale = new Vector3(scale, scale);
			}
			else
			{
				this.ProgressObject.transform.localScale = Vector3.one;
			}

			// Projects a point 10 units above the model into the 3D camera's viewport, ranging
			// from 0 to 1 across the screen.
			Vector3 position = CameraManager.I.root3D.camera.WorldToViewportPoint(this.transform.position + this.modelObject.transform.localPosition + this.progressOffset * progressHeight);
			// カメラの裏だったら反対側に表示する
			if (position.z < 0.0f)
			{
				// A point behind the camera comes back with z < 0 and mirrored x/y. Flipping the
				// signs keeps the gauge on the side where the building actually lies.
				position.x = position.x * -1.0f;
				position.y = position.y * -1.0f;
			}

			// 2Dカメラの位置に戻す
			position = CameraManager.I.root2D.camera.ViewportToWorldPoint( position );
			// Dropping z to 0 keeps the gauge on the flat plane of the 2D UI camera.
			position.z = 0.0f;
			
			this.ProgressObject.transform.position = position;
		}
	}

	#region モデル作成

	/// <summary>
	/// Synchronous variant: the prefab path is resolved through TownManager, and a plain Exception
	/// is thrown when nothing loads.
	/// </summary>
	public void CreateModelObject(string path, bool useDirection)
	{
		var prefab = Singleton<ResourceManager>.I.Load(TownManager.I.GetPrefabPath(path)) as GameObject;
		if (null == prefab)
		{
			throw new System.Exception();
		}
		
		this.CreateModelObject(prefab, useDirection);
	}
	
	/// <summary>
	/// Fire-and-forget wrapper; the coroutine runs on this component, so it stops if the building
	/// is destroyed.
	/// </summary>
	public void CreateModelObjectAsync(string path, bool useDirection, Action<GameObject> onComplete = null)
	{
		this.StartCoroutine( this.CoroutineCreateModelObject( path, useDirection, onComplete ) );
	}
	
	/// <summary>
	/// isCreateModel stays true until the load callback runs. If TownManager has gone or is
	/// suspended by then, no model is built and onComplete is never called. A null prefab throws
	/// inside the callback.
	/// </summary>
	public IEnumerator CoroutineCreateModelObject(string path, bool useDirection, Action<GameObject> onComplete = null)
	{
		this.isCreateModel = true;
		
		yield return this.StartCoroutine(TownManager.I.LoadAsyncPrefab( path, (prefab) =>
		{
			if (null == prefab)
			{
				throw new System.Exception();
			}

			if (!Singleton<TownManager>.IsValid() || Singleton<TownManager>.I.IsSuspend)
			{
				this.isCreateModel = false;
				return;
			}

			this.CreateModelObject( prefab, useDirection );
			
			this.isCreateModel = false;
			
			if ( onComplete != null )
			{
				onComplete( this.modelObject );
			}
		} ) );
	}

	/// <summary>
	/// First makes sure the icon objects exist for this resourceType, then replaces the model and
	/// tints and layers it. Any non-None resource gets the shared productionValueIcon and
	/// townAddValue. Money, Soul, Rune, Fountain and Love also get their own icon. Any other
	/// resource type, None included, has the shared pair destroyed.
	/// </summary>
	private void CreateModelObject(GameObject prefab, bool useDirection)
	{
		if (Data.resourceType != (int)Refer.BuildingResourceType.None)
		{
			if (this.productionValueIconObject == null)
			{
				this.productionValueIconObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/" + "UI_ProductionValueIcon")) as GameObject;
				this.productionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.productionValueIconObject.transform.localScale = Vector3.one;
				this.productionValueIcon = this.productionValueIconObject.GetComponent<ProductionValueIcon>();
				this.productionValueIconObject.SetActive(false);
			}

			if (this.townAddValueObject == null)
			{
				this.townAddValueObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/" + "UI_TownAddValue")) as GameObject;
				this.townAddValueObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.townAddValueObject.transform.localPosition = Vector3.zero;
				this.townAddValueObject.transform.localScale = Vector3.one;
				this.townAddValueObject.transform.localRotation = Quaternion.identity;
				this.townAddValue = this.townAddValueObject.GetComponent<UI_TownAddValue>();
				this.townAddValueObject.SetActive(false);
			}
		}
		if (Data.resourceType == (int)Refer.BuildingResourceType.Money)
		{
			if (this.productionValueIconObject == null)
			{
				this.productionValueIconObject = GameObject.Instantiate(Resources.Load("UI/Prefabs/Town/" + "UI_ProductionValueIcon")) as GameObject;
				this.productionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.productionValueIconObject.transform.localScale = Vector3.one;
				this.productionValueIcon = this.productionValueIconObject.GetComponent<ProductionValueIcon>();
				this.productionValueIconObject.SetActive(false);
			}
		}
		else if (Data.resourceType == (int)Refer.BuildingResourceType.Soul)
		{
			if (this.soulProductionValueIconObject == null)
			{
				this.soulProductionValueIconObject = GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Town/" + "UI_SoulProductionValueIcon")) as GameObject;
				this.soulProductionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.soulProductionValueIconObject.transform.localScale = Vector3.one;
				this.soulProductionValueIcon = this.soulProductionValueIconObject.GetComponent<SoulProductionValueIcon>();
				this.soulProductionValueIconObject.SetActive(false);
			}
		}
		else if (Data.resourceType == (int)Refer.BuildingResourceType.Rune)
		{
			if (this.runeProductionValueIconObject == null)
			{
				this.runeProductionValueIconObject = GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Town/" + "UI_RuneProductionValueIcon")) as GameObject;
				this.runeProductionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.runeProductionValueIconObject.transform.localScale = Vector3.one;
				this.runeProductionValueIcon = this.runeProductionValueIconObject.GetComponent<RuneProductionValueIcon>();
				this.runeProductionValueIconObject.SetActive(false);
			}
		}
		else if (Data.resourceType == (int)Refer.BuildingResourceType.Fountain)
		{
			if (this.fountainProductionValueIconObject == null)
			{
				this.fountainProductionValueIconObject = GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Town/" + "UI_FountainProductionValueIcon")) as GameObject;
				this.fountainProductionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.fountainProductionValueIconObject.transform.localScale = Vector3.one;
				this.fountainProductionValueIcon = this.fountainProductionValueIconObject.GetComponent<FountainProductionValueIcon>();
				this.fountainProductionValueIconObject.SetActive(false);
			}
		}
		else if (Data.resourceType == (int)Refer.BuildingResourceType.Love)
		{
			if (this.loveProductionValueIconObject == null)
			{
				this.loveProductionValueIconObject = GameObject.Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Town/" + "UI_LoveProductionValueIcon")) as GameObject;
				this.loveProductionValueIconObject.transform.parent = Singleton<UIManager>.I.UIParent.transform.Find("FieldPanel").gameObject.transform;
				this.loveProductionValueIconObject.transform.localScale = Vector3.one;
				this.loveProductionValueIcon = this.loveProductionValueIconObject.GetComponent<LoveProductionValueIcon>();
				this.loveProductionValueIconObject.SetActive(false);
			}
		}
		else
		{
			if (this.productionValueIconObject != null)
			{
				GameObject.Destroy(this.productionValueIconObject);
				this.productionValueIconObject = null;
			}

			if (this.townAddValueObject != null)
			{
				GameObject.Destroy(this.townAddValueObject);
				this.townAddValueObject = null;
			}
		}

		// GridX*2*0.5 equals GridX. A 3-cell-wide building is 6 units wide, so an offset of 3 puts
		// the model at the centre of the footprint whose corner is this transform.
		float offsetX = (this.GridX * 2 * 0.5f);
		float offsetZ = (this.GridZ * 2 * 0.5f);

		// The old model is destroyed before the new one is instantiated. In OnMovingEnd the prefab
		// is the hidden clone, so this swap replaces the model that still carries the selection
		// shaders.
		this.DestroyModelObject();

		this.modelObject = Instantiate(prefab) as GameObject;
		this.modelObject.transform.parent = this.transform;
		this.modelObject.transform.position = Vector3.zero;
		this.modelObject.transform.localPosition = new Vector3(offsetX, 0, offsetZ);
		this.modelObject.transform.localScale = Vector3.one;
		this.modelObject.transform.localRotation = Quaternion.identity;
		// 向きが有効なら
		if(useDirection)
		{
			this.RotateModelObject();
		}
		
		// デフォルトのシェーダーを適用させる
		{
			// This walks every renderer under the building, not just the model. Because it edits
			// sharedMaterials, the shader and colour change reaches every object that shares the
			// same material asset.
			Renderer[] childrenRenderers = this.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in childrenRenderers)
			{
				foreach(Material material in renderer.sharedMaterials)
				{
					// Shadow names also contain "bld_mat_", so the shadow test must come first;
					// otherwise shadow materials would get the default shader.
					if(material.name.IndexOf("bld_mat_sha_") != -1)
					{
						material.shader = shadowBuildingShader;
					}
					else if(material.name.IndexOf("bld_mat_") != -1 || material.name.IndexOf("deco_") != -1 || ( material.name.StartsWith("bld_") && material.name.EndsWith("_opa") ))
					{
						material.shader = defaultBuildingShader;
						material.SetColor("_Color", TownManager.I.buildingColor);
					}
				}
			}
		}

		// テーマによって色変更
		int themeOrder = TownManager.I.Data.shipThemeOrder;
		// With themeOrder 2, a prefab named "..._2" is treated as themed and its materials are set
		// to white, while "..._1" keeps buildingColor. themeOrder 0 always counts as the default
		// theme.
		bool isDefaultTheme = (themeOrder == 0 || !prefab.name.EndsWith("_" + themeOrder));
		Renderer[] renderers = this.modelObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in renderers)
		{
			foreach(Material material in renderer.sharedMaterials)
			{
				if(material.name.IndexOf("bld_mat_") != -1 || material.name.IndexOf("deco_") != -1 || ( material.name.StartsWith("bld_") && material.name.EndsWith("_opa") ))
				{
					if (isDefaultTheme)
					{
						material.SetColor("_Color", TownManager.I.buildingColor);
					}
					else
					{
						material.SetColor("_Color", Color.white);
					}
				}
			}
		}
		
		// Layer設定
		foreach(Transform trans in this.transform.GetComponentsInChildren<Transform>())
		{
			// Puts the whole hierarchy back on StageObject; OnMoving moves it to 3DEffectFront for
			// the duration of a drag.
			trans.gameObject.layer = LayerMask.NameToLayer("StageObject");
		}
	}

	/// <summary>
	/// Safe to call repeatedly; it does nothing when no model exists.
	/// </summary>
	public void DestroyModelObject()
	{
		if (null == this.modelObject)
		{
			return;
		}

		GameObject.Destroy(this.modelObject);
		this.modelObject = null;
	}

	/// <summary>
	/// Type0 to Type3 map to 0, 90, 180 and 270 degrees of yaw on the model only, not on this
	/// transform. Any other direction value leaves the current rotation as it is.
	/// </summary>
	public void RotateModelObject()
	{
		if (null == this.modelObject)
		{
			return;
		}

		switch (this.directionType)
		{
		case Refer.TownDirectionType.Type0:
			this.modelObject.transform.localRotation = Quaternion.identity;
			break;
		case Refer.TownDirectionType.Type1:
			this.modelObject.transform.localRotation = Quaternion.Euler(0.0f, 90.0f, 0.0f);
			break;
		case Refer.TownDirectionType.Type2:
			this.modelObject.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			break;
		case Refer.TownDirectionType.Type3:
			this.modelObject.transform.localRotation = Quaternion.Euler(0.0f, 270.0f, 0.0f);
			break;

		}
	}
	
	#endregion
	#region ローカル位置
	
	/// <summary>
	/// 位置を更新する
	/// </summary>
	/// <param name="force">遷移中でないときも更新するかどうか</param>
	public void UpdatePosition(float rate, bool force)
	{
		// Called from Update every frame with force false. The rotation is eased even when the
		// position is not.
		this.rotationY = Mathf.LerpAngle(this.rotationY, this.rotationYEnd, rate);
		
		if (!force && !this.isMoving)
		{
			return;
		}
		
		//! なんか四捨五入しないと不具合が出るのでキャストまでも丸める
		this.positionLT = new Vector3( Mathf.Floor(Mathf.Ceil(this.positionLT.x) * 0.5f), 0.0f, Mathf.Floor(Mathf.Ceil(this.positionLT.z) * 0.5f) ) * 2.0f;
		
		// The line above has just snapped positionLT to even coordinates by taking the ceiling,
		// halving, flooring and doubling. For example, 3.2 becomes 4, then 2, then 2, then 4,
		// while -1.5 becomes -1, then -0.5, then -1, then -2.
		this.positionEnd = this.positionLT;
		
		// This moves the transform part of the way toward the snapped target each call, so with
		// repeated calls it glides in instead of jumping.
		this.transform.position = Vector3.Lerp(this.transform.position, this.positionEnd, rate);
	}
	#endregion
	#region シェーダー変更
	
	/// <summary>
	/// Every material whose name contains "_sha_" is skipped, so shadow materials keep their
	/// shader. All other shared materials are switched to the named mobile unlit shader.
	/// </summary>
	public override void SetupDefaultShader()
	{
		var renderers = this.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			foreach (var material in renderer.sharedMaterials)
			{
				if (material.name.IndexOf("_sha_") != -1)
				{
					continue;
				}
				material.shader = Shader.Find("Mobile/Unlit (Supports Lightmap)");
			}
		}
	}
	
	/// <summary>
	/// Same shadow skip as above. Every other shared material gets the character outline shader
	/// with a white outline.
	/// </summary>
	public override void SetupTargetShader()
	{
		var renderers = this.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			foreach (var material in renderer.sharedMaterials)
			{
				if (material.name.IndexOf("_sha_") != -1)
				{
					continue;
				}

				material.shader = CharacterManager.I.outlineShader;
				material.SetColor("_OutlineColor", Color.white);
			}
		}
	}
	
	#endregion
	#region 状態関連
	private void SetState(BuildingStateBase state)
	{
		this.StateContext.SetState(state);
	}
	/// <summary>
	/// Does nothing when the current state is already construction, so repeated calls neither
	/// restart the state nor refresh the town info twice.
	/// </summary>
	public void OnConstruction(bool isWorking = false)
	{
		var state = this.StateContext.CurrentState as BuildingStateConstruction;
		if (null != state)
		{
			// 同じ場合は何もしない
			return;
		}
		
		var newState = new BuildingStateConstruction(this);
		newState.IsWorking = isWorking;
		this.SetState(newState);
		
		// 行動開始
		TownManager.I.RefreshTownInfo();
	}
	/// <summary>
	/// Switches to the completion state, refreshes the town info, sends any assigned carpenter back
	/// to the city base, and then clears the character.
	/// </summary>
	public void OnConstructionComplete(bool bNow = false)
	{
		var state = this.StateContext.CurrentState as BuildingStateConstructionComplete;
		if (null != state)
		{
			// 同じ場合は何もしない
			return;
		}
		var newState = new BuildingStateConstructionComplete(this);
		this.SetState(newState);

		//行動終了
		TownManager.I.RefreshTownInfo();

		//待機状態に戻す
		if (null != this.Character)
		{
			// This is a direct cast, so the controller is expected to be a
			// TownCarpenterController.
			var controller = (TownCarpenterController)this.Character.controller;
			if (null != controller)
			{
				controller.ReturnBackCityBase();
			}
		}
		// 大工削除
		this.SetCharacter(null);

		// With bNow the completion state is marked to skip and selected at once, instead of
		// waiting for a later tap to advance it.
		if (bNow)
		{
			// 建設した時に１フレームで処理終了が乱れると不具合が起きるので.
			// 本来、即終了するStateは存在しない.
			newState.Skip = true;
			newState.OnSelect();
		}
	}

	/// <summary>
	/// 選択時の処理
	/// </summary>
	public void OnSelect()
	{
		// Taps are dropped while an async model load is pending, since ModelObject is used below.
		if (this.isCreateModel)
		{
			return;
		}
		
		// Reset to true on every tap. Only a completed CommonAction building clears it, after it
		// has played its own voice or motion.
		isPlaySelectSE = true;

		//----
		// 会話できる街アイテム
		if (Info != null && Info.status == (int)Refer.BuildingStatus.BuildCompleted)
		{
			BuildingModel.BuildingInfo townInfo = this.GetBuildingInfo();
			switch ((Refer.TownBuildingAction)townInfo.assetCategory)
			{
			case Refer.TownBuildingAction.CommonAction:
				// 会話
				if (this.m_VoiceList.Count > 0)
				{
					this.m_AudioSource.Stop();
					Singleton<SoundManager>.I.PlayVoice(this.m_VoiceList[UnityEngine.Random.Range(0, this.m_VoiceList.Count)], this.m_AudioSource);
				}
				// アニメーション
				if (this.m_MotionList.Count > 0)
				{
					// Stopping by name first keeps two one-shot routines from running together on
					// repeated taps.
					this.StopCoroutine("OneshotAnimationRoutine");
					this.StartCoroutine("OneshotAnimationRoutine");
				}
				this.isPlaySelectSE = false;
				break;
			}
		}

		{
			// Pops the model from 0.9 back to 1 over 0.5 seconds. The selection is then forwarded
			// to the current state.
			this.ModelObject.transform.localScale = Vector3.one * 0.9f;

			iTween.ScaleTo(this.ModelObject.gameObject,iTween.Hash(
				"scale",Vector3.one
				,"time", 0.5f
				,"islocal",true
				,"easetype",iTween.EaseType.easeOutBack
				));
		}

		var baseState = (this.StateContext.CurrentState as BuildingStateBase);
		baseState.OnSelect();
	}
	/// <summary>
	/// Forces IDLE, waits one frame, then plays a random name from m_MotionList. The routine ends
	/// quietly when no Animator is found.
	/// </summary>
	private IEnumerator OneshotAnimationRoutine()
	{
		Animator animator = this.gameObject.GetComponentInChildren<Animator>();

		if( animator == null )
		{
			yield break;
		}
		
		animator.Play("IDLE");

		yield return 0;

		animator.Play(this.m_MotionList[UnityEngine.Random.Range(0, this.m_MotionList.Count)]);
	}
	/// <summary>
	/// 選択解除時の処理
	/// </summary>
	public void OnUnselect()
	{
		// A move still in progress is ended as a cancel. That restores the old cell, or destroys
		// an unplaced startup building, before the state is told about the unselect.
		Singleton<SoundManager>.I.Play(SoundManager.SE.cancel_a, false, 0.0f);

		// 移動中の中止
		if (this.MoveStateMode != MoveMode.None)
		{
			TownManager.I.MoveMenu.selectType = BuildingMoveMenu.SelectType.Cancel;
			this.OnMovingEnd();
		}

		var baseState = (this.StateContext.CurrentState as BuildingStateBase);
		baseState.OnUnselect();
	}
	public void OnIdle()
	{
		this.SetState(new BuildingStateIdle(this));
	}
	#endregion

	#region イベント
	
	/// <summary>
	/// Registered at the end of OnMoving and removed in OnMovingEnd and OnDestroy, so touches reach
	/// this building only while it is being moved.
	/// </summary>
	private void SetupGesture()
	{
		// イベントの登録
		Gesture.onTouchE += this.OnTouch;
		Gesture.onTouchDownE += this.OnTouchDown;
		Gesture.onTouchUpE += this.OnTouchUp;

	}
	private void ClearGesture()
	{
		// イベントの削除
		Gesture.onTouchE -= this.OnTouch;
		Gesture.onTouchDownE -= this.OnTouchDown;
		Gesture.onTouchUpE -= this.OnTouchUp;

	}
	
	/// <summary>
	/// 建物移動開始.
	/// </summary>
	public void OnMoving(MoveMode mode)
	{
		// Turns on position snapping in UpdatePosition and records the mode that OnMovingEnd later
		// branches on.
		isMoving = true;
		this.moveStateMode = mode;

		this.prevMovePosX = this.PosX;
		this.prevMovePosZ = this.PosZ;

		// 矢印の表示
		// 第２引数はオブジェクト左上が原点なのでオフセットを求めて引数に渡す.
		float offsetX = (this.GridX * 2 * 0.5f);
		float offsetZ = (this.GridZ * 2 * 0.5f);
		TownManager.I.SetArrows(this.gameObject.transform, offsetX, offsetZ);
		TownManager.I.SetArrowsEnable(true);


		TownManager.I.MainMenu.ScreenOut(0.5f);
		TownManager.I.MoveMenu.Open(this);

		// The footprint quad is scaled to world units. A 3×2-cell building gives a 6×4 quad,
		// centred like the model and raised 0.1 so it draws above the ground.
		this.moveRectArea = GameObject.Instantiate(Resources.Load("Common/Prefabs/RectArea")) as GameObject;
		this.moveRectArea.transform.parent = this.transform;
		this.moveRectArea.transform.localScale = new Vector3(this.GridX * 2, 1f, this.GridZ * 2);
		this.moveRectArea.transform.localRotation = this.modelObject.transform.localRotation;
		this.moveRectArea.transform.localPosition = new Vector3(offsetX, 0.1f, offsetZ);
		this.moveRectArea.renderer.material = this.moveRectArea.renderer.sharedMaterials[0]; // 複製
		this.moveRectArea.renderer.material.shader = this.selectAreaShader;
		
		// モデルの複製
		this.tempModelObject = GameObject.Instantiate(this.modelObject) as GameObject;
		this.tempModelObject.name = this.tempModelObject.name.Replace("(Clone)", string.Empty);
		this.tempModelObject.SetActive(false);
		
		
		var renderers = this.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			// Reading renderer.materials gives this renderer its own material copies, so the
			// selection shader is not pushed onto other buildings.
			foreach (var material in renderer.materials) // 複製
			{
				if(material.name.IndexOf("bld_mat_sha_") != -1)
				{
					continue;
				}
				if(material.name.IndexOf("bld_mat_") != -1 || material.name.IndexOf("deco_") != -1)
				{
					material.shader = this.selectBuildingShader;
				}
			}
		}
		
		// Layer設定
		foreach(Transform trans in this.transform.GetComponentsInChildren<Transform>())
		{
			// The drag layer lasts until OnMovingEnd restores StageObject.
			trans.gameObject.layer = LayerMask.NameToLayer("3DEffectFront");
		}

		// Touch handlers are attached last, once the area, clone and menus exist.
		this.SetupGesture();
	}
	/// <summary>
	/// 建物移動終了.
	/// </summary>
	public void OnMovingEnd()
	{
		// Stops UpdatePosition's snapping. The move mode itself stays set until the branches below
		// have read it.
		this.isMoving = false;

		this.ClearGesture();


		if (null != this.moveRectArea)
		{
			GameObject.Destroy(this.moveRectArea);
			this.moveRectArea = null;
		}

		// 矢印のリセット
		TownManager.I.ResetArrows();
		TownManager.I.SetArrowsEnable(false);

		// 移動で拡大中の建物を解除しておく
		TownManager.I.CancelSelectBuilding();

		TownManager.I.MoveMenu.Close();
		
		// Precondition: OnMoving must have created tempModelObject. The clone is reactivated so
		// the instance made from it is active, and the rebuild drops the selection shaders and
		// re-applies direction.
		tempModelObject.SetActive(true);
		this.CreateModelObject(this.tempModelObject, true);
		GameObject.Destroy(this.tempModelObject);
		
		// Layer設定をもとに戻す
		foreach(Transform trans in this.transform.GetComponentsInChildren<Transform>())
		{
			trans.gameObject.layer = LayerMask.NameToLayer("StageObject");
		}



		// Set to false on every cancel path, so the placement effect plays only when a move or
		// construction is committed.
		var useCheckCommand = true;

		// 建築中のときはサーバーに投げる
		if( this.isStartup && (State)this.StateContext.CurrentState.GetID() == State.Idle)
		{
			if(TownManager.I.MoveMenu.selectType == BuildingMoveMenu.SelectType.Decide)
			{
				TownManager.I.ClearConstructBuilding();
				if (this.moveStateMode == MoveMode.StorageMove)
				{
					isStartup = false;
					TownManager.I.RequestServerMoveBuilding(this, true);
				}
				else if(this.moveStateMode == MoveMode.ConstructCrystalMove)
				{
					// クリスタル消費
					isStartup = false;
					PlayCompleteEffect();
					TownManager.I.RequestServerConstructCrystalBuilding(this);
				}
				else
				{
					TownManager.I.RequestServerConstructBuilding(this);
				}
			}
			else
			{
				TownManager.I.DestroyConstructBuilding();
				useCheckCommand = false;
			}
		}
		else
		{
			if(TownManager.I.MoveMenu.selectType == BuildingMoveMenu.SelectType.Decide)
			{
				TownManager.I.RequestServerMoveBuilding(this, false);
			}
			else
			{
				this.SetPosition(this.prevMovePosX, this.prevMovePosZ, bLerp: false);
				useCheckCommand = false;
			}
		}

		// Reset only after the branches above, because they read moveStateMode.
		this.moveStateMode = MoveMode.None;
		

		if (useCheckCommand)
		{
			// エフェクト
			var effect = EffectManager.I.Create(EffectManager.Effect.SetBuilding, this.transform);
			if (null != effect)
			{
				effect.Parent = this.ModelObject.transform;
				effect.Position = this.ModelObject.transform.position;
				// The effect is four times the footprint. For example, GridX 3 gives 3*2*4 = 24
				// units across.
				effect.LocalScale = new Vector3(this.GridX * 2 * 4, 2f, this.GridZ * 2 * 4);
				effect.PlayDefault();
			}
		}
	}
	
	
	#endregion
	#region 座標関連
	
	/// <summary>
	/// Converts a world point to a cell. With fieldXMax 40, x = -3.2 gives ceil(36.8) = 37, then
	/// (37+1)/2 = 19. That cell is clamped to [0, fieldXMax-1] and then fitted by
	/// AdjustValidPiecePosition. fieldXMax/2*2 uses integer division, so an odd size such as 41
	/// also adds 40.
	/// </summary>
	private bool GetBuildingPosition(Vector3 pos, BuildingModel.Param info, out int retPosX, out int retPosZ)
	{
		var townMaster = Singleton<GlobalDataManager>.I.townMaster;
		
		retPosX = (int)((Mathf.Ceil(pos.x + townMaster.fieldXMax / 2 * 2) + 1f) / 2f);
		retPosZ = (int)((Mathf.Ceil(pos.z + townMaster.fieldZMax / 2 * 2) + 1f) / 2f);

		if (0 > retPosX)
		{
			retPosX = 0;
		}
		if (Singleton<GlobalDataManager>.I.townMaster.fieldXMax <= retPosX)
		{
			retPosX = Singleton<GlobalDataManager>.I.townMaster.fieldXMax - 1;
		}

		if (0 > retPosZ)
		{
			retPosZ = 0;
		}
		if (Singleton<GlobalDataManager>.I.townMaster.fieldZMax <= retPosZ)
		{
			retPosZ = Singleton<GlobalDataManager>.I.townMaster.fieldZMax - 1;
		}
		
		
		return this.AdjustValidPiecePosition(info, ref retPosX, ref retPosZ);
	}
	
	/// <summary>
	/// Clamps the cell into FieldValidRect and then into the valid X range of its row. Pushing the
	/// right edge in works like this: with posMax 30 and gridX 3, x = 29 moves to 28, so cells
	/// 28–30 are used. The same is then done for Z within the column. It returns false when
	/// TownManager reports no valid range, and the caller then leaves the building where it is.
	/// </summary>
	private bool AdjustValidPiecePosition(BuildingModel.Param info,  ref int refPosX, ref int refPosZ)
	{
		var fieldRect = Singleton<TownManager>.I.FieldValidRect;
		// 配置できる範囲 フィールドの外側は範囲外
		if (fieldRect.x > refPosX)
		{
			refPosX = (int)fieldRect.x;
		}
		if (fieldRect.xMax < refPosX)
		{
			refPosX = (int)fieldRect.xMax;
		}
		if (fieldRect.y > refPosZ)
		{
			refPosZ = (int)fieldRect.y;
		}
		if (fieldRect.yMax < refPosZ)
		{
			refPosZ = (int)fieldRect.yMax;
		}
		
		// 配置できるかどうかで位置を調整する
		int posMin;
		int posMax;
		
		// X座標調整
		if (!Singleton<TownManager>.I.GetPieceValidRangeX(refPosZ, out posMin, out posMax))
		{
			return false;
		}
		// 左に出てるから移動.
		if (posMin > refPosX)
		{
			refPosX = posMin;
		}
		// 右に出てるから移動.
		else if (posMax < refPosX + info.gridX)
		{
			// 内部は+1してるからその分引いてあげないと
			refPosX = posMax + 1 - info.gridX;
		}
		
		// Z座標調整
		if (!Singleton<TownManager>.I.GetPieceValidRengeZ(refPosX, out posMin, out posMax))
		{
			return false;
		}
		// 下に出てるから移動.
		if (posMin > refPosZ)
		{
			refPosZ = posMin;
		}
		
		// 上に出てるから移動.
		if (posMax < refPosZ + info.gridZ)
		{
			// 内部は+1してるからその分引いてあげないと
			refPosZ = posMax + 1 - info.gridZ;
		}
		
		return true;
	}
	
	public void SetPosition(int posX, int posZ, bool bLerp = true)
	{
		// PosX/PosZ are stored even when the world position does not change, so the logical cell
		// is always the last one requested.
		this.PosX = posX;
		this.PosZ = posZ;
		var newPosition = GetFieldPosition (posX, posZ);
		if (this.positionLT == newPosition)
		{
			return;
		}
		this.positionLT = newPosition;

		// With lerp, only positionLT changes and a sound plays; UpdatePosition glides the
		// transform there over later frames. Without lerp, the transform jumps immediately.
		if (bLerp)
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.trans, false, 0.0f);
		}
		else
		{
			this.transform.position = this.positionLT;
		}
	}


	/// <summary>
	/// Inverse of the cell mapping. With fieldXMax 40, cell 21 gives (21-1-20)*2 = 0 and cell 1
	/// gives -40.
	/// </summary>
	public static Vector3 GetFieldPosition(int posX, int posZ)
	{
		var x = (posX - 1 - (Singleton<GlobalDataManager>.I.townMaster.fieldXMax / 2)) * 2;
		var z = (posZ - 1 - (Singleton<GlobalDataManager>.I.townMaster.fieldZMax / 2)) * 2;

		return new Vector3(x, 0, z);
	}
	/// <summary>
	/// Used by dragging. When no valid cell is found, the building stays in its previous cell.
	/// </summary>
	public void SetPosition(Vector3 pos, bool bLerp = true)
	{
		int posX;
		int posZ;
		if (!this.GetBuildingPosition(pos, this.Data, out posX, out posZ))
		{
			return;
		}

		this.SetPosition(posX, posZ, bLerp);
	}
	#endregion


	public void SetSelect(bool enable)
	{
		if (!Application.isPlaying)
		{
			return;
		}
	}
	
	/// <summary>
	/// Affects every renderer under the building, including the move footprint while it exists.
	/// </summary>
	public void SetVisible(bool is_visible)
	{
		Renderer[] renderers = this.GetComponentsInChildren<Renderer>();
		
		foreach (Renderer renderer in renderers)
		{
			renderer.enabled = is_visible;
		}
	}
	
	
	#region イベント
	
	/// <summary>
	/// Raycasts against the Stage layer only. A press inside the footprint starts a drag, stores
	/// the offset from finger to corner so the building does not jump under the finger, and locks
	/// camera pan and zoom.
	/// </summary>
	public void OnTouchDown(Vector2 screen_pos)
	{
		if (this.MoveStateMode != MoveMode.None)
		{
			var hit_pos = Vector3.zero;
			if (CameraManager.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref hit_pos, 1 << LayerMask.NameToLayer ("Stage")))
			{
				// 範囲外の押下フラグは不要よね
				if (TownManager.IsInside(new Rect(hit_pos.x, hit_pos.z, 0.1f, 0.1f), this.GetFieldRect()))
				{
					this.isMoveDragging = true;
					this.moveOffsetPos = this.transform.position - hit_pos;

					var camera = CameraManager.I.root3D.GetComponent<TownCamera>();
					camera.IsEnableMove = false;
					camera.IsEnableZoom = false;
					return;
				}
				
			}
		}

		this.isMoveDragging = false;
	}
	/// <summary>
	/// Only BuildingMove commits on release, and only when the cell is valid. Construct and storage
	/// moves wait for the move menu. Camera control is restored after any release during a move.
	/// </summary>
	private void OnTouchUp(Vector2 screen_pos)
	{
		if (this.MoveStateMode != MoveMode.None)
		{
			if (this.moveStateMode == MoveMode.BuildingMove && this.isMoveDragging)
			{
				if (Singleton<TownManager>.I.IsEnablePlacement(this))
				{
					TownManager.I.MoveMenu.selectType = BuildingMoveMenu.SelectType.Decide;
					this.OnMovingEnd();
				}
			}
			this.isMoveDragging = false;

			var camera = CameraManager.I.root3D.GetComponent<TownCamera>();
			camera.IsEnableMove = true;
			camera.IsEnableZoom = true;
		}
	}
	/// <summary>
	/// Each drag sample goes through SetPosition(Vector3), so the building moves cell by cell with
	/// the lerp sound rather than following the finger smoothly.
	/// </summary>
	private void OnTouch(Vector2 screen_pos)
	{
		if (this.MoveStateMode != MoveMode.None)
		{
			if (this.isMoveDragging)
			{
				var pos = Vector3.zero;
				if (CameraManager.I.Get3DHitPositionAtRayCastfromScreen(screen_pos, ref pos, 1 << LayerMask.NameToLayer ("Stage")))
				{
					this.SetPosition(pos + this.moveOffsetPos);
				}
			}
		}
	}
	#endregion
	public void SetCharacter(Character chara)
	{
		this.character = chara;
	}

	/// <summary>
	/// The point lies (GridZ+1) units along this transform's forward from the model. For example,
	/// GridZ 2 gives 3 units.
	/// </summary>
	public Vector3 GetFrontPosition()
	{
		//! モデルの位置が基準の座標に合わない場合があるのでモデルを基準にする
		return this.ModelObject.transform.position + this.transform.rotation * (Vector3.forward * (this.GridZ + 1) * 2 * 0.5f);
	}

	/// <summary>
	/// 四隅のどこかをランダムで返す
	/// </summary>
	public Vector3 GetRandomCornerPosition()
	{
		int sizeX = this.GridX * 2;
		int sizeZ = this.GridZ * 2;
		
		Vector3[] cornerPositions = new Vector3[8];
		cornerPositions[0] = new Vector3(-sizeX * 0.5f, 0.0f, -sizeZ * 0.5f);
		cornerPositions[1] = new Vector3(-sizeX * 0.5f, 0.0f, 0.0f);
		cornerPositions[2] = new Vector3(-sizeX * 0.5f, 0.0f, sizeZ * 0.5f);
		cornerPositions[3] = new Vector3(0.0f, 0.0f, -sizeZ * 0.5f);
		cornerPositions[4] = new Vector3(0.0f, 0.0f, sizeZ * 0.5f);
		cornerPositions[5] = new Vector3(sizeX * 0.5f, 0.0f, -sizeZ * 0.5f);
		cornerPositions[6] = new Vector3(sizeX * 0.5f, 0.0f, 0);
		cornerPositions[7] = new Vector3(sizeX * 0.5f, 0.0f, sizeZ * 0.5f);

		//! 左下が原点なのでオフセット補正があるので注意
		return this.transform.position + this.transform.rotation * cornerPositions[UnityEngine.Random.Range( 0, cornerPositions.Length)];
	}

	/// <summary>
	/// Footprint in grid cells. Type1 and Type3 swap width and height, so a 3×2 building turned 90
	/// degrees covers 2×3 cells.
	/// </summary>
	public Rect GetRect()
	{
		float width = this.GridX;
		float height = this.GridZ;
		switch (this.directionType)
		{
		case Refer.TownDirectionType.Type1:
		case Refer.TownDirectionType.Type3:
			width = this.GridZ;
			height = this.GridX;
			break;
		}
		return new Rect(this.PosX, this.PosZ, width, height);
	}
	/// <summary>
	/// Same footprint in world units, doubled from cells and anchored at the transform position.
	/// The touch code hit-tests against it.
	/// </summary>
	public Rect GetFieldRect()
	{
		float width = this.GridX * 2;
		float height = this.GridZ * 2;
		switch (this.directionType)
		{
		case Refer.TownDirectionType.Type1:
		case Refer.TownDirectionType.Type3:
			width = this.GridZ * 2;
			height = this.GridX * 2;
			break;
		}
		Vector3 pos = this.transform.position;
		return new Rect(pos.x, this.transform.position.z, width, height);
	}
	
	/// <summary>
	/// Returns the master row whose bLevel equals Level. List.Find returns null when no row
	/// matches.
	/// </summary>
	public BuildingModel.BuildingInfo GetBuildingInfo()
	{
		return Data.cityBuildlingLevelMasterArr.Find(
			(BuildingModel.BuildingInfo o) =>
		{
			return o.bLevel == this.Level;
		});
	}
	
	/// <summary>
	/// 描画
	/// </summary>
	protected override void OnDrawGizmos()
	{
		// 建物エリアを描画
		{
			var fieldRect = GetFieldRect();

			Gizmos.color = Color.yellow;

			Gizmos.DrawLine(new Vector3(fieldRect.x, 0, fieldRect.y), new Vector3(fieldRect.x, 0, fieldRect.y + fieldRect.height));
			Gizmos.DrawLine(new Vector3(fieldRect.x, 0, fieldRect.y + fieldRect.height), new Vector3(fieldRect.x + fieldRect.width, 0, fieldRect.y + fieldRect.height));
			Gizmos.DrawLine(new Vector3(fieldRect.x + fieldRect.width, 0, fieldRect.y + fieldRect.height), new Vector3(fieldRect.x + fieldRect.width, 0, fieldRect.y));
			Gizmos.DrawLine(new Vector3(fieldRect.x + fieldRect.width, 0, fieldRect.y), new Vector3(fieldRect.x, 0, fieldRect.y));
		}

		base.OnDrawGizmos();
	}


	/// <summary>
	/// True only while the icon for the building's resource is showing. Fountain and other types
	/// always give false.
	/// </summary>
	public bool IsAccumulateProduction()
	{
		switch ((Refer.BuildingResourceType)this.Data.resourceType)
		{
			case Refer.BuildingResourceType.Soul:
				return this.soulProductionValueIcon != null && this.soulProductionValueIcon.IsShow();
			case Refer.BuildingResourceType.Rune:
				return this.runeProductionValueIcon != null && this.runeProductionValueIcon.IsShow();
			case Refer.BuildingResourceType.Love:
				return this.loveProductionValueIcon != null && this.loveProductionValueIcon.IsShow();
			case Refer.BuildingResourceType.Money:
				return this.productionValueIcon != null && this.productionValueIcon.IsShow();
			default:
				break;
		}
		return false;
	}

	/// <summary>
	/// Reads the current amount, hides the icon when it cannot be read, and otherwise acts only
	/// when the amount has changed. The amount is kept in ProductionValue.
	/// </summary>
	private void UpdateProduction()
	{
		int nowValue;
		int maxValue;
		if (!this.GetProductionValue(out nowValue, out maxValue))
		{
			switch ((Refer.BuildingResourceType)this.Data.resourceType)
			{
				case Refer.BuildingResourceType.Soul:
					this.soulProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Rune:
					this.runeProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Fountain:
					this.fountainProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Love:
					this.loveProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Money:
					this.productionValueIcon.Show(false);
					break;
				default:
					break;
			}

			return;
		}
		// Icons keep whatever visibility they were last given until the amount changes.
		if (this.ProductionValue == nowValue)
		{
			return;
		}
		this.ProductionValue = nowValue;

		// For ordinary buildings GetProductionValue already fails outside Idle, so this branch is
		// reached only by startup buildings in Construction or ConstructionComplete.
		if ((State)this.StateContext.CurrentState.GetID() != State.Idle)
		{
			this.productionValueIcon.Show(false);
			return;
		}
		
		if (TownManager.I.NowPlayingMode != TownManager.PlayingMode.MyHome)
		{
			this.productionValueIcon.Show(false);
		}
		else if (10 <= this.ProductionValue)
		{
			switch ((Refer.BuildingResourceType)this.Data.resourceType)
			{
				case Refer.BuildingResourceType.Soul:
					this.soulProductionValueIcon.Show(true, this);
					break;
				case Refer.BuildingResourceType.Rune:
					this.runeProductionValueIcon.Show(true, this);
					break;
				case Refer.BuildingResourceType.Fountain:
					this.fountainProductionValueIcon.Show(true, this);
					break;
				case Refer.BuildingResourceType.Love:
					this.loveProductionValueIcon.Show(true, this);
					break;
				case Refer.BuildingResourceType.Money:
					this.productionValueIcon.Show(true, this);
					break;
				default:
					break;
			}
		}
		else
		{
			switch ((Refer.BuildingResourceType)this.Data.resourceType)
			{
				case Refer.BuildingResourceType.Soul:
					this.soulProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Rune:
					this.runeProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Fountain:
					this.fountainProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Love:
					this.loveProductionValueIcon.Show(false);
					break;
				case Refer.BuildingResourceType.Money:
					this.productionValueIcon.Show(false);
					break;
				default:
					break;
			}
		}

		if (this.Data.resourceType != (int)Refer.BuildingResourceType.Money)
		{
			return;
		}

		AccumulateType accumulateType = AccumulateType.None;
		// With a maximum of 500, amounts of 400 or more count as Full, 10 to 399 as Half, and less
		// than 10 as None.
		if (maxValue * 0.8f <= this.ProductionValue)
		{
			accumulateType = AccumulateType.Full;
		}
		else if (10 <= this.ProductionValue)
		{
			accumulateType = AccumulateType.Half;
		}
	
		var transforms = this.GetComponentsInChildren<Transform>(true);
		foreach (var trans in transforms)
		{
			//! gold_0000がAccumulateType.Half、gold_0100がAccumulateType.Fullの結果
			if (trans.gameObject.name.Contains("gold_0000"))
			{
				if (accumulateType == AccumulateType.Half)
				{
					trans.gameObject.SetActive(true);
				}
				else
				{
					trans.gameObject.SetActive(false);
				}
			}
			if (trans.gameObject.name.Contains("gold_0100"))
			{
				if (accumulateType == AccumulateType.Full)
				{
					trans.gameObject.SetActive(true);
				}
				else
				{
					trans.gameObject.SetActive(false);
				}
			}

		}
	}

	public void PickingProductionValue()
	{
		this.RequestGetProductionValue();
	}

	/// <summary>
	/// Only a Bank shows a fill level, based on the player's gold against its moneyMax. With
	/// moneyMax 10000, 6000 gold is Half and 8000 is Full.
	/// </summary>
	private void UpdateStorage()
	{
		if (this.Info == null)
		{
			return;
		}

		BuildingModel.BuildingInfo townInfo = null;

		int nowValue;
		int maxValue;
		Type bId = (Type)this.Info.bId;
		switch (bId)
		{
		case Type.Bank:	// 銀行
			townInfo = this.Data.cityBuildlingLevelMasterArr.Find(
				(BuildingModel.BuildingInfo o) =>
				{
					return o.bLevel == this.Level;
				});
			
			if (townInfo == null)
			{
				return;
			}
			break;
		default:
			return;
		}
		maxValue = townInfo.moneyMax;
		nowValue = Singleton<GlobalDataManager>.I.m_Player.status.gold;


		AccumulateType accumulateType = AccumulateType.None;
		if (maxValue * 0.8f <= nowValue)
		{
			accumulateType = AccumulateType.Full;
		}
		else if (maxValue * 0.5f <= nowValue)
		{
			accumulateType = AccumulateType.Half;
		}

		var transforms = this.GetComponentsInChildren<Transform>(true);
		foreach (var trans in transforms)
		{
			//! gold_0000がAccumulateType.Half、gold_0100がAccumulateType.Fullの結果
			if (trans.gameObject.name.Contains("eather_0000") || trans.gameObject.name.Contains("gold_0000"))
			{
				if (accumulateType == AccumulateType.Half)
				{
					trans.gameObject.SetActive(true);
				}
				else
				{
					trans.gameObject.SetActive(false);
				}
			}
			if (trans.gameObject.name.Contains("eather_0100") || trans.gameObject.name.Contains("gold_0100"))
			{
				if (accumulateType == AccumulateType.Full)
				{
					trans.gameObject.SetActive(true);
				}
				else
				{
					trans.gameObject.SetActive(false);
				}
			}
		}
		return;
	}

	// 生産MAXになるまでの残り時間を返す
	// 生産が止まっているUIでは -1 を各自で処理して扱う.
	public int GetProductionValueMaxRemainSeconds()
	{
		int secondsTotal = 0;
		int max = 0;
		int secRemain = 0;
		if (this.isStartup)
		{
			return -1;
		}
		
		if (this.Info == null)
		{
			return -1;
		}
		
		if ((State)this.StateContext.CurrentState.GetID() != State.Idle)
		{
			return -1;
		}
		
		if (this.Info.status == (int)Refer.BuildingStatus.StopProduction)
		{
			return -1;
		}
		if (this.Data.resourceType == (int)Refer.BuildingResourceType.None)
		{
			return -1;
		}
		
		var townInfo = this.Data.cityBuildlingLevelMasterArr.Find(
			(BuildingModel.BuildingInfo o) =>
			{
				return o.bLevel == this.Level;
			});
		
		if (townInfo == null)
		{
			return -1;
		}
		
		float add = 0f;
		switch ((Refer.BuildingResourceType)this.Data.resourceType)
		{
		case Refer.BuildingResourceType.Soul:
			if (townInfo.addMoney <= 0f)
			{
				return -1;
			}
			if (townInfo.addMoneyMax <= 0)
			{
				return -1;
			}
			add = townInfo.addMoney;
			max = townInfo.addMoneyMax;
			break;
		case Refer.BuildingResourceType.Rune:
			add = 10f;
			max = 10;
			break;
		case Refer.BuildingResourceType.Fountain:
			add = 10f;
			max = 10;
			break;
		case Refer.BuildingResourceType.Love:
			add = 10f;
			max = 10;
			break;
		case Refer.BuildingResourceType.Money:
			if (townInfo.addMoney <= 0f)
			{
				return -1;
			}
			if (townInfo.addMoneyMax <= 0)
			{
				return -1;
			}
			add = townInfo.addMoney;
			max = townInfo.addMoneyMax;
			break;
		default:
			return -1;
		}
		// With an empty spendTime, Money and Soul count from zero (600/0.5 = 1200 seconds in the
		// example above). Rune and Love skip the date checks and return 0.
		if (string.IsNullOrEmpty(this.Info.spendTime))
		{
			// 地のまま
			secondsTotal = 0;
		}
		else
		{
			if (this.Data.resourceType == (int)Refer.BuildingResourceType.Rune)
			{
				//! 出来ていない時が-1、出来ている時が0、出来ていない時がプラスの値を算出する
				if (string.IsNullOrEmpty(this.Info.stoneCollectExpectedDate))
				{
					return -1;
				}

				DateTime collectExpectedTime = TownManager.GetDateTimeFromString(this.Info.stoneCollectExpectedDate);	// マイナスなら未収取
				
				DateTime nowTime = TownManager.GetNowDateTime();
				var remainSpan = nowTime - collectExpectedTime;
				// A collect date that has already passed means the runes are ready, so 0 seconds
				// remain; otherwise the seconds left are floored.
				if (remainSpan.TotalSeconds >= 0)
				{
					secRemain = 0;
				}
				else
				{
					TimeSpan diffTime = collectExpectedTime - nowTime;
					secRemain = Mathf.FloorToInt((float)diffTime.TotalSeconds);
				}
			}
			else if (this.Data.resourceType == (int)Refer.BuildingResourceType.Love)
			{
				if (string.IsNullOrEmpty(this.Info.cafeNextHavestTime))
				{
					return -1;
				}

				DateTime nextHarvestTime = TownManager.GetDateTimeFromString(this.Info.cafeNextHavestTime);
				DateTime nowTime = TownManager.GetNowDateTime();
				if (this.Info.IsCoffeeBarCanReceive())
				{
					secRemain = 0;
				}
				else if (this.Info.IsCoffeeBarUsing())
				{
					secRemain = Mathf.FloorToInt((float)(nextHarvestTime - nowTime).TotalSeconds);
				}
				else
				{
					secRemain = -1;
				}
			}
			else if (this.Data.resourceType == (int)Refer.BuildingResourceType.Fountain)
			{
				return -1;
			}
			else
			{
				var prevSpan = TimeSpan.Parse(this.Info.spendTime);
				// Adds the time elapsed since ProductionStartTime to the stored spendTime, then
				// multiplies by the rate. secondsTotal holds an amount, not seconds.
				var span = new TimeSpan(TownManager.GetNowDateTime().Ticks - this.ProductionStartTime.Ticks);
				prevSpan += span;

				secondsTotal = Mathf.FloorToInt((float)prevSpan.TotalSeconds * add);
			}
		}
		
		// Rune, Love and Fountain have already set secRemain above, so only rate-based resources
		// are capped and converted here.
		if (this.Data.resourceType != (int)Refer.BuildingResourceType.Rune
			&& this.Data.resourceType != (int)Refer.BuildingResourceType.Love
			&& this.Data.resourceType != (int)Refer.BuildingResourceType.Fountain)
		{
			if (max < secondsTotal)
			{
				secondsTotal = max;
				secRemain = 0;
			}
			else
			{
				secRemain = Mathf.FloorToInt((max - secondsTotal) / add);
			}
		}

		return secRemain;

	}
	/// <summary>
	/// Startup buildings may report production only while under construction; all others must be
	/// Idle. Money and Soul grow with time at addMoney per second. Rune, Love and Fountain are
	/// either 0 or the full 10. The result is capped at maxValue.
	/// </summary>
	public bool GetProductionValue(out int nowValue, out int maxValue)
	{
		nowValue = 0;
		maxValue = 0;
		
		if (this.isStartup)
		{
			switch ((State)this.StateContext.CurrentState.GetID())
			{
				case State.Construction:
				case State.ConstructionComplete:
					break;
				default:
					return false;
			}
		}
		else if ((State)this.StateContext.CurrentState.GetID() != State.Idle)
		{
			return false;
		}
		
		if (this.Info == null)
		{
			return false;
		}
		
		if (this.Info.status == (int)Refer.BuildingStatus.StopProduction)
		{
			return false;
		}
		if (this.Data.resourceType == (int)Refer.BuildingResourceType.None)
		{
			return false;
		}

		var townInfo = this.Data.cityBuildlingLevelMasterArr.Find(
			(BuildingModel.BuildingInfo o) =>
			{
				return o.bLevel == this.Level;
			});
		
		if (townInfo == null)
		{
			return false;
		}
		
		float add = 0f;
		switch ((Refer.BuildingResourceType)this.Data.resourceType)
		{
		case Refer.BuildingResourceType.Soul:
			if (townInfo.addMoney <= 0f)
			{
				return false;
			}
			if (townInfo.addMoneyMax <= 0)
			{
				return false;
			}
			add = townInfo.addMoney;
			maxValue = townInfo.addMoneyMax;
			break;
		case Refer.BuildingResourceType.Rune:
			add = 10f;
			maxValue = 10;
			break;
		case Refer.BuildingResourceType.Fountain:
			add = 10f;
			maxValue = 10;
			break;
		case Refer.BuildingResourceType.Love:
			add = 10f;
			maxValue = 10;
			break;
		case Refer.BuildingResourceType.Money:
			if (townInfo.addMoney <= 0f)
			{
				return false;
			}
			if (townInfo.addMoneyMax <= 0)
			{
				return false;
			}
			add = townInfo.addMoney;
			maxValue = townInfo.addMoneyMax;
			break;
		default:
			return false;
		}
		if (string.IsNullOrEmpty(this.Info.spendTime))
		{
			// 地のまま
			nowValue = 0;
		}
		else
		{
			if (this.Data.resourceType == (int)Refer.BuildingResourceType.Rune)
			{
				DateTime collectExpectedTime = TownManager.GetDateTimeFromString(this.Info.stoneCollectExpectedDate);	// マイナスなら未収取
				DateTime nowTime = TownManager.GetNowDateTime();
				var remainSpan = nowTime - collectExpectedTime;
				if (remainSpan.TotalSeconds >= 0)
				{
					nowValue = maxValue;
				}
			}
			else if (this.Data.resourceType == (int)Refer.BuildingResourceType.Love)
			{
				if (this.Info.IsCoffeeBarCanReceive())
				{
					nowValue = maxValue;
				}
			}
			else if (this.Data.resourceType == (int)Refer.BuildingResourceType.Fountain)
			{
				if (this.Info.wishLeft > 0)
				{
					// Side effect: because UpdateProduction calls this every frame, the fountain
					// icon's event look is refreshed on every read while wishes remain.
					this.fountainProductionValueIcon.ChangeEvent(this.Info.IsGoldFountainWishEventOpen());
					nowValue = maxValue;
				}
			}
			else
			{
				var prevSpan = TimeSpan.Parse(this.Info.spendTime);
				var span = new TimeSpan(TownManager.GetNowDateTime().Ticks - this.ProductionStartTime.Ticks);
				
				// A negative span, when ProductionStartTime lies in the future, is ignored. For
				// example, spendTime 00:05:00 plus 100 seconds at 0.5 gives floor(400*0.5) = 200
				// before the cap.
				if (span.TotalSeconds > 0)
				{
					prevSpan += span;
				}
				
				nowValue = Mathf.FloorToInt((float)prevSpan.TotalSeconds * add);
			}
		}
		if (maxValue < nowValue)
		{
			nowValue = maxValue;
		}
		return true;
	}

	/// <summary>
	/// Plays the completion effect at twice the footprint, then grows the model from zero height
	/// back to full height in 0.5 seconds.
	/// </summary>
	public void PlayCompleteEffect()
	{
		// エフェクト
		var effect = EffectManager.I.Create(EffectManager.Effect.CompleteBuilding, this.ModelObject.transform);
		if (null != effect)
		{
			effect.transform.parent = this.ModelObject.transform;
			effect.transform.position = this.ModelObject.transform.position;
			effect.transform.localScale = new Vector3(this.GridX * 2 * 2, 4, this.GridZ * 2 * 2);
			effect.PlayDefault();
		}
		this.ModelObject.transform.localScale = new Vector3(1,0,1);

		iTween.ScaleTo(this.ModelObject.gameObject,iTween.Hash(
			"scale",Vector3.one
			,"time", 0.5f
			,"islocal",true
			,"easetype",iTween.EaseType.easeOutBack
			));
	}

	/// <summary>
	/// Does nothing unless something has accumulated and a level row exists. For Rune, Love and
	/// Fountain that means the full 10.
	/// </summary>
	public void RequestGetProductionValue()
	{
		if (0 >= this.ProductionValue)
		{
			return;
		}
		
		var townInfo =  this.Data.cityBuildlingLevelMasterArr.Find(
			(BuildingModel.BuildingInfo o) =>
			{
				return o.bLevel == this.Level;
			});
		
		if (townInfo == null)
		{
			return;
		}

		if (this.Data.resourceType == (int)Refer.BuildingResourceType.Money)
		{
			if (townInfo.addMoney <= 0f)
			{
				return;
			}
			if (townInfo.addMoneyMax <= 0)
			{
				return;
			}

			Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0.0f);
			// Shows the gained amount, then hides the icon and both gold fill objects before
			// sending the request.
			this.townAddValue.Show(this.ModelObject, this.ProductionValue, new Color(1,1,0.36f), 4f);
			this.productionValueIcon.Show(false);
			//! マネー関連の生産値表示エフェクトを非表示にする
			var transforms = this.GetComponentsInChildren<Transform>(true);
			foreach (var trans in transforms)
			{
				//! gold_0000がAccumulateType.Half、gold_0100がAccumulateType.Fullの結果
				if (trans.gameObject.name.Contains("gold_0000"))
				{
					trans.gameObject.SetActive(false);
				}
				if (trans.gameObject.name.Contains("gold_0100"))
				{
					trans.gameObject.SetActive(false);
				}
			}

			// 共通エフェクトの再生
			{
				var effect = EffectManager.I.Create(EffectManager.Effect.GetGold, this.transform);
				if (null != effect)
				{
					effect.Parent = this.ModelObject.transform;
					effect.Position = this.ModelObject.transform.position;
					effect.PlayDefault();
				}

				// Clearing spendTime makes GetProductionValue read 0 from the next frame on,
				// before the server replies.
				this.Info.spendTime = string.Empty;
				TownManager.I.RequestGetGoldValue(this);
			}
		}
		if (this.Data.resourceType == (int)Refer.BuildingResourceType.Soul)
		{
			if (townInfo.addMoney <= 0f)
			{
				return;
			}
			if (townInfo.addMoneyMax <= 0)
			{
				return;
			}

			Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0.0f);
			this.townAddValue.Show(this.ModelObject, this.ProductionValue, new Color(0.21f, 1f, 1f), 4f);
			this.soulProductionValueIcon.Show(false);
			EffectController effect = EffectManager.I.Create(100000, this.transform);
			if (null != effect)
			{
				effect.Parent = this.ModelObject.transform;
				effect.Position = this.ModelObject.transform.position + new Vector3(-3.87f, 4, -2.3f);
				effect.PlayDefault();
			}

			// Same local reset as for Money, so the Soul amount drops to 0 at once.
			this.Info.spendTime = string.Empty;
			TownManager.I.RequestGetSoulValue(this);
		}
		if (this.Data.resourceType == (int)Refer.BuildingResourceType.Rune)
		{
			TownManager.I.RequestGetRuneValue(this);
		}
		if (this.Data.resourceType == (int)Refer.BuildingResourceType.Fountain)	// 噴水.
		{
			Singleton<SoundManager>.I.Play(SoundManager.SE.decide, false, 0.0f);
			TownManager.I.RequestServerCoinFountain(this);
		}
		
		if (this.Data.resourceType == (int)Refer.BuildingResourceType.Love)	// カフェ.
		{
			TownManager.I.RequestServerCoffeeBar(this);
		}

	}

	/// <summary>
	/// Takes the entry for this building's ubId from the server result. It stores the next collect
	/// date, which makes GetProductionValue read 0 again, and hides the rune icon. Sound and effect
	/// play only when items were actually granted.
	/// </summary>
	public void OnRuneRequestHook(TownGetRunesModel ret)
	{
		var param = ret.result.addstones.Find(o => { return o.ubId == this.Info.ubId; });
		if (param == null)
		{
			// そもそも取得できない
			return;
		}
		this.Info.stoneCollectExpectedDate = param.nextCollectableAt;
		this.runeProductionValueIcon.Show(false);

		if (param.addItem.Count <= 0)
		{
			// 収穫できなかった.
			return;
		}
		//広場獲得SE.
		Singleton<SoundManager>.I.Play(SoundManager.SE.sell, false, 0.0f);

		// エフェクト
		var effect = EffectManager.I.Create(100100, this.transform);
		if (null != effect)
		{
			effect.Parent = this.ModelObject.transform;
			effect.Position = this.ModelObject.transform.position;
			effect.PlayDefault();
		}
	}

	public bool IsTownMissionBoard()
	{
		bool ret = false;
		if ((Type)this.Data.bId == Type.MissionBoard)
		{
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// Only a mission board shows the balloon, and only in the player's own town while the player
	/// holds a mission or a mission clear.
	/// </summary>
	private void UpdateTownMission()
	{
		if (this.IsTownMissionBoard() == false)
		{
			return;
		}
		if (TownManager.I.NowPlayingMode != TownManager.PlayingMode.MyHome)
		{
			this.townMissionBalloon.Show(false);
			return;
		}
		if (Singleton<GlobalDataManager>.I.m_Player.status.hasTownMission == (int)Refer.TownMissionPossession.Possess
			|| Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear == (int)Refer.TownMissionPossession.Possess
			|| Singleton<GlobalDataManager>.I.m_Player.status.hasTownMissionClear == (int)Refer.TownMissionPossession.Possess)
		{
			this.townMissionBalloon.Show(true, this);
		}
		else
		{
			this.townMissionBalloon.Show(false);
		}
	}
	
	/// <summary>
	/// True only when union is enabled for the town, this building has a UnionInfo, and no master
	/// row exists for Level+1, meaning it is at its top level.
	/// </summary>
	public bool IsComposeEnable()
	{
		// 建物の合成が有効では無ければ.
		if (Singleton<GlobalDataManager>.I.m_Player.town.enableUnion == 0)
		{
			return false;
		}
		
		// 合成指定の建物ではなかったら.
		if (this.UnionInfo == null)
		{
			return false;
		}
		
		// 次のレベル
		var nextInfo = this.Data.cityBuildlingLevelMasterArr.Find(
			(BuildingModel.BuildingInfo o) =>
			{
				return o.bLevel == this.Level + 1;
			});
		// 最大レベルでなければ.
		if (nextInfo != null)
		{
			return false;
		}
		
		return true;
	}

	//----------------------------------------------
	/// <summary>
	/// For SE and animation.
	/// </summary>
	private AudioSource m_AudioSource = null;
	/// <summary>
	/// Filled by UpdateBuildingActionInfo and read by OnSelect for CommonAction buildings.
	/// </summary>
	private List<string> m_VoiceList = new List<string>(); //!< 建物のボイスファイル名
	private List<string> m_MotionList = new List<string>(); //!< 建物のアニメーション名
	private List<string> m_ShaderList = new List<string>(); //!< 建物のシェーダー名リスト
	/// <summary>
	/// For powered up building.
	/// </summary>
	private GameObject tempModelObject = null;
	/// <summary>
	/// Offset from finger to transform recorded at touch-down and added to every drag sample.
	/// </summary>
	private Vector3 moveOffsetPos = Vector3.zero;
	/// <summary>
	/// Target corner position in world units. SetPosition writes it and UpdatePosition snaps it and
	/// lerps the transform toward it.
	/// </summary>
	private Vector3 positionLT = Vector3.zero;
	private Vector3 positionEnd = Vector3.zero;
	/// <summary>
	/// Public flag that OnSelect sets to true on every tap and clears after playing a building's
	/// own voice or motion.
	/// </summary>
	public bool isPlaySelectSE = true;
	
	/// <summary>
	/// 建物のアクション情報(ボイス・モーション)を更新
	/// </summary>
	public void UpdateBuildingActionInfo()
	{
		this.m_VoiceList.Clear();
		this.m_MotionList.Clear();
		
		if(this.Data == null)
		{
			return;
		}
		
		BuildingModel.BuildingInfo info = this.GetBuildingInfo();
		
		// アクションが関係ない建物なら
		if(info == null || info.assetName == null || info.assetName == string.Empty)
		{
			return;
		}
		
		//----
		string[] split = info.assetName.Split(',');
		
		//----
		// 会話できる街アイテム
		this.m_VoiceList.Clear();
		for(int i = 0; i < split.Length; ++i)
		{
			// ボイス
			if(split[i].Contains("[se]"))
			{
				// Voice.
				if(this.m_AudioSource == null)
				{
					this.m_AudioSource = this.gameObject.AddComponent<AudioSource>();
				}
				
				string path = info.GetVoicePath(this.Data.bId, split[i].Replace("[se]", string.Empty));
				// voice lazy loading.
				Singleton<ResourceManager>.I.LoadAsyncRequest(path, this, delegate(AssetModel asset)
				{
					this.m_VoiceList.Add(path);
				}, true);
			}
			// モーション
			else if(split[i].Contains("[an]"))
			{
				this.m_MotionList.Add(split[i].Replace("[an]", string.Empty));
			}
		}
	}

	/// <summary>
	/// Batch form of the above. Paths are added to each building's list immediately, and all voices
	/// are then loaded in one request run on TownManager. The method yields only when at least one
	/// voice was found.
	/// </summary>
	public static IEnumerator UpdateBuildingActionInfo(List<Building> buildings)
	{
		List<string> voicePaths = new List<string>();
		
		foreach(Building building in buildings)
		{
			building.m_VoiceList.Clear();
			building.m_MotionList.Clear();

			if (building.Data == null)
			{
				continue;
			}
			
			BuildingModel.BuildingInfo info = building.GetBuildingInfo();
			
			// アクションが関係ない建物なら
			if(info == null || info.assetName == null || info.assetName == string.Empty)
			{
				continue;
			}
			
			//----
			string[] args = info.assetName.Split(',');
			
			//----
			// 会話できる街アイテム
			for(int i = 0; i < args.Length; ++i)
			{
				// ボイス
				if(args[i].Contains("[se]"))
				{
					// Voice.
					if(building.m_AudioSource == null)
					{
						building.m_AudioSource = building.gameObject.AddComponent<AudioSource>();
					}
					
					string path = info.GetVoicePath(building.Data.bId, args[i].Replace("[se]", string.Empty));
					building.m_VoiceList.Add(path);
					voicePaths.Add(path);
				}
				// モーション
				else if(args[i].Contains("[an]"))
				{
					building.m_MotionList.Add(args[i].Replace("[an]", string.Empty));
				}
			}
		}
		
		if(voicePaths.Count > 0)
		{
			yield return Singleton<TownManager>.I.StartCoroutine(Singleton<ResourceManager>.I.LoadAsync(voicePaths, Singleton<TownManager>.I, null, true, false, true));
		}
	}
	//----------------------------------------------------------------------------------
	public bool IsExploreEntrance()
	{
		bool ret = false;
		if ((Type)this.Data.bId == Type.ExploreEntrance)
		{
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// Like the default-shader pass in CreateModelObject, but with the given colour. It matches
	/// only "bld_mat_" and "deco_" names, and edits shared materials.
	/// </summary>
	public void ChangeColor(Color color)
	{
		var renderers = this.GetComponentsInChildren<Renderer>();
		foreach (var renderer in renderers)
		{
			foreach (var material in renderer.sharedMaterials)
			{
				if (material.name.IndexOf("bld_mat_sha_") != -1)
				{
					material.shader = shadowBuildingShader;
				}
				else if (material.name.IndexOf("bld_mat_") != -1 || material.name.IndexOf("deco_") != -1)
				{
					material.shader = defaultBuildingShader;
					material.SetColor("_Color", color);
				}
			}
		}
	}
}
