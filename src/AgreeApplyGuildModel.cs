/*
 * Request and response shapes for accepting a guild join request: the request carries the request
 * id as a string, and the response result is empty.
 */
using System;

public class AgreeApplyGuildModel : BaseModel
{
	public const string URL = "ajax/guild/accept";
	public class AgreeRequestParam
	{
		public string requestId;
	}
	
	[Serializable]
	public class Param
	{}
	
	public Param result = new Param();
}
