/*
 * Rejects a guild join request by its string id; the response result is empty.
 */
using System;

public class RejectApplyGuildModel : BaseModel
{
	public const string URL = "ajax/guild/reject";
	public class RejectRequestParam
	{
		public string requestId;
	}
	
	[Serializable]
	public class Param
	{}
	public Param result = new Param();
}
