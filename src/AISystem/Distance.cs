/*
 * Four conditions that measure space around the AI owner. Distance takes a per-axis scaled
 * distance to a target, DistanceFromSpawnPos takes horizontal distance from the enemy's spawn
 * point, EscapeDistance checks whether the path straight away from a target is blocked, and IsNull
 * checks whether a GameObject parameter is empty. Each compares its measure through a
 * FloatComparer or an equals flag, and each reports false when its input cannot be resolved.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("GameObject")]
    public class Distance : BaseCondition
    {
        [StoreParameter(true, new System.Type[] { typeof(GameObjectParameter) })]
        public string target;
        public FloatComparer comparer;
        public float value;

        GameObject mTarget;
        /// <summary>
        /// Both positions are multiplied by this before measuring, so a zero component drops that
        /// axis. With scale (1,0,1), owner (0,5,0) and target (3,0,4), the distance is 5.
        /// </summary>
        public Vector3 scale = Vector3.one;

        public override void OnEnter()
        {
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
        }

        public override bool Validate()
        {
            // The parameter is read again on every call, so a target changed after OnEnter is
            // picked up.
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
            if (null != mTarget)
            {
                Vector3 from_pos = owner.transform.position;
                from_pos.Scale(scale);
                Vector3 to_pos = mTarget.transform.position;
                to_pos.Scale(scale);
                float distance = Vector3.Distance(from_pos, to_pos);
                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return distance > value;
                    case FloatComparer.Less:
                        return distance < value;
                    case FloatComparer.GreaterEqual:
                        return distance >= value;
                    case FloatComparer.LessEqual:
                        return distance <= value;
                }
                // Any comparer value outside the four handled cases yields false.
                return false;
            }

            mTarget = owner.GetGameObject(target);
            return false;
        }
    }

    [System.Serializable]
    [Category("GameObject")]
    public class DistanceFromSpawnPos : BaseCondition
    {
        public FloatComparer comparer;
        public float value;

        /// <summary>
        /// Squared threshold, so no square root is needed. A value of 3 gives 9, and a negative
        /// value behaves like its absolute value.
        /// </summary>
        float valuePow2;

        EnemySpawnPoint spawn;
        Character myself;

        /// <summary>
        /// Looks up the spawn point once by the enemy data's spawnPointId. With no stage data or no
        /// matching point, spawn stays null and Validate keeps retrying.
        /// </summary>
        public override void OnAwake()
        {
            myself = owner.gameObject.GetComponent<Character>();
            spawn = null;
            if (myself.stageEnemyData != null)
            {
                spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(myself.stageEnemyData.spawnPointId);
                if (null != spawn)
                {
                    valuePow2 = value * value;
                }
            }
        }

        public override bool Validate()
        {
            if (null != spawn)
            {
                Vector3 diff = owner.transform.position - spawn.transform.position;
                // Height is dropped so only ground-plane distance counts. A diff of (2,10,2) gives
                // 8, which is Less than 9 when value is 3.
                diff.y = 0.0f;
                float distancePow2 = diff.sqrMagnitude;
                switch (comparer)
                {
                    case FloatComparer.Greater:
                        return distancePow2 > valuePow2;
                    case FloatComparer.Less:
                        return distancePow2 < valuePow2;
                    case FloatComparer.GreaterEqual:
                        return distancePow2 >= valuePow2;
                    case FloatComparer.LessEqual:
                        return distancePow2 <= valuePow2;
                }
                return false;
            }

            // Retries the OnAwake lookup. Even when it succeeds, this call reports false and
            // comparisons start on the next call.
            if (myself.stageEnemyData != null)
            {
                spawn = Singleton<StageManager>.I.GetEnemySpawnPoint(myself.stageEnemyData.spawnPointId);
                if (null != spawn)
                {
                    valuePow2 = value * value;
                }
            }
            return false;
        }
    }

    [System.Serializable]
    [Category("GameObject")]
    public class EscapeDistance : BaseCondition
    {
        [StoreParameter(true, new System.Type[] { typeof(GameObjectParameter) })]
        public string target;
        public float value = 1.0f;
        public FloatComparer comparer;

        GameObject mTarget;

        public override void OnEnter()
        {
            mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
        }

        public override bool Validate()
        {
			if (string.IsNullOrEmpty(target))
			{
				return false;
			}
            // mTarget is set only in OnEnter, so if it was empty then, the condition stays false
            // until the next entry.
            if (null == mTarget)
            {
                return false;
            }

			// Pos1 is the point value units from the owner directly away from the target, so Vec
			// points away from the target with length value.
			Vector3 Pos1 = owner.transform.position - (mTarget.transform.position - this.owner.transform.position).normalized * value;
			Vector3 Vec = Pos1 - owner.transform.position;

			float distance = 0.0f;
			Ray TargetRay = new Ray( owner.transform.position , Vec );
			RaycastHit hit;
			// The ray runs from the owner away from the target and is limited to value units.
			if( Physics.Raycast( TargetRay , out hit , Vec.magnitude ) )
			{
				// 対象との距離をとるのもめんどくさい・・・
				distance = Vector3.Distance( hit.point , owner.transform.position );
			}
			else
			{
				// Nothing blocks the escape path, so the condition holds whatever the comparer.
				return true;
			}

            // Any hit lies within value units, so distance here never exceeds value. With value 2
            // and a wall 1.5 behind, Less and LessEqual are true.
            switch (comparer)
            {
                case FloatComparer.Greater:
                    return distance > value;
                case FloatComparer.Less:
                    return distance < value;
                case FloatComparer.GreaterEqual:
                    return distance >= value;
                case FloatComparer.LessEqual:
                    return distance <= value;
            }
            return false;
        }
    }

    [System.Serializable]
    [Category("GameObject")]
    public class IsNull : BaseCondition
    {
        [StoreParameter(true, new System.Type[] { typeof(GameObjectParameter) })]
        public string target;

        public bool equals = false;

        public override bool Validate()
        {
            GameObjectParameter value = (GameObjectParameter)owner.GetParameter(target);
            // A parameter that does not exist gives false for either setting of equals.
            if (null == value)
            {
                return false;
            }

            // Compares whether the parameter's object is null against equals: equals true asks "is
            // empty", and false asks "is set".
            return (null == value.Value) == equals;
        }
    }
}
