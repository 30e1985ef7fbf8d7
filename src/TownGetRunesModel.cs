/*
 * Request and reply shapes for bulk collecting town runes and souls. Each request lists ubIds and
 * keeps its relative path in a static field, and each reply returns the updated user status; the
 * runes reply also lists, per ubId, the items added and the next collection time, plus an item
 * list.
 */
using System.Collections.Generic;

public class TownGetRunesModel : BaseModel
{
    public Param result = new Param();

    public class Param
    {
        public UserStatusModel.Param userStatus;
        /// <summary>
        /// Unlike itemList, addstones has no initializer, so it stays null until assigned.
        /// </summary>
        public List<RuneGetInfo> addstones;
        public List<ItemModel.Param> itemList = new List<ItemModel.Param>();

        public class RuneGetInfo
        {
            public int ubId;
            /// <summary>
            /// Defaults to the Unix epoch written as text.
            /// </summary>
            public string nextCollectableAt = "1970-01-01 00:00:00";
            public List<VipRewardTemplate> addItem = new List<VipRewardTemplate>();
        }
    }

    public class RequestGetRunes
    {
        public static string path = "ajax/city/bulkstones";
        public List<int> ubIds = new List<int>();

        public RequestGetRunes()
        {
        }
    }
}

public class TownGetSoulsModel : BaseModel
{
    public Param result = new Param();

    public class Param
    {
        /// <summary>
        /// Unlike the runes reply, this Param carries only the user status, which is null until
        /// assigned.
        /// </summary>
        public UserStatusModel.Param userStatus;

        public Param()
        {
        }
    }

    public class RequestGetSouls
    {
        public static string path = "ajax/city/bulksouls";
        public List<int> ubIds = new List<int>();

        public RequestGetSouls()
        {
        }
    }
}
