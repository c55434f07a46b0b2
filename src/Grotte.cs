/*
 * Drives a cave terrain event. A character walks to the nearest entrance and an interaction opens
 * an introductory panel; choosing to explore rolls against balancing values and shows either a
 * success or a fail panel. Balancing keys and result texts are built from EventIndexStr, so each
 * cave variant reads its own skill, base chance and bonus. The introductory panel is keyed by
 * EventKind alone and is shared by every variant of that kind. The outcome's effects run through
 * the base class's OnEventSuccess or OnEventFail after the player dismisses the result panel.
 */
using System. Collections;
using System. Collections. Generic;
using UnityEngine;
using MELRONIA;
using MimeRia;
using MimeRia.Character;
using UnityEngine. Events;
using UnityEngine. SceneManagement;
using MimeRia. TerrainEvent;
using UnityEngine. Localization;

public class Grotte : TerrainEventController
{
    [SerializeField] float SucessRate;
    public EbouliController RefEbouli;
    public Sprite grotteActionSymbol;

    /// <summary>
    /// True only when the linked rubble controller's excavation progression equals exactly 100; any
    /// lower value, such as 99, leaves it false.
    /// </summary>
    public bool EbouliExcavated { get { return RefEbouli.ExcavationProgression.Value == 100; } }

    /// <summary>
    /// These balancing lookups run again on every read: with EventIndexStr "X_3" this reads key
    /// "EVENT_X_3_SKILL", and the two properties below follow the same pattern with their own
    /// suffixes.
    /// </summary>
    public SKILL EventSkill { get { return Singleton<EquilibrageManager>.Access.GetValue<SKILL>("EVENT_" + EventIndexStr + "_SKILL"); } }

    public float EventSuccessBase { get { return Singleton<EquilibrageManager>.Access.GetValue<float>("EVENT_" + EventIndexStr + "_PROBA_SUCCESS_BASE"); } }

    public float EventSkillBonus { get { return Singleton<EquilibrageManager>.Access.GetValue<float>("EVENT_" + EventIndexStr + "_PROBA_SKILL_BONUS"); } }

    public EventData Initial
    {
        get
        {
            // Keyed by EventKind rather than EventIndexStr, so every cave variant of the same kind
            // shares this title, description, buttons and artwork.
            LocalizedString titre = new LocalizedString("Guidelines", EventKind.ToString() + "_INITIAL_TITLE");
            LocalizedString description = new LocalizedString("Guidelines", EventKind.ToString() + "_INITIAL_DESC");
            // Button order matters because GenerateEvent pairs these with Interact's action list
            // by index, so Explore must stay first and Return second.
            List<ButtonEvent> buttons = new List<ButtonEvent>
            {
                new ButtonEvent(new LocalizedString("Guidelines", EventKind.ToString() + "_INITIAL_EXPLORE"),null),
                new ButtonEvent(new LocalizedString("Guidelines", EventKind.ToString() + "_INITIAL_RETURN"),null)
            };

            return new EventData(titre, description, buttons, IconeManager.Icone(EventKind.ToString() + "_INITIAL_ARTWORK"));
        }
    }

    public EventData Fail
    {
        get
        {
            LocalizedString titre = new LocalizedString("Guidelines", EventIndexStr + "_FAIL_TITLE");
            LocalizedString description = new LocalizedString("Guidelines", EventIndexStr + "_FAIL_DESC");
            List<ButtonEvent> buttons = new List<ButtonEvent>
            {
                new ButtonEvent(new LocalizedString("Guidelines", EventIndexStr + "_FAIL_RETURN"),null)
            };

            return new EventData(titre, description, buttons, IconeManager.Icone(EventIndexStr + "_FAIL_ARTWORK"));
        }
    }

    public EventData Success
    {
        get
        {
            LocalizedString titre = new LocalizedString("Guidelines", EventIndexStr + "_SUCCESS_TITLE");
            LocalizedString description = new LocalizedString("Guidelines", EventIndexStr + "_SUCCESS_DESC");
            List<ButtonEvent> buttons = new List<ButtonEvent>
            {
                new ButtonEvent(new LocalizedString("Guidelines", EventIndexStr + "_SUCCESS_RETURN"),null)
            };

            return new EventData(titre, description, buttons, IconeManager.Icone(EventIndexStr + "_SUCCESS_ARTWORK"));
        }
    }
    
    public override void OnButtonClick()
    {
        base.OnButtonClick();

        // The base call above first records the selected character's name, then the state returned
        // for that same character is started at once.
        SetStateByIndex(Singleton<CharacterManager>.Access.GetSelectedCharacter()).Invoke();
    }

    public override List<CharAction> PossibleActionByIndex(ControllerChar character, int index)
    {
        switch (index)
        {
            case 0:
                UnityAction Explore = () =>
                {
                    // RollEvent receives the base chance, per-skill bonus and skill read from
                    // balancing, and its result alone decides which panel is shown.
                    if (character.RollEvent(EventSuccessBase, EventSkillBonus, EventSkill))
                    {
                        EventData tempEvent = Success;
                        List<UnityAction> buttonActions = new List<UnityAction>
                    {
                        () =>
                        {
                            // The success effects are queued through InstructionWithDelay with 60
                            // before the panel closes, so they apply only once the player confirms
                            // the result panel, not when the roll happens.
                            character.InstructionWithDelay(60,()=>OnEventSuccess(character));
                            Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                        }
                    };
                        GenerateEvent(tempEvent, buttonActions);
                    }
                    else
                    {
                        EventData tempEvent = Fail;
                        List<UnityAction> buttonActions = new List<UnityAction>
                    {
                        () =>
                        {
                            // As in the success branch, the fail effects are queued behind the
                            // same delay when the player confirms the panel.
                            character.InstructionWithDelay(60,()=>OnEventFail(character));
                            Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                        }
                    };
                        GenerateEvent(tempEvent, buttonActions);
                    }
                };

                UnityAction Interact = () =>
                {
                    EventData tempEvent = Initial;
                    List<UnityAction> buttonActions = new List<UnityAction>
                    {
                        Explore,
                        () =>
                        {
                            Singleton<PannelManager>.Access.CloseCurrentFrontPannel();
                        }

                    };
                    GenerateEvent(tempEvent, buttonActions);
                    // Besides opening the panel, interacting plays the exploration dialogue for
                    // this character and marks the event discovered, even if the player then picks
                    // Return.
                    Singleton<Dialogues>.Access.PlayExplorationEvent(character);
                    DiscoverEvent();
                };

                // The character first walks to the entrance resolved for the selected character
                // and then performs the trigger; the Do call replaces the symbol TriggerAction set
                // from grotteActionSymbol with the search icon.
                return new List<CharAction>
                {
                    character.MoveToSomeWhere(character, Entrance.position),
                    TriggerAction(character, 5, Interact, grotteActionSymbol,EventSkill).Do(a=>a.Symbol = IconeManager.Icone(ICON.ICON_ACTION_SEARCH))

                };

            // Any index other than 0 yields an empty action list.
            default:
                return new List<CharAction>();
        }
    }
}
