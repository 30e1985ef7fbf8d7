/*
 * Turns reward, present, package and collection records into a flat IconInfo, then shows that
 * IconInfo on a fixed set of serialized sprites and textures. The static Create and ToIconInfo
 * methods only build IconInfo objects. SetPresent(IconInfo) hides the shared widgets, then
 * switches on the type. Depending on the type it instantiates a prefab under m_PlaceUnitListItem,
 * sets a fixed sprite name, or asks ResourceManager for a texture without waiting for it. The path
 * of the requested texture is kept in m_pathAsset, and CleanAsset releases it when a
 * PresentModel.Param is set again and when the object is destroyed.
 */
using UnityEngine;

public class UI_PresentIcon : MonoBehaviour
{
	[SerializeField] private UISprite m_SpriteIcon 		= null;
	[SerializeField] private UISprite m_SpriteIconSmall	= null;
	[SerializeField] private UITexture m_TextureIcon 	= null;
	[SerializeField] private UITexture m_TextureWeaponIcon	= null;
	[SerializeField] private UITexture m_TextureAccessoryIcon	= null;
	[SerializeField] private UISprite m_SpriteElmIcon 	= null;
	[SerializeField] private UISprite m_SpriteWeaponElmIcon 	= null;

	/// <summary>
	/// One sprite per rarity star; element i is shown only when i is below the model's rarity.
	/// </summary>
	[SerializeField] private UISprite[] m_SpriteWeaponRarities  = null;
	[SerializeField] private UISprite[] m_SpriteAccessoryRarities = null;

	/// <summary>
	/// Parent for prefabs created by SetPresent (unit list item and debris items); they are placed
	/// at this object's local origin with unit scale.
	/// </summary>
	[SerializeField] private GameObject m_PlaceUnitListItem = null;
	/// <summary>
	/// Used only for the Point and ArenaPoint sprites.
	/// </summary>
	[SerializeField] private UISprite m_SpriteIconCN 	= null;

	// 破棄時解放するリソースファイルパス.
	private string m_pathAsset = string.Empty;

	/// <summary>
	/// ゴールドアイテムアイコン用のIconInfoを作る.
	/// </summary>
	/// <returns>出来たゴールドアイコン用のIconInfo</returns>
	public static IconInfo CreateGoldIconInfo()
	{
		// Only type is set; id stays 0 and every model field stays null, so SetPresent uses a
		// fixed sprite.
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Gold;
		return pIconInfo;
	}
	/// <summary>
	/// クリスタルアイテムアイコン用のIconInfoを作る.
	/// </summary>
	/// <returns>出来たクリスタルアイコン用のIconInfo</returns>
	public static IconInfo CreateCrystalIconInfo()
	{
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Crystal;
		return pIconInfo;
	}
	/// <summary>
	/// ビルドポイント用のIconInfoを作る.
	/// </summary>
	/// <returns>出来たビルドアイコン用のIconInfo</returns>
	public static IconInfo CreateBuildingIconInfo()
	{
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Building;
		return pIconInfo;
	}
	/// <summary>
	/// サブミッション報酬からアイコン用のIconInfoに変換.
	/// </summary>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo )
	{
		// Any RewardType without a case leaves type at 0, which no Type member uses, so SetPresent
		// matches no case and shows nothing new.
		IconInfo pIconInfo = new IconInfo();

		switch( rewardInfo.RewardType )
		{
		case QuestCompleteModel.RewardTypeIndex.Card:		// カード
			pIconInfo.type = IconInfo.Type.Card;
			pIconInfo.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Item:		// アイテム
			pIconInfo.type = IconInfo.Type.Item;
			pIconInfo.id = rewardInfo.rewardId;
			pIconInfo.itemModel = new ItemModel.Param();
			pIconInfo.itemModel.iId = pIconInfo.id;

			// アイテムのタイプを設定.
			if( string.IsNullOrEmpty( rewardInfo.extra ) == false )
			{
				// extra carries the item type as text, for example "3" gives itemType 3; if
				// parsing fails, TryParse writes 0 into itemType.
				int.TryParse( rewardInfo.extra, out pIconInfo.itemModel.itemType );
			}
			break;
		case QuestCompleteModel.RewardTypeIndex.Weapon:	// 武器
			pIconInfo.type = IconInfo.Type.Weapon;
			pIconInfo.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Accessory:	// アクセサリー
			pIconInfo.type = IconInfo.Type.Accessory;
			pIconInfo.id = rewardInfo.rewardId;
			break;
		// Crystal, Soul and Gold carry no id, because SetPresent draws them with fixed sprite
		// names.
		case QuestCompleteModel.RewardTypeIndex.Crystal:	// クリスタル
			pIconInfo.type = IconInfo.Type.Crystal;
			break;
		case QuestCompleteModel.RewardTypeIndex.Soul:	// ソウル
			pIconInfo.type = IconInfo.Type.Soul;
			break;
		case QuestCompleteModel.RewardTypeIndex.Gold:	// ゴールド
			pIconInfo.type = IconInfo.Type.Gold;
			break;
		case QuestCompleteModel.RewardTypeIndex.Package:	// パッケージ(ギフトボックス)
			pIconInfo.type = IconInfo.Type.Package;
			pIconInfo.id =  rewardInfo.rewardId;
			// The image path is stored so the Package branch of SetPresent can load it directly.
			pIconInfo.image = rewardInfo.pImagePath;	// イメージパス.
			break;
		}

		return pIconInfo;
	}

	/// <summary>
	/// ユニットコレクション一覧のパラメータからアイコン用のIconInfoに変換.
	/// </summary>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( WeaponModel.Param weapon )
	{
		// weaponModel stays null, so SetPresent hides the element icon and every weapon star.
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Weapon;
		pIconInfo.id = weapon.wId;

		return pIconInfo;
	}

	/// <summary>
	/// ユニットコレクション一覧のパラメータからアイコン用のIconInfoに変換.
	/// </summary>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( AccessoryModel.Param accessory )
	{
		// accessoryModel stays null, so SetPresent hides every accessory star.
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Accessory;
		pIconInfo.id = accessory.aId;

		return pIconInfo;
	}


	/// <summary>
	/// ユニットコレクション一覧のパラメータからアイコン用のIconInfoに変換.
	/// </summary>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( CardModel.Param card )
	{
		// cardModel stays null, so SetPresent shows the plain sprite and texture icon rather than
		// a full unit list item.
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Card;
		pIconInfo.id = card.cId;

		return pIconInfo;
	}

	/// <summary>
	/// アイテムリストのパラメータからアイコン用のIconInfoに変換.
	/// </summary>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( ItemModel.Param item )
	{
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Item;
		pIconInfo.id = item.iId;
		// The same item reference is stored, so SetPresent can read its ItemType_ and choose a
		// debris prefab.
		pIconInfo.itemModel = item;

		return pIconInfo;
	}
	/// <summary>
	/// パッケージ(ギフトボックス)の情報からアイコン用のIconInfoに変換.
	/// </summary>
	/// <param name="package">パッケージ(ギフトボックス)の情報</param>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( PackageModel.Param package )
	{
		IconInfo pIconInfo = new IconInfo();
		pIconInfo.type = IconInfo.Type.Package;
		// The gift box id serves as the id, but the icon comes only from the image path.
		pIconInfo.id = package.giftBoxId;
		pIconInfo.image = package.pImagePath;
		return pIconInfo;
	}

	/// <summary>
	/// プレゼントからアイコン用のIconInfoに変換.
	/// </summary>
	/// <param name="present">プレゼント</param>
	/// <returns>変換されたアイコン用のIconInfo</returns>
	public static IconInfo ToIconInfo( PresentModel.Param present )
	{
		IconInfo pIconInfo = new IconInfo();
		switch( present.PresentType )
		{
			// Any PresentType without a case leaves type at 0, so SetPresent draws nothing new.
			case PresentModel.Param.TypeIndex.Card:		// カード
				pIconInfo.type = IconInfo.Type.Card;
				pIconInfo.id = present.cId;
				// レアリティ設定.
				pIconInfo.cardModel = new CardModel.Param();
				pIconInfo.cardModel.cId = present.cId;
				// isMajorChara is 1 only when Rarity is exactly 1; any other rarity gives 0.
				pIconInfo.cardModel.isMajorChara = (present.Rarity == 1) ? 1 : 0;
				pIconInfo.cardModel.rarity = present.Rarity;	// レアリティの設定.
				break;
			case PresentModel.Param.TypeIndex.Item:		// アイテム
				pIconInfo.type = IconInfo.Type.Item;
				pIconInfo.id = present.iId;
				pIconInfo.itemModel = new ItemModel.Param();
				pIconInfo.itemModel.iId = present.iId;

				{
					// val is comma separated and its third field is the item type: "a,b,7" splits
					// into 3 parts and gives itemType 7. With fewer than three parts, or a third
					// part that is not a number, itemType keeps the value the new ItemModel.Param
					// had.
					string[] splits = present.val.Split (',');
					int itemType = 0;
					if (splits.Length > 2 && int.TryParse (splits [2], out itemType)) {
						pIconInfo.itemModel.itemType = itemType;
					} 
				}
				break;
			case PresentModel.Param.TypeIndex.Weapon:	// 武器
				pIconInfo.type = IconInfo.Type.Weapon;
				pIconInfo.id = present.wId;

				// Rarity is copied so SetPresent can show stars and the element icon for the
				// weapon.
				pIconInfo.weaponModel = new WeaponModel.Param();
				pIconInfo.weaponModel.wId = present.wId;
				pIconInfo.weaponModel.rarity = present.Rarity;
				break;
			case PresentModel.Param.TypeIndex.Accessory:	// アクセサリー
				pIconInfo.type = IconInfo.Type.Accessory;
				pIconInfo.id = present.aId;

				// Rarity is copied so SetPresent can show the accessory stars.
				pIconInfo.accessoryModel = new AccessoryModel.Param();
				pIconInfo.accessoryModel.aId = present.aId;
				pIconInfo.accessoryModel.rarity = present.Rarity;
				break;
			case PresentModel.Param.TypeIndex.Building:	// ビルド(背景)
				pIconInfo.type = IconInfo.Type.Building;
				// Buildings are keyed by a string, so idString is set and id stays 0.
				pIconInfo.idString = present.buildingModelId;
				break;
			case PresentModel.Param.TypeIndex.Crystal:	// クリスタル
				pIconInfo.type = IconInfo.Type.Crystal;
				break;
			case PresentModel.Param.TypeIndex.Soul:		// ソウル
				pIconInfo.type = IconInfo.Type.Soul;
				break;
			case PresentModel.Param.TypeIndex.Gold:		// ゴールド
				pIconInfo.type = IconInfo.Type.Gold;
				break;
			case PresentModel.Param.TypeIndex.Package:	// パッケージ(ギフトボックス)
				pIconInfo.type = IconInfo.Type.Package;
				pIconInfo.id =  present.pId;
				pIconInfo.image = present.pImagePath;	// イメージパス.
				break;
			case PresentModel.Param.TypeIndex.Point:	// コイン.
				// Point and ArenaPoint carry no id; SetPresent picks different sprite names on the
				// same widget.
				pIconInfo.type = IconInfo.Type.Point;
				break;
			case PresentModel.Param.TypeIndex.ArenaPoint:	// ゴールド・ソウル・鍵を得る時のポイント.
				pIconInfo.type = IconInfo.Type.ArenaPoint;
				break;
		}

		return pIconInfo;
	}

	public void OnDestroy()
	{
		// Drops this component's reference to any texture it requested.
		CleanAsset();
	}


	/// <summary>
	/// ロードしていたアセットを破棄.
	/// </summary>
	void CleanAsset()
	{
		// An empty path means nothing was requested, or it was already released.
		if( string.IsNullOrEmpty( m_pathAsset ) == false )
		{
			// Unload is skipped when the ResourceManager singleton is no longer valid.
			if( Singleton<ResourceManager>.IsValid() == true )
			{
				// アセットに紐づく弱参照を削除.
				Singleton<ResourceManager>.I.Unload( m_pathAsset, this );
			}
		}
		// Always cleared, so a second call does nothing.
		m_pathAsset = string.Empty;
	}

	/// <summary>
	/// Present to icon info and set the icon to this component.
	/// Present型からIconInfoに変換 -> 変換したIconInfo型をアイコンにセットする.
	/// </summary>
	/// <param name="present">The present.</param>
	public void SetPresent( PresentModel.Param present )
	{
		// IconInfo型に変換.
		IconInfo pIconInfo = ToIconInfo( present );

		// アセットの破棄.
		CleanAsset();

		// アイコンにセット.
		SetPresent( pIconInfo );
	}
	/// <summary>
	/// Set the specified icon info.
	/// </summary>
	/// <param name="info">Info.</param>
	public void SetPresent( IconInfo info )
	{
		// すべてのアイコンタイプを非表示にしてから
		// 表示すべきタイプだけ表示するようにする.
		m_SpriteIcon.gameObject.SetActive( false );
		m_SpriteIconSmall.gameObject.SetActive( false );
		m_TextureIcon.gameObject.SetActive( false );
		m_TextureWeaponIcon.gameObject.SetActive( false );
		m_TextureAccessoryIcon.gameObject.SetActive( false );
		m_SpriteElmIcon.gameObject.SetActive( false );
		// The weapon element icon and the star sprites are not reset here; the Weapon and
		// Accessory branches set them.
		m_SpriteIconCN.gameObject.SetActive (false);

		switch( info.type )
		{
			case IconInfo.Type.Card:
				// Only presents converted from PresentModel carry a cardModel; the other card
				// converters leave it null and take the else branch.
				if (info.cardModel != null) {
					GameObject obj = Instantiate (Resources.Load ("UI/Prefabs/UI_UnitListItem")) as GameObject;
					// The parent is set first so that the scale and position below are relative to
					// the placeholder.
					obj.transform.parent = this.m_PlaceUnitListItem.transform;
					obj.transform.localScale = Vector3.one;
					obj.transform.localPosition = Vector3.zero;

					UI_UnitListItem item = obj.GetComponent<UI_UnitListItem> ();
					item.Open (info.cardModel, UI_UnitListItem.ParamShowType.None, false);
					// Touch is disabled so the embedded list item only displays and takes no taps.
					item.SetTouchEnable (false);
				} else {
					m_SpriteElmIcon.gameObject.SetActive (true);
					// The element sprite shows at once; the portrait texture stays hidden until
					// its load finishes.
					m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName (info.id);

					string path = CardModel.Param.GetImagePath (CardModel.Param.ImageKind.Icon, info.id);
					m_TextureIcon.gameObject.SetActive (false);
					// The path is recorded before the request so CleanAsset can later unload it
					// with this component as owner.
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest (path, this, (AssetModel asset) => {
						// The callback can run after this component is destroyed; Unity's == then
						// reports the texture as null and the update is skipped.
						if ( m_TextureIcon != null && asset != null && asset.asset != null )
						{
							m_TextureIcon.gameObject.SetActive (true);
							m_TextureIcon.mainTexture = asset.asset as Texture2D;
						}
					}, true, false, false);
				}
				break;
			case IconInfo.Type.Item:
				{
					if( info.itemModel != null )
					{
						// The break inside each debris branch leaves the switch, so the generic
						// item texture below is not loaded for debris.
						if( info.itemModel.ItemType_ == ItemModel.Param.ItemType.Debris_Character )						// 欠片(キャラ)
						{
							GameObject obj = (Instantiate( Resources.Load( "Resources_CN/UI/Prefabs/Debris/UI_DebrisCharaItem" ) ) as GameObject);
							obj.transform.parent = this.m_PlaceUnitListItem.transform;
							obj.transform.localScale = Vector3.one;
							// The character debris prefab sits 7 units below the placeholder; the
							// weapon debris prefab sits at zero.
							obj.transform.localPosition = new Vector3( 0f, -7f, 0f );

							UI_DebrisCharaItem item = obj.GetComponent<UI_DebrisCharaItem> ();

							// The debris data is looked up in the global cache from the item
							// model, not from the present.
							DebrisCardModel pDebrisData = GAME_GLOBAL.I.CachedDebrisData.GetCharaDebris(info.itemModel);
							item.Open(pDebrisData, null);
							item.SetDebrisState(UI_DebrisCharaItem.State.NONE);
							item.TouchEnable(false);
							break;
						}
						else if( info.itemModel.ItemType_ == ItemModel.Param.ItemType.Debris_Weapon )					// 欠片(武器)
						{
							GameObject obj = (Instantiate( Resources.Load( "Resources_CN/UI/Prefabs/Debris/UI_DebrisWeaponItem_v2" ) ) as GameObject);
							obj.transform.parent = this.m_PlaceUnitListItem.transform;
							obj.transform.localScale = Vector3.one;
							obj.transform.localPosition = Vector3.zero;

							UI_DebrisWeaponItem_v2 item = obj.GetComponent<UI_DebrisWeaponItem_v2> ();

							DebrisWeaponModel pDebrisData = GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebris(info.itemModel);
							item.Open(pDebrisData);
							break;
						}
					}

					// Non-debris items, and items with no itemModel, fall through to a plain
					// texture looked up by id.
					string path = ItemModel.GetImagePath( info.id );
					m_TextureIcon.gameObject.SetActive( false );
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
						{
							if( m_TextureIcon != null && asset != null && asset.asset != null )
							{
								m_TextureIcon.gameObject.SetActive( true );
								m_TextureIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true );
				}
				break;
			case IconInfo.Type.Weapon:
				{
					// The weapon texture loads in every case; the element icon and stars below
					// depend only on weaponModel.
					string path = WeaponModel.GetImagePath( info.id );
					m_TextureWeaponIcon.gameObject.SetActive( false );
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
						{
							if( m_TextureWeaponIcon != null && asset != null && asset.asset != null )
							{
								m_TextureWeaponIcon.gameObject.SetActive( true );
								m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true );

					if( info.weaponModel != null )
					{
						m_SpriteWeaponElmIcon.gameObject.SetActive( true );
						m_SpriteWeaponElmIcon.spriteName = info.weaponModel.GetSpriteElmName();
						// Example: with rarity 3 and five star sprites, indices 0 to 2 are shown
						// and 3 to 4 are hidden; a rarity of 0 hides them all.
						for( int i = 0; i < m_SpriteWeaponRarities.Length; ++i )
						{
							if( i < info.weaponModel.rarity )
							{
								m_SpriteWeaponRarities[i].gameObject.SetActive( true );
								m_SpriteWeaponRarities[i].spriteName = info.weaponModel.GetRarityStarSpriteName( false );
							}
							else
							{
								m_SpriteWeaponRarities[i].gameObject.SetActive( false );
							}
						}
					}
					else
					{
						m_SpriteWeaponElmIcon.gameObject.SetActive( false );
						foreach( UISprite spriteWeaponRarity in m_SpriteWeaponRarities )
						{
							spriteWeaponRarity.gameObject.SetActive( false );
						}
					}
				}
				break;
			case IconInfo.Type.Accessory:
				{
					// Accessories get a texture and stars but no element icon.
					string path = AccessoryModel.GetImagePath( info.id );
					m_TextureAccessoryIcon.gameObject.SetActive( false );
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
						{
							if( m_TextureAccessoryIcon != null && asset != null && asset.asset != null )
							{
								m_TextureAccessoryIcon.gameObject.SetActive( true );
								m_TextureAccessoryIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true );

					if( info.accessoryModel != null )
					{
						// Same star rule as for weapons: with rarity 2, only the first two stars
						// are shown.
						for( int i = 0; i < m_SpriteAccessoryRarities.Length; ++i )
						{
							if( i < info.accessoryModel.rarity )
							{
								m_SpriteAccessoryRarities[i].gameObject.SetActive( true );
								m_SpriteAccessoryRarities[i].spriteName = info.accessoryModel.GetRarityStarSpriteName( false );
							}
							else
							{
								m_SpriteAccessoryRarities[i].gameObject.SetActive( false );
							}
						}
					}
					else
					{
						foreach( UISprite spriteAccessoryRarity in m_SpriteAccessoryRarities )
						{
							spriteAccessoryRarity.gameObject.SetActive( false );
						}
					}
				}
				break;
			case IconInfo.Type.Building:
				{
					// The building image path comes from the string id, not from the numeric id.
					string path = BuildingModel.BuildingInfo.GetImagePath( info.idString );
					m_TextureIcon.gameObject.SetActive( false );
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
						{
							if( m_TextureIcon != null && asset != null && asset.asset != null )
							{
								m_TextureIcon.gameObject.SetActive( true );
								m_TextureIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true );
				}
				break;
			case IconInfo.Type.Crystal:
				// Crystal uses the large sprite, while Soul and Gold below use the small one.
				m_SpriteIcon.gameObject.SetActive( true );
				m_SpriteIcon.spriteName = "icn_crystal_reward";
				break;
			case IconInfo.Type.Soul:
				m_SpriteIconSmall.gameObject.SetActive( true );
				m_SpriteIconSmall.spriteName = "icn_soul";
				break;
			case IconInfo.Type.Gold:
				m_SpriteIconSmall.gameObject.SetActive( true );
				m_SpriteIconSmall.spriteName = "icn_money";
				break;
			case IconInfo.Type.Package:
				{
					// The path is taken as is from IconInfo.image and is not built from the id.
					string path = info.image;	// イメージパス.
					m_TextureIcon.gameObject.SetActive( false );
					m_pathAsset = path;
					Singleton<ResourceManager>.I.LoadAsyncRequest( path, this, ( AssetModel asset ) =>
						{
							if( m_TextureIcon != null && asset != null && asset.asset != null )
							{
								m_TextureIcon.gameObject.SetActive( true );
								m_TextureIcon.mainTexture = asset.asset as Texture2D;
							}
						}, true, false, true );
				}
				break;
			case IconInfo.Type.Point:
				// Point and ArenaPoint share one sprite widget and differ only in sprite name.
				m_SpriteIconCN.gameObject.SetActive( true );
				m_SpriteIconCN.spriteName = "CP_icon";
				break;
			case IconInfo.Type.ArenaPoint:
				m_SpriteIconCN.gameObject.SetActive( true );
				m_SpriteIconCN.spriteName = "GP_icon";
				break;
		}
	}

	/// <summary>
	/// Plain data bag; which fields matter depends on type, and a null model field makes SetPresent
	/// fall back to the simpler icon.
	/// </summary>
	public class IconInfo
	{
		/// <summary>
		/// Eather and Mate have no case in SetPresent, and none of the converters here produce
		/// them.
		/// </summary>
		public enum Type
		{
			Card		= 0x01,
			Gold		= 0x02,
			Eather		= 0x03,
			Mate		= 0x04,
			Crystal		= 0x05,
			Weapon		= 0x06,
			Building	= 0x07,
			Item		= 0x08,
			Soul		= 0x09,
			Accessory	= 0x0A,
			Package		= 0x60,
			Point		= 66,	// コイン
			ArenaPoint = 88,// ゴールド・ソウル・鍵を得る時のポイント
		}

		public Type type;
		public int id;
		/// <summary>
		/// Read only by the Building branch.
		/// </summary>
		public string idString;
		public ItemModel.Param itemModel;
		public CardModel.Param cardModel;
		public WeaponModel.Param weaponModel;
		public AccessoryModel.Param accessoryModel;
		public string image;					// パッケージ(ギフトボックス)用のイメージパス.
	}

}
