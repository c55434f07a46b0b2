/*
 * Forwards the mouse enter and exit events that Unity raises on this object's collider to the
 * referenced HighLightInteractable.
 */
using UnityEngine;
using MimeRia.Engine;

public class TriggerHightLightInteractableParent : MonoBehaviour
{
    public HighLightInteractable _refInteractable;

    private void OnMouseEnter()
    {
        _refInteractable.OnMouseEnter();
    }

    private void OnMouseExit()
    {
        _refInteractable.OnMouseExit();
    }
}
