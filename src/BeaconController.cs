/*
 * Registers each enabled beacon with CameraInterference and offers one action: walk to the beacon,
 * align to it, then a triggered step that puts one RADIO_BEACON into the character's inventory and
 * removes this beacon from BeaconManager. AvailableButton exposes the pickup as state 0, which
 * PossibleActionByIndex expands into its list of steps.
 */
using MimeRia.Camera;
using MimeRia.Character;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization;
using System;
using System.Collections.Generic;

public class BeaconController : ControllerInteractable
{
    public LocalizedString actionTooltip;
    public Sprite icon;

    protected override void Start()
    {
        base.Start();

    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Registration is paired with removal in OnDisable, so the beacon's transform is listed
        // only while the component is enabled.
        CameraInterference.Access.AddBalise(transform);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        CameraInterference.Access.RemoveBalise(transform);
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> listAction = new List<ActionButton>();

        // The button is enabled only while the inventory can take one more RADIO_BEACON, and its
        // tooltip text comes from actionTooltip.
        listAction.Add(new ActionButton(LocalizationManager.Access.GetLocalizedText("Action", "BEACON_ACTION"), character, actionTarget, () =>
                            {
                                return character.Inventory.CanAddItems(ITEM.RADIO_BEACON,1);
                            }, delegate
                            {
                                return actionTooltip.GetLocalizedString();
                            },
                            SetStateByIndex(character,0,true)));

        return listAction;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:
                return new List<CharAction>()
                {
                    MoveToThisInteractable(character),
                    AlignToThisInteractable(character,0.5f),
                    TriggerAction(character, 3, delegate // Callback Action Effet Direct
                {
                    character.Inventory.AddItem(ITEM.RADIO_BEACON, 1);
                    BeaconManager.Access.RemoveBeacon(this);
                },icon)
                };
            // Any index other than 0 yields an empty list, not null.
            default:
                return new List<CharAction>();
        }
    }
}
