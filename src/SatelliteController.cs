/*
 * Runs the large satellite event as three states selected by index. State 2 walks the character to
 * an entrance and, once the character is close enough, opens a panel offering a careful take
 * (state 1), a forced tear-out (state 0) or closing. The tear-out rolls against balancing values
 * and can fail, while the careful take always succeeds. Both grant one flight computer, end the
 * game when the total reaches three and disable the event. Initial, success and fail texts come
 * from serialized EventData fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MimeRia.Character;
using MimeRia.TerrainEvent;

public class SatelliteController : TerrainEventController
{
    /// <summary>
    /// Each field wraps a fixed balancing key and is read through .Value at the moment the roll or
    /// skill check happens.
    /// </summary>
    private EquilibrageValueFloat EventBaseProba = new EquilibrageValueFloat("EVENT_SATELIT_BIG_PROBA_SUCCESS_BASE");
    private EquilibrageValueFloat EventBonus = new EquilibrageValueFloat("EVENT_SATELIT_BIG_PROBA_SKILL_BONUS");
    private EquilibrageValueSkill EventSkill = new EquilibrageValueSkill("EVENT_SATELIT_BIG_SKILL");

    /// <summary>
    /// Initial must hold at least three buttons, because Interact reads indices 0, 1 and 2
    /// directly.
    /// </summary>
    public EventData Initial;
    public EventData Success;
    public EventData Fail;

    public override void OnButtonClick()
    {
        base.OnButtonClick();
        // The entry state starts only when the first entrance is not at the world origin;
        // otherwise a click just records the character name through the base call.
        if (EventEntrances[0].position != Vector3.zero)
        {
            SetStateByIndex(Singleton<CharacterManager>.Access.GetSelectedCharacter(), 2).Invoke();
        }
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:
                return new List<CharAction>
                {
                    MoveToThisInteractable(character),
                    AlignToThisInteractable(character),
                    TriggerAction(character, 10, ()=>
                    {
                        // Both branches end with DisableEvent, so the tear-out can be attempted
                        // only once, whatever its result.
                        if (character.RollEvent(EventBaseProba.Value, EventBonus.Value, EventSkill.Value))
                        {
                            EventData tempEvent = Success;
                            List<UnityAction> buttonActions = new List<UnityAction>
                            {
                                ()=>{
                                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                                }
                            };
                            GenerateEvent(tempEvent, buttonActions);
                            Singleton<RessourceManager>.Access.AddRessource(RESSOURCES.FLIGHT_COMPUTER, 1);
                            // The test is exact equality after adding one, so the game ends on the
                            // add that brings the stock from 2 to 3.
                            if (Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.FLIGHT_COMPUTER) == 3)
                            {
                                Singleton<PannelManager>.Access.EndGame(false);
                            }

                            DisableEvent();

                            // Unlike state 1, a tear-out success also applies the configured
                            // success effects through OnEventSuccess.
                            OnEventSuccess(character);
                        } 
                        else 
                        {
                            // Here the fail effects apply at once, before the fail panel is built,
                            // rather than after it is dismissed.
                            OnEventFail(character);
                            EventData tempEvent = Fail;
                            List<UnityAction> buttonActions = new List<UnityAction>
                            {
                                ()=>{
                                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                                }
                            };
                            GenerateEvent(tempEvent, buttonActions);

                            DisableEvent();
                        }
                        
                    },
                    EventSymbol,EventSkill.Value)
                };

            case 1:
                return new List<CharAction>
                {
                    MoveToThisInteractable(character),
                    AlignToThisInteractable(character),
                    TriggerAction(character, 60, ()=>
                    {
                        // The careful take has no roll: it always shows the success panel and
                        // grants the flight computer, but it does not call OnEventSuccess.
                        EventData tempEvent = Success;
                        List<UnityAction> buttonActions = new List<UnityAction>
                            {
                                ()=>{
                                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                                }
                            };
                        GenerateEvent(tempEvent, buttonActions);
                        Singleton<RessourceManager>.Access.AddRessource(RESSOURCES.FLIGHT_COMPUTER, 1);
                        if (Singleton<RessourceManager>.Access.RessourceValue(RESSOURCES.FLIGHT_COMPUTER) == 3)
                        {
                            Singleton<PannelManager>.Access.EndGame(false);
                        }

                        DisableEvent();
                    },
                    EventSymbol,EventSkill.Value)
                };

            case 2:
                UnityAction TearOut = ()=>
                {
                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                    // Each panel choice closes the panel first and then starts the chosen state's
                    // action list for the same character: tear-out goes to state 0, careful take
                    // to state 1.
                    SetStateByIndex(character, 0, false).Invoke();
                };
                UnityAction TakeCarefully = ()=>
                {
                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                    SetStateByIndex(character, 1, false).Invoke();
                };

                UnityAction Interact = ()=>
                {
                    //Creation de la Pannel pour le premier niveau.
                    List<PannelManager.UnityActionString> callBacks = new List<PannelManager.UnityActionString> 
                    {
                        new PannelManager.UnityActionString(TakeCarefully, Initial.Buttons[0].Text),
                        new PannelManager.UnityActionString(TearOut, Initial.Buttons[1].Text,null,false,EventSkill.Value,character),
                        new PannelManager.UnityActionString(()=>{
                            Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                            }, Initial.Buttons[2].Text)
                    };
                    // The description is translated with this controller passed in, and opening
                    // the panel also marks the event discovered.
                    Singleton<PannelManager>.Access.NewEvent(Initial.Artwork, UtilityClass.Translate(Initial.Title), UtilityClass.Translate(Initial.Description,this), callBacks);

                    DiscoverEvent();
                };
                
                UnityAction checkIfClose = () =>
                {
                    // The panel opens only if the character ended within 6 units of the entrance.
                    // Entrance is resolved for the currently selected character at the moment this
                    // check runs.
                    if (Vector3.Distance(Entrance.position, character.transform.position) < 6)
                    {
                        Interact();
                    }
                };

                // State 2 only moves the character and checks the distance; the outcome is reached
                // through the panel buttons.
                return new List<CharAction>
                {
                    character.MoveToSomeWhere(character, Entrance.position),
                    TriggerAction(character, 0, checkIfClose, EventSymbol)
                };

            default:
                return new List<CharAction>
                {

                };
        }
    }
}
