/// <summary>
/// Request body for changing a guild's icon, signature, open flag and minimum level; it posts to
/// the same update path as GuildLogSendParam.
/// </summary>
public class GuildSettingModel : BaseModel
{
	public class GuildSettingRequestParam
	{
		public int guildId;
		public int icon;
		public string signature;
		public int openFlag;
		public int minLevel;		
	}
	
	public const string URL = "ajax/guild/updateguild";
}
