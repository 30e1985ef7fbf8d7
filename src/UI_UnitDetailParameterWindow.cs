/*
 * Shows a unit's name, tribes and stats in one of two layouts, chosen by Setup's isMine flag. For
 * the player's own unit, it moves and resizes the window, shows the mine section and fills one
 * UI_UnitDetailParameterItem per stat with base, weapon, town and skill parts plus a total. For a
 * helper unit, it shows only totals, coloured by whether the skill bonus is positive. It fills the
 * skill texts through a UI_UnitDetailSkillWindow when one is assigned, or directly into its own
 * labels otherwise. InitParam blanks the texts Setup writes, so a reused window shows nothing
 * stale until Setup runs.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

public class UI_UnitDetailParameterWindow : MonoBehaviour {
    [SerializeField]
    public UISprite bg;
    [SerializeField] private UILabel m_LabelName;
    [SerializeField] private UILabel m_LabelNickName;
    [SerializeField] public GameObject loveRoot;
    [SerializeField] private GameObject mineRoot;
    [SerializeField] private GameObject helperRoot;
    [SerializeField] private GameObject costRoot;

    /// <summary>
    /// One row per ParameterType, indexed by the enum value. The inspector order must therefore be
    /// HP, SP, Atk, Def, Hit, Agi, and Max (6) gives the length.
    /// </summary>
    [SerializeField] private UI_UnitDetailParameterItem[] parameters = new UI_UnitDetailParameterItem[(int)ParameterType.Max];

    [SerializeField]
    private UI_UnitDetailSkillWindow m_HelperDetaillSkillWindow;

    [SerializeField] private UILabel m_LabelTribe;
    /// <summary>
    /// Helper-layout total labels, indexed the same way as parameters.
    /// </summary>
    [SerializeField] private UILabel[] helperValues = new UILabel[(int)ParameterType.Max];

    [SerializeField] private UISprite m_SpriteEvoPotential;
    [SerializeField] private UILabel helperLeaderSkillName;
    [SerializeField] private UILabel helperLeaderSkillDesc;
    [SerializeField] private UILabel helperActionSkillName1;
    [SerializeField] private UILabel helperActionSkillDesc1;
    [SerializeField] private UILabel helperActionSkillName2;
    [SerializeField] private UILabel helperActionSkillDesc2;
    [SerializeField] private UILabel helperFollowerSkillName;
    [SerializeField] private UILabel helperFollowerSkillDesc;
    [SerializeField] private UILabel helperFollowerSkillLevel;

    [SerializeField] private GameObject m_SPIcon1;
	[SerializeField] private GameObject m_SPIcon2;
	[SerializeField] private GameObject m_SPValue1;
	[SerializeField] private GameObject m_SPValue2;
	[SerializeField] private GameObject m_BG1;
	[SerializeField] private GameObject m_BG2;
	[SerializeField] private GameObject m_BG3;

	[SerializeField] private UILabel m_Desc1;
	[SerializeField] private UILabel m_Desc2;
	[SerializeField] private UILabel m_Desc3;

	/// <summary>
	/// Helper totals use colorSkillDesable when the skill bonus is zero or less and
	/// colorSkillEnable when it is positive. Each component is a 0–255 value divided into Unity's
	/// 0–1 range.
	/// </summary>
	Color colorSkillDesable	= new Color( 120.0f / 255.0f, 17.0f / 255.0f, 17.0f / 255.0f );
	Color colorSkillEnable = new Color( 0, 46.0f / 255.0f, 255.0f / 255.0f );
	Color colorSkillMinus = new Color( 255.0f / 255.0f, 46.0f / 255.0f, 0 );

	/// <summary>
	/// The order of these values fixes the slots in parameters and helperValues; Max is the count,
	/// not a stat.
	/// </summary>
	enum ParameterType	// チェック項目
	{
		HP,			// 体力
		SP,			// SP
		Atk,		// 攻撃
		Def,		// 防御
		Hit,		// 命中
		Agi,		// 回避
		Max,
	};

    /// <summary>
    /// 初期化
    /// </summary>
    public void InitParam()
    {
        m_LabelName.text = string.Empty;
        m_LabelNickName.text = string.Empty;

        // Every entry in parameters and helperValues must be assigned, since neither loop checks
        // for null.
        foreach (UI_UnitDetailParameterItem uiDUPIData in parameters)
        {
            uiDUPIData.InitParam();
        }

        foreach (UILabel label_value in helperValues)
        {
            label_value.text = string.Empty;
        }
        helperLeaderSkillName.text = string.Empty;
        helperLeaderSkillDesc.text = string.Empty;
        helperActionSkillName1.text = string.Empty;
        helperActionSkillDesc1.text = string.Empty;
        helperActionSkillName2.text = string.Empty;
        helperActionSkillDesc2.text = string.Empty;
        helperFollowerSkillName.text = string.Empty;
        helperFollowerSkillDesc.text = string.Empty;

        // The tribe label is optional in the prefab, unlike the labels cleared above.
        if (m_LabelTribe != null)
        {
            m_LabelTribe.text = string.Empty;
        }
    }

    /// <summary>
    /// Joins the card's tribe names with the ideographic comma, so ["A","B"] becomes "A、B". An
    /// empty list leaves the label empty.
    /// </summary>
    void SetupTribe(UnitModel.Param unit, UILabel label)
    {
        List<string> tribeNames = unit.Card.TribeNames;
        label.text = string.Empty;

	    if( tribeNames.Count <= 0 )
	    {
		    return;
	    }

        foreach (var e in tribeNames.Select((v, i) => new { v, i }))
        {
            // The separator goes before every name except the first, so no comma trails the last
            // name.
            if (e.i != 0)
            {
                label.text += "、";
            }
            label.text += e.v;
        }
    }

	/// <summary>
    /// 情報セットアップ
	/// </summary>
    public void Setup(UnitModel.Param unit, bool isMine, bool isSpecial )
    {
		m_LabelName.text		= UserInfoModel.GetMaskedName(unit.Name);
		m_LabelNickName.text	= UserInfoModel.GetMaskedName(unit.Card.nickName);

        if (m_LabelTribe != null)
        {
            SetupTribe(unit, m_LabelTribe);
        }

        // Own-unit layout: the window moves to y 270 and its sprite height is 670, compared with
        // 375 and 815 for the helper layout.
        if (isMine)
		{
			if( m_SpriteEvoPotential != null )
			{
				m_SpriteEvoPotential.gameObject.SetActive( unit.Card.IsEnableShowEvolvPotential );
			}

	        transform.localPosition = new Vector3( transform.localPosition.x, 270, transform.localPosition.z );
			GetComponent<UISprite>().height = 670;

	        mineRoot.SetActive( true );
	        helperRoot.SetActive( false );

	        // The cost section is shown only when the player has weapon skills enabled.
	        if( Singleton<GlobalDataManager>.I.m_Player.IsEnableWeaponSkill )
	        {
		        costRoot.SetActive( true );
	        }
	        else
	        {
		        costRoot.SetActive( false );
	        }

            // Each row gets base = card stat plus its add value, then the town bonus, then skill
            // bonus = the unit's skill bonus plus the followers' bonus, then the total. HP and SP
            // get no weapon value. SetSkillValue runs before SetTotalValue so that the total takes
            // the skill-bonus colour.
            UI_UnitDetailParameterItem val;

             val = parameters[(int)ParameterType.HP];
            val.SetBaseValue(unit.Card.hp + unit.Card.addHp);
            val.SetTownValue(unit.TownAddHP);
            val.SetSkillValue(unit.SkillAddHP + unit.FollowersInfo.AddHp);
            val.SetTotalValue(unit.SkilledHP);

            val = parameters[(int)ParameterType.SP];
            val.SetBaseValue(unit.Card.sp + unit.Card.addSp);
            val.SetTownValue(unit.TownAddSP);
            val.SetSkillValue(unit.SkillAddSP + unit.FollowersInfo.AddSp);
            val.SetTotalValue(unit.SkilledSP);

            val = parameters[(int)ParameterType.Atk];
            val.SetBaseValue(unit.Card.atk + unit.Card.addAtk);
            val.SetWeaponValue(unit.Weapon.atk);
            val.SetTownValue(unit.TownAddAtk);
            val.SetSkillValue(unit.SkillAddAtk + unit.FollowersInfo.AddAtk);
            val.SetTotalValue(unit.SkilledAtk);

            val = parameters[(int)ParameterType.Def];
            val.SetBaseValue(unit.Card.def + unit.Card.addDef);
            val.SetWeaponValue(unit.Weapon.def);
            val.SetTownValue(unit.TownAddDef);
            val.SetSkillValue(unit.SkillAddDef + unit.FollowersInfo.AddDef);
            val.SetTotalValue(unit.SkilledDef);

            val = parameters[(int)ParameterType.Hit];
            val.SetBaseValue(unit.Card.hit + unit.Card.addHit);
            val.SetWeaponValue(unit.Weapon.hit);
            val.SetTownValue(unit.TownAddHit);
            val.SetSkillValue(unit.SkillAddHit + unit.FollowersInfo.AddHit);
            val.SetTotalValue(unit.SkilledHit);

            val = parameters[(int)ParameterType.Agi];
            val.SetBaseValue(unit.Card.agi + unit.Card.addAgi);
            val.SetWeaponValue(unit.Weapon.agi);
            val.SetTownValue(unit.TownAddAgi);
            val.SetSkillValue(unit.SkillAddAgi + unit.FollowersInfo.AddAgi);
            val.SetTotalValue(unit.SkilledAgi);

        	// Special units hide the affection section.
        	if( isSpecial )
	        {
		        loveRoot.gameObject.SetActive( false );
	        }
	        else
	        {
		        loveRoot.gameObject.SetActive( true );
	        }
        }
        else
        {
			if( m_SpriteEvoPotential != null )
			{
				m_SpriteEvoPotential.gameObject.SetActive( false );
			}

	        // Helper layout: the evolution marker and the cost section are hidden, and only totals
	        // are shown.
	        transform.localPosition = new Vector3( transform.localPosition.x, 375, transform.localPosition.z );
			GetComponent<UISprite>().height = 815;

	        mineRoot.SetActive( false );
	        helperRoot.SetActive( true );
	        costRoot.SetActive( false );

            helperValues[(int)ParameterType.HP].text = unit.SkilledHP.ToString();
            helperValues[(int)ParameterType.SP].text = unit.SkilledSP.ToString();
            helperValues[(int)ParameterType.Atk].text = unit.SkilledAtk.ToString();
            helperValues[(int)ParameterType.Def].text = unit.SkilledDef.ToString();
            helperValues[(int)ParameterType.Hit].text = unit.SkilledHit.ToString();
            helperValues[(int)ParameterType.Agi].text = unit.SkilledAgi.ToString();

            // The colour depends only on the unit's own SkillAdd value; follower bonuses are not
            // included here, unlike in the own-unit rows.
            helperValues[(int)ParameterType.HP].color = (unit.SkillAddHP <= 0) ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.SP].color = (unit.SkillAddSP <= 0) ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Atk].color = (unit.SkillAddAtk <= 0) ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Def].color = (unit.SkillAddDef <= 0) ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Hit].color = (unit.SkillAddHit <= 0) ? colorSkillDesable : colorSkillEnable;
            helperValues[(int)ParameterType.Agi].color = (unit.SkillAddAgi <= 0) ? colorSkillDesable : colorSkillEnable;

            // When a skill sub-window is assigned, it fills every skill text and the label code
            // below is skipped.
            if (m_HelperDetaillSkillWindow != null)
            {
                m_HelperDetaillSkillWindow.InitParam();
                m_HelperDetaillSkillWindow.Setup(unit);
            }
            else
            {
                helperLeaderSkillName.text = unit.Card.lsName;
                helperLeaderSkillDesc.text = unit.Card.lsDesc;

                // NGUI colour tags placed before text. effectColor differs from clearColor only
                // when the SP cost reduction rate is positive.
                var clearColor = "[78523A]";
                var effectColor = unit.SkillSpCostReductionRate > 0 ? "[002Eff]" : clearColor;

                // SP cost after passive-skill adjustment; it is truncated to an int when shown.
                float cost = unit.GetSPCostWithPassiveSkill((int)unit.Card.asSp1);

                helperActionSkillName1.text = !string.IsNullOrEmpty(unit.Card.asName1) ? unit.Card.asName1 : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
                helperActionSkillDesc1.text = !string.IsNullOrEmpty(unit.Card.asDesc1) ? 
                    string.Format("{0}{1} (消費SP:{2}{3})", clearColor, unit.Card.asDesc1, effectColor, (int)cost) : string.Empty;

                cost = unit.GetSPCostWithPassiveSkill((int)unit.Card.asSp2);
                helperActionSkillName2.text = !string.IsNullOrEmpty(unit.Card.asName2) ? unit.Card.asName2 : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
                helperActionSkillDesc2.text = !string.IsNullOrEmpty(unit.Card.asDesc2) ? 
                    string.Format("{0}{1} (消費SP:{2}{3})", clearColor, unit.Card.asDesc2, effectColor, (int)cost) : string.Empty;

                // Skill name labels are pinned to x 210, keeping their current y and z.
                helperLeaderSkillName.transform.localPosition = new Vector3( 210, helperLeaderSkillName.transform.localPosition.y, helperLeaderSkillName.transform.localPosition.z );

                // These assignments replace the first action skill's texts just set above. They
                // use the localized ACTIONSKILL_DESC format with the same four arguments in place
                // of the fixed format.
                cost = unit.GetSPCostWithPassiveSkill((int)unit.Card.asSp1);
                helperActionSkillName1.text = !string.IsNullOrEmpty(unit.Card.asName1) ? unit.Card.asName1 : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
                helperActionSkillDesc1.text = !string.IsNullOrEmpty(unit.Card.asDesc1) ? 
					string.Format(Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACTIONSKILL_DESC ), clearColor, unit.Card.asDesc1, effectColor, (int)cost)
					: string.Empty;
                helperActionSkillName1.transform.localPosition = new Vector3( 210, helperActionSkillName1.transform.localPosition.y, helperActionSkillName1.transform.localPosition.z );

                // Here the second skill's cost is computed directly: asSp2 10 with a reduction
                // rate of 0.2 gives 10 × 0.8 = 8.
                var rate = 1 - unit.SkillSpCostReductionRate;
                cost = (int)unit.Card.asSp2 * rate;

                helperActionSkillName2.text = !string.IsNullOrEmpty(unit.Card.asName2) ? unit.Card.asName2 : Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
                helperActionSkillDesc2.text = !string.IsNullOrEmpty(unit.Card.asDesc2) ? 
					string.Format(Singleton<MessageManager>.I.GetMessage( Message.Common_msg.ACTIONSKILL_DESC ), clearColor, unit.Card.asDesc2, effectColor, (int)cost)
					: string.Empty;
                helperActionSkillName2.transform.localPosition = new Vector3( 210, helperActionSkillName2.transform.localPosition.y, helperActionSkillName2.transform.localPosition.z );
			
				helperFollowerSkillName.text	= unit.FollowersInfo.myMainSkill.mSkillInfo.name;
				helperFollowerSkillName.transform.localPosition = new Vector3( 210, helperFollowerSkillName.transform.localPosition.y, helperFollowerSkillName.transform.localPosition.z );
				// With no follower skill name, the level label shows the FOLLOWER_SKILL_LEVEL
				// message only up to its first space. Otherwise the message is formatted with the
				// skill's level string.
				if( string.IsNullOrEmpty( unit.FollowersInfo.myMainSkill.mSkillInfo.name ))
				{
                    helperFollowerSkillName.text	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
					helperFollowerSkillLevel.text = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.FOLLOWER_SKILL_LEVEL).Split(' ')[0];
				}
				else
				{
					helperFollowerSkillLevel.text = string.Format(Singleton<MessageManager>.I.GetMessage( Message.Common_msg.FOLLOWER_SKILL_LEVEL), unit.FollowersInfo.myMainSkill.GetLvString());
				}
				helperFollowerSkillDesc.text	= unit.FollowersInfo.myMainSkill.mSkillInfo.description;
            }

	        // The affection section is always hidden for helper units.
	        loveRoot.gameObject.SetActive( false );
        }
    }

    public void SetupWeapon(UnitModel.Param unit)
    {
        if (unit == null)
        {
            return;
        }
		WeaponModel.Param weaponParam		= unit.Weapon;
		string			  strNoSkill		= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL_L );
		string			  strPassiveSkill	= Singleton<MessageManager>.I.GetMessage( Message.Common_msg.CMN_PASSIVE_SKILL );
    }
 
    // Use this for initialization
	void Start ()
    {
	
	}

	// Update is called once per frame
	void Update ()
    {
        	
	}
}
