/*
 * Adds an item-exchange button to the engine's inherited buttons; its action index 0 moves and
 * aligns the character, then opens the exchange panel for that character.
 */
using System.Collections.Generic;
using MimeRia.Character;
using UnityEngine.Events;
using MimeRia.Engine;

public class EchangeurController : ControllerEngine
{
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        var button = base.AvailableButton(character, actionTarget);

        // The button's callback invokes the state-0 setter, which leads to PossibleActionByIndex
        // with index 0.
        button.Add(new ActionButton(LocalizationManager.Translate("Action", "EXHANGE_ITEM"), character, this, null, null,new UnityAction(() =>  SetStateByIndex(character, 0).Invoke()), symbol: IconeManager.Icone(ICON.ACTION_EXCHANGE)));

        return button;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:
                List<CharAction> openPanel = new CharAction(character, this).Do(a =>
                {

                        a.EnterTrigger += () =>
                        {
                            Singleton<PannelManager>.Access.OpenExchangePanel(character);
                        };

                }).AddMoveToAndAlignTo();

                return openPanel;

                  default:
                // Any other index yields no actions.
                return new List<CharAction>();
            
        }
    }
}
