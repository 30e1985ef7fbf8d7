using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Parameter")]
	public class SetParameterBool : BaseAction
	{
		[StoreParameter(true, typeof(BoolParameter))]
		public string store;
		public bool value;

		public SetParameterBool()
		{
		}

		public override void OnEnter ()
		{
			// Sets the bool and finishes at once, so this action never spans more than one enter.
			owner.SetBool(store, value);

			Finish();
		}
	}
}
