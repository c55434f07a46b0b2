/*
 * Provides the shared base for terrain events: serializable panel content, activation and
 * discovery flags, entrance handling, and success or fail effects driven by balancing keys.
 * Subclasses build action lists per state and show panels through GenerateEvent, which pairs each
 * configured button with a callback by index. OnEventSuccess and OnEventFail look up keys built
 * from EventIndexStr, apply whichever effects are configured, and disable the event when the
 * destroy-on setting names that outcome. The base inspect button is enabled by IsActive and calls
 * the virtual OnButtonClick, which subclasses extend.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Localization;
using System.Linq;
using MimeRia.Character;
using MimeRia;
using UnityEngine.Events;

/// <summary>
/// Holds the content of one event panel; the order of Buttons sets the order that callbacks must
/// follow in GenerateEvent.
/// </summary>
[System.Serializable]
public class EventData
{
    public LocalizedString Title;
    public LocalizedString Description;
    public Sprite Artwork;
    public List<ButtonEvent> Buttons = new List<ButtonEvent>();

    public EventData() { }
    public EventData(LocalizedString title, LocalizedString description, List<ButtonEvent> buttons,Sprite artwork = null)
    {
        Artwork = artwork;
        Title = title;
        Description = description;
        Buttons = buttons;
    }
}

/// <summary>
/// Tooltips may be null, as the cave buttons pass it.
/// </summary>
[System.Serializable]
public class ButtonEvent
{
    public LocalizedString Text;
    public LocalizedString Tooltips;

    public ButtonEvent(LocalizedString text, LocalizedString tooltips)
    {
        Text = text;
        Tooltips = tooltips;
    }
}

public class TerrainEventController : ControllerInteractable
{
    public EVENT EventKind;
    public CustomInt EventIndex;
    public Sprite EventSymbol;

    public Vector3 EventIconeOffset;

    public string EventIndexStr
    {
        // An index of -1 yields the kind alone, while kind K with index 2 yields "K_2", which then
        // prefixes every balancing key as EVENT_K_2_….
        get { return EventIndex.Value == -1 ? EventKind.ToString() : EventKind.ToString() + "_" + EventIndex.Value; }        
    }
    public string EventDestroyOn {
        // The outcome methods compare this with "FAIL", "SUCCESS" and "BOTH"; any other value
        // keeps the event active after either outcome.
        get { return Singleton<EquilibrageManager>.Access.GetValue<string>("EVENT_" + EventIndexStr + "_DESTROY_ON"); }
    }


    /// <summary> Liste des positions d'approche, il n'y aura une action disponible que quand un des personnage les atteins.
    public List<Transform> EventEntrances;
    /// <summary> Nom du personnage ayant interagit avec l'évènement en première.
    public string CharName;
    /// <summary> Si vrai, l'évènement près d'être assigné pour le joueur concerné apparaitra dans la liste des possibilités.
    public CustomBool IsActive;
    public CustomBool Discovered;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame,dataManager);

        // Only a new game resets these flags; on a loaded game they keep the values they already
        // hold.
        if (newGame)
        {
            IsActive.Value = true;
            Discovered.Value = false;
        }
    }

    public void OnEventFail(ControllerChar character)
    {
        // Every failure first changes mental health by the global fail amount, before any
        // event-specific effect.
        character.AddJaugeMentalHealth(Singleton<EquilibrageManager>.Access.GetValue<float>("TRIGGER_EVENT_FAIL_MENTAL_HEALTH"), "FAIL_EVENT_TERRAIN");
        BUFFNAME tryBuff = EquilibrageManager.Value<BUFFNAME>( string.Format("EVENT_" + EventIndexStr + "_FAIL_MALUS"));
        // A malus of NONE means no buff is applied.
        if (tryBuff != BUFFNAME.NONE)
        {
            character.AddNewBuff(tryBuff,character);
        }
        if (EquilibrageManager.KeyExist("EVENT_" + EventIndexStr + "_FAIL_JAUGE"))
        {
            // An oxygen effect goes to the EVA reserve while the character is outside the station
            // and to the normal gauge inside; any other gauge always uses the normal gauge.
            if (EquilibrageManager.Value<JAUGE>("EVENT_" + EventIndexStr + "_FAIL_JAUGE") == JAUGE.OXYGEN)
            {
                if (!character.InsideStation.Value)
                {
                    character.AddEvaOxygen(EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_FAIL_VALUE"));
                }
                else
                {
                    character.AddJaugeValue(EquilibrageManager.Value<JAUGE>("EVENT_" + EventIndexStr + "_FAIL_JAUGE"), EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_FAIL_VALUE"));

                }
            }
            else
            {
                character.AddJaugeValue(EquilibrageManager.Value<JAUGE>("EVENT_" + EventIndexStr + "_FAIL_JAUGE"), EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_FAIL_VALUE"));

            }
        }

        if (EventDestroyOn == "FAIL" || EventDestroyOn == "BOTH")
            DisableEvent();

    } 
    public void OnEventSuccess(ControllerChar character)
    {
        // Every success effect uses the same SUCCESS_VALUE: with a value of 10 and both an XP
        // skill and a resource configured, the character gains 10 experience and the stock gains
        // 10 of that resource.
        if (EquilibrageManager.KeyExist("EVENT_" + EventIndexStr + "_SUCCESS_XP_SKILL"))
        {
            // The competence that matches the configured skill is found in the character's list
            // and receives the experience.
            character.CharacterStats.Competence.Find(c => c.Competence == EquilibrageManager.Value<SKILL>("EVENT_" + EventIndexStr + "_SUCCESS_XP_SKILL")).AddExperience(EquilibrageManager.Value<float>( "EVENT_" + EventIndexStr + "_SUCCESS_VALUE"));
        }
        if (EquilibrageManager.KeyExist("EVENT_" + EventIndexStr + "_SUCCESS_JAUGE"))
        {
            if (EquilibrageManager.Value<JAUGE>("EVENT_" + EventIndexStr + "_SUCCESS_JAUGE") == JAUGE.OXYGEN)
            {
                if (!character.InsideStation.Value)
                {
                    character.AddEvaOxygen(EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_SUCCESS_VALUE"));
                }
                else
                {
                    character.AddJaugeValue(EquilibrageManager.Value<JAUGE>("EVENT_" + EventIndexStr + "_SUCCESS_JAUGE"), EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_SUCCESS_VALUE"));

                }
            }
            else
            {
                character.AddJaugeValue(EquilibrageManager.Value<JAUGE>("EVENT_" + EventIndexStr + "_SUCCESS_JAUGE"), EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_SUCCESS_VALUE"));

            }
        }
        if (EquilibrageManager.KeyExist("EVENT_" + EventIndexStr + "_SUCCESS_RESSOURCE"))
        {
            Singleton<RessourceManager>.Access.AddRessource(EquilibrageManager.Value<RESSOURCES>("EVENT_" + EventIndexStr + "_SUCCESS_RESSOURCE"), EquilibrageManager.Value<float>("EVENT_" + EventIndexStr + "_SUCCESS_VALUE"));
        }

        if (EventDestroyOn == "SUCCESS" || EventDestroyOn == "BOTH")
            DisableEvent();
    }

    /// <summary>
    /// Computes the closest valid destination among the entrance positions for the selected
    /// character, then finds the entrance transform by exact position equality with that point.
    /// </summary>
    public override Transform Entrance { get => EventEntrances.Find(s => s.transform.position == ClosestEntrance(Singleton<CharacterManager>.Access.GetSelectedCharacter())); protected set => base.Entrance = value; }

    public string Inspecter { get { return Singleton< LocalizationManager>.Access.GetLocalizedText("Action", "INSPECT"); } }

    protected Vector3 ClosestEntrance(ControllerChar character)
    {
        return character.AnimController.GetClosestValidDestination(EventEntrances.Select(t=>t.position).ToList());
    }
    //Active la première action
    public virtual void OnButtonClick()
    {
        // Records the name of the currently selected character.
        CharName = Singleton<CharacterManager>.Access.GetSelectedCharacter().CharacterStats.Name;
    }
    // Affiche le bouton d'action lorsque l'évènement est interragi ou pas.
    public override List<ActionButton> AvailableButton(ControllerChar character, ControllerInteractable actionTarget)
    {
        List<ActionButton> buttons = new List<ActionButton>();

        // Returns a single inspect button that is usable while IsActive is true; clicking it
        // dispatches to the subclass's OnButtonClick.
        buttons.Add(new ActionButton(Inspecter, character, actionTarget, ()=>IsActive.Value, null, ()=> { OnButtonClick(); }, SKILL.NONE, IconeManager.Icone(ICON.ICON_ACTION_SEARCH)));

        return buttons;
    }
    //Terminer l'évènement
    public virtual void DisableEvent() { 
        // Only clears IsActive; the Discovered flag and any panel already open are left as they
        // are.
        IsActive.Value = false;
    }

    public void DiscoverEvent()
    {
        // Writes only on the first discovery, so later calls leave the flag untouched.
        if (!Discovered.Value)
        {
            Discovered.Value = true;
        }
    }

    public void ClampEntrances()
    {
        foreach (Transform t in EventEntrances)
        {
            // Moves each entrance onto the nearest navigation mesh point within 5 units; an
            // entrance with no such point keeps its position.
            if (NavMesh.SamplePosition(t.transform.position, out NavMeshHit hit, 5f, NavMesh.AllAreas))
            {
                t.position = hit.position;
            }
        };
    }

    public void GenerateEvent(EventData data, List<UnityAction> btnActions,bool pauseGame = true)
    {
        // The new panel is built inside the close callback, so it opens only after the current
        // front panel has closed.
        Singleton<PannelManager>.Access.CloseCurrentFrontPannel(true,true,() => { 

            List<PannelManager.UnityActionString> callBacks = new List<PannelManager.UnityActionString>();
            for (int i = 0; i < data.Buttons.Count; i++)
            {
                ButtonEvent b = data.Buttons[i];

                // btnActions must hold at least as many entries as data.Buttons, and any extra
                // actions are ignored; the cave initial panel, for example, pairs two buttons with
                // Explore and close.
                callBacks.Add(new PannelManager.UnityActionString(btnActions[i], b.Text,b.Tooltips));
            }

            // pauseGame is forwarded to NewEvent and is true unless a caller passes false, which
            // none of the shown callers do.
            Singleton<PannelManager>.Access.NewEvent(data.Artwork, UtilityClass.Translate(data.Title), UtilityClass.Translate(data.Description,this), callBacks,pauseGame);
            DiscoverEvent();
        });
    }
}
