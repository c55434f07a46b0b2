/*
 * Relays Unity's mouse enter, exit and down messages on this object's collider to three
 * UnityEvents assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class MouseTriggerGameObject : MonoBehaviour
{
    public UnityEvent OnEnter;
    public UnityEvent OnExit;
    public UnityEvent OnDown;
    
    private void OnMouseEnter()
    {
        OnEnter?.Invoke();
    }

    private void OnMouseExit()
    {
        OnExit?.Invoke();
    }

    private void OnMouseDown()
    {
        OnDown?.Invoke();
    }
}
