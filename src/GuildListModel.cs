/*
 * Response for the guild list endpoint, one detailed guild entry per element of result.
 */
using System.Collections.Generic;

public class GuildListModel : BaseModel
{
	public const string URL = "ajax/guild/listguild";
	
	public List<GuildInfoModel.Param.MoreInfo> result = new List<GuildInfoModel.Param.MoreInfo>();
}
