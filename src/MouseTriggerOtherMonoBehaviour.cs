/*
 * Forwards mouse enter, exit and down on this collider to a GenericInteractable elsewhere through
 * SendMessage, so that object highlights or clicks as if it were hovered itself. It then raises
 * its own matching UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class MouseTriggerOtherMonoBehaviour : MonoBehaviour
{
    public GenericInteractable RefMb;
    public UnityEvent OnEnter;
    public UnityEvent OnExit;
    public UnityEvent OnDown;
    
    private void OnMouseEnter()
    {
        RefMb?.SendMessage("OnMouseEnter");
        OnEnter?.Invoke();
    }

    private void OnMouseExit()
    {
        RefMb?.SendMessage("OnMouseExit");
        OnExit?.Invoke();
    }

    private void OnMouseDown()
    {
        RefMb?.SendMessage("OnMouseDown");
        OnDown?.Invoke();
    }
}
