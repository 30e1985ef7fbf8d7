/*
 * Decides whether the owning player can use the action skill in its card's first slot. The owner
 * must be a Player with a unit and card, the slot id must be nonzero and listed in
 * ActionSkillTable, and current Sp must reach that row's sp cost.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsEnableSkill1 : BaseCondition 
    {
        public override void OnEnter()
        {
        }
        public override bool Validate()
        {
            Character c = owner.GetComponent<Character>();
            if (null == c)
            {
                return false;
            }
            Player player = c as Player;
            if (null == player)
            {
                return false;
            }
            int skill_id = 0;
            if (null != player.unit && null != player.unit.Card)
            {
                skill_id = (int)player.unit.Card.asId1;
            }
            // An id of 0 means the slot is empty or the unit or card is missing.
            if (0 == skill_id)
            {
                return false;
            }
            if (false == ActionSkillTable.Datas.ContainsKey(skill_id))
            {
                return false;
            }
            ActionSkillTable.Data row_data = ActionSkillTable.Datas[skill_id];
            // The cast drops any fraction, so Sp 29.9 against a cost of 30 fails, while equal Sp
            // and cost passes.
            int sp = (int)player.Sp;
            int sp_value = row_data.sp;
            // With a cost of 50, Sp 50 passes and Sp 49 fails.
            if (sp < sp_value)
            {
                return false;
            }
            return true;
        }
    }
}
