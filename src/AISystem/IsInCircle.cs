/*
 * Tests whether a target object stands inside a sphere placed relative to an origin object. Both
 * objects default to the owner and are resolved on entry through getGameObjectByName.
 */
using UnityEngine;
using System;

namespace AISystem
{
    [System.Serializable]
    [Category("Character")]
    public class IsInCircle : BaseCondition 
    { 
        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string Origin;

        [StoreParameter(false, "Owner", new System.Type[] { typeof(GameObjectParameter) })]
        public string Target;

        public Vector2 Center;
        public float Radius;
        public bool useTargetSize = false;

        GameObject originObject;
        GameObject targetObject;
        StageObject targetStageObject;

        public override void OnEnter()
        {
            originObject = getGameObjectByName(Origin);
            targetObject = getGameObjectByName(Target);

            if(targetObject != null)
                targetStageObject = targetObject.GetComponent<StageObject>();
        }

        public override bool Validate()
        {
            if(originObject == null || targetObject == null)
                return false;

            // Center.x runs along the origin's forward and Center.y along its right. With the
            // origin at zero facing +z, Center (2,1) places the circle at (1,0,2).
            Vector3 localCenter = Center.x * originObject.transform.forward + Center.y * originObject.transform.right;
            Vector3 worldCenter = originObject.transform.position + localCenter;

            float radius = Radius;
            // Grows the radius by the target's GetRadius value, so Radius 3 with GetRadius 1 tests
            // against 4.
            if(useTargetSize && targetStageObject != null)
            {
                radius += targetStageObject.GetRadius();
            }

            // Uses full 3D distance, so height counts. The test is strict, so a target exactly on
            // the edge is outside.
            return (targetObject.transform.position - worldCenter).sqrMagnitude < radius * radius;
        }

        /// <summary>
        /// "Owner" or an empty name gives the owner; any other name must refer to a GameObject
        /// parameter.
        /// </summary>
        GameObject getGameObjectByName(string name)
        {
            if(name == "Owner" || string.IsNullOrEmpty(name))
                return owner.gameObject;
            else
                return ((GameObjectParameter)owner.GetParameter(name)).Value;
        }

    }
}
