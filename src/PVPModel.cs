/*
 * Response shapes for the PvP endpoints, read into one PVPItem holding the player's PvP status,
 * opponents, master settings and rank list. A Target holds an opponent's raw deck rows, cards,
 * weapons and retinue info; GetDeck joins these into a DeckModel.Param, and getPvpFightValue sums
 * the resulting units' power. The file also defines request bodies for crystal purchases and
 * revenge, and the history and revenge responses, which reuse the status and target types.
 */
using System;
using System.Collections.Generic;
using response;
using UnityEngine;

public class PVPModel : BaseModel
{
	/// <summary>
	/// Paths of the PvP endpoints for search, rankings, info, buying fights and recovering points.
	/// </summary>
	public static string ChallengeURL="ajax/pvp/search";
	public static string ChartsURL="ajax/pvp/ranklist";
	public static string PvpInfoURL="ajax/pvp/getinfo";
	public static string BuyFightURL="ajax/pvp/buyfight";
	public static string BuyRecoverPointURL="ajax/pvp/recoverpoint";
	
	public PVPItem result = new PVPItem();
	
	public class PVPItem
	{
		public UserStatusModel.Param userStatus = new UserStatusModel.Param();
		public PvpDeckUpdateModel.LeaderCard pvp_extra_info;
		/// <summary>
		/// Opponents returned by a search; unlike most lists here it has no initializer, so it
		/// stays null until assigned.
		/// </summary>
		public List<Target> target;
		public PVP_User_status pvp_user_status;
		public PvP_Mst pvp_mst;
		public Pvp_Rank_list pvp_rank_list;
		
		[Serializable]
		public class PVP_User_status:BaseModel //负责掌管跟自己有关的PvP信息
		{
			public int pvp_rank; //自己现在的Rank
			public int pvp_buy_fight; //购买次数
			public int pvp_challenge_time; //已挑战的次数
			public int tutorial_step;
			public PVP_Last_Fight_Data pvp_challenge_date; //上一次次数购买的时间
			public PVP_Last_Fight_Data pvp_last_fight_date; //上一次Fight的时间
			public bool has_extra_pvp_times;
			
			public int pvp_interval;		// 请求新一次Pvp对手所需时间间隔
			public int pvp_rest_recover_challenge_time; // 距离解锁下次挑战次数剩余时间
			[Serializable]
			public class PVP_Last_Fight_Data
			{
				public string date;
				public string timezone;
				public int timezone_type;
			}	
		}
		
		[Serializable]
		public class Pvp_Rank_list
		{
			public List<Target> list = new List<Target>();
		}
		
		[Serializable]
		public class Target
		{
			public List<Opp_Pvp_Deck> deck = new List<Opp_Pvp_Deck>();
			public List<CardModel.Param> cards = new List<CardModel.Param>();
			public UserInfoModel.Param user_info = new UserInfoModel.Param();
			public UserStatusModel.AddParameter addParameter; // 就是这个PVP的对手的称号加成状况
			
			private float m_FightingValue = 0;
			
			/// <summary>
			/// Builds a deck with one unit per deck row, keeping row order. Retinue slots and
			/// equipped retinues from every retinue_info entry are first flattened into two lists,
			/// and each unit's followers are set up from them.
			/// </summary>
			public DeckModel.Param GetDeck()
			{
				// organize retinue_info to list
				List<RetinueModel.Param> retinue_param_list = new List<RetinueModel.Param>(); 
				List<FriendRetinueModel.Param> friend_param_list = new List<FriendRetinueModel.Param>(); 
				foreach(RetinueInfo info in  retinue_info)
				{
					retinue_param_list.AddRange(info.retinueSlots);
					friend_param_list.AddRange(info.equipedRetinues);
				}
				
				DeckModel.Param ret = null;
				List<UnitModel.Param> unit_param_list = new List<UnitModel.Param>();
				UnitModel.Param unit = null;
				for(int i=0; i< deck.Count; i++)
				{
					Opp_Pvp_Deck deck_param = deck[i];
					unit = new UnitModel.Param();
					
					unit.ucId = deck_param.card_id;
					unit.uwId = deck_param.weapon_id;
					unit.order = deck_param.order_id;
					
					// Card and weapon are matched by id; when no weapon matches, the unit gets the
					// default weapon for the card's weapon type, which needs a matching card
					// because card.WeaponType is read.
					CardModel.Param card = cards.Find(c=>c.UcId == unit.UcId);
					WeaponModel.Param weapon = weapons.Find(w=>w.UwId == unit.UwId);
					unit.Card = card;
					unit.Weapon = weapon != null ? weapon : WeaponModel.GetDefaultWeapon(card.WeaponType);
					unit.UserTownParam = addParameter; // 只记录了对手的称号与状态之间的Parameter的关系
					// Runs after Card, Weapon and UserTownParam are set on the unit; every unit
					// receives the same two flattened lists.
					unit.FollowersInfo.SetupForFriendRetinueInfo(unit, retinue_param_list, friend_param_list); 
					
					
					unit.SetupPassiveSkill(); // 自动选择了合适的被动技能
					unit_param_list.Add (unit);		
				}
				
				ret = new DeckModel.Param(); 
				ret.units = unit_param_list;
				return ret;
			}
			
			
			/// <summary>
			/// Per-stat rates chosen by weapon type and rarity. Weapon types not listed leave all
			/// five stat rates at 0, and rarities outside 1 to 5 leave rarityRate at 0.
			/// </summary>
			public class FightingValueRate
			{
				public float hpRate;
				public float spRate;
				public float defRate;
				public float atkRate;
				public float hitRate;
				public float rarityRate;
				
				public FightingValueRate(Refer.WeaponType Wtype, int rarity)
				{
					switch (Wtype)
	                {
	                    case Refer.WeaponType.Axe:
	                        hpRate = 0.44f;
	                        spRate = 8;
	                        atkRate = 4;
	                        defRate = 0.31f;
	                        hitRate = 4;
	                        break;

	                    case Refer.WeaponType.Bow:
	                        hpRate = 0.77f;
	                        spRate = 5.76f;
	                        atkRate = 7.27f;
	                        defRate = 0.59f;
	                        hitRate = 1.65f;
	                        break;

	                    case Refer.WeaponType.Sword:
	                        hpRate = 0.54f;
	                        spRate = 7.58f;
	                        atkRate = 7.57f;
	                        defRate = 0.29f;
	                        hitRate = 3.18f;
	                        break;

	                    case Refer.WeaponType.Spear:
	                        hpRate = 0.47f;
	                        spRate = 6.68f;
	                        atkRate = 5.14f;
	                        defRate = 0.23f;
	                        hitRate = 3.5f;
	                        break;

	                    case Refer.WeaponType.Glove:
	                        hpRate = 0.34f;
	                        spRate = 7.2f;
	                        atkRate = 8;
	                        defRate = 0.31f;
	                        hitRate = 1.59f;
	                        break;

	                    case Refer.WeaponType.Rod:
	                        hpRate = 0.8f;
	                        spRate = 4.72f;
	                        atkRate = 6.91f;
	                        defRate = 0.8f;
	                        hitRate = 3.59f;
	                        break;
	                }
	
	                // Rarity 1 and 3 share 1.1, rarity 2 gets 0.8, and 4 and 5 share 1.3.
	                switch (rarity)
	                {
	                    case 1:
	                        rarityRate = 1.1f;
	                        break;

	                    case 2:
	                        rarityRate = 0.8f;
	                        break;

	                    case 3:
	                        rarityRate = 1.1f;
	                        break;

	                    case 4:
	                        rarityRate = 1.3f;
	                        break;

	                    case 5:
	                        rarityRate = 1.3f;
	                        break;
	                }
				}
				
			}
			
			[Serializable]
			public class Opp_Pvp_Deck
			{
				public string ueid;
				public string card_id;
				public string weapon_id;
				public int order_id;
			}
			
			public List<WeaponModel.Param> weapons = new List<WeaponModel.Param>();
			/// <summary>
			/// Follower data for this opponent, flattened across all entries by GetDeck.
			/// </summary>
			public List<RetinueInfo> retinue_info = new List<RetinueInfo>();
			
			/// <summary>
			/// Rebuilds the deck on every call and truncates the summed power to an int; with units
			/// of power 1200, 980 and 1500 it returns 3680.
			/// </summary>
			public int getPvpFightValue()
			{
				this.m_FightingValue = 0;
				
				DeckModel.Param deckP = this.GetDeck();
				
				return (int)this.CalculateFightingValue(deckP);
				
			}
			
			/// <summary>
			/// Sums PowerNum over the deck's units, so an empty deck gives 0; the total is
			/// accumulated as an int and returned as a float.
			/// </summary>
			public float CalculateFightingValue(DeckModel.Param deckP)
			{
				int PowValue = 0;
				
				for (int i = 0; i < deckP.units.Count; i++)
	            {
	                UnitModel.Param unitModel = deckP.units[i];
					PowValue += unitModel.PowerNum;
	            }
				
				return PowValue;
			}
			
			public class RetinueInfo
			{
				public List<RetinueModel.Param> retinueSlots = new List<RetinueModel.Param>();
				public List<FriendRetinueModel.Param> equipedRetinues = new List<FriendRetinueModel.Param>();
			}
			
		}
		
		[Serializable]
		public class PvP_Mst
		{
			public int max_time;
			public int interval;
			public int deck_number;
			public int recover_point_crystal;
			public int challenge_right_crystal;
			public string daily_challenge_endtime;
			public int userinfo_update_interval;
		}
	}
}

/// <summary>
/// Request body carrying a crystal amount.
/// </summary>
[Serializable]
public class SendCrystal
{
	public int crystal;
}



public class PVP_ChartsModel : BaseModel
{
}

/// <summary>
/// Match history; each History entry carries its fight time in the same date type as the PvP
/// status.
/// </summary>
public class PVP_HistoryModel : BaseModel
{
	public static string URL="ajax/pvp/history";
	public List<Param.History> result = new List<Param.History>();
	
	[Serializable]
    public class Param
    {
		[Serializable]
		public class History
		{
			public int id;
			public int win;
			public string fight_name;
			public int challenge;
			public int after_rank;
			public int before_rank;
			public int can_revenge;
			public int isMajorChara;
			public PVPModel.PVPItem.PVP_User_status.PVP_Last_Fight_Data fight_time;
			/// <summary>
			/// Card, rarity and level start with these preset values until overwritten.
			/// </summary>
			public int card_id = 10100000;
			public int card_rarity = 1;
			public int level = 47;
		}
		
    }
}

/// <summary>
/// Revenge lookup response: opponent targets plus the player's updated PvP status; result has no
/// initializer, so it is null until filled.
/// </summary>
public class PVP_HistoryRevengeModel : BaseModel
{
	public static string URL="ajax/pvp/getrevengeinfo";
	
	[Serializable]
	public class Param
	{
		public List<PVPModel.PVPItem.Target> target;
		public PVPModel.PVPItem.PVP_User_status pvp_user_status;
	}
	
	public Param result;
	
}

/// <summary>
/// Request body naming the battle by battle_id.
/// </summary>
public class PVP_HistoryRevengeSend
{
	public int battle_id;
}
