/*
 * Compares a character's IsShoot flag with equals. The character is resolved on entry from the
 * owner or a named GameObject parameter.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsShoot : BaseCondition 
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
            // No character counts as not shooting, so equals false yields true and equals true
            // yields false.
            return false == equals;
        }
    }
}
