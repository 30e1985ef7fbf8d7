/*
 * Models the outcome of finishing a quest. result holds a Param with the user status and card
 * stats before and after, rewards grouped by source, drops, boost flags and follow-up flags.
 * Helper members turn raw integer codes into booleans or enums, such as the boost checks, reward
 * IsValid and the sub-mission clear states. URL picks the coop or the quest completion endpoint
 * from CoopManager's IsCoop flag at the moment it is read, so it must be read after the coop state
 * is set.
 */
using System;
using System.Collections.Generic;

public class QuestCompleteModel : BaseModel
{
	[Serializable]
	public class BoostFlags
	{
		public int exp;

		public int money;

		public int soul;

		public int rune;

		public int love;

		public int item;

		public int coop;
	}

	[Serializable]
	public class Param : DeckAllListModel.Param
	{
		/// <summary>
		/// Keeps a date string, a timezone type code and a timezone name as separate raw values;
		/// nothing here parses them.
		/// </summary>
		public class WcatDateTime
		{
			public string date;

			public int timezone_type;

			public string timezone;
		}

		/// <summary>
		/// Raw item-boost code read through BoostType; a value missing from ItemBoostTypeIndex,
		/// such as 7, still casts without error.
		/// </summary>
		public int boostType;

		public int campaignBoostType;

		public QuestCompleteModel.UserStatus userStatus = new QuestCompleteModel.UserStatus();

		public List<QuestCompleteModel.UserCard> userCards = new List<QuestCompleteModel.UserCard>();

		public QuestCompleteModel.ResultReward retRewards = new QuestCompleteModel.ResultReward();

		public bool ballotFlag;

		public List<BuildingCompleteModel.OpenBuilding> openBuildList = new List<BuildingCompleteModel.OpenBuilding>();

		public QuestCompleteModel.BoostFlags boostFlag = new QuestCompleteModel.BoostFlags();

		public List<AchievementModel.Param> achievements = new List<AchievementModel.Param>();

		public PresentReceiveModel.Param.FragmentInfo fragment_info = new PresentReceiveModel.Param.FragmentInfo();

		public int followNum;

		public int hasTownMissionClear;

		public QuestCompleteModel.Param.WcatDateTime townMissionClearExpire = new QuestCompleteModel.Param.WcatDateTime();

		public bool isExploreOpen;

		public bool exploreTutorial;

		/// <summary>
		/// endingDialogs returns this same list instance, so changes made through either name show
		/// up in the other.
		/// </summary>
		public List<string> messages = new List<string>();

		public QuestCompleteModel.ItemBoostTypeIndex BoostType
		{
			get
			{
				return (QuestCompleteModel.ItemBoostTypeIndex)this.boostType;
			}
			set
			{
				this.boostType = (int)value;
			}
		}

		public List<string> endingDialogs
		{
			get
			{
				return this.messages;
			}
		}

		public bool IsItemBoosted()
		{
			return this.boostFlag.item != 0;
		}

		public bool IsCampaignBoosted()
		{
			return this.boostFlag.coop != 0;
		}

		/// <summary>
		/// Combines only the five stat boosts; the item and coop flags are checked separately by
		/// IsItemBoosted and IsCampaignBoosted.
		/// </summary>
		public bool IsBoosted()
		{
			return this.IsBoostedExp() || this.IsBoostedMoney() || this.IsBoostedSoul() || this.IsBoostedRuen() || this.IsBoostedLove();
		}

		public bool IsBoostedExp()
		{
			return this.boostFlag.exp > 0;
		}

		public bool IsBoostedMoney()
		{
			return this.boostFlag.money > 0;
		}

		public bool IsBoostedSoul()
		{
			return this.boostFlag.soul > 0;
		}

		public bool IsBoostedRuen()
		{
			return this.boostFlag.rune > 0;
		}

		public bool IsBoostedLove()
		{
			return this.boostFlag.love > 0;
		}

		/// <summary>
		/// Returns true at the first card whose love level after the quest is higher than before;
		/// an empty userCards list gives false. Each card needs non-null before and after entries,
		/// or reading loveLevel throws.
		/// </summary>
		public bool isLoveUpped()
		{
			using (List<QuestCompleteModel.UserCard>.Enumerator enumerator = this.userCards.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					QuestCompleteModel.UserCard current = enumerator.Current;
					if (current.after.loveLevel > current.before.loveLevel)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	/// <summary>
	/// Implicit values run from 0 to 5 for TYPE_0 through TYPE_3, then jump to 6, 41, 42, 51 and
	/// 52.
	/// </summary>
	public enum ItemBoostTypeIndex
	{
		TYPE_0,
		TYPE_1_EXP,
		TYPE_1_MONEY,
		TYPE_1_SOUL,
		TYPE_2,
		TYPE_3,
		TYPE_RUNE = 6,
		TYPE_41 = 41,
		TYPE_42 = 42,
		TYPE_51 = 51,
		TYPE_52 = 52
	}

	public enum CampaignBoosTypeIndex
	{
		NONE,
		TYPE1
	}

	[Serializable]
	public class ExpInfo
	{
		public int expPrev;

		public int expNext;

		public int level;
	}

	[Serializable]
	public class LoveInfo
	{
		public int lovePrev;

		public int loveNext;

		public int loveLevel;
	}

	[Serializable]
	public class BpInfo
	{
		public int bpPrev;

		public int bpNext;

		public int bpLevel;

		public string bpName;
	}

	[Serializable]
	public class UserStatus
	{
		public UserStatusModel.Param before = new UserStatusModel.Param();

		public UserStatusModel.Param after = new UserStatusModel.Param();

		public List<QuestCompleteModel.ExpInfo> expInfos = new List<QuestCompleteModel.ExpInfo>();

		public List<QuestCompleteModel.BpInfo> bpInfos = new List<QuestCompleteModel.BpInfo>();
	}

	[Serializable]
	public class UserCard
	{
		public class Info
		{
			public string ucId = string.Empty;

			public int love;

			public int loveLevel;

			public int lovePrev;

			public int loveNext;

			public int level;

			public int exp;

			public int hp;

			public int sp;

			public int atk;

			public int def;

			public int hit;

			public int agi;
		}

		public int isRetinueCard;

		public QuestCompleteModel.UserCard.Info before = new QuestCompleteModel.UserCard.Info();

		public QuestCompleteModel.UserCard.Info after = new QuestCompleteModel.UserCard.Info();

		public List<QuestCompleteModel.ExpInfo> expInfos = new List<QuestCompleteModel.ExpInfo>();

		public List<QuestCompleteModel.LoveInfo> loveInfos = new List<QuestCompleteModel.LoveInfo>();

		/// <summary>
		/// Any non-zero isRetinueCard counts as true, not only 1.
		/// </summary>
		public bool IsRetinueCard
		{
			get
			{
				return this.isRetinueCard != 0;
			}
		}
	}

	[Serializable]
	public class ResultReward
	{
		public QuestCompleteModel.SubMissionReward subMissionRewards = new QuestCompleteModel.SubMissionReward();

		public QuestCompleteModel.RewardInfo questRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo areaRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo firstMatchingRewards = new QuestCompleteModel.RewardInfo();

		public QuestCompleteModel.RewardInfo subMissionAllClearRewards = new QuestCompleteModel.RewardInfo();

		/// <summary>
		/// Unlike the other reward fields this starts null, so readers must check it before use.
		/// </summary>
		public ExploreCompleteModel.ExploreReward exploreRewards;

		public QuestCompleteModel.Drop drops = new QuestCompleteModel.Drop();

		public bool listRefresh;

		public QuestCompleteModel.TimeAttackRewards timeAttackRewards = new QuestCompleteModel.TimeAttackRewards();

		public int cardEnableFlag;

		public string cardEnableText;

		public int rankScore;

		public int cardLuck;

		public bool isBestRecord;

		public List<QuestCompleteModel.PointBonusCard> bonusCards = new List<QuestCompleteModel.PointBonusCard>();

		/// <summary>
		/// Only exactly 1 counts as enabled; another non-zero value such as 2 gives false.
		/// </summary>
		public bool CardEnable
		{
			get
			{
				return this.cardEnableFlag == 1;
			}
		}
	}

	[Serializable]
	public class PointBonusCard
	{
		public string name = string.Empty;

		public string description = string.Empty;
	}

	[Serializable]
	public class RewardInfo
	{
		public int getMoney;

		public int getAether;

		public int getCrystal;

		public List<CardModel.Param> getCards = new List<CardModel.Param>();

		public List<WeaponModel.Param> getWeapons = new List<WeaponModel.Param>();

		public List<AccessoryModel.Param> getAccessories = new List<AccessoryModel.Param>();

		public List<BuildingModel.Param> getOrnaments = new List<BuildingModel.Param>();

		public List<ItemModel.Param> getItems = new List<ItemModel.Param>();

		public List<PackageModel.Param> getGiftBoxes = new List<PackageModel.Param>();

		/// <summary>
		/// True when any amount is positive or any list is non-empty, so all zeros with empty lists
		/// means no reward. Each list must be non-null, or Count throws.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return this.getMoney > 0 || this.getAether > 0 || this.getCrystal > 0 || this.getCards.Count > 0 || this.getWeapons.Count > 0 || this.getOrnaments.Count > 0 || this.getItems.Count > 0 || this.getGiftBoxes.Count > 0 || this.getAccessories.Count > 0;
			}
		}
	}

	/// <summary>
	/// Gold through Soul count up from 2 to 9, and Accessory follows Package as 97, unlike
	/// PresentModel, where Accessory is 10.
	/// </summary>
	public enum RewardTypeIndex
	{
		Card = 1,
		Gold,
		Eather,
		Mate,
		Crystal,
		Weapon,
		Building,
		Item,
		Soul,
		Package = 96,
		Accessory
	}

	[Serializable]
	public class SubMissionReward : QuestCompleteModel.RewardInfo
	{
		[Serializable]
		public class ClearIds
		{
			[Serializable]
			public class Info
			{
				/// <summary>
				/// -1 marks an empty slot; IsValid treats any id of 0 or more as filled.
				/// </summary>
				public int id = -1;

				public int rewardType;

				public int rewardId;

				public int rewardNum;

				public int beforeStatus;

				public string extra;

				public string image = string.Empty;

				public bool IsValid
				{
					get
					{
						return this.id >= 0;
					}
				}

				/// <summary>
				/// Gives a path only for Package rewards; for example, image "gift" gives
				/// TexturesDL/Activity/Package/gift.png.
				/// </summary>
				public string pImagePath
				{
					get
					{
						if (this.RewardType == QuestCompleteModel.RewardTypeIndex.Package)
						{
							return "TexturesDL/Activity/Package/" + this.image + ".png";
						}
						return string.Empty;
					}
				}

				public QuestCompleteModel.RewardTypeIndex RewardType
				{
					get
					{
						return (QuestCompleteModel.RewardTypeIndex)this.rewardType;
					}
					set
					{
						this.rewardType = (int)value;
					}
				}
			}

			/// <summary>
			/// idx1 to idx3 feed IsSubMissionClear and IsNewSubMissionClear, while idx4 only feeds
			/// IsSubMissionComplete.
			/// </summary>
			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx1 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx2 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx3 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();

			public QuestCompleteModel.SubMissionReward.ClearIds.Info idx4 = new QuestCompleteModel.SubMissionReward.ClearIds.Info();
		}

		public QuestCompleteModel.SubMissionReward.ClearIds clearIds = new QuestCompleteModel.SubMissionReward.ClearIds();

		public bool IsSubMissionClear
		{
			get
			{
				return this.clearIds.idx1.IsValid || this.clearIds.idx2.IsValid || this.clearIds.idx3.IsValid;
			}
		}

		public bool IsSubMissionComplete
		{
			get
			{
				return this.clearIds.idx4.IsValid;
			}
		}

		public bool IsNewSubMissionClear
		{
			get
			{
				// A filled slot counts as new unless its beforeStatus is 3. For example, idx1
				// filled with beforeStatus 0 gives true, while slots that are all filled with
				// status 3 give false.
				return (this.clearIds.idx1.IsValid && this.clearIds.idx1.beforeStatus != 3) || (this.clearIds.idx2.IsValid && this.clearIds.idx2.beforeStatus != 3) || (this.clearIds.idx3.IsValid && this.clearIds.idx3.beforeStatus != 3);
			}
		}
	}

	[Serializable]
	public class Drop
	{
		public List<int> getItems = new List<int>();

		public List<string> getCards = new List<string>();

		public List<string> getWeapons = new List<string>();

		public List<string> getAccessories = new List<string>();

		public List<int> getOrnaments = new List<int>();
	}

	[Serializable]
	public class TimeAttackRewards
	{
		/// <summary>
		/// Runs from G at 0 up to SSS at 9; getTimeAttackGrade casts the raw value, so 5 reads as
		/// B.
		/// </summary>
		public enum TimeAttackGrade
		{
			G,
			F,
			E,
			D,
			C,
			B,
			A,
			S,
			SS,
			SSS
		}

		[Serializable]
		public class Rewards
		{
			public int getMoney;

			public int getAether;

			public List<int> getItems = new List<int>();

			public List<string> getCards = new List<string>();

			public List<string> getWeapons = new List<string>();

			public List<string> getAccessories = new List<string>();

			public List<int> getOrnaments = new List<int>();
		}

		public int restTime;

		public int timeAttackGrade;

		public int isNewRecord;

		public QuestCompleteModel.TimeAttackRewards.Rewards rewards = new QuestCompleteModel.TimeAttackRewards.Rewards();

		public int getRestTime
		{
			get
			{
				return this.restTime;
			}
		}

		public QuestCompleteModel.TimeAttackRewards.TimeAttackGrade getTimeAttackGrade
		{
			get
			{
				return (QuestCompleteModel.TimeAttackRewards.TimeAttackGrade)this.timeAttackGrade;
			}
		}

		/// <summary>
		/// Returns the raw int rather than a bool, so callers compare it themselves.
		/// </summary>
		public int IsNewRecord
		{
			get
			{
				return this.isNewRecord;
			}
		}
	}

	public QuestCompleteModel.Param result = new QuestCompleteModel.Param();

	public static string URL
	{
		get
		{
			if (Singleton<CoopManager>.I.IsCoop)
			{
				return "ajax/coop/complete";
			}
			return "ajax/quest/complete";
		}
	}
}
