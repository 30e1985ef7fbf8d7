using System.Collections.Generic;

/// <summary>
/// 建物の建設・レベルアップ・解体.
/// </summary>
public class BuiltBuildingModel : BaseModel
{
	/// <summary>
	/// The building as the server holds it after the request, with the player's status and items.
	/// </summary>
	public class Param : TownModel.BuiltBuildingInfo
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<ItemModel.Param> items = new List<ItemModel.Param>();
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	// 建設リクエスト
	public class RequestBuiltBuilding
	{
		public static string path = "ajax/city/build";
		public int bId;			//  建物ID
		public int posX;		//  X座標
		public int posZ;		//  Z座標
	}

	// レベルアップリクエスト
	public class RequestLevelupBuilding
	{
		public static string path = "ajax/city/levelup";
		public int ubId;		//  UBID
	}

	// 解体リクエスト
	public class RequestDestroyBuilding
	{
		public static string path = "ajax/city/destroy";
		public int ubId;		//  UBID
	}

	public Param result = new Param();
}
