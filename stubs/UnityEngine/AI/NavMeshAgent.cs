// Stand-in for Unity's NavMeshAgent: the whole world is open water (always on the NavMesh); each frame it moves
// straight toward its destination at Unity's default speed while updatePosition is set, turning to face its way when updateRotation is set.
namespace UnityEngine.AI
{
	public class NavMeshAgent : MonoBehaviour
	{
		const float speed = 3.5f; // Unity's default
		Vector3 destination;
		bool hasPath;
		public bool isStopped { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool isOnNavMesh => isActiveAndEnabled;
		// Without a simulated position of its own, placing the agent moves its transform while updatePosition is set.
		public Vector3 nextPosition { set { if (updatePosition) transform.position = value; } }

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			return true;
		}

		void Update()
		{
			var way = destination - transform.position;
			var distance = way.magnitude;
			if (!hasPath || isStopped || !updatePosition || distance <= 0f) return;
			transform.position += way * (Mathf.Min(speed * Time.deltaTime, distance) / distance);
			var flat = new Vector3(way.x, 0f, way.z);
			if (updateRotation && flat != Vector3.zero) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
