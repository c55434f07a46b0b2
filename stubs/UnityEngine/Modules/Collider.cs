// Stand-in for Unity's physics colliders (UnityEngine.Collider, BoxCollider, MeshCollider,
// WheelCollider, PhysicMaterial, WheelFrictionCurve). Each collider is a box in its transform: a
// BoxCollider's center and size, a MeshCollider's mesh bounds, any other collider a unit box scaled
// by its transform. Physics queries and trigger messages test against that box.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool _enabled = true;
        private bool _isTrigger;

        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        public bool isTrigger
        {
            get { return _isTrigger; }
            set { _isTrigger = value; }
        }

        public PhysicMaterial material { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject == null ? null : GetComponentInParent<Rigidbody>(); }
        }

        // The world axis-aligned box that encloses the collider's box.
        public Bounds bounds
        {
            get
            {
                GetWorldBox(out Vector3 center, out Quaternion rotation, out Vector3 half);
                Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
                Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
                Vector3 az = rotation * new Vector3(0f, 0f, half.z);
                Vector3 extents = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(center, extents * 2f);
            }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            GetWorldBox(out Vector3 center, out Quaternion rotation, out Vector3 half);
            Vector3 local = Quaternion.Inverse(rotation) * (position - center);
            Vector3 clamped = new Vector3(
                Mathf.Clamp(local.x, -half.x, half.x),
                Mathf.Clamp(local.y, -half.y, half.y),
                Mathf.Clamp(local.z, -half.z, half.z));
            return center + rotation * clamped;
        }

        // The box in the collider's own transform space.
        internal virtual void GetLocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.one;
        }

        internal void GetWorldBox(out Vector3 center, out Quaternion rotation, out Vector3 halfExtents)
        {
            GetLocalBox(out Vector3 localCenter, out Vector3 localSize);
            Transform t = transform;
            Vector3 scaled = Vector3.Scale(localSize, t.lossyScale);
            center = t.TransformPoint(localCenter);
            rotation = t.rotation;
            halfExtents = new Vector3(Mathf.Abs(scaled.x), Mathf.Abs(scaled.y), Mathf.Abs(scaled.z)) * 0.5f;
        }

        // Active in the scene and switched on.
        internal bool IsLive
        {
            get { return this && _enabled && gameObject != null && gameObject.activeInHierarchy; }
        }

        private void Awake()
        {
            PhysicsRunner.Ensure();
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetLocalBox(out Vector3 boxCenter, out Vector3 boxSize)
        {
            boxCenter = center;
            boxSize = size;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override void GetLocalBox(out Vector3 boxCenter, out Vector3 boxSize)
        {
            if (sharedMesh == null)
            {
                base.GetLocalBox(out boxCenter, out boxSize);
                return;
            }
            Bounds b = sharedMesh.bounds;
            boxCenter = b.center;
            boxSize = b.size;
        }
    }

    public class WheelCollider : Collider
    {
        public float steerAngle { get; set; }
        public float motorTorque { get; set; }
        public float brakeTorque { get; set; }
        public float suspensionDistance { get; set; } = 0.3f;
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }

        // A wheel touches the ground when a collider lies below it within its suspension travel.
        public bool isGrounded
        {
            get
            {
                if (gameObject == null)
                {
                    return false;
                }
                Vector3 down = -transform.up;
                foreach (RaycastHit hit in Physics.RaycastAll(transform.position, down, suspensionDistance + 0.5f * transform.lossyScale.y))
                {
                    if (hit.collider != this && hit.collider.attachedRigidbody != attachedRigidbody)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        // Part of the physics step (PhysicsRunner): a grounded wheel pushes its body along the way
        // it points by its motor torque, its brake torque slows the body, and a steered wheel turns
        // the body about its up axis as a car's front wheels do (shared between the steered wheels).
        internal void Drive(float dt, int steeredWheels)
        {
            Rigidbody body = attachedRigidbody;
            if (!enabled || body == null || body.isKinematic || !isGrounded)
            {
                return;
            }
            Vector3 heading = Quaternion.AngleAxis(steerAngle, transform.up) * transform.forward;
            body.velocity += heading * (motorTorque / (WheelRadius * body.mass) * dt);
            float speed = body.velocity.magnitude;
            float slow = brakeTorque / (WheelRadius * body.mass) * dt;
            body.velocity = speed <= slow ? Vector3.zero : body.velocity * (1f - slow / Mathf.Max(speed, 1e-6f));
            float arm = Vector3.Dot(transform.position - body.position, body.transform.forward);
            if (steerAngle != 0f && steeredWheels > 0 && Mathf.Abs(arm) > 0.01f)
            {
                float along = Vector3.Dot(body.velocity, body.transform.forward);
                float yaw = along * Mathf.Tan(steerAngle * Mathf.Deg2Rad) / arm * dt * Mathf.Rad2Deg / steeredWheels;
                Quaternion turn = Quaternion.AngleAxis(yaw, body.transform.up);
                body.transform.rotation = turn * body.transform.rotation;
                body.velocity = turn * body.velocity;
            }
        }

        // Unity's default wheel radius.
        private const float WheelRadius = 0.5f;

        // The wheel sits at its transform; there is no suspension simulation.
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            if (gameObject == null)
            {
                pos = Vector3.zero;
                quat = Quaternion.identity;
                return;
            }
            pos = transform.position;
            quat = transform.rotation;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public class PhysicMaterial : Object
    {
    }

    public class Collision
    {
    }
}
