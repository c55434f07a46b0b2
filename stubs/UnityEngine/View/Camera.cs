// Stand-in for Unity's UnityEngine.Camera: a perspective camera at its Transform (position and
// rotation), looking along its forward axis, with a vertical field of view and a viewport of
// Screen.width x Screen.height pixels. Converts between world points, viewport/screen points and rays.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        public float nearClipPlane { get; set; } = 0.3f;

        private static readonly System.Collections.Generic.List<Camera> enabledCameras = new System.Collections.Generic.List<Camera>();

        // The first enabled camera tagged "MainCamera" in the scene (kept as cameras are enabled, as the engine does).
        public static Camera main
        {
            get
            {
                foreach (Camera camera in enabledCameras)
                {
                    if (camera != null && camera.CompareTag("MainCamera") && camera.gameObject.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        private void OnEnable()
        {
            enabledCameras.Add(this);
        }

        private void OnDisable()
        {
            enabledCameras.Remove(this);
        }

        private void OnDestroy()
        {
            enabledCameras.Remove(this);
        }

        public Rect pixelRect => new Rect(0f, 0f, Screen.width, Screen.height);

        private float TanHalfFov => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

        private float Aspect => (float)Screen.width / Screen.height;

        // x, y in [0, 1] across the view; z is the distance in front of the camera along its forward axis.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = local.z;
            float tan = TanHalfFov;
            return new Vector3(
                local.x / (depth * tan * Aspect) * 0.5f + 0.5f,
                local.y / (depth * tan) * 0.5f + 0.5f,
                depth);
        }

        // x, y in pixels from the bottom-left corner; z as in WorldToViewportPoint.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        // The ray from the near plane through the screen pixel (z of pos is ignored).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float tan = TanHalfFov;
            Vector3 localDirection = new Vector3(
                (pos.x / Screen.width * 2f - 1f) * tan * Aspect,
                (pos.y / Screen.height * 2f - 1f) * tan,
                1f);
            Quaternion rotation = transform.rotation;
            Vector3 origin = transform.position + rotation * (localDirection * nearClipPlane);
            return new Ray(origin, rotation * localDirection);
        }
    }
}
