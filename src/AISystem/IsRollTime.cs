/*
 * True once more than IntervalTime seconds of Time.time have passed since the time stored in a
 * FloatParameter. With 10 stored and an interval of 3, it holds after 13.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [Serializable]
    [Category("Character")]
    public class IsRollTime : BaseCondition
    {
        [StoreParameter(true, new Type[] { typeof(FloatParameter) })]
        public string LastRollTime;

        public float IntervalTime;
        public override void OnEnter()
        {
        }
        public override bool Validate()
        {
            // The parameter is only read here; nothing in this condition updates it.
            FloatParameter lastTimeParam = owner.GetParameter(LastRollTime) as FloatParameter;
            float lastRollTime = lastTimeParam.Value;
            return Time.time - lastRollTime > IntervalTime;
        }
    }
}
