/*
 * Drives a character's actions: firing cannon shells, moving each frame through its
 * CharacterController, and switching between move, idle and skill states through
 * StateContext.SetState. It also draws angle-area indicators that double as attack zones.
 * CreateAngleArea(object[]) stores the indicator in effectArea, and AttackInsideArea_Impl later
 * reads it to find the characters and placement objects inside, hurts them and fades the area out.
 * Attack values start from AttackValue plus an AtkUpTimes status bonus, and each bonus that is
 * applied is reported back to its status. SetTargetObject changes TargetObject locally and, in
 * coop, broadcasts the new target; the look, move and rotation helpers then read TargetObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElementListInspector;
using Refer;
using UnityEngine;

public partial class Character : StageObject
{
	/// <summary>
	/// Unpacks nine positional arguments whose order and types are fixed; unboxing a value of the
	/// wrong type throws InvalidCastException.
	/// </summary>
	protected BulletController ShootCannonShellBulletTidemarkLimitYAngle(object[] args)
	{
		int actorId = (int)args[0];
		int no = (int)args[1];
		string nodeName = (string)args[2];
		Vector3 shootOffset = (Vector3)args[3];
		bool initialTarget = (bool)args[4];
		Vector3 startPos = (Vector3)args[5];
		float tidemarkSpeed = (float)args[6];
		float tidemarkHeight = (float)args[7];
		float yangleLimit = (float)args[8];
		// The shot is fired with zero angles; only a BulletCannonShellController gets a tidemark,
		// and any other bullet is returned unchanged.
		BulletController bullet = Shoot(actorId, no, 0f, 0f, nodeName, shootOffset, false);
		BulletCannonShellController bc = bullet as BulletCannonShellController;
		if (bc == null)
		{
			return bullet;
		}
		// With initialTarget and a live target, startPos is replaced by the target's position.
		// Otherwise it is an offset from the shell, so startPos (0,0,5) with the shell at (10,1,0)
		// gives (10,1,5).
		if (initialTarget && TargetObject != null)
		{
			startPos = TargetObject.myTransform.position;
		}
		else
		{
			startPos += bc.transform.position;
		}
		// The end point is adjusted by the height and Y-angle limit before the tidemark uses it.
		startPos = bc.SetEndPositionYAngleLimit(tidemarkHeight, yangleLimit, startPos);
		bc.SetupTidemark(tidemarkSpeed, startPos);
		return bullet;
	}

	public void CallAttackData(int hit_id)
	{
	}

	/// <summary>
	/// Ignores the attacker and always aims at rootTransform; every call in this file passes null.
	/// </summary>
	public override Transform GetWeakPointTransform(StageObject attacker = null)
	{
		return rootTransform;
	}

	/// <summary>
	/// Null means no extra weak points, and AttackInsideArea_Impl then skips its extra-hit loop.
	/// </summary>
	public virtual List<ExtWeakPointInfo> GetExtWeakPointsTransform(StageObject attacker)
	{
		return null;
	}

	/// <summary>
	/// Gives a yaw-only rotation toward the target's weak point, or the current facing when there
	/// is no target; zeroing y removes any pitch.
	/// </summary>
	public Quaternion GetTargetObjectLookQuaternion()
	{
		Vector3 targetObjectLookVector = myTransform.forward;
		if (TargetObject != null)
		{
			targetObjectLookVector = TargetObject.GetWeakPointTransform(null).position - myTransform.position;
		}
		targetObjectLookVector.y = 0f;
		return Util.LookRotation(targetObjectLookVector);
	}

	public virtual float GetMoveToActionRotationSpeed()
	{
		return 30f;
	}

	/// <summary>
	/// The order of steps matters here. Rotation is updated before the enabled and active checks,
	/// so a character that cannot move can still turn. PushVelocity is cleared only once those
	/// checks pass, so pushes build up while movement is blocked.
	/// </summary>
	public virtual void UpdatePosition()
	{
		if (null == characterController)
		{
			return;
		}
		Vector3 velocity = MoveDirection * MoveSpeed;
		if (IsGravity)
		{
			// Gravity is added as a velocity and is not integrated over time, so falling speed
			// stays at the gravity magnitude, 9.81 per second with Unity's default setting.
			velocity += Physics.gravity;
		}
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		if (IsEnableRotate())
		{
			UpdateRotation();
		}
		if (!characterController.enabled)
		{
			return;
		}
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		Vector3 newVelocity = velocity;
		newVelocity += PushVelocity;
		PushVelocity = Vector3.zero;
		if (statusAilments != null && statusAilments.IsDuringKnockBackPushed)
		{
			newVelocity += statusAilments.KnockBackPushedVelocity;
		}
		if (isSlipping)
		{
			// While slipping, velocity moves toward the new value by deltaTime each frame; at
			// deltaTime 0.02 it covers 2% of the gap, which gives sliding inertia.
			newVelocity = Vector3.Lerp(prevVelocity, newVelocity, deltaTime);
		}
		if (IsInvalidDirection)
		{
			newVelocity = Vector3.zero;
		}
		// Move is skipped for zero velocity. prevVelocity is still stored below so the next
		// slipping lerp starts from the true last value.
		if (Vector3.zero != newVelocity)
		{
			characterController.Move(newVelocity * deltaTime);
		}
		prevVelocity = newVelocity;
	}

	protected virtual void UpdateRotation()
	{
		float deltaTime = Singleton<TimeManager>.I.DeltaTime3D;
		// Quaternion.Lerp clamps t to [0,1], so RotateSpeed 10 at a 0.016s frame turns 16% of the
		// remaining angle. The approach eases out and never overshoots.
		myTransform.rotation = Quaternion.Lerp(myTransform.rotation, TargetRotate, RotateSpeed * deltaTime);
	}

	/// <summary>
	/// args are degree, radius, time, and an RGB colour packed in a Vector3; the three-component
	/// Color constructor sets alpha to 1. Any earlier effectArea is destroyed first, so a character
	/// keeps at most one.
	/// </summary>
	public AngleArea CreateAngleArea(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 color = (Vector3)args[3];
		if (null != effectArea)
		{
			UnityEngine.Object.Destroy(effectArea.gameObject);
		}
		effectArea = CreateAngleArea(degree, radius, time, new Color(color.x, color.y, color.z));
		// In-game or PvP, the area is made invisible but stays in effectArea, so
		// AttackInsideArea_Impl can still use it to test for hits.
		if (Singleton<InGameManager>.IsValid() || Singleton<PvpManager>.IsValid())
		{
			effectArea.renderer.enabled = false;
		}
		return effectArea;
	}

	/// <summary>
	/// Same as CreateAngleArea(object[]) but takes a fifth offset argument, and hides the renderer
	/// only when InGameManager is valid, not under PvpManager alone.
	/// </summary>
	public AngleArea CreateAngleAreaWithOffset(object[] args)
	{
		float degree = (float)args[0];
		float radius = (float)args[1];
		float time = (float)args[2];
		Vector3 color = (Vector3)args[3];
		Vector3 offset = (Vector3)args[4];
		if (null != effectArea)
		{
			UnityEngine.Object.Destroy(effectArea.gameObject);
		}
		effectArea = CreateAngleAreaWithOffset(degree, radius, time, new Color(color.x, color.y, color.z), offset);
		if (Singleton<InGameManager>.IsValid())
		{
			effectArea.renderer.enabled = false;
		}
		return effectArea;
	}

	public AngleArea CreateAngleArea(float degree, float radius, float time, Color color)
	{
		return CreateAngleAreaWithOffset(degree, radius, time, color, Vector3.zero);
	}

	/// <summary>
	/// Instantiates the AngleArea prefab as a child of this character, facing the same way.
	/// </summary>
	public AngleArea CreateAngleAreaWithOffset(float degree, float radius, float time, Color color, Vector3 offset)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/AngleArea"));
		AngleArea aa = go.GetComponent<AngleArea>();
		aa.owner = this;
		aa.color = color;
		aa.renderer.enabled = true;
		aa.transform.parent = myTransform;
		// The caller's y is overwritten, so only the x and z of offset take effect.
		offset.y = 0.05f;
		aa.transform.localPosition = offset;
		aa.transform.localRotation = Quaternion.identity;
		// With time <= 0 the area is static. A partial arc is also static but records its degree
		// in endValue. A full circle with a time grows its radius from 0 to endValue through an
		// iTween 0 to 1 that calls OnUpdateCreateRadius on the area's GameObject.
		if (time <= 0f)
		{
			aa.radius = radius;
			aa.degree = degree;
		}
		else if (degree < 360f)
		{
			aa.radius = radius;
			aa.degree = degree;
			aa.endValue = degree;
		}
		else
		{
			aa.radius = 0f;
			aa.degree = 360f;
			aa.endValue = radius;
			iTween.ValueTo(aa.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", time, "easetype", iTween.EaseType.easeOutQuad, "onupdate", "OnUpdateCreateRadius"));
		}
		// The scale is set uniformly to the radius, so a growing circle starts at scale zero.
		aa.transform.localScale = Vector3.one * aa.radius;
		aa.renderer.material.color = color;
		aa.renderer.material.SetFloat("_Angle", aa.degree);
		return aa;
	}

	/// <summary>
	/// A null target is ignored. A time &lt;= 0 destroys it at once; otherwise iTween drives
	/// OnUpdateErase and then OnCompleteErase on the area's own object over that time.
	/// </summary>
	protected void EraseAngleArea(AngleArea target, float time)
	{
		if (null == target)
		{
			return;
		}
		if (time <= 0f)
		{
			UnityEngine.Object.Destroy(target.gameObject);
		}
		else
		{
			iTween.ValueTo(target.gameObject, iTween.Hash("from", 0f, "to", 1f, "time", time, "onupdate", "OnUpdateErase", "oncomplete", "OnCompleteErase"));
		}
	}

	public virtual void SetupSensorArea()
	{
	}

	/// <summary>
	/// Reuses an existing SensorArea and creates one only on first use. Each call reactivates it,
	/// hides its renderer, re-parents and re-centres it, and sets its alpha to 0.25.
	/// </summary>
	protected void SetupSensorArea(Color color, float degree, float radius)
	{
		if (SensorArea == null)
		{
			SensorArea = CreateAngleArea(degree, radius, 0f, color);
		}
		if (SensorArea != null)
		{
			SensorArea.gameObject.SetActive(true);
			SensorArea.renderer.enabled = false;
			SensorArea.degree = degree;
			SensorArea.radius = radius;
			SensorArea.transform.parent = myTransform;
			SensorArea.transform.localPosition = Vector3.zero;
			SensorArea.renderer.material.color = new Color(color.r, color.g, color.b, 0.25f);
		}
	}

	/// <summary>
	/// Only deactivates the area, so SetupSensorArea can reuse the same object later.
	/// </summary>
	public void CleanupSensorArea()
	{
		if (SensorArea != null)
		{
			SensorArea.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// ShadowRoot is created once and matches this object's layer. Each call then instantiates one
	/// more Shadow prefab per entry in shadows, scaled to the diameter, so radius 0.5 gives scale
	/// 1.
	/// </summary>
	public override GameObject SetupShadow(float radius)
	{
		if (ShadowRoot == null)
		{
			ShadowRoot = new GameObject("ShadowRoot");
			ShadowRoot.transform.parent = myTransform;
			ShadowRoot.transform.localScale = Vector3.one;
			ShadowRoot.transform.localRotation = Quaternion.identity;
			ShadowRoot.transform.localPosition = Vector3.zero;
			ShadowRoot.layer = base.gameObject.layer;
		}
		using (List<GameObject>.Enumerator enumerator = shadows.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameObject shadow = enumerator.Current;
				GameObject circle_shadow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Common/Prefabs/Shadow"));
				circle_shadow.transform.parent = ShadowRoot.transform;
				circle_shadow.GetComponent<CircleShadow>().Parent = shadow.transform;
				circle_shadow.transform.localScale = Vector3.one * radius * 2f;
				circle_shadow.layer = base.gameObject.layer;
			}
		}
		return ShadowRoot;
	}

	/// <summary>
	/// GetComponentsInChildren returns the parent and all active descendants. The recursion below
	/// visits deeper nodes again, and the Contains check keeps the list free of duplicates.
	/// </summary>
	protected void SearchShadows(string[] targets, Transform parent, ref List<GameObject> list)
	{
		Transform[] componentsInChildren = parent.GetComponentsInChildren<Transform>();
		foreach (Transform t in componentsInChildren)
		{
			if (t == parent)
			{
				continue;
			}
			if (Array.IndexOf(targets, t.name) != -1)
			{
				if (list.Contains(t.gameObject))
				{
					continue;
				}
				list.Add(t.gameObject);
			}
			SearchShadows(targets, t, ref list);
		}
	}

	public virtual void SetupWeapon(int id)
	{
	}

	/// <summary>
	/// Passes the warp notification to every status through ForEachStatus; the three methods below
	/// do the same for their events.
	/// </summary>
	public virtual void OnStartWarpEffect()
	{
		ForEachStatus(delegate(CharacterStatus s)
		{
			s.OnStartWarpEffect();
		});
	}

	public virtual void OnCompleteWarpEffect()
	{
		ForEachStatus(delegate(CharacterStatus s)
		{
			s.OnCompleteWarpEffect();
		});
	}

	public void OnStartCannonWarp()
	{
		ForEachStatus(delegate(CharacterStatus s)
		{
			s.OnStartCannonWarp();
		});
	}

	public void OnCompleteCannonWarp()
	{
		ForEachStatus(delegate(CharacterStatus s)
		{
			s.OnCompleteCannonWarp();
		});
	}

	/// <summary>
	/// May call OnAttack on the AtkUpTimes status, so each call counts as an attack for that
	/// status; the total is also cached in currentAtkVal.
	/// </summary>
	public virtual int GetAttackValue(AttackTable.HitData hit)
	{
		int value = AttackValue;
		value += GetAttackValueAtkUpTimes(hit);
		currentAtkVal = value;
		return value;
	}

	/// <summary>
	/// A hit counts as support when its effect heals, reinforces, recovers status or heals SP;
	/// support hits get no attack-up bonus.
	/// </summary>
	private bool IsSupportAttackCollision(AttackTable.HitData hit)
	{
		if (IsHealAttackCollision(hit.effect) || IsReinforcementAttackCollision(hit.effect, hit.value) || IsStatusRecoveryAttackCollision(hit.effect) || IsSpHealAttackCollision(hit.effect))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns 0 for support hits and for effect 33 aimed at oneself. Otherwise the bonus is
	/// computed from the truncated baseAttackValue.
	/// </summary>
	private int GetAttackValueAtkUpTimes(AttackTable.HitData hit)
	{
		if (IsSupportAttackCollision(hit))
		{
			return 0;
		}
		if (hit.target == (int)Refer.AttackTarget.Myself && hit.effect == 33)
		{
			return 0;
		}
		int value = 0;
		CharacterStatusAtkUpTimes characterStatusAtkUpTimes = GetStatus(Refer.Status.AtkUpTimes) as CharacterStatusAtkUpTimes;
		if (characterStatusAtkUpTimes != null)
		{
			int category = characterStatusAtkUpTimes.GetCategoty();
			bool isActionSkill = IsDuringActionSkill();
			bool isDuringActionSkillCategory = IsDuringActionSkillCategory(category);
			// A negative category means no restriction. Otherwise the bonus applies outside action
			// skills, or during an action skill of the same category. For example, category 2
			// during a category-1 skill gives 0.
			if (category < 0 || !isActionSkill || isDuringActionSkillCategory)
			{
				value = GetStatusUpValue((int)baseAttackValue, Refer.Status.AtkUpTimes);
				characterStatusAtkUpTimes.OnAttack();
			}
		}
		return value;
	}

	/// <summary>
	/// Like GetAttackValueAtkUpTimes, but the bonus applies only during an action skill, and it
	/// marks the status active instead of calling OnAttack.
	/// </summary>
	private int GetAttackValueSkillAtkUpTimes(AttackTable.HitData hit)
	{
		if (IsSupportAttackCollision(hit))
		{
			return 0;
		}
		if (hit.target == (int)Refer.AttackTarget.Myself && hit.effect == 33)
		{
			return 0;
		}
		int value = 0;
		CharacterStatusSkillAtkUpTimes characterStatusSkillAtkUpTimes = GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
		if (characterStatusSkillAtkUpTimes != null && IsDuringActionSkill())
		{
			value = GetStatusUpValue((int)baseAttackValue, Refer.Status.SkillAtkUpTimes);
			characterStatusSkillAtkUpTimes.isActivate = true;
		}
		return value;
	}

	/// <summary>
	/// Unlike the value methods, this rejects effect 33 whatever the target. The rate is the status
	/// rate plus BuffBoostRate and is 0 outside action skills.
	/// </summary>
	public float GetSkillAtkUpTimesRate(AttackTable.HitData hit)
	{
		if (hit == null)
		{
			return 0f;
		}
		if (IsSupportAttackCollision(hit))
		{
			return 0f;
		}
		if (hit.effect == 33)
		{
			return 0f;
		}
		float value = 0f;
		CharacterStatusSkillAtkUpTimes characterStatusSkillAtkUpTimes = GetStatus(Refer.Status.SkillAtkUpTimes) as CharacterStatusSkillAtkUpTimes;
		if (characterStatusSkillAtkUpTimes != null && IsDuringActionSkill())
		{
			value = characterStatusSkillAtkUpTimes.GetRate() + BuffBoostRate;
			characterStatusSkillAtkUpTimes.isActivate = true;
		}
		return value;
	}

	protected virtual int GetGuardValue(Refer.WeaponAttribute weaponAttribute)
	{
		return 0;
	}

	/// <summary>
	/// Chooses one comma-separated attack id at random; the int overload of Random.Range excludes
	/// its maximum, so "3,5,7" yields index 0 to 2. An entry that does not parse becomes 0.
	/// </summary>
	private void AttackInsideArea(string orderNos)
	{
		string[] numbers = orderNos.Split(',');
		int attackCount = UnityEngine.Random.Range(0, numbers.Length);
		int no = 0;
		int.TryParse(numbers[attackCount], out no);
		AttackInsideArea(no);
	}

	public void AttackInsideArea(int attackId)
	{
		AttackInsideArea_Impl(attackId, false);
	}

	public void AttackInsideAreaWithPlacement(int attackId)
	{
		AttackInsideArea_Impl(attackId, true);
	}

	/// <summary>
	/// Does nothing without effectArea. Without currentAttack, the area is still faded out below.
	/// </summary>
	public void AttackInsideArea_Impl(int attackId, bool hasIncludePlacementObject)
	{
		bool checkPlacementObject = hasIncludePlacementObject;
		if (effectArea == null)
		{
			return;
		}
		if (currentAttack != null)
		{
			AttackCollision ac = effectArea.gameObject.AddComponent<AttackCollision>();
			ac.SetupAttacker(this);
			// An index beyond hitDatas, or a null entry there, ends the call at once.
			if (currentAttack.hitDatas.Count > attackId && currentAttack.hitDatas[attackId] != null)
			{
				ac.hit = currentAttack.hitDatas[attackId];
			}
			else
			{
				return;
			}
			int value = GetAttackValue(ac.hit);
			ac.SetCollisionData(1f, value, Hit);
			if (this.StateContext.CurrentState != null)
			{
				CharacterStateAction characterStateAction = this.StateContext.CurrentState as CharacterStateAction;
				if (characterStateAction != null)
				{
					ac.skillId = characterStateAction.SkillId;
				}
			}
			// Hits aimed at allies filter the candidates with effectArea.FilterOwner; all other
			// hits take everything inside the area.
			bool includeAlly = ac.hit.target == (int)Refer.AttackTarget.FriendAndReservesWithoutMyself || ac.hit.target == (int)Refer.AttackTarget.FriendWithoutMyself;
			cacheCharaList.Clear();
			if (!includeAlly)
			{
				effectArea.GetCharactersInside(ref cacheCharaList, null);
			}
			else
			{
				effectArea.GetCharactersInside(ref cacheCharaList, effectArea.FilterOwner);
			}
			cachePlacementObjectList.Clear();
			// Effects 63 and 90 always gather placement objects, even when the call came through
			// AttackInsideArea.
			checkPlacementObject |= ac.hit.effect == 63 || ac.hit.effect == 90;
			if (checkPlacementObject)
			{
				effectArea.GetPlacementObjectsInside(ref cachePlacementObjectList, null);
			}
			ac.SetDivergenceNumber(1);
			// For effect 63, the divergence is the number of valid targets. For example, three
			// characters inside with one dead gives 2.
			if (ac.hit.effect == 63 && (cacheCharaList.Count > 0 || cachePlacementObjectList.Count > 0))
			{
				int divergence = CountTargetInAngleArea(cacheCharaList, cachePlacementObjectList, ac);
				ac.SetDivergenceNumber(divergence);
			}
			ac.SetSimultaneousAtkNumber(1);
			// Effect 90 counts only when a character is inside, but its count also includes any
			// gathered placement objects.
			if (ac.hit.effect == 90 && cacheCharaList.Count > 0)
			{
				int simultaneousNum = CountTargetInAngleArea(cacheCharaList, cachePlacementObjectList, ac);
				ac.SetSimultaneousAtkNumber(simultaneousNum);
			}
			// Each character is hurt once at its main weak point, and once more for every extra
			// weak point that lies inside the area.
			for (int i = 0; i < cacheCharaList.Count; i++)
			{
				cacheCharaList[i].BeHurt(cacheCharaList[i].GetWeakPointTransform(null).gameObject, ac);
				List<ExtWeakPointInfo> ext_list = cacheCharaList[i].GetExtWeakPointsTransform(null);
				if (ext_list == null)
				{
					continue;
				}
				foreach (ExtWeakPointInfo ext in ext_list)
				{
					if (effectArea.IsInside(ext))
					{
						cacheCharaList[i].BeHurt(ext.transform.gameObject, ac);
					}
				}
			}
			if (checkPlacementObject)
			{
				foreach (PlacementObject po in cachePlacementObjectList)
				{
					if (po != null)
					{
						po.BeHurt(ac);
					}
				}
			}
		}
		// Clearing the reference means a later CreateAngleArea will not destroy this area during
		// its 0.5s fade.
		EraseAngleArea(effectArea, 0.5f);
		effectArea = null;
	}

	/// <summary>
	/// A character counts only if it is non-null, alive, a valid attack target, not on the
	/// CharacterIgnore layer, has Hp above 0 and is not marked non-target. A placement object
	/// counts only if it is alive, breakable, a valid target and has MaxHp above 1.
	/// </summary>
	protected int CountTargetInAngleArea(List<Character> charaList, List<PlacementObject> poList, AttackCollision ac)
	{
		int count = 0;
		foreach (Character chara in charaList)
		{
			if (!(chara == null) && !chara.IsDead() && chara.IsValidAttackRelationship(ac) && chara.gameObject.layer != LayerMask.NameToLayer("CharacterIgnore") && chara.Hp > 0 && !chara.IsNonTarget)
			{
				count++;
			}
		}
		foreach (PlacementObject po in poList)
		{
			if (!(po == null) && !po.IsDead() && po.MaxHp > 1 && po is BreakableObjectBase && po.IsValidAttackRelationship(ac))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// With no target this returns the stored TargetPosition. Otherwise the target's weak point is
	/// lowered or raised to this character's height, so direction vectors stay horizontal.
	/// </summary>
	public virtual Vector3 GetTargetPosition()
	{
		if (TargetObject == null)
		{
			return TargetPosition;
		}
		Vector3 pos = TargetObject.GetWeakPointTransform(null).position;
		pos.y = myTransform.position.y;
		return pos;
	}

	public virtual StageObject GetHandlingTargetObject()
	{
		return OwnerHandlingTargetObject;
	}

	/// <summary>
	/// Only the original or a standalone character applies the target locally. In coop, the
	/// original broadcasts only non-null, non-standalone targets, so clearing the target is never
	/// sent.
	/// </summary>
	public void SetTargetObject(StageObject target)
	{
		if (IsOriginal || IsStandalone)
		{
			SetTargetObjectImpl(target);
		}
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		bool isSharedTarget = target != null && !target.IsStandalone;
		if (isCoop && IsOriginal && isSharedTarget)
		{
			Coop_Model_Target param = new Coop_Model_Target();
			param.TargetObjectId = Singleton<StageManager>.I.GetStageObjectId(target);
			param.dest_object_id = Singleton<StageManager>.I.GetStageObjectId(this);
			Singleton<CoopManager>.I.SendInGameEventPacketBroadcast(param);
		}
	}

	/// <summary>
	/// The sensor area is hidden only when the target changes to a non-null object.
	/// </summary>
	private void SetTargetObjectImpl(StageObject target)
	{
		StageObject last_target = TargetObject;
		TargetObject = target;
		if (TargetObject == last_target)
		{
			return;
		}
		if (TargetObject == null)
		{
			return;
		}
		CleanupSensorArea();
	}

	/// <summary>
	/// Returns null and leaves the state unchanged when the character is dead.
	/// </summary>
	public virtual CharacterStateMoveToPos MovePos(Vector3 targetPosition, bool use_path_find, bool forcedRun)
	{
		if (IsDead())
		{
			return null;
		}
		CharacterStateMoveToPos move = new CharacterStateMoveToPos(this);
		move.goalPosition = targetPosition;
		move.IsUsePathFinding = use_path_find;
		move.IsForcedRun = forcedRun;
		this.StateContext.SetState(move);
		return move;
	}

	public virtual void Idle(bool isSkillWaitingMode = false)
	{
		CharacterStateIdle idle = new CharacterStateIdle(this);
		idle.Setup(isSkillWaitingMode);
		this.StateContext.SetState(idle);
	}

	/// <summary>
	/// Stores the finished skill id and action time on the new idle state.
	/// </summary>
	public virtual void IdleFromAction(int skillId, float actionTimer)
	{
		CharacterStateIdle idle = new CharacterStateIdle(this);
		idle.Setup(false);
		idle.PrevSkillId = skillId;
		idle.PrevActionTime = actionTimer;
		this.StateContext.SetState(idle);
	}

	public virtual void Move()
	{
	}

	public virtual void MoveToLeader()
	{
		if (controller.GetLeaderCharacter() != null)
		{
			MovePos(controller.GetLeaderCharacter().myTransform.position, true, false);
		}
	}

	/// <summary>
	/// Sets only TargetRotate, which UpdateRotation then approaches gradually; FoceLookupTarget
	/// below also snaps the transform at once.
	/// </summary>
	public void LookupTarget()
	{
		if (null == TargetObject)
		{
			return;
		}
		Vector3 vectorToTarget = GetTargetPosition() - myTransform.position;
		vectorToTarget.y = 0f;
		TargetRotate = Util.LookRotation(vectorToTarget);
	}

	public void FoceLookupTarget()
	{
		if (null == TargetObject)
		{
			return;
		}
		Vector3 vectorToTarget = GetTargetPosition() - myTransform.position;
		vectorToTarget.y = 0f;
		Quaternion rotation = Util.LookRotation(vectorToTarget);
		TargetRotate = rotation;
		myTransform.rotation = rotation;
	}

	/// <summary>
	/// In coop, a puppet recomputes FookTarget itself. With no hook target, it falls back to
	/// snapping toward TargetObject.
	/// </summary>
	public void LookUpFookShotTarget()
	{
		bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;
		if (isCoop && IsPuppet)
		{
			FookTarget = GetNearestFookShotTarget(6f, 120f);
		}
		if (FookTarget == null)
		{
			FoceLookupTarget();
			return;
		}
		Vector3 vectorToTarget = FookTarget.GetWeakPointTransform(null).position;
		vectorToTarget.y = myTransform.position.y;
		Vector3 vec = vectorToTarget - myTransform.position;
		Quaternion rotation = Util.LookRotation(vec);
		TargetRotate = rotation;
		myTransform.rotation = rotation;
	}

	public virtual CharacterStateMoveToTarget MoveToTarget()
	{
		return MoveToTarget(true, false);
	}

	public CharacterStateMoveToTarget RunToTarget()
	{
		return MoveToTarget(true, true);
	}

	/// <summary>
	/// Expects StateContext to have a current state. If already moving to the target with path
	/// finding, that state is reused and keeps its old forcedRun; without path finding the move
	/// always restarts.
	/// </summary>
	public virtual CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun)
	{
		if (IsDead())
		{
			return null;
		}
		if (this.StateContext.CurrentState.GetID() == (int)Character.StateID.MoveToTarget)
		{
			if (use_path_find)
			{
				return (CharacterStateMoveToTarget)this.StateContext.CurrentState;
			}
		}
		CharacterStateMoveToTarget move = new CharacterStateMoveToTarget(this);
		move.IsUsePathFinding = use_path_find;
		move.IsForcedRun = forcedRun;
		this.StateContext.SetState(move);
		return move;
	}

	/// <summary>
	/// A reused state also keeps its earlier StopDistance; the new stopDistance only applies when a
	/// new state is made.
	/// </summary>
	public virtual CharacterStateMoveToTarget MoveToTarget(bool use_path_find, bool forcedRun, float stopDistance)
	{
		if (IsDead())
		{
			return null;
		}
		if (this.StateContext.CurrentState.GetID() == (int)Character.StateID.MoveToTarget)
		{
			if (use_path_find)
			{
				return (CharacterStateMoveToTarget)this.StateContext.CurrentState;
			}
		}
		CharacterStateMoveToTarget move = new CharacterStateMoveToTarget(this);
		move.IsUsePathFinding = use_path_find;
		move.IsForcedRun = forcedRun;
		move.StopDistance = stopDistance;
		this.StateContext.SetState(move);
		return move;
	}

	/// <summary>
	/// Always starts a fresh state that copies the previous one's settings, even when the current
	/// state is already of this type.
	/// </summary>
	public CharacterStateMoveToTarget MoveToTargetForced(CharacterStateMoveToTarget prevState)
	{
		CharacterStateMoveToTarget move = new CharacterStateMoveToTarget(this);
		move.IsUsePathFinding = prevState.IsUsePathFinding;
		move.IsForcedRun = prevState.IsForcedRun;
		move.StopDistance = prevState.StopDistance;
		this.StateContext.SetState(move);
		return move;
	}

	/// <summary>
	/// If paths are already being followed, the new list is ignored. Otherwise the points are
	/// copied, so the caller may change its list afterwards.
	/// </summary>
	public virtual CharacterStateMoveToTargetPaths MoveToTargetPaths(List<Vector3> paths)
	{
		if (this.StateContext.CurrentState is CharacterStateMoveToTargetPaths)
		{
			return this.StateContext.CurrentState as CharacterStateMoveToTargetPaths;
		}
		CharacterStateMoveToTargetPaths move = new CharacterStateMoveToTargetPaths(this);
		foreach (Vector3 val in paths)
		{
			move.paths.Add(val);
		}
		this.StateContext.SetState(move);
		return move;
	}

	public virtual CharacterStateMoveTurning MoveTurning()
	{
		CharacterStateMoveTurning state = new CharacterStateMoveTurning(this);
		this.StateContext.SetState(state);
		return state;
	}

	public virtual CharacterStateMoveBack MoveBack()
	{
		CharacterStateMoveBack state = new CharacterStateMoveBack(this);
		this.StateContext.SetState(state);
		return state;
	}

	public virtual void StepIn(Vector3 dir)
	{
	}

	public virtual CharacterStateAction Skill(int skillId)
	{
		return Skill(skillId, -1);
	}

	/// <summary>
	/// An invalid skill returns null and leaves the state unchanged; the one-argument overload
	/// passes -1 as attackId.
	/// </summary>
	public virtual CharacterStateAction Skill(int skillId, int attackId)
	{
		if (!IsValidSkill(skillId))
		{
			return null;
		}
		CharacterStateAction action = new CharacterStateAction(this);
		action.Setup(skillId, attackId);
		this.StateContext.SetState(action);
		return action;
	}

	/// <summary>
	/// NonAlert skills neither flash nor advance the counter. Any earlier flash, warning effect and
	/// colour coroutine are stopped first, so their effects never overlap.
	/// </summary>
	public void SetupAttackFlash(Refer.ActionSkillCategory skillCategory)
	{
		if (skillCategory == Refer.ActionSkillCategory.NonAlert)
		{
			return;
		}
		iTween.StopByName(base.gameObject, "HitFlash");
		StopEffect(EffectManager.Effect.AlwaysHitAttackWarning);
		StopCoroutine("UpdateAlwaysHitAttackColor");
		if (skillCategory == Refer.ActionSkillCategory.ThrowAttack || skillCategory == Refer.ActionSkillCategory.AlwaysHitAttack)
		{
			// The warning effect is four times the radius on x and z with zero height, and it
			// ignores the parent's scale and rotation.
			EffectController efc = PlayEffect(EffectManager.Effect.AlwaysHitAttackWarning, base.name, Vector3.zero);
			if (null != efc && null != characterController)
			{
				float scale = GetRadius() * 4f;
				efc.LocalScale = new Vector3(scale, 0f, scale);
				efc.isDependScale = false;
				efc.isDependRotation = false;
			}
			// Started by name so that StopCoroutine with the same string can stop it; Unity stops
			// only string-started coroutines that way.
			StartCoroutine("UpdateAlwaysHitAttackColor");
		}
		else
		{
			SetAddColor(attackFlashColor);
			// The counter gives each flash tween a unique id. The add colour fades from
			// attackFlashColor to black over 0.5s.
			iTween.ValueTo(base.gameObject, iTween.Hash("id", "attack" + totalAttackCount, "name", "AttackFlash", "from", 1f, "to", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad, "onupdate", "OnUpdateAttackColor"));
		}
		totalAttackCount++;
		// Resets on reaching int.MaxValue, so the next increment never overflows.
		if (totalAttackCount >= int.MaxValue)
		{
			totalAttackCount = 0;
		}
	}

	/// <summary>
	/// Holds a red add colour while pulsing the multiply colour toward alwaysHitAttackFlashMulColor
	/// and back four times. Each pass lasts about 0.1s counted in fixedDeltaTime steps, and both
	/// colours are reset at the end.
	/// </summary>
	private IEnumerator UpdateAlwaysHitAttackColor()
	{
		SetAddColor(Color.red);
		for (int cnt = 0; cnt < 4; cnt++)
		{
			float time = 0f;
			while (0.1f > time)
			{
				time += Time.fixedDeltaTime;
				SetMulColor(Color.Lerp(Color.white, alwaysHitAttackFlashMulColor, 0.1f / time));
				yield return new WaitForSeconds(1f / 50f);
			}
			time = 0f;
			while (0.1f > time)
			{
				time += Time.fixedDeltaTime;
				SetMulColor(Color.Lerp(alwaysHitAttackFlashMulColor, Color.white, 0.1f / time));
				yield return new WaitForSeconds(1f / 50f);
			}
		}
		SetMulColor(Color.white);
		SetAddColor(Color.black);
	}

	/// <summary>
	/// Called by the AttackFlash tween as value runs from 1 to 0, fading the flash to black.
	/// </summary>
	private void OnUpdateAttackColor(float value)
	{
		SetAddColor(Color.Lerp(Color.black, attackFlashColor, value));
	}

	/// <summary>
	/// The table is attached before Setup so that Setup can use it.
	/// </summary>
	public CharacterStateAction PlayActionObjectTable(ActionObjectTable aot, int skillId)
	{
		CharacterStateAction action = new CharacterStateAction(this);
		action.SetupActionObjectTable(aot);
		action.Setup(skillId);
		this.StateContext.SetState(action);
		return action;
	}

	public CharacterStateAction PlayActionPath(string skillPath, ActingActionMode actingActiong, bool isNoDamage = false)
	{
		CharacterStateAction state = new CharacterStateAction(this);
		state.SetupSkillPath(skillPath, actingActiong);
		state.IsNoDamage = isNoDamage;
		this.StateContext.SetState(state);
		return state;
	}

	/// <summary>
	/// Action-skill statuses are told the skill ended before the flags are cleared. Any remaining
	/// effectArea is destroyed at once rather than faded.
	/// </summary>
	public virtual void OnActionEnd(ActionSkillTable.Data skill)
	{
		if (skill != null && skill.IsActionSkill())
		{
			ActionSkillFinish();
		}
		IsShoot = false;
		IsSkillPlaying = false;
		m_IsInOrderMove = false;
		m_IsManualDirection = false;
		IsCanTouchAndLookTarget = false;
		IsBlockOverrideSpeed = false;
		BeforeSetSpeed = 0f;
		if (EquipWeapon != null)
		{
			EquipWeapon.SetTrailActive(false);
		}
		if (controller != null)
		{
			controller.OnActionEnd(skill);
		}
		if (effectArea != null)
		{
			EraseAngleArea(effectArea, 0f);
			effectArea = null;
		}
		InitThinkDelayCounter();
		ResetSensorUp();
	}

	/// <summary>
	/// Statuses listed in callbackStatus but not present on this character are skipped;
	/// ActionSkillFinish below follows the same rule.
	/// </summary>
	protected void ActionSkillReStart()
	{
		foreach (Refer.Status specition_id in callbackStatus)
		{
			CharacterStatus status = GetStatus(specition_id);
			if (status != null)
			{
				status.OnActionSkillRestart();
			}
		}
	}

	private void ActionSkillFinish()
	{
		foreach (Refer.Status specition_id in callbackStatus)
		{
			CharacterStatus status = GetStatus(specition_id);
			if (status != null)
			{
				status.OnActionSkillFinish();
			}
		}
	}

	/// <summary>
	/// True only while some think-delay time remains above zero.
	/// </summary>
	public virtual bool IsThinkDelayActive()
	{
		return 0f < m_ThinkDelayTimeRemain;
	}
}
