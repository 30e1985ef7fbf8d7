using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>パラメータの値を設定する。</summary>
	[System.Serializable]
	[Category("Parameter")]
	public class SetParameterFloat : BaseAction
	{
		[StoreParameter(true, typeof(FloatParameter))]
		public string store;
		public float value;


		public SetParameterFloat()
		{
		}

		public override void OnEnter ()
		{
			// Writes the configured constant on every entry, overwriting whatever the parameter
			// held before.
			owner.SetFloat(store, value);

			Finish();
		}
	}
}
