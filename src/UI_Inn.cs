/*
 * Builds, shows and tears down the inn and weapon screens: it instantiates menu, card, weapon and
 * accessory list prefabs under fixed anchor objects and wires their buttons to a shared OnButton
 * handler. Open starts a coroutine that loads the background and waits until both the room and
 * shop flags are set. It then rebuilds every UI prefab, configures the camera manager and loads
 * the characters of the active hand, and only after that changes the state and reports completion.
 * Close reverses this: it resets the state, hides the screen and destroys the shop, the characters
 * and the prefabs. All screen flow goes through m_StateContext, whose owner is set in Awake.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using ModelNs;

/// <summary>
/// 宿とかインする
/// </summary>
public partial class UI_Inn : UIController
{
    // 武器値段の色
    private const string WEAPON_NORMAL_COLOR = "[78523A]";
    /// <summary>
    /// Both colors use the bracketed hex form that NGUI labels read as inline color markup, one for
    /// normal prices and one for rare ones.
    /// </summary>
    private const string WEAPON_RARE_COLOR   = "[ff0000]";

	/// <summary>
	/// 状態
	/// </summary>
	private StateContext m_StateContext = new StateContext();
	/// <summary>
	/// Returns the same instance as m_StateContext, so outside callers and this class drive one
	/// shared state machine.
	/// </summary>
	public StateContext CurrentStateContext
	{
		get
		{
			return m_StateContext;
		}
	}
	
	/// <summary>
	/// トレード側の操作対象
	/// </summary>
	public UnitModel.Param m_TradeUnit;

	[SerializeField] private GameObject m_PlaceInn;
    [SerializeField] private GameObject m_PlaceInnTop;
    [SerializeField] private GameObject m_PlaceInnTopPertyButton;
    /// <summary>
    /// These forwarding properties, like the others that read MenuInnTop, dereference it directly;
    /// they throw while MenuInnTop is null, i.e. before CreateMenuUI or after DestroyMenuUI.
    /// </summary>
    private GameObject m_PlaceInnPvpBtnsParent { get { return MenuInnTop.m_PlaceInnPvpBtnsParent; } }
	[SerializeField] private GameObject m_PlaceInnTopBlacksmithButton;
	private GameObject m_PlaceInnTopPvpbackButton { get { return MenuInnTop.m_PlaceInnTopPvpbackButton; } }
	private GameObject m_PlaceInnPvpCardEditButton { get { return MenuInnTop.m_PlaceInnPvpCardEditButton; } }
	[SerializeField] public GameObject m_PowerNum;//フレンドのパワー表示

    /// <summary>
    /// The retinue and follower objects also live on the instantiated top menu, not on this
    /// component, so they are replaced whenever InitMenuUI runs.
    /// </summary>
    private GameObject m_PlaceInnRetinueBtnsParent { get { return MenuInnTop.m_PlaceInnRetinueBtnsParent; } }
    private GameObject m_PlaceInnTopFollowerButton { get { return MenuInnTop.m_PlaceInnTopFollowerButton; } }

    private GameObject m_PlaceInnTopFollowerDisableButton { get { return MenuInnTop.m_PlaceInnTopFollowerDisableButton; } }

    private UILabel m_PlaceInnTopFollowerDisableLabel { get { return MenuInnTop.m_PlaceInnTopFollowerDisableLabel; } }
    [SerializeField] private GameObject m_PlaceInnFollowerEdit;
    [SerializeField] private GameObject m_PlaceInnTopUserInfo;
	[SerializeField] private GameObject m_PlaceInnCardEdit;
	[SerializeField] private GameObject m_PlaceInnWeaponEdit;
	[SerializeField] private GameObject m_PlaceWeapon;
	[SerializeField] private GameObject m_PlaceWeaponTop;
	[SerializeField] private GameObject m_PlaceWeaponCreate;
	[SerializeField] private GameObject m_PlaceWeaponSell;
    [SerializeField] private GameObject m_OverAll;//スクリーン全体を覆うオブジェクト
    [SerializeField] private GameObject m_PlaceWeaponTrade;
	[SerializeField] private GameObject m_PlaceCardTrade;
    [SerializeField] private GameObject m_PlaceCardTradeExec;

    /// <summary>
    /// The new-item sprites are likewise taken from the current top menu instance.
    /// </summary>
    protected UISprite m_SpriteNewBG { get { return MenuInnTop.m_SpriteNewBG; } }
    protected UISpriteAnimation m_SpriteNewShine { get { return MenuInnTop.m_SpriteNewShine; } }
	/// <summary>
	/// Set to true only when Open enters WeaponEnter directly because of the autoOpenWeapon flag.
	/// </summary>
	private bool m_EnterWeaponDirectly;
    /// <summary>
    /// Static, so the value is shared by every UI_Inn instance and persists across Open and Close.
    /// </summary>
    public static PVPModel userPvpStatus;	//フレンド情報を格納

#region Inn関連
	/// <summary>
	/// Inn側の全てのキャラ情報
	/// </summary>
	[SerializeField]
	private List<UI_Inn.CharacterInfo> m_InnCharacterInfos = new List<UI_Inn.CharacterInfo>();
	
	/// <summary>
	/// Inn側の部屋
	/// </summary>
	private GameObject m_InnBG;
	
	/// <summary>
	/// Inn側の部屋カメラ
	/// </summary>
	private Camera m_InnBGCamera;
	
	/// <summary>
	/// Inn側の灰色の背景
	/// </summary>
	[SerializeField]
	public UISprite m_InnSpriteBG;
	
	/// <summary>
	/// 灰色の線の強さ
	/// </summary>
	public float m_InnSpriteBGAlpha = 0.5f;
	
	/// <summary>
	/// キャラを映しているカメラ
	/// </summary>
	private Camera m_InnPlayerCamera;
	
	/// <summary>
	/// Inn側の部屋アニメーション
	/// </summary>
	private Animation m_InnBGAnimation;
	
	/// <summary>
	/// Inn側の選択してるキャラUe-ID
	/// </summary>
	private string m_InnCurrentUnitUeId;
	
	/// <summary>
	/// ユニットバーの親
	/// </summary>
	[SerializeField]
	private GameObject m_InnUnitBarParent;

    /// <summary>
    /// デッキを変更するボタン
    /// </summary>
    [SerializeField]
    private List<UIButton> m_InnButtonChangeDecks;

    public UnityEngine.GameObject InnBG { get { return m_InnBG; } }

    /// <summary>
    /// CreateWeaponUI and CreateAccessoryUI pass this camera to the equipment lists, so they get
    /// whatever value it has when InitUIPrefab runs.
    /// </summary>
    public UnityEngine.Camera InnPlayerCamera { get { return m_InnPlayerCamera; } }

	/// <summary>
	/// 今選択しているキャラのデータ
	/// </summary>
	private UnitModel.Param m_InnCurrentUnit
	{
		// Picks the pvp deck's hand when the scene is Pvpdeck, otherwise the current deck's hand,
		// and returns the first unit whose ueId equals m_InnCurrentUnitUeId, or the default value
		// when none matches. Unlike OpenProc, it does not fall back to the current deck when the
		// pvp hand is empty.
		get
		{
			var hand_units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck)
				hand_units = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
			var query = hand_units.Where((UnitModel.Param u) => u.ueId == m_InnCurrentUnitUeId);
			return query.FirstOrDefault();
		}
	}

    /// <summary>
    /// Refers to the bar created in CreateUnitUI; it is null after DestroyUnitUI.
    /// </summary>
    public UI_UnitBar UnitBar { get { return m_InnUnitBar; } }

	/// <summary>
	/// ユニットバー
	/// </summary>
	private UI_UnitBar m_InnUnitBar;

	/// <summary>
	/// カードの編集リスト
	/// </summary>
	private UI_UnitEditList m_InnUnitEditList;

    /// <summary>
    /// 随伴者の編集リスト
    /// </summary>
    private UI_UnitFollowerEditList m_InnUnitFollowerEditList;
	/// <summary>
	/// カードトレード交換品一覧リスト
	/// </summary>
	private UI_CardTradePrizeList m_CardTradePrizeList;
	
	/// <summary>
	/// カードトレード交換品一覧リスト
	/// </summary>
	private UI_CardTradeMaterialList m_CardTradeMaterialList;

#endregion

#region Weapon関連
	/// <summary>
	/// 武器の編集リスト
	/// </summary>
	private UI_WeaponEditList m_InnWeaponEditList;

	/// <summary>
	/// 紋章図
	/// </summary>
	private UI_UnitEnhanceTree m_UnitEnhanceTree;
	
	/// <summary>
	/// 武器屋
	/// </summary>
	private UI_WeaponShop m_WeaponShop;
	
	/// <summary>
	/// 紋章強化編集リスト
	/// </summary>
	private UI_WeaponEditList m_WeaponEnhanceList;

    /// <summary>
    /// 紋章レベル変更前の情報
    /// </summary>
    private Dictionary<string,DeckGetCompoWeaponDataListModel.Param> m_CacheLeveledUpData;
	
	/// <summary>
	/// 紋章進化編集リスト
	/// </summary>
	private UI_WeaponEditList m_WeaponEvolutionList;
	
	/// <summary>
	/// 武器売却リスト
	/// </summary>
	private UI_WeaponEditList m_WeaponSellList;
	
	/// <summary>
	/// 武器交換リスト
	/// </summary>
	private UI_WeaponEditList m_WeaponTradeList;
	
	/// <summary>
	/// 一連の流れの最後に実行する作成用コールバック
	/// </summary>
	private Action m_WeaponCreateExecAction;

    /// <summary>
    /// アクセサリー編集リスト
    /// </summary>
    private UI_AccessoryEditList m_AccessoryEditList;

    /// <summary>
    /// アクセサリー装備リスト
    /// </summary>
    private UI_AccessoryEquipList m_AccessoryEquipList;
#endregion
    
    /// <summary>
    /// リーダースキル名
    /// </summary>
    [SerializeField]
	private UILabel m_InnLabelLeaderSkillName;

    /// <summary>
    /// リーダースキル説明文
    /// </summary>
    [SerializeField]
	private UILabel m_InnLabelLeaderSkillDescription;

    // 上部のメニュー
    public UI_InnTopMenu MenuInnTop;

    // 武器編集上部のメニュー
    public UI_InnWeaponTop MenuWeaponTop;

    /// <summary>
    /// Room and shop loading are tracked separately; OpenProc polls the combined property below and
    /// will not continue until both are true.
    /// </summary>
    private bool m_bRoomLoaded = false;
    private bool m_bShopLoaded = false;
    /// <summary>
    /// The non-short-circuit &amp; gives the same result as &amp;&amp; here because both operands
    /// are plain fields.
    /// </summary>
    private bool m_BGLoaded{ get { return m_bRoomLoaded & m_bShopLoaded;} }

	public float m_TestCharacterWalkSpeed = 20f;
	
	/// <summary>
	/// 状態変更時にかならずtrueになります。
	/// </summary>
	public bool DidCalledChangeScene = false;

	
	/// <summary>
	/// Awake呼ぶ
	/// </summary>
	private void Awake()
	{
		// The owner must be set before any ChangeState call, so that states can reach this UI;
		// Awake runs before Open can start the coroutine.
		m_StateContext.owner = this;
	}

    private Renderer[] m_InnBGRenderers;

	/// <summary>
	/// The background material cleanup always runs, but resources are unloaded only while the
	/// ResourceManager singleton still exists, because it may already be gone during teardown.
	/// </summary>
	void OnDestroy()
	{
		CleanUpBGMaterial();

		if (Singleton<ResourceManager>.IsValid())
		{
			Singleton<ResourceManager>.I.Unload(this);
		}		
	}

    private List<string> m_LastHandUnitUeIds = new List<string>();

	/// <summary>
	/// 各シーンに移動する始めに呼び出し
	/// </summary>
	public void InitUIPrefab()
	{
		// Order matters: the menu comes first, and the weapon and accessory lists read
		// InnPlayerCamera when they are created. Each Init destroys before it creates, so a
		// repeated call replaces the instances instead of duplicating them.
		this.InitMenuUI();
        this.InitUnitUI();
		this.InitWeaponUI();
        this.InitAccessoryUI();
	}
	
	/// <summary>
	/// 各シーンから別のシーンに移動する際に呼び出すのがいいかも。
	/// </summary>
	public void DestroyUIPrefab()
	{
		// Each Destroy step checks for null, so calling this twice, or before InitUIPrefab, does
		// nothing extra.
		this.DestroyMenuUI();
        this.DestroyUnitUI();
		this.DestroyWeaponUI();
        this.DestroyAccessoryUI();
	}

    public void InitMenuUI()
    {
        // Destroying first keeps exactly one top menu and one weapon top menu alive after each
        // call.
        DestroyMenuUI();
        CreateMenuUI();
    }

    private void CreateMenuUI()
    {
        var prefab = Resources.Load("UI/Prefabs/UI_InnTopMenu") as GameObject;
        var obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // The menu is wired only when the instantiated object is non-null; otherwise MenuInnTop
        // keeps its earlier value, which is null after DestroyMenuUI.
        if (obj != null)
        {
            // Setting the parent keeps the world transform, so scale and local position are reset
            // to place the menu at the anchor's origin at unit scale.
            obj.transform.parent = m_PlaceInnTop.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            MenuInnTop = obj.GetComponent<UI_InnTopMenu>();
            // Button presses on the top menu are forwarded to this class's OnButton handler.
            MenuInnTop.m_OnButton = (UnityEngine.GameObject button) => { OnButton(button); };

            
        }

        var weaponTopPrefab = Resources.Load("UI/Prefabs/UI_InnWeaponTopMenu") as GameObject;
        var weaponTopObj = UnityEngine.Object.Instantiate(weaponTopPrefab) as GameObject;
        if (weaponTopObj != null)
        {
            weaponTopObj.transform.parent = m_PlaceWeaponTop.transform;
            weaponTopObj.transform.localScale = Vector3.one;
            weaponTopObj.transform.localPosition = Vector3.zero;
            MenuWeaponTop = weaponTopObj.GetComponent<UI_InnWeaponTop>();
            // Both menus report to the same OnButton handler, so that handler tells them apart by
            // the button object it receives.
            MenuWeaponTop.m_OnButton = (UnityEngine.GameObject button) => { OnButton(button); };
        }
    }

    private void DestroyMenuUI()
    {
        if (MenuInnTop != null)
        {
            // Unity destroys the object at the end of the frame, so the field is cleared right
            // away to make later null checks see it as gone.
            UnityEngine.Object.Destroy(MenuInnTop.gameObject);
            MenuInnTop = null;
        }

        if (MenuWeaponTop != null)
        {
            UnityEngine.Object.Destroy(MenuWeaponTop.gameObject);
            MenuWeaponTop = null;
        }

    }
    
    public void InitUnitUI()
    {
        DestroyUnitUI();
        CreateUnitUI();
    }

    /// <summary>
    /// Creates five prefabs without null checks. Every list starts inactive until a state shows it,
    /// but the unit bar is left active.
    /// </summary>
    private void CreateUnitUI()
    {
        var prefab = Resources.Load("UI/Prefabs/UI_UnitEditList") as GameObject;
        var obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        obj.transform.parent = m_PlaceInnCardEdit.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_InnUnitEditList = obj.GetComponent<UI_UnitEditList>();
        this.m_InnUnitEditList.gameObject.SetActive(false);

        //随伴者编辑界面
        string prefabname = "Resources_CN/UI/Prefabs/UI_UnitFollowerEditList";
        // The follower list comes from a different resource folder than the other unit prefabs.
        prefab = Resources.Load(prefabname) as GameObject;
        obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        obj.transform.parent = m_PlaceInnFollowerEdit.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_InnUnitFollowerEditList = obj.GetComponent<UI_UnitFollowerEditList>();
        this.m_InnUnitFollowerEditList.gameObject.SetActive(false);

		// The prize list and the material list are both children of m_PlaceCardTrade, so hiding
		// that anchor hides both.
		prefab = Resources.Load("UI/Prefabs/UI_CardTradePrizeList") as GameObject;
        obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        obj.transform.parent = m_PlaceCardTrade.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_CardTradePrizeList = obj.GetComponent<UI_CardTradePrizeList>();
        this.m_CardTradePrizeList.gameObject.SetActive(false);

		prefab = Resources.Load("UI/Prefabs/UI_CardTradeMaterialList") as GameObject;
        obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        obj.transform.parent = m_PlaceCardTrade.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_CardTradeMaterialList = obj.GetComponent<UI_CardTradeMaterialList>();
        this.m_CardTradeMaterialList.gameObject.SetActive(false);

        prefab = Resources.Load("UI/Prefabs/UI_UnitBar") as GameObject;
        obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // The unit bar is the only unit prefab that is not deactivated after creation.
        obj.transform.parent = m_InnUnitBarParent.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        m_InnUnitBar= obj.GetComponent<UI_UnitBar>();
    }
    /// <summary>
    /// Mirrors CreateUnitUI: each of the five components is destroyed by its GameObject and its
    /// field is cleared.
    /// </summary>
    private void DestroyUnitUI()
    {
        if (m_InnUnitEditList != null)
        {
            UnityEngine.Object.Destroy(m_InnUnitEditList.gameObject);
            m_InnUnitEditList = null;
        }

        if (m_InnUnitFollowerEditList != null)
        {
            UnityEngine.Object.Destroy(m_InnUnitFollowerEditList.gameObject);
            m_InnUnitFollowerEditList = null;
        }

		if (m_CardTradePrizeList != null)
		{
            UnityEngine.Object.Destroy(m_CardTradePrizeList.gameObject);
            m_CardTradePrizeList = null;
		}
		
		if (m_CardTradeMaterialList != null)
		{
            UnityEngine.Object.Destroy(m_CardTradeMaterialList.gameObject);
            m_CardTradeMaterialList = null;
		}

        if (m_InnUnitBar != null)
        {
            UnityEngine.Object.Destroy(m_InnUnitBar.gameObject);
            m_InnUnitBar = null;
        }

    }
    

    public void InitWeaponUI()
	{
		// The anchors are activated while the lists are instantiated and deactivated afterward.
		// Unity runs Awake on the new lists only while they are active in the hierarchy. OpenProc
		// reactivates m_PlaceInn later, but m_PlaceWeapon stays hidden.
		m_PlaceInn.SetActive(true);
		m_PlaceWeapon.SetActive(true);
        DestroyWeaponUI();
		CreateWeaponUI();
		// The grey background starts fully transparent, whatever alpha it had before.
		m_InnSpriteBG.alpha = 0f;
		m_PlaceInn.SetActive(false);
		m_PlaceWeapon.SetActive(false);
	}
	
	private void CreateWeaponUI()
	{
        // The accessory flag overrides the weapon-skill flag. For example, with both true the v3
        // prefabs are used, with only weapon skill enabled v2, and with neither the base prefabs.
        bool weaponSkillEnabled = Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill;

        string prefabname        = weaponSkillEnabled ? "UI/Prefabs/UI_WeaponEditListEq_v2"   : "UI/Prefabs/UI_WeaponEditListEq";
        string prefabname_others = weaponSkillEnabled ? "UI/Prefabs/UI_WeaponEditList_v2" : "UI/Prefabs/UI_WeaponEditList";

        if (Singleton<GlobalDataManager>.I.m_Player.IsEnableAccessory)
        {
            prefabname = "UI/Prefabs/UI_WeaponEditListEq_v3";
            prefabname_others = "UI/Prefabs/UI_WeaponEditList_v3";
        }

		var prefab = Resources.Load(prefabname) as GameObject;
		var obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = m_PlaceInnWeaponEdit.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		this.m_InnWeaponEditList = obj.GetComponent<UI_WeaponEditList>();
		// The equipment list is the only list that uses the Eq prefab. It sits under the inn
		// weapon-edit anchor and renders with the player camera.
		this.m_InnWeaponEditList.mMode = UI_WeaponEditList.MODE.EQUIPMENT;
		this.m_InnWeaponEditList.gameObject.SetActive(false);
		this.m_InnWeaponEditList.cameraPlayer = this.InnPlayerCamera;
		
		// 以下キャッシュデータ確保とプレハブ展開
        prefab = Resources.Load(prefabname_others) as GameObject;
		obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = m_PlaceWeaponCreate.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		this.m_WeaponEnhanceList = obj.GetComponent<UI_WeaponEditList>();
		this.m_WeaponEnhanceList.mMode = UI_WeaponEditList.MODE.ENHANCE;
		this.m_WeaponEnhanceList.gameObject.SetActive(false);
        // The dictionary is created once and then cleared on every rebuild, so cached pre-level-up
        // data never carries over into a new session; DestroyWeaponUI leaves it alone.
        if (m_CacheLeveledUpData == null)
        {
            m_CacheLeveledUpData = new Dictionary<string, DeckGetCompoWeaponDataListModel.Param>();
        }
        else
        {
            m_CacheLeveledUpData.Clear();
        }

        prefab = Resources.Load(prefabname_others) as GameObject;
		obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = m_PlaceWeaponCreate.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		this.m_WeaponEvolutionList = obj.GetComponent<UI_WeaponEditList>();
		this.m_WeaponEvolutionList.mMode = UI_WeaponEditList.MODE.EVOL;
		this.m_WeaponEvolutionList.gameObject.SetActive(false);

        prefab = Resources.Load(prefabname_others) as GameObject;
		obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = m_PlaceWeaponSell.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		this.m_WeaponSellList = obj.GetComponent<UI_WeaponEditList>();
				this.m_WeaponSellList.mMode = UI_WeaponEditList.MODE.SELL;
		this.m_WeaponSellList.gameObject.SetActive(false);

		prefab = Resources.Load(prefabname_others) as GameObject;
		obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
		obj.transform.parent = m_PlaceWeaponTrade.transform;
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;
		this.m_WeaponTradeList = obj.GetComponent<UI_WeaponEditList>();
		this.m_WeaponTradeList.mMode = UI_WeaponEditList.MODE.TRADE_PRIZE;
		this.m_WeaponTradeList.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Destroys the five weapon lists created above. The accessory lists are handled separately by
	/// DestroyAccessoryUI.
	/// </summary>
	private void DestroyWeaponUI()
	{
		if (this.m_InnWeaponEditList != null)
		{
			UnityEngine.Object.Destroy(m_InnWeaponEditList.gameObject);
			this.m_InnWeaponEditList = null;
		}
		
		if (this.m_WeaponEnhanceList != null)
		{
			UnityEngine.Object.Destroy(m_WeaponEnhanceList.gameObject);
			this.m_WeaponEnhanceList = null;
		}
		
		if (this.m_WeaponEvolutionList != null)
		{
			UnityEngine.Object.Destroy(m_WeaponEvolutionList.gameObject);
			this.m_WeaponEvolutionList = null;
		}
		
		if (this.m_WeaponSellList != null)
		{
			UnityEngine.Object.Destroy(m_WeaponSellList.gameObject);
			this.m_WeaponSellList = null;
		}
		
		if (this.m_WeaponTradeList != null)
		{
			UnityEngine.Object.Destroy(m_WeaponTradeList.gameObject);
			this.m_WeaponTradeList = null;
		}
	}

#region アクセサリー

    public void InitAccessoryUI()
    {
        this.DestroyAccessoryUI();
        this.CreateAccessoryUI();
    }

    private void CreateAccessoryUI()
    {
        // 装備枠
        string prefabname = "UI/Prefabs/UI_AccessoryEquipList";
        var prefab = Resources.Load(prefabname) as GameObject;
        var obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // The equip list shares the weapon equipment list's anchor and, like that list, is given
        // InnPlayerCamera.
        obj.transform.parent = m_PlaceInnWeaponEdit.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_AccessoryEquipList = obj.GetComponent<UI_AccessoryEquipList>();
        this.m_AccessoryEquipList.gameObject.SetActive(false);
        this.m_AccessoryEquipList.m_CameraPlayer = InnPlayerCamera;


        // アイテム一覧
        prefabname = "UI/Prefabs/UI_AccessoryEditList";
        prefab = Resources.Load(prefabname) as GameObject;
        obj = UnityEngine.Object.Instantiate(prefab) as GameObject;
        // The accessory item list shares the sell anchor with the weapon sell list.
        obj.transform.parent = m_PlaceWeaponSell.transform;
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        this.m_AccessoryEditList = obj.GetComponent<UI_AccessoryEditList>();
        this.m_AccessoryEditList.gameObject.SetActive(false);
    }

    private void DestroyAccessoryUI()
    {
        if (m_AccessoryEquipList != null)
        {
            UnityEngine.Object.Destroy(m_AccessoryEquipList.gameObject);
            m_AccessoryEquipList = null;
        }
        if (m_AccessoryEditList != null)
        {
            UnityEngine.Object.Destroy(m_AccessoryEditList.gameObject);
            m_AccessoryEditList = null;
        }
    }

#endregion 


    public override void Open(Action<bool> onComplete)
    {
        // Returns immediately; the result is delivered only through onComplete, once the character
        // load has finished.
        StartCoroutine(OpenProc(onComplete));
    }

    private IEnumerator OpenProc(Action<bool> onComplete)
    {
        //theWarriorsGateを経由した際、エフェクトがUnloadされるため、Openのタイミングでロードする。
        //ただし、Openと同時に再生する際再生できない場合があるため、数フレーム遅延させる。
		if (GAME_GLOBAL.IsHD() && GAME_GLOBAL.OpenEffectPackage()) { 
                    // The background load does not begin until this preload coroutine has
                    // completed.
                    yield return StartCoroutine(PreLoadEffectForSD());
        }
       
		// The state is cleared right after the load starts, so no state runs while the screen is
		// half built.
		LoadAsyncBG();

        // 部屋が読み込みを終えるまで待ちます。
		this.m_StateContext.State = null;
        // Waits one frame per pass. If either flag never becomes true, the coroutine stays here
        // and onComplete is never called.
        while (!m_BGLoaded)
        {
            yield return null;
        }

        // The prefabs are rebuilt on every Open, only after the background wait has finished.
        InitUIPrefab();
        
		this.gameObject.SetActive(true);
		this.m_PlaceInn.SetActive(true);
		this.m_InnBG.gameObject.SetActive(true);
       
        this.m_WeaponShop.gameObject.SetActive(true);

		if (MenuInnTop != null)
        {
            // Setup runs only when CreateMenuUI produced a menu.
            MenuInnTop.Setup();
        }

		// The inn room camera becomes the 3D root, and outline sizes are set for the distance
		// range 0 to 1. The load callback later sets CameraDist to outlineMaxDistance, which is 1
		// here.
		Singleton<CameraManager>.I.root3D = this.m_InnBGCamera;
		Singleton<CameraManager>.I.outlineMinDistanceSize = 0.003f;
		Singleton<CameraManager>.I.outlineMaxDistanceSize = 0.001f;
		Singleton<CameraManager>.I.outlineMinDistance = 0f;
		Singleton<CameraManager>.I.outlineMaxDistance = 1f;

		foreach (var info in this.m_InnCharacterInfos)
		{
			// Every character parent is moved back to the same entry position before any character
			// is loaded.
			info.m_CharacterParent.transform.localPosition = CharacterInfo.PosTopCharaIn;
		}

        
        // インのキャラを読み込むボー
        var tempHandUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;

		// In Pvpdeck the pvp hand is used, unless it holds zero units; in that case the regular
		// deck's hand is loaded instead.
		if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck){
			tempHandUnits = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
			if(tempHandUnits.Count <= 0){
				tempHandUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			}
		}
		    
      	// Runs after all character resources are loaded. Pvpdeck closes the bottom menu,
      	// Pvp_charts_Deck also hides the inn top area, and any other scene opens the bottom menu.
      	LoadAsyncCharacter(tempHandUnits, () =>
		{
			// 全キャラのリソースを読み込んだら画面を開く。
			Singleton<CameraManager>.I.CameraDist = Singleton<CameraManager>.I.outlineMaxDistance;
			Singleton<OutGameManager>.I.Menu.OpenTopMenu();
			
			if(Singleton<OutGameManager>.I.GetCurrentScene()==OutGameManager.Scene.Pvpdeck)
				Singleton<OutGameManager>.I.Menu.CloseBottomMenu();
			else if (Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvp_charts_Deck) {
				Singleton<OutGameManager>.I.Menu.CloseBottomMenu (); 
				m_PlaceInnTop.SetActive (false);
			}
			else
				Singleton<OutGameManager>.I.Menu.OpenBottomMenu ();
			Singleton<SoundManager>.I.Play(SoundManager.BGM.Menu, true);
			// Clears the autoOpenInn request so that it does not trigger again.
			Singleton<GlobalDataManager>.I.m_Environment.autoOpenInn = false;
			
            // autoOpenWeapon is a one-shot flag: it is cleared before the switch to WeaponEnter,
            // and it is also what marks the weapon screen as entered directly.
            if (Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon)
            {
                Singleton<GlobalDataManager>.I.m_Environment.autoOpenWeapon = false;
                this.m_StateContext.ChangeState(UI_Inn.State.WeaponEnter);
				this.m_EnterWeaponDirectly = true;
			}
			else
			{
                this.m_StateContext.ChangeState(UI_Inn.State.InnEnter);
			}
			
            // The shown code only ever reports true, and only from this callback.
            if (onComplete != null)
            { 
                onComplete(true);
            }

		});

        // Runs as soon as LoadAsyncCharacter returns and does not wait for its callback.
        SetupLight();

    }

    // 動的ライトの設定
    private void SetupLight()
    {
        // A fixed direction with w set to 0; it is not normalized before it is passed on.
        UnityEngine.Vector4 dir = new Vector4(-0.4f, 0.0f, 1.0f, 0.0f);
        Singleton<GraphicsManager>.I.lightDirection = dir;
    }

	public override void Close()
	{
        // Both menus are screened in with zero duration, so no transition plays during Close.
        Singleton<OutGameManager>.I.Menu.ScreenInTopMenu(0.0f);
        Singleton<OutGameManager>.I.Menu.ScreenInBottomMenu(0.0f);

        // The state goes to None before anything is hidden or destroyed.
        m_StateContext.ChangeState(State.None);

        gameObject.SetActive(false);
		this.m_PlaceInn.SetActive(false);
		this.m_InnBG.gameObject.SetActive(false);
        
        // The shop is destroyed on every Close, and m_UnitEnhanceTree is destroyed only if it
        // exists, after which its field is cleared.
        UnityEngine.Object.Destroy(this.m_WeaponShop.gameObject);
        
		if (this.m_UnitEnhanceTree != null)
		{
		  UnityEngine.Object.Destroy(this.m_UnitEnhanceTree.gameObject);
		  this.m_UnitEnhanceTree = null;
		}
		
		// Only the character GameObjects are destroyed. The CharacterInfo entries stay, and their
		// m_Character references are not cleared.
		foreach (var info in this.m_InnCharacterInfos)
		{
			if (info.m_Character != null)
				UnityEngine.Object.Destroy(info.m_Character.gameObject);
		}
		
		// Destroying the UI prefabs last means OpenProc has to rebuild all of them through
		// InitUIPrefab.
		this.DestroyUIPrefab();

    }
	
	public void GotoCardEdit()
	{
		// The full-screen cover is turned on before the state change, so it is already up while
		// the card edit state starts.
		SetOverAll(true);
		m_StateContext.ChangeState(UI_Inn.State.InnCardEdit);
	}
}
