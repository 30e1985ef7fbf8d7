/*
 * Holds the result of completing town missions: mission counts, paging, the bulk-receive flag, the
 * refreshed mission page and the user status.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Network;

/// <summary>
/// タウンミッション完了モデル.
/// </summary>
public class TownMissionCompleteModel : BaseModel
{
	public static string URL = "ajax/citymission/complete";
	public Param result = new Param();

	public class Param
	{
		public int completeTownMissionNum;///< 有効になるタウンミッション数.
		public int userTownMissionNum;	 ///< 完了しているタウンミッション数.
		public int pageNumMax;					///< 最大ページ数.
		public int page;
		public int isEnableGetAll;     // 一括受取可能か
		public List<TownMissionModel.Param> userTownMissions = new List<TownMissionModel.Param>();
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		/// <summary>
		/// Returns the userTownMissions list itself, so both names see the same entries.
		/// </summary>
		public List<TownMissionModel.Param> townMissions {get{return this.userTownMissions;}}
	}
}
