/*
 * On a new game, picks survivors for the two scene capsules and for one spawned capsule, then
 * wakes the first capsule's survivor; loaded games go straight to base.Initialization. The first
 * game on a profile uses three fixed characters and marks only them as selected. Later games draw
 * at random from the characters already selected. Instances[0] is limited to one instance and
 * given the third survivor before the base call runs.
 */
using System.Collections.Generic;
using System.Linq;
using MimeRia.Character;
using UnityEngine;

public class SurvivalPodManager : InstanceManager<CapsuleO2Controller, SurvivalPodManager>
{
    public CapsuleO2Controller FirstSurvivalPOD;
    public CapsuleO2Controller SecondSurvivalPOD;

    public Collider Collider_CLIMBING_2;

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        if (newGame)
        {
            if (ProfileManager.IsFirstGame)
            {
                ProfileManager.SetFirstGame();

                Singleton<DataManager>.Access.CharData.ForEach(data => data.SelectedForGame = false);
                
                
                // Each of the three names must exist in CharData, since Find returns null for a
                // missing one.
                Singleton<DataManager>.Access.CharData.Find(data => data.CharSO.Stats.Name == "Foster").SelectedForGame = true;
                Singleton<DataManager>.Access.CharData.Find(data => data.CharSO.Stats.Name == "Stephenson").SelectedForGame = true;
                Singleton<DataManager>.Access.CharData.Find(data => data.CharSO.Stats.Name == "Williams").SelectedForGame = true;

                FirstSurvivalPOD.CharacterToWakeUp = Singleton<DataManager>.Access.CharData.Find(data => data.CharSO.Stats.Name == "Foster").CharSO;
                SecondSurvivalPOD.CharacterToWakeUp = Singleton<DataManager>.Access.CharData.Find(data => data.CharSO.Stats.Name == "Stephenson").CharSO;
                Instances[0].OverrideNumberOfInstances = () => { return 1; };
                Instances[0].OnInstance += (controller) => controller.CharacterToWakeUp = Singleton<DataManager>.Access.CharData.Find(data => data.CharSO.Stats.Name == "Williams").CharSO;

                FirstSurvivalPOD.WakeUpChar(false);
            }
            else
            {
                List<CharDesignData> gameChars = Singleton<DataManager>.Access.CharData.Where(d => d.SelectedForGame).Select(c => c.CharSO).ToList();
                
                // Integer Random.Range excludes its upper bound, so each draw is a valid index.
                // Removing the pick keeps the second capsule from drawing the same survivor, e.g.
                // drawing B from [A, B, C] leaves [A, C].
                FirstSurvivalPOD.CharacterToWakeUp = gameChars[Random.Range(0, gameChars.Count)];
                gameChars.Remove(FirstSurvivalPOD.CharacterToWakeUp);
                SecondSurvivalPOD.CharacterToWakeUp = gameChars[Random.Range(0, gameChars.Count)];
                gameChars.Remove(SecondSurvivalPOD.CharacterToWakeUp);
                Instances[0].OverrideNumberOfInstances = () => { return 1; };
                // Reads the list when the instance is created and takes whatever is first after
                // both removals, so at least three characters must be selected.
                Instances[0].OnInstance += (controller) => controller.CharacterToWakeUp = gameChars[0];

                FirstSurvivalPOD.WakeUpChar(false);
            }
        }

        base.Initialization(newGame, dataManager);
    }
}
