/*
 * When a saved game loads, destroys each listed loot object whose resources fail
 * RessourceManager.RessourceSuperiorZero. A new game keeps all of them.
 */
using System.Collections.Generic;
using MimeRia.Clock;
using MimeRia.Loot;
using UnityEngine;

public class UniqueLootManager : DataMonoBehavior
{
    public List<ControllerLoot> UniqueLoots;
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        if (newGame)
        {
            return;
        }
        foreach (var uniqueLoot in UniqueLoots)
        {
            if (!RessourceManager.RessourceSuperiorZero(uniqueLoot.Ressources))
            {
                Destroy(uniqueLoot.gameObject);
            }
            
        }
    }
}
