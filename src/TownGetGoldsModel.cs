/*
 * Holds the user status after collecting gold from several buildings at once; the request sends
 * every building id in ubIds.
 */
using UnityEngine;
using System.Collections.Generic;
using Network;
using Quest;

/// <summary>
/// ゴールド一括収穫.
/// </summary>
public class TownGetGoldsModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		/// <summary> ユーザーステータス情報. </summary>
		public UserStatusModel.Param userStatus;
	}

	public class RequestGetGolds
	{
		public static string path = "ajax/city/bulkmoneys";			//< リクエストパス.
		public List< int > ubIds = new List<int>();
	}
}
