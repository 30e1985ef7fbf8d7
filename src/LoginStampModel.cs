/*
 * Holds the monthly login stamp table and works out what each day's reward looks like. Each
 * LoginStampInfo keeps its reward as entityType plus a comma-separated value string; item rewards
 * read a product id and a category group from that string, and the two debris categories are
 * looked up in the global cached debris data to get sprite, rarity and image. Other rewards fall
 * back to CNMarketModel for the image path and to empty or zero values elsewhere.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoginStampModel : BaseModel
{
	public static string URL="ajax/loginstamp/list";
	
	// 得到签到表的时候返回值
	public Param result = new Param();

	[Serializable]
    public class Param
    {
        public List<LoginStampInfo> loginStampList = new List<LoginStampInfo>();   
        public int totalStampCount;   
		public bool canCheckin; 
		public int month;
		public string desc;
	}
	
	public class LoginStampInfo
	{
		public int id;
		public int day;
		public int entityType;
		public string entityValue;
		public int entityNum;
		public int vipLevel;
		public int multiple;	
		public string name = string.Empty;
		public string desc = string.Empty;
		public string value = string.Empty;
		/// <summary>
		/// Looks up character debris by product id and entityNum in the shared cached debris data;
		/// getFragmentWeaponInfo does the same for weapon debris.
		/// </summary>
		public DebrisCardModel getFragmentCardInfo()
		{
			return GAME_GLOBAL.I.CachedDebrisData.GetCharaDebrisSimple (GetProductId (), entityNum);			
		}
		
		public DebrisWeaponModel getFragmentWeaponInfo()
		{
			return GAME_GLOBAL.I.CachedDebrisData.GetWeaponDebrisSimple (GetProductId (), entityNum);		
		}
		
		/// <summary>
		/// Casts the raw entityType integer to the market product type enum.
		/// </summary>
		public CNMarketModel.Param.MarketInfo.ProductInfo.ProductType ProductType_
		{
			get{ return (CNMarketModel.Param.MarketInfo.ProductInfo.ProductType)entityType;}
		}
		
		/// <summary>
		/// Splits value on commas on every call and returns the field at idx, or an empty string
		/// when idx is negative or past the end; for value "1001,5,3" index 2 gives "3" and index 3
		/// gives an empty string.
		/// </summary>
		public string GetProductInfoAtIndex( int idx )
		{
			string [] str_ary = value.Split(',');
			if( idx < str_ary.Length && idx >= 0 )
			{
				return str_ary [idx];
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Only item rewards have a product id, parsed from the first field of value; every other
		/// type yields 0.
		/// </summary>
		public int GetProductId()
		{
			if( ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
			{
				return int.Parse(GetProductInfoAtIndex(0));
			}
			return 0;
		}
		
		/// <summary>
		/// For items, reads the third field of value as the category group; a non-item reward or a
		/// missing or empty third field gives None.
		/// </summary>
		public ItemModel.Param.CategoryGroup GetItemCategoryGroup()
		{
			if( ProductType_ != CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
			{
				return ItemModel.Param.CategoryGroup.None;
			}
			string str = GetProductInfoAtIndex(2);
			if (!string.IsNullOrEmpty(str))
			{
				return (ItemModel.Param.CategoryGroup)int.Parse (str);
			}
			
			return ItemModel.Param.CategoryGroup.None;
		}
		
		
		/// <summary>
		/// Only character and weapon debris items have a sprite name, taken from their debris
		/// model; every other reward gets an empty string.
		/// </summary>
		public string getProductTypeSprite()
		{
			
			if( ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
			{
				if( GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
				{
					return getFragmentCardInfo().GetWeaponIconSpriteName();
				}else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
				{
					return getFragmentWeaponInfo().GetElmIconSpriteName();
				}
			}
					
			return string.Empty;
		}
		
		/// <summary>
		/// Rarity comes from the debris model for debris items and is 0 for any other reward.
		/// </summary>
		public int GetFragmentRarity()
		{
			if( ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item)
			{
				if( GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
				{
					return getFragmentCardInfo().rarity;
				}else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)
				{
					return getFragmentWeaponInfo().rarity;
				}
			}
			return 0;
		}			
					
		/// <summary>
		/// Debris items use their debris model's image path; all other rewards, including
		/// non-debris items, are resolved by CNMarketModel from the product type and the raw value
		/// string.
		/// </summary>
		public string GetImagePath()
		{
			if( ProductType_ == CNMarketModel.Param.MarketInfo.ProductInfo.ProductType.Item )
			{
				if( GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Character)
				{
					return getFragmentCardInfo().GetImagePath();
				}else if(GetItemCategoryGroup() == ItemModel.Param.CategoryGroup.Debris_Weapon)	
				{
					return	getFragmentWeaponInfo().GetImagePath();
				}
			}
			return CNMarketModel.GetImagePath( ProductType_, value);
		}	

	}
	
}
