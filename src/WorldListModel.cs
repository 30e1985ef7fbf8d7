using System;
using System.Collections.Generic;

/// <summary>
/// The worlds the player can enter.
/// </summary>
public class WorldListModel : BaseModel
{
	public static string URL = "ajax/world/list";

	public WorldListModel.Param result = new WorldListModel.Param();

	[Serializable]
	public class Param
	{
		public List<WorldModel.Param> worlds = new List<WorldModel.Param>();
	}
}
