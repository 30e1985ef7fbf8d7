using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>ステージ遷移。</summary>
	[System.Serializable]
	[Category("Stage")]
	public class ChangeStage : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string Value;


		public ChangeStage()
		{
		}

		#region implemented abstract members of BaseAction

		public override void OnEnter ()
		{
			// Stage 0 means no change, both when no parameter name is set and when the parameter
			// holds 0.
			int stageNo = 0;
			if (!string.IsNullOrEmpty(this.Value))
			{
				NamedParameter nameParam = this.owner.GetParameter(this.Value);
				if (null == nameParam)
				{
					Finish();
					return;
				}

				stageNo = (nameParam as IntParameter).Value;
			}

			if (StageManager.IsValid() && stageNo != 0)
			{
				// Passes -1 and Vector3.forward as the fixed extra arguments of the stage change.
				StageManager.I.ChangeStage (stageNo, -1, Vector3.forward);
			}

			Finish();
		}

		#endregion
	}
}
