using UnityEngine;
using Spine;
using System;
using System.Collections.Generic;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("SelectTarget")]
	public class SelConditionTarget : BaseAction
	{
		enum SORT_TYPE
		{
			Opposite = 0,
			Nearest,
			LowestHP,
			HeightestAtk
		}


		/// <summary>
		/// Priority for each filter; lower numbers run first, and 0 or below turns the filter off.
		/// </summary>
		public int Opposite = 1;
		public int Nearest = 2;
		public int LowestHP = 3;
		public int HeightestAtk = 4;
	

		public override void OnEnter()
		{
			Character player = null;
			player = owner.GetComponent<Character>();
			
			if(player == null)
			{
				Finish ();
				return;
			}

			List<Character> lst, lstStealth, resultList;

			lstStealth = new List<Character>();
			lst = new List<Character>();
			resultList = new List<Character>();


			foreach(Character chara in CharacterManager.I.GetPvpEnemyTeams(player.TeamID))
			{
				// Negative team IDs and the owner's own team are skipped, even among the listed
				// PVP enemy teams.
				if(chara == null || chara.TeamID < 0 || chara.TeamID == player.TeamID || chara.IsDead())
					continue;

				// 敵フォーカスを持っている敵が現在のサーチ対象。フォーカスを持っている敵がただ1体存在する場合は射程等の条件を無視し、その敵を攻撃する
				if(chara.GetStatus (Refer.Status.ForceTarget) != null)
				{
					lst.Add (chara);
				}
			
				// 非リアルタイムPVPにて隠れているキャラを求める
				if(chara.GetStatus (Refer.Status.Stealth) != null)	
				{
					lstStealth.Add(chara);		
				}
				else
				{
					resultList.Add(chara);
				}

			}


			// 敵フォーカスを持っている敵が現在のサーチ対象。フォーカスを持っている敵がただ1体存在する場合は射程等の条件を無視し、その敵を攻撃する
			if(lst.Count > 0)
			{
				// Force-targeted enemies replace every other candidate; stealthed enemies count
				// only when no visible enemy is left.
				resultList = lst;
			}
			else if(lstStealth.Count > 0 && resultList.Count <= 0)
			{
				resultList = lstStealth;
			}


			List<SORT_TYPE> num_Type = new List<SORT_TYPE>();
			List<int> num = new List<int>();

			if(Opposite > 0)
			{
				num_Type.Add(SORT_TYPE.Opposite);
				num.Add(Opposite);
			}
			if(Nearest > 0)
			{
				num_Type.Add(SORT_TYPE.Nearest);
				num.Add(Nearest);
			}
			if(LowestHP > 0)
			{
				num_Type.Add(SORT_TYPE.LowestHP);
				num.Add(LowestHP);
			}
			if(HeightestAtk > 0)
			{
				num_Type.Add(SORT_TYPE.HeightestAtk);
				num.Add(HeightestAtk);
			}

			//data sort numを優先度順にソートする
			for(int i=num.Count;i>=0;i--)
			{
				for(int j=1;j<i;j++)
				{
					if(num[j-1]>num[j]) //前のデータの方が優先度が高かった場合
					{
						int swap = num[j-1];
						num[j-1] = num[j];
						num[j] = swap;

						SORT_TYPE typeSwap = num_Type[j-1];
						num_Type[j-1] = num_Type[j];
						num_Type[j] = typeSwap;
					}
				}
			}


			//num_Typeを使って処理する
			for(int i=0;i<num_Type.Count;i++)
			{
				// Each filter narrows the list in turn and falls back to its input when nothing
				// matches, so the list can only get shorter.
				switch (num_Type[i])
				{
					case SORT_TYPE.Opposite: //属性
					{
						resultList = GetOpposite(resultList, player);
					}
					break;
					case SORT_TYPE.Nearest: //距離
					{
						resultList = GetNearest(resultList, player);
					}
					break;
					case SORT_TYPE.LowestHP: //HP
					{
						resultList = GetLowestHP(resultList);
					}
					break;
					case SORT_TYPE.HeightestAtk: //攻撃力
					{
						resultList = GetHeightestAtk(resultList);
					}
					break;
				}
			}

			//ここまで来ていて二人以上キャラが残っている場合 最も最初のキャラクターを返す
			player.TargetObject = null;
			if(resultList.Count>0)
			{
				player.TargetObject = resultList[0];
			}

			Finish();
		}

		List<Character> GetOpposite(List<Character> lst, Character player)
		{
			List<Character> list = new List<Character>();

			foreach(Character chara in lst)
			{
				Character targetChar = null;
				// Matchup table: Sword picks Bow or Glove, Glove picks Bow or Rod, Axe picks Sword
				// or Glove, Spear picks Axe or Sword, Bow picks Spear or Rod, Rod picks Spear or
				// Axe; any other weapon type picks none.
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

				if(targetChar!=null) //もしあったら
				{
					list.Add(targetChar);
				}
			}

			if(list.Count > 0)
			{
				return list;
			}

			return lst;
		}

		List<Character> GetNearest(List<Character> lst, Character player)
		{
			List<Character> resultList = new List<Character>();

			// Sorts the caller's list in place by distance from the owner.
			lst.Sort(
				delegate(Character v1, Character v2)
				{
					float v1Mag = (v1.transform.localPosition - player.transform.localPosition).magnitude;
					float v2Mag = (v2.transform.localPosition - player.transform.localPosition).magnitude;

					if(v1Mag == v2Mag)
						return 0;
					else
						return v1Mag-v2Mag>0?1:-1;
				}
			);

			for(int i=0;i<lst.Count;i++)
			{
				// Ties are kept only when positions are exactly equal, not when distances are;
				// anyone else at the same distance is dropped.
				if(lst[i].transform.localPosition == lst[0].transform.localPosition)
				{
					resultList.Add(lst[i]);
				}
			}
			if(resultList.Count > 0)
			{
				return resultList;
			}

			return lst;
		}

		List<Character> GetLowestHP(List<Character> lst)
		{
			List<Character> resultList = new List<Character>();

			lst.Sort(
				delegate(Character v1, Character v2)
				{
					int v1Hp = v1.Hp;
					int v2Hp = v2.Hp;
					// Subtraction sort puts the lowest HP first; the first entry and every entry
					// with equal HP survive.
					return v1Hp-v2Hp;
				}
			);

			for(int i=0;i<lst.Count;i++)
			{
				if(lst[i].Hp == lst[0].Hp)
				{
					resultList.Add(lst[i]);
				}
			}
			if(resultList.Count > 0)
			{
				return resultList;
			}
			return lst;
		}

		List<Character> GetHeightestAtk(List<Character> lst)
		{
			List<Character> resultList = new List<Character>();

			// The subtraction puts the highest attack first, so ties with the largest attack
			// survive this filter; a nonzero currentAtkVal takes precedence over AttackValue.
			lst.Sort(
				delegate(Character v1, Character v2)
				{
					int v1Hp = (v1.currentAtkVal != 0) ? v1.currentAtkVal : v1.AttackValue;
					int v2Hp = (v2.currentAtkVal != 0) ? v2.currentAtkVal : v2.AttackValue;
					return v2Hp-v1Hp;
				}
			);

			for(int i=0;i<lst.Count;i++)
			{
				int v1Hp = (lst[i].currentAtkVal != 0) ? lst[i].currentAtkVal : lst[i].AttackValue;
				int v2Hp = (lst[0].currentAtkVal != 0) ? lst[0].currentAtkVal : lst[0].AttackValue;
				if(v1Hp == v2Hp)
				{
					resultList.Add(lst[i]);
				}
			}
			if(resultList.Count > 0)
			{
				return resultList;
			}
			return lst;

		}
	}
}
