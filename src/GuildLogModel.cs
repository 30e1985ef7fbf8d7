/*
 * Models the guild event log. GuildRequireEventParam is the request naming a guild,
 * GuildEventListModel receives the list of events, and each GuildEventItemModel.Param is one event
 * whose eventId matches one of the EVENT_ constants and whose user and param slots carry the
 * event's details. Read-only properties expose the raw fields, with Id and CreatedAt parsing the
 * string values on each read.
 */
using System;
using System.Collections.Generic;

public class GuildEventItemModel : BaseModel
{
	public const int EVENT_CREATE_GUILD = 1;
	public const int EVENT_DELETE_GUILD = 2;
	public const int EVENT_QUIT_GUILD = 3;
	public const int EVENT_RETIRE_LEADER = 4;
	public const int EVENT_USER_JOIN = 5;
	public const int EVENT_USER_KICKED = 6;
	
	public Param result = new Param();
	
	[Serializable]
	public class Param
	{
		public string id = string.Empty;
		public int guildId;
		public int eventId;
		public int userId1;
		public int userId2;
		public int userId3;
		public int paramNum1;
		public int paramNum2;
		public string paramStr1 = string.Empty;
		public string paramStr2 = string.Empty;
		
		public CreateDate createdAt = new CreateDate();
		
		public class CreateDate
		{
			public string date;
			public int timezone_type;
			public string timezone;
		}
		
		/// <summary>
		/// Parses the string id on every read; the default empty id, or any non-numeric id, makes
		/// int.Parse throw FormatException.
		/// </summary>
		public int Id { get { return int.Parse(id); } }
		public int GuildId { get { return guildId; } }
		public int EventId { get { return eventId; } }
		
		public int UserId1 { get { return userId1; } }
		public int UserId2 { get { return userId2; } }
		public int UserId3 { get { return userId3; } }
		
		public int ParamNum1 { get { return paramNum1; } }
		public int ParamNum2 { get { return paramNum2; } }
		
		public string ParamStr1 { get { return paramStr1; } }
		public string ParamStr2 { get { return paramStr2; } }
		
		/// <summary>
		/// Splits date on spaces, dashes and colons and reads the first six parts as year, month,
		/// day, hour, minute and second, so text shaped like year-month-day hour:minute:second
		/// yields a DateTime; timezone and timezone_type are ignored and the result has unspecified
		/// kind.
		/// </summary>
		public DateTime CreatedAt
		{
			get
			{
				char[] characters = { ' ', '-', ':' };
				string[] dates = createdAt.date.Split (characters);
				return new DateTime(int.Parse(dates[0]), int.Parse(dates[1]), int.Parse(dates[2]), int.Parse(dates[3]), int.Parse(dates[4]), int.Parse(dates[5]));
			}
		}
	}
}

/// <summary>
/// Request body for the event list; the endpoint path is kept here rather than on
/// GuildEventListModel.
/// </summary>
public class GuildRequireEventParam
{
	
	public const string URL = "ajax/guild/listevent";
	
	public int guildId;
	
	public GuildRequireEventParam ()
	{
	}
}

public class GuildEventListModel : BaseModel
{
	public List<GuildEventItemModel.Param> result = new List<GuildEventItemModel.Param>();
  
}
