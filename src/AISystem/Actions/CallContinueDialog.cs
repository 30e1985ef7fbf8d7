using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class CallContinueDialog : BaseAction
	{
		public CallContinueDialog()
		{
		}

		#region implemented abstract members of BaseAction

		public override void OnEnter ()
		{
			// 確認ダイアログの表示
			StageManager.I.Continue ();

			Finish();
		}

		#endregion
	}
}
