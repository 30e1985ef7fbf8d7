/// <summary>
/// Base for the ranking models; its SenderParam exposes rankNum and rankBase as aliases that read
/// and write num and order directly.
/// </summary>
public class BasePointRankModel : BaseModel
{
	public class SenderParam
	{
		public int num;
		public int order;
		public int rankNum { get { return num; } set { num = value; } }
		public int rankBase { get { return order; } set { order = value; } }
	}
}
