/*
 * Reads the IsShoot flag of a character, the owner unless a GameObject parameter is named, and
 * compares it with equals.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsJudgedUseDefaultSkill : BaseCondition 
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = true;

        public override void OnEnter()
        {
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            if (obj != null)
            {
                mTarget = obj.GetComponent<Character>();
            }
        }

        public override bool Validate()
        {
            if (null != mTarget)
            {
                return (mTarget.IsShoot == equals);
            }
            // With no character the flag counts as false, so equals true yields false and equals
            // false yields true.
            return false == equals;
        }
    }
}
