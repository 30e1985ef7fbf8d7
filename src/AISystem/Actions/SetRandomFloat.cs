using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>パラメータの値を設定する。</summary>
	[System.Serializable]
	[Category("Parameter")]
	public class SetRandomFloat : BaseAction
	{
		[StoreParameter(true, typeof(FloatParameter))]
		public string store;
		[MinMax(-20,20)] public MinMax value;


		public SetRandomFloat()
		{
		}

		public override void OnEnter()
		{
			// A new random value is drawn on every entry into the state; the inspector range is
			// limited to -20 to 20.
			owner.SetFloat(store, value.GetRandom());

			Finish();
		}
	}
}
