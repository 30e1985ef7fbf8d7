/// <summary>
/// クリスタルを使った建設・レベルアップ (時間を待たずに完成).
/// </summary>
public class BuiltBUildingCrystalModel : BaseModel
{
	public class Param
	{
		public TownModel.BuiltBuildingInfo userCityBuilding = new TownModel.BuiltBuildingInfo();	// 完成した建物
		public int crystal;		// 残りのクリスタル
	}

	// クリスタル建設リクエスト
	public class RequestBuildComplete
	{
		public static string path = "ajax/city/buildcrystal";
		public int bId;			//  建物ID
		public int posX;		//  X座標
		public int posZ;		//  Z座標
		public int nowCrystal;	//  所持クリスタル
	}

	// クリスタルレベルアップリクエスト
	public class RequestLevelupComplete
	{
		public static string path = "ajax/city/levelupcrystal";
		public int ubId;		//  UBID
		public int nowCrystal;	//  所持クリスタル
	}

	public Param result = new Param();
}
