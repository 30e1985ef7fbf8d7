/*
 * A retinue entry whose ids are held as decimal strings and read through ulong properties; the
 * predicates classify the entry from openFlag and RetinueCardId.
 */
using System;

public class RetinueModel : BaseModel
{
    public Param result;

    [Serializable]
    public class Param
    {
        /// <summary>
        /// Ids default to "0", so the ulong getters return 0 on a new Param instead of failing to
        /// parse.
        /// </summary>
        public string id = 0.ToString();
        public string userCardId = 0.ToString();
        public string retinueCardId = 0.ToString();
        public int userId;
        public int orderId;
        public int rarity;
        public int openFlag;
        public int canUpgrade;

        public ulong Id { get { return ulong.Parse(id); } set { id = value.ToString(); } }
        public ulong UserCardId { get { return ulong.Parse(userCardId); } set { userCardId = value.ToString(); } }
        public ulong RetinueCardId { get { return ulong.Parse(retinueCardId); } set { retinueCardId = value.ToString(); } }

        /// <summary>
        /// A closed entry is neither empty nor followered; an open one is exactly one of the two,
        /// depending on whether RetinueCardId is 0.
        /// </summary>
        public bool IsEmpty() { return (IsOpen() && RetinueCardId == 0); }
        public bool IsOpen() { return (openFlag != 0); }
        public bool IsFollowered() { return (IsOpen()) && (RetinueCardId != 0); }
        public bool CanUpgrade() { return (canUpgrade != 0); }
    }
}
