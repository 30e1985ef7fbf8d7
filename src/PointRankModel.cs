/*
 * Receives a page of a personal point ranking and turns it into display items: SetupPointRankItems
 * pairs each user with a score and rank, then records the player's own score, rank and lead in the
 * global point info under the given ranking type. SenderParam adds the ranking type to the shared
 * rank request fields.
 */
using System;
using System.Collections.Generic;

public class PointRankItemModel
{
	public FriendInfo user = new FriendInfo();
	public SimplePointModel pointInfo = new SimplePointModel();
}

public class PointRankModel : BasePointRankModel
{
	public const string URL = "/ajax/ranking/listuser";
	
	public class SenderParam : BasePointRankModel.SenderParam
	{
		public int type;
		/// <summary>
		/// Alias for type, in the same style as the rankNum and rankBase aliases in the base class.
		/// </summary>
		public int rankType { get { return type; } set { type = value; } }
	}

	[Serializable]
	public class Param
	{

		public int userScore;
		public int userRank;
		public int userLead;
		public int startPos;
		public List<FriendInfo> userList = new List<FriendInfo>();
		public List<int> scoreList = new List<int>();
		
		public List<PointRankItemModel> userPointList = new List<PointRankItemModel>();
		   
	   	/// <summary>
	   	/// Does nothing when userList and scoreList differ in length. Items are appended to
	   	/// userPointList, so a second call on the same result adds the page again. Ranks start at
	   	/// startPos, so startPos 1 gives ranks 1, 2 and 3 for three users.
	   	/// </summary>
	   	public void SetupPointRankItems(Refer.RankListType type)
		{
			if(userList.Count != scoreList.Count) return;
			int cnt = userList.Count;
			for(int i = 0; i < cnt; ++ i)
			{
				PointRankItemModel itemModel = new PointRankItemModel();
				itemModel.user = userList[i];
				itemModel.pointInfo.pointNum = scoreList[i];
				itemModel.pointInfo.pointRank = startPos + i;
				userPointList.Add(itemModel);
			}
			
			SimplePointModel userPointInfo = null;
			if(GlobalDataManager.I.m_Player.userPointInfos.pointInfos.ContainsKey(type))
			{
				userPointInfo = GlobalDataManager.I.m_Player.userPointInfos.pointInfos[type];
			}else{
				userPointInfo = new SimplePointModel();
				GlobalDataManager.I.m_Player.userPointInfos.pointInfos.Add(type, userPointInfo);
			}
			
			userPointInfo.pointNum = userScore;
			userPointInfo.pointRank = userRank;
			// userLead is divided by 100; 1234 becomes 12.34.
			userPointInfo.pointLead = (float)userLead / 100f;
			
		}
	}

	public Param result = new Param();
}
