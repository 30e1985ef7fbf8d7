// Stand-in for UnityEngine.NavMeshAgent: there is no navigation mesh here; the agent holds its settings
// and destination, and answers its velocity.
namespace UnityEngine
{
	public sealed class NavMeshAgent : Behaviour
	{
		public Vector3 destination { get; set; }
		public float speed { get; set; }
		public float angularSpeed { get; set; }
		public float acceleration { get; set; }
		public float stoppingDistance { get; set; }
		public float radius { get; set; }
		public float height { get; set; }
		public bool updatePosition { get; set; }
		public bool updateRotation { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 desiredVelocity { get { return velocity; } }
		public bool hasPath { get { return false; } }
		public bool pathPending { get { return false; } }
		public float remainingDistance { get { return (destination - transform.position).magnitude; } }
		public bool isOnNavMesh { get { return false; } }

		public bool SetDestination(Vector3 target) { destination = target; return true; }
		public void Stop() { velocity = Vector3.zero; }
		public void Resume() { }
		public void ResetPath() { destination = transform.position; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; return true; }
	}
}
