/*
 * Chooses which lava rivers flow after an earthquake and reports their lines as heat sources.
 * Rivers are activated in list order, one more for each seism that passes the threshold, and the
 * code treats the active ones as the first entries of Rivers; GetActiveDatasRivers and PlayAnim
 * both index on that prefix. PlayAnim runs the per-river sequences of LavaRiver in three phases:
 * solid fade, dissolve, then stop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using UnityEngine;

public class LavaRiverController : SistemicElement
{
    public float SecondToCool;
    public List<LavaRiver> Rivers;
    /// <summary>
    /// Yields one heat point for each DataLine vertex of each active river, all sharing this
    /// element's Range and current temperature.
    /// </summary>
    public override List<System.Tuple<Vector2, int, float>> GetCenterHeat => GetActiveDatasRivers().Select(d => new System.Tuple<Vector2, int, float>(d, Range, CurrentTemperature.Value)).ToList();


    public float SolidTemp => EquilibrageManager.Value<float>(BalancingKey.SYSTEMIC_LAVA_TRENCH_TEMP_SOLID);


    public List<LavaRiver> GetActiveRivers => Rivers.Where((r) => r.IsActive.Value).ToList();


    List<Vector2> GetActiveDatasRivers()
    {
        List<Vector2> datas = new List<Vector2>();
        // Reads the first N entries of Rivers, N being the active count, and flattens each vertex
        // to its x and z.
        for (int i = 0; i < GetActiveRivers.Count(); i++)
        {
            for (int j = 0; j < Rivers[i].DataLine.positionCount; j++)
            {

                datas.Add(new Vector2(Rivers[i].DataLine.GetPosition(j).x, Rivers[i].DataLine.GetPosition(j).z));
            }
        }
        return datas;
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
    }

    public override void Save(DataManager dataManager)
    {
        base.Save(dataManager);
    }

    public override void Refresh(float tickTime)
    {
    }
    [Button]
    public override void OnSeism(float magnitude, float globalMagnitude)
    {
        // Returns once every river flows, so PlayAnim, reached from here, finds a river at index
        // count.
        if (GetActiveRivers.Count == Rivers.Count)
        {
            return;
        }
        if (globalMagnitude >= ActivationLevel)
        {
            // Setting the current temperature as well as the target skips the gradual ramp done by
            // the base Refresh.
            TargetTemperature.Value = TemperatureWhenActif;
            CurrentTemperature.Value = TemperatureWhenActif;
            ActivateRiver();
        }
    }

    [Button]
    public void ActivateRiver()
    {
        StartCoroutine(PlayAnim());
    }

    public IEnumerator PlayAnim()
    {

        // With 2 rivers already active, count is 2 and indices 0 to 2 run, so the third river
        // joins.
        int count = GetActiveRivers.Count();
        for (int i = 0; i < count + 1; i++)
        {
            Rivers[i].SetLavaSolid(0).Play();
        }

        // Waits only on the newest river's solid fade; the others started together and share its
        // 10-second length.
        if (Rivers[count].Solid.IsPlaying())
        {
            yield return Rivers[count].Solid.WaitForCompletion();
        }
        for (int i = 0; i < count + 1; i++)
        {
            // Rivers come alive one after another, each waiting for its own dissolve of 120
            // seconds or zero.
            Rivers[i].ActiveLava().Play();
            yield return Rivers[i].Liquid.WaitForCompletion();
        }
        for (int i = 0; i < count + 1; i++)
        {
           // Finally every river handled here gets StopLava(1), which brings _rive and _vitessey
           // back to 0.
           Rivers[i].StopLava(1).Play();
        }




    }
}
