/*
 * Holds an area's quest-list response and a hook that pulls explore rest times out of a raw JSON
 * reply. ExploreHttpHook walks the text through JSONInStream to result.exLeftTime. It writes the
 * numbers into the questList of GlobalDataManager's current area, which is the same Param that
 * ClampDifficulty later reads. Param stores its flags as ints, and small properties turn them into
 * enums or bools.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;

public class QuestListModel : BaseModel {

    public QuestListModel.Param result = new QuestListModel.Param();

    // エリア内クエストのリスト
    public static string URL = "ajax/quest/list";

    /// <summary>
    /// Does nothing when msg is null or when any step of the path result → exLeftTime is missing or
    /// is another JSON kind. Any exception is swallowed, such as a list element that fails the
    /// number cast. In that case the existing exLeftTime stays in place, because the new list is
    /// assigned only after the loop finishes.
    /// </summary>
    public static void ExploreHttpHook(string msg)
    {
        try
        {
            if ( null != msg )
            {
                JSONInStream jsIn = new JSONInStream(msg);
                if(jsIn.Has("result"))
                {
                    IJSONFieldValue valueResult = jsIn.node.GetField("result");
                    if(null != valueResult && typeof(JSONObjectFieldValue) == valueResult.GetType())
                    {
                        JSONObjectFieldValue objectResult = valueResult as JSONObjectFieldValue;
                        JSONInStream jsInResult = new JSONInStream(objectResult.value);
                        if(null != jsInResult && jsInResult.Has("exLeftTime"))
                        {
                            IJSONFieldValue valueExpLeftTime = jsInResult.node.GetField("exLeftTime");
                            if(null != valueExpLeftTime && typeof(JSONListFieldValue) == valueExpLeftTime.GetType())
                            {
                                JSONListFieldValue listExpLeftTime = valueExpLeftTime as JSONListFieldValue;
                                List<int> exploreExecTimeLeft = new List<int>();
                                foreach(IJSONFieldValue v in listExpLeftTime.value)
                                {
                                    JSONNumberFieldValue number = (JSONNumberFieldValue)v;
                                    double r = number.value;
                                    // The cast truncates toward zero, so 59.9 becomes 59.
                                    int i = (int)r;
                                    exploreExecTimeLeft.Add(i);
                                }
                                Singleton<GlobalDataManager>.I.m_CurrentArea.questList.exLeftTime = exploreExecTimeLeft;
                            }
                        }
                    }
                }
            }
        }
        catch
        {
        }
    }

    [System.Serializable]
    public class ExploreTimeLeftModel
    {
        public List<int> exLeftTime = new List<int>();
    }


	[System.Serializable]
	public class Param {
		/// <summary>
		/// Raw int behind AreaStatus; it is cast to AreaModel.Param.Status without range checks.
		/// </summary>
		public int areaStatus;
		public string areaAsset;
		public int hideBG;
		public int hasTownMission;
		public int hasTownMissionNew;
		public int hasTownMissionClear;
		public List<QuestListModel.Param.Banner> banner = new List<QuestListModel.Param.Banner>();
		public System.Collections.Generic.List<LocationModel.Param> locations = new List<LocationModel.Param> ();
		public string townMissionAccessToken = string.Empty;
		public QuestListModel.Param.WcatDateTime townMissionClearExpire = new QuestListModel.Param.WcatDateTime();
		public QuestListModel.Param.WcatDateTime townMissionNewExpire = new QuestListModel.Param.WcatDateTime();
        public int showTownMission;
		public string bgmName = string.Empty;
		public QuestListModel.AreaClear areaClear;
		/// <summary>
		/// Only the value 1 enables ShowNightmare and AllowNightmare.
		/// </summary>
		public int nmFlag;
        public int newsId;
        /// <summary>
        /// Any positive value enables IsEnableCoop.
        /// </summary>
        public int multiFlag;
        public AreaModel.Param.Status AreaStatus {
			get {
				return (AreaModel.Param.Status)this.areaStatus;
			}
		}
		public bool ShowNightmare {
			get { 
				return (1 == nmFlag);
			}
		}
		/// <summary>
		/// True only when nmFlag is exactly 1 and the area status is at least NEW and below MAX in
		/// enum order.
		/// </summary>
		public bool AllowNightmare {
			get { 
				return (1 == nmFlag && this.AreaStatus >= AreaModel.Param.Status.NEW && AreaModel.Param.Status.MAX > this.AreaStatus);
			}
		}
		public bool IsEnableCoop {
			get {
				return 0 < multiFlag;
			}
		}
        public List<QuestModel.Param> quests = new List<QuestModel.Param>();
        public List<HelperInfo> friends = new List<HelperInfo>();
		/// <summary>
		/// Counts explores whose rest time is zero, so exLeftTime [0, 120, 0] gives 2.
		/// </summary>
		public int ExploreCompleteNum {
			get {
				return exLeftTime.FindAll(time => time == 0).Count;
			}
		}
        public List<int> exLeftTime = new List<int>();
        // The player's explores, each with its deck, status, rest time and quest (their rest times are exLeftTime).
        public List<UserExploreModel.Param> userExplores = new List<UserExploreModel.Param>();
        public string recommendUpdateVersionName = string.Empty;

		/// <summary>
		/// Lowers a requested difficulty to what the current area permits. Hard needs the area
		/// cleared. Nightmare needs AllowNightmare, and otherwise falls back to Hard if the area is
		/// cleared, else Normal. Any other input gives Normal. Both checks read GlobalDataManager's
		/// current area and its questList, not this instance.
		/// </summary>
		public AreaModel.Param.Difficulty ClampDifficulty(AreaModel.Param.Difficulty testDifficulty)
		{
			AreaModel.Param.Difficulty result = AreaModel.Param.Difficulty.Normal;
			switch(testDifficulty)
			{
			case AreaModel.Param.Difficulty.Hard:
				if (GlobalDataManager.I.m_CurrentArea.hasAreaCleard)
				{
					result = AreaModel.Param.Difficulty.Hard;
				}
					break;
			case AreaModel.Param.Difficulty.Nightmare:
				if (GlobalDataManager.I.m_CurrentArea.questList.AllowNightmare)
				{
					result = AreaModel.Param.Difficulty.Nightmare;
				}
				else if (GlobalDataManager.I.m_CurrentArea.hasAreaCleard)
				{
					result = AreaModel.Param.Difficulty.Hard;
				}
				break;
			}
			return result;
		}

		public class WcatDateTime
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}

		public class Banner
		{
			/// <summary>
			/// Values match the ints sent in linkType; the default -1 maps to None.
			/// </summary>
			public enum LinkTypeIndex
			{
				None = -1,
				GachaChara = 0,
				GachaWeapon = 1,
				Item = 2,
				EventQuest = 3,
				Portal = 4,
				News = 5,
				Shop = 6,
				Area = 7,
			}

			[System.Serializable]
			public class WcatDateTime
			{
				public string date;
				public int timezone_type;
				public string timezone;
			}

			public int id;
			public string bannerImg = string.Empty;
			public int linkType = -1;
			public int linkValue = -1;
			public QuestListModel.Param.Banner.WcatDateTime endDate = new Banner.WcatDateTime();

			public QuestListModel.Param.Banner.LinkTypeIndex LinkType
			{
				get
				{
					return (QuestListModel.Param.Banner.LinkTypeIndex)linkType;
				}
			}
			public int LinkValue
			{
				get
				{
					return linkValue;
				}
			}

			/// <summary>
			/// Returns DateTime.MaxValue when no end date was sent, so such a banner compares as
			/// never ending. A non-empty date that DateTime.Parse cannot read throws.
			/// </summary>
			public DateTime endDateUTC
			{
				get
				{
					if (endDate == null || string.IsNullOrEmpty(endDate.date)) return DateTime.MaxValue;

					return System.DateTime.Parse(endDate.date);
				}
			}
			
			public string GetImagePath(){
				return GetImagePath(bannerImg);
			}
            /// <summary>
            /// Builds a resource path, so "spring" gives "Area/Banner/spring.png".
            /// </summary>
            public static string GetImagePath(string bannerImg)
            {
                return "Area/Banner/" + bannerImg + ".png";
            }
		}
	}
	
	public class AreaClear
	{
		public string areaTalkEventName;
		public CardModel.Param card;
	};
};
