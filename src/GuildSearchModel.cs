/*
 * Looks up a single guild by guildId and returns its detailed info in result.userGuild.
 */
using System;

public class GuildSearchModel : BaseModel
{
	public const string URL = "ajax/guild/guildinfo";
	
	public class SenderParam
	{
		public int guildId;
	}
	
	[Serializable]
	public class Param
	{
		public GuildInfoModel.Param.MoreInfo userGuild = new GuildInfoModel.Param.MoreInfo();
	}
	
	public Param result = new Param();
}
