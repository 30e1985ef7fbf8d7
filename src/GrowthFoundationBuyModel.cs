/// <summary>
/// Response model for buying the growth foundation: a success flag and the updated foundation
/// value.
/// </summary>
public class GrowthFoundationBuyModel : BaseModel
{
	public static string URL = "ajax/growthfoundation/buy";
	
	public GrowthFoundationBuyModel.Param result;
	public class Param
	{
		// 購入結果
		public bool success;
		// 更新後の基盤
		public int foundation;
	}
}
