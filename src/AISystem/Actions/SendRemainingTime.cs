using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>
	/// 制限時間をインゲームメッセージに送信するアクション
	/// </summary>
	[System.Serializable]
	[Category("Quest")]
	public class SendRemainingTime : BaseAction
	{
		[StoreParameter(true, typeof(FloatParameter))]
		public string Value;

		public SendRemainingTime()
		{
		}

		public override void OnEnter()
		{
			float value = -1f;
			if (!string.IsNullOrEmpty(this.Value))
			{
				NamedParameter nameParam = this.owner.GetParameter(this.Value);
				if (nameParam != null)
				{
					value = (nameParam as FloatParameter).Value;
				}
			}

			if (!InGameManager.IsValid())
			{
				base.Finish();
				return;
			}

			// 制限時間を持たないクエストは表示しない
			if (value == -1f)
			{
				this.Finish();
				return;
			}

			// 経過時間と制限時間から残り時間を表示
			InGameManager.I.DrawRemainingTime(StageManager.I.GetNowTime(), value);

			Finish();
		}
	}
}
