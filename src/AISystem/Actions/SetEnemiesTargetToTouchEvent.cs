using UnityEngine;
using Spine;
using System;
using System.Collections.Generic;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class SetEnemiesTargetToTouchEvent : BaseAction
	{
		public bool IsBoss;
		public bool IsTarget;

		private List<StageEvent> touchEventObject;

		public SetEnemiesTargetToTouchEvent()
		{
		}

		public override void OnEnter()
		{
			if (!StageManager.IsValid())
			{
				Finish();
				return;
			}

			// ターゲットするステージオブジェクトの検索
			SearchTargetStageObjects();

			if (touchEventObject.Count <= 0)
			{
				Finish();
				return;
			}

			// 女神像をターゲットする敵キャラがいるか
			TouchedCharacter();
			Finish();
		}

		void SearchTargetStageObjects()
		{
			touchEventObject = new List<StageEvent>();
		
			List<StageObject> lst = StageManager.I.stageObjects;
			foreach (StageObject s in lst)
			{
				StageEvent e = s as StageEvent;
				if (e == null)
				{
					continue;
				}

				// Only stage events with IDs 9996, 9997 or 9998 can become targets.
				if (e.EventID != 9996 && e.EventID != 9998 && e.EventID != 9997)
				{
					continue;
				}

				touchEventObject.Add(e);
			}
		}

		// 女神像をターゲットする敵キャラがいるか
		void TouchedCharacter()
		{
			List<Character> characters = CharacterManager.I.characters;
			foreach (Character chara in characters)
			{
				Character c = chara;

				if (c == null)
				{
					continue;
				}

				// With both flags set, a boss that also has a positive TargetId goes through both
				// setups; the second one returns early because the first has already set
				// OwnerHandling.
				if (IsBoss)
				{
					if (c.stageEnemyData == null || !c.stageEnemyData.data.IsBoss())
					{
						continue;
					}
					SetupEnemyTargetToTouchEvent(c);
				}

				if (IsTarget)
				{
					if (c.stageEnemyData == null || c.TargetId <= 0)
					{
						continue;
					}
					SetupTargetToTouchEvent(c);
				}

			}
		}

		void SetupTargetToTouchEvent(Character chara)
		{
			if (chara.controller == null)
			{
				return;
			}

			// OwnerHandlingがすでに設定されているのなら何もしない
			if (chara.controller.targetMode == ControllerBase.TargetMode.OwnerHandling)
			{
				return;
			}

			StageEvent touchEv = null;
			foreach (StageEvent ev in touchEventObject)
			{
				// Only events whose attack table has a hit entry whose num0 equals the character's
				// TargetId are taken as candidates.
				AttackTable.Data attackData = ev.getAttackTableData(); 
				if(attackData == null)
				{
					continue;
				}

				bool isFind = false;
				foreach (AttackTable.HitData hData in attackData.hitDatas)
				{
					if (chara.TargetId == hData.num0)
					{
						isFind = true;
						break;
					}
				}

				if (!isFind)
				{
					continue;
				}

				if (touchEv != null)
				{
					// いちばん近いオブジェクトを検索する
					Vector3 dist = ev.myTransform.position - chara.myTransform.position;
					// Keeps the closest candidate; on equal distance the first one found wins.
					if (dist.magnitude >= (touchEv.myTransform.position - chara.myTransform.position).magnitude )
					{
						continue;
					}
				}

				touchEv = ev;
			}

			if (touchEv != null)
			{
				// ターゲット情報の設定
				chara.controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
				chara.OwnerHandlingTargetObject = touchEv;
			}
		}

		void SetupEnemyTargetToTouchEvent(Character chara)
		{
			if (chara.controller == null)
			{
				return;
			}

			// OwnerHandlingがすでに設定されているのなら何もしない
			if (chara.controller.targetMode == ControllerBase.TargetMode.OwnerHandling)
			{
				return;
			}

			StageEvent touchEv = null;
			// Bosses take the nearest touch event regardless of any TargetId match.
			foreach (StageEvent ev in touchEventObject)
			{

				if (touchEv != null)
				{
					// いちばん近いオブジェクトを検索する
					Vector3 dist = ev.myTransform.position - chara.myTransform.position;
					if (dist.magnitude >= (touchEv.myTransform.position - chara.myTransform.position).magnitude )
					{
						continue;
					}
				}

				touchEv = ev;
			}

			if (touchEv != null)
			{
				// ターゲット情報の設定
				chara.controller.targetMode = ControllerBase.TargetMode.OwnerHandling;
				chara.OwnerHandlingTargetObject = touchEv;
			}
		}
	}
}
