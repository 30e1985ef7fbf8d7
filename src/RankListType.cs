namespace Refer
{
	/// <summary>
	/// The kinds of point ranking; the number is the server's rankType and picks the rank's sprite
	/// and its POINT_RANK_n messages.
	/// </summary>
	public enum RankListType
	{
		PERSONAL_POINT = 1,
		GUILD_POINT = 2,
		NORMAL_RUSH = 3,
		TIME_COST = 4,
	}
}
