/*
 * A reusable list cell that shows either a unit card with its stats or an item in the same panel,
 * and passes touch gestures on to caller-supplied callbacks. Every unit Open overload ends in the
 * virtual list-based Open. It clears the labels, fills only those picked by ParamShowType, sets
 * marks, stars and rainbows, then IconUpdate loads the face image and its mask asynchronously. The
 * item Open hides the unit-only parts and loads one texture through IconUpdateItemAsUnit. Both
 * loaders share m_Paths and IsUnloaded with Unload, so a load that finishes after Unload releases
 * its assets instead of showing them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitListItem : MonoBehaviour
{
	public const string UI_PATH_RAW			  = "UI/Prefabs/UI_UnitListItem";
	public const string UI_PATH				= "Resources_CN/UI/Prefabs/UI_UnitListItem_Valet";

	/// <summary>
	/// Set by the Open overloads; UpdateItemNumLabel and IconUpdateItemAsUnit do nothing unless it
	/// is ItemAsUnit.
	/// </summary>
	public enum UnitType : int {
		Unit,
		ItemAsUnit,
	}

	/// <summary>
	/// Picks which stat label the unit Open fills; ALL fills every label. Open has no branch for
	/// Style or None, so with either of them every stat label stays empty.
	/// </summary>
	public enum ParamShowType
	{
		None = 0,
		ALL  = 1,
		Name = 2,
		Level= 3,
		HP   = 4,
		SP   = 5,
		ATK  = 6,
		DEF  = 7,
		HIT  = 8,
		Cost = 9,
		Total= 10,
		Exceed=11,
		Love = 12,
		Style= 13,
		Tribe= 14,
	}

	[SerializeField]public GameObject m_Root;
	[SerializeField]private UI_FaceIcon m_FaceIcon;
	[SerializeField]private GameObject m_WeaponObject;
	[SerializeField]private UISprite m_WeaponIcon;
	[SerializeField]private UILabel m_LabelName;
	[SerializeField]private UILabel m_LabelCost;
	[SerializeField]private UILabel m_LabelLevel;
	[SerializeField]private UILabel m_LabelHP;
	[SerializeField]private UILabel m_LabelSP;
	[SerializeField]private UILabel m_LabelAtk;
	[SerializeField]private UILabel m_LabelDef;
	[SerializeField]private UILabel m_LabelHit;
	[SerializeField]private UILabel m_LabelTotal;
	[SerializeField]private UILabel m_LabelExceed;
	[SerializeField]private UILabel m_LabelLove;
	[SerializeField]private UILabel m_LabelTribe;
	/// <summary>
	/// The unit Open iterates this list with no null check, so it must be assigned; index 0 is also
	/// the star swapped out for major characters.
	/// </summary>
	[SerializeField]private List<UISprite> m_Starts;
	[SerializeField]private GameObject m_MajorCharacterStar;
	[SerializeField]private UISprite m_MarkEquip;
	[SerializeField]private UISprite m_MarkFavorite;
	[SerializeField]private Collider m_Collider;
	[SerializeField]private CardModel.Param.ImageKind m_ImageKind;
	[SerializeField]private GameObject m_RotationJoint;
	/// <summary>
	/// Created on the first unit Open that has a face icon, then reused by later Opens.
	/// </summary>
	private			 UI_VipLogo m_VipLogo;
	
	public			 GameObject m_LoveMaxLogo		= null;
	
	/// <summary>
	/// Set to null while an item is shown, so callers must check Type before reading it.
	/// </summary>
	public UnitModel.Param m_Unit;

	/// <summary>
	/// The three flags track one touch. A press sets them, and whichever of click, long press or
	/// release fires first clears them, so only one of those callbacks runs per press. If that
	/// gesture's callback is null, the flags stay set and a later gesture can still fire.
	/// </summary>
	private bool m_IsPressing      = false;
	private bool m_IsDragging      = false;
	private bool m_IsCallEvent     = false;

	public System.Action<UI_UnitListItem> m_OnClick;
	public System.Action<UI_UnitListItem> m_OnPress;
	public System.Action<UI_UnitListItem> m_OnLongPress;
	public System.Action<bool, UI_UnitListItem> m_OnRelease;
	public System.Action<UI_UnitListItem> m_OnDragOut;

	public ItemModel.Param m_Item;

	#region アイテム表示時にunitと同じパネルを表示するために追加したメンバ変数
	// ReSharper disable InconsistentNaming
	[SerializeField]private UITexture m_ItemTexture;
	[SerializeField]private UISprite  m_ItemSpriteBG;
	[SerializeField]private UILabel   m_LabelItemNum;

	[SerializeField]private UISprite m_SpriteExchanged;
	[SerializeField]private List<RainbowStarIcon> m_Rainbows;
	[SerializeField]private UILabel m_LabelLimitBreakHead;
	[SerializeField]private UILabel m_LabelLimitBreakNone;
	// ReSharper restore InconsistentNaming
	#endregion

	private int			 m_iconCardId;
	private int			 m_iconItemId;

	/// <summary>
	/// Paths of the most recent async request. Both loaders and Unload use this one list, and the
	/// load callbacks read it when they run.
	/// </summary>
	private List<string> m_Paths = new List<string>();

	// ユニット or アイテム
	private UnitType m_UnitType = UnitType.Unit;
	public UnitType Type
	{
		get { return m_UnitType; }
	}

	/// <summary>アイテム消費可能数</summary>
	public int ItemStockMinusNum { get; set; }

	/// <summary>アイテム所持数（消費可能数を引いた値）</summary>
	public int ItemStockNum
	{
		// Not clamped: num 2 with ItemStockMinusNum 5 gives -3, and with no item it gives 0.
		get
		{
			if(m_Item == null) return 0;
			return m_Item.num - ItemStockMinusNum;
		}
	}

	/// <summary>
	/// Starts false, so the first icon load calls Unload on a still-empty path list before it
	/// requests anything.
	/// </summary>
	private bool IsUnloaded { get; set; }

	/// <summary>
	/// Also sets IsUnloaded, so a load still in flight releases its assets when it finishes instead
	/// of applying them.
	/// </summary>
	void OnDestroy(){
		Unload();
	}

	public float m_PressTimer = 0.0f;
	public float m_PressTimeMax = 0.75f;
	/// <summary>
	/// Adds frame time while a press is held and calls OnLongPressButton once the total passes
	/// m_PressTimeMax, about 45 frames at 60 fps with 0.75. If no long-press callback is set,
	/// nothing clears the press, so the call repeats every frame until release.
	/// </summary>
	void Update()
	{
		if (m_IsPressing) {
			m_PressTimer += Time.deltaTime;
			if ( m_PressTimer > m_PressTimeMax ) {
				OnLongPressButton();
			}
		} else {
			m_PressTimer = 0;
		}
	}

	private int _depth;
	/// <summary>
	/// Setting it pushes the depth through the whole child hierarchy via
	/// UI_Common.RecursivelyDepth.
	/// </summary>
	public int depth
	{
		get
		{
			return _depth;
		}
		set
		{
			_depth = value;
			UI_Common.RecursivelyDepth(gameObject, _depth);
		}
	}

	public bool _m_EnableClick = false;
	/// <summary>
	/// The setter needs a BoxCollider and a UIPlaySound on this GameObject; if either is missing,
	/// GetComponent returns null and the assignment throws.
	/// </summary>
	public bool m_EnableClick
	{
		get { return this._m_EnableClick; }
		set
		{
			this._m_EnableClick = value;
			gameObject.GetComponent<BoxCollider>().enabled = this._m_EnableClick;
			gameObject.GetComponent<UIPlaySound>().enabled = this._m_EnableClick;
		}
	}

	public void Open(CardModel.Param card, ParamShowType paramShowType, bool isShowMark = false)
	{
		// Wraps the bare card in a new unit with no weapon, so the stats come from the card alone.
		UnitModel.Param unit = new UnitModel.Param();
		unit.Card = card;
		unit.Weapon = null;
		Open(unit, paramShowType, isShowMark );
	}

	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark = false, bool isShowLimitBreakBar = false)
	{
		// The equip mark is checked against the hand units of the player's current deck.
		this.Open(unit, paramShowType, isShowMark, Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.HandUnits, isShowLimitBreakBar);
	}

	/// <summary>
	/// Null slots are dropped before delegating. The array itself must not be null.
	/// </summary>
	public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, UnitModel.Param[] handUnits)
	{
		List<UnitModel.Param> handUnitList = new List<UnitModel.Param>();
		for(int m = 0; m < handUnits.Length; ++m) {
			if (handUnits[m] != null) {
				handUnitList.Add(handUnits[m]);
			}
		}
		Open(unit, paramShowType, isShowMark, handUnitList);
	}

	public virtual void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, List<UnitModel.Param> handUnits, bool isShowLimitBreakBar = false)
	{
		m_Unit = unit;
		// Runs before the Skilled* values below are read.
		m_Unit.SetupPassiveSkill();
		m_UnitType = UnitType.Unit;
		m_Item = null;
		// The cell may have shown an item before, so the item-only parts are hidden again here.
		if(m_ItemTexture != null) m_ItemTexture.gameObject.SetActive(false);
		if(m_LabelItemNum != null) m_LabelItemNum.gameObject.SetActive(false);
		if(m_ItemSpriteBG != null) m_ItemSpriteBG.gameObject.SetActive(false);

		if(m_WeaponIcon != null)
		{
			m_WeaponIcon.spriteName = m_Unit.Card.GetWeaponIconSpriteName();
			m_WeaponIcon.gameObject.SetActive(true);
		}
		if (null != m_WeaponObject) {
			// Stops the tween started by PlayChangUnitActing, found by its name, and puts the
			// weapon object back at its local origin so a reused cell does not stay offset.
			iTween.StopByName(m_WeaponObject, "PlayChangUnitActing");
			m_WeaponObject.transform.localPosition = Vector3.zero;
		}
		
		// Every label is cleared first, so only the ones picked by paramShowType end up with text.
		if(m_LabelName		!= null) m_LabelName.text		= string.Empty;
		if(m_LabelLevel		!= null) m_LabelLevel.text		= string.Empty;
		if(m_LabelCost		!= null) m_LabelCost.text		= string.Empty;
		if(m_LabelHP		!= null) m_LabelHP.text			= string.Empty;
		if(m_LabelSP		!= null) m_LabelSP.text			= string.Empty;
		if(m_LabelAtk		!= null) m_LabelAtk.text		= string.Empty;
		if(m_LabelDef		!= null) m_LabelDef.text		= string.Empty;
		if(m_LabelHit		!= null) m_LabelHit.text		= string.Empty;
		if(m_LabelTotal		!= null) m_LabelTotal.text		= string.Empty;
		if(m_LabelExceed	!= null) m_LabelExceed.text		= string.Empty;
		if(m_LabelLove		!= null) m_LabelLove.text		= string.Empty;

		// colorBonus is a light cyan (red 128/255, green and blue full). A stat gets it when a
		// skill or the followers add to that stat.
		Color colorWhite = new Color(1.0f, 1.0f, 1.0f);		Color colorBonus = new Color(128.0f / 255.0f, 1.0f, 1.0f);

		if( m_LabelName		!= null )	m_LabelName.color	= colorWhite;
		if( m_LabelName		!= null ) if( paramShowType == ParamShowType.Name  || paramShowType == ParamShowType.ALL )	m_LabelName.text	= m_Unit.Name;
		if( m_LabelLevel	!= null ) if( paramShowType == ParamShowType.Level || paramShowType == ParamShowType.ALL )	m_LabelLevel.text	= m_Unit.Level.ToString();
		if( m_LabelCost		!= null ) if( paramShowType == ParamShowType.Cost  || paramShowType == ParamShowType.ALL )	m_LabelCost.text	= m_Unit.Card.cost.ToString();
		// HP, SP, ATK, DEF and HIT all follow one pattern: show the skilled value, and use the
		// bonus color if SkillAdd* or FollowersInfo.Add* is above 0. For example, SkillAddHP 0
		// with FollowersInfo.AddHp 50 gives the bonus color.
		if( m_LabelHP		!= null ) if( paramShowType == ParamShowType.HP    || paramShowType == ParamShowType.ALL )
		{
			m_LabelHP.text = m_Unit.SkilledHP.ToString();
			if (m_Unit.SkillAddHP > 0 || m_Unit.FollowersInfo.AddHp > 0)
			{
				m_LabelHP.color = colorBonus;
			}
			else
			{
				m_LabelHP.color = colorWhite;
			}
		}
		if( m_LabelSP		!= null ) if( paramShowType == ParamShowType.SP    || paramShowType == ParamShowType.ALL )
		{
			m_LabelSP.text = m_Unit.SkilledSP.ToString();
			if( m_Unit.SkillAddSP > 0 || m_Unit.FollowersInfo.AddSp > 0 ) {
				m_LabelSP.color = colorBonus;
			}
			else
			{
				m_LabelSP.color = colorWhite;
			}
		}
		if( m_LabelAtk		!= null ) if( paramShowType == ParamShowType.ATK   || paramShowType == ParamShowType.ALL )
		{
			m_LabelAtk.text = m_Unit.SkilledAtk.ToString();
			if( m_Unit.SkillAddAtk > 0 || m_Unit.FollowersInfo.AddAtk > 0 ) {
				m_LabelAtk.color = colorBonus;
			}
			else
			{
				m_LabelAtk.color = colorWhite;
			}
		}
		if( m_LabelDef		!= null ) if( paramShowType == ParamShowType.DEF   || paramShowType == ParamShowType.ALL )
		{
			m_LabelDef.text = m_Unit.SkilledDef.ToString();
			if( m_Unit.SkillAddDef > 0 || m_Unit.FollowersInfo.AddDef > 0 ) {
				m_LabelDef.color = colorBonus;
			}
			else
			{
				m_LabelDef.color = colorWhite;
			}
		}
		if( m_LabelHit		!= null ) if( paramShowType == ParamShowType.HIT   || paramShowType == ParamShowType.ALL )
		{
			m_LabelHit.text = m_Unit.SkilledHit.ToString();
			if( m_Unit.SkillAddHit > 0 || m_Unit.FollowersInfo.AddHit > 0 ) {
				m_LabelHit.color = colorBonus;
			}
			else
			{
				m_LabelHit.color = colorWhite;
			}
		}
		if( m_LabelTotal	!= null ) if( paramShowType == ParamShowType.Total || paramShowType == ParamShowType.ALL )
		{
			m_LabelTotal.text = m_Unit.SkilledTotalParam.ToString();
			// Total has no separate add values; the isSkilledTotalParam flag decides its color.
			if( m_Unit.isSkilledTotalParam ) {
				m_LabelTotal.color = colorBonus;
			}
			else
			{
				m_LabelTotal.color = colorWhite;
			}
		}
		if( m_LabelExceed	!= null ) if( paramShowType == ParamShowType.Exceed|| paramShowType == ParamShowType.ALL )	m_LabelExceed.text	= m_Unit.Card.exceedCnt.ToString();
		if (m_LabelLove != null) if (paramShowType == ParamShowType.Love || paramShowType == ParamShowType.ALL)
		{
			// When excludeFlag is not 0 the love label keeps the empty text set above.
			if (m_Unit.Card.excludeFlag == 0)
			{
				m_LabelLove.text = m_Unit.Card.love.ToString();
			}
		}
		if (m_LabelTribe != null)
		{
			 m_LabelTribe.text = string.Empty;
			 if (paramShowType == ParamShowType.Tribe || paramShowType == ParamShowType.ALL)
			 {
				 // A message text is removed from the tribe name, and the label is hidden when
				 // nothing is left, including when Tribe is not the chosen stat.
				 m_LabelTribe.text = m_Unit.Card.tribeName1.Replace(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.SORT_CHARTYPE_IGNORE),string.Empty);
			 }
			 m_LabelTribe.gameObject.SetActive(!string.IsNullOrEmpty(m_LabelTribe.text));
		}

		//装備中チェック
		if (m_MarkEquip != null)
		{
		    if (isShowMark)
		    {
		        var result = false;
                // The mark shows when any hand unit has this unit's ueId. handUnits must be
                // non-null whenever isShowMark is true.
                var counter = handUnits.Where(u => (u.ueId == m_Unit.ueId));
                if (counter.Count() > 0) result = true;
		        m_MarkEquip.gameObject.SetActive(result);
		    }
		    else m_MarkEquip.gameObject.SetActive(false);
		}

		if (m_MarkFavorite != null)
		{
		    m_MarkFavorite.gameObject.SetActive(false);
		}

		// Example: rarity 4 with six star sprites shows indices 0 to 3 and hides 4 and 5, all
		// using the same rarity sprite name.
		foreach (var x in m_Starts.Select((v, i) => new { v, i }))
		{
			x.v.gameObject.SetActive(x.i < m_Unit.Card.rarity);
			x.v.spriteName = m_Unit.Card.GetRaritySpriteName();
		}

		// These branches override the loop for index 0. A major character hides star 0 and shows
		// the major star instead; otherwise star 0 is forced on, even at rarity 0.
		if ( unit.Card.isMajorCharacter() )
		{
			if (m_MajorCharacterStar != null) {
				UISprite sprite = m_MajorCharacterStar.GetComponent<UISprite>();			
				if (sprite != null) {
					sprite.spriteName = unit.Card.MajorStarName;
				}
				m_MajorCharacterStar.SetActive(true);
			}

			if (m_Starts.Count() > 0 && m_Starts[0] != null) {
				m_Starts[0].gameObject.SetActive(false);
			}
		}
		else
		{
			if (m_MajorCharacterStar != null) {
				m_MajorCharacterStar.SetActive(false);
			}

			if (m_Starts.Count() > 0 && m_Starts[0] != null) {
				m_Starts[0].gameObject.SetActive(true);
			}
		}

		if(m_SpriteExchanged != null){
			m_SpriteExchanged.gameObject.SetActive(m_Unit.Card.GetTradeState() == CardModel.Param.TradeState.Exchanged);
		}
		
		if(m_FaceIcon != null)
		{
			m_FaceIcon.gameObject.SetActive(true);
			// Passes the limit-break flag through, but IconUpdate ignores it when the card is
			// unchanged.
			IconUpdate(isShowLimitBreakBar);
			if( m_VipLogo == null )
			{
				m_VipLogo = CNFeatureManager.I.AppendUI<UI_VipLogo>("UI_VipLogo", transform, null );
				m_VipLogo.transform.localScale = new Vector3(.33f, .33f, 1);
				m_VipLogo.transform.localPosition = new Vector3(-45,30,0);
			}
			// Refreshed on every Open from the unit's vipLevel.
			m_VipLogo.Open(m_Unit.vipLevel, false, false, "WCAT_UI", false );
		}

		if( m_LabelLimitBreakHead != null )m_LabelLimitBreakHead.gameObject.SetActive(true);
		// The "none" label shows only at exceedCnt 0.
		if (m_LabelLimitBreakNone != null) m_LabelLimitBreakNone.gameObject.SetActive( m_Unit.Card.exceedCnt == 0);

		if (m_Rainbows != null)
		{
			// One rainbow per exceed count: exceedCnt 2 activates and animates indices 0 and 1 and
			// hides the rest.
			foreach (var x in m_Rainbows.Select((v, i) => new { v, i }))
			{
				if ((int)m_Unit.Card.exceedCnt > x.i )
				{
					x.v.gameObject.SetActive(true);
					x.v.StartRainbow();
				}
				else
				{
					x.v.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// ユニットイメージ更新
	/// </summary>
	private void IconUpdate(bool isShowLimitBreakBar = false){
		// Same card as the last request means no reload, so a new isShowLimitBreakBar value is not
		// applied for that card.
		if(m_iconCardId == m_Unit.Card.cardId) return;
		m_iconCardId = m_Unit.Card.cardId;
		
		if(! IsUnloaded){
			Unload();
		}
			
		m_Paths.Clear();
		// The order matters: index 0 is the face image and index 1 is the mask, and the callback
		// reads them by those indices.
		m_Paths.Add(m_Unit.Card.GetImagePath(m_ImageKind));
		m_Paths.Add(m_Unit.Card.GetIconMaskPath());

		// The face stays hidden until both textures arrive, or for good if either is missing from
		// the results.
		m_FaceIcon.gameObject.SetActive(false);
		IsUnloaded = false;
		
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_Paths, this, (assets) => {
			if(assets.Error != Error.None){
				// On Yes, the id is reset so the retry is not skipped. The retry calls IconUpdate
				// without the limit-break flag, so the bar is not set by it. On No, the game moves
				// to the Fatal scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) => {
					if(sel == Dialog.Result.Yes) {
						m_iconCardId = 0;
						IconUpdate();
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}

			// Unload ran while loading, for example on destroy, so the fresh assets are released
			// at once instead of being shown.
			if(IsUnloaded){
				Unload();
				return;
			}
			if (!assets.results.ContainsKey(m_Paths[0])) {
				return;
			}
			AssetModel originAsset = assets.results[m_Paths[0]];
			if (!assets.results.ContainsKey(m_Paths[1])) {
				return;
			}
			AssetModel maskAsset = assets.results[m_Paths[1]];
			if (m_FaceIcon != null) {
				m_FaceIcon.Setup(originAsset.asset as Texture2D, maskAsset.asset as Texture2D, m_Unit.Card.cId);
				m_FaceIcon.SetBG(m_Unit.Card.WeaponType);
				m_FaceIcon.SetEvol((int)m_Unit.Card.evolveStep);
				m_FaceIcon.SetRare(m_Unit.Card.rarity);
				m_FaceIcon.gameObject.SetActive(true);
				if (isShowLimitBreakBar)
				{
					m_FaceIcon.SetLimitBreakBar((int)m_Unit.Card.exceedCnt);
				}
			}

		}, true, false, true ) ;
	}

	/// <summary>
	/// Opens the item.
	/// </summary>
	public void Open(ItemModel.Param item, ParamShowType paramShowType){
		// Makes the cell an ItemAsUnit and hides the unit-only parts. Only the name label can get
		// text, and it uses the item's name.
		m_Item = item;

		#region アイテム表示時にunitと同じパネルを表示するために追加
		if(m_ItemTexture  != null) m_ItemTexture.gameObject.SetActive(true);
		if(m_LabelItemNum != null) m_LabelItemNum.gameObject.SetActive(true);
		#endregion
		m_Unit = null;
		m_UnitType = UnitType.ItemAsUnit;

		#region アイテム表示時にunitと同じパネルを隠すために追加

		if(m_FaceIcon			!= null) m_FaceIcon.gameObject.SetActive(false);
		if(m_WeaponIcon			!= null) m_WeaponIcon.gameObject.SetActive(false);
		if(m_SpriteExchanged	!= null) m_SpriteExchanged.gameObject.SetActive(false);
		#endregion

		if(m_LabelName		!= null) m_LabelName.text		= string.Empty;
		if(m_LabelLevel		!= null) m_LabelLevel.text		= string.Empty;
		if(m_LabelCost		!= null) m_LabelCost.text		= string.Empty;
		if(m_LabelHP		!= null) m_LabelHP.text			= string.Empty;
		if(m_LabelSP		!= null) m_LabelSP.text			= string.Empty;
		if(m_LabelAtk		!= null) m_LabelAtk.text		= string.Empty;
		if(m_LabelDef		!= null) m_LabelDef.text		= string.Empty;
		if(m_LabelHit		!= null) m_LabelHit.text		= string.Empty;
		if(m_LabelTotal		!= null) m_LabelTotal.text		= string.Empty;
		if(m_LabelExceed	!= null) m_LabelExceed.text		= string.Empty;
		if(m_LabelLove		!= null) m_LabelLove.text		= string.Empty;
		if(m_LabelTribe		!= null) m_LabelTribe.text		= string.Empty;

		if( m_LabelName		!= null ) if( paramShowType == ParamShowType.Name  || paramShowType == ParamShowType.ALL )	m_LabelName.text	= m_Item.name;

		// Reset before the count label is drawn, so the item's full num is shown.
		ItemStockMinusNum = 0;
		UpdateItemNumLabel();
		
		//装備中チェック
		if( m_MarkEquip != null ) m_MarkEquip.gameObject.SetActive(false);
		if( m_MarkFavorite != null )
		{
			m_MarkFavorite.gameObject.SetActive(false);
		}
		
		if(m_Starts != null) this.m_Starts.ForEach(x => x.gameObject.SetActive(false));

		#region アイテム表示時にunitと同じパネルを隠すために追加
		if(m_FaceIcon			 != null) m_FaceIcon.gameObject.SetActive(false);
		if(m_LabelLimitBreakHead != null) m_LabelLimitBreakHead.gameObject.SetActive(false);		
		if(m_LabelLimitBreakNone != null) m_LabelLimitBreakNone.gameObject.SetActive(false);
		if(m_Rainbows != null) this.m_Rainbows.ForEach(x => x.gameObject.SetActive(false));
		#endregion

		#region アイテム表示時にunitと同じパネルを表示するために追加
		if(m_ItemSpriteBG != null) m_ItemSpriteBG.gameObject.SetActive( true );
		#endregion
		IconUpdateItemAsUnit();
	}

	/// <summary>
	/// Draws "x" followed by ItemStockNum, e.g. num 10 with 3 set aside shows x7. Callers change
	/// ItemStockMinusNum and then call this. It does nothing while a unit is shown.
	/// </summary>
	public void UpdateItemNumLabel(){
		if(m_UnitType != UnitType.ItemAsUnit){  return; }
		
		if(m_LabelItemNum != null) m_LabelItemNum.text = string.Format("x{0}", ItemStockNum);
	}
	
	private void IconUpdateItemAsUnit(){
		if(m_UnitType != UnitType.ItemAsUnit){  return; }
		if(m_ItemTexture == null) return;
		// m_iconCardId is cleared along with the unload, so a later unit Open reloads the face
		// even for the same card it showed before.
		if(! IsUnloaded){
			Unload();
			m_iconCardId = 0;
		}
		
		m_Paths.Clear();
		m_Paths.Add(m_Item.GetImagePath());
		
		m_ItemTexture.gameObject.SetActive(false);
		IsUnloaded = false;
		
		Singleton<ResourceManager>.I.LoadAsyncRequest(m_Paths, this, (assets) => {
			if(assets.Error != Error.None){
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.YesNo, assets.Error, (sel) => {
					if(sel == Dialog.Result.Yes) {
						// On Yes, the item load is retried with no limit on attempts; on No, the
						// game moves to the Fatal scene.
						IconUpdateItemAsUnit();
					} else {
						SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
					}
				});
				return;
			}
			
			// Same late-finish rule as IconUpdate: after an Unload, the result is released rather
			// than applied.
			if(IsUnloaded){
				Unload();
				return;
			}
			if(!assets.results.ContainsKey(m_Paths[0])){ return; }
			AssetModel asset = assets.results[m_Paths[0]];
			m_ItemTexture.mainTexture = asset.asset as Texture2D;
			m_ItemTexture.gameObject.SetActive(true);
			
		}, true, false, true );
	}

	// チェンジ終了時に戻す処理
	public bool PlayChangUnitActing( float time, float dis = -160.0f )
	{
		// Returns false and does nothing when there is no weapon object. Otherwise it moves that
		// object's local y to dis over time seconds. The tween is named so the unit Open can stop
		// it.
		if( null == m_WeaponObject ) return false;
		iTween.MoveTo( m_WeaponObject, iTween.Hash(
			"name",			"PlayChangUnitActing",
			"y",			dis,
			"islocal",		true,
			"time",			 time,
			"easetype",		iTween.EaseType.easeInOutQuad
		) ) ;
		return true;
	}

	public void SetTouchEnable(bool enable)
	{
		// Only m_Collider is toggled; m_EnableClick toggles the BoxCollider and the UIPlaySound it
		// finds on this GameObject.
		m_Collider.enabled = enable;
	}

	public void SetColorEnable(bool enable)
	{
		// Gray when disabled, white otherwise. m_FaceIcon must be assigned.
		m_FaceIcon.SetCharaColor((enable == false) ? Color.gray : Color.white);
	}

	#region ボタン押下処理

	public void OnButton(GameObject buttonObj)
	{
		if(!m_IsCallEvent || m_OnClick == null) return;
		m_OnClick(this);
		m_IsPressing  = false;
		m_IsDragging  = false;
		m_IsCallEvent = false;
	}


	/// <summary>
	/// Arms a new press: the long-press timer starts in Update, and click, long press or release
	/// may now fire.
	/// </summary>
	public void OnPressButton(GameObject buttonObj)
	{
		m_IsPressing  = true;
		m_IsDragging  = false;
		m_IsCallEvent = true;
		if(m_OnPress != null) m_OnPress(this);
	}

	public void OnLongPressButton()
	{
		if(!m_IsCallEvent || m_OnLongPress == null) return;
		m_OnLongPress(this);
		m_IsPressing	= false;
		m_IsDragging	= false;
		m_IsCallEvent	= false;
	}

	public void OnReleaseButton(GameObject buttonObj)
	{
		if(!m_IsCallEvent || m_OnRelease == null) return;
		m_OnRelease(m_IsDragging, this);
		m_IsPressing  = false;
		m_IsDragging  = false;
		m_IsCallEvent = false;
	}

	void OnDragOut()
	{
		if (m_IsPressing && !m_IsDragging && m_OnDragOut != null) {
			m_OnDragOut(this);
			m_IsPressing  = false;
			m_IsDragging  = true;
		}
	}

	#endregion
	#region ヘルパー
	/// <summary>
	/// Maps a sort key to the stat the cell should show. Date, Rare and any unlisted key give None,
	/// so no stat label gets text.
	/// </summary>
	public static ParamShowType SortTypeToShowType(ConfigModel.Param.SortTypeCharacter s)
	{
		switch (s)
		{
			default:                                         return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Level:  return ParamShowType.Level;
			case ConfigModel.Param.SortTypeCharacter.HP:	 return ParamShowType.HP;
			case ConfigModel.Param.SortTypeCharacter.SP:	 return ParamShowType.SP;
			case ConfigModel.Param.SortTypeCharacter.ATK:	 return ParamShowType.ATK;
			case ConfigModel.Param.SortTypeCharacter.DEF:	 return ParamShowType.DEF;
			case ConfigModel.Param.SortTypeCharacter.HIT:	 return ParamShowType.HIT;
			case ConfigModel.Param.SortTypeCharacter.Cost:	 return ParamShowType.Cost;
			case ConfigModel.Param.SortTypeCharacter.Total:	 return ParamShowType.Total;

			case ConfigModel.Param.SortTypeCharacter.Date:	 return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Rare:	 return ParamShowType.None;
			case ConfigModel.Param.SortTypeCharacter.Exceed: return ParamShowType.Exceed;
			case ConfigModel.Param.SortTypeCharacter.Love:	 return ParamShowType.Love;
			case ConfigModel.Param.SortTypeCharacter.Tribe:	 return ParamShowType.Tribe;
			case ConfigModel.Param.SortTypeCharacter.Style:  return ParamShowType.Style;
		}
	}
	#endregion

	#region メモリ管理
	/// <summary>
	/// Releases the current paths held for this owner, skipped when no ResourceManager instance is
	/// valid. IsUnloaded is set either way, so a pending load callback releases its result instead
	/// of using it.
	/// </summary>
	public void Unload(){
		if(Singleton<ResourceManager>.IsValid()) {
			Singleton<ResourceManager>.I.Unload(m_Paths, this);
		}
		IsUnloaded = true;
	}
	#endregion
}
