/*
 * Compares whether a character, the owner or one named by a parameter, is in CharacterStateDown
 * with equals. The default of false makes the condition hold while the character is up.
 */
using System;
using UnityEngine;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsDown : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = false;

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
            // A missing character gives false for both values of equals, so the two settings are
            // not plain negations of each other.
            if (null == mTarget)
            {
                return false;
            }

            return ((mTarget.StateContext.CurrentState is CharacterStateDown) == equals);
        }
    }
}
