/*
 * Serializable record grouping a named mesh with its renderer, collider, texture, transform and a
 * thickness value, so the group can be edited in the Unity inspector.
 */
using UnityEngine;

namespace MeshLib
{
    [System.Serializable]
    public class Meshes
    {
        public string name;

        /// <summary>
        /// Range only limits inspector editing. The constructor's default of 8 falls inside it, but
        /// code can assign any value.
        /// </summary>
        [Range(0.1f, 10f)]
        public float thickness;

        public Mesh mesh;
        public Renderer renderer;
        public MeshCollider collider;
        public Texture texture;
        public Transform transform;

        public Meshes(string name, Mesh mesh, Transform transf, Renderer rend = null,
            float thickness = 8f, MeshCollider coll = null, Texture texture = null)
        {
            this.name = name;
            this.mesh = mesh;
            this.renderer = rend;
            this.texture = texture;
            this.thickness = thickness;
            this.collider = coll;
            this.transform = transf;
        }
    }
}
