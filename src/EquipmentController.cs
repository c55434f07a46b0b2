/*
 * Tags an equipment prefab with its item and plays its child visual effect when asked.
 */
using MimeRia.Character;
using UnityEngine;
using UnityEngine.VFX;

public class EquipmentController : MonoBehaviour
{
    public ITEM Item;
    public bool ShowInSpine = false;

    public void ActivateVFX()
    {
        GetComponentInChildren<VisualEffect>(true).Play();
    }
}
