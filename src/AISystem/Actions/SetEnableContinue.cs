using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class SetEnableContinue : BaseAction
	{
		public bool isContinueEnable = true;

		public SetEnableContinue()
		{
		}

		public override void OnEnter ()
		{
			InGameManager.I.IsEnableContinue = this.isContinueEnable;

			Finish();
		}
	}
}
