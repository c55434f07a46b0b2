/*
 * When the pointer leaves this object, the enclosing install button receives an enter event so it
 * stays highlighted.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_TriggerInstallNewEnginPointerEnter : MonoBehaviour, IPointerExitHandler
{
    public void OnPointerExit(PointerEventData eventData)
    {
        if(GetComponentInParent<UI_InstallNewEngine>())
        GetComponentInParent<UI_InstallNewEngine>().OnPointerEnter(eventData);
    }
}
