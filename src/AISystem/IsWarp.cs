/*
 * True when whether a character is warping matches equals. The default of false makes it hold
 * while the character is not warping.
 */
using UnityEngine;
using AISystem;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsWarp : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = false;

        public override void OnEnter()
        {
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = (obj != null) ? obj.GetComponent<Character>() : null;
        }

        public override bool Validate()
        {
            if (null == mTarget)
            {
                return false;
            }

            // is binds tighter than ==, so this reads (state is MonsterStateWarp) == equals.
            return (mTarget.StateContext.CurrentState is MonsterStateWarp == equals);
        }
    }
}
