using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("SelectTarget")]
	public class SelNearest : BaseAction
	{
		public override void OnEnter()
		{
			Character player = null;
			player = owner.GetComponent<Character>();
			if(player == null)
			{
				Finish ();
				return;
			}

			// Distances of 16777215 or more never beat the start value, so such characters are
			// never picked.
			float min = 16777215f;
			Character nearestChara = null;

			foreach(Character chara in CharacterManager.I.characters)
			{
				// Only living characters on other teams count; with none, the current target is
				// left unchanged.
				if(chara == null || chara.TeamID == player.TeamID || chara.IsDead())
					continue;
				
				// プレイヤーから見てみたらダメだった
				float distance = (chara.transform.localPosition - player.transform.localPosition).magnitude;
				if(distance < min)
				{
					min = distance;
					nearestChara = chara;
				}
			}

			if(nearestChara != null)
			{
				player.TargetObject = nearestChara;
			}

			Finish();
		}
	}
}
