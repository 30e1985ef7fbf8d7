using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class CallMissionDescriptionDialog : BaseAction
	{
		public bool isContinueEnable = true;
		/// <summary>制限時間を持つか</summary>
		public bool isLimitTimeOnly = false;
		[StoreParameter(false, typeof(FloatParameter))]
		public string Value;
		[StoreParameter(false, typeof(StringParameter))]
		public string Message;


		public CallMissionDescriptionDialog()
		{
		}

		/// <summary>
		/// Builds the dialog text from an optional time-limit float and an optional message string;
		/// -1 means the quest has no time limit.
		/// </summary>
		public override void OnEnter()
		{
			string desc = null;
			if (!string.IsNullOrEmpty(this.Value))
			{
				// Stays -1 when the named parameter does not exist, which is then treated as no
				// time limit.
				float value = -1f;
				NamedParameter nameParam = this.owner.GetParameter(this.Value);
				if (null != nameParam)
				{
					value = (nameParam as FloatParameter).Value;
				}


				// 時間制限のみのダイアログを許可しない場合
				if (this.isContinueEnable == true && this.isLimitTimeOnly == true && value == -1f)
				{
					this.Finish();
					return;
				}

				// Any value above -1, including 0, counts as having a time limit.
				if (-1f < value)
				{
					// ダイアログのパラメータを無視した場合は固定メッセージ「クリア条件 + 残り時間:」とパラメータを表示
					desc = MessageManager.I.GetMessage(global::Message.Common_msg.STAGE_CLEAR_CONDITION_TIMELIMIT);
					
					if (!string.IsNullOrEmpty(this.Message))
					{
						// パラメータが存在するか
						nameParam = this.owner.GetParameter(this.Message);
						if (null != nameParam)
						{
							string paramStr = (nameParam as StringParameter).Value;
							if (!string.IsNullOrEmpty(paramStr))
							{
								// A non-empty message parameter replaces the fixed time-limit
								// text; an empty one keeps it.
								desc = paramStr;
							}
						}
					}
				}
			}


			// desc stays null when no float parameter name is set or the quest has no time limit.
			InGameManager.I.CallDescriptionDialog(this.isContinueEnable, desc);


			Finish();
		}
	}
}
