/*
 * Forwards mouse and trigger events from this object's collider to the SistemicElement found at
 * Start on this object or a parent. If no element is found, or an event arrives before Start runs,
 * the event is dropped.
 */
using UnityEngine;

public class ViewSystemicElement : MonoBehaviour
{
    private SistemicElement _sisElement;

    private void Start()
    {
        _sisElement = GetComponentInParent<SistemicElement>();
    }

    private void OnMouseEnter()
    {
        
        _sisElement?.OnMouseEnter();
    }

    private void OnMouseExit()
    {
        _sisElement?.OnMouseExit();
    }

    private void OnTriggerEnter(Collider other)
    {
        _sisElement?.OnTriggerEnter(other);
    }

    private void OnTriggerStay(Collider other)
    {
        _sisElement?.OnTriggerStay(other);
    }

    private void OnTriggerExit(Collider other)
    {
        _sisElement?.OnTriggerExit(other);
    }
}
