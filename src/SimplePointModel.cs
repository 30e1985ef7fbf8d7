/*
 * Point standing for one ranking: score, rank and lead, where the ranking models set pointLead to
 * the server value divided by 100.
 */
using System;

[Serializable]
public class SimplePointModel
{
	public int pointNum;
	public int pointRank;
	public float pointLead;
	public float bonusPercent;
	
	// for guild point
	public float guildMemberLead;
	
	public bool HasParticipateInPointAct { get { return pointNum > 0; } }
	
	/// <summary>
	/// A rank of 0 or below counts as not yet known.
	/// </summary>
	public bool IsRankReliable { get { return pointRank > 0; } }
}
