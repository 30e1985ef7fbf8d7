/*
 * Shows a unit's follower stat bonuses in a list row and previews how a different follower set
 * would change them. Open fills the row and passes the current follower bonuses to setExtraText.
 * updateExtraValue stores a candidate follower array in m_TempFollowers, recomputes each stat
 * through the TempExtra properties, and shows the gap from the current bonus in the Tmp labels.
 * The preview reads m_Unit, so the item needs a unit before updateExtraValue is called.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UI_UnitListItemML : UI_UnitListItem
{
    [SerializeField] private UILabel m_LabelHPExtra;
    [SerializeField] private UILabel m_LabelSPExtra;
    [SerializeField] private UILabel m_LabelAtkExtra;
    [SerializeField] private UILabel m_LabelDefExtra;
    [SerializeField] private UILabel m_LabelHitExtra;

	[SerializeField] private UILabel m_LabelHPExtraTmp;
    [SerializeField] private UILabel m_LabelSPExtraTmp;
    [SerializeField] private UILabel m_LabelAtkExtraTmp;
    [SerializeField] private UILabel m_LabelDefExtraTmp;
    [SerializeField] private UILabel m_LabelHitExtraTmp;

    /// <summary>
    /// Candidate followers for the preview. Each updateExtraValue call replaces the whole list, and
    /// every TempExtra property reads it. Null entries are allowed and are filtered out.
    /// </summary>
    protected List<UnitModel.Param> m_TempFollowers = new List<UnitModel.Param>();

    public UI_UnitListItemML()
	{
	}

    override public void Open(UnitModel.Param unit, ParamShowType paramShowType, bool isShowMark, List<UnitModel.Param> handUnits, bool isShowLimitBreakBar = false)
    {
        base.Open(unit, paramShowType, isShowMark, handUnits, isShowLimitBreakBar);

        setExtraText(m_LabelAtkExtra, unit.FollowersInfo.AddAtk);
        setExtraText(m_LabelDefExtra, unit.FollowersInfo.AddDef);
        setExtraText(m_LabelHitExtra, unit.FollowersInfo.AddHit);
        setExtraText(m_LabelHPExtra, unit.FollowersInfo.AddHp);
        setExtraText(m_LabelSPExtra, unit.FollowersInfo.AddSp);
    }

    private void setExtraText(UILabel label, float value)
    {
        
    }

    /// <summary>
    /// Hides the label when the difference is exactly zero. Otherwise it writes a colour-tagged
    /// integer. The float is truncated toward zero, so 12.7 shows "+12" and -3.9 shows "-3". A
    /// value such as 0.4 keeps the label visible as "+0".
    /// </summary>
    private void setExtraTmpText(UILabel label, float value)
    {
        label.gameObject.SetActive(value != 0);
        if (value > 0)
        {
            label.text = "[80ffff]" + "+" + (int)value;
        }
        else
        {
            label.text = "[ff9cb3]" + (int)value;
        }
    }

    public void updateExtraValue(UnitModel.Param[] units)
    {
        // The list is cleared before adding, so earlier candidates don't pile up. A null array
        // throws from ToList.
        m_TempFollowers.Clear();
        m_TempFollowers.AddRange(units.ToList());

        // Each Tmp label shows the candidate bonus minus the current bonus. For example,
        // TempExtraATK 30 against AddAtk 25 shows "+5", and equal values hide the label.
        setExtraTmpText(m_LabelAtkExtraTmp, TempExtraATK - m_Unit.FollowersInfo.AddAtk);
        setExtraTmpText(m_LabelDefExtraTmp, TempExtraDEF - m_Unit.FollowersInfo.AddDef);
        setExtraTmpText(m_LabelHitExtraTmp, TempExtraHIT - m_Unit.FollowersInfo.AddHit);
        setExtraTmpText(m_LabelHPExtraTmp, TempExtraHP - m_Unit.FollowersInfo.AddHp);
        setExtraTmpText(m_LabelSPExtraTmp, TempExtraSP - m_Unit.FollowersInfo.AddSp);
    }

    public float TempExtraHP
    {
        get
        {
			// Only non-null followers whose main skill is valid for this unit's weapon type count.
			// Their HP rates are sorted highest first before being handed to GetLinqSafe.
			var skillUpRates = m_TempFollowers.Where(unit => unit != null && 
			                                         unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Unit.Card.WeaponType))
				.OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HpUpRate)
				.Select(unit => unit.FollowersInfo.myMainSkill.HpUpRate);
            // The base is the card's hp plus addHp, each cast to int before summing. For example,
            // 100.9 and 20.5 give 120, which is then multiplied by the GetLinqSafe result and
            // passed through GetMinAddValue.
            float tmpAdd = ((int)m_Unit.Card.hp + (int)m_Unit.Card.addHp) * CNFeatureManager.I.GetLinqSafe(skillUpRates);
            return CNFeatureManager.I.GetMinAddValue(tmpAdd);
        }
    }

    public float TempExtraSP
    {
        get
        {
			// Same filtering as TempExtraHP, but followers are ranked by SpUpRate.
			var skillUpRates = m_TempFollowers.Where(unit => unit != null &&
			                                         unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Unit.Card.WeaponType))
				.OrderByDescending(unit => unit.FollowersInfo.myMainSkill.SpUpRate)
				.Select(unit => unit.FollowersInfo.myMainSkill.SpUpRate);
            // Uses sp and addSp as the int-truncated base.
            float tmpAdd = ((int)m_Unit.Card.sp + (int)m_Unit.Card.addSp) * CNFeatureManager.I.GetLinqSafe(skillUpRates);
            return CNFeatureManager.I.GetMinAddValue(tmpAdd);
        }
    }

    public float TempExtraATK
    {
        get
        {
			// Same filtering, ranked by AtkUpRate.
			var skillUpRates = m_TempFollowers.Where(unit => unit != null && 
			                                         unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Unit.Card.WeaponType))
				.OrderByDescending(unit => unit.FollowersInfo.myMainSkill.AtkUpRate)
				.Select(unit => unit.FollowersInfo.myMainSkill.AtkUpRate);
            // Uses atk and addAtk as the base.
            float tmpAdd = ((int)m_Unit.Card.atk + (int)m_Unit.Card.addAtk) * CNFeatureManager.I.GetLinqSafe(skillUpRates);
            return CNFeatureManager.I.GetMinAddValue(tmpAdd);
        }
    }

    public float TempExtraDEF
    {
        get
        {
			var skillUpRates = m_TempFollowers.Where(unit => unit != null &&
			                                         unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Unit.Card.WeaponType))
				.OrderByDescending(unit => unit.FollowersInfo.myMainSkill.DefUpRate)
				.Select(unit => unit.FollowersInfo.myMainSkill.DefUpRate);
            // Uses def and addDef as the base, with DefUpRate rates.
            float tmpAdd = ((int)m_Unit.Card.def + (int)m_Unit.Card.addDef) * CNFeatureManager.I.GetLinqSafe(skillUpRates);
            return CNFeatureManager.I.GetMinAddValue(tmpAdd);
        }
    }

    public float TempExtraHIT
    {
        get
        {
			var skillUpRates = m_TempFollowers.Where(unit => unit != null && 
			                                         unit.FollowersInfo.myMainSkill.IsValidWeaponType(m_Unit.Card.WeaponType))
				.OrderByDescending(unit => unit.FollowersInfo.myMainSkill.HitUpRate)
				.Select(unit => unit.FollowersInfo.myMainSkill.HitUpRate);
            // Uses hit and addHit as the base, with HitUpRate rates.
            float tmpAdd = ((int)m_Unit.Card.hit + (int)m_Unit.Card.addHit) * CNFeatureManager.I.GetLinqSafe(skillUpRates);
            return CNFeatureManager.I.GetMinAddValue(tmpAdd);
        }
    }
}
