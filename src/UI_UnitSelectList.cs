/*
 * Runs a deck-editing screen. A pooled 15-item grid pages through a filtered, sorted stock of
 * units, and four slots hold the deck, shown both as list items and as 3D characters. Open wires
 * up gesture events, builds one character holder per slot, loads the current deck and plays the
 * intro. Touch-down, drag, release and touch-up handlers then turn swipes into page or deck
 * changes and drops into set, swap or remove operations. Each change to m_SelectUnits is followed
 * by UpdateStockItems, UpdateSelectItems and UpdateCharacter so the grid, slots and models stay in
 * step. Close or OnDestroy calls Clear, which tears down the characters and unsubscribes from the
 * gestures.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The public deck array m_SelectUnits has four entries. They line up with the four PosDeckChara
/// positions and the drop targets Empty0 to Empty3, and all slot logic indexes them by position 0
/// to 3.
/// </summary>
public class UI_UnitSelectList : MonoBehaviour
{
	/// <summary>
	/// Grid layout: 5 columns by 3 rows. Awake and the item layout maths rely on these two values.
	/// </summary>
	public static int UnitNumParLine = 5;
	public static int UnitNumParColumn = 3;
	/// <summary>
	/// This is set once when the type is initialised (5 * 3 = 15). Changing the two values above
	/// later will not update it.
	/// </summary>
	public static int UnitNumParPage = UnitNumParLine * UnitNumParColumn;

	/// <summary>
	/// Holds one per-slot record: the unit shown, its model path and the spawned character under a
	/// parent object that the walk tweens move. LoadAsyncCharacter compares the stored unit and
	/// path to decide whether the model must be rebuilt.
	/// </summary>
	public class CharacterInfo
	{
		public Player m_Character;
		public GameObject m_CharacterParent;
		public UnitModel.Param m_Unit;
		public string m_ModelPath = string.Empty;

		/// <summary>
		/// On-stage spots for deck slots 0 to 3, in the space of the parent objects. Entries step
		/// back in z by 10 each, so later slots stand further away.
		/// </summary>
		public static Vector3[] PosDeckChara = new Vector3[]
		{
			new Vector3( 3.3f, 3.7f, -18.0f),
			new Vector3( 0.3f, 3.7f, -28.0f),
			new Vector3(-2.2f, 3.7f, -38.0f),
			new Vector3(-4.8f, 3.7f, -48.0f),
		};

		/// <summary>
		/// Off-stage entry and exit points. ChangeDeckImp walks characters out to one side and
		/// brings the new deck in from the other, depending on the deck direction.
		/// </summary>
		public static Vector3 PosDeckIn  = new Vector3(-15.0f, 3.7f, -18.0f);
		public static Vector3 PosDeckOut = new Vector3( 15.0f, 3.7f, -18.0f);

		/// <summary>
		/// A record counts as valid only once a unit has been assigned. The character model may
		/// still be null while loading.
		/// </summary>
		public bool IsValid()
		{
			if(null == m_Unit) return false;
			return true;
		}
	};

	/// <summary>
	/// Switched on at the start of the open and deck-change sequences, and off when they finish.
	/// </summary>
	[SerializeField]
	protected GameObject m_OverAll;

	[SerializeField]
	public GameObject m_StockUnitParent;

	[SerializeField]
	public GameObject m_SelectUnitParent;
	
	[SerializeField]
	protected UIButton m_ButtonUnitArrowL;
	
	[SerializeField]
	protected UIButton m_ButtonUnitArrowR;

	[SerializeField]
	public UIButton m_ButtonOK;
	
	[SerializeField]
	protected UIButton m_ButtonArrowL;
	
	[SerializeField]
	protected UIButton m_ButtonArrowR;
	
	[SerializeField]
	protected UILabel m_LabelPage;

	[SerializeField]
	protected UILabel m_LabelUnitNum;

	[SerializeField]
	protected UISprite m_UnitListItemDummy;
	
	[SerializeField]
	protected GameObject m_SlotsObject;
	
	/// <summary>
	/// Slot roots animated in by OpenImp. Their count sets how many CharacterInfo records Open
	/// creates and caps the deck size accepted by IsValidSelectUnits.
	/// </summary>
	[SerializeField]
	protected List<GameObject> m_SlotItems;

	/// <summary>
	/// Per-slot unit roots shown when the matching m_SelectUnits entry is set. UpdateSelectItems
	/// indexes m_SelectUnits with this list's indices, so it must not hold more than four entries.
	/// </summary>
	[SerializeField]
	protected List<GameObject> m_SlotUnits;
	
	[SerializeField]
	public List<GameObject> m_SelectEmptyItems;
	
	[SerializeField]
	protected GameObject m_UnitsStock;
	
	[SerializeField]
	protected GameObject m_ParentObject;

	[SerializeField]
	protected UIButton m_ButtonSort;

	[SerializeField]
	protected UILabel m_LabelSort;

	[SerializeField]
	protected UILabel m_LabelNoUnits;

	[SerializeField]
	protected GameObject m_PowerNum;

	/// <summary>
	/// Receives m_BaseUnit plus either the edited deck (on decide) or null (on cancel).
	/// </summary>
	protected Action<UnitModel.Param, UnitModel.Param[]> m_OnClose;
	
	/// <summary>
	/// The full unit stock passed to Open. It is filtered and sorted on every refresh, and is never
	/// reordered in place.
	/// </summary>
	protected List<UnitModel.Param> m_StockUnits = new List<UnitModel.Param>();
	
	/// <summary>
	/// The 15 pooled grid items made in Awake. Each refresh shows only as many as the current page
	/// needs.
	/// </summary>
	protected List<UI_UnitListItem> m_StockUnitListItems = new List<UI_UnitListItem>();
	
	/// <summary>
	/// Deck slots in display order. SortSelectUnit keeps the non-null entries packed at the front
	/// after every set or remove.
	/// </summary>
	protected UnitModel.Param[] m_SelectUnits = new UnitModel.Param[4];
	
	/// <summary>
	/// List items for the deck slots. Every use checks for null, so slots without one are skipped.
	/// </summary>
	protected UI_UnitListItem[] m_SelectUnitListItems = new UI_UnitListItem[4];
	
	/// <summary>
	/// m_PrevPage is compared against m_Page to pick the slide direction of the grid items.
	/// Open(int) sets it equal to m_Page again after refreshing.
	/// </summary>
	protected int m_Page;
	protected int m_PrevPage;
	
	protected UnitModel.Param m_BaseUnit;
	protected UI_UnitListItem m_BaseUnitListItem;

	/// <summary>
	/// Screen positions of the current touch. The start is set on touch-down and the end on
	/// touch-up, and the difference drives the swipe checks.
	/// </summary>
	protected Vector2 m_SwipStartPos;
	protected Vector2 m_SwipEndPos;
	/// <summary>
	/// Last pointer position reported while dragging. Both drag handlers write it; OnDrop raycasts
	/// from it and OnDragOut measures the gesture with it.
	/// </summary>
	protected Vector2 m_DraggingPos;
	protected UI_UnitListItem m_DraggingUnit;

	/// <summary>
	/// The collider hit when the touch began, or null. Its name decides which swipe applies, and
	/// while it is set, DropItemAllowed accepts any hit.
	/// </summary>
	protected GameObject m_StartDraggingObject;

	/// <summary>
	/// Handler chosen in OnPress for the current drag. It is cleared on release, on long press and
	/// on touch-up.
	/// </summary>
	protected Action<DragInfo> m_OnDragging;

	private bool m_EnableChangeDeck = true;
	protected bool m_DisableSoulAndWeapon;

	protected UI_UnitSortList m_UnitSortList;
	
	/// <summary>
	/// Reasons a set, swap or drop is refused. ShowErrorDialog turns each into a message, and
	/// values without their own case use the generic message.
	/// </summary>
	public enum Error : int
	{
		None,
		IsItemCard,
		IsRune,
		IsImmportant,

		AlreadyBased,
		AlreadySelected,
		SettingHandUnit,

		NumLimitOver,			
		TutorialLeaderChange,

		AlreadyJoined,

		StockShortage,

		IsExchanged,
		IsExclusive,
		IsInDeckMember,
		IsInExplore,
		IsInOtherExploreDeck,
		ExoloreInvalidChara,

		Unknown,

		LoveMax,

		IsInPvp,
		IsFollower,
	}

	/// <summary>
	/// Called after SetSelectUnit places a unit, with the list item that was dropped.
	/// </summary>
	public Action<UI_UnitListItem> m_OnSetSelectUnit;
	
	public bool EnableClickUnitMenu = true;

	/// <summary>
	/// Sort key, order and filters are virtual auto-properties. FilterUnit calls
	/// FilterTypes.Contains, so FilterTypes must hold a list before the stock is refreshed.
	/// </summary>
	protected virtual ConfigModel.Param.SortTypeCharacter SortType { get; set; }
	protected virtual ConfigModel.Param.SortOrder SortOrder { get; set; }
	protected virtual List<ConfigModel.Param.FilterTypeCharacter> FilterTypes { get; set; }

	/// <summary>
	/// The shown parameter is derived from the sort key, so each grid item displays the value it is
	/// being sorted by.
	/// </summary>
	protected virtual UI_UnitListItem.ParamShowType StockItemShowType { get { return UI_UnitListItem.SortTypeToShowType(SortType); } }
	protected virtual UI_UnitListItem.ParamShowType SelectItemShowType { get { return UI_UnitListItem.SortTypeToShowType(SortType); } }

	/// <summary>
	/// One record per slot item, created in Open and destroyed in Clear. LoadAsyncCharacter keeps
	/// record i matched to deck slot i.
	/// </summary>
	protected List<CharacterInfo> m_CharacterInfos = new List<CharacterInfo>();
	
	public List<UnitModel.Param> StockUnits { get { return m_StockUnits; } }
	public List<UI_UnitListItem> StockUnitListItems { get { return m_StockUnitListItems; } }
	public UnitModel.Param[] SelectUnits { get { return m_SelectUnits; } }
	public UI_UnitListItem[] SelectUnitListItems { get { return m_SelectUnitListItems; } }

	public UnitModel.Param BaseUnit { get { return m_BaseUnit; } }
	public UI_UnitListItem BaseUnitListItem { get { return m_BaseUnitListItem; } }

	/// <summary>
	/// Checked by ChangeDeck in addition to the deck-range check, so setting it false blocks both
	/// swipe and arrow deck changes.
	/// </summary>
	public bool EnableChangeDeck { get { return m_EnableChangeDeck; } set { m_EnableChangeDeck = value; } }

	/// <summary>
	/// Local scale applied to each spawned character in LoadAsyncCharacter_Impl.
	/// </summary>
	protected virtual float GetPlayerScale() { return 6.0f; }

	/// <summary>
	/// Builds the pooled grid once. Item i goes to column i % 5 and row i / 5, centred by
	/// subtracting 2 columns and 1 row (integer halves). For example, i = 7 gives column 2 - 2 = 0
	/// and row 1 - 1 = 0, so it lands at (0, 0), while i = 0 lands at (-270, 140).
	/// </summary>
	protected virtual void Awake()
	{
		// 最大数のアイテムを生成
		for(int i = 0; i < UnitNumParLine * UnitNumParColumn; i++)
		{
			GameObject objUnitListItem = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
			objUnitListItem.transform.parent = m_StockUnitParent.transform;
			// Columns are 135 units apart, so x ranges from -270 to 270.
			float x = (i % UnitNumParLine - UnitNumParLine / 2) * 135.0f;
			// Rows are 140 units apart, with the first row at +140 and the last at -140.
			float z = (i / UnitNumParLine - UnitNumParColumn / 2) * -140.0f;
			objUnitListItem.transform.localPosition = new Vector3(x,z,-1.0f);
			objUnitListItem.transform.localScale = Vector3.one;
			
			UI_UnitListItem unitItem = objUnitListItem.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(unitItem);
		}

		 // ソートウィンドウ生成 
		GameObject objUnitSorter = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
		// The sort window is parented to this object and starts hidden until "Button Rotation"
		// opens it.
		objUnitSorter.transform.parent = transform;
		objUnitSorter.transform.localScale = Vector3.one;
		objUnitSorter.transform.localPosition = Vector3.zero;
		m_UnitSortList = objUnitSorter.GetComponent<UI_UnitSortList>();
		m_UnitSortList.gameObject.SetActive(false);

		// The label is initialised from the current sort key and is refreshed again when the sort
		// window changes it.
		m_LabelSort.text = SortTypeToMessage(SortType);
	}

	/// <summary>
	/// Clear also unsubscribes from the gesture events, so a destroyed screen stops receiving
	/// touches.
	/// </summary>
	protected virtual void OnDestroy()
	{
		Clear();
	}

	/// <summary>
	/// Records where a touch began and what collider it hit, for use by OnTouchUp. It does nothing
	/// while a common dialog is open.
	/// </summary>
	protected virtual void OnTouchDown(Vector2 pos)
	{
		if(Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable()) return;

		// スワイプ検知のため
		m_SwipStartPos = m_SwipEndPos = pos;

		// Builds the ray from the UI camera. The mask keeps only layers that the camera both
		// renders and accepts events on, and the distance falls back to the clip range when no
		// event range is set.
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipStartPos);
		int raycastMask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float raycastDistance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ?
			Singleton<UIManager>.I.UICamera.rangeDistance : (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane);
		
		// レイキャスト実施
		RaycastHit hit;
		// On a miss, m_StartDraggingObject keeps whatever value it already had.
		if(Physics.Raycast(ray, out hit, raycastDistance, raycastMask))
		{
			m_StartDraggingObject = hit.collider.gameObject;
		}
	}

	/// <summary>
	/// Interprets a finished touch as a swipe. A start on the stock window pages the grid; a start
	/// on a slot element changes the deck. Both need vertical travel (start minus end) of at most
	/// 100 and horizontal travel over 20, and both the start and end must hit the same kind of
	/// object.
	/// </summary>
	protected virtual void OnTouchUp(Vector2 pos)
	{
		m_SwipEndPos = pos;

		// Returning here also skips the clean-up at the end, leaving m_OnDragging and the dummy as
		// they are.
		if(null == m_StartDraggingObject) return;

		// タッチ終了時にアイテムが居るかレイキャストして判定する
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);
		int raycastMask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float raycastDistance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ?
			Singleton<UIManager>.I.UICamera.rangeDistance : (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane);
		
		// レイキャスト実施
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, raycastDistance, raycastMask))
		{
			// ストックユニットウインドウ上でのタッチ開始
			if(m_StartDraggingObject.name.Contains("StockUnitWindow"))
			{
				if(hit.collider.gameObject.name.Contains("StockUnitWindow"))
				{
					// For example, start x 400 and end x 500 give a difference of -100. That is a
					// negative difference, so it opens the previous page; a positive difference
					// opens the next one. Open(int) ignores pages out of range.
					if(100.0f >= (m_SwipStartPos - m_SwipEndPos).y && 20.0f < Mathf.Abs((m_SwipStartPos - m_SwipEndPos).x))
					{
						// かつストックユニットウインドウ上での左右スワイプがあれば
						if(0.0f > (m_SwipStartPos - m_SwipEndPos).x)
						{
							// A negative start-minus-end x means the finger moved to a higher x.
							Open(m_Page - 1);
						}
						else
						{
							Open(m_Page + 1);
						}
					}
				}
			}
			// スロット上でのタッチ開始
			else if(m_StartDraggingObject.name.Contains("UI_UnitListItem") ||
				m_StartDraggingObject.name.Contains("Empty") ||
				m_StartDraggingObject.name.Contains("SlotsBGL") ||
				m_StartDraggingObject.name.Contains("SlotsBGR"))
			{
				if(hit.collider.gameObject.name.Contains("UI_UnitListItem") ||
					hit.collider.gameObject.name.Contains("Empty") ||
					hit.collider.gameObject.name.Contains("SlotsBGL") ||
					hit.collider.gameObject.name.Contains("SlotsBGR"))
				{
					// The same distance rules as the page swipe apply. The direction picks the
					// current deck number minus one or plus one.
					if(100.0f >= (m_SwipStartPos - m_SwipEndPos).y && 20.0f < Mathf.Abs((m_SwipStartPos - m_SwipEndPos).x))
					{
						// This branch is left empty so swiping never changes decks in the PVP deck
						// scene.
						if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck) {
							// PVPデッキ編成時はデッキ切り替えを禁止

						}
						else {

							// かつスロットウィンドウ上での左右スワイプがあれば
							int deckNo = Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 
							                (0.0f > (m_SwipStartPos - m_SwipEndPos).x ? -1 : 1);
							// CanChangeDeck rejects numbers below 0 or past the last deck.
							// ChangeDeck checks this again along with EnableChangeDeck.
							if(CanChangeDeck(deckNo))
							{
								ChangeDeck(deckNo);
							}
						}
					}
				}
			}
		}

		// Every touch-up that got this far ends any drag in progress.
		m_StartDraggingObject = null;

		m_OnDragging = null;

		// Moves the drag dummy to (1024, 1024), out of view.
		if(null != m_UnitListItemDummy)
		{
			m_UnitListItemDummy.transform.localPosition = new Vector3(1024.0f,1024.0f,0.0f);
		}
	}

	/// <summary>
	/// Makes the drag dummy pulse its alpha between 0.2 and 1 every second, forever.
	/// </summary>
	void Start()
	{
		// ドラッグ可能を示すアルファアニメーション
		iTween.ValueTo(gameObject, iTween.Hash("from", 0.2f, "to", 1.0f, "time", 1.0f, "looptype", iTween.LoopType.pingPong, "onupdate",
		                                       (System.Action<float>)((v) =>
		                                       {
		                                       		Color col = m_UnitListItemDummy.color;
		                                       		col.a = v;
		                                       		m_UnitListItemDummy.color = col;
											  }
                                       )));
	}

	public void EnableOverAll(bool bEnable)
	{
		m_OverAll.SetActive(bEnable);
	}
	
	/// <summary>
	/// Loads deck number deckNo into the four slots and updates the power display. Numbers at or
	/// above the deck count are ignored. Negative numbers are not checked here, because callers
	/// pass the stored deck number or one already checked by CanChangeDeck.
	/// </summary>
	protected virtual void SetDeckNo(int deckNo)
	{
		// This return happens before the stored deck number is written, so a rejected number
		// leaves both the deck and the slots unchanged.
		if(deckNo >= Singleton<GlobalDataManager>.I.m_Player.decks.Count) return;

		// デッキナンバーを監視
		Singleton<GlobalDataManager>.I.m_Player.status.deckNo = deckNo;
			
		// All four slots are cleared first, so a shorter deck leaves the trailing slots null.
		foreach(var a in m_SelectUnits.Select( (v, i) => new {v, i} ))
		{
			m_SelectUnits[a.i] = null;
		}

		int nNum = 0;
		// デッキユニット
		if(Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck) {
			// In the PVP scene, the PVP deck is used unless it is empty, in which case the current
			// deck is used instead.
			List<UnitModel.Param> items = Singleton<GlobalDataManager>.I.m_Player.pvp_deck.HandUnits;
			if(items.Count <= 0) {
				items = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits;
			}
			foreach(var a in items.Select( (v, i) => new {v, i} ))
			{
				m_SelectUnits[a.i] = a.v;
				nNum += a.v.PowerNum;
			}
		} else {
			foreach(var a in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits.Select( (v, i) => new {v, i} ))
			{
				m_SelectUnits[a.i] = a.v;
				nNum += a.v.PowerNum;
			}
		}
		
		// Total PowerNum of the loaded units, with no change delta.
		UnitModel.Param.SetPowerNum(m_PowerNum, true, nNum);
	}

	/// <summary>
	/// The three overloads below fill in defaults: no separate hand list and/or soul and weapon
	/// enabled.
	/// </summary>
	public void Open(List<UnitModel.Param> units, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		Open(null, units, false, onClose);
	}

	public void Open(List<UnitModel.Param> handingUnits, List<UnitModel.Param> units, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		Open(handingUnits, units, false, onClose);
	}
	
	public void Open(List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		Open(null, units, disableSoulAndWeapon, onClose);
	}

	/// <summary>
	/// Clear runs first, so reopening does not stack gesture handlers or leave old characters
	/// behind. One character holder per slot root is then made under the OutGameManager object.
	/// After that the deck is loaded, optionally overridden by handingUnits, the grid and slots are
	/// refreshed, and OpenImp plays the intro.
	/// </summary>
	public void Open(List<UnitModel.Param> handingUnits, List<UnitModel.Param> units, bool disableSoulAndWeapon, Action<UnitModel.Param, UnitModel.Param[]> onClose)
	{
		Clear();

		foreach(var a in m_SlotItems.Select( (v, i) => new {v, i} ))
		{
			CharacterInfo info = new CharacterInfo();
			
			// Holders are named CharacterParent0, CharacterParent1 and so on by slot index.
			GameObject objCharacterParent = new GameObject();
			objCharacterParent.transform.parent = Singleton<OutGameManager>.I.transform;
			objCharacterParent.transform.localScale = Vector3.one;
			objCharacterParent.transform.localPosition = Vector3.zero;
			objCharacterParent.name = "CharacterParent" + a.i.ToString();
			
			info.m_CharacterParent = objCharacterParent;

			m_CharacterInfos.Add(info);
		}

		EnableOverAll(true);

		// ドラッグなどのイベントをフックするため
		Gesture.onDraggingE += OnDragging;
		// OnTouchDown must be subscribed together with OnTouchUp, because OnTouchUp depends on the
		// start position and collider that OnTouchDown records.
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
		
		m_OnClose = onClose;
		
		m_StockUnits = units;
		
		// Passive skills are set up on every stock unit before any sorting, because sort keys such
		// as the skilled stats read them.
		foreach(UnitModel.Param p in m_StockUnits)
		{
			p.SetupPassiveSkill();
		}

		// デッキNoを記録しておく
		SetDeckNo(Singleton<GlobalDataManager>.I.m_Player.status.deckNo);
		
		// 編成デッキを別リストで保持する場合は、HandUnitsの代わりに新規の編成デッキを作成する
		if(handingUnits != null)
		{
			// A fresh array replaces the deck's slots, so edits apply only to this array and not
			// to the loaded deck.
			m_SelectUnits = new UnitModel.Param[4];
			for(int i = 0; i < handingUnits.Count; i++)
			{
				m_SelectUnits[i] = handingUnits[i];
			}
		}
		
		// ストック中
		m_Page = 0;
		// Equal pages make the first refresh slide the items in from the right.
		m_PrevPage = 0;
		
		// 切り替えのために一旦非表示にしておく
		foreach(UI_UnitListItem item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		
		// The 0.5 second extra delay lets the stock window finish rising in OpenImp before the
		// items slide in.
		UpdateStockItems(true, 0.5f);
		UpdateSelectItems();
		
		// All holders start at the entry point so OpenImp can walk them onto their spots.
		foreach(CharacterInfo info in m_CharacterInfos)
		{
			info.m_CharacterParent.transform.localPosition = CharacterInfo.PosDeckIn;
		}
		
		m_DisableSoulAndWeapon = disableSoulAndWeapon;
		
		StartCoroutine(OpenImp());
	}

	/// <summary>
	/// Intro sequence. The stock window rises from y = -1280 while the slots drop from y = 1280,
	/// with slot i delayed i * 0.1 seconds. After 0.5 seconds the characters load and then walk to
	/// their deck spots. One more 0.5 second wait follows before the overlay is turned off.
	/// </summary>
	protected virtual IEnumerator OpenImp()
	{
		m_UnitsStock.transform.localPosition = new Vector3(0,-1280);
		iTween.MoveTo(m_UnitsStock, iTween.Hash(
			"y", 0f,
			"islocal", true,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeInOutQuart
			));
		for(int i = 0; i < m_SlotItems.Count; i++)
		{
			m_SlotItems[i].transform.localPosition = new Vector3(0,1280);
			iTween.MoveTo(m_SlotItems[i], iTween.Hash(
				"y", 0f,
				"islocal", true,
				"time", 0.5f,
				"delay", i * 0.1f,
				"easetype", iTween.EaseType.easeInOutQuart
				));
		}
		yield return new WaitForSeconds(0.5f);

		bool bLoad = true;
		// This waits until the load callback clears bLoad, checking once per frame.
		LoadAsyncCharacter(m_SelectUnits, () => { bLoad = false; });
		while(bLoad)
		{
			yield return new WaitForEndOfFrame();
		}

		// Empty slots return no record and are skipped.
		for(int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if(info != null) {
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}

		yield return new WaitForSeconds(0.5f);

		EnableOverAll(false);
	}

	/// <summary>
	/// Moves the grid to a page. Negative pages and pages past the last are ignored. The last page
	/// is (visible count - 1) / 15, so 31 units give pages 0 to 2. With no visible units, (-1) / 15
	/// truncates to 0, so page 0 is still accepted.
	/// </summary>
	protected virtual void Open(int page)
	{
		if(0 > page) return;
		if((CountDisplayUnits() - 1) / UnitNumParPage < page) return;
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false);
		
		m_PrevPage = m_Page;
		m_Page = page;
		
		// 切り替えのために一旦非表示にしておく
		foreach(UI_UnitListItem item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		
		// The slide direction depends on m_PrevPage, which is set just before this call to the
		// page being left.
		UpdateStockItems(true);
		UpdateSelectItems();
		
		m_PrevPage = m_Page;
	}

	protected void CloseSortListForce()
	{
		if(m_UnitSortList != null)
		{
			m_UnitSortList.Close();
		}
	}

	/// <summary>
	/// Closes the sort window and tears the screen down before calling back. On cancel the callback
	/// receives null in place of the deck.
	/// </summary>
	public virtual void Close(bool isDecide)
	{
		CloseSortListForce();

		Clear();

		if(m_OnClose != null) m_OnClose(m_BaseUnit, isDecide ? m_SelectUnits : null);
	}

	/// <summary>
	/// Destroys every character and holder and forgets the records. Removing a handler that was
	/// never added is harmless for C# events, so this is safe to call more than once.
	/// </summary>
	public virtual void Clear()
	{
		foreach(CharacterInfo info in m_CharacterInfos)
		{
			if(null != info.m_Character)
			{
				Destroy(info.m_Character.gameObject);
			}
			if(null != info.m_CharacterParent)
			{
				Destroy(info.m_CharacterParent);
			}
		}
		m_CharacterInfos.Clear();
		
		Gesture.onDraggingE -= OnDragging;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
	}
	
	/// <summary>
	/// Valid for indices 0 to 3 only; any other index throws from the array access.
	/// </summary>
	public virtual Vector3 GetDeckCharaPos(int index)
	{
		return CharacterInfo.PosDeckChara[index];
	}

	/// <summary>
	/// The coroutine starts only if the number is in range and deck changes are enabled.
	/// </summary>
	protected virtual void ChangeDeck(int deckNo)
	{
		if(!CanChangeDeck(deckNo)) return;
		if(!EnableChangeDeck) return;

		StartCoroutine(ChangeDeckImp(deckNo));
	}

	protected virtual bool CanChangeDeck(int deckNo)
	{
		if(0 > deckNo) return false;
		if(Singleton<GlobalDataManager>.I.m_Player.decks.Count <= deckNo) return false;
		return true;
	}

	/// <summary>
	/// Swaps the shown deck with animation. The current characters walk off and the slots slide
	/// away, the deck is reloaded, and then the new characters and slots come in from the opposite
	/// side.
	/// </summary>
	protected IEnumerator ChangeDeckImp(int deckNo)
	{
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false);
		
		EnableOverAll(true);
		
		// This must be computed before SetDeckNo overwrites the stored deck number. It is true
		// when moving to a higher deck.
		bool bNextDecl = Singleton<GlobalDataManager>.I.m_Player.status.deckNo < deckNo;
		
		// 退場演出
		for(int i = 0; i < m_SelectUnits.Length; i++)
		{
			// A higher deck makes the characters leave toward PosDeckOut (x = +15) while the slots
			// slide to x = -960. A lower deck mirrors both.
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if(info != null)
			{
				WalkCharacter(info, bNextDecl ? CharacterInfo.PosDeckOut : CharacterInfo.PosDeckIn, 0.5f);
			}
		}
		
		m_SlotsObject.transform.localPosition = Vector3.zero;
		iTween.MoveTo(m_SlotsObject, iTween.Hash(
			"x", bNextDecl ? -960.0f : 960.0f,
			"islocal", true,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear
			));
		yield return new WaitForSeconds(0.5f);
		
		// This changes the stored deck number and the slot contents.
		SetDeckNo(deckNo);

		UpdateStockItems(false);
		UpdateSelectItems();

		// The holders are placed on the side the new deck enters from, which is the opposite of
		// where the old deck left.
		foreach(CharacterInfo info in m_CharacterInfos)
		{
			info.m_CharacterParent.transform.localPosition = bNextDecl ? CharacterInfo.PosDeckIn : CharacterInfo.PosDeckOut;
		}

		bool bLoad = true;
		// UpdateCharacter first puts the loaded characters on their deck spots, so this callback
		// moves them back to the entry side before the walk-in.
		UpdateCharacter(() => 
		{			
			for(int i = 0; i < m_SelectUnits.Length; i++)
			{
				CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
				if(info != null) {
					info.m_CharacterParent.transform.localPosition = bNextDecl ? CharacterInfo.PosDeckIn : CharacterInfo.PosDeckOut;
				}
			}
			bLoad = false;
		});
		while(bLoad)
		{
			yield return new WaitForEndOfFrame();
		}

		// 登場演出
		for(int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if(info != null) {
				WalkCharacter(info, GetDeckCharaPos(i), 0.5f);
			}
		}
		
		// The slots re-enter from the side opposite to where they left, then slide back to x = 0.
		m_SlotsObject.transform.localPosition = new Vector3(bNextDecl ? 960.0f : -960.0f, 0.0f);
		iTween.MoveTo(m_SlotsObject, iTween.Hash(
			"x", 0.0f,
			"islocal", true,
			"time", 0.5f,
			"easetype", iTween.EaseType.linear
			));
		yield return new WaitForSeconds(0.5f);
		
		EnableOverAll(false);
	}

	/// <summary>
	/// Rebuilds the current grid page. The stock is filtered, sorted by the key chosen from
	/// SortType, paged 15 at a time and bound to the pooled items. Then the page label, count
	/// label, OK button, page arrows and empty notice are updated. With bChange set, the visible
	/// items slide in, staggered by column.
	/// </summary>
	protected virtual void UpdateStockItems(bool bChange = false, float delay = 0.0f)
	{
		// Maps each sort type to an integer key; unmatched types use the Date key, UcId.
		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> getFunc = s =>
		{
			switch(s)
			{
				default:
				case ConfigModel.Param.SortTypeCharacter.Date:
					return u => (int)u.UcId;
				case ConfigModel.Param.SortTypeCharacter.Level:
					return u => u.Level;
				case ConfigModel.Param.SortTypeCharacter.HP:
					return u => u.SkilledHP;
				case ConfigModel.Param.SortTypeCharacter.SP:
					return u => u.SkilledSP;
				case ConfigModel.Param.SortTypeCharacter.ATK:
					return u => u.SkilledAtk;
				case ConfigModel.Param.SortTypeCharacter.DEF:
					return u => u.SkilledDef;
				case ConfigModel.Param.SortTypeCharacter.HIT:
					return u => u.SkilledHit;
				case ConfigModel.Param.SortTypeCharacter.Cost:
					return u => u.Card.cost;
				case ConfigModel.Param.SortTypeCharacter.Total:
					return u => u.SkilledTotalParam;
				case ConfigModel.Param.SortTypeCharacter.Rare:
					return u => u.Card.rar;
				case ConfigModel.Param.SortTypeCharacter.Exceed:
					return u => (int)u.Card.exceedCnt;
				case ConfigModel.Param.SortTypeCharacter.Love:
					return u => (int)u.Card.love;
				case ConfigModel.Param.SortTypeCharacter.Style:
					return u => (int)u.Card.WeaponType;
				case ConfigModel.Param.SortTypeCharacter.Tribe:
					return u => u.Card.tribeType1;
			}
		};

		Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>> f = getFunc;

		Func<UnitModel.Param, int> sortFunc = f(SortType);

		// OrderBy and OrderByDescending are stable, so units with equal keys keep their stock
		// order.
		var sortedUnits = SortOrder == ConfigModel.Param.SortOrder.Up ? 
		  m_StockUnits.Where(u => FilterUnit(u)).OrderBy(u => sortFunc(u)) :
		  m_StockUnits.Where(u => FilterUnit(u)).OrderByDescending(u => sortFunc(u));

		// ソートされたユニットのうち今回表示するページ分だけ取得
		var units = sortedUnits.Skip(m_Page * UnitNumParPage).Take(UnitNumParPage).ToList();

		// For example, on page 1 with 20 visible units, units 15 to 19 fill items 0 to 4 and items
		// 5 to 14 are hidden.
		foreach(var a in m_StockUnitListItems.Select( (v, i) => new {v, i} ))
		{
			if(a.i < units.Count)
			{
				UnitModel.Param p = units[a.i];
				a.v.gameObject.SetActive(true);
				a.v.Open(p, StockItemShowType, true, m_SelectUnits);
				a.v.m_OnRelease = OnRelease;
				a.v.m_OnDragOut = OnDragOut;
				a.v.m_OnPress = OnPress;
				a.v.m_OnLongPress = OnLongPress;
				// Items that IsSelectableItem refuses are drawn as disabled.
				a.v.SetColorEnable(Error.None == IsSelectableItem(a.v));
				
				if(bChange)
				{
					iTween.StopByName(a.v.m_Root, "UnitItem");
					// Only the column is used for the stagger, so all three rows of a column move
					// together.
					int i = a.i % UnitNumParLine;
					// Moving forward (or refreshing) slides in from x = 960, with column c delayed
					// 0.01 + delay + c * 0.1. Moving back slides in from -960 with the order
					// reversed, so column 0 waits 0.01 + delay + 0.5.
					if(m_PrevPage <= m_Page)
					{
						a.v.m_Root.transform.localPosition = new Vector3(960.0f,0.0f);
						iTween.MoveTo(a.v.m_Root, iTween.Hash(
							"name", "UnitItem",
							"x", 0f,
							"islocal", true,
							"time", 0.5f,
							"delay", 0.01f + delay + i * 0.1f
							));
					}
					else
					{
						a.v.m_Root.transform.localPosition = new Vector3(-960.0f,0.0f);
						iTween.MoveTo(a.v.m_Root, iTween.Hash(
							"name", "UnitItem",
							"x", 0f,
							"islocal", true,
							"time", 0.5f,
							"delay", 0.01f + delay + (UnitNumParLine - i) * 0.1f
							));
					}
				}
			}
			else
			{
				a.v.gameObject.SetActive(false);
			}
		}
		
		// For example, 16 visible units give (15 / 15) + 1 = 2 pages. No units gives "1/1".
		m_LabelPage.text = string.Format("{0}/{1}", (m_Page + 1), (CountDisplayUnits() - 1) / UnitNumParPage + 1);

		// The count shows the whole stock, including units hidden by filters.
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);

		// Shown at most once per instance, the first time this runs in the PVP deck scene while
		// the first-PVP flag is set.
		if(!m_bPvpTotuSel && Singleton<GlobalDataManager>.I.isFirstPvp && Singleton<OutGameManager>.I.GetCurrentScene() == OutGameManager.Scene.Pvpdeck) {
			m_bPvpTotuSel = true;
			UI_Area.CreatePvpTutoFinger(m_ButtonOK.gameObject);
			UI_Area.CreatePvpSimpleTalk(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.PVPTUTOFIVE), 0f);
		
		}
		// 決定ボタンの有効・不効果化
		var isEnable = IsValidSelectUnits();
		// The collider is switched along with isEnabled, so a disabled OK button also stops
		// receiving touches.
		m_ButtonOK.collider.enabled = isEnable;
		m_ButtonOK.isEnabled = isEnable;

		// The left arrow appears from page 1 on, and the right arrow only while units remain
		// beyond the current page. Each bobs 10 units back and forth in a loop.
		if(m_Page > 0)
		{
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] path = new Vector3[]
			{
				new Vector3(10,0f),
				new Vector3(0f,0f)
			};
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash(
				"path", path,
				"islocal", true,
				"time", 2.0f,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop
				));
		}
		else
		{
			m_ButtonArrowL.gameObject.SetActive(false);
		}
		
		if(CountDisplayUnits() > (m_Page + 1) * UnitNumParPage)
		{
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] path = new Vector3[]
			{
				new Vector3(-10,0f),
				new Vector3(0f,0f)
			};
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash(
				"path", path,
				"islocal", true,
				"time", 2.0f,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop
				));
		}
		else
		{
			m_ButtonArrowR.gameObject.SetActive(false);
		}

		// The empty notice appears only when filters leave no unit visible.
		if(m_LabelNoUnits != null)
		{
			m_LabelNoUnits.gameObject.SetActive(CountDisplayUnits() == 0);
		}
	}

	#region Filter

	/// <summary>
	/// A unit is hidden when either its weapon type or its rarity matches a chosen filter. Rarity r
	/// is checked as filter value r + 10, so rarity 1 is checked as 11.
	/// </summary>
	protected virtual bool FilterUnit(UnitModel.Param u)
	{
		// 弓兵、レアで引っ掛かったユニットは表示しない
		return !(FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType) ||
			FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1)));
	}

	/// <summary>
	/// Counts the units that pass the filters. The page limits, page label and arrows are all based
	/// on this count, not on the full stock.
	/// </summary>
	protected int CountDisplayUnits()
	{
		return m_StockUnits.Where(u => FilterUnit(u)).Count();
	}

	#endregion

	/// <summary>
	/// The deck can be confirmed when it has slots, no more slots than slot roots, and at least one
	/// unit.
	/// </summary>
	protected virtual bool IsValidSelectUnits()
	{
		if(m_SelectUnits.Length <= 0)
			return false;
		if(m_SelectUnits.Length > m_SlotItems.Count)
			return false;
		if(IsEmptySelectUnits())
			return false;
		return true;
	}
	
	/// <summary>
	/// True when all four slots are null.
	/// </summary>
	protected virtual bool IsEmptySelectUnits()
	{
		return m_SelectUnits.Where(u => u != null).Count() == 0;
	}

	/// <summary>
	/// Syncs the slot visuals with m_SelectUnits. An empty slot shows its Empty placeholder, and a
	/// filled slot shows its unit and rebinds its list item handlers (not long press). Afterwards
	/// the deck arrows are shown only where a neighbouring deck exists.
	/// </summary>
	protected virtual void UpdateSelectItems()
	{

		foreach(var a in m_SlotUnits.Select( (v, i) => new {v, i} ))
		{
			if(null == m_SelectUnits[a.i])
			{
				a.v.gameObject.SetActive(false);
				if(a.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[a.i].gameObject.SetActive(true);
				}
				
				UI_UnitListItem unitItem = m_SelectUnitListItems[a.i];
				if(null != unitItem)
				{
					unitItem.gameObject.SetActive(false);
				}
			}
			else
			{
				a.v.gameObject.SetActive(true);
				if(a.i < m_SelectEmptyItems.Count)
				{
					m_SelectEmptyItems[a.i].gameObject.SetActive(false);
				}

				UnitModel.Param p = m_SelectUnits[a.i];
				UI_UnitListItem unitItem = m_SelectUnitListItems[a.i];
				if(null != unitItem)
				{
					unitItem.gameObject.SetActive(true);
					unitItem.Open(p, SelectItemShowType, false, false);
					unitItem.m_OnRelease = OnRelease;
					unitItem.m_OnDragOut = OnDragOut;
					unitItem.m_OnPress = OnPress;
				}
			}
		}

		// 編成中デッキ切り替えボタン
		if(null != m_ButtonUnitArrowL)
		{
			// The left deck arrow shows for any deck after the first; the right one shows while
			// another deck follows.
			if(0 < Singleton<GlobalDataManager>.I.m_Player.status.deckNo)
			{
				m_ButtonUnitArrowL.gameObject.SetActive(true);
				Vector3[] path = new Vector3[]
				{
					new Vector3(10,0f),
					new Vector3(0f,0f)
				};
				iTween.MoveTo(m_ButtonUnitArrowL.gameObject, iTween.Hash(
					"path", path,
					"islocal", true,
					"time", 2.0f,
					"easetype", iTween.EaseType.linear,
					"looptype", iTween.LoopType.loop
					));
			}
			else
			{
				m_ButtonUnitArrowL.gameObject.SetActive(false);
			}
		}
		if(null != m_ButtonUnitArrowR)
		{
			if(Singleton<GlobalDataManager>.I.m_Player.decks.Count > Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 1)
			{
				m_ButtonUnitArrowR.gameObject.SetActive(true);
				Vector3[] path = new Vector3[]
				{
					new Vector3(10,0f),
					new Vector3(0f,0f)
				};
				iTween.MoveTo(m_ButtonUnitArrowR.gameObject, iTween.Hash(
					"path", path,
					"islocal", true,
					"time", 2.0f,
					"easetype", iTween.EaseType.linear,
					"looptype", iTween.LoopType.loop
					));
			}
			else
			{
				m_ButtonUnitArrowR.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Loads the models for the current slots, puts each one straight onto its deck spot without
	/// walking, and then runs onComplete.
	/// </summary>
	protected virtual void UpdateCharacter(Action onComplete = null)
	{
		// 先にキャラを読み込んでおく
		LoadAsyncCharacter(m_SelectUnits, () =>
		{
			for(int i = 0; i < m_SelectUnits.Length; i++)
			{
				CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
				if(info != null) {
					info.m_CharacterParent.transform.localPosition = GetDeckCharaPos(i);
				}
			}
			if(onComplete != null) onComplete();
		});
	}
	
	/// <summary>
	/// Virtual check that every grid refresh and SetSelectUnit call use. Here it lets every item
	/// through.
	/// </summary>
	protected virtual Error IsSelectableItem(UI_UnitListItem item)
	{
		return Error.None;
	}

	/// <summary>
	/// This compares object references, not ids.
	/// </summary>
	protected virtual bool IsBasedUnitItem(UI_UnitListItem item)
	{
		if(m_BaseUnit == null) return false;
		return (m_BaseUnit == item.m_Unit);
	}

	/// <summary>
	/// Compares by UeId, so a different object for the same unit still counts as selected.
	/// </summary>
	protected virtual bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		if(null == item) return false;
		int index = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == item.m_Unit.UeId);
		return (index >= 0);
	}

	/// <summary>
	/// Looks through every deck the player owns, not only the current one, and compares by ueId.
	/// </summary>
	protected virtual bool IsSettingHandUnitItem(UI_UnitListItem item)
	{
		foreach(DeckModel.Param deck in Singleton<GlobalDataManager>.I.m_Player.decks)
		{
			foreach(UnitModel.Param handUnit in deck.HandUnits)
			{
				if(item.m_Unit.ueId == handUnit.ueId)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Shows the line dialog for an error and returns true. Only None shows nothing and returns
	/// false. Several errors share the generic character message, and any value without its own
	/// case uses it as well.
	/// </summary>
	protected virtual bool ShowErrorDialog(Error error)
	{
		switch(error)
		{
		case Error.None: 				return false;
		case Error.IsItemCard:			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER)); break;
		case Error.IsRune:				Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER)); break;
		case Error.IsImmportant:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER)); break;
		case Error.AlreadyBased:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER)); break;
		case Error.AlreadySelected:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER)); break;
		case Error.SettingHandUnit:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ASSIGNED_CHARACTER)); break;
		case Error.NumLimitOver:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECT_LIMIT)); break;
		case Error.TutorialLeaderChange:Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_MALOPERATION)); break;
		case Error.AlreadyJoined:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_HAS_JOINED)); break;
		case Error.StockShortage:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_STOCK_SHORTAGE)); break;
		case Error.IsExclusive:			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_EXCLUSIVE)); break;
		case Error.IsExchanged:			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_EXCHANGED)); break;
		case Error.IsInDeckMember:		Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.AGENCY_WARN_INDECK)); break;
		case Error.IsInExplore:			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.EXPLORE_IN_EXPLORE_DECK)); break;
		default:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER)); break;
		}
		return true;
	}

	/// <summary>
	/// Starts a drag on an item. Items whose name contains "UI_UnitListItemM" only track the
	/// pointer. All others also drag the dummy sprite under the finger.
	/// </summary>
	protected virtual void OnPress(UI_UnitListItem item)
	{
		m_DraggingUnit = item;
		
		if(item.name.Contains("UI_UnitListItemM"))
		{
			m_OnDragging = TraceDraggingPos;
		}
		else
		{
			m_OnDragging = RepositionDummyItem;
		}
	}
	
	/// <summary>
	/// Clearing the drag state here means further drag events move nothing until the next press.
	/// </summary>
	protected void OnLongPress(UI_UnitListItem item)
	{
		m_DraggingUnit = null;
		m_OnDragging = null;
	}

	/// <summary>
	/// On leaving an item whose name contains "UI_UnitListItemM", a gesture with
	/// start-minus-current y over 20 and horizontal drift under 160 removes that unit from the
	/// deck. For example, start (300, 500) and current (350, 450) give (-50, 50), which triggers
	/// removal.
	/// </summary>
	protected virtual void OnDragOut(UI_UnitListItem item)
	{
		// bPress is true only when this item is the one pressed and no drag handler is active; in
		// that case nothing is removed.
		bool bPress = (m_DraggingUnit == item && null == m_OnDragging);
		if(!bPress)
		{
			if(item.name.Contains("UI_UnitListItemM"))
			{
				Vector2 delta = m_SwipStartPos - m_DraggingPos;
				if(20 < delta.y && 160 > Mathf.Abs(delta.x))
				{
					RemoveSelectUnit(item, (bool ret) =>
					{
					});
				}
			}
		}
	}
	
	/// <summary>
	/// Forwards the gesture library's drag events to whichever handler OnPress chose.
	/// </summary>
	protected void OnDragging(DragInfo info)
	{
		if(null != m_OnDragging) m_OnDragging(info);
	}
	
	/// <summary>
	/// A release after dragging is treated as a drop, and a plain release as a click. Either way
	/// the drag state is reset.
	/// </summary>
	protected void OnRelease(bool isDragged, UI_UnitListItem item)
	{
		if(isDragged)
		{
			OnDrop(item);
		}
		else
		{
			OnClickItem(item);
		}

		m_DraggingUnit = null;
		m_OnDragging = null;
	}
	
	/// <summary>
	/// Raycasts through every collider at the last drag position and passes each allowed hit to
	/// OnDropItem, so one drop can act on several targets. The dummy is then moved out of view.
	/// </summary>
	protected virtual void OnDrop(UI_UnitListItem item)
	{
		Vector2 pos = m_DraggingPos;
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(pos);
		int raycastMask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float raycastDistance = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ?
				Singleton<UIManager>.I.UICamera.rangeDistance : (Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane);
		// RaycastAll is used so that a slot placeholder behind other colliders is still found.
		RaycastHit[] hits = Physics.RaycastAll(ray, raycastDistance, raycastMask);
		
		if(hits.Length > 0)
		{
			foreach(RaycastHit hit in hits)
			{
				GameObject target = hit.collider.gameObject;
				if(DropItemAllowed(target))
				{
					OnDropItem(item, target);
				}
			}
		}
		
		m_UnitListItemDummy.transform.localPosition = new Vector3(1024.0f,1024.0f,0.0f);
	}
	
	/// <summary>
	/// Shows the characters for the filled slots, restarting their edit-screen animation, and then
	/// shows this screen.
	/// </summary>
	protected virtual void ShowObjects()
	{
		for(int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if(info != null)
			{
				info.m_CharacterParent.gameObject.SetActive(true);
				Singleton<CharacterManager>.I.AttachPlayerAnimationTeamEdit(info.m_Character);
				info.m_Character.PlayCurrentMotion();
			}
		}
		gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Hides this screen before the character holders for the filled slots.
	/// </summary>
	protected virtual void HideObjects()
	{
		if(gameObject == null)
		{
			return;
		}
		
		if(m_SelectUnits == null)
		{
			return;
		}
		
		gameObject.SetActive(false);

		for(int i = 0; i < m_SelectUnits.Length; i++)
		{
			CharacterInfo info = GetCharacterInfoByPlacementIndex(i);
			if(info != null)
			{
				info.m_CharacterParent.gameObject.SetActive(false);
			}
		}
	}
	
	protected void ShowDetailUnit(UI_UnitListItem item)
	{
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
	}
	
	/// <summary>
	/// Spawns the enhance tree 1500 units below the screen centre. When it closes, the deck power
	/// total is recalculated from the slot units (in case they changed) and the tree is destroyed.
	/// </summary>
	protected void ShowEnhanceUnit(UI_UnitListItem item)
	{
		GameObject objEnhance = GameObject.Instantiate(Resources.Load("UI/Prefabs/SoulBoard/UI_UnitEnhanceTree")) as GameObject;
		objEnhance.transform.parent = this.transform;
		objEnhance.transform.localScale = Vector3.one;
		objEnhance.transform.localPosition = new Vector3(0.0f, -1500.0f, 0.0f);
		
		UI_UnitEnhanceTree tree = objEnhance.GetComponent<UI_UnitEnhanceTree>();
		tree.m_OnClose = delegate()
		{
			int nNum = 0;
			foreach(UnitModel.Param p in m_SelectUnits)
			{
				if(null != p)
				{
					nNum += p.PowerNum;
				}
			}

			UnitModel.Param.SetPowerNum(m_PowerNum, true, nNum);
			
			GameObject.Destroy(tree.gameObject);
		};
	}

	/// <summary>
	/// Converts the screen position through the UI camera so the dummy follows the finger in world
	/// space.
	/// </summary>
	protected void RepositionDummyItem(DragInfo info)
	{
		Vector3 wp = Singleton<UIManager>.I.UICamera.camera.ScreenToWorldPoint(info.pos);
		m_UnitListItemDummy.transform.position = wp;

		m_DraggingPos = info.pos;
	}

	protected void TraceDraggingPos(DragInfo info)
	{
		m_DraggingPos = info.pos;
	}

	/// <summary>
	/// Routes a button press by the button object's name.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		OnButtonEvent(buttonObj.name);
	}
	
	/// <summary>
	/// Handles the named buttons. Decide and Cancel close the screen, the arrows page the grid or
	/// change the deck (each checked by its target), and Rotation opens the sort window.
	/// </summary>
	public virtual void OnButtonEvent(string message)
	{
		switch(message)
		{
		case "Button Decide":

			Close(true);
			break;
		case "Button Cancel":

			Close(false);
			break;
		case "Button Arrow L":
			
			Open(m_Page - 1);
			break;
			
		case "Button Arrow R":
			
			Open(m_Page + 1);
			break;

		case "Button Unit Arrow L":

			ChangeDeck(Singleton<GlobalDataManager>.I.m_Player.status.deckNo - 1);
			break;
			
		case "Button Unit Arrow R":

			ChangeDeck(Singleton<GlobalDataManager>.I.m_Player.status.deckNo + 1);
			break;

		case "Button Rotation":

			m_UnitSortList.gameObject.SetActive(true);
			m_UnitSortList.Open(SortType, SortOrder, FilterTypes, (ConfigModel.Param.SortTypeCharacter type, ConfigModel.Param.SortOrder order, List<ConfigModel.Param.FilterTypeCharacter> filters) =>
			                    {
									m_UnitSortList.gameObject.SetActive(false);

									// The sort window result is applied only when the key, order
									// or filter list actually changed.
									if(SortType != type || SortOrder != order || !FilterTypes.SequenceEqual(filters))
									{
										SortType = type;
										SortOrder = order;
										FilterTypes = filters;
										// Keeps the page inside the new range. For example, on
										// page 2 with filters leaving 10 units, (10 - 1) / 15 = 0,
										// so the page becomes 0.
										m_Page = Mathf.Min(m_Page, (CountDisplayUnits() - 1) / UnitNumParPage);
										UpdateStockItems(true);
										UpdateSelectItems();
										UpdateCharacter();

										m_LabelSort.text = SortTypeToMessage(SortType);
									}
								});
			break;
		}
	}
	
	/// <summary>
	/// A plain click on an item opens its detail view.
	/// </summary>
	protected virtual void OnClickItem(UI_UnitListItem item)
	{	
		ShowDetailUnit(item);
	}
	
	/// <summary>
	/// A target is allowed when its name exactly matches a list item, a slot placeholder or the
	/// stock window.
	/// </summary>
	public bool DropItemAllowed(GameObject target)
	{
		HashSet<string> list = new HashSet<string>();
		list.Add("UI_UnitListItem");
		list.Add("Empty0");
		list.Add("Empty1");
		list.Add("Empty2");
		list.Add("Empty3");
		list.Add("StockUnitWindow");
		// Any drag that began on a collider allows every hit.
		return (list.Contains(target.name) || null != m_StartDraggingObject);
	}

	/// <summary>
	/// Handles one drop target. Empty0 to Empty3 place the unit into that slot index, while the
	/// stock window does nothing. When a drag start object is set, a drop on a slot's list item
	/// swaps units. Refusals are shown as dialogs.
	/// </summary>
	protected virtual void OnDropItem(UI_UnitListItem item, GameObject target)
	{
		// Drops are ignored when the drag started on an object whose name contains
		// "UI_UnitListItem".
		if(null != m_StartDraggingObject && m_StartDraggingObject.name.Contains("UI_UnitListItem")) return;

		if(target.name == "Empty0")
		{
			Error error = SetSelectUnit(0, item);
			ShowErrorDialog(error);
		}
		else if(target.name == "Empty1")
		{
			Error error = SetSelectUnit(1, item);
			ShowErrorDialog(error);
		}
		else if(target.name == "Empty2")
		{
			Error error = SetSelectUnit(2, item);
			ShowErrorDialog(error);
		}
		else if(target.name == "Empty3")
		{
			Error error = SetSelectUnit(3, item);
			ShowErrorDialog(error);
		}
		else if(target.name == "StockUnitWindow")
		{
		}
		else if(null != m_StartDraggingObject)
		{
			// Finds the slot list item whose object was hit, so the swap can find its unit.
			IEnumerable<UI_UnitListItem> items = from i in m_SelectUnitListItems where i.gameObject == target select i;
			UI_UnitListItem dstItem = items.FirstOrDefault();

			if(null != dstItem)
			{
				Error error = ExchangeSelectUnit(item, dstItem);
				ShowErrorDialog(error);
			}
		}
	}

	/// <summary>
	/// Packs the filled slots to the front, keeping their order. For example, [null, A, null, B]
	/// becomes [A, B, null, null].
	/// </summary>
	protected virtual void SortSelectUnit()
	{
		List<UnitModel.Param> units = new List<UnitModel.Param>();
		
		for(int i = 0; i < m_SelectUnits.Length; i++)
		{
			if(m_SelectUnits[i] != null)
			{
				units.Add(m_SelectUnits[i]);	
			}
			m_SelectUnits[i] = null;
		}

		foreach(var a in units.Select( (v, i) => new {v, i} ))
		{
			m_SelectUnits[a.i] = a.v;
		}
	}

	/// <summary>
	/// Puts an item's unit into slot index, after checking IsSelectableItem and that the unit is
	/// not already in the deck. Any unit already in that slot is overwritten. The slots are then
	/// packed, so dropping B on slot 3 of [A, null, null, null] gives [A, B, null, null].
	/// Afterwards the views refresh, the appear voice plays once the characters load, and the power
	/// display shows the new total and the change.
	/// </summary>
	protected virtual Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		Error error = IsSelectableItem(item);
		if(Error.None != error)
		{
			return error;
		}
		if(IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}
		
		// The power total before the change is kept so the change can be shown.
		int nNum = 0;
		
		foreach(UnitModel.Param p in m_SelectUnits)
		{
			if(null != p)
			{
				nNum += p.PowerNum;
			}
		}

		m_SelectUnits[index] = item.m_Unit;
		SortSelectUnit();
		
		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter(() =>
		{
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, (AssetModel a) =>
			{
				Singleton<SoundManager>.I.PlayVoice(item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
			}));
		});
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.set, false);
		
		if(m_OnSetSelectUnit != null)
		{
			m_OnSetSelectUnit(item);
		}
		
		
		int nNumNew = 0;
		foreach(UnitModel.Param p in m_SelectUnits)
		{
			if(null != p)
			{
				nNumNew += p.PowerNum;
			}
		}

		// For example, an old total of 10 and a new total of 14 show 14 with a change of +4.
		UnitModel.Param.SetPowerNum(m_PowerNum, true, nNumNew, nNumNew-nNum);
		
		return Error.None;
	}

	/// <summary>
	/// Takes an item's unit out of the deck. It reports false through onComplete when the item is
	/// null or its unit is not in a slot. Otherwise it clears and packs the slots, updates the
	/// power, and finishes in RemoveSelectUnitAction, which reports true.
	/// </summary>
	protected virtual void RemoveSelectUnit(UI_UnitListItem item, Action<bool> onComplete)
	{
		if(null == item)
		{
			if(null != onComplete) onComplete(false);
			return;
		}
		
		int index = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == item.m_Unit.UeId);
		if(index < 0)
		{
			if(null != onComplete) onComplete(false);
			return;
		}
		
		int nNum = 0;
		
		foreach(UnitModel.Param p in m_SelectUnits)
		{
			if(null != p)
			{
				nNum += p.PowerNum;
			}
		}

		// Packing afterwards closes the gap: removing A from [A, B, C, null] leaves [B, C, null,
		// null].
		m_SelectUnits[index] = null;
		SortSelectUnit();
		
		int nNumNew = 0;
		foreach(UnitModel.Param p in m_SelectUnits)
		{
			if(null != p)
			{
				nNumNew += p.PowerNum;
			}
		}
		UnitModel.Param.SetPowerNum(m_PowerNum, true, nNumNew, nNumNew-nNum);

		StartCoroutine(RemoveSelectUnitAction(item, onComplete));
	}

	/// <summary>
	/// Waits 0.2 seconds only when the item's change animation actually started, then refreshes
	/// every view and plays the off sound.
	/// </summary>
	protected virtual IEnumerator RemoveSelectUnitAction(UI_UnitListItem item, Action<bool> onComplete)
	{
		if(item.PlayChangUnitActing(0.2f, -160.0f))
		{
			yield return new WaitForSeconds(0.2f);
		}
		
		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter();
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false);
		
		if(null != onComplete) onComplete(true);
	}

	/// <summary>
	/// Puts src's unit into dst's slot. If src was also in the deck, dst's old unit moves to src's
	/// old slot (a swap). Otherwise dst's old unit leaves the deck. For example, [A, B, C, null]
	/// with src D and dst B gives [A, D, C, null].
	/// </summary>
	protected virtual Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		if(null == src || null == dst)
		{
			return Error.Unknown;
		}
		// A src unit that is in an explore deck is refused before any slot is looked up.
		if(src.m_Unit.Card.IsInExplore)
		{
			return Error.IsInExplore;
		}
		
		// indexSrc is -1 when src comes from the stock and not from a slot.
		int indexSrc = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == src.m_Unit.UeId);
		int indexDst = Array.FindIndex(m_SelectUnits, o => o != null && o.UeId == dst.m_Unit.UeId);
		if(indexDst < 0)
		{
			return Error.Unknown;
		}

		// リーダーと入れ替えようとしたらチュートリアル状況を照会
		if(indexDst == 0 && !Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnLeaderChange())
		{
			return Error.TutorialLeaderChange;
		}
		
		int nNum = 0;
		
		foreach(UnitModel.Param p in m_SelectUnits)
		{
			if(null != p)
			{
				nNum += p.PowerNum;
			}
		}

		// The slots are not packed here, because a swap or replacement never leaves a gap.
		UnitModel.Param temp = m_SelectUnits[indexDst];
		m_SelectUnits[indexDst] = src.m_Unit;
		
		if(indexSrc >= 0)
		{
			m_SelectUnits[indexSrc] = temp;
		}
		
		int nNumNew = 0;
		foreach(UnitModel.Param p in m_SelectUnits)
		{
			if(null != p)
			{
				nNumNew += p.PowerNum;
			}
		}

		UnitModel.Param.SetPowerNum(m_PowerNum, true, nNumNew, nNumNew-nNum);
		
		UpdateStockItems(false);
		UpdateSelectItems();
		UpdateCharacter(() =>
		{
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, (AssetModel a) =>
			{
				Singleton<SoundManager>.I.PlayVoice(dst.m_Unit.Card.cardId, SoundManager.VoiceType.Appear);
			}));
		});
		
		Singleton<SoundManager>.I.Play(SoundManager.SE.set, false);
		
		return Error.None;
	}

	/// <summary>
	/// Updates record i to match units[i] before loading. A change of unit or model path destroys
	/// the old model so it is rebuilt, an unchanged slot only refreshes the model's stats, and an
	/// empty slot clears the record. LoadAsyncCharacter_Impl then spawns whatever is missing.
	/// </summary>
	public void LoadAsyncCharacter(UnitModel.Param[] units, Action onComplete = null)
	{
		// 配置が変わったキャラクターだけ読み込みし直す
		for(int i = 0; i < units.Length; i++)
		{
			// Slots past the record count are skipped, so the number of slot roots limits how many
			// characters appear.
			if(i >= m_CharacterInfos.Count) continue;

			CharacterInfo info = m_CharacterInfos[i];
			if(units[i] != null)
			{
				UnitModel.Param param = units[i];
				string modelPath = param.Card.GetModelPath(CardModel.Param.JobStyleScene.Inn);
				// Comparing the model path too means a unit whose look changed is rebuilt even
				// when its id stays the same.
				if(null == info.m_Unit || info.m_Unit.UeId != param.UeId || info.m_ModelPath != modelPath)
				{
					// キャラモデルを格納していたら削除
					if(info.m_Character != null)
					{
						Destroy(info.m_Character.gameObject);
						info.m_Character = null;
					}
					
					// UnitModel.Param を保存
					info.m_Unit = param;
					
					// モデルパスを保存
					info.m_ModelPath = modelPath;
				}
				else
				{
					// 最新の情報に戻しておく
					if(info.m_Character != null)
					{
						info.m_Character.SetupParameterFromUnitModel(param);
					}
				}
			}
			else
			{
				// キャラモデルを格納していたら削除
				if(info.m_Character != null)
				{
					Destroy(info.m_Character.gameObject);
					info.m_Character = null;
				}
				
				// 配置がない場合情報をクリアして
				info.m_Unit = null;
				info.m_ModelPath = string.Empty;
			}
		}

		// The load continues as a coroutine, and onComplete runs only once the characters exist.
		StartCoroutine(LoadAsyncCharacter_Impl(units, onComplete));
	}

	/// <summary>
	/// Loads the assets for the filled slots, spawns a character for each record that has a unit
	/// but no model, and then waits three frames before calling onComplete.
	/// </summary>
	private IEnumerator LoadAsyncCharacter_Impl(UnitModel.Param[] units, Action onComplete)
	{
		List<UnitModel.Param> loadUnits = new List<UnitModel.Param>();
		for(int i = 0; i < units.Length; i++)
		{
			if(null != units[i])
			{
				loadUnits.Add(units[i]);
			}
		}
		
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsTeamEdit(loadUnits));

		// キャラを生成
		for(int i = 0; i < m_CharacterInfos.Count; i++)
		{
			CharacterInfo info = m_CharacterInfos[i];
			UnitModel.Param param = info.m_Unit;
			
			// Records whose model survived LoadAsyncCharacter keep it and are not spawned again.
			if(null == info.m_Character && param != null)
			{
				Player character = Singleton<CharacterManager>.I.PopTeamEditCharacter(param, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"));
				info.m_Character = character;
				
				character.transform.parent = info.m_CharacterParent.transform;
				character.transform.localPosition = Vector3.zero;
				character.transform.localRotation = Quaternion.identity;
				// With the default scale of 6, the collider sizes below are in the model's own
				// units.
				character.transform.localScale = Vector3.one * GetPlayerScale();

				// Adds a trigger capsule so that touch raycasts can hit the character.
				CapsuleCollider cc = character.gameObject.AddComponent<CapsuleCollider>();
				cc.isTrigger = true;
				cc.height = 1.0f;
				cc.radius = 0.2f;
				cc.center = new Vector3(0f,0.5f,0f);
				
				// Characters with this flag get a slightly higher collider centre and are lowered
				// by 0.2.
				if(character.IsXiaoXin)
				{
					cc.center = new Vector3(0f,0.54f,0f);
					character.transform.localPosition = new Vector3(0f,-0.2f,0f);
				}
			}
		}
		
		// The three frames of waiting come before onComplete, so callers that place or walk the
		// characters act on them after those frames.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if(null != onComplete)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Tweens a holder to pos over time seconds with linear easing. It plays the run motion at the
	/// start, turns the character toward its direction of travel each update, and at the end faces
	/// it forward, plays the idle motion and snaps the holder exactly onto pos.
	/// </summary>
	protected virtual void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0f)
	{
		if(info == null) {
			return;
		}
		
		GameObject characterParent = info.m_CharacterParent;
		// The starting position is captured, and onUpdate keeps moving it forward so each frame's
		// movement can be measured.
		Vector3 oldPosition = characterParent.transform.localPosition;
		
		Action onStart = () =>
		{
			// 待機モーションを再生
			if(info.m_Character != null)
			{
				Motion.CrossFadeRun(info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
			}
		};
		
		Action onUpdate = () =>
		{
			// １フレーム前との差分を求める
			Vector3 delta = characterParent.transform.localPosition - oldPosition;
			// Frames without movement leave the facing unchanged.
			if(delta.sqrMagnitude <= 0.0f)
			{
				return;
			}
			
			// キャラクターの向きを差分ベクトルをもとに設定
			float angle = (Mathf.Atan2(delta.z, delta.x) * Mathf.Rad2Deg);
			// For example, moving along +x gives an angle of 0 and a rotation of -90, and moving
			// along -z gives -90 and -180, each rotating around Vector3.down.
			float rotate = angle - 90.0f;
			if(info.m_Character != null)
			{
				info.m_Character.TargetRotate = Quaternion.AngleAxis(rotate, Vector3.down);
			}

			// 更新しておく
			oldPosition = characterParent.transform.localPosition;
		};
		
		Action onComplete = () =>
		{
			int nDir = 0;	// 正面
			
			if(info.m_Character != null)
			{
				// Rotation 0 faces the character forward again when the walk ends.
				info.m_Character.TargetRotate = Quaternion.AngleAxis(nDir, Vector3.down);

				// 待機モーションを再生
				Motion.CrossFadeIdleForInn(0, info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
			}

			// 最終的な位置に明示的に合わせておく
			characterParent.transform.localPosition = pos;
		};

		iTween.MoveTo(characterParent.gameObject, iTween.Hash(
			"name", "walk",
			"position", pos,
			"time", time,
			"islocal", true,
			"movetopath", false,
			"easetype", iTween.EaseType.linear,
			"onstart", onStart,
			"onupdate", onUpdate,
			"oncomplete", onComplete
		));
	}

	/// <summary>
	/// Finds the record holding the unit in slot placementIndex by matching UeId. It returns null
	/// for an out-of-range index, an empty slot or a unit with no record.
	/// </summary>
	protected CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		if(placementIndex >= m_SelectUnits.Length) return null;
		if(null == m_SelectUnits[placementIndex]) return null;

		foreach(CharacterInfo info in m_CharacterInfos)
		{
			if(null == info) continue;
			if(null == info.m_Unit) continue;
			if(info.m_Unit.UeId == m_SelectUnits[placementIndex].UeId)
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the label text for a sort key. Keys without a case use the BLANK message.
	/// </summary>
	public static string SortTypeToMessage(ConfigModel.Param.SortTypeCharacter type)
	{
		Message.Common_msg msg = Message.Common_msg.BLANK;
		switch(type)
		{
		case ConfigModel.Param.SortTypeCharacter.Date: msg = Message.Common_msg.CMN_GET_DATE; break;
		case ConfigModel.Param.SortTypeCharacter.Level: msg = Message.Common_msg.CMN_LEVEL; break;
		case ConfigModel.Param.SortTypeCharacter.HP: msg = Message.Common_msg.CMN_HP; break;
		case ConfigModel.Param.SortTypeCharacter.SP: msg = Message.Common_msg.CMN_SP; break;
		case ConfigModel.Param.SortTypeCharacter.ATK: msg = Message.Common_msg.CMN_ATK; break;
		case ConfigModel.Param.SortTypeCharacter.DEF: msg = Message.Common_msg.CMN_DEF; break;
		case ConfigModel.Param.SortTypeCharacter.HIT: msg = Message.Common_msg.CMN_CRITICAL; break;
		case ConfigModel.Param.SortTypeCharacter.Cost: msg = Message.Common_msg.CMN_COST; break;
		case ConfigModel.Param.SortTypeCharacter.Total: msg = Message.Common_msg.CMN_TOTAL; break;
		case ConfigModel.Param.SortTypeCharacter.Rare: msg = Message.Common_msg.CMN_RARE; break;
		case ConfigModel.Param.SortTypeCharacter.Exceed: msg = Message.Common_msg.CMN_EXCEED; break;
		case ConfigModel.Param.SortTypeCharacter.Love: msg = Message.Common_msg.CMN_LOVE; break;
		case ConfigModel.Param.SortTypeCharacter.Style: msg = Message.Common_msg.CMN_STYLE; break;
		case ConfigModel.Param.SortTypeCharacter.Tribe: msg = Message.Common_msg.CMN_CHARTYPE; break;
		}

		return Singleton<MessageManager>.I.GetMessage(msg);
	}
	
	/// <summary>
	/// Set the first time the PVP tutorial prompt is shown, so UpdateStockItems shows it only once
	/// per instance.
	/// </summary>
	bool m_bPvpTotuSel;
}
