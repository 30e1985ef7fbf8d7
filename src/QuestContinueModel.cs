/*
 * Response model for continuing a quest, whose result carries a crystal count, a ct string and
 * continue tokens. URL_ALL and URL_ONE each choose the coop or the quest endpoint from
 * CoopManager's IsCoop flag every time they are read.
 */
using System;
using System.Collections.Generic;

public class QuestContinueModel : BaseModel
{
	[Serializable]
	public class Param
	{
		public int crystal;

		public string ct = string.Empty;

		public List<QuestGenerateModel.UserContinueToken> userContinueTokens = new List<QuestGenerateModel.UserContinueToken>();
	}

	public QuestContinueModel.Param result = new QuestContinueModel.Param();

	public static string URL_ALL
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/continueall";
			}
			return "ajax/quest/continueall";
		}
	}

	public static string URL_ONE
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/continueone";
			}
			return "ajax/quest/continueone";
		}
	}
}
