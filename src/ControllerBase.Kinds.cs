using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The user's touches drive the user's character: the stick moves it, a short tap attacks (the
/// next of its normal attacks), a quick flick rolls it, and the skill icons invoke its skills.
/// </summary>
public class UserController : ControllerBase
{
	[System.NonSerialized]
	public VirtualStick virtualStick;
	public bool CanControll = true;
	public bool FixedPosition;
	public int NormalAttackIndex;
	public System.Action<Vector2> OnShortTapDelegate;
	public System.Action<Vector2> OnDFShortTapDelegate;

	const float ShortTapTime = 0.25f;
	const float FlickDistance = 80.0f;
	const int NormalAttackNum = 3;

	bool isPressing;
	float pressTime;
	Vector3 pressPosition;
	bool isMoving;

	public override bool IsUser()
	{
		return true;
	}

	/// <summary>Touches do nothing while the character cannot be steered.</summary>
	public bool IsInvalidOnTouch()
	{
		return !CanControll || owner == null || owner.IsDead();
	}

	public void InvokeSkill(int skillId, CharacterStateAction.SKILL_TYPE skillType)
	{
		Player player = owner as Player;
		if (player != null && !IsInvalidOnTouch())
		{
			player.PlaySkill(skillId, skillType);
		}
	}

	/// <summary>The charge of the touch held so far is let go.</summary>
	public void ResetCharge()
	{
		isPressing = false;
		pressTime = 0.0f;
	}

	/// <summary>The stick's circle follows the touch.</summary>
	public void UpdatePunicon()
	{
		if (virtualStick != null && !isPressing)
		{
			virtualStick.HideMoveCircleForced();
		}
	}

	public override void Thinking()
	{
		if (owner == null || IsInvalidOnTouch() || !Singleton<StageManager>.IsValid() || !Singleton<StageManager>.I.IsUserControlable())
		{
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			isPressing = true;
			pressTime = 0.0f;
			pressPosition = Input.mousePosition;
		}
		if (isPressing)
		{
			pressTime += Time.deltaTime;
		}
		if (isPressing && Input.GetMouseButtonUp(0))
		{
			isPressing = false;
			Vector3 drag = Input.mousePosition - pressPosition;
			if (pressTime <= ShortTapTime)
			{
				if (drag.magnitude >= FlickDistance)
				{
					Roll(new Vector3(drag.x, 0.0f, drag.y));
				}
				else
				{
					Tap(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
				}
			}
		}
		Move();
	}

	void Move()
	{
		Vector2 stick = virtualStick != null ? virtualStick.StickDirection : Vector2.zero;
		if (FixedPosition || owner.IsSkillPlaying || stick == Vector2.zero)
		{
			if (isMoving)
			{
				isMoving = false;
				owner.MoveSpeed = 0.0f;
			}
			return;
		}
		owner.MoveDirection = CameraRelative(new Vector3(stick.x, 0.0f, stick.y));
		owner.MoveSpeed = owner.GetRunSpeed();
		if (!isMoving || !(owner.StateContext.CurrentState is PlayerStateMove))
		{
			owner.Move();
		}
		isMoving = true;
	}

	void Tap(Vector2 position)
	{
		if (OnDFShortTapDelegate != null)
		{
			OnDFShortTapDelegate(position);
			return;
		}
		if (OnShortTapDelegate != null)
		{
			OnShortTapDelegate(position);
			return;
		}
		Player player = owner as Player;
		if (player == null || owner.IsSkillPlaying)
		{
			return;
		}
		if (owner.StateContext.CurrentState is CharacterStateAction)
		{
			NormalAttackIndex = (NormalAttackIndex + 1) % NormalAttackNum;
		}
		else
		{
			NormalAttackIndex = 0;
		}
		owner.Skill(owner.GetNormalAttackSkillId(NormalAttackIndex));
	}

	void Roll(Vector3 direction)
	{
		if (owner.GetStatus(Refer.Status.RuleNoRolling) != null)
		{
			return;
		}
		Vector3 dir = CameraRelative(direction.normalized);
		owner.TargetRotate = Quaternion.LookRotation(dir);
		owner.myTransform.rotation = owner.TargetRotate;
		CharacterStateAction roll = owner.PlayActionPath(Motion.GetActionNameByType(Motion.RollingActionId, 0, (int)(owner.EquipWeapon != null ? owner.EquipWeapon.type : Refer.WeaponType.None), CardModel.Param.JobStyleScene.InGame), Character.ActingActionMode.Normal, true);
		if (roll != null)
		{
			roll.StartMoveToRollTime(0.4f);
		}
	}

	/// <summary>A direction on the screen turned into one on the field, as the camera looks.</summary>
	Vector3 CameraRelative(Vector3 direction)
	{
		FieldCamera camera = Singleton<StageManager>.I.mainCamera;
		if (camera == null)
		{
			return direction;
		}
		Vector3 forward = camera.transform.forward;
		forward.y = 0.0f;
		if (forward.sqrMagnitude < 0.0001f)
		{
			return direction;
		}
		return Quaternion.LookRotation(forward) * direction;
	}
}

/// <summary>
/// The AI of a character: its AI asset (run by an AIRuntimeController) chooses whom it goes for (its
/// TargetObject, as the asset's actions set it); with no asset it goes for the nearest enemy. Standing
/// idle while the stage plays, it attacks the target when near, else runs to it.
/// </summary>
public class AIControllerBase : ControllerBase
{
	protected AISystem.AIRuntimeController runtime;
	const float AttackRange = 2.0f;

	public void SetupAIController(string aiPath)
	{
		if (runtime == null)
		{
			runtime = gameObject.AddComponent<AISystem.AIRuntimeController>();
		}
		runtime.originalController = Resources.Load(aiPath) as AISystem.AIController;
		runtime.SetAIController();
	}

	bool HasAsset
	{
		get { return runtime != null && runtime.originalController != null; }
	}

	public override void Thinking()
	{
		if (runtime != null)
		{
			runtime.enabled = IsPlaying();
		}
		if (owner == null || owner.IsDead() || !IsPlaying())
		{
			return;
		}
		if (!(owner.StateContext.CurrentState is CharacterStateIdle))
		{
			return;
		}
		Character target = HasAsset ? owner.TargetObject as Character : FindNearestEnemy();
		if (target == null || target.IsDead() || !target.gameObject.activeInHierarchy)
		{
			return;
		}
		owner.TargetObject = target;
		float distance = Vector3.Distance(owner.myTransform.position, target.myTransform.position) - owner.GetRadius() - target.GetRadius();
		if (distance <= AttackRange)
		{
			owner.LookupTarget();
			owner.Skill(owner.GetNormalAttackSkillId(0));
		}
		else
		{
			owner.MoveToTarget(false, true, AttackRange * 0.5f);
		}
	}

	/// <summary>The AI thinks while the stage plays and the stage lets it (not while it waits for characters).</summary>
	static bool IsPlaying()
	{
		if (!Singleton<StageManager>.IsValid())
		{
			return false;
		}
		StageManagerStatePlaying playing = Singleton<StageManager>.I.StateContext.CurrentState as StageManagerStatePlaying;
		return playing != null && playing.IsThinkingValid();
	}

	protected Character FindNearestEnemy()
	{
		Character nearest = null;
		float min = float.MaxValue;
		foreach (Character chara in Singleton<CharacterManager>.I.characters)
		{
			if (chara == null || chara == owner || chara.IsDead() || chara.TeamID == owner.TeamID || !chara.gameObject.activeInHierarchy)
			{
				continue;
			}
			float d = (chara.myTransform.position - owner.myTransform.position).sqrMagnitude;
			if (d < min)
			{
				min = d;
				nearest = chara;
			}
		}
		return nearest;
	}
}

/// <summary>A party member's AI: it follows its leader and fights the enemies near it.</summary>
public class FriendAIController : AIControllerBase
{
	public void AttachOwner()
	{
		owner = GetComponent<Character>();
	}

	public void SetLeaderCharacter(Character newLeader)
	{
		leader = newLeader as Player;
	}

	public void SetupAIController(Refer.WeaponType type, int level)
	{
		SetupAIController("AISystem/Friend/" + (int)type);
	}
}

/// <summary>A monster's (or a monster-like player's) AI.</summary>
public class EnemyAIController : AIControllerBase
{
}

/// <summary>The AI of a player in PvP: it also answers the timing of the hits it takes.</summary>
public class PvpAIController : AIControllerBase
{
	public DamageData lastTimingDamage;

	/// <summary>A hit about to land: the AI may guard against it when it stands idle.</summary>
	public void OnTiming(DamageData damage)
	{
		lastTimingDamage = damage;
		if (owner != null && owner.StateContext.CurrentState is CharacterStateIdle)
		{
			owner.Guard();
		}
	}

	public void SetupAIController(Refer.WeaponType type)
	{
		SetupAIController("AISystem/Pvp/" + (int)type);
	}
}

/// <summary>A character another player drives over the network; it does nothing by itself.</summary>
public class NetworkController : ControllerBase
{
}
