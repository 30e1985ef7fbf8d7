/*
 * Describes one reward as an entity type plus a comma-separated value string, and exposes typed
 * getters that split value according to the type. The first field is a master id for cards,
 * weapons, items and packages; the second is a count, level, motion type or building model id; the
 * third is a rarity, item group or package asset name. Each getter splits value again on every
 * read and falls back to -1, 1, None or an empty string when the type doesn't match, or a field is
 * missing or not a number.
 */
using System;

public class VipRewardTemplate
{
    public int entityType;
    public string entityValue;
    public int entityNum;
    public string name;
    public string desc;
    /// <summary>
    /// Defaults to "0", so on a new instance Num parses the whole value and returns 0.
    /// </summary>
    public string value = 0.ToString();

    //受け取った entityType (int) で扱いやすい様に型を変換して読む
    public TypeIndex Type
    {
        get
        {
            // The cast is unchecked, so an entityType outside TypeIndex reads as an unnamed enum
            // value.
            return (TypeIndex)entityType;
        }
        set
        {
            entityType = (int)value;
        }
    }

    /// <summary>
    /// For items, fragments and packages the count is the second field, so "101,5" gives 5; points
    /// return entityNum; other types such as Gold parse the whole value, so "300" gives 300. A
    /// failed parse gives 1.
    /// </summary>
    public int Num
    {
        get
        {
            switch ((TypeIndex)entityType)
            {
                case TypeIndex.Item:
                case TypeIndex.WeaponFragment:
                case TypeIndex.CardFragment:
                case TypeIndex.Package:
                    {
                        string[] arr = value.Split(',');
                        int num = 0;
                        if (arr.Length > 1 && int.TryParse(arr[1], out num))
                        {
                            return num;
                        }
                    }
                    break;
                // Cards, weapons and buildings always give 1, since their second field holds a
                // motion type, a level or a building model id.
                case TypeIndex.Card:
                case TypeIndex.Weapon:
                case TypeIndex.Building:
                    {
                    }
                    break;
                case TypeIndex.Point:
                case TypeIndex.ArenaPoint:
                    {
                        return entityNum;
                    }
                default:
                    {
                        int num = 0;
                        if (int.TryParse(value, out num))
                        {
                            return num;
                        }
                    }
                    break;
            }
            return 1;
        }
    }

    //cid = card_title_m.c_master_id
    public int cId
    {
        get
        {
            // Only the first field is parsed, and it needs no length check because Split returns
            // at least one element.
            if (((TypeIndex)entityType) == TypeIndex.Card)
            {
                string[] arr = value.Split(',');
                int num = 0;
                if (int.TryParse(arr[0], out num))
                {
                    return num;
                }
            }
            return - 1;
        }
    }

    //wid = weapon_master.w_master_id
    public int wId
    {
        get
        {
            // Same rule as cId, for weapons.
            if (((TypeIndex)entityType) == TypeIndex.Weapon)
            {
                string[] arr = value.Split(',');
                int num = 0;
                if (int.TryParse(arr[0], out num))
                {
                    return num;
                }
            }
            return - 1;
        }
    }

    //iid = item_master.i_master_id
    public int iId
    {
        get
        {
            // Same rule as cId, for items.
            if (((TypeIndex)entityType) == TypeIndex.Item)
            {
                string[] arr = value.Split(',');
                int num = 0;
                if (int.TryParse(arr[0], out num))
                {
                    return num;
                }
            }
            return - 1;
        }
    }

    //buildingModelId = building_model.building_model
    public string buildingModelId
    {
        get
        {
            if (((TypeIndex)entityType) == TypeIndex.Building)
            {
                // Returns the second field as text, so "12,ab" gives "ab"; a value without a comma
                // gives an empty string.
                string[] arr = value.Split(',');
                if (arr.Length > 1) return arr[1];
            }
            return string.Empty;
        }
    }

    //武器レベル
    public int Level
    {
        get
        {
            if (((TypeIndex)entityType) == TypeIndex.Weapon)
            {
                string[] arr = value.Split(',');
                int lv = 0;
                // For the weapon value "3001,20,4" this gives level 20, while wId gives 3001 and
                // Rarity gives 4.
                if (arr.Length > 1 && int.TryParse(arr[1], out lv))
                {
                    return lv;
                }
            }
            return -1;
        }
    }

    //アイテムグループ
    public ItemModel.Param.CategoryGroup Group
    {
        get
        {
            if (((TypeIndex)entityType) == TypeIndex.Item)
            {
                string[] arr = value.Split(',');
                int grp = 0;

                // The third field is cast to CategoryGroup without a range check; fewer than three
                // fields, or a non-number, gives None.
                if (arr.Length > 2 && int.TryParse(arr[2], out grp))
                {
                    return (ItemModel.Param.CategoryGroup)grp;
                }
            }
            return ItemModel.Param.CategoryGroup.None;
        }
    }

    //モーションタイプ
    public int cMotionType
    {
        get
        {
            if (((TypeIndex)entityType) == TypeIndex.Card)
            {
                string[] arr = value.Split(',');
                int motion = 0;
                if (arr.Length > 1 && int.TryParse(arr[1], out motion))
                {
                    return motion;
                }
            }
            return - 1;
        }
    }

    //レアリティ
    public int Rarity
    {
        get
        {
            // Cards and weapons share the layout id,second,rarity, so the card value "10,2,5"
            // gives Rarity 5 and cMotionType 2.
            switch ((TypeIndex)entityType)
            {
                case TypeIndex.Card:
                case TypeIndex.Weapon:
                    {
                        string[] arr = value.Split(',');
                        int rare = 0;
                        if (arr.Length > 2 && int.TryParse(arr[2], out rare))
                        {
                            return rare;
                        }
                    }
                    break;
            }
            return - 1;
        }
    }

    //int型として読めない値の場合は -1
    public int TryValueToId(string value)
    {
        // The parameter hides the value field, so this parses the string passed in, not this
        // reward's value.
        int id = 0;
        if (int.TryParse(value,out id))
        {
            return id;
        }
        return -1;
    }

    //pid = gift_pack.pack_id
    public int pId
    {
        get
        {
            // Same rule as cId, for packages.
            if (((TypeIndex)entityType) == TypeIndex.Package)
            {
                string[] arr = value.Split(',');
                int pid = 0;
                if (int.TryParse(arr[0], out pid))
                {
                    return pid;
                }
            }
            return -1;
        }
    }

    //アイテムイメージ
    public string pImagePath
    {
        get
        {
            switch ((TypeIndex)entityType)
            {
                case TypeIndex.Package:
                    {
                        string[] arr = value.Split(',');
                        // The package value "5,x,abc" gives "TexturesDL/Activity/Package/abc.png";
                        // for points, the whole non-empty value becomes a file name under
                        // TexturesDL/Details.
                        if (arr.Length > 2) return "TexturesDL/Activity/Package/" + arr[2] + ".png";
                    }
                    break;
                case TypeIndex.Point:
                case TypeIndex.ArenaPoint:
                    {
                        if (!string.IsNullOrEmpty(value))
                        {
                            return "TexturesDL/Details/" + value + ".png";
                        }
                    }
                    break;
            }
            return string.Empty;
        }
    }

    //アイテムモデル
    public string pModelPath
    {
        get
        {
            if (((TypeIndex)entityType) == TypeIndex.Package)
            {
                string[] arr = value.Split(',');
                // Uses the same third field as pImagePath, but ends in .prefab instead of .png.
                if (arr.Length > 2) return "TexturesDL/Activity/Package/" + arr[2] + ".prefab";
            }
            return string.Empty;
        }
    }

    /// <summary>
    /// Every getter above casts entityType to this enum; a type that isn't listed, such as 0, takes
    /// Num's default branch and gets -1 or empty from the others.
    /// </summary>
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
        Exp = 10,
        WeaponFragment = 11,
        CardFragment = 12,
		Package = 96,
		Point = 66, //!< カードポイント
		ArenaPoint = 88,
    }
}
