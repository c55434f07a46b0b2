/*
 * Adds a MeshCollider to each active Renderer on this object or its children whose object has no
 * Collider yet; it runs from an inspector button.
 */
using UnityEngine;

namespace Tool
{
    public class AddMeshColliderRecursivly : MonoBehaviour
    {

        [EasyButtons.Button]
        public void AddMeshColliderToRenderer()
        {
            var renderers = GetComponentsInChildren<Renderer>();
            foreach (Renderer rend in renderers)
            {
                if (rend.GetComponent<Collider>() == null)
                {
                    rend.gameObject.AddComponent<MeshCollider>();
                }
            }
        }

    }
}
