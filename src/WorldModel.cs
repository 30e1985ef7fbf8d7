using System;
using System.Collections.Generic;

/// <summary>
/// 「エリアリスト」API: the areas of a world (AreaListSendParam.wid), and the images of the world map.
/// </summary>
public class WorldModel : BaseModel
{
	public static string URL = "ajax/area/list";

	public WorldModel.Param result = new WorldModel.Param();

	/// <summary>A world: its id and, once asked for, its areas.</summary>
	[Serializable]
	public class Param
	{
		public int id;
		public int worldId;
		public List<AreaModel.Param> areas = new List<AreaModel.Param>();
	}

	/// <summary>The picture of an area on the world map; area 3 gives "World/area_003.png".</summary>
	public static string GetImageAreaPath(int areaId)
	{
		return string.Format("World/area_{0:D3}.png", areaId);
	}

	/// <summary>The name plate of an area on the world map; area 3 gives "World/area_name_003.png".</summary>
	public static string GetImageAreaNamePath(int areaId)
	{
		return string.Format("World/area_name_{0:D3}.png", areaId);
	}
}
