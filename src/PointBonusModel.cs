/*
 * Response listing ranking rewards: guildRewards holds reward groups by rank range, and
 * singleRewards holds one SingleRankReward per rank type, each with its own groups. percent, pos
 * and lead come back as plain integers alongside them.
 */
using System;
using System.Collections.Generic;

public class PointBonusModel : BaseModel
{
	public const string URL = "ajax/ranking/showrewards";
	
	[Serializable]
	public class SingleRankReward
	{
		public int rankType;
		public List<PointBonusGroupModel> detail = new List<PointBonusGroupModel>();
	}
	
	[Serializable]
	public class Param
	{
		public int percent;
		public int pos;
		public int lead;
		public List<PointBonusGroupModel> guildRewards = new List<PointBonusGroupModel>();
		public List<SingleRankReward> singleRewards = new List<SingleRankReward>();
	}
	
	public Param result = new Param();
}
