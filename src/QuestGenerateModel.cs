using System;
using System.Collections.Generic;

/// <summary>
/// 「クエスト生成」API: starts a quest and answers everything the battle needs to play it (its
/// stages and enemies, the monsters, the attacks and action skills, the handicaps, the token that
/// the result and continue requests send back).
/// </summary>
public class QuestGenerateModel : BaseModel
{
	public static string addres = "ajax/quest/generate";

	public QuestGenerateModel.Param result = new QuestGenerateModel.Param();

	/// <summary>A new quest token: unique for each start, sent back with the quest's later requests.</summary>
	public static string CreateQuestToken()
	{
		return Guid.NewGuid().ToString("N");
	}

	public class RequestSendForm
	{
		public string qt;
		/// <summary>Quest and deck.</summary>
		public int qid;
		public int did;
		/// <summary>The helper: its user, card and weapon (0 for none).</summary>
		public int fid;
		public int fcid;
		public int fwid;
		/// <summary>The difficulty (0 normal).</summary>
		public int hard;
		/// <summary>1 for a point event quest.</summary>
		public int guildevent;
	}

	/// <summary>A sweep: the quest played out on the server, with crystals when useCrystal is 1.</summary>
	public class SweepRequestSendForm : RequestSendForm
	{
		public int useCrystal;
		public int nowCrystal;
	}

	[Serializable]
	public class UserContinueToken
	{
		public int userId;
		public string ct = string.Empty;
	}

	/// <summary>An attack of the quest as the server sends it: its table row (AttackTable.Data).</summary>
	[Serializable]
	public class Attack : AttackTable.Data
	{
		public List<int> GetEffectIds()
		{
			return effectIds;
		}
	}

	/// <summary>A skill of the quest as the server sends it: its table row (ActionSkillTable.Data).</summary>
	[Serializable]
	public class ActionSkill : ActionSkillTable.Data
	{
		public int id;

		/// <summary>The effects shown when the skill is touched; null when it has none.</summary>
		public List<int> touchEffectIds;

		public List<int> GetTouchEffectIds()
		{
			return touchEffectIds;
		}
	}

	/// <summary>Limits put on the player for the quest.</summary>
	[Serializable]
	public class Handicap
	{
		public bool IsHandicap;
		public bool IsHandicapHP;
		public int InitHP;
		public bool IsHandicapSP;
		public int InitSP;
		/// <summary>SP regained each second, added to the usual.</summary>
		public int AddSPR;
		public bool IsBanOnHeal;
		public bool IsBanOnNearAttack;
		public bool IsBanOnFarAttack;
		public bool IsBanOnReinforcement;
	}

	[Serializable]
	public class Stage
	{
		public int stageId;
		public int mapId;
		/// <summary>The attack the field itself deals (poison ground).</summary>
		public int atkId;
		/// <summary>The enemies of the stage, the values of its monsters (by smonId), its treasure boxes and warps.</summary>
		public List<Enemy> enemies = new List<Enemy>();
		public List<EnemyParam> smons = new List<EnemyParam>();
		public List<TreasureBox> treasures = new List<TreasureBox>();
		public List<Warp> warps = new List<Warp>();

		/// <summary>An enemy of the stage: where it spawns and what it drops.</summary>
		[Serializable]
		public class Enemy
		{
			public int id;
			public int spawnId;
			public int group;
			public int smonId;
			public int appear;
			public int boss;
			public int dropId;
			public int dropNum;
			public int cardId;
			public int cardNum;
			public int weaponId;
			public int ornamentId;
			public int itemId;
			public string dropExtra = string.Empty;
			/// <summary>How the enemy stands in the stage (ConstValue.STAGE_PARAM: translucent, dead body, ...).</summary>
			public int stageParam;

			public bool IsBoss()
			{
				return boss != 0;
			}
		}

		/// <summary>The values of a stage monster.</summary>
		[Serializable]
		public class EnemyParam
		{
			public XorInt smonId;
			public XorInt monsterId;
			public XorInt level;
			public XorInt hp;
			public XorInt atk;
			public XorInt def;
			public XorInt hit;
			public XorInt agi;
			public XorInt weaponId;
			public XorInt gold;
			public XorInt exp;
			public float scale;
			public float range;
			/// <summary>The monster's AI (-1 for none).</summary>
			public int ai;
			/// <summary>In a time attack: scoreKey1 1 makes the kill add scoreVal1/1000 and a miss take scoreVal1_2/1000.</summary>
			public int scoreKey1;
			public int scoreVal1;
			public int scoreVal1_2;
		}

		/// <summary>A treasure box of the stage: its rarity (0 to 2).</summary>
		[Serializable]
		public class TreasureBox
		{
			public int spawnId;
			public int rarity;
		}

		/// <summary>Where a warp (the stage event eventId) leads.</summary>
		[Serializable]
		public class Warp
		{
			public int eventId;
			public int warpStageId;
			public int moveId;
		}
	}

	/// <summary>A monster of the quest as the server sends it: its table row (MonsterTable.Data).</summary>
	[Serializable]
	public class Monster : MonsterTable.Data
	{
	}

	[Serializable]
	public class Tips
	{
		/// <summary>The hint shown before (start) and after (end) the stage of the given id; 0 for none.</summary>
		public int startId;
		public int startTipsIndex;
		public int endId;
		public int endTipsIndex;
	}

	[Serializable]
	public class ContinueCost
	{
		/// <summary>Crystals for continuing alone.</summary>
		public int one;
	}

	[Serializable]
	public class Param
	{
		public string qt = string.Empty;
		/// <summary>The quest's mission: the stage event script (AISystem/StageEvent/...) and its arguments.</summary>
		public string eventName = string.Empty;
		public string eventArgs = string.Empty;
		public List<Stage> stageDatas = new List<Stage>();
		public List<Monster> monsters = new List<Monster>();
		public List<Attack> attacks = new List<Attack>();
		public List<ActionSkill> actionSkills = new List<ActionSkill>();
		public Handicap handicap;
		public Tips tips = new Tips();
		public ContinueCost continueCostList = new ContinueCost();
		/// <summary>Messages shown once when play starts.</summary>
		public List<string> startingDialogs = new List<string>();
		public bool IsHardMode;

		/// <summary>An adventure quest lends the player an adventure skill (adType, 0 for none), its id on foot and riding.</summary>
		public int adType;
		public int adSkillId;
		public int adSkillIdRider;

		public bool IsAdventureQuest
		{
			get { return adType != 0; }
		}
	}
}
