// Stand-in for Unity's UnityEngine.AI.NavMeshAgent: moves its object straight towards its
// destination at its speed each frame (the stand-in NavMesh has no obstacles, so the path is the
// straight line), until it is within its stopping distance. Move displaces it directly. The frames
// are run by a hidden object's Update, created when the first agent is enabled.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;

        public float speed { get; set; } = 3.5f;

        /// <summary>
        /// Only stored: Step never turns the object, while Unity's agent rotates it toward its
        /// movement by default.
        /// </summary>
        public float angularSpeed { get; set; } = 120f;

        public float stoppingDistance { get; set; }

        public bool isStopped { get; set; }

        public bool hasPath { get; private set; }

        public Vector3 velocity { get; set; }

        public Vector3 steeringTarget
        {
            get { return hasPath ? _destination : transform.position; }
        }

        public float remainingDistance
        {
            get { return hasPath ? Vector3.Distance(transform.position, _destination) : 0f; }
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!hasPath || remainingDistance <= stoppingDistance)
                {
                    return Vector3.zero;
                }
                return (_destination - transform.position).normalized * speed;
            }
        }

        public NavMeshPath path
        {
            get
            {
                NavMeshPath current = new NavMeshPath();
                if (hasPath)
                {
                    NavMesh.CalculatePath(transform.position, _destination, NavMesh.AllAreas, current);
                }
                return current;
            }
            set
            {
                hasPath = value.corners.Length > 0;
                if (hasPath)
                {
                    _destination = value.corners[value.corners.Length - 1];
                }
            }
        }

        /// <summary>
        /// Always returns true, and hasPath is set at once; in Unity the path can still be pending
        /// after the call.
        /// </summary>
        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            hasPath = true;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(transform.position, targetPosition, NavMesh.AllAreas, path);
        }

        public void Move(Vector3 offset)
        {
            transform.position += offset;
        }

        private void OnEnable()
        {
            NavMeshRunner.Ensure();
        }

        internal void Step(float deltaTime)
        {
            if (!hasPath || isStopped)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 toTarget = _destination - transform.position;
            float distance = toTarget.magnitude;
            if (distance <= stoppingDistance || distance <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            // Moves at full speed from the first frame and stops dead at the stopping distance,
            // unlike Unity's agent, which accelerates and brakes.
            float step = Mathf.Min(speed * deltaTime, distance);
            Vector3 offset = toTarget / distance * step;
            transform.position += offset;
            velocity = deltaTime > 0f ? offset / deltaTime : Vector3.zero;
        }
    }

    // A hidden object whose Update moves every enabled agent by the frame's time.
    internal class NavMeshRunner : MonoBehaviour
    {
        private static NavMeshRunner _instance;

        internal static void Ensure()
        {
            if (_instance != null || Host.Deferring)
            {
                return;
            }
            GameObject go = new GameObject("[NavMesh]");
            _instance = go.AddComponent<NavMeshRunner>();
            DontDestroyOnLoad(go);
        }

        private void Update()
        {
            foreach (NavMeshAgent agent in FindObjectsOfType<NavMeshAgent>())
            {
                agent.Step(Time.deltaTime);
            }
        }
    }
}
