/*
 * Holds the response to marking a quest talk as read, a present count and a reward info, and the
 * form fields sent with the request to the addres path.
 */
using UnityEngine;
using Network;

/// <summary>
/// 会話ログを読んだモデル.
/// </summary>
public class TalkReadModel : BaseModel 
{
	public Param result = new Param();
	public static string addres = "ajax/quest/talkread";
	[System.Serializable]
	public class Param
	{
		public int presentNum;
		public QuestCompleteModel.SubMissionReward.ClearIds.Info reward = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
	}

	public class RequestSendForm
	{
		public int qid;
		public int baType;
		public int hard;
		public int skipFlg;
	}
}
