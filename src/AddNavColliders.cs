/*
 * Sorts this object and its active children by renderer material: if the shared material's name
 * contains the reference material's name, the object moves to the Water layer and gets a nav mesh
 * obstacle in place of its collider. Any other rendered object moves to Default and gets the
 * physic material on its existing collider or a newly added mesh collider.
 */
using UnityEngine;

internal class AddNavColliders : MonoBehaviour {
    public PhysicMaterial m_PhysicMaterial;
    public Material m_material;

    public void addCollidersInGame() {
        if (m_PhysicMaterial != null && m_material != null) {
            Debug.Log(m_material.name);
            // The array includes this object's own transform; inactive children are left out.
            Transform[] objects = gameObject.GetComponentsInChildren<Transform>();



            foreach (Transform go in objects) {

                var col = go.GetComponent<Collider>();
                var renderer = go.GetComponent<Renderer>();



                if (renderer != null) {
                    print(renderer.sharedMaterial.name);
                    // This checks for containment, not equality, so any longer name that includes
                    // the reference name also counts as a match.
                    if (renderer.sharedMaterial.name.Contains(m_material.name)) {
                        go.gameObject.layer = LayerMask.NameToLayer("Water");
                        if (col != null) {

                            go.GetComponent<Collider>().enabled = false;
                            go.gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();

                        }



                    }
                    else {
                        go.gameObject.layer = LayerMask.NameToLayer("Default");


                        if (col == null) {
                            go.gameObject.AddComponent<MeshCollider>();
                            go.GetComponent<Collider>().material = m_PhysicMaterial;



                        }
                        else {

                            col.material = m_PhysicMaterial;


                        }
                    }
                }
            }


        }
    }
}
