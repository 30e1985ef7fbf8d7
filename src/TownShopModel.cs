/*
 * Holds the shop-list path and a response that lists building ids.
 */
using System.Collections.Generic;

public class TownShopModel : BaseModel
{
	public class Param
	{
		public List<int>	bIds	= new List<int>();
	}

	public static string path = "ajax/city/shoplist";

	public Param	result = new Param();
}
