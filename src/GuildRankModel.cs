/*
 * Receives a page of the guild ranking and, through SetupPointRankItems, merges it into shared
 * game state: each listed guild gets its score and rank, the player's guild-point entry is created
 * or updated, and the player's own guild record in the global guild info is updated too. It should
 * be called once result has been filled.
 */
using System;
using System.Collections.Generic;

public class GuildRankModel : BasePointRankModel
{
	public const string URL = "ajax/ranking/listguild";
	
	[Serializable]
	public class Param
	{
		public int userGuildScore;
		public int userGuildRank;
		public int userGuildLead;
		
		public int startPos;
		
		public List<GuildInfoModel.Param.MoreInfo> guildList = new List<GuildInfoModel.Param.MoreInfo>();
		public List<int> scoreList = new List<int>();

		  
	   	/// <summary>
	   	/// Runs only when guildList and scoreList have equal length; otherwise it returns without
	   	/// changing anything, including the player's entries. Ranks count up from startPos, so with
	   	/// startPos 11 the third guild gets rank 13.
	   	/// </summary>
	   	public void SetupPointRankItems()
		{
			
			if(guildList.Count != scoreList.Count) return;
			int cnt = guildList.Count;
			for(int i = 0; i < cnt; ++ i)
			{
				GuildInfoModel.Param.MoreInfo guildInfo = guildList[i];
				guildInfo.pointScore = scoreList[i];
				guildInfo.pointRank = startPos + i;
			}
			
			SimplePointModel userPointInfo = null;
			Refer.RankListType type = Refer.RankListType.GUILD_POINT;
			// Reuses the player's GUILD_POINT entry when present, otherwise creates and stores
			// one, so later reads of that key see the values written below.
			if(GlobalDataManager.I.m_Player.userPointInfos.pointInfos.ContainsKey(type))
			{
				userPointInfo = GlobalDataManager.I.m_Player.userPointInfos.pointInfos[type];
			}else{
				userPointInfo = new SimplePointModel();
				GlobalDataManager.I.m_Player.userPointInfos.pointInfos.Add(type, userPointInfo);
			}
			
			userPointInfo.pointNum = userGuildScore;
			userPointInfo.pointRank = userGuildRank;
			// The lead is divided by 100 to get a float; 250 becomes 2.5.
			userPointInfo.pointLead = (float)userGuildLead / 100f;
			
			// Update guild's PointInfo
			GlobalDataManager.I.guildInfoModel.result.userGuild.pointScore = userGuildScore;
			GlobalDataManager.I.guildInfoModel.result.userGuild.pointRank = userGuildRank;
			GlobalDataManager.I.guildInfoModel.result.userGuild.pointRankLead = (float)userGuildLead / 100f;
				
		}
	}
	
	public Param result = new Param();
}
