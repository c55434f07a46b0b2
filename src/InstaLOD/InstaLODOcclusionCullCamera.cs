using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace InstaLOD
{
	// It's important to keep this in a specific memory layout. The struct
    // functions as a transfer for data between Unity/C#/C++.
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct InstaLODOcclusionCullCamera
    {
        // The position of the camera in world space.
        public Vector3 Position;

        // Cameras right vector in world space (https://docs.unity3d.com/ScriptReference/Camera-cameraToWorldMatrix.html).
        public Vector3 Right;

        // Cameras up vector in world space (https://docs.unity3d.com/ScriptReference/Camera-cameraToWorldMatrix.html).
        public Vector3 Up;

        // Cameras forward vector in world space (https://docs.unity3d.com/ScriptReference/Camera-cameraToWorldMatrix.html).
        public Vector3 Forward;

        // Equals cameras near clipping plane https://docs.unity3d.com/ScriptReference/Camera-nearClipPlane.html
        public float NearPlane;

        // Equals cameras far clipping plane https://docs.unity3d.com/ScriptReference/Camera-farClipPlane.html
        public float FarPlane;

        // Vertical Field of View in Degrees 
        public float FieldOfViewInDegrees;

        // The cullcamera is using orthogonal projection. 
        public NativeBool IsOrthogonal;

        // Scale of orthogonal frustum. 
        public float OrthogonalScale;

        // "Screen Aspect" of frustum. 
        public float Aspect;
    }
}
