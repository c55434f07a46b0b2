/*
 * Forwards a click to the base handler, then invokes the inspector-assigned OnClick event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class UI_SimpleButton : UI_HelpBubble
{
    public UnityEvent OnClick;
    public override void OnPointerClick(PointerEventData eventData) {
        base.OnPointerClick(eventData);
        OnClick?.Invoke();
    }
}
