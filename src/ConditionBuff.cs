/*
 * Groups threshold buffs that share one BuffCondition and one base value. Each nested BuffData
 * turns a current value into a ratio of its owner's baseValue and compares that ratio with
 * thresholdRate, using the comparison stored in its condition field. baseValue should be set
 * before CanTrigger is asked, since every BuffData reads it through its owner.
 */
using System.Collections.Generic;

public class ConditionBuff
{
    public Refer.BuffCondition condition;
    /// <summary>
    /// Denominator for every BuffData.CanTrigger; while it is 0 the current value is compared
    /// unscaled.
    /// </summary>
    public int baseValue;
    public List<BuffData> datas;

    public ConditionBuff(Refer.BuffCondition cat)
    {
        condition = cat;
        datas = new List<BuffData>();
    }

    public void ClearData()
    {
        datas.Clear();
    }

    public class BuffData
    {
        public float thresholdRate;
        public float value;
        /// <summary>
        /// Holds a ComparisonType cast to int; any other number makes CanTrigger return false.
        /// </summary>
        public int condition;
        public Refer.RetinueSkillCategory category;

        public BuffData(ConditionBuff buff)
        {
            mBuff = buff;
        }

        public void Clear()
        {
            thresholdRate = 0;
            value = 0;
            condition = 0;
            category = Refer.RetinueSkillCategory.None;
        }

        public bool CanTrigger(int currValue)
        {
            // Example: baseValue 200 and currValue 50 give 0.25, so SMALLER with thresholdRate 0.3
            // triggers; with baseValue 0 the raw 50 is compared against thresholdRate instead.
            var currRate = mBuff.baseValue != 0 ? (float)currValue/(float)mBuff.baseValue : currValue;
            switch (condition)
            {
                case (int)ComparisonType.SMALLER:
                    return currRate < thresholdRate;
                case (int)ComparisonType.LARGER:
                    return currRate > thresholdRate;
                case (int)ComparisonType.SMALLER_EQUAL:
                    return currRate <= thresholdRate;
                case (int)ComparisonType.LARGER_EQUAL:
                    return currRate >= thresholdRate;
            }
            return false;
        }

        public override string ToString()
        {
            return "value: " + value + " | condition: " + condition + "|thresholdRate: " + thresholdRate;
        }

        //------------------------------------------------------------- Private Variable
        private ConditionBuff mBuff;
    }
}
