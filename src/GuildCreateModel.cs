/*
 * Request and response for creating a guild: SenderParam carries the new guild's settings and the
 * player's current crystal count, and result returns the player's new guild status and crystal
 * balance.
 */
using System;

public class GuildCreateModel : BaseModel
{
	public const string URL = "ajax/guild/create";
	
	public class SenderParam
	{
		public string name = string.Empty;
		public int icon;
		public string signature = string.Empty;
	    public int openFlag;
	    public int minLevel;
		public int nowCrystal;
	}
	
	[Serializable]
	public class Param
	{
		public GuildModel.Info userGuildStatus;
		public int crystal;
	}
	
	public Param result = new Param();
}
