using UnityEngine;
using Network;
using Quest;

/// <summary>
/// 解除.
/// </summary>
public class TownCancelModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		/// <summary> ユーザーステータス情報. </summary>
		public UserStatusModel.Param userStatus;
		/// <summary> 加算されたGOLD.	</summary>
		public int		addMoney;
	}

	public class RequestCancel
	{
		public static string path = "ajax/city/cancel";
		public int ubId;
	}
}
