/*
 * Relays mouse enter and exit from this collider to the HighLightInteractable found in its
 * parents, if there is one, then raises the matching public events for other listeners.
 */
using UnityEngine;
using MimeRia;
using System;

namespace MimeRia.Engine
{
    public class ViewInteractableTriggerCollider : MonoBehaviour
    {
        HighLightInteractable _refHighligh;
        public Action OnMouseEnterEvent;
        public Action OnMouseExitEvent;

        void Start()
        {
            _refHighligh = GetComponentInParent<HighLightInteractable>();
        }

        private void OnMouseEnter()
        {
            _refHighligh?.OnMouseEnter();
            OnMouseEnterEvent?.Invoke();
        }

        private void OnMouseExit()
        {
            _refHighligh?.OnMouseExit();
            OnMouseExitEvent?.Invoke();
        }
    }
}
