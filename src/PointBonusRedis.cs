/*
 * A reward group covering ranks min to max, with rankStart and rankEnd as read-only aliases for
 * them; PointBonusItem is a VipRewardTemplate under its own name with nothing added.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PointBonusGroupModel
{
	public int min;
	public int max;
	public List<PointBonusItem> rewards = new List<PointBonusItem>();
	
	[Serializable]
	public class BonusData
	{
		public string date;
		public int tomezone_type;
		public string timezone;
	}
	
	public BonusData datetime = new BonusData();
	
	public int rankStart {
		get{
			return min;
		}
	}
	
	public int rankEnd {
		get {
			return max;
		}
	}
	
}

[Serializable]
public class PointBonusItem : VipRewardTemplate
{
	
}
