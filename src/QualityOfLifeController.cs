/*
 * Lootable spot that a character inspects once to open a random quality-of-life event. The inspect
 * button runs index 0: a walk to the spot, then a short trigger that calls OpenEvent only while
 * Looted is false. Confirming the event buffs its linked character if one exists, marks the event
 * used and the spot looted, and destroys the spot. Initialization repeats that removal for spots
 * already looted in a save.
 */
using MimeRia;
using MimeRia.Character;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class QualityOfLifeController : ControllerInteractable
{
    public CustomBool Looted;
    public List<EventData> Event;

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        return new ActionButton(
            LocalizationManager.Translate("Action", "INSPECT"), character,
            this,
            null,
            null, delegate
            {
                SetStateByIndex(character, 0)();
            }, SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_SEARCH)).ToList();
    }

    public void DisableLoot()
    {
        // GetComponentsInChildren includes this object's own Transform, so the whole spot is
        // destroyed, not just its children.
        GetComponentsInChildren<Transform>().ToList().ForEach(t => Destroy(t.gameObject));
    }


    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        if (index == 0)
        {
            // CanEnterAction always returns true for the trigger step, while the Looted check
            // inside stops a second visit from opening another event.
            return new List<CharAction>()
            {
                MoveToThisInteractable(character, -1),
                TriggerAction(character,0.1f,() => {if (!Looted.Value) OpenEvent(character); },IconeManager.Icone(ICON.ICON_ACTION_SEARCH),SKILL.NONE,ACTION.NONE).Do(a=> a.CanEnterAction = () => true )
            };
        }
        // Any index other than 0 gives null rather than an empty list.
        return null;
    }



    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (Looted.Value)
            DisableLoot();
    }

    #region Event
    public void OpenEvent(ControllerChar character)
    {
        // Requires at least one available event in the manager.
        QualityOfLifeManager.EventDataWithChar lootEvent = Singleton<QualityOfLifeManager>.Access.RandomEvent();

        Singleton<PannelManager>.Access.NewEvent(
            lootEvent.Artwork,
            LocalizationManager.InstantTranslate(lootEvent.Title),
            LocalizationManager.InstantTranslate(lootEvent.Description, character),
            new List<PannelManager.UnityActionString>()
            {
                    new PannelManager.UnityActionString(
                        delegate
                        {
                            // The buff goes to the character whose RefCharDesign matches the
                            // event's character, who may not be the inspecting one; the inspecting
                            // character is passed to AddNewBuff. If no character matches, no buff
                            // is given.
                            ControllerChar buffedChar = Singleton<CharacterManager>.Access.GetAllChar().Find(c => c.RefCharDesign == lootEvent.associedCharacter);

                            if (buffedChar != null)
                            {
                                buffedChar.AddNewBuff(BUFFNAME.QUALITY_OF_LIFE, character);
                            }
                            Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                            // Marking the event unavailable keeps RandomEvent from picking it
                            // again, and Looted stops this spot from opening another event.
                            lootEvent.Available.Value = false;
                            Looted.Value = true;
                            DisableLoot();
                        },
                        lootEvent.Buttons[0].Text)
            }
        );
    }
    #endregion
}
