using System;
using System.Collections.Generic;

/// <summary>
/// 建物完成: the building completed in town, the player's status after it, and the buildings that
/// a rank-up opened (also handed back with a quest's result).
/// </summary>
public class BuildingCompleteModel : BaseModel
{
	public Param result = new Param();

	[Serializable]
	public class Param
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public UserStatusModel.AddParameter addParameter = new UserStatusModel.AddParameter();
		public int regionId;
		public List<CardModel.Param> cards = new List<CardModel.Param>();
		public List<OpenBuilding> openBuildList = new List<OpenBuilding>();
	}

	/// <summary>
	/// A building newly opened to build: its model and the message telling so.
	/// </summary>
	[Serializable]
	public class OpenBuilding
	{
		public string modelId;
		public string message;
	}

	public class RequestCompleteBuilding
	{
		public static string path = "ajax/city/complete";
		public int ubId;
		public int bUseCrystal;
		public int nowCrystal;
	}
}
