using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>パラメータの値を設定する。</summary>
	[System.Serializable]
	[Category("Parameter")]
	public class SetRandomInt : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string store;
		[MinMax(-20,20,true)] public MinMax value;


		public SetRandomInt()
		{
		}

		public override void OnEnter()
		{
			// RoundToInt rounds halves to the even integer, so a draw of 2.5 stores 2 and 3.5
			// stores 4.
			int v = Mathf.RoundToInt(value.GetRandom());

			owner.SetInt(store, v);

			Finish();
		}
	}
}
