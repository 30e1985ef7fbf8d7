/*
 * Checks whether a character, the owner by default, holds the chosen Refer.Status, taking a
 * non-null GetStatus result as presence. invert_logic flips the answer.
 */
using UnityEngine;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class hasStatus : BaseCondition
    {
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string who;
		public Refer.Status status;
		public bool invert_logic = false;

		Character mTarget;

        public override void OnEnter()
        {
			GameObject obj = (who == "Owner" || string.IsNullOrEmpty(who)) ? owner.gameObject : ((GameObjectParameter)owner.GetParameter(who)).Value;
			if(obj != null)
			{
				mTarget = obj.GetComponent<Character>();
			}
        }

        public override bool Validate()
        {
			if(mTarget != null)
			{
				bool result = mTarget.GetStatus(status) != null;
				return !invert_logic ? result : !result;
			}
			// Without a character the result is false, even with invert_logic set.
			return false;
        }
    }
}
