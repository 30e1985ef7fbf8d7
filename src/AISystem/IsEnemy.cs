/*
 * Compares the team of a target, named by a GameObject parameter, with the owner's team. Both
 * teams are read from StageObject components.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsEnemy : BaseCondition 
    {
        [StoreParameter(true, new System.Type[] { typeof(GameObjectParameter) })]
        public string target;

        StageObject mTarget;

        public bool equals = false;

        public override void OnEnter()
        {
            GameObject obj = ((GameObjectParameter)owner.GetParameter(target)).Value;
            if (null != obj)
            {
                mTarget = obj.GetComponent<StageObject>();
            }
        }

        public override bool Validate()
        {
            // The target is re-resolved on every call. If the parameter is now empty, the object
            // found earlier is still used.
            GameObject obj = ((GameObjectParameter)owner.GetParameter(target)).Value;
            if (null != obj)
            {
                mTarget = obj.GetComponent<StageObject>();
            }

            if (null == mTarget)
            {
                return false;
            }

            StageObject so = owner.gameObject.GetComponent<StageObject>();
            if (null == so)
            {
                return false;
            }

            // This reduces to (same team) != equals. With equals true it holds for different
            // teams, and with the default of false it holds when both share a TeamID.
            return (((mTarget.TeamID == so.TeamID) == equals) == false);
        }
    }
}
