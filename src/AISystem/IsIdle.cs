/*
 * True when whether a character is idle matches equals. The character is the owner for "Owner" or
 * an empty name, otherwise a GameObject parameter.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsIdle : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = true;

        public override void OnEnter()
        {
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            // Resolved once per entry. A null object, or one without a Character, leaves Validate
            // always false.
            mTarget = (obj != null) ? obj.GetComponent<Character>() : null;
        }

        public override bool Validate()
        {
            if (null == mTarget)
            {
                return false;
            }

            return ((mTarget.StateContext.CurrentState is CharacterStateIdle) == equals);
        }
    }
}
