using UnityEngine;
using Network;
using Quest;

/// <summary>
/// ゴールド収穫.
/// </summary>
public class TownGetGoldModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		/// <summary> ユーザーステータス情報. </summary>
		public UserStatusModel.Param userStatus;
		public int		addMoney;	///< 加算したゴールド.
	}

	public class RequestGetGold
	{
		public static string path = "ajax/city/money";			//< リクエストパス.
		public int ubId;
	}
}
