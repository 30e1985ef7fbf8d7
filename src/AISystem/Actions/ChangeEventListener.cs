using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Stage")]
	public class ChangeEventListener : BaseAction
	{
		public string eventName = string.Empty;
		public string eventArgs = string.Empty;


		public override void OnEnter()
		{
			// The name and arguments are passed through unchanged; both default to empty strings.
			StageManager.I.ChangeEventListener(eventName, eventArgs);
		
			Finish();
		}
	}
}
