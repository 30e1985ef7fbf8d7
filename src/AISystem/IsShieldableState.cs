/*
 * Tests whether a character is in the idle, moving, caution or guard states, or in a
 * PlayerStateAction running the normal attack chosen by an IntParameter. equals chooses the
 * polarity.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsShieldableState : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        [StoreParameter(true, new Type[] { typeof(IntParameter) })]
        public string nowAtkNum;

        Character mTarget;

        public bool equals = true;

        public override void OnEnter()
        {
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = (obj != null) ? obj.GetComponent<Character>() : null;
        }

        public override bool Validate()
        {
            // A missing target gives false whatever equals is.
            if (null == mTarget)
            {
                return false;
            }

            bool result = false;

            result = result || mTarget.StateContext.CurrentState is CharacterStateIdle;
            result = result || mTarget.StateContext.CurrentState is CharacterStateMoveToTarget;
            result = result || mTarget.StateContext.CurrentState is CharacterStateMoveToPos;
            result = result || mTarget.StateContext.CurrentState is MonsterStateCautionIdle;
            // Same test as is: a null cast result means the state is not a guard.
            result = result || mTarget.StateContext.CurrentState as CharacterStateGuard != null;

            // Read on every call. A missing parameter falls back to attack index 0 below.
            IntParameter atkNum = owner.GetParameter(nowAtkNum) as IntParameter;
            PlayerStateAction action = mTarget.StateContext.CurrentState as PlayerStateAction;
            if (action != null)
            {
                // 防御MIX障害対応
                // AIとコマンドで指定した数字が遅延アクションで届い場合のID
                int actionid = mTarget.GetNormalAttackSkillId(null != atkNum ? atkNum.Value : 0);
                // The action counts when its SkillId matches the skill id for that attack index.
                result = result || action.SkillId == actionid;
            }

            return result == equals;
        }
    }
}
