/*
 * Tests whether a character, the owner by default, is in CharacterStateGuard. equals true asks for
 * guarding, and false asks for any other state.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsUnderGuardState : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = true;

        public override void OnEnter()
        {
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = (obj != null) ? obj.GetComponent<Character>() : null;
        }

        public override bool Validate()
        {
            // A missing or non-Character target gives false even when equals is false, so "not
            // guarding" does not cover it.
            if (null == mTarget)
            {
                return false;
            }

            // With a target present, both branches amount to (state is guard) == equals.
            if (equals)
            {
                if(mTarget.StateContext.CurrentState is CharacterStateGuard)
                {
                    return true;
                }
            }
            else
            {
                if(mTarget.StateContext.CurrentState is CharacterStateGuard == false)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
