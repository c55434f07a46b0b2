/*
 * Holds the pool of quality-of-life events, each linked to a character and an availability flag.
 * It loads and saves those flags with the manager and hands out a random event that is still
 * available.
 */
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;

public class QualityOfLifeManager : InstanceManager<QualityOfLifeController, QualityOfLifeManager>
{
    [System.Serializable]
    public class EventDataWithChar : EventData
    {
        public CharDesignData associedCharacter;
        public CustomBool Available;
    }
    public List<EventDataWithChar> Events;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        InitializeCustomVarInListClass(newGame, ref Events);
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
        SaveCustomVarInListClass(Events);
    }

    public EventDataWithChar RandomEvent()
    {
        // Picks uniformly among events whose Available flag is true; the int Random.Range excludes
        // its upper bound. If no event is available, indexing the empty list throws.
        List<EventDataWithChar> validEvents = Events.FindAll(s => s.Available.Value).ToList();
        return validEvents[Random.Range(0, validEvents.Count)];
    }

}
