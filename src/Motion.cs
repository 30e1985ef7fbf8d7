using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The names of the characters' motions and their playing. A motion of a type is named after the
/// character's motion type, weapon and motion id ("type_2_1_003"); a common one after the weapon and
/// id alone ("common_1_003"); a player's actions after weapon, motion type and id ("act_01000032"). CrossFade plays one and keeps its
/// name as the current one.
/// </summary>
public class Motion
{
	public static class Common
	{
		public const int Stand = 0;
		public const int Walk = 1;
		public const int Run = 2;
		public const int Jump = 3;
		public const int WalkJump = 4;
		public const int FlaFlyJump = 5;
		public const int Area_Idle = 6;
		public const int Area_Walk = 7;
		public const int Area_Run = 8;
		public const int Cannon = 9;
		public const int CarryBar = 10;
		public const int CarryWalk = 11;
		public const int CarryRun = 12;
		public const int EmotionCommonNormail = 13;
		public const int EmotionCommonHappy = 14;
		public const int EmotionCommonSad = 15;
		public const int EmotionCommonAnger = 16;
		public const int EmotionCommonOhayo = 17;
		public const int EmotionCommonGetItem = 18;
		public const int Damage = 19;
		public const int Die = 20;
		public const int StandUp = 21;
		public const int Faint = 22;
		public const int StepIn = 23;
		public const int SkillWaiting = 24;
		public const int EmergencyDetour = 25;
		public const int Charge = 26;
		public const int ChargeWalk = 27;
		public const int SpecialCharge = 28;
		public const int SpecialChargeWalk = 29;
		public const int CarryIdle = 30;
	}

	public static class HeroAction
	{
		public const int Stand = 100;
		public const int Walk = 101;
		public const int Run = 102;
		public const int SpecialAttack = 103;
	}

	public static class Attack
	{
		public const int Intro = 110;
		public const int Loop = 111;
		public const int Outro = 112;
	}

	public static class ChargingAction
	{
		public const int ChargeAction_Start = 120;
		public const int ChargeAction_Idle = 121;
		public const int ChargeAction_1 = 122;
	}

	public static class Damage
	{
		public const int Type0 = 130;
		public const int Type1 = 131;
		public const int Type3 = 133;
	}

	public static class TargetAI
	{
		public const int FriendAttack = 140;
		public const int AvoidanceAction = 141;
		public const int Reaction = 142;
	}

	/// <summary>
	/// Stand1 to Stand12 are picked by place index in the coffee bar methods.
	/// </summary>
	public static class CoffeeBarScene
	{
		public const int Stand1 = 201;
		public const int Stand2 = 202;
		public const int Stand3 = 203;
		public const int Stand4 = 204;
		public const int Stand5 = 205;
		public const int Stand6 = 206;
		public const int Stand7 = 207;
		public const int Stand8 = 208;
		public const int Stand9 = 209;
		public const int Stand10 = 210;
		public const int Stand11 = 211;
		public const int Stand12 = 212;
		public const int Stand20 = 220;
		public const int Stand21 = 221;
	}

	public static class LobbyActionScene
	{
		public const int BreadcatcherS = 230;
		public const int BreadcatcherR = 231;
	}

	public enum COMMON_2_MOTION
	{
		WIN = 250,
	}

	public enum COMMON_3_MOTION
	{
		DARK_GACHA = 260,
	}

	public enum TYPE_3_MOTION
	{
		GACHA = 270,
	}

	public const int RollingActionId = 150;
	public const int TransformActionIdStart = 160;

	/// <summary>Normal attacks are the actions numbered below 100.</summary>
	const int NormalAttackIdMax = 100;

	/// <summary>
	/// The id is padded to three digits: type 2, weapon 1, id 3 give "type_2_1_003". Ids over 999
	/// take more digits.
	/// </summary>
	public static string GetAnimationNameByType(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		return string.Format("type_{0}_{1}_{2:D3}", motionType, weaponType, id);
	}

	/// <summary>
	/// Weapon 1, id 3 give "common_1_003".
	/// </summary>
	public static string GetAnimationNameByCommon(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		return string.Format("common_{0}_{1:D3}", weaponType, id);
	}

	public static string GetActionNameByType(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		// Two digits each for weapon and motion type, four for the id: weapon 1, type 0, id 32
		// give "act_01000032". A value wider than its field pushes the rest along, and
		// IsNormalAttackMotion reads only the last four characters.
		return string.Format("act_{0:D2}{1:D2}{2:D4}", weaponType, motionType, id);
	}

	public static string GetActionNameByCommon(int id, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		// The weapon part is always 00: type 2, id 5 give "act_00020005".
		return string.Format("act_00{0:D2}{1:D4}", motionType, id);
	}

	public static string GetActionNameByCommon(Refer.MotionParts part, int motionType, int weaponType, CardModel.Param.JobStyleScene scene)
	{
		// Parts are numbered from 300, above every id listed in this class, so part 4 gives id
		// 304. IsNormalAttackMotion never counts these as normal attacks.
		return GetActionNameByCommon(300 + (int)part, motionType, weaponType, scene);
	}

	/// <summary>The motions of an adventure skill for the weapon.</summary>
	public static List<string> GetAdventureSkillAnimationNames(Refer.AdventureSkill skill, Refer.WeaponType weaponType)
	{
		List<string> names = new List<string>();
		// None gives an empty list, never null.
		if (skill != Refer.AdventureSkill.None)
		{
			// Weapon 2, skill 7 give "adventure_2_007".
			names.Add(string.Format("adventure_{0}_{1:D3}", (int)weaponType, (int)skill));
		}
		return names;
	}

	/// <summary>A normal attack's motion is an action numbered below 100.</summary>
	public static bool IsNormalAttackMotion(string name)
	{
		// "act_" plus eight digits makes 12 characters, so a shorter name such as "act_0100003" is
		// refused.
		if (string.IsNullOrEmpty(name) || !name.StartsWith("act_") || name.Length < 12)
		{
			return false;
		}
		int id;
		// The last four characters are the id: "act_01000032" gives 32, a normal attack, while
		// "act_01000304" gives 304, not one. A tail that is not a number returns false.
		return int.TryParse(name.Substring(name.Length - 4), out id) && id < NormalAttackIdMax;
	}

	public static void CrossFade(Animation animation, string name, float fadeLength)
	{
		// A null animation or empty name does nothing rather than throwing.
		if (animation == null || string.IsNullOrEmpty(name))
		{
			return;
		}
		// A negative length means Unity's own default fade length is used.
		if (fadeLength < 0.0f)
		{
			animation.CrossFade(name);
		}
		else
		{
			animation.CrossFade(name, fadeLength);
		}
	}

	public static bool IsPlaying(Animation animation, string name)
	{
		// Returns false for a null animation or empty name instead of throwing.
		return animation != null && !string.IsNullOrEmpty(name) && animation.IsPlaying(name);
	}

	public static void ResetAnimation(Animation animation)
	{
		if (animation != null)
		{
			animation.Stop();
		}
	}

	/// <summary>Starts the named animation over (the inn's characters once the enhance tree has moved them).</summary>
	public static void ResetAnimation(Animation animation, string name)
	{
		// Stop comes first, so Play restarts the clip from its beginning even if it was already
		// playing.
		ResetAnimation(animation);
		if (animation != null && !string.IsNullOrEmpty(name))
		{
			animation.Play(name);
		}
	}

	static void PlayCommon(int id, Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		// The name is stored even when the animation is null, so the caller's current name changes
		// either way.
		currentAnimationName = GetAnimationNameByCommon(id, motionType, (int)weaponType, scene);
		CrossFade(animation, currentAnimationName, -1.0f);
	}

	/// <summary>
	/// Idle, walk, run and carry pass the caller's motion type on to the name.
	/// </summary>
	public static void CrossFadeIdle(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Stand, animation, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeWalk(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Walk, animation, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeRun(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Run, animation, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCarryIdle(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.CarryIdle, animation, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCarryWalk(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.CarryWalk, animation, motionType, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCarryRun(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.CarryRun, animation, motionType, weaponType, scene, ref currentAnimationName);
	}

	/// <summary>
	/// Damage, die and the motions after them pass 0 as the motion type.
	/// </summary>
	public static void CrossFadeDamage(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Damage, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeDie(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Die, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeStandUp(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.StandUp, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeFaint(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Faint, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeStepIn(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.StepIn, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeSkillWaiting(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.SkillWaiting, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeEmergencyDetour(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.EmergencyDetour, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeCharge(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.Charge, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeChargeWalk(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.ChargeWalk, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeSpecialCharge(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.SpecialCharge, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	public static void CrossFadeSpecialChargeWalk(Animation animation, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		PlayCommon(Common.SpecialChargeWalk, animation, 0, weaponType, scene, ref currentAnimationName);
	}

	/// <summary>The stand of a place in the inn: each place has its own stand motion.</summary>
	public static void CrossFadeIdleForInn(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByType(HeroAction.Stand, motionType, (int)weaponType, scene);
		CrossFade(animation, currentAnimationName, -1.0f);
	}

	/// <summary>
	/// Play switches at once with no fade, unlike CrossFadeIdleForInn.
	/// </summary>
	public static void PlayIdleForInn(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene, ref string currentAnimationName)
	{
		currentAnimationName = GetAnimationNameByType(HeroAction.Stand, motionType, (int)weaponType, scene);
		if (animation != null)
		{
			animation.Play(currentAnimationName);
		}
	}

	/// <summary>The stand of a place in the coffee bar.</summary>
	public static void CrossFadeIdleForCoffeeBar(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		// Places repeat every 12, so index 13 takes Stand2 (202), and Stand20 and Stand21 are
		// never picked here. A negative index gives a lower id: -1 yields 200.
		currentAnimationName = GetAnimationNameByCommon(CoffeeBarScene.Stand1 + placementIndex % 12, motionType, (int)weaponType, CardModel.Param.JobStyleScene.None);
		CrossFade(animation, currentAnimationName, -1.0f);
	}

	public static void PlayIdleForCoffeeBar(int placementIndex, Animation animation, int motionType, Refer.WeaponType weaponType, ref string currentAnimationName)
	{
		// Builds the same name as CrossFadeIdleForCoffeeBar, but plays it at once without a fade.
		currentAnimationName = GetAnimationNameByCommon(CoffeeBarScene.Stand1 + placementIndex % 12, motionType, (int)weaponType, CardModel.Param.JobStyleScene.None);
		if (animation != null)
		{
			animation.Play(currentAnimationName);
		}
	}

	public static bool IsWalkPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		// Compares with the common walk name only, so a walk started under another name reads as
		// not playing.
		return IsPlaying(animation, GetAnimationNameByCommon(Common.Walk, motionType, (int)weaponType, scene));
	}

	public static bool IsRunPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return IsPlaying(animation, GetAnimationNameByCommon(Common.Run, motionType, (int)weaponType, scene));
	}

	public static bool IsCarryWalkPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return IsPlaying(animation, GetAnimationNameByCommon(Common.CarryWalk, motionType, (int)weaponType, scene));
	}

	public static bool IsCarryRunPlaying(Animation animation, int motionType, Refer.WeaponType weaponType, CardModel.Param.JobStyleScene scene)
	{
		return IsPlaying(animation, GetAnimationNameByCommon(Common.CarryRun, motionType, (int)weaponType, scene));
	}
}
