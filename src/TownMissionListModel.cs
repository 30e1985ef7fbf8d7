/*
 * Holds one page of town missions or of the mission log, with counts, int presence flags, a
 * warning text, an access token and expiry times for the clear and new markers. The expiry times
 * use WcatDateTime, a date string plus timezone fields.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;
using Network;

/// <summary>
/// タウンミッションリストモデル.
/// </summary>
public class TownMissionListModel : BaseModel
{
	public static string URL = "ajax/citymission/list";
	public Param result = new Param();

	public class Param
	{
		public int userTownMissionNum;	///< 完了しているタウンミッション数.
		public int pageNumMax;					///< 最大ページ数.
		public bool isLog;							///< ログ表示対象.
		public string logWarn = string.Empty;
		public int hasTownMission;			/// 街ミッションあるなしフラグ
		public int hasTownMissionNew;		/// NEW表示あるなしフラグ
		public int hasTownMissionClear;	/// クリアあるなしフラグ
		public int isEnableGetAll;     // 一括受取可能か
		public string townMissionAccessToken = string.Empty;
		public WcatDateTime townMissionClearExpire = new WcatDateTime ();
		public WcatDateTime townMissionNewExpire = new WcatDateTime ();
		public List<TownMissionModel.Param> userTownMissions = new List<TownMissionModel.Param>();
		/// <summary>
		/// Returns the userTownMissions list itself, not a copy.
		/// </summary>
		public List<TownMissionModel.Param> townMissions {get{return this.userTownMissions;}}

		/// <summary>
		/// Same shape as the serial list's EndDate: a date string with a timezone type and name.
		/// </summary>
		public class WcatDateTime
		{
			public string date;
			public int    timezone_type;
			public string timezone;
		}
	}
}
