/*
 * Builds the player's card and weapon fragment lists and a rune table from master data, then
 * fetches preview details for them from the server. Setup keeps only stocked items of a fragment
 * type with a positive count, clears the three collections and refills them. Each loaded entry
 * gathers its matching receipt rows and totals its synthesis cost. SetupDebrisPreview then runs as
 * a coroutine: it sends only fragments whose target id has no preview in result yet, appends the
 * reply to result, and links each fragment to its preview card or weapon.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// 素材結果情報取得
/// </summary>
public class DebrisModel 
	: BaseModel
{
	// 通信URL
	public const string URL = "ajax/fragment/fragmentpreview";
	
	/// <summary>
	/// 素材結果一覧取得 Res.
	/// </summary>
	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// Preview cards build up across calls to SetupDebrisPreview and are matched to card
		/// fragments by cId.
		/// </summary>
		public List<CardModel.Param> 	card = new List<CardModel.Param>();
		/// <summary>
		/// Preview weapons build up the same way and are matched to weapon fragments by wId.
		/// </summary>
		public List<WeaponModel.Param> 	weapon =new List<WeaponModel.Param>();
		public Param() {}
	}
	
	// 最終出力格納先
	public Param result = new Param();
	/// <summary>
	/// Refilled by Setup from the player's stock; each entry's cardId decides whether a preview
	/// still has to be requested.
	/// </summary>
	public List<DebrisCardModel> m_CardDebris = new List<DebrisCardModel>();
	public List<DebrisWeaponModel> m_WeaponDebris = new List<DebrisWeaponModel>();
	/// <summary>
	/// Keyed by rune rarity, so the table holds at most one rune per rarity.
	/// </summary>
	public Dictionary<int, DebrisRuneModel> m_RuneDebris = new Dictionary<int, DebrisRuneModel>();
	DebrisMasterData m_MasterData;
	/// <summary>
	/// Reads the singleton on first use and reuses it afterwards; while the singleton is null it is
	/// looked up again on each access.
	/// </summary>
	DebrisMasterData MasterData{get{if (m_MasterData == null){m_MasterData = DebrisMasterData.I;}return m_MasterData;}}
	/// <summary>
	/// Must run before SetupDebrisPreview, which reads the lists filled here. Items with num 0 or
	/// below are left out, so a used-up fragment gets no entry.
	/// </summary>
	public void Setup()
	{
		var items = GlobalDataManager.I.m_Player.stockItems.FindAll(item => item.ItemType_ == ItemModel.Param.ItemType.Debris_Character && item.num > 0);
		var weaponItems = GlobalDataManager.I.m_Player.stockItems.FindAll(item => item.ItemType_ == ItemModel.Param.ItemType.Debris_Weapon && item.num > 0);
		
		// Clearing first stops repeated calls from duplicating entries; result is not cleared, so
		// previews already fetched stay available to later calls.
		m_CardDebris.Clear();
		m_WeaponDebris.Clear();
		m_RuneDebris.Clear();
		LoadCardsFromTable(items);
		LoadWeaponsFromTable(weaponItems);
		// Runes come from master data alone, not from the stock items.
		LoadRunesFromTable();
	}
	
	
	/// <summary>
	/// Builds a comma-separated string of the item type of every stocked item.
	/// </summary>
	string DebugItemListString(List<ItemModel.Param> list)
	{
		var ret = from item in GlobalDataManager.I.m_Player.stockItems
						select item.ItemType_.ToString();
		return string.Join(",",ret.ToArray());
	}
	
	// 所持カード素材のカード情報を詰める
	public IEnumerator SetupDebrisPreview()
	{
		// Both id strings stay empty unless some fragment still lacks a preview; if both are
		// empty, no request is sent.
		string cardIds = string.Empty;		// カード素材Id
		string weaponIds = string.Empty;	// 武器素材Id
		
		// プレビュー用変数からIDを取得
		try 
		{
			var cards = from debris in m_CardDebris
						select debris.cardId;
			var prebCards = from data in result.card
						select data.cId;
			// Except yields the distinct target card ids that have no preview in result. Example:
			// fragments for cards 101 and 205 with a preview only for 101 give [205].
			var sendCards = cards.Except(prebCards).ToList();
			
			if (sendCards != null && sendCards.Count > 0)
			{
				StringBuilder tmpIds = new StringBuilder();
				// The request carries fragment ids, not card ids: each fragment whose card is in
				// sendCards adds its own id followed by a comma.
				for (int i = 0; i < m_CardDebris.Count; i++)
				{
					if (sendCards.Contains(m_CardDebris[i].cardId))
					{
						tmpIds.Append(m_CardDebris[i].id.ToString()).Append(",");
					}
				}
				// Drops the trailing comma, e.g. "7,9," becomes "7,9". Every id in sendCards comes
				// from some fragment, so at least one id was appended and Length is at least 1.
				cardIds = tmpIds.Remove(tmpIds.Length - 1, 1).ToString();
			}
			else
			{
				cardIds = string.Empty;
			}
			
			var weapon = from debris in m_WeaponDebris
						 select debris.weaponId;
			var prebWeapons = from data in result.weapon
						select data.wId;
			// Same selection for weapons, comparing weaponId with the preview wId.
			var sendWeapons = weapon.Except(prebWeapons).ToList();
			
			if (sendWeapons != null && sendWeapons.Count > 0)
			{
				StringBuilder tmpIds = new StringBuilder();
				for (int i = 0; i < m_WeaponDebris.Count; i++)
				{
					if (sendWeapons.Contains(m_WeaponDebris[i].weaponId))
					{
						tmpIds.Append(m_WeaponDebris[i].id.ToString()).Append(",");
					}
				}
				weaponIds = tmpIds.Remove(tmpIds.Length - 1, 1).ToString();
			}
			else
			{
				weaponIds = string.Empty;
			}
		} 
		catch (System.Exception e) 
		{
		}
		
		// サーバー送信調整
		var needSync = !string.IsNullOrEmpty(cardIds) || !string.IsNullOrEmpty(weaponIds);
		
		// With nothing to request, only the links to previews already fetched are refreshed.
		if (!needSync)
		{
			SetupPreviewData();
		}
		else
		{
			DebrisModel ret = null;
			// Set by the response callback; the loop below waits until the end of each frame until
			// the callback has run.
			bool isDone = false;
			DebrisModelSendParam sendParam = new DebrisModelSendParam();
			sendParam.card_fragment = cardIds.ToString();
			sendParam.weapon_fragment = weaponIds.ToString();
			
			Singleton<NetworkManager>.I.Request<DebrisModelSendParam, DebrisModel>(URL, sendParam, data =>
			{
				ret = data;
				isDone = true;
			});
			
			// 通信待機
			while (!isDone)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// A null response ends the coroutine with no preview update and no dialog.
			if (ret != null)
			{
				if (ret.Error == global::App.Network.Error.None)
				{
					// Appends rather than replaces, so previews from earlier calls are kept and
					// their ids are skipped next time.
					result.card.AddRange(ret.result.card);
					result.weapon.AddRange(ret.result.weapon);
					
					SetupPreviewData();
					
					yield break;
				}
				
				// Any error response shows an OK dialog whose callback moves to the fatal out-game
				// scene.
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, ret.Error, obj =>
				{
					SceneManager.ChangeOutGame(OutGameManager.Scene.Fatal);
				});
			}
		}
	}
	
	// プレビューデータのセットアップ
	private void SetupPreviewData()
	{
		// Links each fragment to the preview with the same card id; a fragment with no matching
		// preview keeps its current m_Card.
		for (int i = 0; i < m_CardDebris.Count; i++)
		{
			DebrisCardModel cardDebris = m_CardDebris[i];
			
			var ret = result.card.Find(c => c.cId == cardDebris.cardId);
			
			if (ret != null)
			{
				cardDebris.m_Card = ret;
				// The preview's rarity is overwritten with the fragment's rarity from master data.
				cardDebris.m_Card.rarity = cardDebris.rarity;
			}
		}
	
		for (int i = 0; i < m_WeaponDebris.Count; i++)
		{
			DebrisWeaponModel weaponDebris = m_WeaponDebris[i];
			
			var ret = result.weapon.Find(w => w.wId == weaponDebris.weaponId);
			
			if (ret != null)
			{
				weaponDebris.m_Weapon = ret;
			}
		}
	}
	
	/// <summary>
	/// DBから素材カードに必要な情報を詰める
	/// </summary>
	/// <param name="debrisItem">素材を含めた所持アイテムリスト</param>
	public void LoadCardsFromTable(List<ItemModel.Param> debrisItem)
	{
		// A null or empty list adds nothing and leaves m_CardDebris unchanged.
		if (debrisItem == null || debrisItem.Count <= 0)
			return ;
		for (int i = 0; i < debrisItem.Count; i++)
		{
			ItemModel.Param item = debrisItem[i];
			if (item == null)
			{
				continue;
			}
			
			DebrisCardModel debris = LoadCardByItem(item);
			
			if (debris != null)
				m_CardDebris.Add(debris);
		}
	}
	
	// BM情報から素材カードのロード
	public DebrisCardModel LoadCardByBlackMarketProductInfo(int iId, int num)
	{
		// An id missing from master data gives a fragment built on default raw values, e.g.
		// receipt 0 and a needed count of 1.
		DebrisCardModel.CardParam cardRawData = MasterData.CardData.ContainsKey(iId) ? MasterData.CardData[iId] : null;
		DebrisCardModel debrisCard = new DebrisCardModel(cardRawData);
		debrisCard.num = num;
		// Black-market entries have no stock item, so their obtain time is 0.
		debrisCard.obtainTime = 0;
		
		// Scans every receipt row and keeps those whose receiptId matches the fragment's receipt;
		// SetupSythesisCost must run after all rows are added, since it totals only what has been
		// added.
		foreach (var key in MasterData.CardReceiptData.Keys)
		{
			var receipt = MasterData.CardReceiptData[key];
			if (receipt.receiptId == debrisCard.receiptId)
			{
				debrisCard.m_SythesisCost.AddReceipt(receipt);
			}
		}
		debrisCard.m_SythesisCost.SetupSythesisCost();
		
		return debrisCard;
	}
	
	// BM情報から素材武器のロード
	public DebrisWeaponModel LoadWeaponByBlackMarketProductInfo(int iId, int num)
	{
		DebrisWeaponModel.WeaponParam weaponRawData = MasterData.WeaponData.ContainsKey(iId) ? MasterData.WeaponData[iId] : null;
		DebrisWeaponModel debrisWeapon = new DebrisWeaponModel(weaponRawData);
		debrisWeapon.num = num;
		debrisWeapon.obtainTime = 0;
		
		foreach (var key in MasterData.WeaponReceiptData.Keys)
		{
			var receipt = MasterData.WeaponReceiptData[key];
			if (receipt.receiptId == debrisWeapon.receiptId)
			{
				debrisWeapon.m_SythesisCost.AddReceipt(receipt);
			}
		}
		debrisWeapon.m_SythesisCost.SetupSythesisCost();
		
		return debrisWeapon;
	}
	
	// アイテム情報から素材カードのロード
	public DebrisCardModel LoadCardByItem(ItemModel.Param item)
	{
		// Same steps as the black-market loader, but count and obtain time come from the stock
		// item.
		DebrisCardModel.CardParam cardRawData = MasterData.CardData.ContainsKey(item.iId) ? MasterData.CardData[item.iId] : null;
		DebrisCardModel debrisCard = new DebrisCardModel(cardRawData);
		debrisCard.num = item.num;
		debrisCard.obtainTime = item.obtainAt;
		
		foreach (var key in MasterData.CardReceiptData.Keys)
		{
			var receipt = MasterData.CardReceiptData[key];
			if (receipt.receiptId == debrisCard.receiptId)
			{
				debrisCard.m_SythesisCost.AddReceipt(receipt);
			}
		}
		
		debrisCard.m_SythesisCost.SetupSythesisCost();
		
		return debrisCard;
	}
	
	private void LoadWeaponsFromTable(List<ItemModel.Param> debrisItem)
	{
		if (debrisItem == null || debrisItem.Count <= 0)
			return ;
		for (int i = 0; i < debrisItem.Count; i++)
		{
			ItemModel.Param item = debrisItem[i];
			if (item == null)
			{
				continue;
			}
			
			DebrisWeaponModel debrisWeapon = LoadWeaponByItem(item);
			
			if (debrisWeapon != null)
				m_WeaponDebris.Add(debrisWeapon);
		}
	}
	
	// アイテム情報から素材武器のロード
	public DebrisWeaponModel LoadWeaponByItem(ItemModel.Param item)
	{
		// Weapon counterpart of LoadCardByItem, looking up WeaponData and WeaponReceiptData
		// instead.
		DebrisWeaponModel.WeaponParam weaponRawData = MasterData.WeaponData.ContainsKey(item.iId) ? MasterData.WeaponData[item.iId] : null;
		DebrisWeaponModel debrisWeapon = new DebrisWeaponModel(weaponRawData);
		debrisWeapon.num = item.num;
		debrisWeapon.obtainTime = item.obtainAt;

		foreach (var key in MasterData.WeaponReceiptData.Keys)
		{
			var receipt = MasterData.WeaponReceiptData[key];
			if (receipt.receiptId == debrisWeapon.receiptId)
			{
				debrisWeapon.m_SythesisCost.AddReceipt(receipt);
			}
		}
		
		debrisWeapon.m_SythesisCost.SetupSythesisCost();
		
		return debrisWeapon;
	}
	
	// レインボー情報をロード
	public void LoadRunesFromTable()
	{
		// Every rune in master data gets an entry, whatever the player owns.
		foreach	(var key in MasterData.RuneData.Keys)
		{
			var runeRawData = MasterData.RuneData[key];
			DebrisRuneModel debrisRune = new DebrisRuneModel(runeRawData);
			
			foreach (var receiptKey in MasterData.RuneReceiptData.Keys)
			{
				var receipt = MasterData.RuneReceiptData[receiptKey];
				if (receipt.receiptId == debrisRune.receiptId)
				{
					debrisRune.m_SythesisCost.AddReceipt(receipt);
				}
			}
			
			debrisRune.m_SythesisCost.SetupSythesisCost();
			// Dictionary.Add throws ArgumentException if two runes share a rarity, which stops the
			// loop part way.
			m_RuneDebris.Add(debrisRune.rarity,debrisRune);
		}
	}
}
