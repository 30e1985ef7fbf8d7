using System.Collections.Generic;

/// <summary>
/// 建物の合成 (素材の建物とアイテムから新しい建物を作る).
/// </summary>
public class BuildingComposeModel : BaseModel
{
	public static string path = "ajax/city/union";

	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public List<int> materialIds = new List<int>();		// 素材として消えた配置中の建物のUBID
		public List<TownModel.MaterialInfo> subKeepBuildings = new List<TownModel.MaterialInfo>();	// 素材として使った倉庫の建物
		public List<ItemModel.Param> afterItems = new List<ItemModel.Param>();	// 合成後のアイテム所持数
		public List<TownModel.BuiltBuildingInfo> addUserCityBuilding = new List<TownModel.BuiltBuildingInfo>();	// 合成でできた建物
	}

	// 合成リクエスト
	public class RequestBuildingCompose
	{
		public int baseId;						//  合成元の建物のUBID
		public int buildingId;					//  合成後の建物ID
		public List<int> useKeepBuildingIds = new List<int>();	//  素材にする倉庫の建物ID
		public List<int> materialIds = new List<int>();			//  素材にする配置中の建物のUBID
	}

	/// <summary>
	/// Every list starts allocated, so readers need no null checks before a response fills them.
	/// </summary>
	public Param result = new Param();
}
