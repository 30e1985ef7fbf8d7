/*
 * Describes one quest as sent by the server, with int fields that properties read as enums or
 * flags. The three sm1, sm2 and sm3 field groups are packed into SubMission objects on demand.
 * Completion is derived from the clear status together with whether the before and after talk
 * events have been read. Auto-battle, voting, coop and helper settings are plain ints tested by
 * small properties.
 */
using System;
using System.Collections.Generic;

public class QuestModel : BaseModel {

	public QuestModel.Param result = new QuestModel.Param();

	[System.Serializable]
	public class Param {
		/// <summary>
		/// Order matters: IsCleared and SubMission.IsCleared treat ClearedHalfway and
		/// ClearedComplete, values 3 and above, as cleared.
		/// </summary>
		public enum Status{
			Lock            = 0,
			New             = 1,
			Normal          = 2,
			ClearedHalfway  = 3,
			ClearedComplete = 4,
		}
		public enum EventCode {
		    LOCKED = -1,
		    NORMAL = 0,
		    FOUR_STAR = 1,
		    MAX = 2,
		}
		public enum CoopType
		{
			NONE = 0,
			ENABLE = 1,
			DISABLE = 2,
		}
		public int questId;
        public int locationId;
        public string name = string.Empty;
		public int appear;
        public int requiredStamina;
        public string clearRequirement = string.Empty;
        public int campaignType;
		public string campaignDesc;
		public int sm1Id;
		public int sm1Status;
		public string sm1Name = string.Empty;
		public int sm1RType;
		public int sm1RId;
		public int sm1RNum;
		public int sm2Id;
		public int sm2Status;
		public string sm2Name = string.Empty;
		public int sm2RType;
		public int sm2RId;
		public int sm2RNum;
		public int sm3Id;
		public int sm3Status;
		public string sm3Name = string.Empty;
		public int sm3RType;
		public int sm3RId;
		public int sm3RNum;
        public string beforeTalkEventNameTitle = string.Empty;
        public string beforeTalkEventName = string.Empty;
        public int beforeRead;
        public string afterTalkEventNameTitle = string.Empty;
        public string afterTalkEventName = string.Empty;
        public int afterRead;
        public string talkEventName = string.Empty;
        public string areaTalkEventName = string.Empty;
		public List<HelperInfo> npc = new List<HelperInfo>();
        public int areaEndFlag;
        public int questStatus;

        public List<int> mapIds = new List<int>();

		/// <summary>
		/// Any nonzero areaEndFlag counts as true.
		/// </summary>
		public bool AreaEndFlag {
			get { 
				return (0 == areaEndFlag ? false : true);
			}
		}

		public QuestModel.Param.Status QuestStatus {
			get { 
				return (QuestModel.Param.Status)questStatus;
			}
		}

        public string recommend = string.Empty;
        public string desc = string.Empty;
        public string hcText = string.Empty;

        public int autoBattleEnable;                           // 周回機能オープン
        public int autoBattleTimes;                            // 周回機能終了タイミング
        public int userUsedAutoBattleTimes;                    // ユーザの周回機能終了タイミング
        public int autoBattleConsumeTime;                      // 周回機能のスタミナ消費秒数

		public bool QuestCanBeSweep {
			get {
				return 1 == autoBattleEnable;
			}
		}
		/// <summary>
		/// An autoBattleTimes of 0 means auto-battle runs have no limit.
		/// </summary>
		public bool NoTimesLimit
		{
			get { 
				return 0 == autoBattleTimes;
			}
		}
        public int eventCode;                                  // イベントクエストのタイプ
        public int ballotCnt;                                  // 投票可能回数

        /// <summary>
        /// True only for the FOUR_STAR event code with at least one vote left in ballotCnt.
        /// </summary>
        public bool IsEnableToVoteFourStarProject()
        {
            return ( this.eventCode == (int)QuestModel.Param.EventCode.FOUR_STAR
                && this.ballotCnt > 0 );
        }
        public bool IsLockedEvent()
        {
            return this.eventCode == (int)QuestModel.Param.EventCode.LOCKED;
        }
        public string title
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }
		public int helperFlag;
		public bool IsEnableNoHelper
		{
			get {
				return (helperFlag != 0 ? true : false);
			}
		}
        //Coop
		public int multiFlag;
		public bool IsShowCoop
		{
			get { 
				return 0 < multiFlag;
			}
		}

        public int teamBp;

        public QuestRestrict restrict;

		public bool IsCleared
		{
			get
			{
				return IsClearedComplete || IsClearedHalfway;
			}
		}
		public bool IsClearedHalfway
		{
			get
			{
				return this.QuestStatus == QuestModel.Param.Status.ClearedHalfway;
			}
		}
		public bool IsClearedComplete
		{
			get
			{
				return this.QuestStatus == QuestModel.Param.Status.ClearedComplete;
			}
		}
		/// <summary>
		/// With no after-talk event, a cleared status is enough. With one, only a nonzero afterRead
		/// counts, whatever the status.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				return (string.IsNullOrEmpty(this.afterTalkEventName)) ? this.IsCleared : (0 != this.afterRead);
			}
		}
		/// <summary>
		/// A quest with no before-talk event is ready at once; otherwise it waits until beforeRead
		/// is nonzero.
		/// </summary>
		public bool IsReady
		{
			get
			{
				return (string.IsNullOrEmpty(this.beforeTalkEventName)) ? true : (0 != this.beforeRead);
			}
		}
		public bool IsCompleteAndSubMissionComplete
		{
			get
			{
				return this.IsComplete && this.IsSubMissionComplete;
			}
		}
		/// <summary>
		/// Builds a new list of exactly three entries on every read, so edits to the returned
		/// objects do not reach the sm fields.
		/// </summary>
		public List<QuestModel.Param.SubMission> SubMissions {
			get {
				var missions = new List<QuestModel.Param.SubMission> ();
				missions.Add (new QuestModel.Param.SubMission(this.sm1Id, this.sm1Status, this.sm1Name, this.sm1RType, this.sm1RId, this.sm1RNum));
				missions.Add (new QuestModel.Param.SubMission(this.sm2Id, this.sm2Status, this.sm2Name, this.sm2RType, this.sm2RId, this.sm2RNum));
				missions.Add (new QuestModel.Param.SubMission(this.sm3Id, this.sm3Status, this.sm3Name, this.sm3RType, this.sm3RId, this.sm3RNum));
				return missions;
			}
		}
		/// <summary>
		/// Needs all three sub-missions at status 3 or higher, so statuses 4, 3 and 2 give false.
		/// </summary>
		public bool IsSubMissionComplete
		{
			get {
				var missions = this.SubMissions;
				return missions.FindAll (sm => sm.IsCleared).Count == missions.Count;
			}
		}
		public class SubMission
		{
			public int id;
			public int status;
			public string name = string.Empty;
			public int rewardType;
			public int rewardId;
			public int rewardNum;

			public SubMission ()
			{
			}
			public SubMission (int id, int status, string name, int rewardType, int rewardId, int rewardNum)
			{
				this.id = id;
				this.status = status;
				this.name = name;
				this.rewardType = rewardType;
				this.rewardId = rewardId;
				this.rewardNum = rewardNum;
			}
			public QuestModel.Param.Status MissionStatus {
				get {
					return (QuestModel.Param.Status)status;
				}
			}
			/// <summary>
			/// Compares the raw status, so any value of 3 or more counts.
			/// </summary>
			public bool IsCleared
			{
				get {
					return (int)this.MissionStatus >= (int)QuestModel.Param.Status.ClearedHalfway;
				}
			}
		}

        public Param()
        {
        }

        /// <summary>
        /// Copies only id, location, name and stamina from the table row; every other field keeps
        /// its default.
        /// </summary>
        public Param(QuestTable.Data p)
        {
            this.questId = p.questId;
            this.locationId = p.locationId;
            this.name = p.name;
            this.requiredStamina = p.requiredStamina;
        }
    }
}
