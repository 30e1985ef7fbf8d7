using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>シチュエーションの作成</summary>
	[System.Serializable]
	[Category("Quest")]
	public class SetupEpsodeSituation : BaseAction
	{
		public int situationId;

		public SetupEpsodeSituation()
		{
		}

		#region implemented abstract members of BaseAction

		public override void OnEnter ()
		{
			InGameManager.I.SetupEpsodeSituation(situationId);

			Finish();
		}

		#endregion
	}
}
