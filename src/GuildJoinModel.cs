/// <summary>
/// Applies to join the guild given by guildId; result holds the guild info the server returns.
/// </summary>
public class GuildJoinModel : BaseModel
{
	public const string URL = "ajax/guild/apply";
	
	public class SenderParam
	{
		public int guildId;
	}
	
	public GuildModel.Info result = new GuildModel.Info();
}
