using System.Collections.Generic;
using UnityEngine;

/// <summary>A state of a character's state machine: its id is the character's StateID.</summary>
public class CharacterState : StateBase<Character>
{
	protected float elapsedTime;

	public CharacterState(Character owner) : base(owner)
	{
	}

	protected float DeltaTime
	{
		get { return Singleton<TimeManager>.IsValid() ? Singleton<TimeManager>.I.DeltaTime3D : Time.deltaTime; }
	}

	/// <summary>The time in the state advances; the character keeps its place.</summary>
	protected void Stay()
	{
		elapsedTime += DeltaTime;
		owner.MoveSpeed = 0.0f;
		owner.UpdatePosition();
	}

	/// <summary>Walks or runs the character toward a point; true once it is within stopDistance.</summary>
	protected bool MoveTowards(Vector3 goal, float stopDistance, bool forcedRun)
	{
		Vector3 diff = goal - owner.myTransform.position;
		diff.y = 0.0f;
		if (diff.magnitude <= stopDistance)
		{
			owner.MoveSpeed = 0.0f;
			return true;
		}
		owner.MoveDirection = diff.normalized;
		owner.TargetRotate = Quaternion.LookRotation(diff);
		owner.MoveSpeed = forcedRun || diff.magnitude > 3.0f ? owner.GetRunSpeed() : owner.GetWalkSpeed();
		owner.UpdatePosition();
		return false;
	}
}

/// <summary>
/// The character plays an action: the attacks of a skill (or a given action), each its action's
/// steps in turn. A step's calls run on the character at their times (they open attack areas, shoot,
/// move); while a step moves the character it goes at moveSpeed along moveRotation. When the last
/// step ends the character idles.
/// </summary>
public class CharacterStateAction : CharacterState
{
	public enum SKILL_TYPE
	{
		NONE,
		CHARA_ACTION_SKIL,
		WEAPON_ACTION_SKILL,
	}

	public enum SKIP_ACTION_OBJECT_CONDITION
	{
		NONE,
		TARGET_DISTANCE,
	}

	/// <summary>One attack of the action and the steps it plays.</summary>
	public class Action
	{
		public int attackId = -1;
		public ActionObjectTable aot;
	}

	public List<Action> actions = new List<Action>();
	public int nowPlayingActionId;
	public int SkillId = -1;
	public SKILL_TYPE SkillType = SKILL_TYPE.NONE;
	public bool IsNoDamage;
	public bool isLookTarget = true;
	public bool IsRolling;
	public float moveSpeed;
	public Quaternion moveRotation = Quaternion.identity;
	public System.Action onCompleteAction;

	protected Character.ActingActionMode actingMode = Character.ActingActionMode.Normal;
	protected int objectIndex;
	protected float objectTime;
	protected int eventIndex;
	protected bool isFinished;

	List<ActionObject> playingObjects;
	ActionObject cachedActionObject;
	bool isPlayingTap;

	float speedFrom;
	float speedTo;
	float speedTime;
	float speedElapsed = -1.0f;
	iTween.EaseType speedEase = iTween.EaseType.linear;
	float rotateAngle;
	float rotateTime;
	float rotateElapsed = -1.0f;
	bool rotateMove;
	float moveToTargetTime = -1.0f;

	public CharacterStateAction(Character owner) : base(owner)
	{
	}

	public override int GetID()
	{
		return (int)Character.StateID.Action;
	}

	public void Setup(int skillId)
	{
		Setup(skillId, -1);
	}

	/// <summary>The attacks of the skill, or the one attack given.</summary>
	public void Setup(int skillId, int attackId)
	{
		SkillId = skillId;
		if (owner.IsActionSkill(skillId))
		{
			SkillType = SKILL_TYPE.CHARA_ACTION_SKIL;
		}
		if (actions.Count > 0)
		{
			return;
		}
		List<int> attackIds = new List<int>();
		ActionSkillTable.Data skill;
		if (attackId >= 0)
		{
			attackIds.Add(attackId);
		}
		else if (ActionSkillTable.Datas.TryGetValue(skillId, out skill))
		{
			attackIds.AddRange(skill.attackIds);
		}
		foreach (int id in attackIds)
		{
			AttackTable.Data attack;
			if (!AttackTable.Datas.TryGetValue(id, out attack))
			{
				continue;
			}
			ActionObjectTable aot = Singleton<CharacterManager>.I.LoadAction(attack.actionId) as ActionObjectTable;
			if (aot != null)
			{
				Action action = new Action();
				action.attackId = id;
				action.aot = aot;
				actions.Add(action);
			}
		}
	}

	public void SetupActionObjectTable(ActionObjectTable aot)
	{
		Action action = new Action();
		action.aot = aot;
		actions.Add(action);
	}

	public void SetupSkillPath(string skillPath, Character.ActingActionMode actingAction)
	{
		actingMode = actingAction;
		ActionObjectTable aot = Singleton<CharacterManager>.I.LoadAction(skillPath) as ActionObjectTable;
		if (aot != null)
		{
			SetupActionObjectTable(aot);
		}
	}

	public override void Start()
	{
		owner.IsSkillPlaying = SkillType != SKILL_TYPE.NONE;
		StartAction(0);
	}

	void StartAction(int index)
	{
		nowPlayingActionId = index;
		if (index >= actions.Count)
		{
			isFinished = true;
			return;
		}
		Action action = actions[index];
		AttackTable.Data attack;
		owner.currentAttack = AttackTable.Datas.TryGetValue(action.attackId, out attack) ? attack : null;
		playingObjects = action.aot.actionObjects;
		isPlayingTap = false;
		StartObject(0);
	}

	void StartObject(int index)
	{
		objectIndex = index;
		objectTime = 0.0f;
		eventIndex = 0;
		Action action = actions[nowPlayingActionId];
		if (index >= playingObjects.Count)
		{
			action.aot.currentActionObj = null;
			StartAction(nowPlayingActionId + 1);
			return;
		}
		ActionObject obj = playingObjects[index];
		action.aot.currentActionObj = obj;
		if (isLookTarget)
		{
			owner.LookupTarget();
		}
		if (!string.IsNullOrEmpty(obj.animeName))
		{
			owner.PlayAnime(obj.animeName);
		}
	}

	public override IState Update()
	{
		float delta = DeltaTime;
		elapsedTime += delta;
		if (isFinished)
		{
			return Finish();
		}
		ActionObject obj = playingObjects[objectIndex];
		objectTime += delta;
		while (eventIndex < obj.events.Count && obj.events[eventIndex].time <= objectTime)
		{
			ActionObject.Event ev = obj.events[eventIndex++];
			owner.SendMessage(ev.function, ev.GetArgument(), SendMessageOptions.DontRequireReceiver);
		}
		UpdateMove(delta);
		if (!obj.isLoop && objectTime >= obj.length)
		{
			StartObject(objectIndex + 1);
		}
		return isFinished ? Finish() : this;
	}

	/// <summary>The first step's motion shows at once, before the state's first update.</summary>
	public void ApplyFirstMotion()
	{
		if (actions.Count > 0 && actions[0].aot.actionObjects.Count > 0)
		{
			owner.PlayAnime(actions[0].aot.actionObjects[0].animeName);
		}
	}

	IState Finish()
	{
		if (onCompleteAction != null)
		{
			onCompleteAction();
		}
		ActionSkillTable.Data skill;
		ActionSkillTable.Datas.TryGetValue(SkillId, out skill);
		owner.OnActionEnd(skill);
		CharacterStateIdle idle = new CharacterStateIdle(owner);
		idle.Setup(false);
		idle.PrevSkillId = SkillId;
		idle.PrevActionTime = elapsedTime;
		return idle;
	}

	void UpdateMove(float delta)
	{
		if (speedElapsed >= 0.0f)
		{
			speedElapsed += delta;
			float t = speedTime > 0.0f ? Mathf.Clamp01(speedElapsed / speedTime) : 1.0f;
			switch (speedEase)
			{
			case iTween.EaseType.easeInQuad: t = t * t; break;
			case iTween.EaseType.easeOutQuad: t = t * (2.0f - t); break;
			case iTween.EaseType.easeInOutQuad: t = t < 0.5f ? 2.0f * t * t : -1.0f + (4.0f - 2.0f * t) * t; break;
			}
			moveSpeed = Mathf.Lerp(speedFrom, speedTo, t);
			if (speedElapsed >= speedTime)
			{
				speedElapsed = -1.0f;
			}
		}
		if (rotateElapsed >= 0.0f)
		{
			float step = rotateTime > 0.0f ? rotateAngle * Mathf.Min(delta, rotateTime - rotateElapsed) / rotateTime : rotateAngle;
			rotateElapsed += delta;
			Quaternion turn = Quaternion.Euler(0.0f, step, 0.0f);
			if (rotateMove)
			{
				moveRotation = turn * moveRotation;
			}
			else
			{
				owner.TargetRotate = turn * owner.TargetRotate;
			}
			if (rotateElapsed >= rotateTime)
			{
				rotateElapsed = -1.0f;
			}
		}
		if (moveToTargetTime > 0.0f && owner.TargetObject != null)
		{
			Vector3 diff = owner.GetTargetPosition() - owner.myTransform.position;
			diff.y = 0.0f;
			moveSpeed = diff.magnitude / moveToTargetTime;
			moveRotation = Quaternion.LookRotation(diff) * Quaternion.Inverse(owner.myTransform.rotation);
			moveToTargetTime -= delta;
		}
		owner.MoveDirection = moveSpeed != 0.0f ? (owner.myTransform.rotation * moveRotation) * Vector3.forward : Vector3.zero;
		owner.MoveSpeed = Mathf.Abs(moveSpeed);
		if (moveSpeed < 0.0f)
		{
			owner.MoveDirection = -owner.MoveDirection;
		}
		owner.UpdatePosition();
	}

	/// <summary>Moves at speed, slowing to a stop over time.</summary>
	public void StartMoveDecelerate(float speed, float time)
	{
		StartMoveEase(speed, 0.0f, time, iTween.EaseType.linear);
	}

	public void StartMoveEase(float from, float to, float time, iTween.EaseType ease)
	{
		speedFrom = from;
		speedTo = to;
		speedTime = time;
		speedEase = ease;
		speedElapsed = 0.0f;
		moveSpeed = from;
	}

	/// <summary>Turns the character by angle over time.</summary>
	public void StartDirectionRotate(float angle, float time)
	{
		rotateAngle = angle;
		rotateTime = time;
		rotateElapsed = 0.0f;
		rotateMove = false;
	}

	public void StartDirectionRotateEasing(float angle, float time)
	{
		StartDirectionRotate(angle, time);
	}

	/// <summary>Turns the direction of the move by angle over time.</summary>
	public void StartMoveRotateEasing(float angle, float time)
	{
		rotateAngle = angle;
		rotateTime = time;
		rotateElapsed = 0.0f;
		rotateMove = true;
	}

	/// <summary>Moves so as to reach the target in time.</summary>
	public void StartMoveToTargetTime(float time)
	{
		moveToTargetTime = time;
	}

	/// <summary>A roll: the character moves away along its facing for the time, untouchable.</summary>
	public void StartMoveToRollTime(float time)
	{
		IsRolling = true;
		StartMoveDecelerate(owner.GetRunSpeed() * 2.0f, time);
	}

	/// <summary>Remembers the step playing now, to come back to after the taps.</summary>
	public void CacheCurrentActionObject()
	{
		if (nowPlayingActionId < actions.Count)
		{
			cachedActionObject = actions[nowPlayingActionId].aot.currentActionObj;
		}
	}

	/// <summary>A tap plays the tap step of its index in place of the current one.</summary>
	public void PlayTapActionObject(int index)
	{
		if (nowPlayingActionId >= actions.Count)
		{
			return;
		}
		ActionObjectTable aot = actions[nowPlayingActionId].aot;
		if (index < 0 || index >= aot.tapActionObjects.Count)
		{
			return;
		}
		playingObjects = new List<ActionObject>();
		playingObjects.Add(aot.tapActionObjects[index]);
		isPlayingTap = true;
		StartObject(0);
	}

	public bool IsPlayingTapActionObject()
	{
		return isPlayingTap;
	}

	/// <summary>The taps end: the action goes on from the step remembered before them.</summary>
	public void EndTapActionObject()
	{
		if (!isPlayingTap || nowPlayingActionId >= actions.Count)
		{
			return;
		}
		isPlayingTap = false;
		playingObjects = actions[nowPlayingActionId].aot.actionObjects;
		int index = cachedActionObject != null ? playingObjects.IndexOf(cachedActionObject) : -1;
		StartObject(index >= 0 ? index + 1 : playingObjects.Count);
	}

	/// <summary>Ends a looping step and goes on to the next.</summary>
	public void ForcePlayNextAction()
	{
		StartObject(objectIndex + 1);
	}

	/// <summary>Skips the rest of the action of that id.</summary>
	protected void SkipAction(int actionId)
	{
		if (actionId == nowPlayingActionId)
		{
			StartAction(nowPlayingActionId + 1);
		}
	}

	public override void OnExit(IState nextState)
	{
		owner.MoveSpeed = 0.0f;
		owner.IsSkillPlaying = false;
	}
}
