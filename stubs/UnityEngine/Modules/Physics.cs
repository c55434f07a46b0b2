// Stand-in for Unity's UnityEngine.Physics queries, RaycastHit and QueryTriggerInteraction. Each
// query tests every live collider (enabled, on an active object, on a layer in the mask) as a box
// (see Collider.cs) and reports the nearest hits. Sphere, capsule and box casts sweep the ray
// against the collider's box grown by the cast shape. As in the engine, a cast that starts inside
// a collider does not hit it.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }

        public Transform transform
        {
            get { return collider == null ? null : collider.transform; }
        }
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Nearest(Cast(origin, direction, Vector3.zero, Quaternion.identity, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Here the hits come back sorted by distance. Unity's RaycastAll returns them in no
            // set order.
            return Cast(origin, direction, Vector3.zero, Quaternion.identity, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 delta = end - start;
            return Raycast(start, delta, out hitInfo, delta.magnitude, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // The box is grown by the radius along each axis, so its corners stay square. Near a
            // collider's edges or corners, this can report a hit that Unity's rounded sphere sweep
            // would report later or miss.
            Vector3 grow = new Vector3(radius, radius, radius);
            bool found = Nearest(Cast(origin, direction, grow, Quaternion.identity, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
            if (found)
            {
                // The contact lies on the sphere's surface, towards the collider.
                hitInfo.point = origin + direction.normalized * hitInfo.distance - hitInfo.normal * radius;
            }
            return found;
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 grow = new Vector3(radius, radius, radius);
            List<RaycastHit> hits = Cast(origin, direction, grow, Quaternion.identity, maxDistance, layerMask, queryTriggerInteraction);
            for (int i = 0; i < hits.Count; i++)
            {
                RaycastHit hit = hits[i];
                hit.point = origin + direction.normalized * hit.distance - hit.normal * radius;
                hits[i] = hit;
            }
            return hits.ToArray();
        }

        // The capsule sweeps as the nearer of the spheres at its two ends.
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Only the two end spheres are swept. A collider that only the capsule's middle would
            // touch, such as a thin post between the two ends, is missed here. Unity sweeps the
            // whole capsule.
            bool hit1 = SphereCast(point1, radius, direction, out RaycastHit first, maxDistance, layerMask, queryTriggerInteraction);
            bool hit2 = SphereCast(point2, radius, direction, out RaycastHit second, maxDistance, layerMask, queryTriggerInteraction);
            if (hit1 && (!hit2 || first.distance <= second.distance))
            {
                hitInfo = first;
                return true;
            }
            hitInfo = second;
            return hit2;
        }

        public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Only the box's orientation and extents shape this test. Like Unity's overload
            // without a RaycastHit, it reports whether anything was hit, not what was hit.
            return Cast(center, direction, halfExtents, orientation, maxDistance, layerMask, queryTriggerInteraction).Count > 0;
        }

        // The scene's colliders, looked up again only when what is active or alive has changed
        // (many rays in one frame, e.g. a heightmap bake, then walk only these).
        private static Collider[] _colliders;
        private static int _collidersVersion = -1;

        internal static IEnumerable<Collider> LiveColliders(int layerMask, QueryTriggerInteraction query)
        {
            if (_colliders == null || _collidersVersion != Host.Version)
            {
                _colliders = Object.FindObjectsOfType<Collider>();
                _collidersVersion = Host.Version;
            }
            foreach (Collider c in _colliders)
            {
                if (!c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
                {
                    continue;
                }
                if (c.isTrigger && query == QueryTriggerInteraction.Ignore)
                {
                    continue;
                }
                yield return c;
            }
        }

        // Sweeps a box of the given half extents and orientation (zero extents: a ray) along the
        // direction and returns every hit sorted by distance.
        private static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, Vector3 castHalf, Quaternion castRotation,
            float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude == 0f)
            {
                return hits;
            }
            Vector3 dir = direction.normalized;
            foreach (Collider c in LiveColliders(layerMask, query))
            {
                c.GetWorldBox(out Vector3 center, out Quaternion rotation, out Vector3 half);
                Quaternion toLocal = Quaternion.Inverse(rotation);
                Vector3 grown = half + ProjectedExtents(toLocal * castRotation, castHalf);
                if (IntersectBox(toLocal * (origin - center), toLocal * dir, grown, out float distance, out Vector3 localNormal)
                    && distance <= maxDistance)
                {
                    hits.Add(new RaycastHit
                    {
                        point = origin + dir * distance,
                        normal = rotation * localNormal,
                        distance = distance,
                        collider = c
                    });
                }
            }
            return hits.OrderBy(h => h.distance).ToList();
        }

        // How far a box of the given half extents and rotation reaches along each local axis.
        private static Vector3 ProjectedExtents(Quaternion rotation, Vector3 half)
        {
            Vector3 ax = rotation * new Vector3(half.x, 0f, 0f);
            Vector3 ay = rotation * new Vector3(0f, half.y, 0f);
            Vector3 az = rotation * new Vector3(0f, 0f, half.z);
            return new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
        }

        // Slab test of a ray against an axis-aligned box centred at the origin.
        private static bool IntersectBox(Vector3 origin, Vector3 dir, Vector3 half, out float distance, out Vector3 normal)
        {
            float[] o = { origin.x, origin.y, origin.z };
            float[] d = { dir.x, dir.y, dir.z };
            float[] h = { half.x, half.y, half.z };
            float tMin = float.NegativeInfinity;
            float tMax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            distance = 0f;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < -h[i] || o[i] > h[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i];
                float t2 = (h[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float swap = t1;
                    t1 = t2;
                    t2 = swap;
                }
                if (t1 > tMin)
                {
                    tMin = t1;
                    axis = i;
                    sign = d[i] > 0f ? -1f : 1f;
                }
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax)
                {
                    return false;
                }
            }
            if (axis < 0 || tMin < 0f)
            {
                return false;
            }
            distance = tMin;
            normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return true;
        }

        private static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
            return hits.Count > 0;
        }
    }
}
