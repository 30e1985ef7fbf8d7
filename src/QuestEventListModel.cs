/*
 * Response model holding event and quest lists, both starting empty; URL is a writable static
 * field, not a read-only property.
 */
using System;
using System.Collections.Generic;

public class QuestEventListModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public List<LocationEventModel.Param> events = new List<LocationEventModel.Param>();

		public List<QuestModel.Param> quests = new List<QuestModel.Param>();
	}

	public QuestEventListModel.Param result = new QuestEventListModel.Param();

	public static string URL = "ajax/quest/eventlist";
}
