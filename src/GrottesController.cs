/*
 * Collects every cave under this object at initialization and, only on a new game, gives each one
 * a random variant index from 1 to the number of configured variants. A cave whose initial index
 * is still -1 rerolls until it draws an index no cave holds yet.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GrottesController : MonoBehaviorGenerated
{
    List<Grotte> grottes = new List<Grotte>();
    
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);

        grottes = GetComponentsInChildren<Grotte>().ToList();

        if (newGame)
        {
            GenerateRandomEvents();
        }
    }

    private void GenerateRandomEvents()
    {
        grottes.ForEach(g =>
        {
            int r = Random.Range(1, FindKindCount() + 1);

            while (g.EventIndex.InitialValue == -1 && grottes.TrueForAll(a => grottes.Select(gr => gr.EventIndex.InitialValue).ToList().Exists(gr => gr == r)))
            {
                r = Random.Range(1, FindKindCount() + 1);
            }
            g.EventIndex.InitialValue = r;
            g.EventIndex.Value = r;
        });
    }

    public int FindKindCount()
    {
        int count = 0;
        // Counts consecutive variant keys starting at 1: with keys 1, 2 and 3 present and 4 absent
        // it returns 3, and with none present it returns -1.
        while (EquilibrageManager.KeyExist("EVENT_ROCK_CAVITY_" + (count + 1) + "_FAIL_MALUS"))
        {
            count++;
        }

        if (count == 0)
            return -1;


        return count;
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }
}
