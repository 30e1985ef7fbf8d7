using UnityEngine;
using Spine;
using System;
using AISystem.AI;
using UI.Common;
using dbg = DebugXml.Logger;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Quest")]
	public class FailedQuest : BaseAction
	{
		public FailedQuest()
		{
		}
		#region implemented abstract members of BaseAction
		public override void OnEnter()
		{
			if (GlobalDataManager.I.DL_DownloadScene)
			{
				CompleteQuest.RequestQuest();
			}
			else 
			{
                // In co-op, when failing is not allowed yet, it returns without Finish, so the
                // action stays unfinished rather than failing the mission.
                if(CoopManager.I.IsCoop && CoopManager.I.CanFail() == false)
                {
                    return;
                }
				StageManager.I.FailMission();

				Finish();
			}
		}

		#endregion

	}
}
