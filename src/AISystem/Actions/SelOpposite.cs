using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("SelectTarget")]
	public class SelOpposite : BaseAction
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
			
			Character targetChar = null;

			// Scans every character, allies and dead ones included; the last match in the list
			// wins.
			foreach(Character chara in CharacterManager.I.characters)
			{
				if(chara == null) continue;
				switch (player.EquipWeapon.type)
				{
					case Refer.WeaponType.Sword:
					{
						if(chara.EquipWeapon.type == Refer.WeaponType.Bow ||
						   chara.EquipWeapon.type == Refer.WeaponType.Glove)
						{
							targetChar = chara;
						}
						break;
					}
					case Refer.WeaponType.Glove:
					{
						if(chara.EquipWeapon.type == Refer.WeaponType.Bow ||
						   chara.EquipWeapon.type == Refer.WeaponType.Rod)
						{
							targetChar = chara;
						}
						break;
					}
					case Refer.WeaponType.Axe:
					{
						if(chara.EquipWeapon.type == Refer.WeaponType.Sword ||
						   chara.EquipWeapon.type == Refer.WeaponType.Glove)
						{
							targetChar = chara;
						}
						break;
					}
					case Refer.WeaponType.Spear:
					{
						if(chara.EquipWeapon.type == Refer.WeaponType.Axe ||
						   chara.EquipWeapon.type == Refer.WeaponType.Sword)
						{
							targetChar = chara;
						}
						break;
					}
					case Refer.WeaponType.Bow:
					{
						if(chara.EquipWeapon.type == Refer.WeaponType.Spear ||
						   chara.EquipWeapon.type == Refer.WeaponType.Rod)
						{
							targetChar = chara;
						}
						break;
					}
					case Refer.WeaponType.Rod:
					{
						if(chara.EquipWeapon.type == Refer.WeaponType.Spear ||
						   chara.EquipWeapon.type == Refer.WeaponType.Axe)
						{
							targetChar = chara;
						}
						break;
					}
				}
			}

			if(targetChar != null)
			{
				player.TargetObject = targetChar;
			}
			
			Finish();
		}
	}
}
