using UnityEngine;
using Spine;
using System;
using AISystem.AI;

namespace AISystem.Actions.NavMeshAgent
{
	/// <summary>
	/// Reads the agent's desired velocity projected onto the owner's facing direction and stores
	/// its length each update; it never calls Finish, so it runs for as long as its state is
	/// active.
	/// </summary>
	[System.Serializable]
	[Category("NavMeshAgent")]
	public class GetProjectedVelocity : BaseAction
	{
		[StoreParameter(true, typeof(FloatParameter))]
		public string store;

		private UnityEngine.NavMeshAgent agent;

		public GetProjectedVelocity()
		{
		}

		public override void OnAwake()
		{
			// Cached once on awake, so the NavMeshAgent must already be on the owner by then.
			this.agent = base.owner.GetComponent<UnityEngine.NavMeshAgent>();
		}

		public override void OnUpdate()
		{
			FloatParameter parameter = this.owner.GetParameter(this.store) as FloatParameter;
			// Magnitude drops the sign, so moving backwards along the facing also stores a
			// positive speed; for example a desired velocity of (3,0,4) with forward (0,0,1)
			// stores 4.
			parameter.Value = Vector3.Project(this.agent.desiredVelocity, base.owner.transform.forward).magnitude;
		}
	}
}
