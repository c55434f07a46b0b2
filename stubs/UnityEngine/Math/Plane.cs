// Stand-in for Unity's UnityEngine.Plane: a plane given by its unit normal and distance from the origin.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Vector3 ClosestPointOnPlane(Vector3 point)
        {
            float signedDistance = Vector3.Dot(m_Normal, point) + m_Distance;
            return point - m_Normal * signedDistance;
        }
    }
}
