/*
 * Runs a terrain obstacle (rocky wall or breach jump) that a character crosses either by a skill
 * roll or by using a zipline item. OnButtonClick starts action set 1 when an entrance is
 * reachable. PossibleActionByIndex builds the action lists: index 1 walks to the nearest entrance
 * and opens a three-choice panel, and index 0 is a penalty wait. The zipline state is kept in
 * TyrolienneInstalled, which Initialization restores so an installed zipline stays visible after
 * loading.
 */
using System.Collections.Generic;
using MimeRia.Character;
using MimeRia.Room;
using UnityEngine;
using UnityEngine.Events;

public class EventTerrainFranchissement : TerrainEventController
{
    [SerializeField] private GameObject zipline;
    [SerializeField] private Sprite IconeFeelBad;
    [SerializeField] private float PenalityTime;

    public CustomBool TyrolienneInstalled;

    public EventData Initial, ZiplineEvent, SuccessClimb, FailClimb;

    /// <summary>
    /// Balancing values read by key: the base success chance, the skill bonus and the skill used
    /// for the roll.
    /// </summary>
    private EquilibrageValueFloat EventBaseProba = new("EVENT_ROCKY_WALL_PROBA_SUCCESS_BASE");
    private EquilibrageValueFloat EventBonus = new("EVENT_ROCKY_WALL_PROBA_SKILL_BONUS");
    private EquilibrageValueSkill EventSkill = new("EVENT_ROCKY_WALL_SKILL");

    public Transform RockWallBotEntrance;
    /// <summary>
    /// Only forwards to the base list.
    /// </summary>
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        return base.AvailableButton(character, actionTarget);
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        // A new game clears the flag; on a load, a saved true value reactivates the zipline
        // object.
        if (newGame) { TyrolienneInstalled.Value = false; }

        if (TyrolienneInstalled.Value) { zipline.SetActive(true); }
    }

    public override void OnButtonClick()
    {
        base.OnButtonClick();

        ControllerChar character = CharacterManager.Access.GetSelectedCharacter();

        // A zero vector from ClosestEntrance is treated as no usable entrance, and then nothing
        // starts.
        if (ClosestEntrance(character) != Vector3.zero)
        {
            SetStateByIndex(character, 1,true, false, -1, false, true).Invoke();
        }
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        AnimCharController animController = character.AnimController;


        // Only the first two entries of EventEntrances are used, so the list needs at least two.
        List<Vector3> entrances = new List<Vector3>();
        entrances.Add(EventEntrances[0].position);
        entrances.Add(EventEntrances[1].position);

        Vector3 closestEntrance = animController.GetClosestValidDestination((entrances));
        // Uses exact vector equality: the other entrance is entry 1 only when the chosen
        // destination equals entry 0 exactly.
        Vector3 otherEntrance = closestEntrance == EventEntrances[0].position ? EventEntrances[1].position : EventEntrances[0].position;


        switch (index)
        {
            case 0:
                // Penalty wait of PenalityTime with the feel-bad icon. The action is made
                // non-cancellable up front, and its completion callback allows the current action
                // to exit again.
                return new() {
                    TriggerAction(character, PenalityTime, () =>
                    {
                        character.CurrentAction.ActionCanExit = () => true;
                    }, IconeFeelBad).Do(s =>
                    {
                        s.ActionCanExit = () => false;
                    })
            };

            //La balise produisant l'événement
            case 1:

                var tryJump = new UnityAction(() =>
                {
                    // Rolls using the base chance, the skill bonus and the event skill.
                    if (character.RollEvent(EventBaseProba.Value, EventBonus.Value, EventSkill.Value))
                    {
                        // Disables the nav agent around the direct position change, so the agent
                        // takes up the new position when it is re-enabled.
                        character.CharAgent.enabled = false;
                        character.transform.position = otherEntrance;
                        character.CharAgent.enabled = true;

                        GenerateEvent(SuccessClimb, new() { new UnityAction(()=>Singleton<PannelManager>.Access.CloseCurrentFrontPannel()) }, true);
                    }
                    else
                    {
                        // On failure, a breach jump still lands the character on the far side,
                        // while a rocky wall drops it to the bottom entrance. Both then apply
                        // OnEventFail.
                        if(EventKind == EVENT.BREACH_JUMP)
                        {
                            character.CharAgent.enabled = false;
                            character.transform.position = otherEntrance;
                            character.CharAgent.enabled = true;
                        }

                        if (EventKind == EVENT.ROCKY_WALL)
                        {
                            character.CharAgent.enabled = false;
                            character.transform.position = RockWallBotEntrance.position;
                            character.CharAgent.enabled = true;
                        }

                        OnEventFail(character);


                        GenerateEvent(FailClimb, new() { new UnityAction(() => Singleton<PannelManager>.Access.CloseCurrentFrontPannel()) }, true);
                    }

                });

                // Closes the choice panel, shows the zipline result, enables and saves the
                // zipline, uses one zipline item and disables the event, so later crossings skip
                // it.
                var Zipline = new UnityAction(() =>
                {
                    Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                    GenerateEvent(ZiplineEvent, new() { new UnityAction(() => Singleton<PannelManager>.Access.CloseCurrentFrontPannel()) }, true);
                    zipline.SetActive(true);
                    TyrolienneInstalled.Value = true;
                    character.Inventory.AddItem(ITEM.ZIPLINE, -1);
                    DisableEvent();
                });

                var openBox = new UnityAction(() =>
                {
                    List<PannelManager.UnityActionString> list = new();

                    // Initial.Buttons indices 0, 1 and 2 map to jump, zipline and close, so
                    // Initial needs at least three buttons.
                    list.Add(new(tryJump, Initial.Buttons[0].Text, skill: EventSkill.Value, character: character));

                    // Without a zipline item, the button is still listed but locked, with its
                    // tooltip.
                    if (character.Inventory.NumberItem(ITEM.ZIPLINE) <= 0)
                    {
                        list.Add(new(() => { }, Initial.Buttons[1].Text, Initial.Buttons[1].Tooltips, locked: true));
                    }
                    else
                    {
                        list.Add(new(Zipline, Initial.Buttons[1].Text));
                    }

                    list.Add(new(() => Singleton<PannelManager>.Access.CloseCurrentFrontPannel(), Initial.Buttons[2].Text));

                    Singleton<PannelManager>.Access.NewEvent(Initial.Artwork, UtilityClass.Translate(Initial.Title), UtilityClass.Translate(Initial.Description, this), list, true);

                    DiscoverEvent();
                });

                var openBox2 = new UnityAction(() => 
                { 
                    // Opens the panel only if the character actually ended within 6 units of the
                    // entrance, so an interrupted walk shows nothing.
                    if (Vector3.Distance(closestEntrance, character.transform.position) < 6f)
                    { 
                        openBox(); 
                    } 
                });

                // Walks to the nearest entrance, then runs the zero-duration trigger that checks
                // distance.
                return new() {
                    character.MoveToSomeWhere(character, closestEntrance),
                    TriggerAction(character, 0, openBox2),
                };

            // Any other index produces no actions.
            default:
                return new();
        }
    }
}
