/*
 * Runs the small satellite event, which hands out a random resource. Inspecting is possible once
 * the refLac state reaches 1.5, and it starts state 1: move to an entrance and open a panel if
 * close enough. Choosing Take switches to state 0, whose action shows the success panel and adds
 * the computed quantity of the chosen resource. Every call to PossibleActionByIndex picks the
 * resource and quantity again and writes them into the public name and quantity fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using MimeRia.Character;
using MimeRia.TerrainEvent;

public class ShellSatelliteController : TerrainEventController
{
    private EquilibrageValueFloat EventOutputBase = new EquilibrageValueFloat("EVENT_SATELIT_SMALL_OUTPUT_BASE");
    private EquilibrageValueFloat EventOutputPerSkillPoint = new EquilibrageValueFloat("EVENT_SATELIT_SMALL_OUTPUT_SKILL_BONUS");
    private EquilibrageValueSkill EventSkill = new EquilibrageValueSkill("EVENT_SATELIT_SMALL_SKILL");

    public SulfureLacController refLac;

    public string ResourceName;
    public string RessourceQuantity;
    /// <summary>
    /// Limits which resources RandomResource may pick.
    /// </summary>
    [SerializeField] List<RESSOURCES> resourcesFilter;

    public EventData Initial;
    public EventData Success;


    public override void OnButtonClick()
    {
        base.OnButtonClick();

        ControllerChar character = Singleton<GlobalRef>.Access.SelectedChar;

        // State 1 starts only if the entrance resolved for the selected character is not at the
        // world origin.
        if (Entrance.position != Vector3.zero)
        {
            SetStateByIndex(character, 1).Invoke();
        }
    }

    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> buttons = new List<ActionButton>();

        // This replaces the base inspect button, and availability depends only on refLac's state
        // reaching 1.5, not on IsActive.
        buttons.Add(new ActionButton(Inspecter, character, actionTarget, () => refLac.State.Value >= 1.5f, null, () => { OnButtonClick(); },SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_SEARCH)));

        return buttons;
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        // Resource and quantity are rolled again on every call, so state 0 grants the ones
        // computed when its own actions were built, not those from when state 1's panel opened.
        Ressource ress = Singleton<RessourceManager>.Access.RandomResource(resourcesFilter);

        ResourceName = ress.RessourceName;

        // Quantity is the base plus per-point output times the character's skill level: with base
        // 2, 0.5 per point and skill 4 it is 2 + 0.5 × 4 = 4, stored as "4".
        float quantity = EventOutputBase.Value + EventOutputPerSkillPoint.Value * character.GetCharacterSkill(EventSkill.Value);

        RessourceQuantity = quantity.ToString();

        switch (index)
        {
            case 0:
                return new List<CharAction>
                {
                    TriggerAction(character, 30, ()=>{

                        EventData tempEvent = Success;
                        List<UnityAction> buttonActions = new List<UnityAction>
                        {
                            ()=>{
                                Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                            }
                        };
                        GenerateEvent(tempEvent, buttonActions);
                        // Adds the quantity captured above to the resource picked on this same
                        // call.
                        ress.AddRessource(quantity);

                    }, IconeManager.Icone(ICON.ICON_ACTION_SEARCH),EventSkill.Value)
                };

            case 1:
                UnityAction Take = ()=>{
                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                    //Création de la nouvelle interraction.
                    new List<CharAction>
                    {
                        TriggerAction(character, 30, ()=>{

                            EventData tempEvent = Success;
                            List<UnityAction> buttonActions = new List<UnityAction>
                            {
                                ()=>{
                                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                                }
                            };
                            GenerateEvent(tempEvent, buttonActions);
                            ress.AddRessource(5);

                        }, IconeManager.Icone(ICON.ICON_ACTION_SEARCH),EventSkill.Value)
                    };

                    // Closes the panel and hands over to state 0, which picks the resource and
                    // quantity again for this character.
                    SetStateByIndex(character, 0, false).Invoke();
                };

                UnityAction Interact = ()=>
                {
                    //Creation de la Pannel pour le second niveau.
                    List<PannelManager.UnityActionString> callBacks = new List<PannelManager.UnityActionString> 
                    {
                        new PannelManager.UnityActionString(Take, Initial.Buttons[0].Text,null,false,EventSkill.Value,character),
                        new PannelManager.UnityActionString(()=>{
                                        Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                                        }, Initial.Buttons[1].Text)
                    };
                    // Take carries the skill and character into its button, while the second
                    // button only closes the panel, so Initial needs at least two buttons.
                    Singleton<PannelManager>.Access.NewEvent(Initial.Artwork, UtilityClass.Translate(Initial.Title), UtilityClass.Translate(Initial.Description,this), callBacks);

                    DiscoverEvent();
                };

                UnityAction checkIfClose = () =>
                {
                    // Outside 6 units from the entrance the action ends without opening anything.
                    if (Vector3.Distance(Entrance.position, character.transform.position) < 6)
                    {
                        Interact.Invoke();
                    }
                };

                return new List<CharAction>
                {
                    character.MoveToSomeWhere(character, Entrance.position),
                    TriggerAction(character, 0, checkIfClose, IconeManager.Icone(ICON.ICON_ACTION_SEARCH))
                };

            default:
                return new List<CharAction>
                {

                };
        }

    }
}
