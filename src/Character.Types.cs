/*
 * Gathers the nested types Character uses for hate tracking, action modes, weak points,
 * attenuation, movement and state ids, plus two status checks. IsSpreadableStatus maps a
 * hit-effect id to Refer.Status and answers true only for a fixed set of buff and debuff states.
 * IsConfusion reports whether GetStatus returns a confusion status object.
 */
using UnityEngine;

using System;

/// <summary>
/// 全身の生物の基本クラス
/// </summary>
public partial class Character : StageObject
{
	#region Member Class

	/// <summary>
	/// ヘイトクラス
	/// </summary>
	public class HateWrapper : IEquatable<HateWrapper>
	{
		public StageObject Key;
		public Hate Value;

		public HateWrapper(StageObject key, Hate value)
		{
			Key = key;
			Value = value;
		}

		/// <summary>
		/// Equality looks only at Key, so two wrappers for the same object with different Hate
		/// values count as equal; a null other gives false.
		/// </summary>
		public bool Equals(HateWrapper other)
		{
			if (null != other)
			{
				return Key == other.Key;
			}
			return false;
		}
	};

	/// <summary>
	/// 行動可能箇所
	/// </summary>
	public enum ActingActionMode
	{
		None,			//!< 無効
		Normal,			//!< 通常通り
		IsCancelable,	//!< キャンセル可能か否か(攻撃中かつキャンセル不可の場合はSkillの判定周りの処理までを無効とする)
	}

	/// <summary>
	/// weakpoint（補正込み）
	/// </summary>
	public struct ExtWeakPointInfo
	{
		public Transform transform;
		public float radius;
	}

	/// <summary>
	/// attenuation
	/// </summary>
	private class AttenuatorData
	{
		public float range = 0.0f;
		public float val = 0.0f;
	}

	/// <summary>
	/// 移動状態の種類
	/// </summary>
	public enum MoveStateType
	{
		Stop = 0,
		Walk,
		Run,
		/// <summary>
		/// Max equals 3, the count of the movement states before it.
		/// </summary>
		Max
	};

	/// <summary>
	/// StateId
	/// </summary>
	public enum StateID
	{
		Idle = 0,
		Action,
		Move,
		MoveToTarget,
		MoveToPos,
		MoveToPaths,
		MoveTurning,
		MoveBackward,
		Damage,
		DamageBlast,
		DamageUpper,
		Down,
		Stun,
		Dead,
		Rolling,
		Rotate,
		SkillWaiting,
		StepIn,
		Guard,
		Predation,
		Warp,
		AngryExpression,
		ModeChange,
		MoveBack,
		StandbyCannonWarp,
		CannonWarp,
		Immobile,
		InCapsule,
		Resurrection,
		FookShootMove,
		InHotSprings,
		Max,

		// No state of this game reports these; they lie past the ids Player.StateID continues with.
		Battle = 0x40,
		/// <summary>
		/// Isaribi takes 0x41 by implicit increment; both values lie above Max, so a range of 0 to
		/// Max excludes them.
		/// </summary>
		Isaribi,
	}

	/// <summary>
	/// StatusRecoveryType
	/// </summary>
	public enum StatusRecoveryType
	{
		// 全てのステータス異常回復
		RECOVERY_ALL                  = -2,

		// 全ての状態異常回復
		RECOVERY_BAD_ALL              = -3,

		// 全ての状態異常を除いた全回復
		RECOVERY_NOT_BAD_ALL          = -4,

		// 全てのバトルステータス異常回復
		RECOVERY_AILMENTS_STATUS_ALL  = -5,
	}

	#endregion

	/// <summary>
	/// 拡散可能なステータスかどうか
	/// </summary>
	protected bool IsSpreadableStatus( int acHitEffectId )
	{
		// The id is cast without checking; any value not among the listed cases, named or not,
		// falls to default and yields false.
		Refer.Status Status = (Refer.Status)acHitEffectId;
		switch ( Status )
		{
		case Refer.Status.ElementUp:
		case Refer.Status.AttackSpeedUp:
		case Refer.Status.AtkDown:
		case Refer.Status.DefDown:
		case Refer.Status.DebuffSpeedDown:
		case Refer.Status.DamageBarrier:
		case Refer.Status.ForceTarget:
		case Refer.Status.HealUp:
		case Refer.Status.RaceKillerAdd:
		case Refer.Status.OrchestraBuff:
		case Refer.Status.OrchestraAtkBuff:
		case Refer.Status.OrchestraDefBuff:
		case Refer.Status.OrchestraSpeedBuff:
		case Refer.Status.OrchestraAtkSpeedBuff:
		case Refer.Status.OrchestraDamageCutBuff:	
		case Refer.Status.StatusBarrier:
		case Refer.Status.Smart:
		case Refer.Status.AtkUp:
		case Refer.Status.DefUp:
		case Refer.Status.HitUp:
		case Refer.Status.ElementDamageUp:
		case Refer.Status.DamageCut:
		case Refer.Status.DamageDown:
		case Refer.Status.DamageReflection:
		case Refer.Status.Stealth:
		case Refer.Status.NogateAttackBarrier:
		case Refer.Status.DamageBarrierOfDefence:
		case Refer.Status.SpeedUp:
		case Refer.Status.RevengeBarrier:

		//EX
		case Refer.Status.GenericAbsorption:
			// All case labels above fall through to this single return.
			return true;
		default:
			return false;
		}
	}

	/// <summary>
	/// 混乱判定
	/// </summary>
	public bool IsConfusion()
	{
		// The as-cast gives null when the stored entry is not a CharacterStatusConfusion, so such
		// an entry also counts as not confused.
		CharacterStatusConfusion ConfusionStatus = GetStatus(Refer.Status.Confusion) as CharacterStatusConfusion;
		return ConfusionStatus != null;
	}
};
