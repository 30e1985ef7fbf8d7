using System.Collections.Generic;

/// <summary>The gachas on offer: each gacha's master data with the cards it may give.</summary>
public class GachaInfoModel : BaseModel
{
	public static new string URL = "ajax/gacha/info";

	public enum GOD_GACHA_ENABLE
	{
		DISABLE = 0,
		ENABLE = 1,
	}

	public class Param
	{
		public List<GachaMaster> gachaMasterList = new List<GachaMaster>();
	}

	public Param result;
}
