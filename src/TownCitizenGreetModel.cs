/*
 * Holds the result of a citizen greet event; the greet request and the talk-event-end request each
 * send a ucId, to different paths.
 */
using UnityEngine;
using System.Collections.Generic;
using Network;
using Quest;

/// <summary>
/// 市民イベント発生.
/// </summary>
public class TownCitizenGreetModel : BaseModel
{
	public Param result = new Param();

	public class Param
	{
		public CardModel.Param card;
		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();
	}

	public class RequestGreet
	{
		public static string path = "ajax/city/greet";			//< リクエストパス.
		public string ucId;
	}

	public class RequestTalkEventEnd
	{
		public static string path = "ajax/city/endtalkevent";			//< リクエストパス.
		public string ucId;
	}
}
