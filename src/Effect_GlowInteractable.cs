/*
 * Puts the single glow material in every material slot of each Renderer under this object. It
 * builds an array as long as the renderer's current shared materials, so the slot count stays the
 * same.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using EasyButtons;

public class Effect_GlowInteractable : MonoBehaviour
{
    public Material glowMat;

    [Button()]
    public void ApplyEffect()
    {   
        foreach (var renderer in transform.GetComponentsInChildren<Renderer>())
        {
            List<Material> temp = new List<Material>();
            for (int matCount = 0; matCount < renderer.sharedMaterials.Count(); matCount++)
            {
                temp.Add(glowMat);
            }
            renderer.sharedMaterials = temp.ToArray();
        }
    }
}
