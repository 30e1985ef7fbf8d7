/*
 * Compares a character's IsMoveEnd flag with equals. The character is resolved on entry from the
 * owner or a GameObject parameter, and a missing one makes the condition false.
 */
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
			GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
			mTarget = (obj != null) ? obj.GetComponent<Character>() : null;
        }

        public override bool Validate()
        {
			if (null == mTarget)
			{
				return false;
			}

			return (mTarget.IsMoveEnd == equals);
        }
    }
}
