/*
 * Shows a unit's skills: the leader skill, two action skills with their SP costs, three auto
 * skills and the follower skill. Setup runs SetupCharacter for the card's skills, then
 * SetupWeapon, then SetupFollowerSkill with the unit's follower info. Most labels are checked for
 * null, so a prefab may leave them unassigned and that part is skipped. InitParam clears the
 * leader, action and auto skill texts, while the follower labels are only overwritten by
 * SetupFollowerSkill.
 */
using UnityEngine;
using System;
 using Message;
 

 
public class UI_UnitDetailSkillWindow : MonoBehaviour {
	[SerializeField] private UILabel leaderSkillName;
	[SerializeField] private UILabel leaderSkillDesc;
	[SerializeField] private UILabel actionSkillName1;
	[SerializeField] private UILabel actionSkillDesc1;
	[SerializeField] private UILabel actionSkillDescVal1;
	[SerializeField] private UISprite actionSkillDescIcon1;
	[SerializeField] private UILabel actionSkillName2;
	[SerializeField] private UILabel actionSkillDesc2;
	[SerializeField] private UILabel actionSkillDescVal2;
	[SerializeField] private UISprite actionSkillDescIcon2;

	[SerializeField] private UILabel autoSkillName1;
	[SerializeField] private UILabel autoSkillName2;
	[SerializeField] private UILabel autoSkillName3;
	[SerializeField] private UILabel followerSkillName;
	[SerializeField] private UILabel followerSkillDesc;
	[SerializeField] private UILabel followerSkillLevel;

    /// <summary>
    /// Cost colours for a reduced, an increased and an unchanged SP cost; each component is a 0–255
    /// value divided by 255.
    /// </summary>
    Color colorSkillDesable = new Color( 120.0f / 255.0f, 82.0f / 255.0f, 58.0f / 255.0f );
    Color colorSkillEnable  = new Color( 0, 46.0f / 255.0f, 255.0f / 255.0f );
    public Color colorSkillMinus  = new Color( 255.0f / 255.0f, 46.0f / 255.0f, 0 );
	
	public void InitParam()
	{
		if( null != leaderSkillName )
		{
			leaderSkillName.text = string.Empty;
		}

		if( null != leaderSkillDesc )
		{
			leaderSkillDesc.text = string.Empty;
		}

		if( null != actionSkillName1 )
		{
			actionSkillName1.text = string.Empty;
		}

		if( null != actionSkillDesc1 )
		{
			actionSkillDesc1.text = string.Empty;
		}

		if( null != actionSkillName2 )
		{
			actionSkillName2.text = string.Empty;
		}

		if( null != actionSkillDesc2 )
		{
			actionSkillDesc2.text = string.Empty;
		}

		if( null != autoSkillName1 )
		{
			autoSkillName1.text = string.Empty;
		}

		if( null != autoSkillName2 )
		{
			autoSkillName2.text = string.Empty;
		}

		if( null != autoSkillName3 )
		{
			autoSkillName3.text = string.Empty;
		}
	}

	public void Setup( UnitModel.Param param )
	{
        SetupCharacter( param );
        SetupWeapon( param );
		SetupFollowerSkill (param.FollowersInfo);
    }
	
	/// <summary>
	/// 情報セットアップ
	/// </summary>
	public void SetupCharacter( UnitModel.Param unit )
	{
		CardModel.Param param = unit.Card;
		// Localized fallback shown for any skill slot whose name is null or empty.
		string strNoSkill = Singleton<MessageManager>.I.GetMessage( Message.Common_msg.HUD_NOSKILL );
		
		if( null != leaderSkillName )
		{
			leaderSkillName.text = !string.IsNullOrEmpty(param.lsName) ? param.lsName : strNoSkill;
		}

		if( null != leaderSkillDesc )
		{
			leaderSkillDesc.text = param.lsDesc;
		}

		if( null != actionSkillName1 )
		{
			actionSkillName1.text = !string.IsNullOrEmpty(param.asName1) ? param.asName1 : strNoSkill;
		}

        // Writes an SP cost as a truncated int, so 7.6 shows "7". It colours the cost by the
        // unit's reduction rate: colorSkillEnable when positive, colorSkillMinus when negative,
        // colorSkillDesable when zero.
        Action<UILabel, float> setActionSkillDescVal = (label,value) =>
        {
            label.text = ((int)value).ToString();
            label.color = unit.SkillSpCostReductionRate > 0 ? colorSkillEnable :
                unit.SkillSpCostReductionRate < 0 ? colorSkillMinus :
                colorSkillDesable;
        };

		// An empty description marks the slot as unused, so the description and cost are blanked
		// and the cost icon is hidden. Otherwise all three are shown, with the cost from
		// GetSPCostWithPassiveSkill.
		if( string.IsNullOrEmpty(param.asDesc1) )
		{
            if (null != actionSkillDesc1)
            {
                actionSkillDesc1.text = string.Empty;
            }

            if (null != actionSkillDescVal1)
            {
                actionSkillDescVal1.text = string.Empty;
            }

            if (null != actionSkillDescIcon1)
            {
                actionSkillDescIcon1.gameObject.SetActive(false);
            }
                
		}
		else
		{
            if (null != actionSkillDesc1)
            {
                actionSkillDesc1.text = param.asDesc1;
            }

            float spCost = unit.GetSPCostWithPassiveSkill( (int)param.asSp1 );
            if (null != actionSkillDescVal1)
            {
                setActionSkillDescVal(actionSkillDescVal1, spCost);
            }

            if (null != actionSkillDescIcon1)
            {
                actionSkillDescIcon1.gameObject.SetActive(true);
            }
		}

		if( null != actionSkillName2 )
		{
			actionSkillName2.text = !string.IsNullOrEmpty(param.asName2) ? param.asName2 : strNoSkill;
		}

		// Same handling as the first action skill, using asDesc2 and asSp2.
		if( string.IsNullOrEmpty(param.asDesc2) )
		{
            if (null != actionSkillDesc2)
            {
                actionSkillDesc2.text = string.Empty;
            }

            if (null != actionSkillDescVal2)
            {
                actionSkillDescVal2.text = string.Empty;
            }

            if (null != actionSkillDescIcon2)
            {
                actionSkillDescIcon2.gameObject.SetActive(false);
            }
                
		}
		else
        {
            if (null != actionSkillDesc2)
            {
                actionSkillDesc2.text = param.asDesc2;
            }

            float spCost = unit.GetSPCostWithPassiveSkill((int)param.asSp2);
            if (null != actionSkillDescVal2)
            {
                setActionSkillDescVal(actionSkillDescVal2, spCost);
            }

            if (null != actionSkillDescIcon2)
            {
                actionSkillDescIcon2.gameObject.SetActive(true);
            }
		}

		// Each auto skill slot shows its name, or the no-skill fallback when the name is empty.
		if( null != autoSkillName1 )
		{
			autoSkillName1.text = !string.IsNullOrEmpty(param.ps1Name) ? param.ps1Name : strNoSkill;
		}

		if( null != autoSkillName2 )
		{
			autoSkillName2.text = !string.IsNullOrEmpty(param.ps2Name) ? param.ps2Name :strNoSkill;
		}

		if( null != autoSkillName3 )
		{
			autoSkillName3.text = !string.IsNullOrEmpty(param.ps3Name) ? param.ps3Name : strNoSkill;
		}
	}
	
	/// <summary>
	/// 武器情報セットアップ
	/// </summary>
	public void SetupWeapon(UnitModel.Param unit)
	{
		
	}
	
	/// <summary>
	/// 召喚スキルセットアップ
	/// </summary>
	public void SetupFollowerSkill (RetinueParamInfo followerInfo)
	{
		// Null follower info is treated the same as having no skill.
		RetinueSkillInfo skillInfo = (followerInfo != null) ? followerInfo.myMainSkill.mSkillInfo : null;
		string strNoSkill = Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.HUD_NOSKILL );
		
		// Both the name and description labels are required; if either is missing, nothing is
		// written.
		if (followerSkillName == null)
			return;
		if (followerSkillDesc == null)
			return;
		
		// With no skill info, the level label keeps its previous text.
		if (skillInfo == null)
		{
			followerSkillName.text = strNoSkill;
			followerSkillDesc.text = string.Empty;
			return;
		}
		
		followerSkillName.text = !string.IsNullOrEmpty (skillInfo.name) ? skillInfo.name : strNoSkill;
		followerSkillDesc.text = !string.IsNullOrEmpty (skillInfo.description) ? skillInfo.description : string.Empty;
		// The level text is the FOLLOWER_SKILL_LEVEL message formatted with the skill's level
		// string. When the name is empty, it is that message cut at its first space.
		if (!string.IsNullOrEmpty (skillInfo.name))
		{
			followerSkillLevel.text = string.Format (Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.FOLLOWER_SKILL_LEVEL), followerInfo.myMainSkill.GetLvString ());
		}
		else
		{
			followerSkillLevel.text = Singleton<MessageManager>.I.GetMessage ( Message.Common_msg.FOLLOWER_SKILL_LEVEL).Split (' ')[0];
		}
	}

	// Use this for initialization
	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () {

	}
}
