/*
 * Leaving a guild: QuitGuildModel returns the player's guild info after quitting, and
 * ForceQuitGuildModel removes the member given by userId and gets an empty result back.
 */
using System;

public class QuitGuildModel : BaseModel
{
	public const string URL = "ajax/guild/quit";
	public GuildModel.Info result = new GuildModel.Info();
}
public class ForceQuitGuildModel : BaseModel
{
	public const string URL = "ajax/guild/kick";
	public class QuitRequestParam
	{
		public int userId;
	}
	[Serializable]
	public class Param
	{
	}
		
	public Param result = new Param();
	
}
