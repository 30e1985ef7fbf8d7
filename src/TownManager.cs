/*
 * Builds and runs the town scene as a singleton split across partial files. Awake creates the
 * field, town and overall UI roots from Resources prefabs and caches the menu components. Start
 * preloads resources and effects, then runs Setup in MyHome mode. Setup loads master data and
 * either the player's or a friend's town through network requests that poll a flag until a
 * callback fires, then loads models, picks walking characters and sets the night tint. It ends by
 * handing control to a town state. The steps share Data, NowPlayingMode and the GlobalDataManager
 * player and friend town records.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;
using App.Network;

//----------------------------------------------------------------------
// @brief 街管理クラス
//----------------------------------------------------------------------
public partial class TownManager : Singleton<TownManager>
{
    public const int CITY_INFO_REFRESH_INTERVAL_MINUTES = 5;

	private const float outlineEditMinDistanceSize = 0.0005f;
	private const float outlineEditMaxDistanceSize = 0.0001f;
	private const float outlineWalkMinDistanceSize = 0.001f;
	private const float outlineWalkMaxDistanceSize = 0.002f;
	
	/// <summary>
	/// Preloaded in Start only while the tutorial is at the town-appear step or a reset user is
	/// heading to the world tutorial.
	/// </summary>
	public const string pathCutScene	= "CutScene/Prefabs/CutScene_0001.prefab";
	// 共通
	public const string defaultSkyModel		= "mdl_obj_9000_sky";
	public const string defaultShipModel		= "mdl_obj_9000_ship";
	public const string defaultField1Model	= "field_chips_40x41_1";
	public const string defaultField2Model	= "field_chips_40x41_2";
	public const string defaultField3Model	= "field_chips_40x41_3";
	public const string defaultField4Model	= "field_chips_40x41_4";
	public const string defaultField5Model	= "field_chips_40x41_5";
	public const string defaultField6Model	= "field_chips_40x41_6";
	public const string defaultField7Model	= "field_chips_40x41_7";
	public const string defaultField8Model	= "field_chips_40x41_8";
	
// BGM
	public const string defaultBgm = "Town";

// フクロウ
	public static string[] fukuroModelNames = {
		"fukuro_01",
		"fukuro_02",
		string.Empty,
		"fukuro_03",
		string.Empty,
		"fukuro_04",
	};

// 建設中
	public static string[] constructModelNames = {
		"bld_00006910", // 街の基盤
		"bld_00006900",	// 宿
		"bld_00007000",	// 牧場
		"bld_00007100",	// アイテムショップ
		"bld_00007200", // 畑
		"bld_00007300", // クラフトショップ
	};

//　建設完了
	public static string[] completeModelNames = {
		"bld_00007410", // 街の基盤
		"bld_00007400",	// 宿
		"bld_00007500",	// 牧場
		"bld_00007600",	// アイテムショップ
		"bld_00007700", // 畑
		"bld_00007800", // クラフトショップ
	};
	
// キュー通信の待ち時間
	const float queueRequestGetGoldWaitTime = 1f;
	/// <summary>
	/// Each wait time is one second and pairs with the remaining-time, pending-flag and value-list
	/// fields for gold, soul and rune further down.
	/// </summary>
	const float queueRequestGetSoulWaitTime = 1f;
	const float queueRequestGetRuneWaitTime = 1f;
	
	private GameObject fieldPanel = null;
	[SerializeField] private GameObject	buildingRoot = null;
	/// <summary>
	/// Carpenters spawned for the town. Setup clears them through DestroyAllCarpenter before it
	/// reloads the scene.
	/// </summary>
	private List<Character> carpenterList = new List<Character>();		//!< 大工
	private List<Building> buildings = new List<Building>();			//!< 建物
	[SerializeField]
	private TownCamera			townCamera = null;
	public Camera BuildingCamera = null;
	public Camera PlayerCanera = null;

	private OdekakeMenu	odekakeMenu = null;
	private CarpenterMenu carpenterMenu = null;
    
    public GameObject OverAllObject;
	private UI_RegionUpgrade	regionUpgradeMenu = null;	
	
	private Building			constructBuilding = null;
	private bool				isWalkingMode = false;
	/// <summary>
	/// Default scale of 2 on every axis for characters in walking mode.
	/// </summary>
	private Vector3				walkCharactorScale = new Vector3(2f, 2f, 2f);
	private List<TownCharacter> bathCharas = new List<TownCharacter>();
	private List<TownCharacter> walkCharas = new List<TownCharacter>();
	
	public  List<TownMasterModel.RegionPos> RoadPosList = new List<TownMasterModel.RegionPos>();
	public  List<TownMasterModel.RegionPos> RegionPosList = new List<TownMasterModel.RegionPos>();
	public 	bool IsFirstTown = true;
	
    public bool IsSuspend { get; set; }

	public GameObject TownPanel { get; private set; }		// 街用のパネル
	public GameObject BuildingRoot { get { return buildingRoot; } }
	public TownCamera MainCamera { get { return townCamera; } }
	public TownMainMenu MainMenu { get; private set; }
	public BuildingMenu BuildingMenu { get; private set; }
	public BuildingInfoMenu BuildingInfoMenu { get; private set; }
	public UI_BuildingConfirm BuildingConfirmMenu { get; private set; }	//!< 建物設置確認メニュー
	public BuildingMoveMenu MoveMenu { get; private set; }
	public UI_GiftMenu GiftMenu { get; private set; }
	public UI_BuildingCompose BuildingComposeMenu { get; private set; }
	public List<Building> Buildings { get { return buildings; } set { buildings = value; }}		//!< 建物リスト
	public Building CityBases { get; private set; }				//!< 市場
	public TownModel.Param Data { get; private set; }			//!< 街情報
	public FriendInfo OdekakeFriendInfo { get; set; }		//!< お出かけで飛んでいく友達情報

	public bool IsWalkingMode
	{
		get { return isWalkingMode; }
		set { isWalkingMode = value; }
	}
	public Vector3 CharactorScale{ get; private set;}

	public List<SoundManager.BGM> bgmList = new List<SoundManager.BGM>();
	private bool isRunningJukeBox;
	private int currentBGMIndex;
	private List<Material> matList = new List<Material>();		// 建物のマテリアル保存用
	public	Color	buildingColor = Color.white;			// 建物の色
	public	Color	characterColor = Color.white;			// キャラクターの色


	/// <summary>
	/// Setup uses only index 0, (0.4, 0.4, 1, 1), as the night tint for buildings and characters
	/// when the town's shipThemeOrder is 1.
	/// </summary>
	private Color[] nightColor = new Color[] { 
		new Color(0.4f,0.4f,1,1), 
		new Color(0.4f,0.4f,0.6f,1), 
		new Color(0.4f,0.4f,1,1), 
		new Color(0.4f,0.4f,1,1), 
		new Color(0.4f,0.4f,1,1), 
		new Color(0.6f,0.6f,1,1)};
		
	/// <summary>
	/// Setup finishes by passing either an appear-event state or a setup state to this context, so
	/// later town behaviour runs through these states.
	/// </summary>
	StateContext<TownManager> state = new StateContext<TownManager>();
	public StateContext<TownManager> State { get { return state; }}
	private Building tapTarget = null;
	public TownManager.PlayingMode NowPlayingMode;
	public TownManager.NextScene nextScene;

	private GameObject completeLogo;
	private GameObject rankUpLogo;
	private GameObject skyModel;
	private GameObject shipModel;
	private GameObject fieldMode;

	private bool IsConstructComplete;
	private bool IsConstructRankup;

	//=====================================
	// 水面反射
	//=====================================
	public Texture2D	waterNormal = null;
	public Texture2D	waterProjector = null;
	private Vector2		waterOffset = new Vector2(0f,0f);
	private List<Material> waterMaterials = new List<Material>();
	
	//=====================================
	// フィールドの移動範囲を取る
	//=====================================
	public Rect FieldValidRect{ get; private set; }
	
	//=====================================
	// ネットワーク通信制御
	//=====================================
	private bool bGreetRequest = false;
	private bool bNetworkRequest = false;
	
	//=====================================
	// キュー通信時間制御
	//====================================
	private float queueRequestGetGoldRemainingTime = 0f;
	private bool bQueueGetGoldRequest;
	private List<int> queueRequestGetGoldValue = new List<int>();
	private float queueRequestGetSoulRemainingTime = 0f;
	private bool bQueueGetSoulRequest;
	private List<int> queueRequestGetSoulValue = new List<int>();
	private float queueRequestGetRuneRemainingTime = 0f;
	private bool bQueueGetRuneRequest;
	private List<int> queueRequestGetRuneValue = new List<int>();
	
	// ルーン崩壊演出
	private UI_RuneOpenBox m_RuneOpenBox;
	
	//=====================================
	// 建物移動用の矢印ビジュアル
	//=====================================
	private GameObject[] buildingMoveArrows;
	[SerializeField]
	private GameObject arrowPrefab;
	/// <summary>
	/// Number of arrow objects shown around a building while it is being moved.
	/// </summary>
	private const int ARROW_NUM =4;
	
	//=====================================
	// エクスプローラーへのトランジション
	//=====================================
	private bool isExploreTransition = false;
	public bool IsExploreTransition
	{
		get { return isExploreTransition; }
	}
	
	//=====================================
	// 入口のトークメニュー
	//=====================================
	
	public UI_Talk m_Talk;
	private UI_SimpleTalk m_SimpleTalk;
	
	
	//=====================================
	// 指スプライトアクセス用
	//=====================================
	private UI_Finger m_Finger;


    public bool IsRegulateUI { get; protected set; }
    public bool IsRegulateCamera { get; protected set; }

    public bool IsEvolu { get; protected set; }
    public int EvoluCardId { get; protected set; }
    public int EvoluRarity { get; protected set; }


    /// <summary>
    /// Counter behind IsRegulateUI. Setup clears it through ClearRegulateUI once the town is ready.
    /// </summary>
    private int regulateUICount = 0;


    /// <summary>
    /// Runs the Singleton base Awake, then creates the UI roots and looks up each menu by its child
    /// name under TownPanel. FindChild returns null when a child is missing or renamed, and the
    /// chained .gameObject would then throw.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        MainCamera.camera.backgroundColor = Color.black;

        // 街フィールドのパネル作成
        fieldPanel = Instantiate(Resources.Load("Town/Prefabs/FieldPanel")) as GameObject;
        // Assigning a parent in Unity keeps the world transform, so the local scale and position
        // are reset to put the panel at the parent's origin without scaling.
        fieldPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        fieldPanel.transform.localScale = Vector3.one;
        fieldPanel.transform.localPosition = Vector3.zero;
        fieldPanel.name = "FieldPanel";

        // UIのパネル作成
        TownPanel = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownPanel")) as GameObject;
        TownPanel.transform.parent = Singleton<UIManager>.I.UIParent.transform;
        TownPanel.transform.localScale = Vector3.one;
        TownPanel.transform.localPosition = Vector3.zero;

        OverAllObject = Instantiate(Resources.Load("UI/Prefabs/Town/UI_TownOverAll")) as GameObject;
        // Unlike the two panels above, this object goes under SystemGUIParent rather than
        // UIParent.
        OverAllObject.transform.parent = Singleton<UIManager>.I.SystemGUIParent.transform;
        OverAllObject.transform.localScale = Vector3.one;
        OverAllObject.transform.localPosition = Vector3.zero;

        // メインメニュー
        MainMenu = TownPanel.transform.FindChild("MainMenu").gameObject.GetComponent<TownMainMenu>();
        // 建物メニュー
        BuildingMenu = TownPanel.transform.FindChild("BuildingMenu").gameObject.GetComponent<BuildingMenu>();
        // 建物情報
        BuildingInfoMenu = TownPanel.transform.FindChild("BuildingInfo").gameObject.GetComponent<BuildingInfoMenu>();
        // お出かけメニュー
        odekakeMenu = TownPanel.transform.FindChild("OdekakeMenu").gameObject.GetComponent<OdekakeMenu>();
		
        // 建物設置確認メニュー
        BuildingConfirmMenu = TownPanel.transform.FindChild("UI_BuildingConfirm").gameObject.GetComponent<UI_BuildingConfirm>();
        // The confirm menu and the compose menu both get TownPanel's UIPanel, so they draw on the
        // town panel.
        BuildingConfirmMenu.panel = TownPanel.GetComponent<UIPanel>();

        // 建物移動メニュー
        MoveMenu = TownPanel.transform.FindChild("BuildingMoveMenu").gameObject.GetComponent<BuildingMoveMenu>();
		
        // 大工メニュー
        carpenterMenu = TownPanel.transform.FindChild("UI_CarpenterMenu").gameObject.GetComponent<CarpenterMenu>();

        // プレゼントメニュー
        GiftMenu = TownPanel.transform.FindChild("UI_GiftMenu").gameObject.GetComponent<UI_GiftMenu>();

        //街拡張メニュー
        regionUpgradeMenu = TownPanel.transform.FindChild("UI_RegionUpgrade").gameObject.GetComponent<UI_RegionUpgrade>();

        // The rune open box is appended under the system GUI parent and initialised at once,
        // before any town data exists.
        m_RuneOpenBox = CNFeatureManager.I.AppendUI<UI_RuneOpenBox>("town/UI_RuneOpenBox", Singleton<UIManager>.I.SystemGUIParent.transform, null);
        m_RuneOpenBox.Init();

        // 交換メニュー
        BuildingComposeMenu = TownPanel.transform.FindChild("UI_BuildingCompose").gameObject.GetComponent<UI_BuildingCompose>();
        BuildingComposeMenu.Panel = TownPanel.GetComponent<UIPanel>();
    }

	
    //--------------------------------------------------------------------
    IEnumerator Start()
    {

		// UIを下げる
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		
		
        // リソースのプリロード
        List<string> paths = new List<string>();

        // The cutscene prefab is added only under the same tutorial conditions as pathCutScene.
        // Otherwise an empty path list is passed to LoadAsync.
        if (GlobalDataManager.I.m_Tutorial.IsTownAppear() || GlobalDataManager.I.m_Tutorial.IsResetUserGoToWorldTutorial())
        {
            paths.Add(pathCutScene);

        }        

        AssetsModel assets = null;
        // Start waits here until the preload finishes. The callback only stores the loaded assets
        // in the local variable.
        yield return StartCoroutine(
            ResourceManager.I.LoadAsync(paths, this,
                (a) =>
                {
                    assets = a;

                }
                ));

        // 街エフェクトを読み込む
        if (GAME_GLOBAL.OpenEffectPackage())
        {
            yield return StartCoroutine(PreLoadEffectForSD());
        }

        // 街のエフェクトを先読み
        yield return StartCoroutine(Singleton<EffectManager>.I.LoadTownEffectBundles());

        
        // Fog is turned off for the whole scene before the town is built.
        RenderSettings.fog = false;
        
        // The carpenter menu is opened before Setup. In Odekake mode Setup closes it again after
        // it loads the friend's town.
        carpenterMenu.Open();
        
        // The first setup after the scene loads always uses MyHome mode.
        yield return StartCoroutine(Setup(TownManager.PlayingMode.MyHome));
    }

	/// <summary>
	/// 再生モードを指定して街をセットアップする
	/// </summary>
	public void SetMode( TownManager.PlayingMode playingMode ){
		// Starts Setup without waiting, so the caller continues while the town is rebuilt over
		// later frames.
		StartCoroutine(Setup( playingMode ));
	}
	
	/// <summary>
	/// マスター情報を読む
	/// </summary>
	private IEnumerator LoadTownMaster()
	{
		// On a network error the game switches to the Fatal scene, but the BGM list below is still
		// rebuilt. It is cleared first so repeated Setup calls do not add the four tracks twice.
		yield return StartCoroutine(Singleton<NetworkManager>.I.RequestCoroutine<TownMasterModel>(TownMasterModel.Param.path, (ret) => {
			switch( ret.Error )
			{
			case Error.None:
				GlobalDataManager.I.townMaster = ret.result;
				break;
			default:
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				break;
			}
			
			bgmList.Clear();
			bgmList.Add( SoundManager.BGM.Town );
			bgmList.Add( SoundManager.BGM.Song );
			bgmList.Add( SoundManager.BGM.Music18 );
			bgmList.Add( SoundManager.BGM.Music23 );
			
		}, "", 0, false));
		
	}

	/// <summary>
	/// Loads the town master from a bundled JSON asset instead of the network. It returns the
	/// LoadAsync enumerator without starting it, so the caller has to run it as a coroutine.
	/// </summary>
	public static IEnumerator LoadTownMasterImpl(UnityEngine.Object owner)
	{
		return ResourceManager.I.LoadAsync("Data/TownMaster.json", owner, (AssetModel asset) =>
		{
			// A missing asset record or asset object sends the game to the Fatal scene, and
			// townMaster is left unchanged.
			if (asset == null) {
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
			if (null == asset.asset) {
				SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
			var data = (asset.asset as TextAsset);
			try
			{

				// Regex.Unescape turns escape sequences in the text into real characters, for
				// example a backslash-n pair into a newline, before JSON deserialisation. Any
				// exception from either step leads to the Fatal scene.
				string AsString = Regex.Unescape(data.text);
				GlobalDataManager.I.townMaster = JSONSerializer.Deserialize<TownMasterModel.Param>(AsString);
			}
			catch(Exception)
			{
                SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				return;
			}
		});
	}


	//=====================================
	// リソース取得関数
	//=====================================
	/// <summary>
	/// 共通モデルを読みにいく
	/// </summary>
	private IEnumerator LoadCommonBuildingModels()
	{
		// Gathers prefab paths from the owl, construction and completed arrays and skips empty
		// names. The Contains check keeps a path shared by two arrays only once. The sixteen
		// names, four owls and six of each building model, are loaded in one batched LoadAsync.
		List<string> paths = new List<string>();
		
		// フクロウ
		foreach (string file in TownManager.fukuroModelNames)
		{
			if (string.IsNullOrEmpty(file))
				continue;
			string path = GetPrefabPath(file);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		
		// 建設中
		foreach (string file in TownManager.constructModelNames)
		{
			if (string.IsNullOrEmpty(file))
				continue;
			string path = GetPrefabPath(file);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		
		// 建設完了
		foreach (string file in TownManager.completeModelNames)
		{
			if (string.IsNullOrEmpty(file))
				continue;
			string path = GetPrefabPath(file);
			if (!paths.Contains(path))
			{
				paths.Add(path);
			}
		}
		
		yield return StartCoroutine( ResourceManager.I.LoadAsync( paths, this ) );
	}
	
	/// <summary>
	/// 街情報を読む
	/// </summary>
	private IEnumerator LoadTownInfo()
	{
		// Turns the callback-based request into a coroutine by checking the flag at the end of
		// each frame. If the player declines a retry, the flag never clears and the loop keeps
		// waiting while the Fatal scene takes over.
		bool isLoad = true;
		RequestTownInfo(()=>{ isLoad = false; });
		while (isLoad)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	/// <summary>
	/// 街情報をロードし
	/// </summary>
	void RequestTownInfo(Action onComplete)
	{
		TownModel.ChangeTheme request = new TownModel.ChangeTheme();
		// The theme is toggled only when a change is pending and town data exists. (order + 1) % 2
		// maps 0 to 1 and 1 to 0, otherwise the request keeps its default value.
		if (GlobalDataManager.IsValid() && GlobalDataManager.I.IsChangeTheme && GlobalDataManager.I.m_Player.town != null)
		{
			request.shipThemeOrder = (GlobalDataManager.I.m_Player.town.shipThemeOrder + 1) % 2;
		}
		Singleton<NetworkManager>.I.Request<TownModel.ChangeTheme, TownModel>(
			TownModel.path,
			request,
			delegate(TownModel ret) {
				switch( ret.Error )
				{
				case Error.None:
					// On success the returned town replaces the player's town, and the mission,
					// explore and resume fields are copied into the global player status.
					GlobalDataManager.I.m_Player.town = ret.result;
					GlobalDataManager.I.m_Player.status.hasTownMission = ret.result.hasTownMission;
					GlobalDataManager.I.m_Player.status.hasTownMissionNew = ret.result.hasTownMissionNew;
					GlobalDataManager.I.m_Player.status.hasTownMissionClear = ret.result.hasTownMissionClear;

					// エクスプローラー解禁フラグ
					GlobalDataManager.I.isExploreOpen = ret.result.isExploreOpen;
					GlobalDataManager.I.exploreTutorial = ret.result.exploreTutorial;

					// レジューム情報を入れておく
					GlobalDataManager.I.m_Player.status.townMissionAccessToken = ret.result.townMissionAccessToken;
					GlobalDataManager.I.m_Player.status.townMissionClearExpire.date = ret.result.townMissionClearExpire.date;
					GlobalDataManager.I.m_Player.status.townMissionNewExpire.date = ret.result.townMissionNewExpire.date;
					GlobalDataManager.I.SaveTownMissionAccessToken();

					// The pending theme change is cleared only after success or a declined retry,
					// so a retried request still sends the toggled order.
					GlobalDataManager.I.IsChangeTheme = false;
					if(onComplete != null)
					{
						onComplete();
					}
					break;
				default:
					// エラーダイアログ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						// Yesならリトライ
						if (sel == Dialog.Result.Yes)
						{
							// A retry calls the method again with the same onComplete, so the
							// waiting coroutine is released by whichever attempt succeeds.
							RequestTownInfo(onComplete);
						}
						else
						{
							GlobalDataManager.I.IsChangeTheme = false;
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			},
			"",
			0
		);
	}

	/// <summary>
	/// 建物の向きを更新する
	/// </summary>
	/// <returns></returns>
	private IEnumerator UpdateBuildingRotate()
	{
		// Uses the same end-of-frame polling as LoadTownInfo and waits until the rotation request
		// completes.
		bool isLoad = true;
		RequestUpdateBuildingRotate(() => { isLoad = false; });
		while (isLoad)
		{
			yield return new WaitForEndOfFrame();
		}
	}

	/// <summary>
	/// 建物の向きを更新する
	/// </summary>
	void RequestUpdateBuildingRotate(Action onComplete)
	{
		// With no saved direction changes, no request is sent and onComplete runs at once.
		if (GlobalDataManager.I.m_CommonSaveData.townDecorationDirection.Count == 0)
		{
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		TownRotateModel.Request request = new TownRotateModel.Request();
		foreach (GlobalDataManager.CommonSaveData.BuildingDirection bd in GlobalDataManager.I.m_CommonSaveData.townDecorationDirection)
		{

			// ubId and rotation are parallel lists, so index i of each describes the same
			// building.
			request.ubId.Add(bd.ubid.n);
			request.rotation.Add(bd.direction.n);

			// 保存データ上ReqestTownInfo後に上書きされるのを先回りして上書きしておく
			TownModel.BuiltBuildingInfo builtBuildingInfo = GlobalDataManager.I.m_Player.town.userCityBuildingArr.Find(o => o.ubId == bd.ubid.n);
			if (builtBuildingInfo != null)
			{
				builtBuildingInfo.rotation = bd.direction.n;
			}
		}

		Singleton<NetworkManager>.I.Request<TownRotateModel.Request, TownRotateModel>(
			TownRotateModel.Request.path,
			request,
			delegate(TownRotateModel ret) {
				switch( ret.Error )
				{
				case Error.None:
					// The saved directions are cleared only on success, so a retry resends the
					// same entries.
					GlobalDataManager.I.m_CommonSaveData.townDecorationDirection.Clear();
					if(onComplete != null)
					{
						onComplete();
					}
					break;
				default:
					// エラーダイアログ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						// Yesならリトライ
						if (sel == Dialog.Result.Yes)
						{
							RequestUpdateBuildingRotate(onComplete);
						}
						else
						{
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			},
			"",
			0
		);
	}

	/// <summary>
	/// 街情報を読む
	/// </summary>
	private IEnumerator LoadFriendTownInfo(int id)
	{
		// Uses the same polling as LoadTownInfo, for the friend whose user id is given.
		bool isLoad = true;
		RequestFriendTownInfo(id,()=>{ isLoad = false; });
		while (isLoad)
		{
			yield return new WaitForEndOfFrame();
		}
	}
	/// <summary>
	/// 街情報をロードし
	/// </summary>
	void RequestFriendTownInfo(int id, Action onComplete)
	{
		TownModel.RequestFriendTownInfo request = new TownModel.RequestFriendTownInfo();
		request.friendUserId = id;
		Singleton<NetworkManager>.I.Request<TownModel.RequestFriendTownInfo, TownModel>(
			TownModel.RequestFriendTownInfo.path,
			request,
			delegate(TownModel ret) {
				switch( ret.Error )
				{
				case Error.None:
					// The friend's town goes to m_FriendCity, which Setup reads as Data in every
					// mode other than MyHome.
					GlobalDataManager.I.m_FriendCity = ret.result;
					if(onComplete != null)
					{
						onComplete();
					}
					break;
				default:
					// エラーダイアログ
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error, (Dialog.Result sel) => {
						// Yesならリトライ
						if (sel == Dialog.Result.Yes)
						{
                            RequestFriendTownInfo(id, onComplete);
						}
						else
						{
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
						}
					});
					break;
				}
			},
			"",
			0
		);
	}

	/// <summary>
	/// 街情報更新
	/// </summary>
	public void UpdateTownInfo()
	{
		StartCoroutine(UpdateTownInfoImp());
	}

	/// <summary>
	/// Refreshes the player's town from the server. Data is replaced only in MyHome, so while
	/// visiting a friend it keeps the friend's town even though the global player town was updated.
	/// </summary>
	public IEnumerator UpdateTownInfoImp()
	{
		yield return StartCoroutine(LoadTownInfo());

		if(NowPlayingMode == TownManager.PlayingMode.MyHome){
			Data = Singleton<GlobalDataManager>.I.m_Player.town;
		}
		MainMenu.UpdateDisplay();
	}
    //--------------------------------------------------------------------
    /// <summary>
    /// UIの表示
    /// </summary>
	public void ScreenInUI(float time=1f)
	{
		Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(time);

		// ホームの場合は、大工メニューも
		if(NowPlayingMode == TownManager.PlayingMode.MyHome){
			MainMenu.ScreenIn(time);
			carpenterMenu.ScreenIn(time);
		}
	}
    //--------------------------------------------------------------------
    /// <summary>
    /// UIの非表示
    /// </summary>
	public void ScreenOutUI(float time=1f)
	{
		Singleton<OutGameManager>.I.Menu.ScreenOutTopMenu(time);
		Singleton<OutGameManager>.I.Menu.ScreenOutBottomMenu(time);

		// ホームの場合は、大工メニューも
		if(NowPlayingMode == TownManager.PlayingMode.MyHome){
			MainMenu.ScreenOut(time);
			carpenterMenu.ScreenOut(time);
		}
	}
	//--------------------------------------------------------------------
	/// <summary>
	/// とりあえず街をセットアップする
	/// </summary>
	public IEnumerator Setup( TownManager.PlayingMode playingMode )
	{
		// Builds the whole town for the given mode and can run again on the same manager. Each
		// step waits on the one before, and the scene is handed to a state only after models, path
		// finding and citizens are in place.
		isExploreTransition = false;
		
		// Safeareaが反映されていないので待つ
		Singleton<OutGameManager>.I.Menu.OpenTopMenu();
		Singleton<OutGameManager>.I.Menu.OpenBottomMenu();
        yield return new WaitForEndOfFrame();
		Singleton<OutGameManager>.I.Menu.CloseTopMenu();
		Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
		
		CameraManager.I.root3D = MainCamera.camera;
		
		// A time of 0 hides the menus at once, with no animation, while the town loads.
		ScreenOutUI(0f);
		
		// 街用パネル表示
        TownPanel.gameObject.SetActive(true);
		
		// 再生モードを記録しておく
		NowPlayingMode = playingMode;

		DestroyAllCarpenter();
		
		// マスターデータの読み込み
		yield return StartCoroutine(LoadTownMaster());
		// 友達の街データの取得
		if(NowPlayingMode == TownManager.PlayingMode.Odekake){
			// Odekake mode reads OdekakeFriendInfo, so it must be set before Setup is called.
			yield return StartCoroutine(LoadFriendTownInfo(OdekakeFriendInfo.userInfo.id));
			carpenterMenu.Close();
		}else{
			// 進化か次元解放でなければ
			if (!IsEvolu && !IsSecondEvolu)
			{
				// 自分の街データの取得
				yield return StartCoroutine(LoadTownInfo());
				// 建物の向きを更新
				yield return StartCoroutine(UpdateBuildingRotate());
			}
			carpenterMenu.Open();
		}
		
		// コモンフィールド読み込み
		yield return StartCoroutine(LoadCommonBuildingModels());
		
		// 街歩きキャラ用のリストを作る
		List<CardModel.Param> walkCharas = new List<CardModel.Param>();
		foreach (DeckModel.Param deck in GlobalDataManager.I.m_Player.decks)
		{
			UnitModel.Param unit = deck.units.Find(o => 1 == o.Card.heroFlag);
			if (unit != null)
			{
				walkCharas.Add(unit.Card);
				break;
			}
		}

		if (NowPlayingMode == TownManager.PlayingMode.MyHome)
		{
			Data = GlobalDataManager.I.m_Player.town;
			
			foreach (TownModel.WalkCardInfo walker in Data.walkCardArr)
			{
				// Home walkers are looked up in stockCards by UcId. A walker with no matching card
				// is skipped and no error is raised.
				CardModel.Param card = GlobalDataManager.I.m_Player.stockCards.Find(o => o.UcId == walker.UcId);
				if (card != null)
				{
					walkCharas.Add(card);
				}
			}
		}
		else
		{
			// 来客キャラ情報取得
			Data = GlobalDataManager.I.m_FriendCity;

			foreach (TownModel.WalkCardInfo walker in Data.walkCardArr)
			{
				// Friend walkers carry their card data directly. Null cards are skipped.
				if (walker.card != null)
				{
					walkCharas.Add(walker.card);
				}
			}
		}
		
		// シェーダーの色を変更
		if(Data.shipThemeOrder == 1){
			buildingColor = nightColor[0];
			characterColor = nightColor[0];
		} else {
			buildingColor = Color.white;
			characterColor = Color.white;
		}

		//街のメインを読み込む
		yield return StartCoroutine(SetupTownBase());
		//街のモンスターのモーション読み込む
		yield return StartCoroutine(Singleton<GlobalDataManager>.I.LoadMonsterMotions(new List<int>(){80}, null, false));
		// 街歩きキャラを読み込む
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadTownCardModels(walkCharas, null));
		// 大工を読み込む
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadCarpenter());

		// データとフィールドモデル
		yield return StartCoroutine(SetupData());
		// The field model is chosen from the town's regionId after SetupData has run.
		yield return StartCoroutine(SetupFieldModel(Data.regionId));

		//街のパスファインディングをセットアップ
		SetupPathFinding();
		
		// 街にいるキャラクターを配置する
		SetupCitizen();
		
		SetupEditMode();
		
		//=======================================
		// シェーダーの色を塗り替える
		//=======================================
		if(Data.shipThemeOrder == 1){
			ChangeColor();
		}
		
		// カメラとUIの規制を解除
		SetRegulateCamera(false);
		ClearRegulateUI();
		
		// フィールドのパネルを更新する
		UIPanel panel = fieldPanel.GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.Refresh();
		}

		IState nextState = null;

        // The appear event runs while the tutorial is at its town-appear step or a reset user is
        // at town appear. In every other case the normal setup state runs.
        if (GlobalDataManager.I.m_Tutorial.IsTownAppear() || GlobalDataManager.I.m_Tutorial.IsResetUserTownAppear())
        {
            nextState = new TownStateAppearEvent(this);
        }
        else
        {
			nextState = new TownStateSetup(this);
        }
        
		state.SetState(nextState, true);
		
		
	}
}
