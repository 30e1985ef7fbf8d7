/*
 * Data for a friend's retinue card, with its id kept as decimal text.
 */
using System;
using System.Collections.Generic;

public class FriendRetinueModel : BaseModel
{
    [Serializable]
    public class Param
    {
        public string retinueid = string.Empty;
        public int cardid;
        public int rarity;
        public int evolveStep;
        public int level = 1;
        public List<RetinueSkillInfo> skill = new List<RetinueSkillInfo>();

        /// <summary>
        /// The getter parses on each read, so the default empty retinueid makes it throw; the
        /// setter stores the decimal text.
        /// </summary>
        public ulong RetinueId { get { return ulong.Parse(retinueid); } set { retinueid = value.ToString(); } }
    }
}
