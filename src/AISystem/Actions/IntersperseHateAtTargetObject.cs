using UnityEngine;
using Spine;
using System;
using System.Collections.Generic;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>
	/// Enemy全体のHelpHateを更新する
	/// </summary>
	[System.Serializable]
	[Category("Stage")]
	public class IntersperseHateAtTargetObject : BaseAction
	{
		public IntersperseHateAtTargetObject()
		{
		}
		
		public override void OnEnter()
		{

			// Every wave-2-or-later enemy with a controller gains hate 10 toward each living
			// defence target.
			List<Character> enemys = CharacterManager.I.GetEnemies();
			List<StageObject> defenceTarget = StageManager.I.GetAliveDefenceTargetObject();
			
			foreach(Character chara in enemys)
			{
				// ウェーブ１のEnemyの場合は何もしない
				if(chara.stageEnemyData.data.stageParam == 1)
				{
					continue;
				}

				foreach(StageObject s in defenceTarget)
				{
					if(chara.controller != null)
					{
						chara.AddHate(s,10f,10f);
					}
				}
			}

			Finish();
		}
	}
}
