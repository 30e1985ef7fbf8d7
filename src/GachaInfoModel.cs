using System.Collections.Generic;

/// <summary>The gachas on offer: each gacha's master data with the cards it may give.</summary>
public class GachaInfoModel : BaseModel
{
	public static new string URL = "ajax/gacha/info";

	// The god draw's state in the user's status (UserStatusModel.VIP_SHOW_TYPE) when it is enabled.
	public static class GOD_GACHA_ENABLE
	{
		public const UserStatusModel.VIP_SHOW_TYPE ENABLE = UserStatusModel.VIP_SHOW_TYPE.SHOW;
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
