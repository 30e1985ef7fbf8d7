/*
 * Models one deployable unit (a card with its weapon, accessory, followers and town bonuses) and
 * derives its stats and power score from them. The nested Param holds the deck ids and the cached
 * Card, Weapon and Accessory. SetupPassiveSkill must run after those are assigned: it gathers
 * passives from the card, weapon, accessory and the player's addPS list, then fills the four
 * SkillParamInfo caches. Stat getters layer values in a fixed order: card base plus additions plus
 * weapon, scaled by TownParam percentages, then by the cached skill rates and flat values, then
 * follower flat bonuses. PowerNum and the GetPowerNumBy* variants turn those stats into one
 * rounded-up score, and SetPowerNum shows such a score on a UI object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ExtensionMethod;

/// <summary>
/// Only result sits on the outer class. Every member below, including TownParamInfo and
/// SkillParamInfo, is nested inside Param, so all stat logic runs on a Param instance.
/// </summary>
public class UnitModel : BaseModel
{

	//　本来serializeしない方が良い気がする。放置。
	public UnitModel.Param result;

	//--------------------------------
	/// <summary>
	/// デプロイ用のパラメータ情報
	/// </summary>
	public class Param
	{
		public bool isNpc = false;

		public string    ueId = "0";    //deck_unit_id
		public string    ucId = "0";    //user_card_id
		public string    uwId = "0";    //user_wepon_id
		public string    uaId = "0";    //user_accessory_id

		/// <summary>
		/// A value of -1 marks a unit that is not placed in its deck; IsInTheDeck treats any other
		/// value as placed.
		/// </summary>
		public int       odrNo = -1; //order
		public int       vipLevel = -1;  //パーティー編成場面におけるVIPレベル.■min(デッキの各ユニットのVIPレベル)

		//キャッシュメモリ
		private RetinueParamInfo	m_CachedFollowersInfo = null;
		/// <summary>
		/// These are the backing fields for Card, Weapon and Accessory. Because they are public,
		/// assigning them directly skips the default-weapon substitution done by the Weapon setter.
		/// </summary>
		public CardModel.Param		m_CachedCard		= null;
		public WeaponModel.Param	m_CachedWeapon		= null;
		public AccessoryModel.Param m_CachedAccessory	= null;

//========================================================
		public UserStatusModel.AddParameter UserTownParam = null;
		public TownParamInfo				m_CachedTownParam = null;

		/// <summary>
		/// Builds town bonus percentages for this unit's card. Each read creates a new
		/// TownParamInfo and stores it in m_CachedTownParam, so every TownAdd*Rate access repeats
		/// the whole lookup, and Card must be non-null. The result holds percentages: an atk of 18
		/// becomes a 0.18 rate in TownAddAtkRate.
		/// </summary>
		public TownParamInfo TownParam
		{
			get
			{
			// A non-null UserTownParam takes precedence over the player's global addParameter,
			// both here and in SetupPassiveSkill, so both read the same source.
			UserStatusModel.AddParameter userTownParamGlobal = UserTownParam == null ? GlobalDataManager.I.m_Player.addParameter : UserTownParam;
			m_CachedTownParam = new TownParamInfo();

			// Two specific card ids take the sum of one weapon-type set and the funassyi set
			// instead of going through the weapon-type switch. For example, gloveAtkUp 10 and
			// funassyiAtkUp 4 give atk 14.
			if (this.Card.cardId == 10200920)	//only付き手裏剣用
			{
				m_CachedTownParam.hp  = userTownParamGlobal.gloveHpUp  + userTownParamGlobal.funassyiHpUp;
				m_CachedTownParam.sp  = userTownParamGlobal.gloveSpUp  + userTownParamGlobal.funassyiSpUp;
				m_CachedTownParam.atk = userTownParamGlobal.gloveAtkUp + userTownParamGlobal.funassyiAtkUp;
				m_CachedTownParam.def = userTownParamGlobal.gloveDefUp + userTownParamGlobal.funassyiDefUp;
				m_CachedTownParam.hit = userTownParamGlobal.gloveHitUp + userTownParamGlobal.funassyiHitUp;
				m_CachedTownParam.agi = userTownParamGlobal.gloveAgiUp + userTownParamGlobal.funassyiAgiUp;
			}
			else if (this.Card.cardId == 10100930)	//only付き相棒用
			{
				m_CachedTownParam.hp  = userTownParamGlobal.swordHpUp +  userTownParamGlobal.funassyiHpUp;
				m_CachedTownParam.sp  = userTownParamGlobal.swordSpUp +  userTownParamGlobal.funassyiSpUp;
				m_CachedTownParam.atk = userTownParamGlobal.swordAtkUp + userTownParamGlobal.funassyiAtkUp;
				m_CachedTownParam.def = userTownParamGlobal.swordDefUp + userTownParamGlobal.funassyiDefUp;
				m_CachedTownParam.hit = userTownParamGlobal.swordHitUp + userTownParamGlobal.funassyiHitUp;
				m_CachedTownParam.agi = userTownParamGlobal.swordAgiUp + userTownParamGlobal.funassyiAgiUp;
			}
			else
			{
				// A weapon type with no case leaves all six fields at their float default of 0
				// before the per-card and per-tribe additions.
				switch (this.Card.WeaponType)
				{
				case Refer.WeaponType.Sword:	// 片手剣
					m_CachedTownParam.hp  = userTownParamGlobal.swordHpUp;
					m_CachedTownParam.sp  = userTownParamGlobal.swordSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.swordAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.swordDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.swordHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.swordAgiUp;
					break;
				case Refer.WeaponType.Glove:	// グローブ
					m_CachedTownParam.hp  = userTownParamGlobal.gloveHpUp;
					m_CachedTownParam.sp  = userTownParamGlobal.gloveSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.gloveAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.gloveDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.gloveHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.gloveAgiUp;
					break;
				case Refer.WeaponType.Axe:		// 斧
					m_CachedTownParam.hp  = userTownParamGlobal.axeHpUp;
					m_CachedTownParam.sp  = userTownParamGlobal.axeSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.axeAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.axeDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.axeHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.axeAgiUp;
					break;
				case Refer.WeaponType.Spear:	// 槍
					m_CachedTownParam.hp  = userTownParamGlobal.spearHpUp;
					m_CachedTownParam.sp  = userTownParamGlobal.spearSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.spearAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.spearDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.spearHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.spearAgiUp;
					break;
				case Refer.WeaponType.Bow:		// 弓
					m_CachedTownParam.hp =  userTownParamGlobal.bowHpUp;
					m_CachedTownParam.sp =  userTownParamGlobal.bowSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.bowAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.bowDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.bowHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.bowAgiUp;
					break;
				case Refer.WeaponType.Rod:		// 魔法棒
					m_CachedTownParam.hp =  userTownParamGlobal.rodHpUp;
					m_CachedTownParam.sp =  userTownParamGlobal.rodSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.rodAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.rodDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.rodHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.rodAgiUp;
					break;
				case Refer.WeaponType.DoubleSword:		// 両手剣
					m_CachedTownParam.hp =  userTownParamGlobal.wswordHpUp;
					m_CachedTownParam.sp =  userTownParamGlobal.wswordSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.wswordAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.wswordDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.wswordHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.wswordAgiUp;
					break;
				case Refer.WeaponType.RiderLance:		// ランサー
					m_CachedTownParam.hp =  userTownParamGlobal.riderHpUp;
					m_CachedTownParam.sp =  userTownParamGlobal.riderSpUp;
					m_CachedTownParam.atk = userTownParamGlobal.riderAtkUp;
					m_CachedTownParam.def = userTownParamGlobal.riderDefUp;
					m_CachedTownParam.hit = userTownParamGlobal.riderHitUp;
					m_CachedTownParam.agi = userTownParamGlobal.riderAgiUp;
					break;
				}
			}
			
			// Find returns only the first addExt entry whose cardId matches, so a second entry for
			// the same card is not added; no match adds nothing.
			UserStatusModel.AddParamCard addParamCard = userTownParamGlobal.addExt.Find(x => x.cardId == this.Card.cardId);
			if (addParamCard != null)
			{
				m_CachedTownParam.hp += addParamCard.hpUp;
				m_CachedTownParam.sp += addParamCard.spUp;
				m_CachedTownParam.atk += addParamCard.atkUp;
				m_CachedTownParam.def += addParamCard.defUp;
				m_CachedTownParam.hit += addParamCard.hitUp;
				m_CachedTownParam.agi += addParamCard.agiUp;
			}
			
			// Unlike addExt, every matching tribe entry is added, so a card matching two entries
			// gets both. Example: a sword card with swordAtkUp 10, an addExt atkUp 5 and one tribe
			// atkUp 3 ends with atk 18.
			foreach (UserStatusModel.AddParamTribe addParamTribe in userTownParamGlobal.addTribe)
			{
				if (this.Card.IsTribe(addParamTribe.tribeType))
				{
					m_CachedTownParam.hp += addParamTribe.hpUp;
					m_CachedTownParam.sp += addParamTribe.spUp;
					m_CachedTownParam.atk += addParamTribe.atkUp;
					m_CachedTownParam.def += addParamTribe.defUp;
					m_CachedTownParam.hit += addParamTribe.hitUp;
					m_CachedTownParam.agi += addParamTribe.agiUp;
				}
			}
			return m_CachedTownParam;
			}

			set
			{
				m_CachedTownParam = value;
			}
		}

	/// <summary>
	/// Per-stat town bonus in percent; only the TownParam getter fills it.
	/// </summary>
	[Serializable]
	public class TownParamInfo
	{
		public float hp;
		public float sp;
		public float atk;
		public float def;
		public float hit;
		public float agi;
	}

//========================================================
	public SkillParamInfo	m_CachedSkillParam			= new SkillParamInfo();				// 装備品、フォロワー、町ステータス込み
	public	SkillParamInfo	SkillParam					{ get{return m_CachedSkillParam;} 			set{m_CachedSkillParam = value;} }
	
	public SkillParamInfo	m_CachedSkillParamExt		= new SkillParamInfo();				// 装備品、フォロワー、町ステータス込み
	public	SkillParamInfo	SkillParamExt				{ get{return m_CachedSkillParamExt;} 		set{m_CachedSkillParamExt = value;} }
	
	public SkillParamInfo	m_CachedSkillParamWithoutAcs		= new SkillParamInfo();			// フォロワー、町ステータス込み
	public	SkillParamInfo	SkillParamWithoutAcs				{ get{return m_CachedSkillParamWithoutAcs;} 	set{m_CachedSkillParamWithoutAcs = value;} }
	
	public SkillParamInfo	m_CachedSkillParamExtWithoutAcs	= new SkillParamInfo();					// フォロワー、町ステータス込み
	public	SkillParamInfo	SkillParamExtWithoutAcs				{ get{return m_CachedSkillParamExtWithoutAcs;} 	set{m_CachedSkillParamExtWithoutAcs = value;} }
//========================================================

	// 個別の武器パッシブ
	public List<PassiveSkill> m_passiveSkills { get; private set; }
	// 個別のアクセサリーパッシブ
	public List<PassiveSkill> m_accessoryPassiveSkills { get; private set; }

	/// <summary>
	/// Rebuilds m_passiveSkills in a fixed order: card slots 1 to 3 whose id is not -1, weapon
	/// slots whose wsType is 2, the accessory's passives, then matching entries from the town addPS
	/// list. Accessory passives are also kept in m_accessoryPassiveSkills so
	/// SetupParameterFromPassiveSkill can subtract them. Card must be set. Calling this again
	/// replaces both lists, so passives never accumulate across calls.
	/// </summary>
	public void SetupPassiveSkill()
	{
		m_passiveSkills = new List<PassiveSkill>();
		m_accessoryPassiveSkills = new List<PassiveSkill>();
		// 個別の武器パッシブまたは片方の武器パッシブ
		if( this.Card.ps1Id != -1 )
		{
			// A slot id of -1 marks an empty card slot. The card's passive fields are cast to int
			// for the PassiveSkill constructor.
			PassiveSkill passiveSkill1 = new PassiveSkill((int)this.Card.ps1Id, this.Card.ps1Name, this.Card.ps1Desc, (int)this.Card.ps1Type,
								                  (int)this.Card.ps1Num1, (int)this.Card.ps1Num2, (int)this.Card.ps1Num3, (int)this.Card.ps1Num4, (int)this.Card.ps1Num5, (int)this.Card.ps1Num6, (int)this.Card.ps1DType);
			m_passiveSkills.Add( passiveSkill1 );
		}
		if( this.Card.ps2Id != -1 )
		{
			PassiveSkill passiveSkill2 = new PassiveSkill((int)this.Card.ps2Id, this.Card.ps2Name, this.Card.ps2Desc, (int)this.Card.ps2Type, 
							                      (int)this.Card.ps2Num1, (int)this.Card.ps2Num2, (int)this.Card.ps2Num3, (int)this.Card.ps2Num4, (int)this.Card.ps2Num5, (int)this.Card.ps2Num6, (int)this.Card.ps2DType);
			m_passiveSkills.Add( passiveSkill2 );
		}
		if( this.Card.ps3Id != -1 )
		{
			PassiveSkill passiveSkill3 = new PassiveSkill((int)this.Card.ps3Id, this.Card.ps3Name, this.Card.ps3Desc, (int)this.Card.ps3Type, 
							                      (int)this.Card.ps3Num1, (int)this.Card.ps3Num2, (int)this.Card.ps3Num3, (int)this.Card.ps3Num4, (int)this.Card.ps3Num5, (int)this.Card.ps3Num6, (int)this.Card.ps3DType);
			m_passiveSkills.Add( passiveSkill3 );
		}

		// With a null Weapon, no weapon passives are added and the method continues with the
		// accessory.
		if( this.Weapon != null )
		{
			// Only weapon skill slots whose wsType equals 2 become passives here; other slot types
			// are skipped.
			if ( this.Weapon.wsType1 == 2 )
			{
				PassiveSkill passiveSkillW1 = new PassiveSkill(this.Weapon.wsId1, this.Weapon.wsName1, this.Weapon.wsDesc1, (int)this.Weapon.wsPType1,
								                        (int)this.Weapon.wsNum11, (int)this.Weapon.wsNum21, (int)this.Weapon.wsNum31, (int)this.Weapon.wsNum41, (int)this.Weapon.wsNum51, (int)this.Weapon.wsNum61, this.Weapon.wsDType1);
				m_passiveSkills.Add( passiveSkillW1 );
			}
			if ( this.Weapon.wsType2 == 2 )
			{
				PassiveSkill passiveSkillW2 = new PassiveSkill(this.Weapon.wsId2, this.Weapon.wsName2, this.Weapon.wsDesc2, (int)this.Weapon.wsPType2,
								                        (int)this.Weapon.wsNum12,(int)this.Weapon.wsNum22, (int)this.Weapon.wsNum32, (int)this.Weapon.wsNum42, (int)this.Weapon.wsNum52, (int)this.Weapon.wsNum62, this.Weapon.wsDType2);
				m_passiveSkills.Add( passiveSkillW2 );
			}
			if ( this.Weapon.wsType3 == 2 )
			{
				PassiveSkill passiveSkillW3 = new PassiveSkill(this.Weapon.wsId3, this.Weapon.wsName3, this.Weapon.wsDesc3, (int)this.Weapon.wsPType3,
							                            	   (int)this.Weapon.wsNum13,(int)this.Weapon.wsNum23, (int)this.Weapon.wsNum33, (int)this.Weapon.wsNum43, (int)this.Weapon.wsNum53, (int)this.Weapon.wsNum63, this.Weapon.wsDType3);
				m_passiveSkills.Add( passiveSkillW3 );
			}
			if ( this.Weapon.wsType4 == 2 )
			{
				PassiveSkill passiveSkillW4 = new PassiveSkill(this.Weapon.wsId4, this.Weapon.wsName4, this.Weapon.wsDesc4, (int)this.Weapon.wsPType4,
							                            	   (int)this.Weapon.wsNum14, (int)this.Weapon.wsNum24, (int)this.Weapon.wsNum34, (int)this.Weapon.wsNum44, (int)this.Weapon.wsNum54, (int)this.Weapon.wsNum64, this.Weapon.wsDType4);
				m_passiveSkills.Add( passiveSkillW4 );
			}
		}

		// This replaces the empty list created above with the accessory's own list. When nothing
		// is equipped, Accessory returns a placeholder with aId 0, and that placeholder is what
		// GetAccessoryPassiveSkillList receives.
		m_accessoryPassiveSkills = AccessoryModel.GetAccessoryPassiveSkillList( Accessory );
		for( int i=0; i < m_accessoryPassiveSkills.Count; i++ )
		{
			m_passiveSkills.Add( m_accessoryPassiveSkills[i] );
		}

		// 基地ステータス
		UserStatusModel.AddParameter userTownParam = UserTownParam == null ? GlobalDataManager.I.m_Player.addParameter : UserTownParam;

			// Town passives come from the same source TownParam uses. A null addPS list or a null
			// entry is skipped.
			List<UserStatusModel.AddPassiveSkill> addPS = userTownParam.addPS;
			
			if (addPS != null)
			{
				for (int i = 0; i < addPS.Count; i++)
				{
					UserStatusModel.AddPassiveSkill add = addPS[i];
					if (add != null)
					{
						bool isMatch = false;
						// allFlag 0 means the entry is restricted; any other value applies it to
						// every unit. When restricted, only the first non-empty filter is checked,
						// in the order cardIds, tribeTypes, jobTypes. So an entry with both
						// cardIds and tribeTypes matches by card id alone, and an entry with all
						// three empty matches nothing.
						if (add.allFlag == 0)
						{
							if ((add.cardIds != null) && add.cardIds.Count > 0)
							{
								for (int j = 0; j < add.cardIds.Count; j++)
								{
									int id = add.cardIds[j];
									if (id == this.Card.cId)
									{
										isMatch = true;
										break;
									}
								}
							}
							else if ((add.tribeTypes != null) && add.tribeTypes.Count > 0)
							{
								// Matches when any listed tribe equals either of the card's two
								// tribe types.
								for (int j = 0; j < add.tribeTypes.Count; j++)
								{
									int tribe = add.tribeTypes[j];
									if (tribe == this.Card.tribeType1 || tribe == this.Card.tribeType2)
									{
										isMatch = true;
										break;
									}
								}
							}
							else if ((add.jobTypes != null) && add.jobTypes.Count > 0)
							{
								// Job types are compared with the card's WeaponType cast to int.
								for (int j = 0; j < add.jobTypes.Count; j++)
								{
									int job = add.jobTypes[j];
									if (job == (int)this.Card.WeaponType)
									{
										isMatch = true;
										break;
									}
								}
							}
						}
						else
						{
							isMatch = true;
						}
						
						if (isMatch)
						{
							// Town passives are built with a final argument of 0, where card and
							// weapon passives pass their own DType.
							PassiveSkill passiveSkillGlobal = new PassiveSkill((int)add.psId, add.psName, add.psDesc, (int)add.psType,
							                                                     (int)add.psNum1, (int)add.psNum2, (int)add.psNum3, (int)add.psNum4, (int)add.psNum5, (int)add.psNum6, 0);
							m_passiveSkills.Add(passiveSkillGlobal);
						}
					}
				}
			}

		// This must run last, after every source has been appended, because it sums the final
		// list.
		SetupParameterFromPassiveSkill();
	}


	/// <summary>
	/// Applies the summed SP cost reduction. Example: sp 33 with rate 0.25 gives 33 × 0.75 = 24.75,
	/// which the int cast truncates to 24. A rate of 1 gives 0, and a negative rate from leak
	/// passives raises the cost: 50 at -0.1 gives 55.
	/// </summary>
	public int GetSPCostWithPassiveSkill(int sp) {
		float reduceCostRate = 1f - this.SkillSpCostReductionRate;
		float dblSPCost = sp * reduceCostRate;
		return (int)dblSPCost;
	}

	//複数のデータを参照
	private void SetupParameterFromPassiveSkill()
	{
		// Resets the totals before summing so repeated calls do not stack. The agi fields are not
		// reset or summed here.
		m_CachedSkillParam.hp = 0;
		m_CachedSkillParam.sp = 0;
		m_CachedSkillParam.atk = 0;
		m_CachedSkillParam.def = 0;
		m_CachedSkillParam.hit = 0;
		m_CachedSkillParam.SpCostReductionRate = 0;
		m_CachedSkillParamExt.hp = 0;
		m_CachedSkillParamExt.sp = 0;
		m_CachedSkillParamExt.atk = 0;
		m_CachedSkillParamExt.def = 0;
		m_CachedSkillParamExt.hit = 0;

		// With no passive list, as before SetupPassiveSkill has run, the totals stay at zero and
		// the WithoutAcs caches are left as they were.
		if (m_passiveSkills == null)
		{
			return;
		}

		// すべてのパッシブを対象にする
		foreach (PassiveSkill passiveSkill in m_passiveSkills)
		{
			// スキル効果は基本的に加算。乗算になったらここに条件式
			m_CachedSkillParam.hp +=	passiveSkill.HpUpRate;
			m_CachedSkillParam.sp +=	passiveSkill.SpUpRate;
			m_CachedSkillParam.atk +=	passiveSkill.AtkUpRate;
			m_CachedSkillParam.def +=	passiveSkill.DefUpRate;
			m_CachedSkillParam.hit +=	passiveSkill.HitUpRate;
			// The cost reduction is the sum of SpOffRate minus the sum of SpLeakRate over every
			// passive, including accessory and town ones.
			m_CachedSkillParam.SpCostReductionRate+=	passiveSkill.SpOffRate;
			m_CachedSkillParam.SpCostReductionRate-=	passiveSkill.SpLeakRate;
			m_CachedSkillParamExt.hp +=	passiveSkill.HpUpValue;
			m_CachedSkillParamExt.sp +=	passiveSkill.SpUpValue;
			m_CachedSkillParamExt.atk +=	passiveSkill.AtkUpValue;
			m_CachedSkillParamExt.def +=	passiveSkill.DefUpValue;
			m_CachedSkillParamExt.hit +=	passiveSkill.HitUpValue;
		}

		// Only an upper cap of 1 applies, which keeps GetSPCostWithPassiveSkill from going below
		// 0; there is no lower bound. Example: SpOffRate 0.3 and 0.9 minus SpLeakRate 0.1 gives
		// 1.1, capped to 1.
		if (m_CachedSkillParam.SpCostReductionRate > 1)
		{
			m_CachedSkillParam.SpCostReductionRate = 1f;
		}



		// Wo/A
		m_CachedSkillParamWithoutAcs.hp = m_CachedSkillParam.hp;
		// The WithoutAcs caches start as copies of the full totals, and each accessory passive is
		// then subtracted. The result covers the card, weapon and town passives alone.
		// SpCostReductionRate is not copied.
		m_CachedSkillParamWithoutAcs.sp = m_CachedSkillParam.sp;
		m_CachedSkillParamWithoutAcs.atk = m_CachedSkillParam.atk;
		m_CachedSkillParamWithoutAcs.def = m_CachedSkillParam.def;
		m_CachedSkillParamWithoutAcs.hit = m_CachedSkillParam.hit;
		m_CachedSkillParamExtWithoutAcs.hp = m_CachedSkillParamExt.hp;
		m_CachedSkillParamExtWithoutAcs.sp = m_CachedSkillParamExt.sp;
		m_CachedSkillParamExtWithoutAcs.atk = m_CachedSkillParamExt.atk;
		m_CachedSkillParamExtWithoutAcs.def = m_CachedSkillParamExt.def;
		m_CachedSkillParamExtWithoutAcs.hit = m_CachedSkillParamExt.hit;

		// m_accessoryPassiveSkills is assigned in SetupPassiveSkill before this method is called.
		// It holds the same PassiveSkill objects that were also added to m_passiveSkills.
		foreach (PassiveSkill passiveSkillAcs in m_accessoryPassiveSkills)
		{
			m_CachedSkillParamWithoutAcs.hp -= passiveSkillAcs.HpUpRate;
			m_CachedSkillParamWithoutAcs.sp -= passiveSkillAcs.SpUpRate;
			m_CachedSkillParamWithoutAcs.atk -= passiveSkillAcs.AtkUpRate;
			m_CachedSkillParamWithoutAcs.def -= passiveSkillAcs.DefUpRate;
			m_CachedSkillParamWithoutAcs.hit -= passiveSkillAcs.HitUpRate;
			m_CachedSkillParamExtWithoutAcs.hp -=	passiveSkillAcs.HpUpValue;
			m_CachedSkillParamExtWithoutAcs.sp -=	passiveSkillAcs.SpUpValue;
			m_CachedSkillParamExtWithoutAcs.atk -=	passiveSkillAcs.AtkUpValue;
			m_CachedSkillParamExtWithoutAcs.def -=	passiveSkillAcs.DefUpValue;
			m_CachedSkillParamExtWithoutAcs.hit -=	passiveSkillAcs.HitUpValue;
		}
	}
	
	/// <summary>
	/// The same type serves both uses: in SkillParam the fields are fractional rates (0.1 adds 10%
	/// of the stat), in SkillParamExt they are flat amounts.
	/// </summary>
	[Serializable]
	public class SkillParamInfo
	{
		public float hp;
		public float sp;
		public float atk;
		public float def;
		public float hit;
		public float agi;
		public float SpCostReductionRate;
	}

	/// <summary>
	/// The ids are stored as decimal strings and parsed on every read. A non-numeric string makes
	/// ulong.Parse throw FormatException; the default "0" reads as 0.
	/// </summary>
	public ulong UeId { get{ return ulong.Parse( ueId );} set{ ueId = value.ToString();} }
	public ulong UcId { get{ return ulong.Parse( ucId );} set{ ucId = value.ToString();} }
	public ulong UwId { get{ return ulong.Parse( uwId );} set{ uwId = value.ToString();} }
	public ulong UaId { get{ return ulong.Parse( uaId );} set{ uaId = value.ToString();} }
	public int order { get{ return odrNo; } set{ odrNo = value; }}

	/// <summary>
	/// フォロワーパワー合算値
	/// </summary>
	/// <returns>The follower power.</returns>
	public int PowerNum
	{
		// basicPower weights each skilled stat by a per-weapon-type factor and scales the sum by a
		// rarity factor. Flat parts are then added for combo, leader skill, the second active
		// skill, card, weapon and accessory passives, followers and level. Weapon must be
		// non-null. Both basicPower and the total are rounded up only when they have a positive
		// fraction, so 123.2 becomes 124 while 123.0 stays 123.
		get
		{
			// むずい 
			float basicPower = BasePowerTable.data[ this.Card.powerRarity ] * 
				   (SkilledHP * BasePowerWeaponTable.data_hp[(int)this.Card.WeaponType] + 
				   SkilledSP * BasePowerWeaponTable.data_sp[(int)this.Card.WeaponType] +
				   SkilledAtk * BasePowerWeaponTable.data_attack[(int)this.Card.WeaponType] + 
				   SkilledDef * BasePowerWeaponTable.data_defence[(int)this.Card.WeaponType] + 
				   SkilledHit * BasePowerWeaponTable.data_critical[(int)this.Card.WeaponType]);
			// 計算結果の小数点以下が0より大きい場合は繰り上げる。
			basicPower = (basicPower - (int)basicPower > 0.0f) ? (int)basicPower + 1.0f : (int)basicPower;
			

			// 10/1以降。コンボスキルMAX 両方で+90000。一つでも+45000なんか変だな。 power_comboが入る予定ないのかな。
			float comboPower = 0f;
			// The loop bound is inclusive, so skillComboNum 2 adds table entries 0, 1 and 2 for
			// the card's power rarity.
			for( int i=0; i<=this.Card.skillComboNum; i++)
			{
				comboPower += ComboPowerTable.data_combo[ this.Card.powerRarity ][ i ];
			}

			// リーダースキルの積み重ね不可能。
			float leaderSkillPower_temporal = 0f;
			// Any learned leader skill adds the same single table value, however many are learned.
			if ( this.Card.lsLearned > 0 )
			{
				leaderSkillPower_temporal = LeaderSkillPowerTable.data;
			}

			// The rarity-based bonus applies only when the second active skill id is positive.
			float skill2power = (int)this.Card.asId2 > 0 ? Skill2PowerTable.data[ this.Card.powerRarity ] : 0;
			float passiveSkillPower = this.Card.ps1Power + this.Card.ps2Power + this.Card.ps3Power;
			float wepPassiveSkillPower = this.Weapon.wsPower1 + this.Weapon.wsPower2 + this.Weapon.wsPower3 + this.Weapon.wsPower4;
			float accessoryPower = this.Accessory.asPower1 + this.Accessory.asPower2 + this.Accessory.asPower3 + this.Accessory.asPower4;
				
			// Only non-null followers whose main skill accepts this card's weapon type count. Each
			// adds a value interpolated by level: nowLv is GetLv()+1, and above 10 the full
			// finPower is used. Example: inipower 100 and finpower 200 with GetLv 4 give nowLv 5
			// and 100 + 4 × 100 / 10 = 140; GetLv 10 gives nowLv 11 and 200.
			float backupFfollowersPower = 0f;
			foreach( var follower in this.FollowersInfo.fUnits )
			{
				if( follower == null ){ }
				// 該当するかを確認
				else 
				{
					// 武器が該当するかを確認
					if( !follower.FollowersInfo.myMainSkill.IsValidWeaponType( this.Card.WeaponType )){ continue; }
					float iniPower = follower.FollowersInfo.myMainSkill.mSkillInfo.inipower;
					float finPower = follower.FollowersInfo.myMainSkill.mSkillInfo.finpower;
					int nowLv = follower.FollowersInfo.myMainSkill.GetLv()+1;
					if( nowLv > 10 )
					{
						backupFfollowersPower += finPower;
					}
					else
					{
						backupFfollowersPower +=  iniPower + (nowLv - 1) * (finPower - iniPower)/10f;
					}
				}
			}

			// Level contributes one point per level above 1, so level 30 adds 29.
			float cardLevelPower = this.Card.lv - 1;
			float allPower = basicPower + comboPower + leaderSkillPower_temporal + skill2power + passiveSkillPower + backupFfollowersPower + cardLevelPower + wepPassiveSkillPower + accessoryPower;
			
			// 計算結果の小数点以下が0より大きい場合は繰り上げる。
			allPower = (allPower - (int)allPower > 0.0f) ? (int)allPower + 1.0f : (int)allPower;
			
			return (int)allPower;
		}
	}

	//指定された武器種でのフォロワーパワー
	public int GetPowerNumByWeapon( WeaponModel.Param tmpWeapon )
	{
		// Computes power with tmpWeapon in place of the equipped weapon. A null weapon gives 0,
		// and a weapon with the equipped weapon's UwId returns PowerNum unchanged.
		if ( tmpWeapon == null )
		{
			return 0;
		}
		else if ( tmpWeapon.UwId == UwId)
		{
			return PowerNum;
		}
		
		// HP and SP use SkilledHP and SkilledSP as they are, since no weapon stat feeds them. Atk,
		// Def and Hit swap the weapon by adding tmpWeapon's value and removing this.Weapon's, then
		// apply the skill rate, cast to int and add follower bonuses. Example: Atk 300,
		// tmpWeapon.atk 80, Weapon.atk 50 and rate 0.1 give 330 × 1.1 = 363 before followers.
		float basicPower = BasePowerTable.data[ this.Card.powerRarity ] * 
				   (SkilledHP * BasePowerWeaponTable.data_hp[(int)this.Card.WeaponType] + 
				   SkilledSP * BasePowerWeaponTable.data_sp[(int)this.Card.WeaponType] +
				   ((int)((Atk+tmpWeapon.atk-this.Weapon.atk) * (1.0f + SkillAddAtkRate)) + FollowersInfo.AddAtk) * BasePowerWeaponTable.data_attack[(int)this.Card.WeaponType] + 
				   ((int)((Def+tmpWeapon.def-this.Weapon.def) * (1.0f + SkillAddDefRate)) + FollowersInfo.AddDef) * BasePowerWeaponTable.data_defence[(int)this.Card.WeaponType] + 
				   ((int)((Hit+tmpWeapon.hit-this.Weapon.hit) * (1.0f + SkillAddHitRate)) + FollowersInfo.AddHit) * BasePowerWeaponTable.data_critical[(int)this.Card.WeaponType]);
		// 計算結果の小数点以下が0より大きい場合は繰り上げる。
		basicPower = (basicPower - (int)basicPower > 0.0f) ? (int)basicPower + 1.0f : (int)basicPower;
		

		// 10/1以降。コンボスキルMAX 両方で+90000。一つでも+45000なんか変だな。 power_comboが入る予定ないのかな。
		float comboPower = 0f;
		for( int i=0; i<=this.Card.skillComboNum; i++)
		{
			comboPower += ComboPowerTable.data_combo[ this.Card.powerRarity ][ i ];
		}
		
		// リーダースキルの積み重ね不可能。
		float leaderSkillPower_temporal = 0f;
		if ( this.Card.lsLearned > 0 )
		{
			leaderSkillPower_temporal = LeaderSkillPowerTable.data;
		}
		
		float skill2power = (int)this.Card.asId2 > 0 ? Skill2PowerTable.data[ this.Card.powerRarity ] : 0;
		float passiveSkillPower = this.Card.ps1Power + this.Card.ps2Power + this.Card.ps3Power;

		// Only the weapon passive power comes from tmpWeapon. The card passives, accessory, combo,
		// leader, level and follower parts are computed as in PowerNum.
		float wepPassiveSkillPower = tmpWeapon.wsPower1 + tmpWeapon.wsPower2 + tmpWeapon.wsPower3 + tmpWeapon.wsPower4;

		float accessoryPower = this.Accessory.asPower1 + this.Accessory.asPower2 + this.Accessory.asPower3 + this.Accessory.asPower4;
		
		float backupFfollowersPower = 0f;
		foreach( var follower in this.FollowersInfo.fUnits )
		{
			if( follower == null ){ }
			// 該当するかを確認
			else 
			{
				// 武器が該当するかを確認
				if( !follower.FollowersInfo.myMainSkill.IsValidWeaponType( this.Card.WeaponType )){ continue; }
				float iniPower = follower.FollowersInfo.myMainSkill.mSkillInfo.inipower;
				float finPower = follower.FollowersInfo.myMainSkill.mSkillInfo.finpower;
				int nowLv = follower.FollowersInfo.myMainSkill.GetLv()+1;
				if( nowLv > 10 )
				{
					backupFfollowersPower += finPower;
				}
				else
				{
					backupFfollowersPower +=  iniPower + (nowLv - 1) * (finPower - iniPower)/10f;
				}
			}
		}

		float cardLevelPower = this.Card.lv - 1;
		float allPower = basicPower + comboPower + leaderSkillPower_temporal + skill2power + passiveSkillPower + backupFfollowersPower + cardLevelPower + wepPassiveSkillPower + accessoryPower;
		
		// 計算結果の小数点以下が0より大きい場合は繰り上げる。
		allPower = (allPower - (int)allPower > 0.0f) ? (int)allPower + 1.0f : (int)allPower;
		
		return (int)allPower;
	}

	//Private method

	// 計算式が分かるようにパワー算出用のプロパティを切り分ける
	// コンボスキルのパワー取得
	private float ComboPowerV
	{
		// ComboPowerV through WepPassiveSkillPowerV each compute one addend of PowerNum with the
		// same formula, so GetPowerNumByAccessory can assemble the score from named parts.
		get
		{
			float comboPower = 0f;
			for( int i = 0; i <= this.Card.skillComboNum; i++ )
			{
				comboPower += ComboPowerTable.data_combo[ this.Card.powerRarity ][ i ];
			}

			return comboPower;
		}
	}

	// リーダースキルパワー取得
	private float LeaderSkillPowerV
	{
		// A single flat table value when any leader skill is learned, otherwise 0.
		get
		{
			float leaderSkillPowerTemporal = 0f;
			if( this.Card.lsLearned > 0 )
			{
				leaderSkillPowerTemporal = LeaderSkillPowerTable.data;
			}

			return leaderSkillPowerTemporal;
		}
	}

	// 家来パワー取得
	private float RetinuePowerV
	{
		// Uses the same follower interpolation as PowerNum: non-null followers whose main skill
		// accepts the weapon type, with finPower once nowLv exceeds 10.
		get
		{
			float retinuePower = 0f;
			foreach( var follower in this.FollowersInfo.fUnits )
			{
				if( follower == null ) { }
				// 該当するかを確認
				else
				{
					// 武器が該当するかを確認
					if( !follower.FollowersInfo.myMainSkill.IsValidWeaponType( this.Card.WeaponType ) ){ continue; }
					float iniPower = follower.FollowersInfo.myMainSkill.mSkillInfo.inipower;
					float finPower = follower.FollowersInfo.myMainSkill.mSkillInfo.finpower;
					int nowLv = follower.FollowersInfo.myMainSkill.GetLv() + 1;
					if( nowLv > 10 )
					{
						retinuePower += finPower;
					}
					else
					{
						retinuePower +=  iniPower + (nowLv - 1) * (finPower - iniPower) / 10f;
					}
				}
			}

			return retinuePower;
		}
	}

	// 2枠スキルパワー取得
	private float Skill2PowerV
	{
		get
		{
			return (int)this.Card.asId2 > 0 ? Skill2PowerTable.data[ this.Card.powerRarity ] : 0;
		}
	}

	// レベルパワー取得
	private float LevelPowerV
	{
		get
		{
			return this.Card.lv - 1;
		}
	}

	// パッシブスキルパワー取得（カード）
	private float PassiveSkillPowerV
	{
		get
		{
			return this.Card.ps1Power + this.Card.ps2Power + this.Card.ps3Power;
		}
	}

	// パッシブスキルパワー取得（武器）
	private float WepPassiveSkillPowerV
	{
		get
		{
			return this.Weapon.wsPower1 + this.Weapon.wsPower2 + this.Weapon.wsPower3 + this.Weapon.wsPower4;
		}
	}

	//指定されたアクセサリでのフォロワーパワー
	public int GetPowerNumByAccessory( AccessoryModel.Param accessory )
	{
		// Computes power with the given accessory in place of the equipped one; every other part
		// matches PowerNum. basicPower is still rounded up on its own before the parts are summed.
		float basicPower = BasePowerTable.data[ this.Card.powerRarity ] * 
				   (SkilledHP * BasePowerWeaponTable.data_hp[(int)this.Card.WeaponType] + 
				    SkilledSP * BasePowerWeaponTable.data_sp[(int)this.Card.WeaponType] +
				   SkilledAtk * BasePowerWeaponTable.data_attack[(int)this.Card.WeaponType] + 
				   SkilledDef * BasePowerWeaponTable.data_defence[(int)this.Card.WeaponType] + 
				   SkilledHit * BasePowerWeaponTable.data_critical[(int)this.Card.WeaponType]);
		// 計算結果の小数点以下が0より大きい場合は繰り上げる。
		basicPower = (basicPower - (int)basicPower > 0.0f) ? (int)basicPower + 1.0f : (int)basicPower;

		// コンボスキルのポイントを取得
		float comboPower = ComboPowerV;

		// リーダースキルのポイントを取得
		float leaderSkillPowerTemporal = LeaderSkillPowerV;

		// 2枠スキルのポイントを取得
		float skill2power = Skill2PowerV;

		// パッシブスキルのポイントを取得
		float passiveSkillPower = PassiveSkillPowerV;

		// 相棒のポイントを取得
		float backupFfollowersPower = RetinuePowerV;


		// レベルのポイントを取得
		float cardLevelPower = LevelPowerV;

		// 武器のパッシブスキルのポイントを取得
		float wepPassiveSkillPower = WepPassiveSkillPowerV;

		// The accessory term comes straight from the argument, with 0 for null rather than the
		// Accessory placeholder.
		float accessoryPower = accessory != null ?  (accessory.asPower1 + accessory.asPower2 + accessory.asPower3 + accessory.asPower4) : 0;

		// 計算式に基づいて算出
		float allPower = basicPower + comboPower + leaderSkillPowerTemporal + skill2power + passiveSkillPower + backupFfollowersPower + cardLevelPower + wepPassiveSkillPower + accessoryPower;
		// CeilToInt rounds the total up, which for positive fractions gives the same result as the
		// explicit rounding in PowerNum.
		return UnityEngine.Mathf.CeilToInt( allPower );
	}

	//基本　　ファーストパーティ系
	public static void SetPowerNum( GameObject obj, bool isTeam, int num, int diff = 0 )
	{
		// Shows a power number on obj, which needs children power_team and power_unit, each with a
		// num label. isTeam picks which child is visible and gets the number. A null obj does
		// nothing.
		if (obj == null )
		{
			return;
		}


		GameObject power_team = obj.transform.FindChild("power_team").gameObject;
		GameObject power_unit = obj.transform.FindChild("power_unit").gameObject;
		
		UILabel numLabel = null;
		
		//チームの強さ
		if (isTeam)
		{
			if (power_team.activeSelf == false)
			{
				power_team.SetActive(true);
			}
			if (power_unit.activeSelf)
			{
				power_unit.SetActive(false);
			}
			
			numLabel = power_team.transform.FindChild("num").GetComponent<UILabel>();
		}
		//フォロワー単体の強さ
		else
		{
			if (power_team.activeSelf == true)
			{
				power_team.SetActive(false);
			}
			if (power_unit.activeSelf == false)
			{
				power_unit.SetActive(true);
			}
			
			numLabel = power_unit.transform.FindChild("num").GetComponent<UILabel>();
		}
		numLabel.text = "" + num;
		


		// A non-zero diff shows a floating delta label; diff 0 leaves any existing delta label as
		// it is.
		if (diff != 0)
		{
			// The delta label is a direct child named diff. It is reused if still present;
			// otherwise it is cloned from numLabel's object and renamed so the next call can find
			// it once it is parented below.
			Transform transDiff = obj.transform.Find("diff");
			if (transDiff == null)
			{
				transDiff = (UnityEngine.Object.Instantiate(numLabel.gameObject) as GameObject).transform;
				transDiff.gameObject.name = "diff";
			}
			transDiff.parent = obj.transform;
			transDiff.localPosition = numLabel.transform.localPosition;
			transDiff.localScale = Vector3.one;
			// Stopping any running tween first makes a repeated call restart the motion from
			// numLabel's position instead of stacking two moves.
			iTween.Stop(transDiff.gameObject);
			UILabel label = transDiff.GetComponent<UILabel>();
			label.fontSize = 30;
			label.effectStyle = UILabel.Effect.Outline;
			
			Vector3 pos = numLabel.transform.localPosition;
			// A positive diff is yellow with a plus sign and drifts 30 units up, so 120 shows
			// "+120". A negative diff is green, already carries its minus sign, and drifts 30
			// units down.
			if (diff > 0)
			{
				label.color = Color.yellow;
				pos += Vector3.up * 30f;
				label.text = "+" + diff;
			}
			else
			{
				label.color = Color.green;
				pos -= Vector3.up * 30f;
				label.text = "" + diff;
			}
			// The one-second local move ends by destroying the label, so a later call creates a
			// fresh one.
			iTween.MoveTo(transDiff.gameObject,iTween.Hash(
				"position",	pos,
				"time",		1,
				"islocal",	true,
				"oncomplete",(System.Action)(()=>{ UnityEngine.Object.Destroy(transDiff.gameObject); }))
			);
		}
		
	}

	/// <summary>
	/// Collects the entries in fInfos whose UserCardId is this unit's UcId, sorts them by orderId
	/// and passes them to FollowersInfo.Setup. The third argument is true when any entry names this
	/// unit's UcId as its RetinueCardId. fInfos must be non-null.
	/// </summary>
	public void SetupRetinueParam( List<RetinueModel.Param> fInfos  )
	{
		IOrderedEnumerable<RetinueModel.Param> orderedRetinueModelParam = from fparam in fInfos where fparam.UserCardId == UcId orderby fparam.orderId select fparam;

		// リストへの変換
		List<RetinueModel.Param> retinueRideInfos = orderedRetinueModelParam.ToList();

		// 従者乗り換え中かチェックする
		List<RetinueModel.Param> checkList = fInfos.FindAll( (RetinueModel.Param fparam) => {return fparam.RetinueCardId == UcId; });

		// 従者乗り換え中はポイントを上げない
		FollowersInfo.Setup( this, retinueRideInfos, ( checkList.Count > 0 ) );
	}
	//----

	// アクセサリーを除いた状態での補正値
	public CardModel.Param GetAccessoryAddParameter( AccessoryModel.Param accessory )
	{
		// Returns how much the given accessory adds to each stat. It takes the stats computed with
		// the without-accessory skill totals plus that accessory's passives, and subtracts the
		// without-accessory stats. Followers are left out of both sides. A null accessory, or one
		// with uaId "0", returns zero hp, sp, atk, def and hit.
		CardModel.Param param = new CardModel.Param();

		SkillParamInfo tmpSkillParam = new SkillParamInfo();
		SkillParamInfo tmpSkillParamExt = new SkillParamInfo();

		param.hp = 0;
		param.sp = 0;
		param.atk = 0;
		param.def = 0;
		param.hit = 0;

		if( accessory == null || accessory.uaId == "0" )
		{
			return param;
		}

		// Starting from the WithoutAcs totals removes the equipped accessory's own passives before
		// the candidate's are added.
		tmpSkillParam.hp = SkillAddHPWithoutAcsRate;
		tmpSkillParam.sp = SkillAddSPWithoutAcsRate;
		tmpSkillParam.atk = SkillAddAtkWithoutAcsRate;
		tmpSkillParam.def = SkillAddDefWithoutAcsRate;
		tmpSkillParam.hit = SkillAddHitWithoutAcsRate;
		tmpSkillParamExt.hp = SkillAddHPWithoutAcsValue;
		tmpSkillParamExt.sp = SkillAddSPWithoutAcsValue;
		tmpSkillParamExt.atk = SkillAddAtkWithoutAcsValue;
		tmpSkillParamExt.def = SkillAddDefWithoutAcsValue;
		tmpSkillParamExt.hit = SkillAddHitWithoutAcsValue;


		List<PassiveSkill> accessoryPassiveSkills = AccessoryModel.GetAccessoryPassiveSkillList( accessory );

		foreach( PassiveSkill passiveSkillAcs in accessoryPassiveSkills )
		{
			tmpSkillParam.hp += passiveSkillAcs.HpUpRate;
			tmpSkillParam.sp += passiveSkillAcs.SpUpRate;
			tmpSkillParam.atk += passiveSkillAcs.AtkUpRate;
			tmpSkillParam.def += passiveSkillAcs.DefUpRate;
			tmpSkillParam.hit += passiveSkillAcs.HitUpRate;
			tmpSkillParamExt.hp += passiveSkillAcs.HpUpValue;
			tmpSkillParamExt.sp += passiveSkillAcs.SpUpValue;
			tmpSkillParamExt.atk += passiveSkillAcs.AtkUpValue;
			tmpSkillParamExt.def += passiveSkillAcs.DefUpValue;
			tmpSkillParamExt.hit += passiveSkillAcs.HitUpValue;
		}

		// 修正 小数を無効化
		param.hp = (XorInt)(HP + Util.DtoI( (double)HP * (double)tmpSkillParam.hp + (double)tmpSkillParamExt.hp ));
		param.sp = (XorInt)(SP + Util.DtoI( (double)SP * (double)tmpSkillParam.sp + (double)tmpSkillParamExt.sp ));
		param.atk = (XorInt)Util.DtoI( (double)(Atk* ( 1.0 + tmpSkillParam.atk ))  + (double)tmpSkillParamExt.atk );
		param.def = (XorInt)Util.DtoI( (double)(Def * ( 1.0 + tmpSkillParam.def ) ) + (double)tmpSkillParamExt.def );
		param.hit = (XorInt)Util.DtoI( (double)(Hit * ( 1.0 + tmpSkillParam.hit ) ) + (double)tmpSkillParamExt.hit );
		// tmpSkillParam.agi and tmpSkillParamExt.agi are not set above, so this side of the agi
		// calculation uses a zero rate and value.
		param.agi = (XorInt)Util.DtoI( (double)(Agi * ( 1.0 + tmpSkillParam.agi ) ) + (double)tmpSkillParamExt.agi );

		// Subtracting the without-accessory stats leaves only the candidate accessory's effect.
		param.hp -= (XorInt)SkilledHPWithoutAcs;
		param.sp -= (XorInt)SkilledSPWithoutAcs;
		param.atk -= (XorInt)SkilledAtkWithoutAcs;
		param.def -= (XorInt)SkilledDefWithoutAcs;
		param.hit -= (XorInt)SkilledHitWithoutAcs;
		param.agi -= (XorInt)SkilledAgiWithoutAcs;

		return param;

	}




	/// <summary>
	/// Created lazily on first read with this Param as owner, so it exists before SetupRetinueParam
	/// fills it. Assigning null makes the next read create a fresh one.
	/// </summary>
	public RetinueParamInfo FollowersInfo
	{
		get
		{
			if( m_CachedFollowersInfo == null )
			{
				m_CachedFollowersInfo = new RetinueParamInfo( this );
			}
			return m_CachedFollowersInfo;
		}
		set{m_CachedFollowersInfo = value;}
	}

	public CardModel.Param Card { get{ return m_CachedCard; 	} 	set{ m_CachedCard = value;	 } }
	/// <summary>
	/// Assigning null, or a weapon with wId -1, stores the default weapon for the card's
	/// WeaponType, so Card should be assigned before Weapon. With no Card set, a null is stored as
	/// null and a -1 weapon is kept.
	/// </summary>
	public WeaponModel.Param Weapon
	{
		get
		{
				return m_CachedWeapon;
		}	  	
		set
		{
			WeaponModel.Param param = value;
			if(param == null)
			{
				if(this.Card != null)
				{
					param = WeaponModel.GetDefaultWeapon(this.Card.WeaponType);
				}
			}
			else if (param.wId == -1 && this.Card != null)
			{
				param = WeaponModel.GetDefaultWeapon(this.Card.WeaponType);
			}
				m_CachedWeapon = param;
		}
	}


	// もし装備していない場合は、加算されないようにする
	public AccessoryModel.Param Accessory
	{
		// With nothing equipped, each read returns a new placeholder with aId 0, so changes made
		// to it are not kept and callers never receive null.
		get
		{
			if(m_CachedAccessory != null)
			{
				return m_CachedAccessory;
			}

			AccessoryModel.Param param = new AccessoryModel.Param();
			param.aId = 0;
			return param;
		}	  	
		set{ m_CachedAccessory = value;	 }
	}

	public int Level        { get { return Card.level; } }
	public string Name      { get { return Card.name; } }
	public string FullName  { get { return Card.FullName; } }
	
	//基本
	public int HP     { get { return Util.DtoI( ((int)Card.hp + (int)Card.addHp) * (1.0 + TownAddHPRate) );} }
	/// <summary>
	/// HP and SP are the card base plus additions, scaled by the town rate; no weapon stat is
	/// included. Example: hp 1000 and addHp 200 with TownParam.hp 15 give 1200 × 1.15 = 1380 before
	/// Util.DtoI.
	/// </summary>
	public int SP     { get { return Util.DtoI( ((int)Card.sp + (int)Card.addSp ) * (1.0 + TownAddSPRate));} }
	
	//武器媒体
	public int Atk  { get{ return Util.DtoI( ( ( int)Card.atk + (int)Card.addAtk + Weapon.attack) * (1.0 + TownAddAtkRate )) ;} }
	/// <summary>
	/// Atk, Def, Hit and Agi add the weapon's stat before the town rate. Example: atk 100, addAtk
	/// 20 and weapon attack 30 with TownParam.atk 10 give 150 × 1.1 = 165 before Util.DtoI.
	/// </summary>
	public int Def  { get{ return Util.DtoI( ( ( int)Card.def + (int)Card.addDef + Weapon.defense ) * (1.0 + TownAddDefRate )) ;} }
	public int Hit  { get{ return Util.DtoI( ( ( int)Card.hit + (int)Card.addHit + Weapon.hit ) * (1.0 + TownAddHitRate )) ;} }
	public int Agi  { get{ return Util.DtoI( ( ( int)Card.agi + (int)Card.addAgi + Weapon.agi ) * (1.0 + TownAddAgiRate )) ; } }
	

	//SkillAdd
	public int SkilledHP    { get { return UnityEngine.Mathf.Max(1, HP  + Util.DtoI((double)HP * (double)SkillAddHPRate + (double)SkillAddHPValue) + FollowersInfo.AddHp); } }
	/// <summary>
	/// Skilled values apply the passive rate and flat value to the town-scaled stat, then add
	/// follower bonuses. HP and SP are floored at 1, the others at 0. Example: Atk 165, rate 0.2,
	/// value 5 and follower AddAtk 10 give about 165 × 1.2 + 5 = 203, then 213.
	/// </summary>
	public int SkilledSP    { get { return UnityEngine.Mathf.Max(1, SP  + Util.DtoI((double)SP * (double)SkillAddSPRate + (double)SkillAddSPValue) + FollowersInfo.AddSp); } }
	public int SkilledAtk   { get { 
				return Mathf.Max(0, Util.DtoI(Atk * ( 1.0 + SkillAddAtkRate ) + (double)SkillAddAtkValue ) + FollowersInfo.AddAtk); } }
	public int SkilledDef   { get { 
				return Mathf.Max(0, Util.DtoI(Def * ( 1.0 + SkillAddDefRate ) + (double)SkillAddDefValue ) + FollowersInfo.AddDef); } }
	public int SkilledHit   { get { 
				return Mathf.Max(0, Util.DtoI(Hit * ( 1.0 + SkillAddHitRate ) + (double)SkillAddHitValue  ) + FollowersInfo.AddHit); } }
	public int SkilledAgi   { get { 
				return Mathf.Max(0, Util.DtoI(Agi * ( 1.0 + SkillAddAgiRate ) + (double)SkillAddAgiValue ) + FollowersInfo.AddAgi); } }

	/// <summary>
	/// The WithoutAcs versions use the totals with accessory passives removed, add no follower
	/// bonus and apply no floor. GetAccessoryAddParameter subtracts them.
	/// </summary>
	public int SkilledHPWithoutAcs    { get { return HP  + Util.DtoI((double)HP * (double)SkillAddHPWithoutAcsRate+SkillAddHPWithoutAcsValue); } }
	public int SkilledSPWithoutAcs    { get { return SP  + Util.DtoI((double)SP * (double)SkillAddSPWithoutAcsRate+SkillAddSPWithoutAcsValue); } }
	public int SkilledAtkWithoutAcs   { get { return Util.DtoI(Atk * ( 1.0 + SkillAddAtkWithoutAcsRate ) + SkillAddAtkWithoutAcsValue ); } }
	public int SkilledDefWithoutAcs   { get { return Util.DtoI(Def * ( 1.0 + SkillAddDefWithoutAcsRate ) + SkillAddDefWithoutAcsValue ); } }
	public int SkilledHitWithoutAcs   { get { return Util.DtoI(Hit * ( 1.0 + SkillAddHitWithoutAcsRate ) + SkillAddHitWithoutAcsValue ); } }
	public int SkilledAgiWithoutAcs   { get { return Util.DtoI(Agi * ( 1.0 + SkillAddAgiWithoutAcsRate ) + SkillAddAgiWithoutAcsValue ); } }	
	
	//底力用
	
	public int ExceedHP( int exceed )
	{
		
		// Exceed* add exceed points to the base before the town rate, then apply the skill rate
		// and value as the Skilled getters do, but without follower bonuses. HP and SP floor at 1,
		// the rest at 0.
		int hp = Util.DtoI(((int)Card.hp + (int)Card.addHp + exceed) * (1.0 + TownAddHPRate));
		return UnityEngine.Mathf.Max(1, hp + Util.DtoI((double)hp * (double) SkillAddHPRate + SkillAddHPValue) );
	} 

	public int ExceedSP( int exceed )
	{
		int sp = Util.DtoI(((int)Card.sp + (int)Card.addSp + exceed) * (1.0 + TownAddSPRate));
		return UnityEngine.Mathf.Max(1, sp + Util.DtoI((double)sp * (double)SkillAddSPRate + SkillAddSPValue) );
	}
	
	/// <summary>
	/// The inner Util.DtoI converts the town-scaled stat before the skill rate applies. This is the
	/// same two-step order as Atk followed by SkilledAtk.
	/// </summary>
	public int ExceedAtk( int exceed )
	{
		return Mathf.Max(0, Util.DtoI(Util.DtoI(((int)Card.atk + (int)Card.addAtk + Weapon.attack + exceed)*(1.0 + TownAddAtkRate))*(1.0 + SkillAddAtkRate) +  SkillAddAtkValue ) );
	}
	
	public int ExceedDef( int exceed )
	{
		return Mathf.Max(0, Util.DtoI( Util.DtoI( ((int)Card.def + (int)Card.addDef + Weapon.defense + exceed)*(1.0 + TownAddDefRate))*( 1.0 + SkillAddDefRate)   +  SkillAddDefValue ) );
	}
	
	public int ExceedHit( int exceed )
	{
		return Mathf.Max(0, Util.DtoI( Util.DtoI( ((int)Card.hit + (int)Card.addHit + Weapon.hit + exceed)*(1.0 + TownAddHitRate))*(1.0 + SkillAddHitRate)  +  SkillAddHitValue  ) );
	}
	
	public int ExceedAgi( int exceed )
	{
		return Mathf.Max(0, Util.DtoI( Util.DtoI( ((int)Card.agi + (int)Card.addAgi + Weapon.agi + exceed)*(1.0 + TownAddAgiRate))*(1.0 + SkillAddAgiRate)  +  SkillAddAgiValue  ) );
	}



	//TownAdd
	public int TownAddHP    { get { return Util.Ftoi(PreTownAddHP - ((int)Card.hp + (int)Card.addHp)); } }
	/// <summary>
	/// TownAdd* is the part added by the town rate alone: the scaled stat minus the unscaled one,
	/// for example 1380 − 1200 = 180.
	/// </summary>
	public int PreTownAddHP { get { return Util.DtoI(((int)Card.hp + (int)Card.addHp) * (1.0 + TownAddHPRate)); } }
	
	public int TownAddSP    { get { return Util.Ftoi(PreTownAddSP - ((int)Card.sp + (int)Card.addSp)); } }
	public int PreTownAddSP { get { return Util.DtoI(((int)Card.sp + (int)Card.addSp) * (1.0 + TownAddSPRate)); } }
	
	public int TownAddAtk    { get { return Util.Ftoi(PreTownAddAtk - ((int)Card.atk + (int)Card.addAtk + Weapon.attack)); } }
	public int PreTownAddAtk { get { return Util.DtoI( ( (int)Card.atk + (int)Card.addAtk + Weapon.attack) * (1.0 + TownAddAtkRate) ) ; } }
	
	public int TownAddDef    { get { return Util.Ftoi(PreTownAddDef - ((int)Card.def + (int)Card.addDef + Weapon.defense)); } }
	public int PreTownAddDef { get { return Util.DtoI( ( (int)Card.def + (int)Card.addDef + Weapon.defense) * (1.0 + TownAddDefRate) ) ; } }
	
	public int TownAddHit    { get { return Util.Ftoi(PreTownAddHit - ((int)Card.hit + (int)Card.addHit + Weapon.hit)); } }
	public int PreTownAddHit { get { return Util.DtoI( ( (int)Card.hit + (int)Card.addHit + Weapon.hit) * (1.0 + TownAddHitRate) ) ; } }
	
	public int TownAddAgi    { get { return Util.Ftoi(PreTownAddAgi - ((int)Card.agi + (int)Card.addAgi + Weapon.agi)); } }
	public int PreTownAddAgi { get { return Util.DtoI( ( (int)Card.agi + (int)Card.addAgi + Weapon.agi) * (1.0 + TownAddAgiRate) ) ; } }
	

	//TownRates
	public float TownAddHPRate  { get { return TownParam.hp / 100f; } }
	/// <summary>
	/// Town percentages become fractions here, so 15 becomes 0.15. Each access rebuilds TownParam.
	/// </summary>
	public float TownAddSPRate  { get { return TownParam.sp / 100f; } }
	
	public float TownAddAtkRate { get { return TownParam.atk / 100f; } }
	public float TownAddDefRate { get { return TownParam.def / 100f; } }
	public float TownAddHitRate { get { return TownParam.hit / 100f; } }
	public float TownAddAgiRate { get { return TownParam.agi / 100f; } }
	
	
	//SkillAdd
	public int SkillAddHP  { get { return Util.DtoI(HP * SkillAddHPRate); } }
	/// <summary>
	/// SkillAddHP and SkillAddSP count only the rate part of the skill bonus; the flat SkillAdd
	/// values are left out.
	/// </summary>
	public int SkillAddSP  { get { return Util.DtoI(SP * SkillAddSPRate); } }
	
	/// <summary>
	/// Atk, Def, Hit and Agi include the flat value. Example: Atk 165 with rate 0.2 and value 5
	/// gives 203 − 165 = 38.
	/// </summary>
	public int SkillAddAtk     { get { return PreSkillAddAtk - Atk; } }
	private int PreSkillAddAtk { get { return Util.DtoI(Atk * (1.0 + SkillAddAtkRate) + SkillAddAtkValue); } }
	
	public int SkillAddDef     { get { return PreSkillAddDef - Def; } }
	private int PreSkillAddDef { get { return Util.DtoI(Def * (1.0 + SkillAddDefRate) + SkillAddDefValue); } }
	
	public int SkillAddHit     { get { return PreSkillAddHit - Hit; } }
	private int PreSkillAddHit { get { return Util.DtoI(Hit * (1.0 + SkillAddHitRate) + SkillAddHitValue); } }

	public int SkillAddAgi     { get { return PreSkillAddAgi - Agi; } }
	private int PreSkillAddAgi { get { return Util.DtoI(Agi * (1.0 + SkillAddAgiRate) + SkillAddAgiValue); } }
	

	//SkillRates
	public float SkillAddHPRate  { get { return SkillParam.hp; } }
	/// <summary>
	/// These read the caches filled by SetupParameterFromPassiveSkill, so they reflect the last
	/// SetupPassiveSkill call.
	/// </summary>
	public float SkillAddSPRate  { get { return SkillParam.sp; } }
	
	public float SkillAddAtkRate { get { return SkillParam.atk; } }
	public float SkillAddDefRate { get { return SkillParam.def; } }
	public float SkillAddHitRate { get { return SkillParam.hit; } }
	public float SkillAddAgiRate { get { return SkillParam.agi; } }
		
	public float SkillAddHPValue  { get { return SkillParamExt.hp; } }
	public float SkillAddSPValue  { get { return SkillParamExt.sp; } }
	
	public float SkillAddAtkValue { get { return SkillParamExt.atk; } }
	public float SkillAddDefValue { get { return SkillParamExt.def; } }
	public float SkillAddHitValue { get { return SkillParamExt.hit; } }
	public float SkillAddAgiValue { get { return SkillParamExt.agi; } }
	

	//SkillRates
	public float SkillAddHPWithoutAcsRate  { get { return SkillParamWithoutAcs.hp; } }
	/// <summary>
	/// Same as above, but read from the caches with accessory passives removed.
	/// </summary>
	public float SkillAddSPWithoutAcsRate  { get { return SkillParamWithoutAcs.sp; } }
	
	public float SkillAddAtkWithoutAcsRate { get { return SkillParamWithoutAcs.atk; } }
	public float SkillAddDefWithoutAcsRate { get { return SkillParamWithoutAcs.def; } }
	public float SkillAddHitWithoutAcsRate { get { return SkillParamWithoutAcs.hit; } }
	public float SkillAddAgiWithoutAcsRate { get { return SkillParamWithoutAcs.agi; } }
	
	public float SkillAddHPWithoutAcsValue  { get { return SkillParamExtWithoutAcs.hp; } }
	public float SkillAddSPWithoutAcsValue  { get { return SkillParamExtWithoutAcs.sp; } }
	
	public float SkillAddAtkWithoutAcsValue { get { return SkillParamExtWithoutAcs.atk; } }
	public float SkillAddDefWithoutAcsValue { get { return SkillParamExtWithoutAcs.def; } }
	public float SkillAddHitWithoutAcsValue { get { return SkillParamExtWithoutAcs.hit; } }
	public float SkillAddAgiWithoutAcsValue { get { return SkillParamExtWithoutAcs.agi; } }
	
	//陣形SPコスト減少スキル
	public float SkillSpCostReductionRate { get { return SkillParam.SpCostReductionRate; } }

	//陣形SPコスト減少スキルかどうか
	public bool SkillIsSpCostResuction
	{
		// True only for a positive net reduction. A zero rate, or a net negative rate from leak
		// passives, gives false.
		get 
		{
			return (SkillSpCostReductionRate > 0);
		}
	}

	
	/// <summary>
	/// True when any of the five rates is positive; agi and the flat values are not considered.
	/// </summary>
	public bool isSkilledTotalParam
	{
		get { return SkillAddHPRate     > 0f || SkillAddSPRate  > 0f || SkillAddAtkRate > 0 || SkillAddDefRate > 0 || SkillAddHitRate > 0;  } 
	}
	
	/// <summary>
	/// Sums the town-scaled stats without agi. TotalParam ignores skills and followers, while
	/// SkilledTotalParam includes them.
	/// </summary>
	public int TotalParam 
	{
		get { return HP + SP + Atk + Def + Hit; } 
	}
	
	public int SkilledTotalParam
	{
		get 
		{
			return SkilledHP + SkilledSP + SkilledAtk + SkilledDef + SkilledHit;
		}
	}

	/// <summary>
	/// A unit is valid only with a Card, a Weapon and a positive card id.
	/// </summary>
	public bool IsValid()
	{
		return (Card != null && Weapon != null && Card.cId > 0 );
	}
	
	public bool IsInTheDeck()
	{
		// Checks every regular deck plus the PvP deck. Null or empty decks are skipped, so a null
		// pvp_deck is simply passed over.
		List<DeckModel.Param> decks = new List<DeckModel.Param>();
		decks.AddRange(GlobalDataManager.I.m_Player.decks);
		decks.Add(GlobalDataManager.I.m_Player.pvp_deck);
		
		foreach (DeckModel.Param deck in decks)
		{
			if ( deck == null || deck.units.Count == 0)
			{
				continue;
			}
			else
			{
				// order==-1は装備してないって意味
				// PlayerPrefから取得するのでこの作りに
				UnitModel.Param unit = deck.units.Find(u => u.UcId == this.UcId);
				
				// Find returns the first unit with this UcId, and it counts only when its order is
				// not -1. The first deck where it is placed returns true.
				if (unit != null && unit.order != -1)
				{
				
					return true;
				}
			}
		}
		return false;
	}

	//	主人公（ライヒアルト、タマラ、ユノ、ジュリアン）の場合はtrue
	public bool IsProtagonist()
	{
		// True only when no raw follower skill info is present and the card id is one of four
		// fixed ids.
		bool isProtagonist = FollowersInfo.fRawSkillInfos.Count == 0
			&& (this.Card.cId == 10100000 // ライヒアルト
				|| this.Card.cId == 10100440 // タマラ
				|| this.Card.cId == 20600000 // ユノ
				|| this.Card.cId == 10101560 // ジュリアン
			);

		return isProtagonist;
	}

	}

}
