/*
 * Drives a café screen with two modes. In Edit mode the player drags deck units from a paged,
 * sorted and filtered stock grid into up to four seat slots and confirms. In View mode the seated
 * units are shown as 3D models in a loaded room while a countdown runs until they can be
 * collected. Open loads the room and card images, fetches the café state and calls Setup, which
 * picks View mode when m_SelectUnits holds any unit and Edit mode otherwise. Confirming sends a
 * start request in Edit mode or a harvest request in View mode, and each success cleans up the
 * characters and calls Setup again, so the screen moves from Edit to View and back. m_SelectUnits,
 * m_CharacterInfos, m_Assets and the static animation timing in CharacterInfo are shared by all
 * these paths, and m_Assets must be loaded before Setup or any slot refresh reads it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Overrides Open and Close from UIController; Awake builds the reusable UI once, and Update drives
/// the per-frame countdown and idle animation switching.
/// </summary>
public class UI_CoffeeBar : UIController
{
	/// <summary>
	/// CharacterInfo index of the first of the two extra figures built in SetupCharaInfo; the deck
	/// unit whose card id is CHARACTER_ID_FAMILIAR stands here, and LoadAsyncCharacter looks this
	/// entry up by m_Index.
	/// </summary>
	public const int Major_Index_1 = 4;
	/// <summary>
	/// Second extra index, holding the CHARACTER_ID_TAROT unit. Both indexes also select the stand1
	/// and stand2 rows of CharaPosParentsNameTable and CharaAnimTable.
	/// </summary>
	public const int Major_Index_2 = 5;

	/// <summary>仲良し度ヒントラベル.</summary>
	[SerializeField]
	protected UILabel m_LoveHintLabel;

	/// <summary>オーバーオール.</summary>
	[SerializeField]
	protected GameObject m_OverAll;

	/// <summary>情報フッター.</summary>
	[SerializeField]
	public GameObject m_InfoFooter;

	/// <summary>ストック情報ルート.</summary>
	[SerializeField]
	public GameObject m_StockInfoRoot;

	/// <summary>ストックユニット生成親.</summary>
	[SerializeField]
	public GameObject m_StockUnitParent;

	/// <summary>選択されたユニット生成親.</summary>
	[SerializeField]
	protected GameObject m_SelectUnitParent;

	/// <summary>スロット群オブジェクト.</summary>
	[SerializeField]
	protected GameObject m_SlotsObject;

	/// <summary>左矢印ボタン.</summary>
	[SerializeField]
	protected UIButton m_ButtonArrowL;

	/// <summary>右矢印ボタン.</summary>
	[SerializeField]
	protected UIButton m_ButtonArrowR;

	/// <summary>残り時間表示オブジェクト.</summary>
	[SerializeField]
	protected GameObject m_LeftTimeBar;

	/// <summary>残り時間ラベル.</summary>
	[SerializeField]
	protected UILabel m_LeftTimeLabel;

	/// <summary>ユニットリストアイテムダミー.</summary>
	[SerializeField]
	protected UISprite m_UnitListItemDummy;

	/// <summary>編成スロットのアイテム.</summary>
	[SerializeField]
	protected List<GameObject> m_SlotItems;

	/// <summary>仲良し度更新ビュー.</summary>
	[SerializeField]
	protected List<UI_CoffeeBarUnitLoveItem> m_LoveSlotLists;

	/// <summary>表示ページラベル.</summary>
	[SerializeField]
	protected UILabel m_LabelPage;

	/// <summary>選択しているユニットの数.</summary>
	[SerializeField]
	protected UILabel m_LabelUnitNum;

	/// <summary>OKボタン.</summary>
	[SerializeField]
	public UIButton m_ButtonOK;

	/// <summary>OKボタンのバック.</summary>
	[SerializeField]
	public UISprite m_ButtonOKSprite;

	/// <summary>OKボタンのフォント.</summary>
	[SerializeField]
	public UISprite m_ButtonOKFont;

	/// <summary>キャンセルボタン.</summary>
	[SerializeField]
	public UIButton m_ButtonCancel;

	/// <summary>ソートボタン.</summary>
	[SerializeField]
	protected UIButton m_ButtonSort;

	/// <summary>ラベルソートボタン.</summary>
	[SerializeField]
	protected UILabel m_LabelSort;

	/// <summary>キャラいねぇぞラベル.</summary>
	[SerializeField]
	protected UILabel m_LabelNoUnits;

	/// <summary>
	/// Units handed to the latest Setup call. The list is stored by reference, and every page,
	/// filter count and the unit-number label are computed from it.
	/// </summary>
	protected List<UnitModel.Param> m_StockUnits = new List<UnitModel.Param>();
	public List<UnitModel.Param> StockUnits { get { return m_StockUnits; } }
	/// <summary>
	/// Twenty pooled grid items created once in Awake and reused for every page; UpdateStockItems
	/// rebinds them instead of creating new ones.
	/// </summary>
	protected List<UI_UnitListItem> m_StockUnitListItems = new List<UI_UnitListItem>();
	public List<UI_UnitListItem> StockUnitListItems { get { return m_StockUnitListItems; } }
	/// <summary>
	/// Seat selection, sized to MaxLoveNum (4) when the instance is built. SortSelectUnit keeps the
	/// filled entries at the front, and a non-empty array is what makes Setup enter View mode.
	/// </summary>
	protected UnitModel.Param[] m_SelectUnits = new UnitModel.Param[MaxLoveNum];
	public UnitModel.Param[] SelectUnits { get { return m_SelectUnits; } }
	/// <summary>
	/// Filled in Awake with the love slot views, so that a drop target found by raycast can be
	/// matched back to its slot item in OnDropItem.
	/// </summary>
	protected UI_UnitListItem[] m_SelectUnitListItems = new UI_UnitListItem[MaxLoveNum];
	public UI_UnitListItem[] SelectUnitListItems { get { return m_SelectUnitListItems; } }
	/// <summary>
	/// Love values per ucId from the café response. UpdateSelectItems reads an entry for every
	/// seated unit, and RequestReceiveLove overwrites the entries after a harvest.
	/// </summary>
	protected List<CoffeeBarInfoModel.Param.LoveInfo> m_LoveInfoList = new List<CoffeeBarInfoModel.Param.LoveInfo>();
	/// <summary>
	/// Holds the ueIds passed to the most recent LoadAsyncCharacter call; it is cleared and
	/// refilled there.
	/// </summary>
	protected List<string> m_LastHandUnitUeIds = new List<string>();

	/// <summary>
	/// Invoked with the dropped item after SetSelectUnit seats a unit.
	/// </summary>
	public System.Action<UI_UnitListItem> m_OnSetSelectUnit;
	/// <summary>
	/// Invoked by Close, after cleanup, with the current seat array.
	/// </summary>
	public System.Action<UnitModel.Param[]> m_OnClose;

	/// <summary>
	/// Zero-based stock page. With 20 items per page, page 2 shows the 41st to 60th filtered unit.
	/// </summary>
	protected int m_Page;
	/// <summary>
	/// Page before the last flip. UpdateStockItems compares it with m_Page to slide items in from
	/// the right (forward or same page) or from the left (back).
	/// </summary>
	protected int m_PrevPage;
	protected UI_UnitMenu m_UnitMenu;
	protected AssetsModel m_Assets;
	protected Camera m_BgCamera;
	protected GameObject m_CoffeeBar;
	/// <summary>
	/// Set only after the blur has fully faded in and cleared after it has faded out. While true,
	/// the countdown and idle animation changes pause and CloseEffect runs the fade-out.
	/// </summary>
	protected bool m_HasEffect;
	/// <summary>
	/// Screen position at touch-down; OnDragOut and OnTouchUp subtract later positions from it to
	/// detect swipes.
	/// </summary>
	protected Vector2 m_SwipStartPos;
	protected Vector2 m_SwipEndPos;
	/// <summary>
	/// Latest drag position from the active drag handler; OnDrop raycasts from it to find the drop
	/// target.
	/// </summary>
	protected Vector2 m_DraggingPos;
	/// <summary>
	/// Item under the current press. OnLongPress and OnRelease clear it, and OnDragOut compares it
	/// with the dragged-out item.
	/// </summary>
	protected UI_UnitListItem m_DraggingUnit;
	/// <summary>
	/// Collider hit at touch-down, cleared at touch-up. OnDropItem and OnTouchUp decide from its
	/// name what kind of gesture is in progress.
	/// </summary>
	protected GameObject m_StartDraggingObject;
	/// <summary>
	/// Drag handler chosen in OnPress: TraceDraggingPos for filled slots, RepositionDummyItem for
	/// stock items, or null when no drag should be followed.
	/// </summary>
	protected System.Action<DragInfo> m_OnDragging;
	protected UI_UnitSortList m_UnitSortList;
	protected UI_CoffeeBarDialog m_Dialog;
	/// <summary>
	/// Starts true, so the OK button in View mode is usable until an ExpireTime in the future is
	/// set.
	/// </summary>
	protected bool m_IsTimeOver = true;

	public static string UI_PATH = "/Town/UI_CoffeeBar";
	public static int UnitNumParLine = 5;				// 1列のユニット数.
	public static int UnitNumParColumn = 4;				// 1行のユニット数.
	public static int MaxLoveNum = 4;					// ユニット選択最大数.
	/// <summary>
	/// Static initializers run in declaration order, so this is computed after both factors are
	/// set: 5 * 4 = 20.
	/// </summary>
	public static int UnitNumParPage = UnitNumParLine * UnitNumParColumn;
	/// <summary>
	/// Asset key for the room prefab; LoadAssets requests it and Setup instantiates it from
	/// m_Assets.results.
	/// </summary>
	public static string Room_Path = "OutGame/CoffeeBar/coffeebar.prefab";
	public static string UI_Layer = "WCAT_UI";
	/// <summary>
	/// Depth given to the room's camera in Setup.
	/// </summary>
	public static int Camera_Depth = 3;

	protected DateTime m_ExpireTime;
	/// <summary>
	/// Setting this also decides m_IsTimeOver. A value one second after now gives a positive tick
	/// difference and false; now, or any past time, gives true.
	/// </summary>
	public DateTime ExpireTime
	{
		get{ return m_ExpireTime; }
		set{ m_ExpireTime = value;
			if(m_ExpireTime.Ticks - TownManager.GetNowDateTime().Ticks > 0){
				m_IsTimeOver = false;
			}else{
				m_IsTimeOver = true;
			}
		}
	}

	/// <summary>
	/// Sort and filter choices live in the shared common save data, so they outlast this screen;
	/// reads and writes go straight to that object.
	/// </summary>
	protected ConfigModel.Param.SortTypeCharacter SortType
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_coffeebar.unitEditType; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_coffeebar.unitEditType = value; }
	}
	protected ConfigModel.Param.SortOrder SortOrder
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_coffeebar.unitEditOrder; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_coffeebar.unitEditOrder = value; }
	}
	protected List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get { return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter_coffeebar.unitEditFilterTypes; }
		set { Singleton<GlobalDataManager>.I.m_CommonSaveData.filter_coffeebar.unitEditFilterTypes = value; }
	}
	protected UI_UnitListItem.ParamShowType SelectItemShowType { get { return UI_UnitListItem.ParamShowType.ALL; } }
	/// <summary>
	/// The parameter shown on stock items follows the current sort type.
	/// </summary>
	protected UI_UnitListItem.ParamShowType StockItemShowType { get { return UI_UnitListItem.SortTypeToShowType(SortType); } }
    public ShowModel m_ShowModel;

	/// <summary>
	/// Edit shows the stock grid and accepts drags, while View shows seated models and the
	/// countdown. RequestCoffeeBar chooses the server call from this value.
	/// </summary>
	public enum ShowModel{
		Edit,	//コーヒーを飲ませるために、編成画面を出しているか。
		View,	//コーヒー屋に入った時、見るだけの時に使用。
	}

	/// <summary>
	/// Results of the selection checks; ShowErrorDialog turns each non-None value into a one-line
	/// dialog.
	/// </summary>
	public enum Error
	{
		None = 0,
		IsItemCard,
		IsRune,
		IsImmportant,
		AlreadySelected,
		SettingHandUnit,
		NumLimitOver,
		TutorialLeaderChange,
		Unknown,
		LoveMax,
	}
	/// <summary>
	/// Uniform scale applied to every spawned model in LoadAsyncCharacter_Impl.
	/// </summary>
	protected float GetPlayerScale(){
		return 1.0f;
	}

	#region MonoBehavior

	/// <summary>
	/// Builds everything that survives between openings: the stock grid, sort list, dialog, unit
	/// menu and slot mapping. It then forces Edit mode with an already expired timer.
	/// </summary>
	protected void Awake()
	{

		// Lays out 20 items in a 5 x 4 grid centred on the parent, with x = (column - 2) * 135 and
		// y = (row - 2) * -140. For i = 7, column 2 and row 1 give (0, 140).
		for (int i = 0; i < UnitNumParLine * UnitNumParColumn; i++)
		{
			GameObject item = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/UI_UnitListItem_Valet")) as GameObject;
			item.transform.parent = m_StockUnitParent.transform;
			float x = ((i % UnitNumParLine) - (UnitNumParLine / 2)) * 135f;
			float y = ((i / UnitNumParLine) - (UnitNumParColumn / 2)) * -140f;
			item.transform.localPosition = new Vector3(x, y, -1f);
			item.transform.localScale = Vector3.one;
			var unitListItem = item.GetComponent<UI_UnitListItem>();
			m_StockUnitListItems.Add(unitListItem);
		}

		// The sort list is created inactive and shown only when the sort button is pressed.
		GameObject SordListObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitSortList")) as GameObject;
		SordListObj.transform.parent = transform;
		SordListObj.transform.localScale = Vector3.one;
		SordListObj.transform.localPosition = Vector3.zero;
		m_UnitSortList = SordListObj.GetComponent<UI_UnitSortList>();
		m_UnitSortList.gameObject.SetActive(false);

		m_LabelSort.text = SortTypeToMessage(SortType);

		// The dialog is parented under the system GUI rather than under this screen, and Close
		// destroys it explicitly.
		m_Dialog = CNFeatureManager.I.AppendUI<UI_CoffeeBarDialog>("Town/UI_CoffeeBarDialog", Singleton<UIManager>.I.SystemGUIParent.transform);
		m_Dialog.Init();

		// Pairs each slot index with the love slot view of the same index, so m_LoveSlotLists
		// needs at least as many entries as m_SlotItems.
		foreach (var item in m_SlotItems.Select((v, i) => new { v, i }))
		{
			m_SelectUnitListItems[item.i] = m_LoveSlotLists[item.i];
		}


		GameObject unitMenuObj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitMenu")) as GameObject;
		unitMenuObj.transform.parent = transform;
		unitMenuObj.transform.localScale = Vector3.one;
		unitMenuObj.transform.localPosition = Vector3.zero;
		m_UnitMenu = unitMenuObj.GetComponent<UI_UnitMenu>();
		m_UnitMenu.gameObject.SetActive(false);

		m_LeftTimeBar.SetActive(false);
		m_ShowModel = ShowModel.Edit;
		// Expiring at the current time makes m_IsTimeOver true until SetupCafe or a start response
		// sets a later time.
		ExpireTime = TownManager.GetNowDateTime();

		// Must come after all the instantiations above, since it re-layers the unit menu, the
		// stock items and the sort list.
		SetLayer();

	}

	/// <summary>
	/// Starts a looping tween that pulses the drag dummy sprite's alpha between 0.2 and 1, taking
	/// one second each way.
	/// </summary>
	void Start(){
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0.2,
			"to", 1,
			"time", 1,
			"looptype", iTween.LoopType.pingPong,
			"onupdate", (Action<float>)((v) => {
				Color c = m_UnitListItemDummy.color;
				c.a = v;
				m_UnitListItemDummy.color = c;
			})
		));
	}

	/// <summary>
	/// Per-placement model state: one entry per slot index first, then indexes 4 and 5 appended by
	/// SetupCharaInfo. Only the two cleanup methods clear it.
	/// </summary>
	protected List<CharacterInfo> m_CharacterInfos = new List<CharacterInfo>();

	/// <summary>
	/// Binds one placement in the room to its unit, model, parent object and animation choice; a
	/// null m_Unit means the placement is empty.
	/// </summary>
	public class CharacterInfo
	{
		public string m_UeId;
		public Player m_Character;
		public GameObject m_CharacterParent;
		public int m_Index;
		public int m_PlacementIndex;
        public bool m_IsPlaySpecial;
		public UnitModel.Param m_Unit;
		public string m_ModelPath = string.Empty;

		public bool IsValid()
		{
			return (null != m_Unit);
		}
		/// <summary>
		/// Timer thresholds, one for each index 0 to 5, at which ChangeCharaAnimation next
		/// considers a random clip. The array is static, so every instance shares it.
		/// </summary>
		public static float[] CharaAnimFlipTime = new float[6]{0.11f, 0.25f, 0.37f, 0.05f, 0.43f, 0.16f};
		/// <summary>
		/// Replaces the thresholds with a second set of offsets. Both cleanup methods call this,
		/// while m_Timer keeps its accumulated value.
		/// </summary>
		public static void ResetFlipTime()
		{
			CharaAnimFlipTime = new float[6]{0.21f, 0.45f, 0.67f, 0.15f, 0.83f, 0.36f};
		}
		/// <summary>
		/// Seconds added to an index's threshold each time it is reached, so each placement is
		/// considered about every 12 seconds.
		/// </summary>
		public static float AnimFlipIntval = 12f;
		/// <summary>
		/// Child names under body_position for indexes 0 to 5: four seats, then two standing spots.
		/// </summary>
		public static string[] CharaPosParentsNameTable = new string[] { "sit0", "sit1", "sit2", "sit3", "stand1", "stand2"};
		/// <summary>
		/// Parent name for the model: sit0 when the placement is empty, sit_ext when the model
		/// reports IsXiaoXin, otherwise the table entry for m_Index. The second check reads
		/// m_Character, so it needs a spawned model once m_Unit is set.
		/// </summary>
		public string CharaPosParentsName
		{
			get
			{
				if (!IsValid())
				{
					return CharaPosParentsNameTable[0];
				}
				if (m_Character.IsXiaoXin)
				{
					return "sit_ext";
				}
				else
				{
					return CharaPosParentsNameTable[m_Index];
				}
			}
		}
		/// <summary>
		/// Per-index placement ids. Element 0 is the default idle used at spawn and on return, and
		/// the rest are the random alternatives. Seats idle on 5 with alternatives 6 to 12; index 4
		/// idles on 1 with alternative 2, and index 5 idles on 3 with alternative 4.
		/// </summary>
		public static int[][] CharaAnimTableDefault = new[] {new[] {5, 6, 7, 8, 9, 10, 11, 12},
															new[] {5, 6, 7, 8, 9, 10, 11, 12},
															new[] {5, 6, 7, 8, 9, 10, 11, 12},
															new[] {5, 6, 7, 8, 9, 10, 11, 12},
															new[] {1, 2},
															new[] {3, 4},
														  };
		/// <summary>
		/// Used when the model reports IsXiaoXin: seats idle on 13 with alternative 14, and the
		/// standing rows match the default table.
		/// </summary>
		public static int[][] CharaAnimTableXiaoXin = new[] {new[] {13, 14},
															new[] {13, 14},
															new[] {13, 14},
															new[] {13, 14},
															new[] {1, 2},
															new[] {3, 4},
														  };
		/// <summary>
		/// Chooses the table the same way CharaPosParentsName chooses a parent; empty placements
		/// fall back to the default table.
		/// </summary>
		public int[][] CharaAnimTable
		{
			get
			{
				if (!IsValid())
				{
					return CharaAnimTableDefault;
				}
				if (m_Character.IsXiaoXin)
				{
					return CharaAnimTableXiaoXin;
				}
				return CharaAnimTableDefault;
			}
		}
	}

	/// <summary>
	/// Advances the shared animation clock, then rotates idle clips and updates the countdown. Both
	/// steps return early outside View mode.
	/// </summary>
	private void Update()
	{
		// Accumulates DeltaTime3D; this is the value compared with the CharaAnimFlipTime
		// thresholds.
		m_Timer += Singleton<TimeManager>.I.DeltaTime3D;
		ChangeCharaAnimation();
		UpdateCountDown();
	}

	protected float m_Timer;
	/// <summary>
	/// Runs only in View mode, with the time bar shown, no blur, no frontal collider and time left.
	/// A difference of a day or more shows the day count plus a day suffix, 2 h 5 min 9 s shows
	/// 02:05:09, and a negative difference shows 00:00:00.
	/// </summary>
	private void UpdateCountDown(){
		if(m_IsTimeOver || Singleton<UIManager>.I.CommonUI.FrontalCollider || !m_LeftTimeBar.activeSelf || m_HasEffect || ShowModel.Edit == m_ShowModel){
			return;
		}
		DateTime expire = m_ExpireTime;
		DateTime now = TownManager.GetNowDateTime();
		// Built from the tick difference, so the span is negative once the expiry has passed.
		TimeSpan diff = new TimeSpan(expire.Ticks - now.Ticks);

		if(0 < diff.Days){
			m_LeftTimeLabel.text = diff.Days.ToString() + Singleton<MessageManager>.I.GetMessage(Message.Common_msg.TIME_DAY);
		} else if(diff.TotalSeconds >= 0) {
			m_LeftTimeLabel.text = string.Format("{0:00}:{1:00}:{2:00}",diff.Hours, diff.Minutes, diff.Seconds);
		}else{
			m_LeftTimeLabel.text = "00:00:00";
		}

		// Reaching zero sets m_IsTimeOver, which stops further updates. TimeOver then enables the
		// OK button with the yes sprite so the harvest can be requested.
		if(diff.TotalSeconds <= 0){
			m_IsTimeOver = true;
			TimeOver();
		}
	}

	/// <summary>
	/// Uses the same gates as the countdown except the time check. For each placement with a model,
	/// a reached threshold is pushed 12 s further and a random clip may start; separately, a
	/// finished clip that is not the default is faded back to the default idle.
	/// </summary>
	private void ChangeCharaAnimation()
	{
		if (Singleton<UIManager>.I.CommonUI.FrontalCollider || !m_LeftTimeBar.activeSelf || m_HasEffect || ShowModel.Edit == m_ShowModel)
		{
			return;
		}

		foreach (var item in m_CharacterInfos.Select((v, i) => new { v, i }))
		{
			if (null != item.v.m_Character && item.v.IsValid())
			{
				// チェックだけは行う.
				if (m_Timer >= CharacterInfo.CharaAnimFlipTime[item.v.m_Index])
				{
					CharacterInfo.CharaAnimFlipTime[item.v.m_Index] += CharacterInfo.AnimFlipIntval;
					// RandomAnimClipId returns 0 when no switch was rolled, which leaves the
					// current clip playing.
					var cr = RandomAnimClipId(item.v);
					if (cr > 0 && !item.v.m_IsPlaySpecial)
					{
                        // 一秒当たりのフレーム数が高いため、急減速動作している場合がありChangeAnimationでは取りこぼす
						StartCoroutine(ChangeCharaAnimation_Imp(item.v, cr));
						item.v.m_IsPlaySpecial = true;
						// Leaving the loop after one start means at most one placement begins a
						// special clip per frame. Later placements, including their return-to-idle
						// check, wait for the next frame.
						break;
					}
				}
				// ランダムで遷移する場合があるので、基本動作に戻ってきているかチェック.
				if (!item.v.m_Character.animation.isPlaying && (item.v.m_Character.currentAnimationName.CompareTo(GetDefaultClipName(item.v)) != 0))
				{
                    item.v.m_IsPlaySpecial = false;
					item.v.m_PlacementIndex = item.v.CharaAnimTable[item.v.m_Index][0];
					Motion.CrossFadeIdleForCoffeeBar(item.v.m_PlacementIndex,
					item.v.m_Character.animation,
					(int)item.v.m_Character.unit.Card.motionType,
					item.v.m_Character.EquipWeapon.type,
					ref item.v.m_Character.currentAnimationName);
				}
			}
		}
	}
	/// <summary>
	/// Waits one frame at a time while a non-default clip is still playing, so a special clip only
	/// starts from the idle or from a finished clip. It then cross-fades to the chosen placement
	/// id.
	/// </summary>
	private IEnumerator ChangeCharaAnimation_Imp(CharacterInfo chara, int index)
	{
		// 現在再生しているキャラアニメが遷移可能になるまで待つ
		while (   Motion.IsPlaying(chara.m_Character.animation, chara.m_Character.currentAnimationName) 
		       && (GetDefaultClipName(chara).CompareTo(chara.m_Character.currentAnimationName) != 0))
		{
			yield return new WaitForEndOfFrame();
		}
		chara.m_PlacementIndex = index;
		Motion.CrossFadeIdleForCoffeeBar(chara.m_PlacementIndex,
		                         chara.m_Character.animation,
		                         (int)chara.m_Character.unit.Card.motionType,
		                         chara.m_Character.EquipWeapon.type,
		                         ref chara.m_Character.currentAnimationName);
	}
	/// <summary>
	/// Resolves the default clip name from 1000 plus the placement's first table entry; for seat 0
	/// with the default table that is 1005.
	/// </summary>
	private string GetDefaultClipName(CharacterInfo chara)
	{
		return Motion.GetAnimationNameByType(1000 + chara.CharaAnimTable[chara.m_Index][0], 0, 0, chara.m_Character.jobStyleScene);
	}
	/// <summary>
	/// Picks an alternative from table positions 1 to Length-1, because Random.Range with ints
	/// excludes the upper bound, so the default at position 0 is never picked. The 1..100 roll
	/// returns a clip only above 60, a 40 in 100 chance; for index 4 the pick is always clip 2.
	/// </summary>
	private int RandomAnimClipId(CharacterInfo chara)
	{
		int index = UnityEngine.Random.Range(1, chara.CharaAnimTable[chara.m_Index].Length);
		int ratio = UnityEngine.Random.Range(1, 101);

		if (ratio > 60)
		{
			return chara.CharaAnimTable[chara.m_Index][index];
		}
		return 0;
	}
	#endregion // MonoBehavior


	#region Function

	/// <summary>
	/// 開く.
	/// </summary>
	/// <param name="onComplete">Close event.</param>
	public override void Open(System.Action<bool> onComplete)
	{
		// Destroys models, the room and loaded assets, and drops gesture handlers, from any
		// earlier opening before loading again.
		CleanUI();
		// Cleared so that AddBlurEffect will add a fresh blur.
		m_HasEffect = false;
		// The room and the deck's card images are loaded first; then the café data is fetched and
		// handed on (SetupCafe). Setup then runs with the café deck's units at
		// m_OpenLoveCoffeeBarIndex, and only if that succeeds, cleared of what the first set up,
		// again with the current deck minus the familiar and tarot cards. The caller's onComplete
		// receives the second Setup's result, or false from the first, or false when the café data
		// could not be had.
		LoadAssets((loaded) => {
		RequestCoffeeBarData((param, ret)=>{
			if(!ret){
				onComplete(false);
				return;
			}
			// Must run before Setup, since Setup chooses View or Edit mode from the m_SelectUnits
			// this fills.
			SetupCafe(param);
			// Both Setup calls see the same m_SelectUnits, which the cleanup in between does not
			// clear, so when the café has seated units the final screen is View mode.
			// m_OpenLoveCoffeeBarIndex must be within the range of decks.
			Setup(param.cafeInfo.decks[GAME_GLOBAL.I.m_OpenLoveCoffeeBarIndex].units, (success)=>
            {
				if(!success){
					onComplete(false);
					return;
				}
				// Removes the models and placements the first Setup created, while keeping the
				// room and loaded assets for the second.
				CleanUINotCleanAssets();
                Setup(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.FindAll(o => o.Card.cId != CardModel.Param.CHARACTER_ID_FAMILIAR 
                && o.Card.cId != CardModel.Param.CHARACTER_ID_TAROT  ),  onComplete);
			});
		});
		});

	}

	/// <summary>
	/// What the café answers is handed on: the seats each VIP level opens, each unit's love, and,
	/// while the café is in use, the units seated and when their coffee is done.
	/// </summary>
	protected void SetupCafe(CoffeeBarInfoModel.Param param)
	{
		// Kept by reference; later harvest results write new love values into these same entries.
		m_LoveInfoList = param.loveInfos;
		foreach (var item in m_LoveSlotLists.Select((v, i) => new { v, i }))
		{
			// A seat opens at the lowest VIP level whose seat count reaches it.
			var seat = param.openSeatInfo.Where(o => o.seatNum > item.i).OrderBy(o => o.vipLevel).FirstOrDefault();
			// Example: with seat infos {VIP 0: 2 seats, VIP 3: 4 seats}, slots 0 and 1 open at
			// level 0 and slots 2 and 3 at level 3. A slot that no entry reaches gets
			// int.MaxValue.
			item.v.SetupVip(seat == null ? int.MaxValue : seat.vipLevel);
		}
		// Reset first so that slots beyond the server's list stay empty.
		Array.Clear(m_SelectUnits, 0, m_SelectUnits.Length);
		// At most four ucIds are taken, and an id not found in the current deck leaves a null
		// slot.
		foreach (var ucId in param.cafeStatus.ucIds.Take(m_SelectUnits.Length).Select((v, i) => new { v, i }))
		{
			m_SelectUnits[ucId.i] = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(o => o.ucId == ucId.v);
		}
		// An empty harvest time leaves ExpireTime unchanged, so it keeps whatever was last set.
		if (!string.IsNullOrEmpty(param.cafeStatus.cafeNextHavestTime))
		{
			ExpireTime = TownManager.GetDateTimeFromString(param.cafeStatus.cafeNextHavestTime);
		}
	}

	/// <summary>
	/// エフェクト開始.
	/// </summary>
	/// <returns>The effect.</returns>
	protected void OpenEffect(System.Action onComplete)
	{
		StartCoroutine(OpenEffect_Imp(onComplete));
	}
	/// <summary>
	/// エフェクト開始
	/// </summary>
	/// <returns>The effect.</returns>
	protected IEnumerator OpenEffect_Imp(System.Action onComplete)
	{
		yield return StartCoroutine(AddBlurEffect());

		if (null != onComplete)
		{
			onComplete();
		}
	}
	/// <summary>
	/// エフェクト終了.
	/// </summary>
	/// <returns>The effect.</returns>
	protected void CloseEffect(System.Action onComplete)
	{
		// With no blur in place the callback runs immediately and synchronously, so Close and the
		// post-start Setup do not wait a frame.
		if (!m_HasEffect)
		{
			if (null != onComplete)
			{
				onComplete();
			}
			return;
		}

		StartCoroutine(CloseEffect_Imp(onComplete));
	}
	/// <summary>
	/// エフェクト終了
	/// </summary>
	/// <returns>The effect.</returns>
	protected IEnumerator CloseEffect_Imp(System.Action onComplete)
	{
		yield return StartCoroutine(RemoveBlurEffect());

		if (null != onComplete)
		{
			onComplete();
		}
	}

	/// <summary>
	/// 選択できるユニットを設定する.
	/// </summary>
	public void Setup(List<UnitModel.Param> units, System.Action<bool> onComplete)
	{
		// Resets paging, creates the room once from the loaded assets, hides the stock grid and
		// rebuilds the placements. It then enters View mode when any seat is filled, or Edit mode
		// otherwise, and passes onComplete on to that mode.
		m_StockUnits = units;
		m_Page = 0;
		m_PrevPage = 0;
		// The room is created once and reused by later Setup calls until CleanUI destroys it;
		// m_Assets must already hold Room_Path.
		if (null == m_CoffeeBar)
		{
			m_CoffeeBar = Instantiate(m_Assets.results[Room_Path].asset) as GameObject;
			m_CoffeeBar.transform.parent = Singleton<OutGameManager>.I.transform;
			m_CoffeeBar.transform.localScale = Vector3.one;
			m_CoffeeBar.transform.localPosition = Vector3.zero;
			var cameraClops = new System.Collections.Generic.List<Camera>(m_CoffeeBar.GetComponentsInChildren<Camera>());
			// Takes the first camera found among the room's children, so the prefab needs at least
			// one.
			m_BgCamera = cameraClops.First(c => true);
			m_BgCamera.depth = Camera_Depth;
		}

		// Re-enables Cancel, which a harvest disables.
		m_ButtonCancel.collider.enabled = m_ButtonCancel.isEnabled = true;

		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		// Appends new entries, so the previous ones must first have been cleared by a cleanup
		// call.
		SetupCharaInfo();

		var selectedCount = System.Array.FindAll(m_SelectUnits, o => o != null).Length;
		if (selectedCount > 0)
		{
			foreach (var item in m_CharacterInfos.Select((v, i) => new { v, i }))
			{
				// Seat placements take the unit at the same array index. Indexes 4 and 5 lie
				// outside the four-entry array and keep the units SetupCharaInfo gave them.
				if (item.v.m_Index < m_SelectUnits.Length && m_SelectUnits[item.v.m_Index] != null)
				{
					item.v.m_Unit = m_SelectUnits[item.v.m_Index];
					item.v.m_UeId = m_SelectUnits[item.v.m_Index].ueId;
				}
			}
			UpdateSelectItems();
			// Passes only the filled seats, in slot order, as the model list.
			List<UnitModel.Param> unitList = new List<UnitModel.Param>(System.Array.FindAll(m_SelectUnits, o => o != null));
			SwitchViewModel(unitList, onComplete);
		}
		else
		{
			SwitchEditModel(onComplete);
		}
	}

	/// <summary>
	/// Setup the imp.
	/// </summary>
	/// <returns>The imp.</returns>
	protected IEnumerator Setup_Imp()
	{
		// Slides the stock grid up from y -1280 to -88 and drops each slot from y 1280 to 0,
		// staggered 0.1 s per slot. With four slots the last starts at 0.3 s and ends at 0.8 s,
		// though the coroutine itself waits only 0.5 s.
		m_StockUnitParent.transform.localPosition = new Vector3(0, -1280f);
		iTween.MoveTo(m_StockUnitParent, iTween.Hash ("y", -88f, "islocal", true, "time", 0.5f, "easetype", iTween.EaseType.easeInOutQuart));


		for (int i = 0; i < m_SlotItems.Count; i++)
		{
			m_SlotItems[i].transform.localPosition = new Vector3(0, 1280f);
			iTween.MoveTo(m_SlotItems[i], iTween.Hash ("y", 0f, "islocal", true, "time", 0.5f, "delay", i * 0.1f, "easetype", iTween.EaseType.easeInOutQuart));
		}
		yield return new WaitForSeconds(0.5f);

	}

	/// <summary>
	/// キャラ情報生成.
	/// </summary>
	protected void SetupCharaInfo()
	{
		// Creates one empty parent per slot under body_position/sitN, plus two more at indexes 4
		// and 5 under stand1 and stand2. These two come last, so LoadAsyncCharacter can treat the
		// last two entries as the extra figures.
		Transform bodyRoot = m_CoffeeBar.transform.FindChild("coffeebar").FindChild("body_position");
		foreach (var item in m_SlotItems.Select((v, i) => new { v, i }))
		{
			CharacterInfo info = new CharacterInfo();
			GameObject obj = new GameObject();
			obj.transform.parent = bodyRoot.FindChild(CharacterInfo.CharaPosParentsNameTable[item.i]);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.name = "CharacterParent" + item.i;
			info.m_CharacterParent = obj;
			info.m_Index = item.i;
			info.m_PlacementIndex = info.CharaAnimTable[item.i][0];
			m_CharacterInfos.Add(info);
		}


		List<UnitModel.Param> unitList = new List<UnitModel.Param>();
		// Find returns null when the deck lacks a unit with the given card id; such a placement
		// keeps a null m_Unit and stays empty.
		unitList.Add(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(o => o.Card.cId == CardModel.Param.CHARACTER_ID_FAMILIAR));
		unitList.Add(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(o => o.Card.cId == CardModel.Param.CHARACTER_ID_TAROT));

		for (int i = Major_Index_1; i <= Major_Index_2; i++)
		{
			CharacterInfo info = new CharacterInfo();
			GameObject obj = new GameObject();
			obj.transform.parent = bodyRoot.FindChild(CharacterInfo.CharaPosParentsNameTable[i]);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.name = "CharacterParent" + i;
			info.m_CharacterParent = obj;
			info.m_Index = i;
			info.m_PlacementIndex = info.CharaAnimTable[i][0];
			// Maps index 4 to the list's first entry and index 5 to its second.
			int unitIndex = i - Major_Index_1;
			if (unitList[unitIndex] != null)
			{
				info.m_UeId = unitList[unitIndex].ueId;
				info.m_Unit = unitList[unitIndex];
				// Only these two entries get a model path here; seat entries receive theirs in
				// LoadAsyncCharacter.
				info.m_ModelPath = unitList[unitIndex].Card.GetModelPath(CardModel.Param.JobStyleScene.None);
			}
			m_CharacterInfos.Add(info);
		}
	}

	/// <summary>
	/// 編成モードに入る.
	/// </summary>
	protected void SwitchEditModel(System.Action<bool> onComplete)
	{
		// Shows the stock controls, subscribes to gestures, enables slot touches and fills the
		// grid and slots. onComplete(true) is called before the slide-in and blur start, so
		// callers do not wait for them.
		m_LeftTimeBar.SetActive(false);
		m_StockInfoRoot.SetActive(true);
		m_ButtonArrowL.gameObject.SetActive(true);
		m_ButtonArrowR.gameObject.SetActive(true);
		m_ButtonSort.gameObject.SetActive(true);

		m_ButtonOK.gameObject.SetActive(true);

		m_ButtonOKSprite.spriteName = "btn_common2_disable";
		m_ButtonOKFont.spriteName = "coffee_button_word2";
		// UpdateStockItems below then sets the button's enabled state and sprite from
		// IsValidSelectUnits.
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
		m_ShowModel = ShowModel.Edit;
		// Handlers are added with +=, so calling this twice without CloseGesture in between
		// registers them twice. The cleanup methods call CloseGesture before the next Setup.
		OpenGesture();
		foreach (var item in m_LoveSlotLists)
		{
			item.SetTouchEnable(true);
		}


		UpdateStockItems(true, 0.5f);
		UpdateSelectItems();

		onComplete(true);
		StartCoroutine(Setup_Imp());
		OpenEffect(()=>{
		});
	}

	/// <summary>
	/// 閲覧モードに入る.
	/// </summary>
	protected void SwitchViewModel(List<UnitModel.Param> units, System.Action<bool> onComplete)
	{
		// Hides the stock controls, stops gestures, locks slot touches and loads the seated
		// models; onComplete fires only after LoadAsyncCharacter_Impl has placed them.
		m_LeftTimeBar.SetActive(true);
		m_StockInfoRoot.SetActive(false);
		m_ButtonArrowL.gameObject.SetActive(false);
		m_ButtonArrowR.gameObject.SetActive(false);
		m_ButtonSort.gameObject.SetActive(false);
		m_ButtonOK.gameObject.SetActive(true);
		// Sets the OK button from m_IsTimeOver before the mode switch, so a harvest can be
		// requested at once when the time is already over.
		TimeOver();
		m_ShowModel = ShowModel.View;
		CloseGesture();
		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		foreach (var item in m_LoveSlotLists)
		{
			item.SetTouchEnable(false);
		}
		LoadAsyncCharacter(units, onComplete);
	}
	/// <summary>
	/// ユーザー操作グローバルイベント開始.
	/// </summary>
	protected void OpenGesture()
	{
		// Hooks the drag, touch-down and touch-up handlers to the global Gesture events; they stay
		// hooked until CloseGesture.
		Gesture.onDraggingE += OnDragging;
		Gesture.onTouchDownE += OnTouchDown;
		Gesture.onTouchUpE += OnTouchUp;
	}

	/// <summary>
	/// ユーザー操作グローバルイベント終了.
	/// </summary>
	protected void CloseGesture()
	{
		Gesture.onDraggingE -= OnDragging;
		Gesture.onTouchDownE -= OnTouchDown;
		Gesture.onTouchUpE -= OnTouchUp;
	}

	/// <summary>
	/// 時間切れた時の挙動.
	/// </summary>
	protected void TimeOver()
	{
		// Only mirrors m_IsTimeOver: true gives the yes sprite and an enabled OK button, false a
		// disabled one.
		m_ButtonOKSprite.spriteName   = m_IsTimeOver ? "btn_common_yes" : "btn_common2_disable";
		m_ButtonOKFont.spriteName     = "coffee_button_word";
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = m_IsTimeOver;
	}


	/// <summary>
	/// ポップアップを立ち上げ、シーンをトウンに戻す.
	/// </summary>
	/// <param name="love">仲良し度.</param>
	protected void PopCoffeeBarResult(int love, System.Action onComplete)
	{
		StartCoroutine(PopCoffeeBarResult_Imp(love, onComplete));
	}

	/// <summary>
	/// 仲良し度を見せつつポップアップを立ち上げ、シーンをトウンに戻す.
	/// </summary>
	/// <param name="love">仲良し度.</param>
	protected IEnumerator PopCoffeeBarResult_Imp(int love, System.Action onComplete)
	{
		// Starts the love animation on every slot that has a card, counting them, and waits frame
		// by frame until every completion callback has counted down. With no filled slots the
		// dialog opens at once.
		int count = 0;

		foreach (var listItem in m_LoveSlotLists)
		{
			if (!listItem.IsSetCard()) {
				continue;
			}
			count++;
			listItem.PlayAnim(()=>{
				count--;
			});
		}
		while (0 < count)
		{
			yield return new WaitForEndOfFrame();
		}

		// The message is formatted with the total added love from the harvest response, and
		// closing the dialog starts the level-up dialogs at slot 0.
		m_Dialog.Open(Dialog.Type.OK,	// ダイアログタイプ.
		              Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAFE_CONG),				// タイトル.
		              string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.CAFE_TITLE), love),						// メッセージ.
		              (Dialog.Result ret)=>{
			PopLoveMaxDialog(0, onComplete);

		});
	}

	/// <summary>
	/// 仲良し度カンストダイアログ表示.
	/// </summary>
	/// <param name="index">ユニットスロットイット.</param>
	/// <param name="onComplete">Close event.</param>
	protected void PopLoveMaxDialog(int index, System.Action onComplete)
	{
		// Walks the slots recursively from index. A slot whose love level rose shows a dialog
		// whose OK moves on, other slots are skipped at once, and onComplete runs after the last
		// slot. With level-ups in slots 0 and 2, two dialogs appear and then onComplete runs.
		if (index >= m_LoveSlotLists.Count)
		{
			onComplete();
			return;
		}

		UI_CoffeeBarUnitLoveItem item = m_LoveSlotLists[index];
		if (null == item || !item.IsSetCard() || item.m_UserCard.after.loveLevel <= item.m_UserCard.before.loveLevel)
        {
			PopLoveMaxDialog(index + 1, onComplete);
			return;
		}

		// The text is wrapped in label colour markup, opened with a hex colour tag and closed by
		// [-].
		string desc = "[5e3a26]";
		desc += string.Format(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_FRIENDLY_NAME), item.m_Card.name);
		desc += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_MORE_FRIENDLY);
		// The closing hint depends on whether the tutorial has unlocked the town.
		if(Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableTown()){
			desc += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_SUGGEST_TOWN);
		}else{
			desc += Singleton<MessageManager>.I.GetMessage(Message.Common_msg.RESULT_SUGGEST_TOWN_INTUTORIAL);
		}
		desc += "[-]";
		Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup_love);
		// Re-initialised before each open, because the same dialog instance is reused for every
		// step.
		m_Dialog.Init();
		m_Dialog.Open(Dialog.Type.OK,	// ダイアログタイプ.
		              string.Empty,
		              desc,				// メッセージ.
		              (Dialog.Result ret2) =>
		              {
			PopLoveMaxDialog(index + 1, onComplete);
		});
	}

	/// <summary>
	/// 左右ボタンを押す.
	/// </summary>
	/// <param name="page">set Page.</param>
	protected void Flip(int page)
	{
		// Ignores pages below 0 or past the last, where the last page is (filtered count - 1) /
		// 20; with 45 units that is 2. A valid flip plays a sound, hides all items and rebuilds
		// the grid with the slide-in.
		if(0 > page){
			return;
		}
		if((CountDisplayUnits() - 1) / UnitNumParPage < page){
			return;
		}
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0);

		// m_PrevPage holds the old page only during the rebuild, to set the slide direction, and
		// equals m_Page afterwards.
		m_PrevPage = m_Page;
		m_Page = page;

		foreach (var item in m_StockUnitListItems)
		{
			item.gameObject.SetActive(false);
		}
		UpdateStockItems(true);
		UpdateSelectItems();
		m_PrevPage = m_Page;
	}

	/// <summary>
	/// UIをクリーンアップ.
	/// </summary>
	public void CleanUI()
	{
		// Full teardown: empties the slots, destroys models and their parents, resets the shared
		// flip thresholds, destroys the room, unloads the assets owned by this object and drops
		// gesture handlers. m_SelectUnits is left unchanged.
		foreach (var item in m_LoveSlotLists)
		{
			item.SetupNobody();
		}
		foreach (var item in m_CharacterInfos)
		{

			if (null != item.m_Character)
			{
				Destroy(item.m_Character.gameObject);
			}
			if (null != item.m_CharacterParent)
			{
				Destroy(item.m_CharacterParent);
			}
		}
		m_CharacterInfos.Clear();
		CharacterInfo.ResetFlipTime();

		if(null != m_CoffeeBar)
		{
			Destroy(m_CoffeeBar);
		}

		if (null != m_Assets)
		{
			// Unload is keyed on this object, matching the owner passed to LoadAsyncRequest.
			Singleton<ResourceManager>.I.Unload(this);
			m_Assets = null;
		}

		CloseGesture();

	}
	/// <summary>
	/// UIをクリーンアップ.
	/// </summary>
	public void CleanUINotCleanAssets()
	{
		// Same as CleanUI, but keeps the room, its camera and m_Assets, so Setup can run again
		// without reloading.
		foreach (var item in m_LoveSlotLists)
		{
			item.SetupNobody();
		}
		foreach (var item in m_CharacterInfos)
		{

			if (null != item.m_Character)
			{
				Destroy(item.m_Character.gameObject);
			}
			if (null != item.m_CharacterParent)
			{
				Destroy(item.m_CharacterParent);
			}
		}
		m_CharacterInfos.Clear();
		CharacterInfo.ResetFlipTime();
		CloseGesture();

	}

	/// <summary>
	/// The Decide button and the retry paths of both requests come through here, so a retry
	/// re-reads the mode instead of repeating a fixed call.
	/// </summary>
	private void RequestCoffeeBar()
	{
		if (ShowModel.Edit == m_ShowModel)
		{
			RequestAddLove();
		}
		else
		{
			RequestReceiveLove();
		}
	}
	/// <summary>
	/// 選ばれたキャラをコーヒー屋に送って仲良し度を増加させる
	/// </summary>
	protected void RequestAddLove()
	{
		// While true, the countdown and animation switching pause until the response arrives.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		CoffeeBarStartModel.RequestStartCoffee param = new CoffeeBarStartModel.RequestStartCoffee();
		// The request carries the target ubId and the ucIds of the filled seats, in slot order.
		param.ubId = GAME_GLOBAL.I.m_TargetUBid;
		List<string> list = new List<string>();
		foreach (var item in m_SelectUnits)
		{
			if (null != item)
			{
				list.Add(item.ucId);
			}
		}
		param.ucIds = list;

		Singleton<NetworkManager>.I.Request<CoffeeBarStartModel.RequestStartCoffee, CoffeeBarStartModel>(
			CoffeeBarStartModel.RequestStartCoffee.path,
			param,
			(response) =>
			{
                Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
                if (response.Error != App.Network.Error.None)
                {
                    // Yes retries through RequestCoffeeBar; No leaves for the fatal scene.
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, response.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestCoffeeBar();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }
				// The units sit down: the café, its edit blur gone, shows them drinking until their
				// coffee is done.
				ExpireTime = TownManager.GetDateTimeFromString(response.result.cafeNextHavestTime);
				// Drops the Edit-mode placements before Setup rebuilds them.
				CleanUINotCleanAssets();
				// m_SelectUnits still holds the seated units, so this Setup enters View mode once
				// the blur has faded out.
				CloseEffect(() => Setup(m_StockUnits, (b) => {}));
			});
	}

	/// <summary>
	/// コーヒー屋からキャラクターを回収し、仲良し度加算の内容を表示する
	/// </summary>
	protected void RequestReceiveLove()
	{
		// Collects the seated units. On success it locks both buttons, writes the updated cards
		// and love values into the player's stock, every deck and m_LoveInfoList, and redraws each
		// slot with before and after values. It then shows the result dialogs and returns to Edit
		// mode with an empty selection.
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		CoffeeBarHavestModel.RequestHavestCoffee param = new CoffeeBarHavestModel.RequestHavestCoffee();
		param.ubId = GAME_GLOBAL.I.m_TargetUBid;
		Singleton<NetworkManager>.I.Request<CoffeeBarHavestModel.RequestHavestCoffee, CoffeeBarHavestModel>(
			CoffeeBarHavestModel.RequestHavestCoffee.path,
			param,
			(response) =>
			{
                if (response.Error != App.Network.Error.None)
                {
                    Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, response.Error, (Dialog.Result sel) =>
                    {
                        if (sel == Dialog.Result.Yes)
                        {
                            RequestCoffeeBar();
                        }
                        else
                        {
                            SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
                        }
                    });
                    return;
                }
					
				m_ButtonCancel.collider.enabled = m_ButtonCancel.isEnabled = false;
				m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = false;
				m_ButtonOKSprite.spriteName = "btn_common2_disable";
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				//更新情報をプレイヤーストックデータに反映
				foreach (var item in m_LoveSlotLists)
				{
					if (!item.IsSetCard()) {
						continue;
					}
					// Matches the slot's card to the response by ucId; a slot with no entry keeps
					// its old display.
					QuestCompleteModel.UserCard lovedata = response.result.loveInfos.Find(o=>o.after.ucId == item.m_Card.ucId);
					if (null == lovedata)
					{
						continue;
					}
					item.m_UserCard = lovedata;
					// The stock card is replaced only when both the stock and the response hold
					// that ucId, and the new object is added at the end of stockCards.
					if (null != Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.ucId == item.m_Card.ucId) 
					    && null != response.result.cardInfoUpdate.Find(o => o.ucId == item.m_Card.ucId))
					{
						Singleton<GlobalDataManager>.I.m_Player.stockCards.Remove(Singleton<GlobalDataManager>.I.m_Player.stockCards.Find(o => o.ucId == item.m_Card.ucId));
						Singleton<GlobalDataManager>.I.m_Player.stockCards.Add(response.result.cardInfoUpdate.Find(o => o.ucId == item.m_Card.ucId));
					}
					//デッキビュー情報の上書き
					foreach (var deck in Singleton<GlobalDataManager>.I.m_Player.decks){
						if (null == deck.units.Find(o => o.ucId == item.m_Card.ucId)){
							continue;
						}
						if (null == response.result.cardInfoUpdate.Find(o => o.ucId == item.m_Card.ucId)){
							continue;
						}
						// Every deck that contains the unit gets the same updated card object.
						deck.units.Find(o => o.ucId == item.m_Card.ucId).Card = response.result.cardInfoUpdate.Find(o => o.ucId == item.m_Card.ucId);
					}

					//古い仲良し度データの上書き
					if (null != m_LoveInfoList.Find(o => o.ucId == item.m_Card.ucId))
					{
						m_LoveInfoList.Find(o => o.ucId == item.m_Card.ucId).love = lovedata.after.love;
						m_LoveInfoList.Find(o => o.ucId == item.m_Card.ucId).loveLevel = lovedata.after.loveLevel;
						m_LoveInfoList.Find(o => o.ucId == item.m_Card.ucId).loveNext = lovedata.after.loveNext;
						m_LoveInfoList.Find(o => o.ucId == item.m_Card.ucId).lovePrev = lovedata.after.lovePrev;
					}

					//デッキの持たせているユニットの外観を更新する

					UnitModel.Param unit = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(o=>o.ucId == item.m_Card.ucId);
					// This time before and after differ, which is what lets PlayAnim and
					// PopLoveMaxDialog show the change.
					item.SetupCard(unit,
					               lovedata,
					               m_Assets.results[unit.Card.GetImagePath(Singleton<CharacterManager>.I.IsXiaoXinPlayer(unit.Card.cId )? CardModel.Param.ImageKind.EvolvedFull : CardModel.Param.ImageKind.Full)].asset as Texture2D,
					               SelectItemShowType);
				}
				PopCoffeeBarResult(
					response.result.addLove,
					() =>
				{
					m_LeftTimeBar.SetActive(false);
					CleanUINotCleanAssets();
					// Clearing the seats makes the next Setup pick Edit mode.
					Array.Clear(m_SelectUnits, 0, m_SelectUnits.Length);
					// Units whose card ids are CHARACTER_ID_TAROT or CHARACTER_ID_FAMILIAR are
					// left out of the selectable stock; they appear only at indexes 4 and 5.
					List<UnitModel.Param> units = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.FindAll(o=>o.Card.cId != CardModel.Param.CHARACTER_ID_TAROT && o.Card.cId != CardModel.Param.CHARACTER_ID_FAMILIAR);
					Setup(units,(b)=>{} );
				});
			});
	}



	/// <summary>
	/// キャラクターデータを引っ張る（選んだキャラ総数を推し量る関係で一旦分離）
	/// </summary>
	/// <param name="onComplete">Close event.</param>
	private void RequestCoffeeBarData(System.Action<CoffeeBarInfoModel.Param, bool> onComplete)
	{
		// Fetches the café state for the target ubId. On an error, Yes repeats the whole request
		// recursively with the same callback, and No reports failure with whatever result the
		// response holds.
		CoffeeBarInfoModel.RequestCoffee param = new CoffeeBarInfoModel.RequestCoffee();
		param.ubId = GAME_GLOBAL.I.m_TargetUBid;
		Singleton<NetworkManager>.I.Request<CoffeeBarInfoModel.RequestCoffee, CoffeeBarInfoModel>(
			CoffeeBarInfoModel.RequestCoffee.path,
			param,
			(ret) =>
			{
				if (ret.Error != App.Network.Error.None)
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, ret.Error,
					                                           (Dialog.Result sel) =>
					                                           {
						if (sel == Dialog.Result.Yes)
						{
							RequestCoffeeBarData(onComplete);
						}
						else
						{
							onComplete(ret.result, false);
						}
					});
					return;
				}
				onComplete(ret.result, true);

			});
	}


	/// <summary>
	/// アセット読み込み.
	/// </summary>
	/// <returns>The gui use assets.</returns>
	private void LoadAssets(System.Action<bool> onComplete)
	{
		// Requests the room prefab plus one card image per unit in the current deck, choosing
		// EvolvedFull for units IsXiaoXinPlayer reports and Full for the rest. Slot drawing later
		// looks the images up by these same paths.
		List<string> paths = new List<string>();
		paths.Add(Room_Path);
		foreach (UnitModel.Param unit in Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units)
		{
			paths.Add(unit.Card.GetImagePath(Singleton<CharacterManager>.I.IsXiaoXinPlayer(unit.Card.cId) ? CardModel.Param.ImageKind.EvolvedFull : CardModel.Param.ImageKind.Full ));
		}

		Singleton<ResourceManager>.I.LoadAsyncRequest(paths, this, (retAssets) =>
		{
			// Stored before the callback so that Setup can instantiate the room from it.
			m_Assets = retAssets;
			if (null != onComplete)
			{
				onComplete(true);
			}
			else
			{
				onComplete(false);
			}
		});
	}

	/// <summary>
	/// エフェクト開始.
	/// </summary>
	/// <returns>エフェクト経過.</returns>
	protected IEnumerator AddBlurEffect()
	{
		// Adds a cone-tap blur to the room camera, tweens its spread from 0 to 1 over 0.5 s and
		// then sets m_HasEffect. Nothing happens when a blur already exists or the flag is already
		// set.
		if (!m_HasEffect && null == m_BgCamera.gameObject.GetComponent("BlurEffect"))
		{
			BlurEffect blur = m_BgCamera.gameObject.AddComponent("BlurEffect") as BlurEffect;
			blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
			blur.blurSpread = 0;
			blur.iterations = 2;
			iTween.ValueTo(blur.gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.5f, "onupdate", (Action<float>)((v) => {
				blur.blurSpread = v;
			})));
			yield return new WaitForSeconds (0.5f);
			// Set only after the fade, so a CloseEffect during the fade-in finds no effect and
			// skips the fade-out.
			m_HasEffect = true;
		}
	}


	/// <summary>
	/// エフェクト終了.
	/// </summary>
	/// <returns>エフェクト経過.</returns>
	protected IEnumerator RemoveBlurEffect()
	{
		// Reverses the fade from 1 to 0 over 0.5 s, then destroys the component and clears the
		// flag. Without a BlurEffect component the flag stays set.
		if (m_HasEffect)
		{
			BlurEffect blur = m_BgCamera.gameObject.GetComponent("BlurEffect") as BlurEffect;
			if (null != blur)
			{
				blur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
				blur.blurSpread = 1;
				blur.iterations = 2;
				iTween.ValueTo(blur.gameObject, iTween.Hash("from", 1, "to", 0, "time", 0.5f, "onupdate", (Action<float>)((v) => {
					blur.blurSpread = v;
				})));
				yield return new WaitForSeconds (0.5f);
				Destroy(blur);
				m_HasEffect = false;
			}
		}
	}

	/// <summary>
	/// レイヤー設定.
	/// </summary>
	private void SetLayer()
	{
		// Moves the instantiated prefabs and all their children to the UI_Layer layer.
		Util.SetLayerInChildren(m_UnitMenu.gameObject.transform, UI_Layer);
		foreach (var stock in m_StockUnitListItems)
		{
			Util.SetLayerInChildren(stock.gameObject.transform, UI_Layer);
		}
		Util.SetLayerInChildren(m_UnitSortList.gameObject.transform, UI_Layer);

	}

	/// <summary>
	/// ユニットソート画面を強制的に閉じる.
	/// </summary>
	protected void CloseSortListForce()
	{
		if (null != m_UnitSortList)
		{
			m_UnitSortList.Close();
		}
	}


	/// <summary>
	/// 閉じる.
	/// </summary>
	public override void Close()
	{

		// Waits for the blur to fade, then hides the menu, closes the sort list, tears everything
		// down and reports the seat array to m_OnClose.
		CloseEffect(()=>{
			if (null != m_UnitMenu)
			{
				m_UnitMenu.gameObject.SetActive(false);
			}
			CloseSortListForce();
			CleanUI();
			// Destroy on the dialog component removes that component from its object.
			Destroy(m_Dialog);
			if(null != m_OnClose){
				m_OnClose(m_SelectUnits);
			}
		});
	}

	/// <summary>
	/// ユニットスロットのユニットを数えるためにユニットresを絞り込む.
	/// </summary>
	protected int CountDisplayUnits()
	{
		// Counts the stock units that pass the filter, so paging and the no-units label follow the
		// filter, unlike the unit-number label.
		return m_StockUnits.Where(u => FilterUnit(u)).Count();
	}

	/// <summary>
	/// デッキのユニットが正常か判定.
	/// </summary>
	protected bool IsValidSelectUnits()
	{
		// True when the seat array fits the slot list, at least one seat is filled and fewer than
		// four seated units are at max love.
		return (0 < m_SelectUnits.Length && m_SelectUnits.Length <= m_SlotItems.Count && !IsEmptySelectUnits()&& !IsSelectUnitsLoveMax());
	}

	/// <summary>
	/// 選択ユニットが空かどうか判定.
	/// </summary>
	protected bool IsEmptySelectUnits()
	{
		return (0 == m_SelectUnits.Where(u => !(u == null)).Count());
	}

	/// <summary>
	/// 選択ユニットがすべて仲良し度最大か判定.
	/// </summary>
	protected bool IsSelectUnitsLoveMax()
	{
		// Needs MaxLoveNum (4) seated units at max love to return true; two seated units that are
		// both at max still give false.
		return (MaxLoveNum <= m_SelectUnits.Where(u => (null != u && u.Card.isLoveMax())).Count());
	}


	/// <summary>
	/// ユニットアイテムを絞り込むフィルター.
	/// </summary>
	/// <param name="u">UnitModel.Param.</param>
	protected bool FilterUnit(UnitModel.Param u)
	{
		// Keeps a unit unless the filter list names its weapon type or its rarity shifted into the
		// filter range. Rarity r maps to r + 10, so rarity 3 checks filter value 13.
		return !(FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType) ||
		         FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1))); // Common::Weaponは11から
	}


	/// <summary>
	/// ストックユニットを更新.
	/// </summary>
	protected void UpdateStockItems(bool bChange, float delay = 0)
	{
		// Filters and sorts m_StockUnits by the saved settings, takes the current page's 20 and
		// binds them to the pooled items, disabling those that cannot be selected; bChange adds
		// the slide-in. It also refreshes the page and count labels, the OK button and the arrows.
		var sortFuncSelector = new Func<ConfigModel.Param.SortTypeCharacter, Func<UnitModel.Param, int>>(
			(ConfigModel.Param.SortTypeCharacter s) => {
				switch (s)
				{
				case ConfigModel.Param.SortTypeCharacter.Date: return new Func<UnitModel.Param, int>(u => (int)u.UcId);
				case ConfigModel.Param.SortTypeCharacter.Level: return new Func<UnitModel.Param, int>(u => u.Level);
				case ConfigModel.Param.SortTypeCharacter.HP: return new Func<UnitModel.Param, int>(u => u.SkilledHP);
				case ConfigModel.Param.SortTypeCharacter.SP: return new Func<UnitModel.Param, int>(u => u.SkilledSP);
				case ConfigModel.Param.SortTypeCharacter.ATK: return new Func<UnitModel.Param, int>(u => u.SkilledAtk);
				case ConfigModel.Param.SortTypeCharacter.DEF: return new Func<UnitModel.Param, int>(u => u.SkilledDef);
				case ConfigModel.Param.SortTypeCharacter.HIT: return new Func<UnitModel.Param, int>(u => u.SkilledHit);
				case ConfigModel.Param.SortTypeCharacter.Cost: return new Func<UnitModel.Param, int>(u => u.Card.cost);
				case ConfigModel.Param.SortTypeCharacter.Total: return new Func<UnitModel.Param, int>(u => u.SkilledTotalParam);
				case ConfigModel.Param.SortTypeCharacter.Rare: return new Func<UnitModel.Param, int>(u => u.Card.rar);
				case ConfigModel.Param.SortTypeCharacter.Exceed: return new Func<UnitModel.Param, int>(u => (int)u.Card.exceedCnt);
				case ConfigModel.Param.SortTypeCharacter.Love: return new Func<UnitModel.Param, int>(u => (int)u.Card.love);
				// Unknown sort types fall back to the Date key, UcId.
				default: return new Func<UnitModel.Param, int>(u => (int)u.UcId);
				}
			});
		var sortFunc = sortFuncSelector.Invoke(SortType);
		// LINQ OrderBy and OrderByDescending are stable, so units with equal keys keep their
		// m_StockUnits order.
		var query = SortOrder == ConfigModel.Param.SortOrder.Asc
			? m_StockUnits.Where(u => FilterUnit(u)).OrderBy(u => sortFunc(u))
				: m_StockUnits.Where(u => FilterUnit(u)).OrderByDescending(u => sortFunc(u));
		// Page 1 skips 20 and takes up to 20; a last page with fewer units leaves the remaining
		// items hidden.
		var displayUnits = query.Skip(m_Page * UnitNumParPage).Take(UnitNumParPage).ToList();

		foreach (var item in m_StockUnitListItems.Select((v, i) => new { v, i }))
		{
			// Any max-love badge from the previous binding is destroyed first, so a reused item
			// does not keep a stale one.
			if (null != item.v.m_LoveMaxLogo) {
				item.v.m_LoveMaxLogo.gameObject.SetActive(false);
				Destroy(item.v.m_LoveMaxLogo);
			}
			if (item.i < displayUnits.Count)
			{
				UnitModel.Param u = displayUnits[item.i];
				item.v.gameObject.SetActive(true);
				item.v.Open(u, StockItemShowType, true, m_SelectUnits);
				// The handlers are reassigned on every binding because the items are pooled.
				item.v.m_OnRelease = OnRelease;
				item.v.m_OnDragOut = OnDragOut;
				item.v.m_OnPress = OnPress;
				item.v.m_OnLongPress = OnLongPress;

				// Max-love and already-seated units are shown dimmed and untouchable; only the
				// max-love ones get the badge.
				if (Error.None != IsSelectableItem(item.v))
				{
					item.v.SetTouchEnable(false);
					item.v.SetColorEnable(false);
					if (item.v.m_Unit.Card.isLoveMax()) {
						AddMaxLogo(item.v);
					}
				}
				else
				{
					item.v.SetTouchEnable(true);
					item.v.SetColorEnable(true);
					if (null != item.v.m_LoveMaxLogo) {
						item.v.m_LoveMaxLogo.gameObject.SetActive(false);
						Destroy(item.v.m_LoveMaxLogo);
					}
				}

				if (bChange)
				{
					// Stops the previous slide by name, so a quick second flip does not leave two
					// tweens running on the same root.
					iTween.StopByName(item.v.m_Root, "UnitItem");
					// Example: column 2 with delay 0.5, going forward, starts after 0.01 + 0.5 +
					// 0.2 = 0.71 s. Going back it waits (5 - 2) * 0.1 instead, giving 0.81 s, so
					// the right-hand column arrives first.
					int v = (item.i % UnitNumParLine);
					if (m_PrevPage <= m_Page)
					{
						item.v.m_Root.transform.localPosition = new Vector3(960, 0, 0);
						iTween.MoveTo(item.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + (v * 0.1f)));
					}
					else
					{
						item.v.m_Root.transform.localPosition = new Vector3(-960, 0, 0);
						iTween.MoveTo(item.v.m_Root, iTween.Hash("name", "UnitItem", "x", 0f, "islocal", true, "time", 0.5f, "delay", 0.01f + delay + ((UnitNumParLine - v) * 0.1f)));
					}
				}
			}
			else
			{
				item.v.gameObject.SetActive(false);
			}
		}

		// Shows the current page over the total. 45 filtered units on page 0 give 1/3, and 0 units
		// give 1/1, because -1 / 20 truncates to 0.
		m_LabelPage.text = string.Format("{0}/{1}", m_Page + 1, ((CountDisplayUnits() - 1) / UnitNumParPage) + 1);
		// Counts all stock units, not only those that pass the filter.
		m_LabelUnitNum.text = string.Format("{0}", m_StockUnits.Count);
		m_ButtonOK.collider.enabled = m_ButtonOK.isEnabled = IsValidSelectUnits();
		m_ButtonOKSprite.spriteName = IsValidSelectUnits() ? "btn_common_yes" : "btn_common2_disable";
		// The left arrow shows only past page 0, and the right arrow only when more filtered units
		// follow; each gets a looping 10-unit nudge tween.
		if (0 < m_Page)
		{
			m_ButtonArrowL.gameObject.SetActive(true);
			Vector3[] path = new Vector3[2] { new Vector3(10, 0), Vector3.zero };
			iTween.MoveTo(m_ButtonArrowL.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowL.gameObject.SetActive(false);
		}
		if (CountDisplayUnits() > (m_Page + 1) * UnitNumParPage)
		{
			m_ButtonArrowR.gameObject.SetActive(true);
			Vector3[] path = new Vector3[2] { new Vector3(-10, 0), Vector3.zero };
			iTween.MoveTo(m_ButtonArrowR.gameObject, iTween.Hash("path", path, "islocal", true, "time", 2f, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		}
		else
		{
			m_ButtonArrowR.gameObject.SetActive(false);
		}
		if (null != m_LabelNoUnits)
		{
			m_LabelNoUnits.gameObject.SetActive(0 == CountDisplayUnits());
		}
	}
	/// <summary>
	/// 最大Love表示
	/// </summary>
	protected void AddMaxLogo(UI_UnitListItem item)
	{
		// Attaches a badge prefab to the item's root at (-20, 50) and records it in m_LoveMaxLogo
		// so the next binding can destroy it.
		GameObject obj = Instantiate(Resources.Load("Resources_CN/UI/Prefabs/Town/UI_UnitLoveLabel")) as GameObject;
		Util.SetLayerInChildren(obj.transform, "WCAT_UI");
		obj.transform.parent = item.m_Root.transform;
		obj.transform.localPosition = new Vector3(-20, 50, 0);
		obj.transform.localScale = Vector3.one;
		obj.transform.localRotation = Quaternion.identity;
		item.m_LoveMaxLogo = obj;
	}

	/// <summary>
	/// デッキのユニットを更新.
	/// </summary>
	protected void UpdateSelectItems()
	{
		// Redraws every slot from m_SelectUnits. An empty slot is reset and named Empty plus its
		// index, and a filled one shows its card with its current love and is named Full plus its
		// index; OnPress, OnRelease, OnDragOut and OnDropItem rely on those names.
		foreach (var item in m_SlotItems.Select((v, i) => new { v, i }))
		{
			item.v.gameObject.SetActive(true);
			if (null == m_SelectUnits[item.i])
			{
				UI_CoffeeBarUnitLoveItem nobody = m_LoveSlotLists[item.i];
				if (null != nobody)
				{

					nobody.gameObject.SetActive(true);
					nobody.SetupNobody();
					nobody.name = "Empty" + item.i;
				}
			}
			else
			{
				UnitModel.Param selectUnit = m_SelectUnits[item.i];
				UI_CoffeeBarUnitLoveItem pickedup = m_LoveSlotLists[item.i];
				if (null != pickedup)
				{
					// Every seated unit needs an entry in m_LoveInfoList, since lv is dereferenced
					// straight away.
					CoffeeBarInfoModel.Param.LoveInfo lv = m_LoveInfoList.Find(o => o.ucId == selectUnit.ucId);
					QuestCompleteModel.UserCard.Info userCardInfo = new QuestCompleteModel.UserCard.Info();
					userCardInfo.love = lv.love;
					userCardInfo.loveLevel = lv.loveLevel;
					userCardInfo.loveNext  = lv.loveNext;
					userCardInfo.lovePrev  = lv.lovePrev;
                    QuestCompleteModel.LoveInfo loveInfo = new QuestCompleteModel.LoveInfo();
                    loveInfo.loveLevel = lv.loveLevel;
                    loveInfo.loveNext = lv.loveNext;
                    loveInfo.lovePrev = lv.lovePrev;
					QuestCompleteModel.UserCard userCard = new QuestCompleteModel.UserCard();
					// Before and after are the same object, so the slot shows no change until a
					// harvest supplies differing values.
					userCard.before = userCardInfo;
					userCard.after = userCardInfo;
                    userCard.loveInfos = new List<QuestCompleteModel.LoveInfo>();
                    userCard.loveInfos.Add(loveInfo);

					pickedup.gameObject.SetActive(true);

					pickedup.SetupCard(selectUnit,
                    userCard,
                    m_Assets.results[
                        selectUnit.Card.GetImagePath(Singleton<CharacterManager>.I.IsXiaoXinPlayer(selectUnit.Card.cId) ? CardModel.Param.ImageKind.EvolvedFull : CardModel.Param.ImageKind.Full)
                    ].asset as Texture2D,
                                       SelectItemShowType);
                    
					pickedup.m_OnRelease = OnRelease;
					pickedup.m_OnDragOut = OnDragOut;
					pickedup.m_OnPress = OnPress;
					pickedup.name = "Full" + item.i;
				}
			}
		}
	}
    

	/// <summary>
	/// ユニットスロットが上限か判定.
	/// </summary>
	protected bool IsSlotsFull()
	{
		// Compares usable slots with filled seats. With two usable slots and two seats filled it
		// returns true, and OnDropItem rejects further drops.
		return m_LoveSlotLists.FindAll(o=>o.m_CanUse).Count() <= m_SelectUnits.Where(o => o != null).Count();
	}
	
	/// <summary>
	/// ユニット選択が可能か判定.
	/// </summary>
	protected Error IsSelectableItem(UI_UnitListItem item)
	{
		// Max love is checked before the seated check, so a seated unit at max love reports
		// LoveMax.
		if(item.m_Unit.Card.isLoveMax()){
			return Error.LoveMax;
		}

		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		return Error.None;
	}

	/// <summary>
	/// 選択済みユニットかどうか.
	/// </summary>
	protected bool IsSelectedUnitItem(UI_UnitListItem item)
	{
		// Matches on UeId; a null item counts as not seated.
		if (null == item)
		{
			return false;
		}

		int index = System.Array.FindIndex(m_SelectUnits, o => (o != null && o.UeId == item.m_Unit.UeId));
		return (0 <= index);
	}

	/// <summary>
	/// エラーダイアログ.
	/// </summary>
	protected bool ShowErrorDialog(Error error)
	{
		// Returns false only for None. Every other value opens a one-line warning, with LoveMax
		// and Unknown falling through to the default message.
		switch (error)
		{
		case Error.None:
			return false;

		case Error.IsItemCard:
		case Error.IsRune:
		case Error.IsImmportant:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER));
			break;

		case Error.AlreadySelected:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECTED_CHARACTER));
			break;

		case Error.SettingHandUnit:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ASSIGNED_CHARACTER));
			break;

		case Error.NumLimitOver:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_SELECT_LIMIT));
			break;

		case Error.TutorialLeaderChange:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_MALOPERATION));
			break;

		default:
			Singleton<UIManager>.I.CommonUI.OpenLineDialog(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.WARN_EDIT_DECK_ENABLE_CHARACTER));
			break;
		}

		return true;
	}


	/// <summary>
	/// キャラ選択の並び順 列挙型から文字列へ.
	/// </summary>
	public static string SortTypeToMessage(ConfigModel.Param.SortTypeCharacter type)
	{
		// Maps each sort type to its label message; an unlisted type yields the BLANK message.
		Message.Common_msg msg = Message.Common_msg.BLANK;

		switch (type)
		{
		case ConfigModel.Param.SortTypeCharacter.Date:
			msg = Message.Common_msg.CMN_GET_DATE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Level:
			msg = Message.Common_msg.CMN_LEVEL;
			break;
		case ConfigModel.Param.SortTypeCharacter.HP:
			msg = Message.Common_msg.CMN_HP;
			break;
		case ConfigModel.Param.SortTypeCharacter.SP:
			msg = Message.Common_msg.CMN_SP;
			break;
		case ConfigModel.Param.SortTypeCharacter.ATK:
			msg = Message.Common_msg.CMN_ATK;
			break;
		case ConfigModel.Param.SortTypeCharacter.DEF:
			msg = Message.Common_msg.CMN_DEF;
			break;
		case ConfigModel.Param.SortTypeCharacter.HIT:
			msg = Message.Common_msg.CMN_CRITICAL;
			break;
		case ConfigModel.Param.SortTypeCharacter.Cost:
			msg = Message.Common_msg.CMN_COST;
			break;
		case ConfigModel.Param.SortTypeCharacter.Total:
			msg = Message.Common_msg.CMN_TOTAL;
			break;
		case ConfigModel.Param.SortTypeCharacter.Rare:
			msg = Message.Common_msg.CMN_RARE;
			break;
		case ConfigModel.Param.SortTypeCharacter.Exceed:
			msg = Message.Common_msg.CMN_EXCEED;
			break;
		case ConfigModel.Param.SortTypeCharacter.Love:
			msg = Message.Common_msg.CMN_LOVE;
			break;
		}

		return Singleton<MessageManager>.I.GetMessage(msg);
	}


	/// <summary>
	/// 選択されたユニットの [1,2,3,4] を 再配置する (ソートの際に利用)
	/// </summary>
	protected void SortSelectUnit()
	{
		// Compacts seats toward the front, keeping their current order: [null, A, null, B] becomes
		// [A, B, null, null]. Because of this, a unit dropped on Empty3 while one seat is filled
		// ends up in slot 1.
		List<UnitModel.Param> temp = new List<UnitModel.Param>();

		for (int i = 0; i < m_SelectUnits.Length; i++)
		{
			if (null != m_SelectUnits[i])
			{
				temp.Add(m_SelectUnits[i]);
			}
			m_SelectUnits[i] = null;
		}

		foreach (var item in temp.Select((v, i) => new { v, i }))
		{
			m_SelectUnits[item.i] = item.v;
		}
	}


	/// <summary>
	/// ユニット選択を設定.
	/// </summary>
	protected Error SetSelectUnit(int index, UI_UnitListItem item)
	{
		// Seats the item's unit at index after the selectable checks, compacts, refreshes both
		// views without sliding, plays a sound and notifies m_OnSetSelectUnit. Errors are
		// returned, not shown.
		Error error = IsSelectableItem(item);
		if (Error.None != error)
		{
			return error;
		}

		if (IsSelectedUnitItem(item))
		{
			return Error.AlreadySelected;
		}

		m_SelectUnits[index] = item.m_Unit;
		SortSelectUnit();
		UpdateStockItems(false);
		UpdateSelectItems();
		Singleton<SoundManager>.I.Play(SoundManager.SE.set, false, 0);

		if (null != m_OnSetSelectUnit)
		{
			m_OnSetSelectUnit(item);
		}

		return Error.None;
	}


	/// <summary>
	/// ユニット選択を解除.
	/// </summary>
	protected virtual void RemoveSelectUnit(UI_UnitListItem item, System.Action<bool> onComplete)
	{
		// Finds the seat by UeId, clears it and compacts; onComplete gets false when the item is
		// null or not seated.
		if (null == item)
		{
			if (null != onComplete)
			{
				onComplete(false);
			}
			return;
		}

		int removeIndex = System.Array.FindIndex(m_SelectUnits, o => (null != o && o.UeId == item.m_Unit.UeId));
		if (0 > removeIndex)
		{
			if (null != onComplete)
			{
				onComplete(false);
			}
			return;
		}

		m_SelectUnits[removeIndex] = null;
		SortSelectUnit();
		UpdateStockItems(false);
		UpdateSelectItems();
		Singleton<SoundManager>.I.Play(SoundManager.SE.off, false, 0);

		if (null != onComplete)
		{
			onComplete(true);
		}
	}


	/// <summary>
	/// ユニット編成交換.
	/// </summary>
	protected virtual Error ExchangeSelectUnit(UI_UnitListItem src, UI_UnitListItem dst)
	{
		// Puts src into dst's seat. If src was seated too, the two swap; otherwise dst's unit
		// leaves the selection. Seat 0 is refused while the tutorial has not enabled leader
		// change.
		if ((null == src) || (null == dst))
		{
			return Error.Unknown;
		}

		int srcIndex = System.Array.FindIndex(m_SelectUnits, o => (null != o && o.UeId == src.m_Unit.UeId));
		int dstIndex = System.Array.FindIndex(m_SelectUnits, o => (null != o && o.UeId == dst.m_Unit.UeId));
		if (0 > dstIndex)
		{
			return Error.Unknown;
		}

		// 先頭ユニットへの移動は禁止.
		if ((0 == dstIndex) && !Singleton<GlobalDataManager>.I.m_Tutorial.IsEnableInnLeaderChange())
		{
			return Error.TutorialLeaderChange;
		}

		UnitModel.Param dstUnit = m_SelectUnits[dstIndex];
		m_SelectUnits[dstIndex] = src.m_Unit;
		if (0 <= srcIndex)
		{
			m_SelectUnits[srcIndex] = dstUnit;
		}

		UpdateStockItems(false);
		UpdateSelectItems();
		Singleton<SoundManager>.I.Play(SoundManager.SE.set, false, 0);

		return Error.None;
	}


	/// <summary>
	/// 押したとき.
	/// </summary>
	protected void OnPress(UI_UnitListItem item)
	{
		// Ignores empty slots. A filled slot only records the drag position, while a stock item
		// also moves the dummy sprite under the finger.
		if (item.name.Contains("Empty"))
		{
			return;
		}
		m_DraggingUnit = item;
		if (item.name.Contains("Full"))
		{
			m_OnDragging = TraceDraggingPos;
		}
		else
		{
			m_OnDragging = RepositionDummyItem;
		}
	}

	/// <summary>
	/// 位置更新.
	/// </summary>
	protected void TraceDraggingPos(DragInfo info)
	{
		m_DraggingPos = info.pos;
	}

	/// <summary>
	/// ドラッグ前の座標をもたせるためのどうでもいいやつを再配置.
	/// </summary>
	protected void RepositionDummyItem(DragInfo info)
	{
		// Converts the screen position with the UI camera, so the dummy follows the finger in
		// world space.
		Vector3 dummy = Singleton<UIManager>.I.UICamera.camera.ScreenToWorldPoint(info.pos);
		m_UnitListItemDummy.transform.position = dummy;
		m_DraggingPos = info.pos;
	}


	/// <summary>
	/// 長押し.
	/// </summary>
	protected void OnLongPress(UI_UnitListItem item)
	{
		// Clears the press and the drag handler, so later drag events no longer update
		// m_DraggingPos or the dummy.
		m_DraggingUnit = null;
		m_OnDragging = null;
	}


	/// <summary>
	/// ドラッグアウト.
	/// </summary>
	protected void OnDragOut(UI_UnitListItem item)
	{
		// Removes a seated unit when a filled slot is dragged out with the last drag position more
		// than 60 below the touch-down point in y and less than 160 away in x. For example, start
		// (300, 500) and drag (350, 420) give (-50, 80), which removes it. Stock items are never
		// removed here.
		if (item.name.Contains("Empty"))
		{
			return;
		}
		if (!((m_DraggingUnit == item) && (null == m_OnDragging)))
		{
			if (item.name.Contains("Full"))
			{
				Vector2 swipDist = m_SwipStartPos - m_DraggingPos;
				if((60 < swipDist.y) && (160 > Mathf.Abs(swipDist.x)))
				{
					RemoveSelectUnit(item, (ret) => {
					});
				}
			}
		}
	}

	/// <summary>
	/// ドラッグ時.
	/// </summary>
	protected void OnDragging(DragInfo info)
	{
		// Forwards global drag events to whichever handler OnPress chose, if any.
		if (null != m_OnDragging)
		{
			m_OnDragging(info);
		}
	}

	/// <summary>
	/// 放した時.
	/// </summary>
	/// <param name="isDragged">Is dragged.</param>
	/// <param name="unit">Unit.</param>
	protected void OnRelease(bool isDragged, UI_UnitListItem item)
	{
		// A drag ends in OnDrop and a tap opens the unit detail; either way the press state is
		// cleared afterwards.
		if (item.name.Contains("Empty"))
		{
			return;
		}
		if (isDragged)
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
	/// UIイベント.
	/// </summary>
	private void OnButton(GameObject buttonObj)
	{
		OnButtonEvent(buttonObj.name);
	}

	/// <summary>
	/// UIイベント.
	/// </summary>
	public virtual void OnButtonEvent(string message)
	{
		// Dispatches on the pressed button's object name; names not listed do nothing.
		switch (message)
		{
		// 編成確定ボタン
		case "Button Decide":
			// Starts or harvests, depending on the current mode.
			RequestCoffeeBar();
			break;
			// キャンセルボタン 
		case "Button Cancel":
                Singleton<OutGameManager>.I.ChangeScene(OutGameManager.Scene.Town, true);
			break;
			// 左矢印
		case "Button Arrow L":
			Flip(m_Page - 1);
			break;
			// 右矢印
		case "Button Arrow R":
			Flip(m_Page + 1);
			break;

		case "Button Rotation":
			// ソートボタンを押す.
			m_UnitSortList.gameObject.SetActive(true);
			m_UnitSortList.Open(SortType, SortOrder, FilterTypes, (type, order, filters) =>
			                    {
				m_UnitSortList.gameObject.SetActive(false);
				// Only a real change is saved and redrawn. The page is then clamped to the new
				// last page, so page 2 with 15 filtered units becomes page 0.
				if ((SortType != type)
				    || (SortOrder != order)
				    || !FilterTypes.SequenceEqual(filters))
				{
					SortType = type;
					SortOrder = order;
					FilterTypes = filters;
					m_Page = Mathf.Min(m_Page, ((CountDisplayUnits() - 1) / UnitNumParPage));
					UpdateStockItems(true);
					UpdateSelectItems();
					m_LabelSort.text = SortTypeToMessage(SortType);
				}
			});
			break;

		}
	}


	/// <summary>
	/// ユニットタップ.
	/// </summary>
	protected void OnClickItem(UI_UnitListItem item)
	{
		ShowDetailUnit(item);
	}

	/// <summary>
	/// ユニット詳細ウィンドウ表示.
	/// </summary>
	protected void ShowDetailUnit(UI_UnitListItem item)
	{
		Singleton<OutGameManager>.I.Menu.OpenUnitDetail(item.m_Unit, null);
	}


	/// <summary>
	/// ユニットドロップ.
	/// </summary>
	protected void OnDropItem(UI_UnitListItem item, GameObject target)
	{
		// もし最初にDragを開始したオブジェクトがストックユニットならば　→　その後に編成ユニットを操作したとする
		if((null != m_StartDraggingObject) && m_StartDraggingObject.name.Contains("UI_UnitListItem"))
		{
			return;
		}

		// A stock item dropped on EmptyN is seated at N unless all usable slots are filled,
		// StockUnitWindow is ignored, and a drop on another unit's Full slot swaps the two. Failed
		// checks show their warning.
		bool isFull = IsSlotsFull();
		
		// Stock items are recognised by an object name containing UI_UnitListItem; slot items are
		// named Empty or Full, so they cannot be seated this way.
		if (target.name == "Empty0" && item.gameObject.name.Contains("UI_UnitListItem") && !isFull)
		{
			Error error = SetSelectUnit(0, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "Empty1" && item.gameObject.name.Contains("UI_UnitListItem") && !isFull)
		{
			Error error = SetSelectUnit(1, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "Empty2" && item.gameObject.name.Contains("UI_UnitListItem") && !isFull)
		{
			Error error = SetSelectUnit(2, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "Empty3" && item.gameObject.name.Contains("UI_UnitListItem") && !isFull)
		{
			Error error = SetSelectUnit(3, item);
			ShowErrorDialog(error);
		}
		else if (target.name == "StockUnitWindow")
		{

		}
		else if (null != m_StartDraggingObject)
		{
			// 交換.
			var selectUnitsGroup = m_SelectUnitListItems.Where(i => i.gameObject == target);
			// The target is matched to a slot view by object; a Full target holding a different
			// unit triggers the exchange.
			UI_UnitListItem selectItem = selectUnitsGroup.FirstOrDefault();

			if ((null != selectItem) && (target.name.Contains("Full")) && (item.m_Unit.UeId != selectItem.m_Unit.UeId))
			{
				Error error = ExchangeSelectUnit(item, selectItem);
				ShowErrorDialog(error);
			}
		}
	}


	/// <summary>
	/// ドロップ.
	/// </summary>
	protected void OnDrop(UI_UnitListItem item)
	{
		// Raycasts from the last drag position using the UI camera's culling and event masks. The
		// range is rangeDistance, or the far minus near clip span when that is 0 or less, and the
		// first hit goes to OnDropItem.
		var spos = m_DraggingPos;
		// 現在ドラッグしているindexから、ドロップしたコライダーを特定
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(spos);
		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float range = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance :
					Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, range, mask))
		{
			GameObject target = (hit.collider.gameObject);
			OnDropItem(item, target);
		}
		m_UnitListItemDummy.transform.localPosition = new Vector3(1024f, 1024f);//ドラッグされる側のオブジェクトを破壊した時のことが気になるのでとりあえず外で隠すように移動だけしておこう
	}


	/// <summary>
	/// タッチダウン.
	/// </summary>
	protected void OnTouchDown(Vector2 pos)
	{
		// Records the start point for both swipe checks, and below, the collider under it, which
		// OnDropItem and OnTouchUp inspect.
		m_SwipStartPos = m_SwipEndPos = pos;
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipStartPos);
		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float range = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance :
					Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, range, mask))
		{
			m_StartDraggingObject = hit.collider.gameObject;
		}
	}

	/// <summary>
	/// タッチアップ.
	/// </summary>
	/// <param name="pos">カーソル位置.</param>
	protected void OnTouchUp(Vector2 pos)
	{
		// A horizontal swipe that starts and ends on StockUnitWindow flips the page: start minus
		// end must be at most 100 in y and over 20 in x. Start (500, 300) and end (400, 310) give
		// (100, -10), so the next page opens; a rightward swipe goes back.
		m_SwipEndPos = pos;

		if (null == m_StartDraggingObject)
		{
			return;
		}
		Ray ray = Singleton<UIManager>.I.UICamera.camera.ScreenPointToRay(m_SwipEndPos);
		int mask = Singleton<UIManager>.I.UICamera.camera.cullingMask & Singleton<UIManager>.I.UICamera.eventReceiverMask;
		float range = Singleton<UIManager>.I.UICamera.rangeDistance > 0f ? Singleton<UIManager>.I.UICamera.rangeDistance :
					Singleton<UIManager>.I.UICamera.camera.farClipPlane - Singleton<UIManager>.I.UICamera.camera.nearClipPlane;
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, range, mask))
		{
			if (m_StartDraggingObject.name.Contains("StockUnitWindow") 
			    && hit.collider.gameObject.name.Contains("StockUnitWindow")) // どちらもUI_UnitListItem自体ではない
			{
				Vector2 swipDist = m_SwipStartPos - m_SwipEndPos;
				if((100 >= swipDist.y) && (20 < Mathf.Abs(swipDist.x)))
				{
					if (0 > swipDist.x)
					{
						Flip(m_Page - 1);
					}
					else
					{
						Flip(m_Page + 1);
					}
				}
			}
		}
		// Cleared so that the next touch begins without a start object.
		m_StartDraggingObject = null;
	}

	#endregion // Function

	#region Character Load

	/// <summary>
	/// Assigns units to the seat placements in order, destroying any model whose unit or model path
	/// changed and emptying seats beyond the list. It then appends the two extra figures' units and
	/// loads them all.
	/// </summary>
	public void LoadAsyncCharacter(List<UnitModel.Param> units, System.Action<bool> onComplete = null)
	{
		m_LastHandUnitUeIds.Clear();
		foreach (UnitModel.Param unit in units)
		{
			m_LastHandUnitUeIds.Add(unit.ueId);
		}

		// Take(Count - 2) skips the two extra figures, which SetupCharaInfo appended last.
		foreach (var item in m_CharacterInfos.Take(m_CharacterInfos.Count - 2).Select((v, i) => new { v, i }))
		{
			if (item.i < units.Count)
			{
				UnitModel.Param unit = units[item.i];
				string modelPath = unit.Card.GetModelPath(CardModel.Param.JobStyleScene.None);
				// A placement keeps its model only when both the ueId and the model path are
				// unchanged.
				if ((item.v.m_UeId != unit.ueId) || (item.v.m_ModelPath != modelPath))
				{
					if (null != item.v.m_Character)
					{
						Destroy(item.v.m_Character.gameObject);
						item.v.m_Character = null;
					}
					item.v.m_Unit = unit;
					item.v.m_UeId = unit.ueId;
					item.v.m_ModelPath = modelPath;
				}
			}
			else
			{
				if (null != item.v.m_Character)
				{
					Destroy(item.v.m_Character.gameObject);
					item.v.m_Character = null;
				}
				item.v.m_UeId = string.Empty;
				item.v.m_Unit = null;
				item.v.m_ModelPath = string.Empty;
			}
		}

		// The list passed in is extended in place, so the caller's list gains these entries; Find
		// needs entries with index 4 and 5 to exist.
		if(m_CharacterInfos.Find(o => o.m_Index == Major_Index_1).m_Unit != null){
			units.Add(m_CharacterInfos.Find(o => o.m_Index == Major_Index_1).m_Unit);
		}
		if(m_CharacterInfos.Find(o => o.m_Index == Major_Index_2).m_Unit != null){
			units.Add(m_CharacterInfos.Find(o => o.m_Index == Major_Index_2).m_Unit);
		}


		StartCoroutine(LoadAsyncCharacter_Impl(units, onComplete));
	}

	/// <summary>Coroutine for LoadCharactersAsync
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadAsyncCharacter_Impl(List<UnitModel.Param> units, System.Action<bool> onComplete)
	{
		// Waits until the character manager has loaded every unit's model, then spawns a model for
		// each placement that has a unit and a model path but no model yet.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitsForCoffeeBar(units));

		Transform bodyRoot = m_CoffeeBar.transform.FindChild("coffeebar").FindChild("body_position");
		for (int i = 0; i < m_CharacterInfos.Count; i++)
		{
			CharacterInfo info = m_CharacterInfos[i];
			UnitModel.Param unit = info.m_Unit;
			if (null == info.m_Character && null != unit && info.m_ModelPath.CompareTo(string.Empty) != 0)
			{

				Player player = Singleton<CharacterManager>.I.PopCoffeeBarCharacter(unit, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("WCAT_UI (3D)"));
				info.m_Character = player;
				// AlwaysAnimate keeps the clips running even when the renderer is off screen.
				info.m_Character.animation.cullingType = AnimationCullingType.AlwaysAnimate;
				// Re-parents the placement under the name CharaPosParentsName picks, which can
				// differ from the slot-based parent set in SetupCharaInfo.
				info.m_CharacterParent.transform.parent = bodyRoot.FindChild(info.CharaPosParentsName);
				info.m_CharacterParent.transform.localScale = Vector3.one;
				info.m_CharacterParent.transform.localPosition = Vector3.zero;
				info.m_CharacterParent.transform.localRotation = Quaternion.identity;
				player.transform.parent = info.m_CharacterParent.transform;
				player.transform.localPosition = Vector3.zero;
				player.transform.localRotation = Quaternion.identity;
				player.transform.localScale = Vector3.one * GetPlayerScale();
				player.HideWeapon();

				player.IsGravity = false;
				player.ShadowRoot.SetActive(true);

				// A small trigger capsule, 1 high with radius 0.2 and centred at 0.5, gives each
				// model a collider.
				CapsuleCollider cc = player.gameObject.AddComponent<CapsuleCollider>();
				cc.isTrigger = true;
				cc.height = 1f;
				cc.radius = 0.2f;
				cc.center = new Vector3(0, 0.5f, 0);

				player.StateContext.CurrentState = null;
				info.m_PlacementIndex = info.CharaAnimTable[info.m_Index][0];

				Motion.PlayIdleForCoffeeBar(info.m_PlacementIndex,
				                            player.animation,
				                            (int)player.unit.Card.motionType,
				                            player.EquipWeapon.type,
				                            ref player.currentAnimationName);
			}
		}

		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		if (null != onComplete)
		{
			onComplete(true);
		}
	}


	/// <summary>
	/// キャラデータを取得（1～4：キャラ 5,6：GMキャラ）.
	/// </summary>
	private CharacterInfo GetCharacterInfoByPlacementIndex(int placementIndex)
	{
		// Returns the first entry whose current placement id matches, or null. Seats that share an
		// id, such as the default 5, resolve to the earliest entry.
		int index = GetCharacterInfoIndexByPlacementIndex(placementIndex);
		if (index < 0)
		{
			return null;
		}
		return m_CharacterInfos[index];
	}
	/// <summary>
	/// Linear scan that returns the list position, or -1 when no entry has that id.
	/// </summary>
	private int GetCharacterInfoIndexByPlacementIndex(int placementIndex)
	{
		foreach (var item in m_CharacterInfos.Select((v, i) => new { v, i }))
		{
			if (item.v.m_PlacementIndex == placementIndex)
			{
				return item.i;
			}
		}
		return -1;
	}

	/// <summary>
	/// キャラを指定位置へ歩かせる.
	/// </summary>
	protected virtual void WalkCharacter(CharacterInfo info, Vector3 pos, float time = 0f)
	{
		// Tweens the placement's parent linearly to pos over time. The run clip starts with the
		// tween and the model turns toward its movement on each update; at the end it faces angle
		// 0, plays the inn idle and snaps exactly to pos.
		if (null == info)
		{
			return;
		}

		// 歩かせモード移行.
		GameObject obj = info.m_CharacterParent;
		// Previous position, updated on each tween step, so the facing follows the latest movement
		// direction.
		Vector3 oldPosition = obj.transform.localPosition;
		iTween.MoveTo(obj.gameObject, iTween.Hash (
			"name", "walk",
			"position", pos,
			"time", time,
			"islocal", true,
			"movetopath", false,
			"easetype", iTween.EaseType.linear,
			"onstart", (System.Action)(() => {
				if (null != info.m_Character)
				{
					Motion.CrossFadeRun(info.m_Character.animation, (int)info.m_Character.unit.Card.motionType, info.m_Character.EquipWeapon.type, info.m_Character.jobStyleScene, ref info.m_Character.currentAnimationName);
				}
			}),
			"onupdate", (System.Action)(() => {
				Vector3 diff = obj.transform.localPosition - oldPosition;
				// Skips updates without movement, so the facing keeps its last direction.
				if (0 >= diff.sqrMagnitude)
				{
					return;
				}
				float angleForTurn = Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg;
				// Moving along +x gives atan2(0, 1) = 0, so the target is -90 degrees about the
				// down axis.
				float targetAngle = angleForTurn - 90.0f;		// モデルが横を向いているので90度分補正する
				if (null != info.m_Character)
				{
					info.m_Character.TargetRotate = Quaternion.AngleAxis(targetAngle, Vector3.down);
				}
				oldPosition = obj.transform.localPosition;
			}),
			"oncomplete", (System.Action)(() => {
				int angle = 0;
				if (null != info.m_Character)
				{
					info.m_Character.TargetRotate = Quaternion.AngleAxis(angle, Vector3.down);
					Motion.CrossFadeIdleForInn(0, info.m_Character.animation,
					                           (int)info.m_Character.unit.Card.motionType,
					                           info.m_Character.EquipWeapon.type,
					                           info.m_Character.jobStyleScene,
					                           ref info.m_Character.currentAnimationName);
				}
				obj.transform.localPosition = pos;

			})
			));
	}

	#endregion	// Character Load
}
