using System;
using System.Collections.Generic;

/// <summary>
/// 頭装備(アクセサリー): up to three skills; a skill of type 2 is a passive skill of its wearer.
/// </summary>
public class AccessoryModel : BaseModel
{
	public Param result;

	/// <summary>
	/// Accessory id is zero padded to 8 digits: id 1234 gives "Accessory/Textures/acc_00001234.png".
	/// </summary>
	public static string GetImagePath(int accessoryId)
	{
		return string.Format("Accessory/Textures/acc_{0:D8}.png", accessoryId);
	}

	public static string GetThumbnailImagePath(int accessoryId)
	{
		// Uses the same eight-digit padding as GetImagePath: id 1234 gives
		// "Accessory/ThumbnailTextures/acc_00001234.png".
		return string.Format("Accessory/ThumbnailTextures/acc_{0:D8}.png", accessoryId);
	}

	/// <summary>
	/// The passive skills of the accessory's skill slots of type 2; none for a null accessory.
	/// </summary>
	public static List<PassiveSkill> GetAccessoryPassiveSkillList(AccessoryModel.Param accessory)
	{
		// Always returns a new list, never null, with zero to three entries in slot order.
		List<PassiveSkill> list = new List<PassiveSkill>();
		if (accessory == null)
		{
			return list;
		}
		if (accessory.sType1 == 2)
		{
			// The XorInt values are converted to int for the PassiveSkill constructor. Slot 3's id
			// is an XorInt too, unlike the ids of slots 1 and 2.
			list.Add(new PassiveSkill(accessory.sId1, accessory.sName1, accessory.sDesc1, (int)accessory.sPType1,
				(int)accessory.sNum11, (int)accessory.sNum21, (int)accessory.sNum31, (int)accessory.sNum41, (int)accessory.sNum51, (int)accessory.sNum61, accessory.sDType1));
		}
		if (accessory.sType2 == 2)
		{
			list.Add(new PassiveSkill(accessory.sId2, accessory.sName2, accessory.sDesc2, (int)accessory.sPType2,
				(int)accessory.sNum12, (int)accessory.sNum22, (int)accessory.sNum32, (int)accessory.sNum42, (int)accessory.sNum52, (int)accessory.sNum62, accessory.sDType2));
		}
		if (accessory.sType3 == 2)
		{
			list.Add(new PassiveSkill((int)accessory.sId3, accessory.sName3, accessory.sDesc3, (int)accessory.sPType3,
				(int)accessory.sNum13, (int)accessory.sNum23, (int)accessory.sNum33, (int)accessory.sNum43, (int)accessory.sNum53, (int)accessory.sNum63, accessory.sDType3));
		}
		return list;
	}

	[Serializable]
	public class Param
	{
		public int aId;
		/// <summary>
		/// Starts as the string "0", not empty.
		/// </summary>
		public string uaId = 0.ToString();
		public string name = string.Empty;
		public int rar;
		public int sMoney;

		public int sType1;
		public int sId1;
		public string sName1;
		public string sDesc1;
		public int sDType1;
		public XorInt sPType1;
		public XorInt sNum11;
		public XorInt sNum21;
		public XorInt sNum31;
		public XorInt sNum41;
		/// <summary>
		/// The fifth and sixth values of each slot start at -1 when the data leaves them out, while
		/// the other values start at 0.
		/// </summary>
		public XorInt sNum51 = (XorInt)(-1);
		public XorInt sNum61 = (XorInt)(-1);

		public int sType2;
		public int sId2;
		public string sName2;
		public string sDesc2;
		public int sDType2;
		public XorInt sPType2;
		public XorInt sNum12;
		public XorInt sNum22;
		public XorInt sNum32;
		public XorInt sNum42;
		public XorInt sNum52 = (XorInt)(-1);
		public XorInt sNum62 = (XorInt)(-1);

		public int sType3;
		public XorInt sId3;
		public string sName3;
		public string sDesc3;
		public int sDType3;
		public XorInt sPType3;
		public XorInt sNum13;
		public XorInt sNum23;
		public XorInt sNum33;
		public XorInt sNum43;
		public XorInt sNum53 = (XorInt)(-1);
		public XorInt sNum63 = (XorInt)(-1);

		/// <summary>
		/// 戦力値への加算
		/// </summary>
		public float asPower1;
		public float asPower2;
		public float asPower3;
		public float asPower4;

		/// <summary>
		/// rarity and rar are the same field.
		/// </summary>
		public int rarity { get { return this.rar; } set { this.rar = value; } }

		public string GetImagePath()
		{
			return AccessoryModel.GetImagePath(aId);
		}

		public string GetRarityStarSpriteName(bool isLargeSize = false)
		{
			// Rarity is padded to two digits as for weapons: rarity 5 gives "icn_raritystar_05".
			return (isLargeSize) ? string.Format("icn_raritystar_m_{0:00}", this.rarity) : string.Format("icn_raritystar_{0:00}", this.rarity);
		}
	}
}
