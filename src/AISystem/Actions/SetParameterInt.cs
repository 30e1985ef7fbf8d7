using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>パラメータの値を設定する。</summary>
	[System.Serializable]
	[Category("Parameter")]
	public class SetParameterInt : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string store;
		public int value;


		public SetParameterInt()
		{
		}

		public override void OnEnter ()
		{
			// Writes the configured constant on every entry, overwriting whatever the parameter
			// held before.
			owner.SetInt(store, value);

			Finish();
		}
	}
}
