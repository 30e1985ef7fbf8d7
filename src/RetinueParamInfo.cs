/*
 * Works out what a unit gains from the retinue units that follow it. Setup or
 * SetupForFriendRetinueInfo records the owner, lists one entry per slot in fUnits, and then builds
 * two things: the owner's own retinue skills from its card, and the merged condition buffs of its
 * followers. Every stat query walks fUnits. It skips null entries and followers whose main skill
 * does not accept the owner's weapon type, reads each remaining follower's own main skill through
 * its FollowersInfo, and sums or combines those values. The owner has to be set before either
 * build step runs, because both read the card through it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Refer;
using System;
using TnTLib;

public class RetinueParamInfo 
{
	/// <summary>
	/// Source of m_Card. Both setup methods replace it before building skills.
	/// </summary>
	private UnitModel.Param owner;
	/// <summary>
	/// Holds one entry per non-null slot. A followed slot gives its unit, which can itself be null
	/// if the deck lookup fails; an empty slot gives null. Queries skip every null.
	/// </summary>
	public List<UnitModel.Param> fUnits = new List<UnitModel.Param>();
	public List<RetinueModel.Param> retinues = new List<RetinueModel.Param>();

	public bool IsFollowOthers;
	/// <summary>
	/// Counts followed slots, including those whose unit lookup found nothing.
	/// </summary>
	public int RetinuesCount;
	public List<RetinueSkillInfo> fRawSkillInfos = new List<RetinueSkillInfo>();

	/// <summary>
	/// The owner's own skills, built from its card. The first entry acts as the main skill.
	/// </summary>
	private List<RetinueSkill> myFSkillList = new List<RetinueSkill>();

	public RetinueParamInfo(UnitModel.Param owner)
	{
		this.owner = owner;
	}

	private CardModel.Param m_Card
	{
		get
		{
			// With no owner, this returns a new blank card on every access, not a cached one.
			return owner == null ? new CardModel.Param() : owner.Card;
		}
	}

	public RetinueSkill myMainSkill
	{
		get
		{
			// A card with no skills leaves the list empty, so this rebuild runs again on each
			// access.
			if(myFSkillList.Count <= 0)
			{
				SetupMyRetinueSkill();
			}

			RetinueSkill d = myFSkillList.FirstOrDefault();
            // A blank default keeps callers free of null checks. It is rebuilt on every call while
            // no skill exists.
            if (d == null) { d = new RetinueSkill(new RetinueSkillInfo(), m_Card); }
			return d;
		}
	}
	
	/// <summary>
	/// 確変系スキルで、最も優先度の高いもののみを保持するdict
	/// </summary>
	public Dictionary<Refer.BuffCondition, MixedConditionBuff> MixedConditionBuffDict
	{
		get
		{
			// Built lazily only if no setup has run yet. Both setup methods rebuild it explicitly.
			if (mixedConditionbuffDict == null) { SetupRetinueSkillConditionBuff(); }
			return mixedConditionbuffDict;
		}
	}

	public float AddHPRate
	{
		get
		{
			// Sums HpUpRate over the followers that qualify. For example, two qualifying followers
			// with 0.1 and 0.05 give 0.15, and an empty list gives 0. The sibling Add*Rate
			// properties work the same way on their own field.
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HpUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.HpUpRate)
			             .Sum();
		}
	}

	public float AddSPRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.SpUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.SpUpRate)
			             .Sum();
		}
	}

	public float AddATKRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.AtkUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.AtkUpRate)
			             .Sum();
		}
	}

	public float AddDEFRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.DefUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.DefUpRate)
			             .Sum();
		}
	}

	public float AddHITRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HitUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.HitUpRate)
			             .Sum();
		}
	}

	public float AddHealUpRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HealUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.HealUpRate)
			             .Sum();
		}
	}

	public float AddDamageUp
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.DamageUp)
			             .Select(unit => unit.FollowersInfo.myMainSkill.DamageUp)
			             .Sum();
		}
	}

	public float AddDamageTakenDownRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.DamageTakenDownRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.DamageTakenDownRate)
			             .Sum();
		}
	}

	public float AddHpAbsorptionRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HpAbsorptionRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.HpAbsorptionRate)
			             .Sum();
		}
	}

	public float AddCounterRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.CounterRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.CounterRate)
			             .Sum();
		}
	}

	public float AddSpCostOffRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.SpCostOffRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.SpCostOffRate)
			             .Sum();
		}
	}

	public float AddAttackSkillBuffRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.AttackSkillBuffRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.AttackSkillBuffRate)
			             .Sum();
		}
	}

	public float AddFireBlockRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.FireBlockRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.FireBlockRate)
			             .Sum();
		}
	}

	public float AddWaterBlockRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.WaterBlockRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.WaterBlockRate)
			             .Sum();
		}
	}

	public float AddThunderBlockRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.ThunderBlockRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.ThunderBlockRate)
			             .Sum();
		}
	}

	public bool HasPatience
	{
		get
		{
			// True as soon as any qualifying follower has patience.
			var linq = fUnits.Where(unit => unit != null &&
			                        unit.FollowersInfo.myMainSkill.HasPatience == true && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			                 .Select(unit => unit.FollowersInfo.myMainSkill.HasPatience == true);
			
			return linq != null && linq.Count() > 0;
		}
	}

	public float AddPatienceRate
	{
		get
		{
			// Sorted ascending, so GetLinqSafe returns the smallest PatienceRate among qualifying
			// followers. Rates of 0.3 and 0.1 give 0.1, and no followers gives 0.
			return GetLinqSafe(fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			                     .OrderBy(unit => unit.FollowersInfo.myMainSkill.PatienceRate)
			                     .Select(unit => unit.FollowersInfo.myMainSkill.PatienceRate));
		}
	}

	public float AddHpRegenerationRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HpRegenerationRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.HpRegenerationRate)
			             .Sum();
		}
	}

	public bool IsDebuffInvalid(RetinueSkillCategory category)
	{
		// True if any qualifying follower's main skill invalidates debuffs of this category.
		var linq = fUnits.Where(unit => unit != null && 
		                        unit.FollowersInfo.myMainSkill.IsDebuffInValid(category) == true &&
		                        unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType));
		
		return linq != null && linq.Count() > 0;
	}

	public int AddDebuffBlock(RetinueSkillCategory category)
	{
		// Adds up the block gain of every qualifying follower for the category and casts the total
		// to int.
		return (int)fUnits.Where(unit => unit != null  && 
		                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
		             .Select(unit => unit.FollowersInfo.myMainSkill.GetBlockGain(category)).Sum();
	}

	public float AddAGIRate
	{
		get
		{
			return fUnits.Where(unit => unit != null && 
			                    unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType))
			             .OrderByDescending(unit => unit.FollowersInfo.myMainSkill.AgiUpRate)
			             .Select(unit => unit.FollowersInfo.myMainSkill.AgiUpRate)
			             .Sum();
		}
	}

	/// <summary>
	/// Returns the first element, or 0 when the sequence is empty or null. The result depends on
	/// how the caller ordered the sequence.
	/// </summary>
	private float GetLinqSafe(IEnumerable<float> linq)
	{
		if (linq == null) return 0f;
		
		// Materialised once, so a deferred query runs only a single time here.
		var arr = linq.ToList();
		if (arr == null || arr.Count <= 0) return 0f;
		
		return arr[0];
	}

	public int AddHp
	{
		get
		{
			// Scales base plus added HP by the summed rate before passing it on. With hp 1000,
			// addHp 200 and a rate of 0.15, the value passed is 180. The other Add* stat
			// properties follow the same pattern.
			return CNFeatureManager.I.GetMinAddValue((m_Card.hp + m_Card.addHp) * AddHPRate);
		}
	}

	public int AddSp
	{
		get
		{
			return CNFeatureManager.I.GetMinAddValue((m_Card.sp + m_Card.addSp) * AddSPRate);
		}
	}

	public int AddAtk
	{
		get
		{
			return CNFeatureManager.I.GetMinAddValue((m_Card.atk + m_Card.addAtk) * AddATKRate);
		}
	}

	public int AddDef
	{
		get
		{
			return CNFeatureManager.I.GetMinAddValue((m_Card.def + m_Card.addDef) * AddDEFRate);
		}
	}

	public int AddHit
	{
		get
		{
			return CNFeatureManager.I.GetMinAddValue((m_Card.hit + m_Card.addHit) * AddHITRate);
		}
	}

	public int AddAgi
	{
		get
		{
			return CNFeatureManager.I.GetMinAddValue((m_Card.agi + m_Card.addAgi) * AddAGIRate);
		}
	}

	/// <summary>
	/// Rebuilds everything for a unit from its own slots. Followers are looked up in the player's
	/// current deck.
	/// </summary>
	public void Setup(UnitModel.Param ownerUnit, List<RetinueModel.Param> retinueSlots, bool isFollower)
	{
		// Empties the follower lists and RetinuesCount so that repeated setups do not accumulate
		// entries.
		clear();
		
		owner = ownerUnit;
		
		// A null slot list produces no followers, leaves retinues empty and still rebuilds both
		// skill structures.
		int count = retinueSlots != null ? retinueSlots.Count : 0;
		for (int i =0; i < count; i++)
		{
			var retinueSlot = retinueSlots[i];
			// A null slot adds no fUnits entry, though it is still copied into retinues below.
			if (retinueSlot == null) continue;
			
			if (retinueSlot.IsFollowered())
			{
				// Matches a deck unit whose UcId equals the slot's RetinueCardId. If no unit
				// matches, Find yields null, which is stored and counted.
				UnitModel.Param unitParam = Singleton<GlobalDataManager>.I.m_Player.CurrentDeck.units.Find(u => u.UcId == retinueSlot.RetinueCardId);
				fUnits.Add(unitParam);
				RetinuesCount++;
			}
			else
			{
				// An unfollowed slot still takes a place in fUnits, as null.
				fUnits.Add(null);
			}
		}
		
		if (retinueSlots != null) retinues.AddRange(retinueSlots); 
		
		IsFollowOthers = isFollower;
		// Must run after owner is assigned, since the skill list reads m_Card.
		SetupMyRetinueSkill();
		// Runs last because it reads each follower's main skill and the owner's weapon type.
		SetupRetinueSkillConditionBuff();

	}

	/// <summary>
	/// 結婚相談所から友達のパーティに派遣されている場合のセットアップ
	/// </summary>
	/// <param name="ownerUnit">Owner unit.</param>
	/// <param name="retinueSlots">Retinue slots.</param>
	/// <param name="retinueCards">Retinue cards.</param>
	public void SetupForFriendRetinueInfo(UnitModel.Param ownerUnit, List<RetinueModel.Param> retinueSlots, List<FriendRetinueModel.Param> retinueCards)
	{
		clear();
		
		owner = ownerUnit;

		if (retinueSlots != null && retinueCards != null)
		{
			// Keeps only the slots that belong to this owner, so owner must be non-null on this
			// path because its UcId is read.
			var enableRetinueSlots = retinueSlots.Where(u => u.UserCardId == owner.UcId).ToList();
			
			int count = enableRetinueSlots != null ? enableRetinueSlots.Count : 0;
			for (int i =0; i < count; i++)
			{
				var retinueSlot = enableRetinueSlots[i];
				if (retinueSlot == null) continue;
				
				if (retinueSlot.IsFollowered())
				{
					// Each followed slot gets a synthetic unit. It is filled from the friend
					// retinue card whose RetinueId matches, or left with a blank card if none
					// matches.
					CardModel.Param card = new CardModel.Param();
					UnitModel.Param param = new UnitModel.Param();
					var findRetinueCard = retinueCards.Find(u => u.RetinueId == retinueSlot.RetinueCardId);
					if (findRetinueCard != null)
					{
						param.ueId = findRetinueCard.retinueid;
						card.cardId = findRetinueCard.cardid;
						card.level = findRetinueCard.level;
						card.rarity = findRetinueCard.rarity;
						card.evolveStep = findRetinueCard.evolveStep;
						card.retinueSkills = findRetinueCard.skill;  
					}
					param.Card = card;
					// Recursing with null lists takes the else branch. That marks the follower as
					// following others and builds its own main skill from the copied skills, which
					// the Add* queries later read.
					param.FollowersInfo.SetupForFriendRetinueInfo(param, null, null);
					fUnits.Add(param);
					RetinuesCount++;
				}
				else
				{
					fUnits.Add(null);
				}
			}
			
			// Only the owner's filtered slots are kept here, not every slot passed in.
			retinues.AddRange(enableRetinueSlots); 
			
			IsFollowOthers = false;
		}
		else
		{
			// Without slot or card data the unit is treated as a follower itself and gets no
			// followers.
			IsFollowOthers = true;
		}
		// Still builds the owner's skills and an empty buff set, so both are valid on every path.
		SetupMyRetinueSkill();
		SetupRetinueSkillConditionBuff();
		
	}

	/// <summary>
	/// Keyed by condition and filled by SetupRetinueSkillConditionBuff. After any build it holds
	/// exactly the HP, SP, Combo and Chance keys, even when their buff lists are empty.
	/// </summary>
	private Dictionary<Refer.BuffCondition, MixedConditionBuff> mixedConditionbuffDict;
	
	private void SetupRetinueSkillConditionBuff()
	{
		//各バフのリストを作成しておく
		var enhanceHpBuffList = new List<ConditionBuff>();
		var enhanceSpBuffList = new List<ConditionBuff>();
		var enhanceComboBuffList = new List<ConditionBuff>();
		var enhanceChanceBuffList = new List<ConditionBuff>();
		
		// Collects one buff of each kind from every qualifying follower. The same filter is used
		// by the Add* queries.
		foreach (var unit in fUnits)
		{
			if (unit == null) continue;
			
			if (unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Card.WeaponType) == false) continue;
			
			enhanceHpBuffList.Add(unit.FollowersInfo.myMainSkill.HpConditionBuff);
			enhanceSpBuffList.Add(unit.FollowersInfo.myMainSkill.SpConditionBuff);
			enhanceComboBuffList.Add(unit.FollowersInfo.myMainSkill.ComboConditionBuff);
			enhanceChanceBuffList.Add(unit.FollowersInfo.myMainSkill.ChanceConditionBuff);
		}
		
		//スタック不可のバフは勿論最大の効果のもの以外は無効にする必要があるため処理---ここから
		mixedConditionbuffDict = new Dictionary<BuffCondition, MixedConditionBuff>();
		mixedConditionbuffDict[BuffCondition.HP] = new MixedConditionBuff(BuffCondition.HP, enhanceHpBuffList);
		mixedConditionbuffDict[BuffCondition.SP] = new MixedConditionBuff(BuffCondition.SP, enhanceSpBuffList);
		mixedConditionbuffDict[BuffCondition.Combo] = new MixedConditionBuff(BuffCondition.Combo, enhanceComboBuffList);
		mixedConditionbuffDict[BuffCondition.Chance] = new MixedConditionBuff(BuffCondition.Chance, enhanceChanceBuffList);
		//スタック不可のバフは勿論最大の効果のもの以外は無効にする必要があるため処理---ここまで
	}

	public void SetupMyRetinueSkill()
	{
		// This only triggers when owner.Card is null. A null owner yields a blank card instead, so
		// this early return leaves the previous skill list intact.
		if (m_Card == null)
		{
			return;
		}

		myFSkillList.Clear();

		// Points at the card's own list rather than a copy.
		fRawSkillInfos = m_Card.retinueSkills;
		
		//一つ以上の設定なくば即座に弾く
		if (fRawSkillInfos == null || fRawSkillInfos.Count == 0)
		{
			return;
		}
		
		foreach (var rsInfo in fRawSkillInfos)
		{
			if(rsInfo == null)
			{
				continue;
			}
			
			// Each skill is bound to the owner's card as well as its info.
			RetinueSkill skill = new RetinueSkill(rsInfo, m_Card);
			myFSkillList.Add(skill);
		}
	}
	
	/// <summary>
	/// Does not touch the skill list or the buff dictionary. The setup methods rebuild those after
	/// calling this.
	/// </summary>
	private void clear()
	{
		RetinuesCount = 0;
		fUnits.Clear();
		retinues.Clear();
	}
}
