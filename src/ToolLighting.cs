/*
 * Editor buttons for lighting setup: one logs this object's rendering layer mask, one writes a
 * single mask to every MeshRenderer below it, and one adds a MeshCollider to each renderer that
 * has no Collider of any type.
 */
using UnityEngine;
using EasyButtons;

public class ToolLighting : MonoBehaviour
{
    [Button()]
    public void GetSelectedLigthLayer()
    {
        Debug.Log(this.GetComponent<MeshRenderer>().renderingLayerMask);
    }

    [Button()]
    public void AffectLightLayer(uint value)
    {
        foreach (MeshRenderer renderer in transform.GetComponentsInChildren<MeshRenderer>())
        {
            renderer.renderingLayerMask = value;
        }
    }

    [Button()]
    public void AddColliderMeshAllChild()
    {
        var listRenderersChilds = GetComponentsInChildren<MeshRenderer>();
        foreach (var renderer in listRenderersChilds)
        {
            if (renderer.GetComponent<Collider>() == null)
            {
                renderer.gameObject.AddComponent(typeof(MeshCollider));
            }
        }
    }

}
