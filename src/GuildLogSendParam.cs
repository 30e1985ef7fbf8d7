/// <summary>
/// Sends a guild announcement update for guildId to the guild update endpoint; GuildLogResult
/// receives the empty result.
/// </summary>
public class GuildLogSendParam
{
	public const string URL = "ajax/guild/updateguild";
	
	public int guildId;
	public string announcement = string.Empty;
}

public class GuildLogResult : BaseModel
{
	
	public Param result = new Param();
	
	public class Param
	{ }
}
