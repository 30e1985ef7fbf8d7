/*
 * Collects the ConditionBuffs that match one BuffCondition and answers two questions about a
 * current value. The first is the summed value of the triggered entries for a skill category. The
 * second is whether a debuff-block category has a triggered entry whose value is zero.
 * SetBaseValue should be called first, because it writes the shared denominator into every
 * collected buff before CanTrigger divides by it.
 */
using System.Collections.Generic;

public class MixedConditionBuff
{
    public Refer.BuffCondition condition;

    private int mBaseValue;
    private List<ConditionBuff> mBuffs = new List<ConditionBuff>();

    public MixedConditionBuff(Refer.BuffCondition cat, List<ConditionBuff> cBuffs)
    {
        condition = cat;

        mBaseValue = 0;

        // Only buffs whose condition equals cat are kept. The same ConditionBuff objects are held,
        // so SetBaseValue changes the caller's buffs.
        foreach (var buff in cBuffs)
        {
            if (!cat.Equals(buff.condition))
                continue;
            mBuffs.Add(buff);
        }
    }

    public void SetBaseValue(int value)
    {
        mBaseValue = value;
        foreach (var buff in mBuffs)
        {
            buff.baseValue = mBaseValue;
        }
    }

    public float GetConditionBuffRate(Refer.RetinueSkillCategory cat, int curValue)
    {
        // Example: two triggered entries for the category with values 0.1 and 0.05 give 0.15; if
        // none trigger, the result is 0.
        float rate = 0;
        foreach (var buff in mBuffs)
        {
            foreach (var data in buff.datas)
            {
                if (data.CanTrigger(curValue) && cat.Equals(data.category))
                {
                    rate += data.value;
                }
            }
        }
        return rate;
    }

    public bool IsDebuffInvalid(Refer.RetinueSkillCategory cat, int curValue)
    {
        // Only the seven debuff-block categories are checked; any other category returns false at
        // once.
        switch (cat)
        {
            case Refer.RetinueSkillCategory.FlameDebuffBlock:   //火Debuff抗性
            case Refer.RetinueSkillCategory.SlowDeBuffBlock:    //冰Debuff抗性
            case Refer.RetinueSkillCategory.ShockDebuffBlock:   //雷Debuff抗性
            case Refer.RetinueSkillCategory.PoisionDebuffBlock: //疫Debuff抗性
            case Refer.RetinueSkillCategory.DarkDebuffBlock:    //暗Debuff抗性
            case Refer.RetinueSkillCategory.FreezeDebuffBlock:  //冻结抗性
            case Refer.RetinueSkillCategory.StunDebuffBlock:    //晕眩抗性
                break;
            default:
                return false;
        }

        foreach (var buff in mBuffs)
        {
            foreach (var data in buff.datas)
            {
                if (data.CanTrigger(curValue) && cat.Equals(data.category))
                {
                    // A triggered entry with value 0 marks the debuff as blocked, and the first
                    // such entry returns true; nonzero entries have no effect here.
                    if (data.value == 0)
                        return true; //无效
                }
            }
        }
        return false;
    }
}
