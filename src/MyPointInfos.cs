/*
 * Stores the player's point info per ranking type, written by the ranking models, and answers
 * questions about the personal ranking.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MyPointInfos
{
    public Dictionary<Refer.RankListType, SimplePointModel> pointInfos = new Dictionary<Refer.RankListType, SimplePointModel>(); // point info
    public Dictionary<Refer.RankListType, List<PointBonusGroupModel> > pointBonusTable = null;
	
	/// <summary>
	/// True when there is no dictionary or no personal entry; false only when a personal entry
	/// exists with pointNum of 0 or less.
	/// </summary>
	public bool HasParticipateInPointAct {
		get {
			return null == pointInfos ||
					!pointInfos.ContainsKey(Refer.RankListType.PERSONAL_POINT) ||
					pointInfos[Refer.RankListType.PERSONAL_POINT].HasParticipateInPointAct;
		}
	}
	
	/// <summary>
	/// Returns the stored personal entry, or a fresh instance that is not stored, so changes made
	/// to the fallback are lost.
	/// </summary>
	public SimplePointModel PersonRank {
		get{
			if(null != pointInfos && pointInfos.ContainsKey(Refer.RankListType.PERSONAL_POINT)){
				return pointInfos[Refer.RankListType.PERSONAL_POINT];
			}
			return new SimplePointModel();
		}
	}
}
