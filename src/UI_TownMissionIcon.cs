/*
 * Turns rewards from quest completions, town missions, and card, weapon, item and accessory
 * records into an IconInfo, then draws that IconInfo as one reward icon. The static factories and
 * the ToIconInfo overloads fill in only a type and an int id or string id. For town missions they
 * also fill a model that carries rarity. SetTownMission reads the IconInfo, hides the shared
 * visuals, and then turns on the sprite, count label, unit list item or texture that suits the
 * type. Textures load asynchronously through ResourceManager, and the path in use is kept in
 * m_pathAsset so CleanAsset can unload it before a one-argument redraw or when the icon is
 * destroyed.
 */
using UnityEngine;
using System;

public class UI_TownMissionIcon : MonoBehaviour {
//--------------------------------------------------------------
	public class IconInfo {
		public enum Type {
			/// <summary>
			/// Numbering starts at 1, so an IconInfo whose type is never set holds 0, which matches
			/// no case in SetTownMission and leaves the icon blank.
			/// </summary>
			Card = 1,	
			Gold,
			Eather,
			Mate,
			Crystal,
			Weapon,
			Building,
			Item,
			Soul,
			Accessory,
		}
		
		public Type type;
		public int id;
		/// <summary>
		/// Used only for Building, whose key is a string rather than an int.
		/// </summary>
		public string idString;
		/// <summary>
		/// Set only by the town mission overload of ToIconInfo; for Card, a non-null cardModel
		/// makes SetTownMission draw a full unit list item instead of the element sprite and icon
		/// texture.
		/// </summary>
		public CardModel.Param cardModel;
		public WeaponModel.Param weaponModel;
		public AccessoryModel.Param accessoryModel;
	}
//--------------------------------------------------------------

	[SerializeField] UISprite m_SpriteIconCrystal;
	[SerializeField] UISprite m_SpriteIconGold;
	[SerializeField] UISprite m_SpriteIconSoul;
	[SerializeField] UITexture m_TextureIcon;
	[SerializeField] UITexture m_TextureItemIcon;
	[SerializeField] UITexture m_TextureWeaponIcon;
	[SerializeField] UITexture m_TextureAccessoryIcon;
	[SerializeField] UISprite m_SpriteElmIcon;
	[SerializeField] UISprite m_SpriteWeaponElmIcon;
	[SerializeField] UISprite[] m_SpriteWeaponRarities;
	[SerializeField] GameObject m_PlaceUnitListItem;
	[SerializeField] UILabel m_LabelValue;
	
	/// <summary>
	/// Path of the texture currently loaded for this icon, or empty; CleanAsset passes it back to
	/// ResourceManager.Unload with this as owner.
	/// </summary>
	string m_pathAsset;
//--------------------------------------------------------------

	public static IconInfo CreateGoldIconInfo()
	{
		IconInfo info = new IconInfo();
		info.type = UI_TownMissionIcon.IconInfo.Type.Gold;
		return info;
	}
	
	public static IconInfo CreateCrystalIconInfo()
	{
		IconInfo info = new IconInfo();
		info.type = UI_TownMissionIcon.IconInfo.Type.Crystal;
		return info;
	}
	
	public static IconInfo CreateBuildingIconInfo()
	{
		IconInfo info = new IconInfo();
		info.type = UI_TownMissionIcon.IconInfo.Type.Building;
		return info;
	}
	
	public static IconInfo CreateAccessoryIconInfo()
	{
		IconInfo info = new IconInfo();
		info.type = UI_TownMissionIcon.IconInfo.Type.Accessory;
		return info;
	}
	
	/// <summary>
	/// Reward types other than the seven listed leave type at 0. Card, Item, Weapon and Accessory
	/// carry rewardId; Crystal, Soul and Gold carry no id, because their icon is a fixed sprite and
	/// the amount comes from the town mission later passed to SetTownMission.
	/// </summary>
	public static IconInfo ToIconInfo(QuestCompleteModel.SubMissionReward.ClearIds.Info rewardInfo)
	{
		IconInfo info = new IconInfo();
		
		switch(rewardInfo.RewardType){
		case QuestCompleteModel.RewardTypeIndex.Card:
			info.type = UI_TownMissionIcon.IconInfo.Type.Card;
			info.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Item:
			info.type = UI_TownMissionIcon.IconInfo.Type.Item;
			info.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Weapon:
			info.type = UI_TownMissionIcon.IconInfo.Type.Weapon;
			info.id = rewardInfo.rewardId;
			break;
		case QuestCompleteModel.RewardTypeIndex.Crystal:
			info.type = UI_TownMissionIcon.IconInfo.Type.Crystal;
			break;
		case QuestCompleteModel.RewardTypeIndex.Soul:
			info.type = UI_TownMissionIcon.IconInfo.Type.Soul;
			break;
		case QuestCompleteModel.RewardTypeIndex.Gold:
			info.type = UI_TownMissionIcon.IconInfo.Type.Gold;
			break;
		case QuestCompleteModel.RewardTypeIndex.Accessory:
			info.type = UI_TownMissionIcon.IconInfo.Type.Accessory;
			info.id = rewardInfo.rewardId;
			break;
		}
		
		return info;
	}
	
	
	public static IconInfo ToIconInfo(WeaponModel.Param weapon)
	{
		IconInfo info = new IconInfo();

		info.type = UI_TownMissionIcon.IconInfo.Type.Weapon;
		info.id = weapon.wId;		
		
		return info;
	}
	
	
	public static IconInfo ToIconInfo(CardModel.Param card)
	{
		IconInfo info = new IconInfo();

		info.type = UI_TownMissionIcon.IconInfo.Type.Card;
		info.id = card.cId;
		
		return info;
	}
	
	
	public static IconInfo ToIconInfo(ItemModel.Param item)
	{
		IconInfo info = new IconInfo();

		info.type = UI_TownMissionIcon.IconInfo.Type.Item;
		info.id = item.iId;
		
		return info;
	}
	
	public static IconInfo ToIconInfo(AccessoryModel.Param item)
	{
		IconInfo info = new IconInfo();
		
		info.type = UI_TownMissionIcon.IconInfo.Type.Accessory;
		info.id = item.aId;
		
		return info;
	}
	
	
	/// <summary>
	/// Unlike the other overloads, this one also builds a card, weapon or accessory param holding
	/// only the id and the mission's Rarity, so SetTownMission has a rarity to draw for weapons and
	/// a model to hand to the unit list item for cards; the params' other fields stay at their
	/// defaults.
	/// </summary>
	public static IconInfo ToIconInfo(TownMissionModel.Param town_mission)
	{
		IconInfo info = new IconInfo();
		
		switch(town_mission.RewardType){
		case TownMissionModel.Param.TypeIndex.Card:
			info.type = UI_TownMissionIcon.IconInfo.Type.Card;
			info.id = town_mission.cId;
			info.cardModel = new CardModel.Param();
			info.cardModel.cId= town_mission.cId;
			info.cardModel.rarity = town_mission.Rarity;
			break;
		case TownMissionModel.Param.TypeIndex.Item:
			info.type = UI_TownMissionIcon.IconInfo.Type.Item;
			info.id = town_mission.iId;
			break;
		case TownMissionModel.Param.TypeIndex.Weapon:
			info.type = UI_TownMissionIcon.IconInfo.Type.Weapon;
			info.id = town_mission.wId;
			info.weaponModel = new WeaponModel.Param();
			info.weaponModel.wId = town_mission.wId;
			info.weaponModel.rarity = town_mission.Rarity;
			break;
		case TownMissionModel.Param.TypeIndex.Building:
			info.type = UI_TownMissionIcon.IconInfo.Type.Building;
			info.idString = town_mission.buildingModelId;
			break;
		case TownMissionModel.Param.TypeIndex.Crystal:
			info.type = UI_TownMissionIcon.IconInfo.Type.Crystal;
			break;
		case TownMissionModel.Param.TypeIndex.Soul:
			info.type = UI_TownMissionIcon.IconInfo.Type.Soul;
			break;
		case TownMissionModel.Param.TypeIndex.Gold:
			info.type = UI_TownMissionIcon.IconInfo.Type.Gold;
			break;
		case TownMissionModel.Param.TypeIndex.Accessory:
			info.type = UI_TownMissionIcon.IconInfo.Type.Accessory;
			info.id = town_mission.aId;
			info.accessoryModel = new AccessoryModel.Param();
			info.accessoryModel.aId = town_mission.aId;
			info.accessoryModel.rarity = town_mission.Rarity;
			break;
		}
		
		return info;
		
	}
	
	
//--------------------------------------------------------------

	public void OnDestroy()
	{
		CleanAsset();
	}
	
	void CleanAsset()
	{
		// Unload only when a path was recorded; resetting to empty afterwards turns a second call,
		// such as OnDestroy after a redraw, into a no-op.
		if(string.IsNullOrEmpty(m_pathAsset) == false){
			ResourceManager.I.Unload(m_pathAsset, this);
		}
		m_pathAsset = string.Empty;
	}
	
	public void SetTownMission(TownMissionModel.Param town_mission)
	{
		IconInfo info = ToIconInfo(town_mission);
		// The old texture is released after the new IconInfo is built but before the new load
		// records its own path in m_pathAsset.
		CleanAsset();
		SetTownMission(info, town_mission);
	}

	/// <summary>
	/// This overload writes m_pathAsset without unloading the earlier path itself; the one-argument
	/// overload calls CleanAsset first. town_mission is read for Num, so it must be non-null for
	/// Item, Crystal, Soul and Gold.
	/// </summary>
	public void SetTownMission(IconInfo info, TownMissionModel.Param town_mission)
	{
		// Every visual is hidden first so a reused icon keeps nothing from its last reward type.
		// The weapon element and rarity sprites are not in this list and are
		// set only in their own cases.
		m_SpriteIconCrystal.gameObject.SetActive(false);
		m_TextureAccessoryIcon.gameObject.SetActive(false);
		// Destroy takes effect at the end of the frame, so removing children while enumerating the
		// transform does not disturb the loop; only children with a UI_UnitListItem, the kind the
		// Card case adds, are removed.
		foreach(Transform child in m_PlaceUnitListItem.transform){
			if(child.GetComponent<UI_UnitListItem>() != null){
				Destroy(child.gameObject);
			}
		}
		m_SpriteIconGold.gameObject.SetActive(false);
		m_SpriteIconSoul.gameObject.SetActive(false);
		m_TextureIcon.gameObject.SetActive(false);
		m_TextureItemIcon.gameObject.SetActive(false);
		m_TextureWeaponIcon.gameObject.SetActive(false);
		m_SpriteElmIcon.gameObject.SetActive(false);
		m_LabelValue.gameObject.SetActive(false); 
		switch(info.type){
		case IconInfo.Type.Card:
			if(info.cardModel != null){
				GameObject obj = Instantiate(Resources.Load("UI/Prefabs/UI_UnitListItem")) as GameObject;
				// Setting parent this way keeps the world transform, so local scale and position
				// are reset afterwards to fit the placeholder.
				obj.transform.parent = m_PlaceUnitListItem.transform;
				obj.transform.localScale = Vector3.one;			
				obj.transform.localPosition = Vector3.zero;
				
				var li = obj.GetComponent<UI_UnitListItem>();
				li.Open(info.cardModel, UI_UnitListItem.ParamShowType.None);
				li.SetTouchEnable(false);
				
			}
			else{
				// Without a card model, as for icons built from quest rewards or card records, the
				// element sprite and an icon texture stand in for the unit list item.
				m_SpriteElmIcon.gameObject.SetActive(true);
				m_SpriteElmIcon.spriteName = CardModel.Param.GetWeaponIconSpriteName(info.id);
				
				string path = CardModel.Param.GetImagePath(CardModel.Param.ImageKind.Icon, info.id);
				m_TextureIcon.gameObject.SetActive(false);
				m_pathAsset = path;
				// The callback checks m_TextureIcon with Unity's null test, which is true once the
				// component is destroyed, so a load finishing after the icon is gone changes
				// nothing; a missing asset leaves the texture hidden.
				ResourceManager.I.LoadAsyncRequest(path, this,  (asset)=>{
					if(m_TextureIcon != null && asset != null && asset.asset != null){
						m_TextureIcon.gameObject.SetActive(true);
						m_TextureIcon.mainTexture = asset.asset as Texture2D;
					}
				});
			}
			break;
		case IconInfo.Type.Item:
			{
				string path = ItemModel.GetImagePath(info.id);
				m_TextureItemIcon.gameObject.SetActive(false);
				m_pathAsset = path;
				ResourceManager.I.LoadAsyncRequest(path, this,  (asset)=>{
					if(m_TextureItemIcon != null && asset != null && asset.asset != null){
						m_TextureItemIcon.gameObject.SetActive(true);
						m_TextureItemIcon.mainTexture = asset.asset as Texture2D;
					}
				});
				
				// The count shows only when Num is above zero: Num 3 gives "×3", while Num 0
				// leaves the label hidden. Crystal, Soul and Gold below show it even at 0.
				if(town_mission.Num > 0) {
					m_LabelValue.gameObject.SetActive(true);
					m_LabelValue.text = "×" + town_mission.Num.ToString();
				}
			}
			break;
		case IconInfo.Type.Weapon:
			{
				string path = WeaponModel.GetImagePath(info.id);
				m_TextureWeaponIcon.gameObject.SetActive(false);
				m_pathAsset = path;
				ResourceManager.I.LoadAsyncRequest(path, this, (asset)=>{
					if(m_TextureWeaponIcon != null && asset != null && asset.asset != null){
						m_TextureWeaponIcon.gameObject.SetActive(true);
						m_TextureWeaponIcon.mainTexture = asset.asset as Texture2D;
					}
				});
				
				// Without a weaponModel, as for icons built from rewards or weapon records, the
				// element sprite and every rarity star are hidden here, since the reset at the top
				// of the method skips them.
				if(info.weaponModel != null){
					m_SpriteWeaponElmIcon.gameObject.SetActive(true);
					m_SpriteWeaponElmIcon.spriteName = info.weaponModel.GetSpriteElmName();
					
					// Lights one star per rarity point from the first slot: rarity 3 with five
					// slots turns on slots 0 to 2 and hides 3 and 4; a rarity above the slot count
					// lights every slot.
					for(int i = 0; i < m_SpriteWeaponRarities.Length; i++){
						if(i < info.weaponModel.rarity){
							m_SpriteWeaponRarities[i].gameObject.SetActive(true);
							m_SpriteWeaponRarities[i].spriteName = info.weaponModel.GetRarityStarSpriteName();	
						}
						else{
							m_SpriteWeaponRarities[i].gameObject.SetActive(false);
						}
					}
				}
				else{
					m_SpriteWeaponElmIcon.gameObject.SetActive(false);
					foreach(UISprite sprite in m_SpriteWeaponRarities){
						sprite.gameObject.SetActive(false);
					}
				}
			}
			break;
		case IconInfo.Type.Building:
			{
				// Buildings reuse m_TextureIcon, the texture the card case uses, keyed by idString
				// instead of id.
				string path = BuildingModel.BuildingInfo.GetImagePath(info.idString);
				m_TextureIcon.gameObject.SetActive(false);
				m_pathAsset = path;
				ResourceManager.I.LoadAsyncRequest(path, this, (asset)=>{
					if(m_TextureIcon != null && asset != null && asset.asset != null){
						m_TextureIcon.gameObject.SetActive(true);
						m_TextureIcon.mainTexture = asset.asset as Texture2D;
					}
				});
			}
			break;
		case IconInfo.Type.Crystal:
			m_SpriteIconCrystal.gameObject.SetActive(true);
			m_LabelValue.gameObject.SetActive(true);
			m_LabelValue.text = "×" + town_mission.Num.ToString();
			break;
		case IconInfo.Type.Soul:
			m_SpriteIconSoul.gameObject.SetActive(true);
			m_LabelValue.gameObject.SetActive(true);
			m_LabelValue.text = "×" + town_mission.Num.ToString();
			break;
		case IconInfo.Type.Gold:
			m_SpriteIconGold.gameObject.SetActive(true);
			m_LabelValue.gameObject.SetActive(true);
			m_LabelValue.text = "×" + town_mission.Num.ToString();
			break;
		case IconInfo.Type.Accessory:
			{
				// Accessories load a thumbnail image by id and draw no rarity stars or count
				// label.
				string path = AccessoryModel.GetThumbnailImagePath(info.id);
				m_TextureAccessoryIcon.gameObject.SetActive(false);
				m_pathAsset = path;
				ResourceManager.I.LoadAsyncRequest(path, this, (asset)=>{
					if(m_TextureAccessoryIcon != null && asset != null && asset.asset != null){
						m_TextureAccessoryIcon.gameObject.SetActive(true);
						m_TextureAccessoryIcon.mainTexture = asset.asset as Texture2D;
					}
				});
			}
			break;
		}
	}
	
//--------------------------------------------------------------
};
