using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	[System.Serializable]
	[Category("Sound")]
	public class PlayBGM : BaseAction
	{
		public int bgmId;

		#region implemented abstract members of BaseAction

		public override void OnEnter ()
		{
			// The int is cast straight to the BGM enum, so it must be a valid BGM value.
			SoundManager.I.Play ((SoundManager.BGM)bgmId, true, null, false);

			Finish ();
		}

		#endregion
	}
}
