/*
 * Result of finishing a PvP fight: rewards, new totals, the win flag, updated PvP status and
 * per-card before and after data, plus index enums for boost and reward types.
 */
using System;
using System.Collections.Generic;
using response;
public class PvpCompleteModel : BaseModel
{
	public static string URL="ajax/pvp/endfight";
	public Param result = new Param();
	
	[Serializable]
    public class Param
    {
			
        public int money_reward;
        public int soul_reward;  
		public int arena_point_reward;
        public int current_money;
        public int current_soul;  
		public int current_arena_point;
        public int win; // 是否胜利，1为胜利，其他为失败
		public PVPModel.PVPItem.PVP_User_status pvp_user_status;
        public List<QuestCompleteModel.UserCard> user_card = new List<QuestCompleteModel.UserCard>();
		public List<CardModel.Param> card_list = new List<CardModel.Param>();
		/// <summary>
		/// Returns true as soon as any card's love level rose between before and after; an empty
		/// user_card list returns false.
		/// </summary>
		public bool isLoveUpped() // check all card in this battle !
		{
			foreach(QuestCompleteModel.UserCard card in user_card)
			{
				if(card.after.loveLevel > card.before.loveLevel)
					return true;
			}
			return false;
		}
	}
	/// <summary>
	/// Values count up from 0, so TYPE_1_EXP is 1 and TYPE_3 is 5.
	/// </summary>
	public enum BoostTypeIndex
	{
		TYPE_0 = 0,
		TYPE_1_EXP,
		TYPE_1_MONEY,
		TYPE_1_SOUL,
		TYPE_2, // XP Booster
		TYPE_3, // Extra Reward
	}
	public enum RewardTypeIndex
	{
		Card = 1,
		Gold = 2,
		Eather = 3,
		Mate = 4,
		Crystal = 5,
		Weapon = 6,
		Building = 7,
		Item = 8,
		Soul = 9,
	}
}
