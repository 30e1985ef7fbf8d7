// The game's shared reference values: the kinds of weapons, elements, status effects, attack targets,
// items, buildings and so on that the master data and the server name by number.
namespace Refer
{
	/// <summary>
	/// Members without an explicit number count on from the one before, so inserting or reordering
	/// a member shifts every number after it.
	/// </summary>
	public enum WeaponType { None = 0, Sword = 1, Glove = 2, Axe = 3, Spear = 4, Bow = 5, Rod = 6, DoubleSword = 7, RiderLance = 8 }

	public enum WeaponAttribute { None = 0, Slash, Stab, Beat, Magic }

	public enum ElementType { None = 0, Fire, Water, Thunder, Dark, Light, Guard }

	public enum RaceType { All = 0 }

	public enum SkillType { None = 0, Action, Passive, Leader }

	public enum AttackTarget { Enemy = 0, Myself, Friend, FriendWithoutMyself, FriendAndReservesWithoutMyself, All, AllWithoutMyself }

	public enum ValueType { Value = 0, Rate, Rate10, DeffenseIgnore, Direct, MaxHpRateFix, NowHpRateFix }

	public enum ActionSkillCategory { NearAttack = 0, FarAttack, ThrowAttack, AlwaysHitAttack, OperationAttack, Heal, Reinforcement, NonAlert }

	public enum BuffCondition { HP = 0, SP, Combo, Chance }

	public enum BoostCategory { None = 0, BC_04_01, BC_04_02, BC_05_01, BC_05_02 }

	public enum TargetEffect { None = 0, TouchJustDodgeAtkUp }

	public enum DefenceBlockAilmentsFlag { NONE = 0, IGNORE = 1 }

	/// <summary>The status effects a character can carry; hit effects and ailments share these numbers.</summary>
	public enum Status
	{
		/// <summary>
		/// The numbers run on from here: ailments 1 to 20, buffs 21 to 73, stage rules 74 to 78 and
		/// hit effects 79 to 89. A member added in the middle shifts all that follow.
		/// </summary>
		None = 0,
		// ailments
		Stun, Freeze, DevilFreeze, Shock, Sleep, Stickiness, Burning, SpeedDown, Poison, Darkness, SpPoison, Confusion,
		ChocolateCovered, AttackSpeedDown, AtkDown, DefDown, DebuffSpeedDown, SkillBan, Conversion, BeeInfest,
		// buffs
		Regen, PartyRegen, PartySPRegen, SimpleRegen, SimpleSPRegen, MentalConcentration, CounterAttackBuff, Absorption,
		GenericAbsorption, SkillSpDownTimes, SkillAtkUpTimes, AtkUpTimes, AtkUp, DefUp, HitUp, ElementDamageUp, DamageDown,
		DamageReflection, AttackDrain, Smart, DamageCut, ElementUp, Stealth, SpeedUp, AttackSpeedUp, DamageBarrier,
		ForceTarget, HealUp, RaceKillerAdd, RevengeBarrier, OrchestraBuff, OrchestraAtkBuff, OrchestraDefBuff,
		OrchestraSpeedBuff, OrchestraAtkSpeedBuff, OrchestraDamageCutBuff, Resurrection, Transform, StatusBarrier,
		TransAmSystem, ChangeNormalAttack, NogateAttackBarrier, ShieldLevelBuff, DamageBarrierOfDefence,
		AbnormalAcumulationGrant, MentalUpsage, Invincible,
		ShadowClone, ShadowCloneStand, ShadowCloneRound, ShadowCloneChase, ShadowCloneFunnel, ShadowCloneFunnelAuto,
		// rules of the stage
		Carrying, RuleNoChange, RuleNoSkill, RuleNoRolling, RuleNoRun,
		// effects of a hit that are no lasting status
		KnockBack, StatusRecovery, Destruct, Drain, DrainL, DrainI, DrainLI, DrainMyself, DrainFriend, DrainSpMyself, DrainSpFriend,
		// the slot of "any ailment" in the tables of bad-status killers
		BadStatus = 104,
		/// <summary>
		/// Num is one past BadStatus, so an array of Num entries has a slot for every member. 90 to
		/// 103 name no status.
		/// </summary>
		Num = 105
	}

	/// <summary>
	/// StatusAilment and AbnormalState number their kinds apart from Status (Freeze is 6 here, 2 in
	/// Status), so converting between them takes a mapping by name, not a cast.
	/// </summary>
	public enum StatusAilment { None = 0, Burning, Slowdown, Shock, Poison, Darkness, Freeze, DevilFreeze, DarkPoison, Sleep }

	public enum AbnormalState { None = 0, Dark, Flame, Freeze, DevilFreeze, Poison, SpPoison, Shock, Slow, Sleep, Confusion, ChocolateCovered }

	public enum ItemType { None = 0, Gold, Soul, Card, Weapon, TownDecoration, Item, Hp, Sp, Other1 }

	public enum MotionParts { CrystalCharacterIdle = 0, CrystalCharacterOpen }

	public enum RetinueSkillCategory
	{
		None = 0, HpUp, SpUp, AtkUp, DefUp, HitUp, HealUp, DamageUp, DamageTakenDown, Absorption, Counter, SpCostOff,
		AttackSkillBuff, FireBlock, WaterBlock, ThunderBlock, Patience, Regeneration, FlameDebuffBlock, SlowDeBuffBlock,
		ShockDebuffBlock, PoisionDebuffBlock, DarkDebuffBlock, FreezeDebuffBlock, StunDebuffBlock
	}

	public enum RetinueSkillTargetType { None = 0, Swordsman, Boxer, Axeman, Spearman, Archer, Sorcerer, DoubleSwordsman, RiderLance }

	public enum EmotionType { Banzai = 0, Bowing, Distress, Dogeza, Handwaving, HighFive }

	public enum AdventureSkill { None = 0 }

	public enum StageCategory { None = 0 }

	public enum TimeZone { None = 0 }

	public enum Weather { None = 0 }

	public enum BuildingCategory { House = 0, TrainingField, Decoration }

	public enum BuildingResourceType { None = 0, Money, Soul, Love, Fountain, Rune }

	public enum BuildingStatus { BuildCompleted = 0, StopProduction }

	public enum TownBuildingStatus { Complete = 0, LevelUp, Destroy }

	public enum TownBuildingAction { CommonAction = 0 }

	public enum TownDirectionType { Type0 = 0, Type1, Type2, Type3 }

	public enum TownMissionPossession { None = 0, Possess }

	public enum RankListType { PERSONAL_POINT = 0, GUILD_POINT, NORMAL_RUSH, TIME_COST }

	/// <summary>
	/// In these three flags OFF is 0 and ON is 1.
	/// </summary>
	public enum GUILD_QUEST { GUILD_QUEST_OFF = 0, GUILD_QUEST_ON }

	public enum GUILD_POINT_EVENT { GUILD_POINT_EVENT_OFF = 0, GUILD_POINT_EVENT_ON }

	public enum GUILD_POINT_RANK { GUILD_POINT_RANK_OFF = 0, GUILD_POINT_RANK_ON }
}
