/*
 * Loads PVP rank reward tables from two CSV assets and links each rank band to its reward rows.
 * decode on the lazily created singleton clears both lists and requests the rank file; its
 * callback parses rows into pvpRewardRankList and only then requests the reward file. The second
 * callback parses pvpRewardList and attaches matching rewards to every rank band. Both steps are
 * asynchronous, so the lists are empty or partial until the second callback finishes, and a failed
 * request shows a dialog and ends the chain.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class PVPRankReward
{
	public static string PVPRankRewardURL = "Shop/PvpRankReward.csv";
	public int ID = 0;
	public int RankBegin = 0;
	public int RankEnd = 0;
	public int RewardID = 0;
	/// <summary>
	/// Filled by findRewardWithID with every reward whose rewardunit equals RewardID.
	/// </summary>
	public List<PVPReward> rewardList = new List<PVPReward>();
}

[System.Serializable]
public class PVPReward
{
	public static string PVPRewardURL = "Shop/PvpReward.csv";
	public int ID = 0;
	/// <summary>
	/// Group key matched against PVPRankReward.RewardID.
	/// </summary>
	public int rewardunit = 0;
	public PVPRankRewardFileDecode.RewardType rewardtype = 0;
	public int rewardid = 0;
	public int amount = 0;
	public string param = "";
}

/// <summary>
/// PVPのランク報酬のCSVデータを受け取る！
/// </summary>
[System.Serializable]
public class PVPRankRewardFileDecode 
{
	protected static PVPRankRewardFileDecode	instance;
	public List<PVPRankReward> pvpRewardRankList = new List<PVPRankReward>();
	private List<PVPReward> pvpRewardList = new List<PVPReward>();
	
	/// <summary>
	/// Created on first access and reused afterwards.
	/// </summary>
	public static PVPRankRewardFileDecode I
	{
		get
		{
			if (instance == null)
			{
				instance = new PVPRankRewardFileDecode();
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Values match the numeric codes in the reward CSV's type column, as mapped by getRewardType.
	/// </summary>
	public enum RewardType
	{
		None		= 0,
		Card		= 1,
		Glod        =	2,
		CaryStal	=	5,
		Weapon		=	6,
		Ornament	=	7,
		Item		=	8,
		Soul		=	9,
		Present		=	96,
		ArenaPoint	= 	88
	}

	public void decode()
	{
		// Fresh lists, so a repeat decode does not append to earlier results.
		pvpRewardRankList = new List<PVPRankReward>();
		pvpRewardList = new List<PVPReward>();
		decodePVPRankReward();
	}
	
	private void decodePVPRankReward()
	{

		Singleton<NetworkManager>.I.RequestAsset(PVPRankReward.PVPRankRewardURL,(  res ) =>
		                {
			
			if(Error.NONE == res.Error)
			{
				var csv = res.asset as TextAsset;
				// Rows are split on newlines and cells on commas, with no handling for quoted
				// fields.
				var lines = csv.text.Split('\n');
				var cells = new string[lines.Length][];
				
				for (var i = 0; i < lines.Length; i++)
				{
					// Blank lines, including a trailing one, are skipped.
					if (lines[i].Length < 1)
						continue;
					
					cells[i] = lines[i].Split(',');
					
					// Rows 0 to 2 are not read as data; records start at the fourth line.
					if (i > 2)
					{
						PVPRankReward newRW = new PVPRankReward();
						newRW.ID = int.Parse(cells[i][0]);
						newRW.RankBegin = int.Parse(cells[i][1]);
						// A negative end rank means the band is open-ended; it is stored as
						// 99999999 so any rank from RankBegin upward falls inside it.
						if(int.Parse(cells[i][2]) < 0)
						{
							newRW.RankEnd = 99999999;
						}
						else
						{
							newRW.RankEnd = int.Parse(cells[i][2]);
						}
						newRW.RewardID = int.Parse(cells[i][3]);
						
						pvpRewardRankList.Add(newRW);
					}
				}
				// The reward file is requested only after the rank list is complete, because
				// linking needs both lists.
				decodePVPReward();
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "PVPRankReward decode Error",null );
			}
		} ,false);
	}
	
	private void decodePVPReward()
	{
		Singleton<NetworkManager>.I.RequestAsset(PVPReward.PVPRewardURL,(  res ) =>
		                {
			
			if(Error.NONE == res.Error)
			{
				var csv = res.asset as TextAsset;
				var lines = csv.text.Split('\n');
				var cells = new string[lines.Length][];
				
				for (var i = 0; i < lines.Length; i++)
				{
					if (lines[i].Length < 1)
						continue;
					
					cells[i] = lines[i].Split(',');
					
					if (i > 2)
					{
						PVPReward newReward = new PVPReward();
						newReward.ID = int.Parse(cells[i][0]);
						newReward.rewardunit = int.Parse(cells[i][1]);
						newReward.rewardtype = getRewardType(int.Parse(cells[i][2]));
						newReward.rewardid = int.Parse(cells[i][3]);
						newReward.amount = int.Parse(cells[i][4]);
						// The sixth column is kept as raw text.
						newReward.param = cells[i][5];
						pvpRewardList.Add(newReward);
					}
				}
				// Linking runs once, after both files are parsed.
				for (var i = 0; i < pvpRewardRankList.Count; i++)
				{
					findRewardWithID(pvpRewardRankList[i]);
				}
				
			}
			else
			{
				Singleton<UIManager>.I.CommonUI.OpenDialog(Dialog.Type.OK, "PVPReward decode Error",null );
			}
		} ,false);
	}
	
	private RewardType getRewardType(int t)
	{
		// Codes not listed below come back as None.
		RewardType type = RewardType.None;
		switch (t)
		{
		case 1:
			type = RewardType.Card;
			break;
		case 2:
			type = RewardType.Glod;
			break;
		case 5:
			type = RewardType.CaryStal;
			break;
		case 6:
			type = RewardType.Weapon;
			break;
		case 7:
			type = RewardType.Ornament;
			break;
		case 8:
			type = RewardType.Item;
			break;
		case 9:
			type = RewardType.Soul;
			break;
		case 96:
			type = RewardType.Present;
			break;
		case 88:
			type = RewardType.ArenaPoint;
			break;
		}
		return type;
	}
	
	public void findRewardWithID(PVPRankReward prr)
	{
		// Scans the whole reward list, so a band with RewardID 5 collects every reward row whose
		// rewardunit is 5, in file order; with no match its list stays empty.
		for (int i = 0; i < pvpRewardList.Count; i++)
		{
			if(prr.RewardID == pvpRewardList[i].rewardunit)
			{
				prr.rewardList.Add(pvpRewardList[i]);
			}
		}
	}
}
