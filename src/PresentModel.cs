/*
 * Represents one present whose type code decides how the comma-separated val string is read. Each
 * typed getter checks PresentType, splits val on commas and parses the field at a fixed index.
 * When the type does not match, or the field is missing or not an integer, the getter returns a
 * fallback instead: 1 for Num, -1 for the ids, Rarity and Level, and an empty string for the path
 * getters. Id is the exception: it parses id with ulong.Parse, so a non-numeric id throws instead
 * of falling back.
 */
using System;

public class PresentModel : BaseModel
{
	public PresentModel.Param result = new PresentModel.Param();

	public class Param
	{
		public enum TypeIndex
		{
			Card = 1,
			Gold = 2,
			Eather = 3,
			Mate = 4,
			Crystal = 5,
			Weapon = 6,
			Building = 7,
			Item = 8,
			Soul = 9,
			Accessory = 10,
			Package = 96,
			Point = 66,
			ArenaPoint = 88
		}

		/// <summary>
		/// Kept as a string and converted through Id; reading Id throws if this string is not an
		/// unsigned integer.
		/// </summary>
		public string id = 0.ToString();

		public string name = string.Empty;

		/// <summary>
		/// Raw type code that PresentType casts without a range check, so a code outside TypeIndex,
		/// such as 11, takes the default branches.
		/// </summary>
		public int type;

		public string comment = string.Empty;

		public string timeInfo = string.Empty;

		public string expire = string.Empty;

		/// <summary>
		/// Its layout depends on type; for Weapon, index 0 is the id, 1 the level, 2 the count and
		/// 3 the rarity.
		/// </summary>
		public string val = 0.ToString();

		public ulong Id
		{
			get
			{
				return ulong.Parse(this.id);
			}
			set
			{
				// The setter writes the number back as its decimal string, which the getter can
				// always parse again.
				this.id = value.ToString();
			}
		}

		public PresentModel.Param.TypeIndex PresentType
		{
			get
			{
				return (PresentModel.Param.TypeIndex)this.type;
			}
			set
			{
				this.type = (int)value;
			}
		}

		/// <summary>
		/// Weapon reads its count at index 2, while Building, Item and Package read index 1. Card
		/// and Accessory always give 1, and other types parse the whole val. For example, Gold with
		/// val "500" gives 500, and Item with "12,3" gives 3.
		/// </summary>
		public int Num
		{
			get
			{
				switch (this.PresentType)
				{
				case PresentModel.Param.TypeIndex.Card:
					break;
				case PresentModel.Param.TypeIndex.Weapon:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (fields.Length > 2 && int.TryParse(fields[2], out parsed))
					{
						return parsed;
					}
					break;
				}
				case PresentModel.Param.TypeIndex.Building:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (fields.Length > 1 && int.TryParse(fields[1], out parsed))
					{
						return parsed;
					}
					break;
				}
				case PresentModel.Param.TypeIndex.Accessory:
					break;
				case PresentModel.Param.TypeIndex.Item:
				case PresentModel.Param.TypeIndex.Package:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (fields.Length > 1 && int.TryParse(fields[1], out parsed))
					{
						return parsed;
					}
					break;
				}
				default:
				{
					int parsed;
					if (int.TryParse(this.val, out parsed))
					{
						return parsed;
					}
					break;
				}
				}
				return 1;
			}
		}

		/// <summary>
		/// Card keeps its rarity at index 1 and Weapon at index 3; Accessory always reports 0 and
		/// any other type -1.
		/// </summary>
		public int Rarity
		{
			get
			{
				switch (this.PresentType)
				{
				case PresentModel.Param.TypeIndex.Card:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (fields.Length > 1 && int.TryParse(fields[1], out parsed))
					{
						return parsed;
					}
					break;
				}
				case PresentModel.Param.TypeIndex.Weapon:
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (fields.Length > 3 && int.TryParse(fields[3], out parsed))
					{
						return parsed;
					}
					break;
				}
				case PresentModel.Param.TypeIndex.Accessory:
					return 0;
				}
				return -1;
			}
		}

		/// <summary>
		/// Index 0 needs no length check, because Split always returns at least one element; an
		/// empty val just fails to parse and gives -1.
		/// </summary>
		public int cId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Card)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (int.TryParse(fields[0], out parsed))
					{
						return parsed;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Same index-0 rule as cId, but only for Weapon presents.
		/// </summary>
		public int wId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Weapon)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (int.TryParse(fields[0], out parsed))
					{
						return parsed;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Same index-0 rule as cId, but only for Item presents.
		/// </summary>
		public int iId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Item)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (int.TryParse(fields[0], out parsed))
					{
						return parsed;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Same index-0 rule as cId, but only for Accessory presents.
		/// </summary>
		public int aId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Accessory)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (int.TryParse(fields[0], out parsed))
					{
						return parsed;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Building keeps its model id at index 2. The parsed is empty when the type differs or the
		/// field is absent.
		/// </summary>
		public string buildingModelId
		{
			get
			{
				if (this.PresentType != PresentModel.Param.TypeIndex.Building)
				{
					return string.Empty;
				}
				string[] fields = this.val.Split(new char[]
				{
					','
				});
				if (fields.Length > 2)
				{
					return fields[2];
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Weapon level sits at index 1, between the id and the count.
		/// </summary>
		public int Level
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Weapon)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (fields.Length > 1 && int.TryParse(fields[1], out parsed))
					{
						return parsed;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Package id is read from index 0, and its count is read from index 1 by Num.
		/// </summary>
		public int pId
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Package)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					int parsed;
					if (int.TryParse(fields[0], out parsed))
					{
						return parsed;
					}
				}
				return -1;
			}
		}

		/// <summary>
		/// Builds the texture path from the name at index 2; for example, val "5,1,box" gives
		/// TexturesDL/Activity/Package/box.png.
		/// </summary>
		public string pImagePath
		{
			get
			{
				if (this.PresentType == PresentModel.Param.TypeIndex.Package)
				{
					string[] fields = this.val.Split(new char[]
					{
						','
					});
					if (fields.Length > 2)
					{
						return "TexturesDL/Activity/Package/" + fields[2] + ".png";
					}
				}
				return string.Empty;
			}
		}
	}
}
