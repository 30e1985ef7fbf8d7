/*
 * Describes one town mission whose reward is packed into the comma-separated val string and read
 * according to type. Each accessor splits val and parses the field that belongs to its reward
 * kind. When the type does not match or parsing fails, it returns a fallback: 1 for Num, -1 for
 * the ids, Rarity and Level, and an empty string for buildingModelId.
 */
using UnityEngine;
using System;

/// <summary>
/// タウンミッションモデル.
/// </summary>
public class TownMissionModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public string id = 0.ToString();

		/// <summary>
		/// ulong.Parse throws on an empty or non-numeric id, so the id text must stay digits; the
		/// setter writes the decimal text back.
		/// </summary>
		public ulong Id{ get { return ulong.Parse (id); } set { id = value.ToString(); } }

		/// <summary>
		/// アイテム報酬種別.
		/// </summary>
		public enum TypeIndex
		{
			Card	= 1,		//カード	1	Re
			Gold	= 2,		//ゴールド	2	Cc
			Eather	= 3,		//エーテル	3	--
			Mate	= 4,		//フレンド	4	Cc
			Crystal	= 5,		//クリスタル	5	Cry
			Weapon	= 6,		//武器	6	We
			Building= 7,		//建造物	7	We
			Item	= 8,		//アイテム	8	Fi
			Soul	= 9,		//スキルコイン	9	Cy
			Accessory= 10,		//アクセサリ	10
		}

		public int type;

		public TypeIndex RewardType { get { return (TypeIndex)type; } set{type = (int)value;} }

		public float progression;
		public float Progression{ get{ return progression; } }
		public string status = string.Empty;
		public string timeInfo = string.Empty;
		public int isCleared = 0;
		/// <summary>
		/// True only when the int is exactly 1; the setter writes 1 or 0, and IsAchieved and IsNew
		/// follow the same rule.
		/// </summary>
		public bool IsCleared { get {return isCleared == 1;} set{isCleared = value ? 1 : 0;} }
		public int isAchieved = 0;
		public bool IsAchieved { get {return isAchieved == 1;} set{isAchieved = value ? 1 : 0;} }
		public int isNew = 0;
		public bool IsNew { get { return isNew == 1; } set{isNew = value ? 1 : 0;} }
		public string val = 0.ToString();
		public string name = string.Empty;

		/// <summary>
		/// For Item it reads the second field, so "120,5" gives 5; a missing or non-numeric field
		/// gives 1. Gold, the other plain types and any unlisted type parse all of val, so "300"
		/// gives 300 but "300,2" fails and gives 1. Card, Weapon, Building and Accessory always
		/// give 1.
		/// </summary>
		public int Num
		{
			get
			{
				switch (RewardType) {
				case TypeIndex.Item:
				{
					var split = val.Split( new Char[] { ',' });
					int num = 0;
					if (split.Length > 1 && int.TryParse (split[1], out num)) {
						return num;
					}
					break;
				}
				case TypeIndex.Gold:
				case TypeIndex.Eather:
				case TypeIndex.Mate:
				case TypeIndex.Crystal:
				case TypeIndex.Soul:
				default:
				{
					int num = 0;
					if (int.TryParse (val, out num)) {
						return num;
					}
					break;
				}
				case TypeIndex.Card:
				case TypeIndex.Weapon:
				case TypeIndex.Building:
				case TypeIndex.Accessory:
					break;
				}
				return 1;
			}
		}

		/// <summary>
		/// Card reads rarity from the second field and Weapon or Accessory from the third; for
		/// example, a Weapon val of "10,3,4" gives rarity 4. Every other type, and any short or
		/// non-numeric val, gives -1.
		/// </summary>
		public int Rarity 
		{
			get
			{
				switch (RewardType) {
				case TypeIndex.Card:
				{
					var split = val.Split( new Char[] { ',' });
					int ret;
					if(split.Length > 1 && int.TryParse( split[1], out ret ))
					{
						return ret;
					}
					break;
				}
				case TypeIndex.Weapon:
				case TypeIndex.Accessory:
				{
					var split = val.Split( new Char[] { ',' });
					int ret = 0;
					if(split.Length > 2 && int.TryParse( split[2], out ret ))
					{
						return ret;
					}
					break;
				}}
				return -1;
			}
		}

		/// <summary>
		/// Split always returns at least one element, so split[0] needs no length check; a Card val
		/// of "501,3" gives 501. wId, iId and aId read the same first field for their own types.
		/// </summary>
		public int cId
		{
			get {
				switch (RewardType) {
				case TypeIndex.Card:
				{
					var split = val.Split( new Char[] { ',' });
					int ret = 0;
					if(int.TryParse( split[0], out ret ))
					{
						return ret;
					}
					break;
				}}
				return -1;
			}
		}

		public int wId
		{
			get {
				switch (RewardType) {
				case TypeIndex.Weapon:
				{
					var split = val.Split( new Char[] { ',' });
					int ret = 0;
					if(int.TryParse( split[0], out ret ))
					{
						return ret;
					}
					break;
				}}
				return -1;
			}
		}

		public int iId
		{
			get {
				switch (RewardType) {
				case TypeIndex.Item:
				{
					var split = val.Split( new Char[] { ',' });
					int ret = 0;
					if(int.TryParse( split[0], out ret ))
					{
						return ret;
					}
					break;
				}}
				return -1;
			}
		}

		public int aId
		{
			get {
				switch (RewardType) {
				case TypeIndex.Accessory:
				{
					var split = val.Split( new Char[] { ',' });
					int ret = 0;
					if(int.TryParse( split[0], out ret ))
					{
						return ret;
					}
					break;
				}}
				return -1;
			}
		}

		/// <summary>
		/// Returns the second field as raw text with no parsing, and an empty string when the type
		/// is not Building or there is no comma.
		/// </summary>
		public string buildingModelId
		{
			get {
				switch (RewardType) {
				case TypeIndex.Building:
				{
					var split = val.Split( new Char[] { ',' });
					if(split.Length > 1)
					{
						return split[1];
					}
					break;
				}}
				return string.Empty;
			}
		}

		/// <summary>
		/// For Weapon it reads the second field, so "10,3,4" gives level 3; any other case gives
		/// -1.
		/// </summary>
		public int Level
		{
			get {
				switch (RewardType) {
				case TypeIndex.Weapon:
				{
					var split = val.Split( new Char[] { ',' });
					int ret = 0;
					if(split.Length > 1 && int.TryParse( split[1], out ret ))
					{
						return ret;
					}
					break;
				}}
				return -1;
			}
		}
	}
}
