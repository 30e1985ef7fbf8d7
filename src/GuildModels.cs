/*
 * Data models for guild calls: the player's guild status, member lists and guild details.
 * GuildModel.Info stores position and last action as ints and exposes them as enums by casting; an
 * int outside the enum values still casts without error. Member entries pair that status with
 * common friend info, and the detail reply nests the guild's own fields under userGuild beside
 * event and ranking flags. Flags sent as ints become booleans by comparison with Refer constants.
 */
using System;
using System.Collections.Generic;

public class GuildModel : BaseModel
{
    [Serializable]
    public class Info
    {
        public enum GUILD_POSITION
        {
            MEMBER = 0,
            CHAIRMAN = 1
        }
		
        public enum ActionType
        {
            GUILD_USER_LAST_ACTION_NONE = 0,
            GUILD_USER_LAST_ACTION_ACCEPTED = 1,
            GUILD_USER_LAST_ACTION_KICKED = 2,
            GUILD_USER_LAST_ACTION_PROMOTED = 3
        }

        public ActionType LastAction { get { return (ActionType)lastAction; } }
        public GUILD_POSITION GuildPosition { get { return (GUILD_POSITION)position; } }

        public int id;
        public int userId;
        public int contribution;

        public int guildId;
        public int lastAction;
        public DateInfo lastLeave = new DateInfo();
        public int position;

        public bool HasGuild()
        {
            // A guildId of 0 means the player belongs to no guild.
            return guildId != 0;
        }
    }

    public Info userGuildStatus = new Info();
    
    public int guildCost;
    public int guildQuestEnable;
    /// <summary>
    /// True only when the int equals the GUILD_QUEST_ON value; any other value reads as off.
    /// </summary>
    public bool GuildQuestEnable { get { return guildQuestEnable == (int)Refer.GUILD_QUEST.GUILD_QUEST_ON; } }
}

public class UserGuildInfoModel : BaseModel
{
    public const string URL = "ajax/guild/updateuserinfo";
    /// <summary>
    /// This call replies with a bare Info object as its result.
    /// </summary>
    public GuildModel.Info result = new GuildModel.Info();
};

public class GuildMemberList: BaseModel
{
    public class SenderParam
    {
        public int guildId;
    }
    
    public const string URL = "ajax/guild/listmember";
    /// <summary>
    /// Starts as an empty list before any reply is read.
    /// </summary>
    public List<GuildMemberModel> result = new List<GuildMemberModel>();
}

[Serializable]
public class GuildMemberModel
{
    public GuildModel.Info guildInfo = new GuildModel.Info();
    public FriendInfo commonInfo = new FriendInfo();
}

public class GuildInfoModel : BaseModel
{
    public class GuildInfoSendParam
    {
        public int guildId;
    }
    public const string URL = "ajax/guild/guildinfo";
	[Serializable]
	public class Param
	{
		public int requestNum;
		public int eventEnable;
		public DateInfo eventEndDate;
		public string eventLeftTime;
		public int rankEnable;
		public DateInfo rankEndDate;
		public string rankLeftTime;
        public class MoreInfo
        {
            public int id;
            public string name;
            public int icon;
            public string announcement;
            public string signature;
            public int openFlag;
            public int minLevel;
            public int maxMember;
            public int currentMember;
            public int leaderUserId;
            public bool applied;
            public DateInfo createdAt = new DateInfo();
            public int imeroomid;
            public int pointScore;
            public int pointRank;
            public float pointRankLead;

            public bool HasParticipateInPointAct
            {
                get
                {
                    // A score of 0 or below counts as not having taken part.
                    return pointScore > 0;
                }
            }
        }
        
        public MoreInfo userGuild = new MoreInfo();
        
        public bool PointEventEnable
        {
            get
            {
                // Same int-to-flag comparison as GuildQuestEnable, here for the point event;
                // PointRankEnable does the same for ranking.
                return eventEnable == (int)Refer.GUILD_POINT_EVENT.GUILD_POINT_EVENT_ON;
            }
        }
        
        public bool PointRankEnable
        {
            get
            {
                return rankEnable == (int)Refer.GUILD_POINT_RANK.GUILD_POINT_RANK_ON;
            }
        }
	}
	
	public Param result = new Param();
}
