// Stand-in for UnityEngine.NavMeshAgent: there is no navigation mesh here; the agent holds its velocity.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		public Vector3 velocity { get; set; }
		public Vector3 desiredVelocity { get { return velocity; } }
	}
}
