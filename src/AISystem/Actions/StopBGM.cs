using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Sound")]
	public class StopBGM : BaseAction
	{
		#region implemented abstract members of BaseAction

		public override void OnEnter ()
		{
			// Stops the music with a fade time of 0.
			SoundManager.I.StopBGM (0f);

			Finish ();
		}

		#endregion
	}
}
