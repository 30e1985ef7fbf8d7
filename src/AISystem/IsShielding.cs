/*
 * Asks whether a character, the owner by default, has its shield active, comparing
 * Player.IsShieldActive with equals.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsShielding : BaseCondition 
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

            // A non-player character, like a missing one, gives false for both settings of equals.
            Player player = mTarget as Player;
            if (null == player)
            {
                return false;
            }

            return (player.IsShieldActive() == equals);
        }
    }
}
