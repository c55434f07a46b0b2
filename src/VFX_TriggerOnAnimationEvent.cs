/*
 * Plays the first effect in the list whose GameObject name equals the given string; nothing
 * happens if no name matches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.VFX;
using DG.Tweening;

public class VFX_TriggerOnAnimationEvent : MonoBehaviour
{
    public List<VisualEffect> _vfxToTrigger;
    public void TriggerVFX(string vfxName)
    {
        foreach (var vfx in _vfxToTrigger)
        {
            if(vfx.gameObject.name == vfxName)
            {
                vfx.Play();
                // Later effects with the same name are not played.
                break;
            }
        }
    }
}
