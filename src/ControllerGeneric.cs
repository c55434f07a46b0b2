/*
 * Engine controller whose only action is a permanently disabled button. The button is labelled
 * with the translated WORK_IN_PROGRESS text, shows actionTooltip as its tooltip, and logs the
 * clicked object; the component requires a HighLightInteractable on the same object.
 */
using System.Collections.Generic;
using MimeRia.Character;
using MimeRia.Engine;
using UnityEngine;
using UnityEngine.Localization;

[RequireComponent(typeof(HighLightInteractable))]
public class ControllerGeneric : ControllerEngine
{

    public LocalizedString actionTooltip;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget) {
        List<ActionButton> ActionList = new List<ActionButton>();
        // The availability lambda always returns false, so the button never becomes usable. The
        // tooltip is localized each time it is requested.
        ActionList.Add(new ActionButton(LocalizationManager.Translate("Engine", "WORK_IN_PROGRESS"), character, actionTarget, () => { return false; }, () => actionTooltip.GetLocalizedString(), () => { Debug.Log("Clicked on " + this?.gameObject); }, SKILL.NONE));
        return ActionList;
    }
}
