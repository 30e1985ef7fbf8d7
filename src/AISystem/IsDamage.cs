/*
 * Reports whether a character is taking damage, either by being in the damage state or through its
 * isDamage flag. The character is the owner by default, or one named by a GameObject parameter.
 */
using UnityEngine;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsDamage : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public override void OnEnter()
        {
            // "Owner" or an empty name means the owner itself. The target is resolved only on
            // entry, so later parameter changes are not seen until the next entry.
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            mTarget = (obj != null) ? obj.GetComponent<Character>() : null;
        }

        public override bool Validate()
        {
            if (null == mTarget)
            {
                return false;
            }

            return (mTarget.StateContext.CurrentState is CharacterStateDamage || mTarget.isDamage);
        }
    }
}
