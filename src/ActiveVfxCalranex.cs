/*
 * Switches every GameObject in the assigned list on or off together through two public calls.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActiveVfxCalranex : MonoBehaviour
{
    public List<GameObject> VFXConstruction;

    public void ActiveVFX() => VFXConstruction.ForEach(s => s.SetActive(true));

    public void DeActiveVFX() => VFXConstruction.ForEach(s => s.SetActive(false));
}
