/// <summary>
/// Hands guild leadership to the user given by nextLeader; result holds the updated guild info.
/// </summary>
public class GuildTransferPosModel : BaseModel
{
	public const string URL = "ajax/guild/retire";
	public class TransferPosRequestParam
	{
		public int nextLeader;
	}
	public GuildModel.Info result = new GuildModel.Info();
}
