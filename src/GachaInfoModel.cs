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

	/// <summary>Whether the user is in a gacha event (1) or not (0).</summary>
	public class UserGachaInfo
	{
		public int isInEvent;
	}

	public class Param
	{
		public List<GachaMaster> gachaMasterList = new List<GachaMaster>();
		public string termsRune = string.Empty;
		public UserGachaInfo userGachaInfo = new UserGachaInfo();
	}

	public Param result;
}
