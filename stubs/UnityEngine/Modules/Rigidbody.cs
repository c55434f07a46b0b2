// Stand-in for Unity's UnityEngine.Rigidbody and ForceMode. There is no contact solver: a body that
// is not kinematic moves by its velocity each physics step and loses speed as a body resting on the
// ground would (friction plus drag), so a pushed body comes to rest; gravity is not simulated.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Rigidbody : Component
    {
        // Speed lost per second by a free body (1/s).
        private const float RestingFriction = 2f;

        public Vector3 velocity { get; set; }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force:
                    velocity += force * (dt / mass);
                    break;
                case ForceMode.Acceleration:
                    velocity += force * dt;
                    break;
                case ForceMode.Impulse:
                    velocity += force / mass;
                    break;
                default:
                    velocity += force;
                    break;
            }
        }

        internal void Step(float dt)
        {
            if (isKinematic || velocity.sqrMagnitude == 0f)
            {
                return;
            }
            transform.position += velocity * dt;
            float keep = Mathf.Max(0f, 1f - (RestingFriction + drag) * dt);
            velocity = velocity.sqrMagnitude * keep * keep < 1e-6f ? Vector3.zero : velocity * keep;
        }

        private void Awake()
        {
            PhysicsRunner.Ensure();
        }
    }
}
