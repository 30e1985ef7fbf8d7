using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsMoveEnd : BaseCondition 
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;

        Character mTarget;

        public bool equals = true;

        public override void OnEnter()
        {
			mTarget = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject.GetComponent<Character>() : ((GameObjectParameter)owner.GetParameter(who)).Value.GetComponent<Character>();
        }

        public override bool Validate()
        {
			// With equals true, the default, this holds once the character's IsMoveEnd flag is
			// set.
			return (mTarget.IsMoveEnd == equals);
        }
    }
}
