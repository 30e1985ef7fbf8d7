using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions
{
	/// <summary>パラメータの内容を加算する。</summary>
	[System.Serializable]
	[Category("Parameter")]
	public class AddParameterInt : BaseAction
	{
		[StoreParameter(true, typeof(IntParameter))]
		public string store;

		public int value;

		/// <summary>
		/// Reads, adds and writes back in one enter, so each entry into the state adds value once;
		/// a negative value subtracts.
		/// </summary>
		public override void OnEnter()
		{
			int v = owner.GetInt(store);
			v += value;
			owner.SetInt(store, v);
			Finish();
		}
	}
}
