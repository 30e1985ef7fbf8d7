/*
 * Fetches a guild's pending join requests: ApplicationSendParam names the guild, and result holds
 * one GuildApplicationModel per request.
 */
using System;
using System.Collections.Generic;

public class GuildApplicationListModel : BaseModel
{

	public const string URL = "ajax/guild/listrequest";
	
	public class ApplicationSendParam
	{
		public int guildId;
	}
	
	public List<GuildApplicationModel> result = new List<GuildApplicationModel>();
}

[System.Serializable]
public class GuildApplicationModel
{
		public string id;
		public int userId;
		public int guildId;
		public DateInfo createdAt = new DateInfo();
		public GuildModel.Info guildInfo = new GuildModel.Info();
		public FriendInfo commonInfo = new FriendInfo();
}
