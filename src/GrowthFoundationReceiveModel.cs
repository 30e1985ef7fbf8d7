/// <summary>
/// Response model for claiming a growth foundation reward, returning the next foundation and the
/// claimed grade.
/// </summary>
public class GrowthFoundationReceiveModel : BaseModel
{
	public static string URL = "ajax/growthfoundation/receive";
	
	
	public GrowthFoundationReceiveModel.Param result;
	public class Param
	{
		// 受け取った次の基盤
		public int foundation;
		//　受け取った基盤式内
		public int grade;
	}
}
