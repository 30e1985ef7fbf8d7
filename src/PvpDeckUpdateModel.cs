/*
 * Reply shape for a PvP deck update, which returns the leader card's id and its leader skill with
 * four numbers.
 */
using System;

public class PvpDeckUpdateModel : BaseModel
{
    public static string URL = "ajax/pvp/updatedeck";
    public Param result;

    [Serializable]
    public class Param
    {
        public LeaderCard pvp_extra_info;
    }

    [Serializable]
    public class LeaderCard
    {
        /// <summary>
        /// Inside LeaderCard, Param names the nested class below, not PvpDeckUpdateModel.Param.
        /// </summary>
        public Param leadercard;

        [Serializable]
        public class Param
        {
            public string ucId = string.Empty;
            /// <summary>
            /// On a new Param, -1 and the empty strings are the values kept until something assigns
            /// them.
            /// </summary>
            public int lsId = -1;
            public string lsName = string.Empty;
            public string lsDesc = string.Empty;

            public int lsNum1;
            public int lsNum2;
            public int lsNum3;
            public int lsNum4;
        }
    }
}
