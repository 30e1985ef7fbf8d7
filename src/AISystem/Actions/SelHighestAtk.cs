using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("SelectTarget")]
	public class SelHighestAtk : BaseAction
	{
		public override void OnEnter()
		{
			Player player = null;
			player = owner.GetComponent<Player>();
			
			int highest = 0;
			Character nearestChara = null;

			foreach(Character chara in CharacterManager.I.characters)
			{
				// プレイヤーから見てみたらダメだった
				if(chara == null) continue;
				int currentAtkVal = (chara.currentAtkVal != 0) ? chara.currentAtkVal : chara.AttackValue;
				// highest starts at 0, so characters with attack 0 or below are never chosen, and
				// with no candidate the current target is left unchanged.
				if(chara != null && !chara.IsDead() && player.TeamID != chara.TeamID && highest < currentAtkVal)
				{
					highest = currentAtkVal;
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
