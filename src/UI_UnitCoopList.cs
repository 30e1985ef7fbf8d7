/*
 * A unit selection list for choosing one cooperating unit, built on UI_UnitSelectList. Awake
 * attaches a list item prefab to each slot. Open clears all selections, puts the given unit in
 * slot 0, opens the base list over the current deck's units and reports the first selected unit,
 * or null, through onClose. FilterUnit hides units that match the saved filter types or the
 * current quest's restriction. Units that follow another unit get a mask and ignore press and
 * drop. Sort and filter choices are read from and written to the unit edit fields of the common
 * save data.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

public class UI_UnitCoopList : UI_UnitSelectList
{
	protected override void Awake ()
	{
		base.Awake();

		// キャラクター設置の初期化
		foreach( var e in m_SlotUnits.Select((v, i) => new { v, i }) )
		{
			string p = "UI/Prefabs/UI_UnitListItemMP";
			var obj = GameObject.Instantiate( Resources.Load( p ) ) as GameObject;
			obj.transform.parent		= m_SlotUnits[ e.i ].transform;
			obj.transform.localScale	= Vector3.one;
			// Vector3.back moves the item one unit toward the camera, in front of the slot.
			obj.transform.localPosition	= Vector3.back;

			var ul = obj.GetComponent< UI_UnitListItem >();
			m_SelectUnitListItems[ e.i ] = ul;
		}
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy();

		// GC実行.
		Util.GCCollect();
	}

	/// <summary>
	/// キャラクターリストを開く
	/// </summary>
	public void Open(UnitModel.Param unit, Action<UnitModel.Param> onClose)
	{
		// ストック表示文言.
		UnityEngine.Transform parentTransform
			= m_LabelUnitNum.transform.parent;
		// Finds a child named "TextStock" next to the unit count label and gives it the localized
		// stock caption.
		var text_stock = parentTransform.FindChild( "TextStock" );
		text_stock.gameObject.GetComponent< UILabel >().text
			= Singleton< MessageManager>.I.GetLocallizeMessage
				( Message.Localize_msg.UI_UnitCoopList );

		// Clears every selection first so picks from an earlier opening do not carry over before
		// slot 0 is seeded.
		foreach(var e in m_SelectUnits.Select((v, i) => new { v, i}))
		{
			m_SelectUnits[ e.i ] = null;
		}
		m_SelectUnits[ 0 ] = unit;
		
		this.Open(Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units,
		          (based, selectUnits) => {
			if(onClose != null)
			{
				// The base list passes null when the selection is cancelled, which becomes
				// onClose(null); otherwise only the first selected unit is returned.
				if(selectUnits == null)
				{
					onClose(null);
				}
				else
				{
					onClose(selectUnits[0]);
				}
			}
		});
	}

	protected override bool FilterUnit (UnitModel.Param u)
	{
		// クエスト制限のフィルター。ユニーク武器のみ.
		bool bQuestRestrict = false;

		QuestModel.Param quest = Singleton<GlobalDataManager>.I.m_CurrentQuest;
		
		if (quest.restrict != null && quest.restrict.MainType > QuestRestrict.RestrictMainType.NONE)
		{
			DeckModel.Param pDeck;
			// WEAPON_UNIQUE_ONLY marks every unit as restricted here; any other restriction type
			// asks IsUnitRestricted, using a new empty deck.
			switch(quest.restrict.MainType)
			{
				case QuestRestrict.RestrictMainType.WEAPON_UNIQUE_ONLY:
					bQuestRestrict = true;
				break;
				default:
					pDeck = new DeckModel.Param();
					if( quest.restrict.IsUnitRestricted( u, pDeck ) )
						bQuestRestrict = true;
				break;
			}
		}

		// フィルター.
		return !( FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)u.Card.WeaponType)
			||	FilterTypes.Contains((ConfigModel.Param.FilterTypeCharacter)(u.Card.rarity + 11 - 1))
			||	bQuestRestrict );
	}

	protected override float GetPlayerScale()
	{
		return 2.0f;
	}
	
	/// <summary>
	/// 編成部隊のキャラ配置先を求める
	/// </summary>
	public override Vector3 GetDeckCharaPos(int index)
	{
		// Every index gets the same position, since a single unit is shown.
		return new Vector3(-1, -0.5f, -18);
	}

	/// <summary>
	/// 部隊が正常かどうかを返す
	/// </summary>
	protected override bool IsValidSelectUnits()
	{
		return ! IsEmptySelectUnits();
	}

	protected override void SetDeckNo(int deckNo)
	{
		// なにもしない
	}

	protected override void ChangeDeck(int deckNo)
	{
		// なにもしない
	}
	
	protected override void UpdateStockItems(bool bChange, float delay = 0f)
	{
		base.UpdateStockItems(bChange, delay);
		
		// ギルド魂.
		foreach( var item in m_StockUnitListItems )
		{
			// 非表示.
			if( ! item.gameObject.active ) continue;
			
			UnitModel.Param unit = item.m_Unit;
			// Only stock items that carry the Valet component can show the follower mask.
			var valetItem = item.GetComponent<UI_UnitListItem_Valet>();
			if(unit == null || valetItem == null)
			{
				continue;
			}

			if(unit.FollowersInfo.IsFollowOthers)
			{
				// NOTICE: SPECIALでフォロワーになった魂の場合、
				// 他キャラのフォロワーとして編成する事はできません (20150921)
				valetItem.ShowIsRetinueMask();
			}
		}
	}

	protected override void OnPress(UI_UnitListItem item)
	{
		// フォロワーの場合はタッチカットオフ.
		if( item.m_Unit.FollowersInfo.IsFollowOthers )
		{
			return;
		}

		base.OnPress(item);
	}

	protected override void OnDrop(UI_UnitListItem item)
	{
		// フォロワーの場合はタッチカットオフ.
		if( item.m_Unit.FollowersInfo.IsFollowOthers )
		{
			return;
		}
	
		base.OnDrop(item);
	}
	
	protected override Error IsSelectableItem(UI_UnitListItem item)
	{
		// Units currently out exploring cannot be selected.
		if(item.m_Unit.Card.IsInExplore)
		{
			// 探索中.
			return Error.IsInExplore;
		}
		
		return Error.None;
	}

	protected override ConfigModel.Param.SortTypeCharacter SortType {
		get {
			// Reads the unit edit sort type, and the setter writes it back, so a change persists
			// in the common save data.
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType;
		}
		set {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType = value;
		}
	}

	protected override ConfigModel.Param.SortOrder SortOrder {
		get {
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder;
		}
		set {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder = value;
		}
	}

	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes {
		get {
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes;
		}
		set {
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes = value;
		}
	}

	protected override UI_UnitListItem.ParamShowType SelectItemShowType
	{
		get {
			// Selected items show every parameter, unlike the None setting used elsewhere.
			return UI_UnitListItem.ParamShowType.ALL;
		}
	}
}
