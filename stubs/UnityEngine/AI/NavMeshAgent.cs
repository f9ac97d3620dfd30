// Stand-in for Unity's NavMeshAgent: the whole world is open water (always on the NavMesh); each frame it moves
// straight toward its destination at its speed, turning to face its way when updateRotation is set.
namespace UnityEngine.AI
{
	public class NavMeshAgent : MonoBehaviour
	{
		Vector3 simulated;
		bool hasPath;
		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public bool isStopped { get; set; }
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public bool isOnNavMesh => isActiveAndEnabled;
		public Vector3 destination { get; set; }
		// The simulated position; it drives the transform while updatePosition is set.
		public Vector3 nextPosition
		{
			get => updatePosition ? transform.position : simulated;
			set { simulated = value; if (updatePosition) transform.position = value; }
		}

		public bool SetDestination(Vector3 target)
		{
			destination = target;
			hasPath = true;
			return true;
		}

		void OnEnable() => simulated = transform.position;

		void Update()
		{
			var from = nextPosition;
			var way = destination - from;
			var distance = way.magnitude;
			if (!hasPath || isStopped || distance <= stoppingDistance || distance <= 0f) return;
			simulated = from + way * (Mathf.Min(speed * Time.deltaTime, distance) / distance);
			if (updatePosition) transform.position = simulated;
			var flat = new Vector3(way.x, 0f, way.z);
			if (updateRotation && flat != Vector3.zero) transform.rotation = Quaternion.LookRotation(flat);
		}
	}
}
