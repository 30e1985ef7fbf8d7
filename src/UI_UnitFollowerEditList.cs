/*
 * Runs a follower-editing screen: the player drops a unit from the stock list onto the base slot,
 * then fills that base's two follower slots, and can save the result to the server. The working
 * selection is m_BaseUnit plus the two-entry m_FollowerSelectUnits array. Every edit changes these
 * first and then calls UpdateStockItems, UpdateBaseItem and UpdateFollowerItems to redraw from
 * them. Drops are routed by target object name to SetBaseUnit, to the CheckFollowerUnit chain
 * (which may pause on confirmation dialogs and resume on Yes) or to ExchangeFollowerUnit. Close
 * hands the selection to m_OnClose, and an upward-or-downward swipe off a slot removes its unit
 * through a short animation coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using App;

public class UI_UnitFollowerEditList : UI_UnitSelectList
{
	[SerializeField]
	protected GameObject					m_BaseSlotItem;
	[SerializeField]
	protected GameObject					m_BaseSlotUnit;
	[SerializeField]
	public GameObject						m_BaseSelectEmptyItem;
	[SerializeField]
	public GameObject						m_BaseUnitDesc;
	[SerializeField]
	public GameObject						m_FollowerSlotsObject;									                                                                //フォロワーアイテムを3つとも格納してるオブジェクト
	[SerializeField]
	protected List<GameObject>				m_FollowerSlotItems;									                                                                //フォロワースロットのオブジェクト３つ
	[SerializeField]
	protected List<GameObject>				m_FollowerSlotUnits;									                                                                //フォロワーユニット用アイテム
	[SerializeField]
	public List<GameObject>					m_FollowerSelectEmptyItems;								                                                                //フォロワー選択中の空アイテム
	[SerializeField]
	public List<GameObject>					m_FollowerSelectDisableItems;							                                                                //フォロワー選択ロックの空アイテム
	[SerializeField]
	public List<UIButton>					m_FollowerSoltUpgradeButton;							                                                                //フォロワースロットUPボタンのオブジェクト
	[SerializeField]
	public List<GameObject>					m_FollowerSoltUpgradeAnimation;							                                                                //フォロワースロットUPボタンのアニメ
	[SerializeField]
	protected UI_UnitMenu					m_UnitMenu;											//フォロワーリスト項目を選んだとき出るメニュー

	[SerializeField]
	protected UILabel						m_TipsLabel;											//上部テキスト
	[SerializeField]
	protected UISprite						m_SlotTips;												//フォロワーの解放チュートリアル
	[SerializeField]
	protected UILabel						m_SlotTipsLabel;										//フォロワーの解放チュートリアルテキスト

	public System.Action<UnitModel.Param, System.Action>	m_OpenSoulTree;
	public System.Action<UnitModel.Param, System.Action>	m_OpenWeaponEdit;

	/// <summary>
	/// Working follower selection. Index i matches retinue slot i of the base unit, and null marks
	/// an empty slot. OpenImp and RemoveBaseUnit replace it with a fresh two-entry array, and every
	/// slot loop takes its bound from its Length.
	/// </summary>
	protected UnitModel.Param[]				m_FollowerSelectUnits = new UnitModel.Param[2];
	/// <summary>
	/// Slot list items built in Awake, one per entry of m_FollowerSlotUnits, at the same index as
	/// m_FollowerSelectUnits.
	/// </summary>
	protected UI_UnitListItemMF[]			m_FollowerSelectUnitListItems = new UI_UnitListItemMF[2];

    /// <summary>
    /// Set only after the player answers Yes in SetBaseUnit, so that the recursive call skips the
    /// prompt. It is cleared again once a base has been set.
    /// </summary>
    private bool isSetAFollowerAsBase = false;			// フォロワであるキャラをベースに選択したか
	/// <summary>
	/// CheckFollowerUnit advances with ++step, so the declared order is the order in which the
	/// checks run. Inserting or reordering a value changes that sequence.
	/// </summary>
	public enum CheckFollowerStep
	{
		CheckBegan = 0,
		CheckIsProtagonist,
		CheckRarity,
		CheckInDeck,
		CheckHasFollower,
		CheckSupportType,
		CheckDone
	};

	/// <summary>
	/// Local position of the base unit's 3D character. OpenImp walks the character there and
	/// UpdateCharacter snaps it there.
	/// </summary>
	public static Vector3 PosBaseChara = new Vector3(-0.7f, 1.17f, -28f);

	/// <summary>
	/// Builds the base slot item, one follower item per follower slot and the unit menu from
	/// prefabs, and hides them until a base is chosen. Every stock item is switched to show its
	/// protagonist, in-deck and explore state.
	/// </summary>
	protected override void Awake ()
	{
		base.Awake();

		// The stock count caption is found as a sibling named "TextStock" under the parent of
		// m_LabelUnitNum.
		var CountInfo = this.m_LabelUnitNum.transform.parent;
		var tips_label2 = CountInfo.FindChild ("TextStock").gameObject.GetComponent<UILabel> ();
		tips_label2.text = Singleton<MessageManager>.I.GetLocallizeMessage( Message.Localize_msg.UI_UnitCoopList );

		const string objname = "Resources_CN/UI/Prefabs/UI_UnitListItemML";

		GameObject unit_baseo = Instantiate(Resources.Load (objname)) as GameObject;
		unit_baseo.transform.parent = m_BaseSlotUnit.transform;
		unit_baseo.transform.localScale = Vector3.one;
		// Vector3.back offsets the instantiated item one unit along -z inside its slot.
		unit_baseo.transform.localPosition = Vector3.back;

		UI_UnitListItem item_base = unit_baseo.GetComponent<UI_UnitListItem>();
		m_BaseUnitListItem = item_base;
		this.m_BaseUnitListItem.gameObject.SetActive (false);

		// Select pairs each slot with its index, so the follower item for slot i lands at
		// m_FollowerSelectUnitListItems[i].
		foreach( var data in m_FollowerSlotUnits.Select((v, i) => new { v, i }) )
		{
			const string objname1 = "Resources_CN/UI/Prefabs/UI_UnitListItemMF";

			GameObject flw_unit = Instantiate(Resources.Load (objname1)) as GameObject;
			flw_unit.transform.parent = m_FollowerSlotUnits[data.i].transform;
			flw_unit.transform.localScale = Vector3.one;
			flw_unit.transform.localPosition = Vector3.back;

			UI_UnitListItemMF item_flw = flw_unit.GetComponent<UI_UnitListItemMF>();
			item_flw.gameObject.SetActive (false);
			m_FollowerSelectUnitListItems[data.i] = item_flw;
		}

		// Follower slots stay hidden until a base exists. UpdateBaseItem then draws the base slot
		// for whatever m_BaseUnit holds.
		this.m_FollowerSlotsObject.SetActive (false);
		this.UpdateBaseItem ();

		// ユニットメニューの作成
		{
			const string objname2 = "UI/Prefabs/UI_UnitMenu";
			var			newObj = Instantiate(Resources.Load(objname2)) as GameObject;
			newObj.transform.parent		= this.transform;
			newObj.transform.localScale	= Vector3.one;
			newObj.transform.localPosition = Vector3.zero;
			m_UnitMenu = newObj.GetComponent<UI_UnitMenu>();
			m_UnitMenu.gameObject.SetActive(false);

			// ストック側は、全てが選択できる状態で表示
			foreach( var item in m_StockUnitListItems)
			{
				// Stock items are cast to UI_UnitListItem_Valet so that the masks and the explore
				// flag can be set on them.
				var valetItem		= item as UI_UnitListItem_Valet;
				valetItem.EnabelProtagonistMask	( true );
				valetItem.EnableInDeckMask		( true );
				valetItem.EnableExplore			= true;
			}
		}
	}

	/// <summary>
	/// Opening sequence. It resets the selection and redraws, slides the stock list up from y -1280
	/// and the base slot down from 1280 (0.1 s later), and may open the help during the tutorial.
	/// After 0.5 s it loads and walks the base character, waits 0.5 s more, then brings in the
	/// follower slots.
	/// </summary>
	protected override IEnumerator OpenImp()
	{
		//選択中のユニットとフォロワーの情報
		m_BaseUnit = null;
		m_FollowerSelectUnits = new UnitModel.Param[2];
		UpdateBaseItem();
		UpdateFollowerItems();

		//ユニットストックリストの更新
		UpdateStockItems();

		//フォロワースロットアイテム移動させておく
		MoveOutFollowerSlotItems();

		//移動
		m_UnitsStock.transform.localPosition = new Vector3( 0.0f, -1280.0f );
		iTween.MoveTo( m_UnitsStock, iTween.Hash(
			"y"           ,       0.0f,
			"islocal"     , true      ,
			"time"        ,       0.5f,
			"easetype"    ,       iTween.EaseType.easeInOutQuart
		) );
		this.m_BaseSlotItem.transform.localPosition = new Vector3 ( 0.0f, 1280.0f );
		iTween.MoveTo( m_BaseSlotItem, iTween.Hash(
			"y"           ,       0.0f,
			"islocal"     , true      ,
			"time"        ,       0.5f,
			"delay"       ,       0.1f,
			"easetype"    ,       iTween.EaseType.easeInOutQuart
		) );

		if( Singleton<GlobalDataManager>.I.m_Player.status.IsInRetinueToturial == true )
		{
			OnHelpEvent ();
		}

		yield return new WaitForSeconds(0.5f);

		// 3D表示の更新
		bool load = true;
		// The callback clears the flag, and the loop below polls it once per frame, so nothing
		// continues until the character load finishes.
		LoadAsyncCharacter( new UnitModel.Param[]{ m_BaseUnit }, ()=>{load = false;} );
		while( load == true )
		{
			yield return new WaitForEndOfFrame();
		}
		// m_CharacterInfos[0] is the entry added by SetDeckNo.
		WalkCharacter( this.m_CharacterInfos[0], PosBaseChara, 0.5f );

		yield return new WaitForSeconds(0.5f);

		//フォロワーアイテムを登場させる
		this.MoveInFollowerSlotItems ();

		// ボタン種の有効無効を切り替える
		EnableOverAll( false );
	}

	/// <summary>
	/// Ignores deckNo and appends one CharacterInfo with an empty "CharacterParent" object under
	/// OutGameManager. Only entry 0 of m_CharacterInfos is read by this class.
	/// </summary>
	protected override void SetDeckNo(int deckNo)
	{
		CharacterInfo info = new CharacterInfo();

		// ユニット表示のヘルパー作成
		GameObject helper = new GameObject();
		helper.transform.parent		= OutGameManager.I.transform;
		helper.transform.localScale = Vector3.one;
		helper.transform.localPosition = Vector3.zero;
		helper.name					= "CharacterParent";
		info.m_CharacterParent		= helper;
		
		this.m_CharacterInfos.Add( info );
	}

	/// <summary>
	/// Left empty so that deck switching has no effect on this screen.
	/// </summary>
	protected override void ChangeDeck(int deckNo)
	{
	}

	/// <summary>
	/// Sums the card cost of the filled follower slots, skipping nulls, and compares it with the
	/// player's maxCost; the base unit's cost is not added. Example: costs 12 and 8 against a max
	/// of 20 gives true, and 12 and 9 gives false.
	/// </summary>
	protected bool			IsValidCost()
	{
		int													def_cost;
		int													cost = 0;

		def_cost = Singleton<GlobalDataManager>.I.m_Player.status.maxCost;

		foreach( var unit in m_FollowerSelectUnits )
		{
			if (unit != null)
			{
				cost += unit.Card.cost;
			}
		}
		return cost <= def_cost;
	}

	/// <summary>
	/// Returns the first failing check in this order: already the base, already a follower, then in
	/// the explore deck. Only a fully clear item returns Error.None.
	/// </summary>
	protected override Error			IsSelectableItem( UI_UnitListItem item )
	{
		if (IsBasedUnitItem(item))
		{
			return Error.AlreadyBased;
		}
		if (IsFollowerUnitItem(item))
		{
			return Error.AlreadySelected;
		}
		if (item.m_Unit.Card.IsInExploreDeck)
		{
			return Error.IsInExplore;
		}
		return Error.None;
	}

	/// <summary>
	/// Matches by UeId rather than by reference, so a stock item and a slot item that show the same
	/// unit both count as the follower.
	/// </summary>
	protected virtual bool			IsFollowerUnitItem( UI_UnitListItem item )
	{
		if (null == item)
		{
			return false;
		}
		int													index = System.Array.FindIndex( m_FollowerSelectUnits, o => (o != null && o.UeId == item.m_Unit.UeId) );
		return index >= 0;
	}

	/// <summary>
	/// Reports unsaved edits. Each saved retinue slot's RetinueCardId is compared with the UcId of
	/// the selection at the same index, with an empty slot counting as 0; retinues past the
	/// selection length are ignored. Example: saved [A, 0] against selected [A, B] differs at slot
	/// 1, so the result is true.
	/// </summary>
	public virtual bool 			IsChanged()
	{
		if( this.m_BaseUnit == null )
		{
			return false;
		}

		var retinues = this.m_BaseUnit.FollowersInfo.retinues;
		bool isChange = retinues
			.Select( (v,i) => new {v, i} )
			.Where( u => u.i < this.m_FollowerSelectUnits.Count<UnitModel.Param>() )
			.Where( u => u.v.RetinueCardId != ( m_FollowerSelectUnits[u.i] == null ? 0: m_FollowerSelectUnits[u.i].UcId ) )
			.Count() > 0;

		// A base that itself follows other units always counts as changed, whatever the slots
		// hold.
		bool isFollowOther = this.m_BaseUnit.FollowersInfo.IsFollowOthers;

		return ( isChange || isFollowOther ) ? true : false;
	}

	/// <summary>
	/// With unsaved edits, asks whether to keep them and closes with the answer as isDecide.
	/// Otherwise it closes as a cancel.
	/// </summary>
	public void 					OnCancelEvent()
	{
		if( this.IsChanged() == true )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SAVE_CHANGE), sel => { this.Close(sel==Dialog.Result.Yes); } );
		}
		else
		{
			Close( false );
		}
	}

	/// <summary>
	/// EnableOverAll(true) holds while the help notification is open. Closing the notification
	/// restores it and, if the retinue tutorial is still active, sends the tutorial request.
	/// </summary>
	public void 					OnHelpEvent()
	{
		this.EnableOverAll( true );
		Singleton<NotificationManager>.I.Open(GlobalDataManager.NotificationUrl_FollowerHelp, ret => { this.EnableOverAll( false ); if( Singleton<GlobalDataManager>.I.m_Player.status.IsInRetinueToturial == true ) { this.RequestRetinueTutorial(); } }, false);
	}

	/// <summary>
	/// Hides the menu and calls Clear before notifying. m_OnClose receives the base only when
	/// isDecide, but it always receives the follower array, so a null base is what marks a cancel.
	/// </summary>
	public override void			Close( bool isDecide )
	{
		if( m_UnitMenu != null )
		{
			m_UnitMenu.gameObject.SetActive( false );
		}

		Clear();

		if( null != m_OnClose )
		{
			m_OnClose.Invoke( isDecide ? m_BaseUnit : null, m_FollowerSelectUnits );
		}
	}

	/// <summary>ボタンイベント</summary>
	public override void 			OnButtonEvent( string message )
	{
		switch( message )
		{
		//決定ボタン
		case "Button Decide":
			// Saves through the server first. Close runs only from the success callback, and
			// failures go to the retry dialog instead.
			RequestFollowerUpdate( this.m_BaseUnit, this.m_FollowerSelectUnits, ret => { this.Close( ret ); } );
			break;

		//キャンセルボタン
		case "Button Cancel":
			this.OnCancelEvent();
			break;

		//ヘルプボタン
		case "HelpBtn":
			this.OnHelpEvent();
			break;

		// フォロワー選択の無効スロットがタッチ（タッチしたら表示）
		case "FollowerDisable0":
			// The catch swallows an index outside m_FollowerSelectDisableItems. The tip is placed
			// at the tapped slot's height.
			try
			{
				ShowOpenSlotTips( m_FollowerSelectDisableItems[0].transform.localPosition.y );
			}
			catch( System.ArgumentOutOfRangeException )
			{
				// Do nothing.
			}
			break;
		case "FollowerDisable1":
			try
			{
				ShowOpenSlotTips( m_FollowerSelectDisableItems[1].transform.localPosition.y );
			}
			catch( System.ArgumentOutOfRangeException )
			{
				// Do nothing.
			}
			break;

		// フォロワースロットの成長ボタン
		case "FollowerSoltUpgradeButton0":
			try
			{
				// Opens the upgrade flow for the base's first retinue slot. The second button does
				// the same for slot 1.
				ShowUpgradeSlotDialog( m_BaseUnit.FollowersInfo.retinues[0] );
			}
			catch( System.ArgumentOutOfRangeException )
			{
				// Do nothing.
			}
			break;
		case "FollowerSoltUpgradeButton1":
			try
			{
				ShowUpgradeSlotDialog( m_BaseUnit.FollowersInfo.retinues[1] );
			}
			catch( System.ArgumentOutOfRangeException )
			{
				// Do nothing.
			}
			break;
		default:
			base.OnButtonEvent( message );
			break;
		}
	}

	/// <summary>
	/// Opens the unit menu for the tapped unit. The weapon-edit and enhance-tree actions hide this
	/// screen and pass resume, which calls ShowObjects when the other screen returns. The handlers
	/// are reassigned on every tap so they capture the current item.
	/// </summary>
	protected override void		OnClickItem			( UI_UnitListItem item )
	{
		System.Action					resume			= () => this.ShowObjects();
		System.Action<UI_UnitMenu>		actDisable		= menu => menu.gameObject.SetActive( false );
		System.Action<UI_UnitMenu>		actWeaponEdit	= menu =>
														{
															if(null != m_OpenWeaponEdit)
															{
																menu.gameObject.SetActive( false );
																this.HideObjects();
																m_OpenWeaponEdit.Invoke( item.m_Unit, resume );
															}
														};
		System.Action<UI_UnitMenu>		actOpenEnhance	= menu =>
														{
															if(null != m_OpenSoulTree)
															{
																menu.gameObject.SetActive( false );
																this.HideObjects();
																m_OpenSoulTree.Invoke( item.m_Unit, resume );
															}
														};

		// ユニットメニュー表示
		this.m_UnitMenu.gameObject.SetActive( true );
		this.m_UnitMenu.m_OnClickWeaponChange		= actWeaponEdit;
		this.m_UnitMenu.m_OnClickShowEnhanceTree	= actOpenEnhance;
		this.m_UnitMenu.m_OnClose					= actDisable;
		this.m_UnitMenu.Open(item.m_Unit, false);
		
		// The follower skill section is shown only when the unit has at least one raw follower
		// skill entry.
		this.m_UnitMenu.m_FollowerSkill.SetActive(item.m_Unit.FollowersInfo.fRawSkillInfos.Count > 0);
	}

	/// <summary>
	/// After the base class shows its objects, the character parent is reactivated, and the
	/// team-edit animation is reattached and replayed on the character.
	/// </summary>
	protected override void 	ShowObjects		()
	{
		base.ShowObjects();

		CharacterInfo			info0;

		info0 = m_CharacterInfos[0];
		if (null != info0)
		{
			info0.m_CharacterParent.gameObject.SetActive( true );
			if( info0.m_Character != null )
			{
				Singleton<CharacterManager>.I.AttachPlayerAnimationTeamEdit( info0.m_Character ); //基本ステートを変更
				info0.m_Character.PlayCurrentMotion();
			}
		}
	}

	/// <summary>
	/// Hides the character parent that ShowObjects turns back on.
	/// </summary>
	protected override void		HideObjects()
	{
		base.HideObjects();

		CharacterInfo			info0;

		info0 = m_CharacterInfos[0];
		if (null != info0)
		{
			info0.m_CharacterParent.gameObject.SetActive( false );
		}
	}

	/// <summary>
	/// A drop is accepted on any object whose name is in this set, or on any target at all while
	/// m_StartDraggingObject is set. The names must match the scene objects exactly.
	/// </summary>
	public bool					DropItemAllowed			( GameObject target )
	{
		var reciver = new HashSet<string>
		{
			"UI_UnitListItem",
			"Empty0",
			"FollowerEmpty0",
			"FollowerEmpty1",
			"StockUnitWindow",
		};
		
		return reciver.Contains( target.name ) || ( null != m_StartDraggingObject );
	}

	/// <summary>
	/// Routes a drop by target. "Empty0" sets the base, "FollowerEmpty0/1" start the follower
	/// checks for that slot, "StockUnitWindow" does nothing, and the remaining targets are handled
	/// only while m_StartDraggingObject is set.
	/// </summary>
	protected override void		OnDropItem		( UI_UnitListItem item, GameObject target )
	{
		// ストックをドラッグ中ならば
		if (null != m_StartDraggingObject && m_StartDraggingObject.name.Contains("UI_UnitListItem"))
		{
			return;
		}

		// ベースのアイテムにドロップ(入替)
		if (target.name == "Empty0")
		{
			Error		error = this.SetBaseUnit( item );
			this.ShowErrorDialog( error );
		}
		// フォロワー0のアイテムにドロップ(入替 or 新規)
		else if (target.name == "FollowerEmpty0")
		{
			// sindex -1 means the unit does not come from another follower slot, so the slot's
			// current follower is simply replaced.
			Error		error = this.CheckFollowerUnit( -1, 0, item, UI_UnitFollowerEditList.CheckFollowerStep.CheckBegan );
			this.ShowErrorDialog( error );
		}
		// フォロワー1のアイテムにドロップ(入替 or 新規)
		else if (target.name == "FollowerEmpty1")
		{
			Error		error = this.CheckFollowerUnit( -1, 1, item, UI_UnitFollowerEditList.CheckFollowerStep.CheckBegan );
			this.ShowErrorDialog( error );
		}
		// ユニットストックの空フィールドにドロップ(削除)
		else if (target.name == "StockUnitWindow")
		{
		}
		// それ以外
		else if( null != m_StartDraggingObject )
		{
			// ベースユニット(入替)
			if (target == m_BaseUnitListItem.gameObject)
			{
				// Replacing the base with unsaved edits first asks to save. On Yes it saves,
				// reloads m_StockUnits from the current deck and sets the new base. On No nothing
				// changes.
				if( this.IsChanged() == true )
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SAVE_CHANGE),
					self =>
					{
						if( self == Dialog.Result.Yes )
						{
							RequestFollowerUpdate( this.m_BaseUnit, this.m_FollowerSelectUnits, ret => { if( ret == true ) {  this.m_StockUnits = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units; Error error = this.SetBaseUnit( item ); } } );
						}
					} );
				}
				else
				{
					Error		error = this.SetBaseUnit( item );
					this.ShowErrorDialog( error );
				}
			}
			// フォロワーアイテムにドロップ(入替)
			else    
			{
				// Finds the follower slot item whose GameObject is the drop target. A miss leaves
				// dstitem null and nothing happens.
				var						selected = from i in m_FollowerSelectUnitListItems
									where i.gameObject == target
									select i;
				UI_UnitListItemMF       dstitem = selected.FirstOrDefault();
				
				if (dstitem != null)
				{
					Error		error = this.ExchangeFollowerUnit( item, dstitem );
					this.ShowErrorDialog( error );
				}
			}
		}
	}

	/// <summary>
	/// For a unit that follows others, the first call only shows a prompt and returns None at once.
	/// Yes sets isSetAFollowerAsBase and calls again, which skips the prompt. Dropping the current
	/// base again changes nothing.
	/// </summary>
	protected virtual Error		SetBaseUnit( UI_UnitListItem item )
	{
		if( item.m_Unit.FollowersInfo.IsFollowOthers == true && isSetAFollowerAsBase == false )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SET_FOLLOWER_TO_BASE),
				self =>
				{
					if( self == Dialog.Result.Yes )
					{
						this.isSetAFollowerAsBase = true;
						this.SetBaseUnit( item );
					}
				}
			);

			return Error.None;
		}

		if( IsBasedUnitItem(item) )
		{
			return Error.None;
		}

		// ベースのユニットを変更
		this.m_BaseUnit = item.m_Unit;

		// フォロワーユニットを変更
		for (int i = 0; i < m_FollowerSelectUnits.Length; ++i)
		{
			// Preloads the new base's saved followers by index. ElementAtOrDefault yields null
			// past the end, so one saved follower gives [U, null].
			m_FollowerSelectUnits[i] = item.m_Unit.FollowersInfo.fUnits.ElementAtOrDefault( i );
		}

		// 更新
		UpdateStockItems();
		UpdateBaseItem();
		UpdateFollowerItems();
		// The appear voice is loaded and played only after the character finishes loading.
		UpdateCharacter( () =>
		{
			// ボイス
			StartCoroutine(Singleton<SoundManager>.I.LoadAsyncVoice( item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear, 
				a => { 
					Singleton<SoundManager>.I.PlayVoice( item.m_Unit.Card.cardId, SoundManager.VoiceType.Appear ); } ) );
		} );

		// サウンド
		Singleton<SoundManager>.I.Play   (SoundManager.SE.set);
		
		if (null != m_OnSetSelectUnit)
		{
			m_OnSetSelectUnit.Invoke( item );
		}
        this.isSetAFollowerAsBase = false;
		
		return Error.None;
	}

	/// <summary>
	/// Loads the character for m_BaseUnit. On completion it moves entry 0's parent to PosBaseChara
	/// and then runs onComplete.
	/// </summary>
	protected override void					UpdateCharacter( System.Action onComplete = null )
	{
		LoadAsyncCharacter( new UnitModel.Param[]{ this.m_BaseUnit }, ()=>{ var info = m_CharacterInfos[0]; if( null != info ) info.m_CharacterParent.transform.localPosition = PosBaseChara; if(null != onComplete) onComplete(); }
		);
	}

	/// <summary>
	/// Each call evaluates one step. If the step's condition holds, it shows a dialog and returns
	/// None; the OK dialogs (protagonist, rarity) end the chain without assigning, while the YesNo
	/// dialogs resume at the next step on Yes. If the condition does not hold, the method recurses
	/// with the next step, and CheckDone assigns. Only IsSelectableItem failures come back as an
	/// error.
	/// </summary>
	protected virtual Error		CheckFollowerUnit( int sindex, int dindex, UI_UnitListItem item, CheckFollowerStep step )
	{
		Error error;

		// 選択中の確認(最初のみ)
		if( step == CheckFollowerStep.CheckBegan )
		{
			if ((error = IsSelectableItem(item)) != Error.None)
			{
				return error;
			}
		}

		// 成長してランクアップしたユニットはフォロワー表示できない
		int level_up = Mathf.Min(1, item.m_Unit.Card.evolveStep);

		// 自分ユニットの選択なら
		if( step == CheckFollowerStep.CheckIsProtagonist && ( item.m_Unit.IsProtagonist() == true ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_IS_PROTAGONIST), null );
			return Error.None;
		}
		// フォロワースロットよりランクが高かったら
		else if (step == CheckFollowerStep.CheckRarity && ((item.m_Unit.Card.rar - level_up) > m_BaseUnit.FollowersInfo.retinues[dindex].rarity) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.OK, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_NO_RARITY), null );
			return Error.None;
		}
		// デッキ内なら
		else if( step == CheckFollowerStep.CheckInDeck && item.m_Unit.IsInTheDeck() == true )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_IN_DECK), self => 
            {
			    if( self == Dialog.Result.Yes )
			    {
                    // ++step advances the captured step before the call, so the check resumes just
                    // after this one.
                    CheckFollowerUnit( sindex, dindex, item, ++step );
			    }
            } );
			return Error.None;
		}
		// ベースユニットがフォロワーを持っている
		else if( step == CheckFollowerStep.CheckHasFollower && item.m_Unit.FollowersInfo.RetinuesCount > 0 )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_SET_BASE_TO_FOLLOWER), 
				self => 
				{
					if( self == Dialog.Result.Yes ) { CheckFollowerUnit( sindex, dindex, item, ++step ); } }
        	);
			return Error.None;
		}
		// ベースユニットのサポートするタイプか
		else if( step == CheckFollowerStep.CheckSupportType && ( item.m_Unit.FollowersInfo.myMainSkill.IsValidWeaponType(this.m_BaseUnit.Card.WeaponType) == false ) )
		{
			Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_TYPE_NOT_SUPPORT), 
				self => 
				{
					if( self == Dialog.Result.Yes ) { CheckFollowerUnit( sindex, dindex, item, ++step ); } }
			);
			return Error.None;
		}
		// すべてのチェックをクリアしたらフォロワーとして確定（有効枠に指定可能か判定はまた別）
		else if( step == CheckFollowerStep.CheckDone )
		{
			SetFollowerUnit( sindex, dindex, item );
			return Error.None;
		}

		return CheckFollowerUnit( sindex, dindex, item, ++step );
	}

	/// <summary>
	/// Places the unit at dindex. When sindex is 0 or more, the previous occupant of dindex moves
	/// to sindex; when sindex is -1, that occupant leaves the selection. Example: [A, B] with A
	/// moved from 0 to 1 becomes [B, A].
	/// </summary>
	protected virtual void		SetFollowerUnit( int sindex, int dindex, UI_UnitListItem item )
	{
		// 入れ替え用
		UnitModel.Param     tmp = m_FollowerSelectUnits[dindex];

		// フォロワーユニットを変更
		m_FollowerSelectUnits[dindex] = item.m_Unit;

		if (sindex >= 0)
		{
			m_FollowerSelectUnits[sindex] = tmp;
		}

		// 更新
		UpdateStockItems();
		UpdateFollowerItems();

		// サウンド
		Singleton<SoundManager>.I.Play   (SoundManager.SE.set);
		
		if (null != m_OnSetSelectUnit)
		{
			m_OnSetSelectUnit.Invoke( item );
		}
	}

	/// <summary>
	/// Toggles between two states. With no base, it shows the empty slot, the description and the
	/// first tip. With a base, it opens the base item and reattaches its press, release and
	/// drag-out handlers.
	/// </summary>
	protected virtual void		UpdateBaseItem()
	{
		if (m_BaseUnit == null)
		{
			m_BaseSlotUnit.gameObject.SetActive( false );
			m_BaseSelectEmptyItem.gameObject.SetActive( true );
			this.m_BaseUnitListItem.gameObject.SetActive( false );
			m_BaseUnitDesc.gameObject.SetActive( true );

			this.m_TipsLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_TIPS1);
		}
		else
		{
			m_BaseSlotUnit.gameObject.SetActive( true );
			m_BaseSelectEmptyItem.gameObject.SetActive( false );
			m_BaseUnitDesc.gameObject.SetActive( false );
			this.m_BaseUnitListItem.gameObject.SetActive( true );

			m_BaseUnitListItem.Open( m_BaseUnit, this.SelectItemShowType, isShowMark: false);
			m_BaseUnitListItem.m_OnRelease		= OnRelease;
			m_BaseUnitListItem.m_OnDragOut		= this.OnDragOut;
			m_BaseUnitListItem.m_OnPress		= this.OnPress;

			this.m_TipsLabel.text = Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_TIPS2);
		}
	}

	/// <summary>
	/// The base unit's follower slots: hidden with no base; else each slot shows its follower, or
	/// an empty item when the slot is open and a locked one when not, and its upgrade button while
	/// the slot can be upgraded.
	/// </summary>
	protected virtual void		UpdateFollowerItems()
	{
		this.m_FollowerSlotsObject.SetActive( m_BaseUnit != null );
		if (m_BaseUnit == null)
		{
			return;
		}

		for (int i = 0; i < m_FollowerSelectUnits.Length; ++i)
		{
			// A base with fewer retinues than slots yields null here, and that slot is drawn as
			// locked.
			RetinueModel.Param retinue = m_BaseUnit.FollowersInfo.retinues.ElementAtOrDefault( i );
			bool isOpen = retinue != null && retinue.IsOpen();
			UnitModel.Param unit = m_FollowerSelectUnits[i];
			UI_UnitListItemMF item = m_FollowerSelectUnitListItems[i];

			item.gameObject.SetActive( unit != null );
			if (unit != null)
			{
				item.Open( unit, this.SelectItemShowType, false, retinue );
				item.m_OnRelease	= OnRelease;
				item.m_OnDragOut	= this.OnDragOut;
				item.m_OnPress		= this.OnPress;
			}
			// The empty placeholder appears only for an open, unfilled slot. The locked
			// placeholder depends only on whether the slot is open.
			m_FollowerSelectEmptyItems[i].SetActive( unit == null && isOpen );
			m_FollowerSelectDisableItems[i].SetActive( !isOpen );
			m_FollowerSoltUpgradeButton[i].gameObject.SetActive( retinue != null && retinue.CanUpgrade() );
		}
	}

	/// <summary>
	/// dst must currently hold a follower, matched by UeId, or the result is Unknown. If src is
	/// also a follower, srcidx lets SetFollowerUnit swap the two; otherwise src replaces dst. The
	/// checks run from CheckBegan against src.
	/// </summary>
	protected virtual Error		ExchangeFollowerUnit( UI_UnitListItem src, UI_UnitListItem dst )
	{
		if (null == src || null == dst)
		{
			return Error.Unknown;
		}
		if (IsBasedUnitItem(src))
		{
			return Error.AlreadyBased;
		}

		int													srcidx = System.Array.FindIndex( m_FollowerSelectUnits, o => (o != null && o.UeId == src.m_Unit.UeId) );
		int													dstidx = System.Array.FindIndex( m_FollowerSelectUnits, o => (o != null && o.UeId == dst.m_Unit.UeId) );
		if (dstidx < 0)
		{
			return Error.Unknown;
		}

		return CheckFollowerUnit(srcidx, dstidx, src, CheckFollowerStep.CheckBegan );
	}

	protected override void		OnDragOut( UI_UnitListItem item )
	{
		// The gesture is ignored when the drag began on this same item and no drag callback is
		// set.
		bool dragStartInside = (this.m_DraggingUnit == item) && (this.m_OnDragging == null);
		if( dragStartInside == false )
		{
			Vector2		diff = this.m_SwipStartPos - this.m_DraggingPos;

			// A removal needs the start y to exceed the current y by more than 20 while horizontal
			// drift stays under 160. Example: start (100, 300) and current (150, 250) give diff
			// (-50, 50), which qualifies.
			if( 20 < diff.y && 160 > Mathf.Abs(diff.x))
			{
				// フォロワーの親中
				if (item.name.Contains("UI_UnitListItemML"))
				{
					// Removing the base also hides the slot-unlock tip once the removal coroutine
					// reports success.
					RemoveBaseUnit( item, ret => { if( ret == true ) { this.m_SlotTips.alpha = 0; } } );
				}
				// フォロワー中
				else if (item.name.Contains("UI_UnitListItemMF"))
				{
					RemoveFollowerUnit( item, ret => { });
				}
			}
		}
	}

	/// <summary>
	/// Clears the base and both followers right away, then lets the coroutine animate and redraw. A
	/// null item reports false and changes nothing.
	/// </summary>
	protected virtual void		RemoveBaseUnit( UI_UnitListItem item, System.Action<bool> onComplete )
	{
		if (null == item)
		{
			if( onComplete != null ) onComplete(false);
			return;
		}

		//ベースにあるユニットを取る
		m_BaseUnit = null;
		m_FollowerSelectUnits = new UnitModel.Param[2];

		StartCoroutine( RemoveBaseUnitAction(item, onComplete) );
	}
	
	protected IEnumerator		RemoveBaseUnitAction( UI_UnitListItem item, System.Action<bool> onComplete )
	{
		var delay = 0.2F;
		// When the item starts its change animation, the redraw waits 0.2 s so the animation plays
		// on the still-visible item.
		if (item.PlayChangUnitActing(delay, -160))
		{
			yield return new WaitForSeconds(0.2F);
		}

		//ユニットストックリストの更新
		UpdateStockItems();

		//ユニット表示を削除
		UpdateBaseItem();

		//フォロワー表示を削除
		UpdateFollowerItems();

		//キャラクター表示を削除
		UpdateCharacter(null);

        // サウンド
        Singleton<SoundManager>.I.Play(SoundManager.SE.off);

		if (null != onComplete)
		{
			onComplete.Invoke(true);
		}
	}

	/// <summary>
	/// Empties only the follower slot whose unit has the same UeId. An item not found in the
	/// selection reports false.
	/// </summary>
	protected virtual void		RemoveFollowerUnit( UI_UnitListItem item, System.Action<bool> onComplete )
	{
		if (null == item)
		{
			if( onComplete != null ) onComplete(false);
			return;
		}

		int				index = System.Array.FindIndex( m_FollowerSelectUnits, o => (o != null && o.UeId == item.m_Unit.UeId) );
		if (index < 0)
		{
			if( onComplete != null ) onComplete(false);
			return;
		}

		// フォロワーを取る
		m_FollowerSelectUnits[index] = null;
		
		StartCoroutine(RemoveFollowerUnitAction(item, onComplete));
	}

	protected IEnumerator		RemoveFollowerUnitAction( UI_UnitListItem item, System.Action<bool> onComplete )
	{
		var delay = 0.2F;
		if (item.PlayChangUnitActing(delay, -85))
		{
			yield return new WaitForSeconds(0.2F);
		}
		
		//ユニットストックリストの更新
		UpdateStockItems();
		
		//フォロワー表示を削除
		UpdateFollowerItems();

        // サウンド
        Singleton<SoundManager>.I.Play(SoundManager.SE.off);

		if (null != onComplete)
		{
			onComplete.Invoke(true);
		}
	}

	/// <summary>
	/// Only a base unit is required; the follower slots may stay empty.
	/// </summary>
	protected override bool		IsValidSelectUnits()
	{
		return m_BaseUnit != null;
	}

	/// <summary>
	/// Parks every follower slot at y 1280 so that MoveInFollowerSlotItems can slide them in.
	/// </summary>
	private void				MoveOutFollowerSlotItems()
	{
		for( int i = 0; i < m_FollowerSlotItems.Count; ++i )
		{
			m_FollowerSlotItems[i].transform.localPosition = new Vector3( 0.0f, 1280.0f );
		}
	}

	/// <summary>
	/// Slot i moves to y 150 - 150*i, with a delay of (Count - i - 1) * 0.1 s. For three slots the
	/// targets are 150, 0 and -150 and the delays are 0.2, 0.1 and 0 s, so the lowest slot starts
	/// first.
	/// </summary>
	private void				MoveInFollowerSlotItems()
	{
		for( int i = 0; i < m_FollowerSlotItems.Count; ++i )
		{
			iTween.MoveTo( m_FollowerSlotItems[i], iTween.Hash(
			"y"         , 150.0f - 150.0f * i,
			"islocal"   , true      ,
			"time"      , 0.5f      ,
			"delay"     , (m_FollowerSlotItems.Count - i - 1) * 0.1f,
			"easetype"  , iTween.EaseType.easeInOutQuart
			) );
		}
	}

	/// <summary>
	/// Sends the base ucId and both follower ucIds, using "0" for an empty slot. Input stays
	/// blocked by FrontalCollider until a success response arrives. On failure, Yes retries with
	/// the same arguments and No goes to the Fatal scene.
	/// </summary>
	public void						RequestFollowerUpdate( UnitModel.Param based, UnitModel.Param[] units, System.Action<bool> onComplete )
	{
		RetinueUpdateSendParam       send = new RetinueUpdateSendParam();
		send.cardid   = based.ucId;
		send.retinue1 = units[0] != null ? units[0].ucId : "0";
		send.retinue2 = units[1] != null ? units[1].ucId : "0";

		// 通信中のコライダを有効にして操作をブロック
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;

		Singleton<NetworkManager>.I.Request<RetinueUpdateSendParam, RetinueUpdateModel>( 
			RetinueUpdateModel.URL,
			send, 
			ret => 
			{
				App.Network.Error error = ret.Error;
				if (error == App.Network.Error.None)
				{
					Singleton<GlobalDataManager>.I.m_Player.decks = ret.result.decks;

					// pvp用のユニット情報を登録。
					Singleton<GlobalDataManager>.I.m_Player.pvp_deck = new DeckModel.Param();
					// pvp_deck is rebuilt from scratch from the response's entries.
					foreach (PVPModel.PVPItem.Target.Opp_Pvp_Deck pvp in ret.result.pvp_deck)
					{
						UnitModel.Param	unit = new UnitModel.Param();
						unit.ueId = pvp.ueid;
						unit.ucId = pvp.card_id;
						unit.uwId = pvp.weapon_id;
						unit.odrNo = pvp.order_id;

						Singleton<GlobalDataManager>.I.m_Player.pvp_deck.units.Add(unit);
					}

					var retinues = Singleton<GlobalDataManager>.I.m_Player.retinues;
					foreach( var follower in ret.result.retinues )
					{
						// Each returned retinue replaces the player's entry that has the same Id.
						int val = retinues.FindIndex( f => f.Id == follower.Id );
						retinues [ val ] = follower; 
					}

					Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();

					// onComplete runs before the blocking collider is lifted.
					if( onComplete != null) onComplete(true);
					
					// 通信中のコライダを無効にして操作をブロック解除
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, error, s => 
						{ 
							if( s == Dialog.Result.Yes) this.RequestFollowerUpdate( based, units, onComplete );
							else SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal );
						} 
					);
				}
			},
			string.Empty,
			0
		);
	}

	/// <summary>
	/// Sends an empty request. On success it sets tutorialRetinue to 1 and unblocks input; on
	/// failure it offers a retry or the Fatal scene, as RequestFollowerUpdate does.
	/// </summary>
	public void						RequestRetinueTutorial()
	{
		// 通信中のコライダを有効にして操作をブロック
		Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
		
		Singleton<NetworkManager>.I.Request<string, RetinueTutorialModel>(
			RetinueTutorialModel.URL,
			string.Empty, 
			ret => 
			{
				App.Network.Error error = ret.Error;
				if (error == App.Network.Error.None)
				{
					Singleton<GlobalDataManager>.I.m_Player.status.tutorialRetinue = 1;
					
					// 通信中のコライダを無効にして操作をブロック解除
					Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
				}
				else
				{
					Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, error, s => { if( s == Dialog.Result.Yes) this.RequestRetinueTutorial(); else SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal ); } );
				}
			},
			string.Empty,
			0 
		);
	}

	/// <summary>
	/// Completes any running fade by name first, so a repeated tap restarts the tip. The tip then
	/// moves to the tapped slot's y, becomes fully visible, and fades out over 0.3 s after a 2 s
	/// delay.
	/// </summary>
	protected virtual void		ShowOpenSlotTips( float y )
	{
		string key = "SlotTipsFadeOut";
		iTween.StopAndCompleteByName( m_SlotTips.gameObject, key );
		m_SlotTips.transform.localPosition = new Vector3( this.m_SlotTips.transform.localPosition.x, y, 0 );
		m_SlotTips.alpha = 1.0f;
		iTween.ValueTo( this.m_SlotTips.gameObject, iTween.Hash(
			"name", key,
			"from", 1,
			"to", 0,
			"time", 0.3f,
			"delay", 2,
			"onupdate", new System.Action<float>( delegate (float v) { this.m_SlotTips.alpha = v; } )
		) );
	}

	protected virtual void 		ShowUpgradeSlotDialog( RetinueModel.Param retinue )
	{
		if( !retinue.CanUpgrade() )	return;

		RetinueUpgradeSendParam lastSend = null;
		// Declared as null first so that the lambda can refer to itself in its retry path.
		// lastSend keeps the request actually sent so a retry resends the same parameters.
		System.Action<RetinueUpgradeModel> RequestUpgradeResult = null;
		RequestUpgradeResult = ret =>
		{
			App.Network.Error error = ret.Error;
			if (error == App.Network.Error.None)
			{
				Singleton<GlobalDataManager>.I.m_Player.stockItems = ret.result.items;

				var retinues = Singleton<GlobalDataManager>.I.m_Player.retinues;
				foreach( var follower in ret.result.retinues )
				{
					int val = retinues.FindIndex( f => f.Id == follower.Id );
					retinues [ val ] = follower; 
				}

				Singleton<GlobalDataManager>.I.m_Player.SetupRetinuesParam();

				// orderId counts from 1, so orderId 1 animates the slot at index 0.
				this.StartCoroutine( PlayUpgradeAnimation( retinue.orderId - 1 ) );

				// 必要ならクリスタルを更新
				if( ret.result.crystal != -1 )
				{
					Singleton<GlobalDataManager>.I.m_Player.status.crystal = ret.result.crystal;
				}
				
				// 通信中のコライダを無効にして操作をブロック解除
				Singleton<UIManager>.I.CommonUI.FrontalCollider = false;
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, error, s => { if( s == Dialog.Result.Yes) Singleton<NetworkManager>.I.Request<RetinueUpgradeSendParam, RetinueUpgradeModel>( RetinueUpgradeModel.URL, lastSend, RequestUpgradeResult, string.Empty, 0 ); else SceneManager.ChangeOutGame( OutGameManager.Scene.Fatal ); } );
			}
		};

		// 必要アイテム数
		int stockItemNum = 0;
		// Any parse or lookup failure leaves the item count at 0, which leads to the crystal path
		// below.
		try
		{
			stockItemNum = Singleton<GlobalDataManager>.I.m_Player.GetStockItemNum( int.Parse(Singleton<GlobalDataManager>.I.getGameSetting("RETINUE_UPGRADE_4_ITEM_ID")) );
		}
		catch( System.Exception ){}

		if( stockItemNum <= 0 )
		{
			// With no upgrade items, the crystal dialog is used, and the request carries
			// useCrystal 1 and the current crystal balance.
			Singleton<UIManager>.I.CommonUI.OpenFollowerUpgradeSlotDialog( () =>
			{
				// 通信中のコライダを有効にして操作をブロック
				Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
				
				RetinueUpgradeSendParam send = new RetinueUpgradeSendParam();
				send.cardid							= this.m_BaseUnit.ucId;
				send.orderid						= retinue.orderId;
				send.useCrystal						= 1;
				send.nowCrystal						= Singleton<GlobalDataManager>.I.m_Player.status.crystal;
				lastSend							= send;
				
				// 成長
				Singleton<NetworkManager>.I.Request<RetinueUpgradeSendParam, RetinueUpgradeModel>(
					RetinueUpgradeModel.URL,
					send,
					RequestUpgradeResult,
					string.Empty,
					0 
				);
			});

			return;
		}

		// The prompt is filled with the slot's next rarity (current rarity plus 1) and the owned
		// item count.
		Singleton<UIManager>.I.CommonUI.OpenDialog( Dialog.Type.YesNo, Color.white, string.Format( Singleton<MessageManager>.I.GetMessage(Message.Common_msg.FOLLOWER_UPGRADE_SOLOT), retinue.rarity + 1, stockItemNum ),
			self =>
			{
				if( self == Dialog.Result.Yes )
				{
					// 通信中のコライダを有効にして操作をブロック
					Singleton<UIManager>.I.CommonUI.FrontalCollider = true;
					
					RetinueUpgradeSendParam send = new RetinueUpgradeSendParam();
					send.cardid							= this.m_BaseUnit.ucId;
					send.orderid						= retinue.orderId;
					lastSend							= send;
					
					// 成長
					Singleton<NetworkManager>.I.Request<RetinueUpgradeSendParam, RetinueUpgradeModel>(
						RetinueUpgradeModel.URL,
						send, 
						RequestUpgradeResult,
						string.Empty,
						0 
					);
				}
			}
		);
	}

	/// <summary>
	/// Timeline of the upgrade effect. The effect shows, the button hides after 1 s, the jingle
	/// plays after another 0.5 s, the slots redraw 2.5 s later and the effect hides after 1.5 s
	/// more. index must be valid in both the animation and the button lists.
	/// </summary>
	private IEnumerator			PlayUpgradeAnimation( int index ) 
	{
		this.m_FollowerSoltUpgradeAnimation[index].SetActive( true );

		// オーラが眩しくなるまで待つ
		yield return new WaitForSeconds( 1.0f );

		// ボタンを非表示
		this.m_FollowerSoltUpgradeButton[index].gameObject.SetActive( false );

		// もうちょっと待つ
		yield return new WaitForSeconds( 0.5f );
        Singleton<SoundManager>.I.Play(SoundManager.JINGLE.Levelup, false);

        // 演出
		yield return new WaitForSeconds( 2.5f );

		// フォロワー更新
		UpdateFollowerItems();

		// 演出後の時間
		yield return new WaitForSeconds( 1.5f );

		this.m_FollowerSoltUpgradeAnimation[index].SetActive( false );
	}

	/// <summary>
	/// Sort and filter choices are read from and written to the common save data's unitEdit
	/// entries.
	/// </summary>
	protected override ConfigModel.Param.SortTypeCharacter	SortType
	{
		get{ return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType; }
		set{ Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value; }
	}
	
	protected override ConfigModel.Param.SortOrder	SortOrder
	{
		get{ return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder; }
		set{ Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value; }
	}
	
	protected override List<ConfigModel.Param.FilterTypeCharacter>	FilterTypes
	{
		get{ return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes; }
		set{ Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value; }
	}

	/// <summary>
	/// List items on this screen always show every parameter.
	/// </summary>
	protected override UI_UnitListItem.ParamShowType	SelectItemShowType
	{
		get { return UI_UnitListItem.ParamShowType.ALL; } 
	}

	/// <summary>
	/// Units in the explore deck cannot be pressed; OnDrop below applies the same rule to drops.
	/// </summary>
	protected override void		OnPress( UI_UnitListItem item )
	{
		// 探索中はタップ不可
		if( item.m_Unit.Card.IsInExploreDeck ) return;

		base.OnPress( item );
	}

	protected override void		OnDrop( UI_UnitListItem item )
	{
		// 探索中はドロップ不可
		if( item.m_Unit.Card.IsInExploreDeck ) return;

		base.OnDrop( item );
	}
}
