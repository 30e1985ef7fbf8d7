/*
 * Lists the player's character debris in a paged grid and runs the synthesis flow for a tapped
 * entry. The sort key, sort order and filters are read from and written to debris-specific slots
 * in the common save data. Tapping an item loads that unit in a coroutine and replaces the shared
 * preview model m_CachedChara. It then opens UI_CharaDebrisSynthesis with PlaceDebrisSynthesis as
 * the confirm callback. On a successful combine request, that panel closes, the result panel shows
 * the same model, and the response is merged into the global player data; the result panel's OK
 * then reloads the debris data and reopens this page.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameInput;

public class UI_CharaDebrisPage : UI_SelectPageList
{
	#region SerializeFields
	[SerializeField] private UI_CharaDebrisSynthesis		m_CharaDebrisSynthesis;
	[SerializeField] private UI_CharaDebrisSynthesisSuc   m_SynthesisResult;
	#endregion

	#region Callbacks
	public Action						m_OnClose;
	public Action<DebrisCardModel>		m_OnClickItem;
	#endregion
	
	#region Variables
	private List<UI_DebrisCharaItem>	m_DebrisItem			= new List<UI_DebrisCharaItem>();
	private List<DebrisCardModel>		m_CardDebris			= new List<DebrisCardModel>();
	
	private Player						m_CachedChara;
	private UI_DebrisCharaItem			m_CurDebrisItem;
	
	private int							m_DisplayCount;
	#endregion

	#region implement UI_SelectPageList
	/// <summary>
	/// This and the next two properties use the debris-only slots of the common save data, so the
	/// choice persists between openings and does not affect other unit lists.
	/// </summary>
	protected override ConfigModel.Param.SortTypeCharacter SortType
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType_debris;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditType_debris = value;
		}
	}
	protected override ConfigModel.Param.SortOrder SortOrder
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder_debris;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.sort_v2.unitEditOrder_debris = value;
		}
	}
	protected override List<ConfigModel.Param.FilterTypeCharacter> FilterTypes
	{
		get
		{
			return Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes_debris;
		}
		set
		{
			Singleton<GlobalDataManager>.I.m_CommonSaveData.filter.unitEditFilterTypes_debris = value;
		}
	}

	/// <summary>
	/// Sets a grid four items wide and two high; PositionAt relies on m_ItemNumParLine to centre
	/// the columns.
	/// </summary>
	public override void ConfigPageList()
	{
		m_ItemNumParLine		= 4;
		m_ItemNumParColumn		= 2;
		m_ItemUIPath 			= "Resources_CN/UI/Prefabs/Debris/UI_DebrisCharaItem";
	}
	
	/// <summary>
	/// A null argument keeps the previously held card list instead of clearing it.
	/// </summary>
	public void Open(List<DebrisCardModel> cardDebris)
	{
		Init();

		if(cardDebris != null)
		{
			m_CardDebris = cardDebris;
		}

		// Rebuilds m_DebrisItem from m_ListItems on every open, skipping null slots, so the slot
		// index used in UpdateItems is a position in this list.
		m_DebrisItem.Clear();
		
		for(int i = 0; i < m_ListItems.Count; i++)
		{
			var item = m_ListItems[i];
			if(item == null)
			{
				continue;
			}

			var portraitItem = item.GetComponent<UI_DebrisCharaItem>();
			m_DebrisItem.Add(portraitItem);
		}
		
		base.Open();
	}
	
	public override void UpdateItems()
	{
		// With no source cards at all, only the NO_3 hint is shown and m_DisplayCount keeps its
		// previous value.
		if(m_CardDebris == null || m_CardDebris.Count <= 0)
		{
			ShowNoItemHint(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_CHIP_NO_3));
			return;
		}
		
		// Maps the saved sort type to an integer key; any unlisted type falls back to obtain time.
		Func<ConfigModel.Param.SortTypeCharacter, Func<DebrisCardModel, int>> getSortFunc = s =>
		{
			switch (s)
			{
			case ConfigModel.Param.SortTypeCharacter.Date:
				return u => u.obtainTime;
			case ConfigModel.Param.SortTypeCharacter.Rare:
				return u => u.rarity;
			case ConfigModel.Param.SortTypeCharacter.Num:
				return u => u.num;
			default:
				return u => u.obtainTime;
			}
		};
		
		var sortFunc = getSortFunc.Invoke(SortType);
		// Filters by weapon type and rarity, then sorts; LINQ ordering is stable, so entries with
		// equal keys keep their order in m_CardDebris.
		var cardList = SortOrder == ConfigModel.Param.SortOrder.Ascend
			? m_CardDebris.Where(u => FilterUnit(u.m_Card.WeaponType, u.rarity)).OrderBy(u => sortFunc.Invoke(u))
			: m_CardDebris.Where(u => FilterUnit(u.m_Card.WeaponType, u.rarity)).OrderByDescending(u => sortFunc.Invoke(u));
		
		List<DebrisCardModel> displayToList = cardList.ToList();
		// GetDisplayCount reports this filtered count, not the size of m_CardDebris.
		m_DisplayCount = displayToList.Count;
		
		// ToList never yields null, so this branch means the filters removed every card: all slots
		// are hidden and the NO_1 hint is shown.
		if(displayToList == null || displayToList.Count <= 0)
		{
			for(int i = 0; i < m_DebrisItem.Count; i++)
			{
				m_DebrisItem[i].gameObject.SetActive(false);
			}
			
			ShowNoItemHint(Singleton<MessageManager>.I.GetMessage(Message.Common_msg.DEBRIS_CHIP_NO_1));
			return;
		}
		
		for (int i = 0; i < m_DebrisItem.Count; i++)
		{
			var item = m_DebrisItem[i];
			if(item == null)
			{
				continue;
			}

			// m_Page is 1-based; for example, with 8 items per page, slot 3 on page 2 shows sorted
			// entry 3 + 8 = 11, and slots past the end are hidden.
			int index = i + (m_Page - 1) * m_ItemNumParPage;
			if (index < displayToList.Count)
			{
				item.Open(displayToList[index], ShowCardSynthesis);
				item.gameObject.SetActive(true);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Column x is centred on zero using integer division: with 4 per line, x = 0 gives (0 - 2) *
	/// 170 + 85 = -255, and x = 3 gives 255. Row y = 1 is at -90, and each further row is 180
	/// lower.
	/// </summary>
	public override Vector3 PositionAt(int x, int y)
	{
		var posx = (x - m_ItemNumParLine / 2) * 170 + 85;
		var posy = -90 - (y - 1) * 180;
		return new Vector3(posx, posy, -1);
	}
	
	public override int GetDisplayCount()
	{
		return m_DisplayCount;
	}
	#endregion
	
	#region Debris Synthesis
	/// <summary>
	/// Remembers the tapped item so that a successful combine can redraw it; no close callback is
	/// passed on.
	/// </summary>
	private void ShowCardSynthesis(UI_DebrisCharaItem debrisItem)
	{
		m_CurDebrisItem = debrisItem;
		StartCoroutine(ShowCardSynthesis_Impl(debrisItem.m_CardDebris, null));
	}
	
	private IEnumerator ShowCardSynthesis_Impl(DebrisCardModel cardDebris, Action onClose)
	{
		// The unit must finish loading before PopDebrisSythesisPlayer can build its model.
		yield return StartCoroutine(Singleton<CharacterManager>.I.LoadUnitForDebrisSynthesis(cardDebris));

		// The old preview model is removed first, so at most one model from this page is alive at
		// a time.
		if(m_CachedChara != null)
		{
			m_CachedChara.gameObject.SetActive(false);	// この時点でオブジェクトは破棄され、Debris画像・モデルなどは自動的にキャッシュされる.
			Destroy(m_CachedChara.gameObject);
		}
		// The new model starts under this page with an identity transform; the synthesis panel
		// then reparents and rescales it for the preview.
		m_CachedChara = Singleton<CharacterManager>.I.PopDebrisSythesisPlayer(cardDebris, Vector3.zero, Quaternion.identity, LayerMask.NameToLayer("Player"), false);
		m_CachedChara.gameObject.transform.parent = transform;
		m_CachedChara.gameObject.transform.localScale		= Vector3.one;
		m_CachedChara.gameObject.transform.localPosition	= Vector3.zero;
		m_CachedChara.gameObject.transform.localRotation	= Quaternion.identity;
		m_CharaDebrisSynthesis.Open(cardDebris, m_CachedChara, PlaceDebrisSynthesis, onClose);
	}

	/// <summary>
	/// A null card sends no request.
	/// </summary>
	private void PlaceDebrisSynthesis(DebrisCardModel cardDebris)
	{
		if(cardDebris == null)
		{
			return;
		}

		var arg = new CardSynthesisResultModel.SendParam();
		arg.fragment = cardDebris.id;

		// The frontal collider blocks input while the request is pending and is turned off first
		// thing in the response handler.
		Singleton<UIManager>.I.CommonUI.FrontalCollider				= true;
		Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = true;
		Singleton<NetworkManager>.I.Request ("ajax/fragment/cardcombine",	arg, (CardSynthesisResultModel ret) =>
		{
			Singleton<UIManager>.I.CommonUI.FrontalCollider				= false;
			Singleton<UIManager>.I.CommonUI.FrontalColliderSpriteVisible = false;

			// On any error, a dialog is shown, and its OK reloads the Debris scene instead of
			// staying on this page.
			if(ret.Error != App.Network.Error.NONE)
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog (Dialog.Type.OK, ret.Error, (Dialog.Result sel) => {
					SceneManager.ChangeOutGame (OutGameManager.Scene.Debris);
				});
				return;
			}
			
			// The synthesis panel has to be closed here because its own OK button only forwards
			// the card. The result panel then takes over the same model, and its OK triggers the
			// reload.
			m_CharaDebrisSynthesis.Close();

			m_SynthesisResult.Open(cardDebris, m_CachedChara,  () => {
				StartCoroutine(RefreshAfterSynthesis());
			});

			// The whole status is replaced before fragment_info is assigned onto the new status
			// object; in the reverse order, the fragment info would be overwritten.
			Singleton<GlobalDataManager>.I.m_Player.status			= ret.result.user_status;
			Singleton<GlobalDataManager>.I.m_Player.stockCards.AddRange(ret.result.user_card);
			Singleton<GlobalDataManager>.I.m_Player.stockItems		= ret.result.item;
			Singleton<GlobalDataManager>.I.m_Player.status.fragment_info = ret.result.fragment_info;
			
			// update retiunes
			Singleton<GlobalDataManager>.I.m_Player.retinues		= ret.result.retinues;

			// deck
			foreach(var deck in Singleton<GlobalDataManager>.I.m_Player.decks)
			{
				// The combined unit is appended to every deck before the decks are refreshed.
				deck.units.Add(ret.result.unit);
			}

			Singleton<GlobalDataManager>.I.m_Player.RefreshDecks();
			Singleton<OutGameManager>.I.Menu.RefreshTopMenu();

			// データ再取得
			Singleton<GlobalDataManager>.I.urlLastLoadedDatetime.Remove(TownModel.path);

			// デブリ更新
			if(m_CurDebrisItem != null)
			{
				// The tapped item is updated right away on the shared model object, for example 12
				// owned with a limit of 10 leaves 2, before the full reload runs.
				cardDebris.num -= cardDebris.synthesisLimitNum;
				m_CurDebrisItem.Open(cardDebris, ShowCardSynthesis);
				m_CurDebrisItem.SetDebrisState(UI_DebrisCharaItem.State.STATE_OWNER);
			}
		});
	}

	/// <summary>
	/// CachedDebrisData.Setup uses this page as its coroutine host. Afterward, Open rebuilds the
	/// slots; if the reloaded list is null, the old list is kept.
	/// </summary>
	private IEnumerator RefreshAfterSynthesis()
	{
		yield return StartCoroutine(GAME_GLOBAL.I.CachedDebrisData.Setup(this));
		Open(GAME_GLOBAL.I.CachedDebrisData.m_CardDebris);
	}
	#endregion

	#region Implement for button
	/// <summary>
	/// Cancel and Decide both close the page, and base.OnButton still runs afterward for every
	/// button, including these two.
	/// </summary>
	public override void OnButton(GameObject buttonObj)
	{
		switch (buttonObj.name)
		{
			case "Button Cancel":
				ClosePage();
				break;
				
			case "Button Decide":
				ClosePage();
				break;
		}
		
		base.OnButton(buttonObj);
	}
	#endregion

	#region Open/Close
	/// <summary>
	/// The preview model is destroyed before m_OnClose runs, then the base close follows.
	/// </summary>
	public override void ClosePage()
	{
		if(m_CachedChara != null)
		{
			m_CachedChara.gameObject.SetActive(false);	// この時点でオブジェクトは破棄され、Debris画像・モデルなどは自動的にキャッシュされる.
			Destroy(m_CachedChara.gameObject);
		}

		if(m_OnClose != null)
		{
			m_OnClose();
		}
		
		base.ClosePage();
	}
	#endregion
}
