/*
 * Checks whether a character, the owner by default, is in one of five states: idle, moving to a
 * target, moving to a position, caution idle, or guarding. equals chooses whether that membership
 * or its absence is asked for.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsGuardableState : BaseCondition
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
            // With no target, both settings of equals give false.
            if (null == mTarget)
            {
                return false;
            }

            // The two branches are complements, so with a target present the result is (in one of
            // the five states) == equals.
            if (equals)
            {
                if ((mTarget.StateContext.CurrentState is CharacterStateIdle ||
                    mTarget.StateContext.CurrentState is CharacterStateMoveToTarget ||
                    mTarget.StateContext.CurrentState is CharacterStateMoveToPos ||
                    mTarget.StateContext.CurrentState is MonsterStateCautionIdle ||
                    mTarget.StateContext.CurrentState is CharacterStateGuard ))
                {
                    return true;
                }
            }
            else
            {
                // Every test must fail here. A character in a damage state makes this branch true,
                // while a guarding one makes it false.
                if ((mTarget.StateContext.CurrentState is CharacterStateIdle == false &&
                    mTarget.StateContext.CurrentState is CharacterStateMoveToTarget == false &&
                    mTarget.StateContext.CurrentState is CharacterStateMoveToPos == false &&
                    mTarget.StateContext.CurrentState is MonsterStateCautionIdle == false &&
                    mTarget.StateContext.CurrentState is CharacterStateGuard == false))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
