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
	public class CompleteQuestSimple : BaseAction
	{
		public CompleteQuestSimple()
		{
		}
		#region implemented abstract members of BaseAction
		public override void OnEnter()
		{
			// Unlike CompleteQuest, this does not call Finish in the download scene, so the action
			// stays running while the request is pending.
			if (GlobalDataManager.I.DL_DownloadScene)
			{
				CompleteQuest.RequestQuest();
			}
			else 
			{
				StageManager.I.CompleteMissionSimple();

				Finish();
			}
		}

		#endregion

	}
}
