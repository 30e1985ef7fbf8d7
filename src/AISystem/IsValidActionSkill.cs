/*
 * Checks whether an action skill id is listed in ActionSkillTable, with isValid choosing the
 * polarity.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsValidActionSkill : BaseCondition
    {
        [StoreParameter(false, "Value", new System.Type[] { typeof(IntParameter) })]
        public string actionSkillId;

        public int value;

        public bool isValid = true;

        public override bool Validate()
        {
            // "Value" or an empty name uses the value field; any other name reads an IntParameter.
            int checkId = (actionSkillId != "Value" && !string.IsNullOrEmpty(actionSkillId)) ? ((IntParameter)owner.GetParameter(actionSkillId)).Value : value;
            return ActionSkillTable.Datas.ContainsKey(checkId) == isValid;
        }
    }
}
