/*
 * Tests whether a character, the owner or one named by a parameter, is in the blast damage state,
 * with equals choosing the polarity. The default of false makes it true while the character is not
 * being blasted.
 */
using UnityEngine;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsDamageBlast : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = false;

        public override void OnEnter()
        {
            GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
            // With no object, mTarget keeps whatever an earlier entry set, or stays null, which
            // makes Validate return false.
            if (obj != null)
            {
                mTarget = obj.GetComponent<Character>();
            }
        }

        public override bool Validate()
        {
            if (null == mTarget)
            {
                return false;
            }

            return ((mTarget.StateContext.CurrentState is CharacterStateDamageBlast) == equals);
        }
    }
}
