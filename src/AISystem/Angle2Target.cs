/*
 * Checks whether a target lies within a yaw window around the owner. The target's offset is put
 * into the owner's local space and turned into a rotation, and that rotation's y Euler angle is
 * tested against minAngle and maxAngle.
 */
using UnityEngine;

namespace AISystem
{
	[System.Serializable]
	[Category("GameObject")]
	public class Angle2Target : BaseCondition
	{
		[StoreParameter(true, new System.Type[] { typeof(GameObjectParameter) })]
		public string target;
		public float minAngle;
		public float maxAngle;

		GameObject mTarget;

		public override void OnEnter()
		{
			mTarget = ((GameObjectParameter)owner.GetParameter(target)).Value;
		}

		public override bool Validate()
		{
			if (mTarget != null) 
			{
				Vector3 v = mTarget.transform.position - owner.transform.position;
				// 相手が右(x軸)270度から見てた時何度か求めたいので、回転後の相手の方向を求める
				v = owner.transform.InverseTransformDirection (v); 
				Vector3 euler = Util.LookRotation (v).eulerAngles;

				// Both ends are inclusive. A window written as min 350 and max 10 can never match.
				if (minAngle <= euler.y && maxAngle >= euler.y)
				{
					return true;
				}
			} 
			else 
			{
				// Without a target, this call only retries the lookup and reports false.
				mTarget = owner.GetGameObject(target);
			}
			return false;
		}
	}
}
