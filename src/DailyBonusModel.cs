using System;

/// <summary>
/// The daily bonus asked on entering an area: the login bonus of the day (null when there is none)
/// and the number of presents waiting after it.
/// </summary>
public class DailyBonusModel : BaseModel
{
	public static string URL = "ajax/user/dailybonus";

	public DailyBonusModel.Param result = new DailyBonusModel.Param();

	[Serializable]
	public class Param
	{
		public UserLoginBonusModel.Param.LoginBonusInfo loginBonus;
		public int presentNum;
	}
}
