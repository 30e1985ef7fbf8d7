using System;
using System.Collections.Generic;

/// <summary>
/// 共闘クエスト一覧 (ajax/coop/questlist): the portal's missions (locations), event missions and the
/// co-op quests of each, with the online matching switches.
/// </summary>
public class CoopQuestModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public List<Mission> coopLists = new List<Mission>();
		public List<EventMission> coopEventLists = new List<EventMission>();
		public List<Quest> coopQuests = new List<Quest>();
		public bool enableOnlineMatch;
		public bool changeChara;
	}

	/// <summary>
	/// 公式ミッション (a location of co-op quests).
	/// </summary>
	public class Mission
	{
		public int locationId;
		public string name = string.Empty;
	}

	/// <summary>
	/// イベントミッション: a location with its banner, term and, for some, a background image.
	/// </summary>
	public class EventMission
	{
		public int locationId;
		public string name = string.Empty;
		public string bannerImg = string.Empty;
		public string bgImg = string.Empty;
		public string limitTimeInfo = string.Empty;

		public bool hasBgImg()
		{
			return !string.IsNullOrEmpty(bgImg);
		}
	}

	/// <summary>
	/// 共闘クエスト: listId is the location (mission) it belongs to.
	/// </summary>
	public class Quest
	{
		public int questId;
		public int listId;
		public string name = string.Empty;
		public int difficulty;
		public string clearRequirement = string.Empty;
		public int teamBp;
		public int questStatus;
		public QuestRestrict restrict;

		public QuestModel.Param.Status QuestStatus
		{
			get { return (QuestModel.Param.Status)questStatus; }
		}
	}
}
