/*
 * Drives the systemic simulation on timers. Every 0.1 it refreshes each active element, rebuilds
 * the heat map from their heat sources and, while the volcano is hot, adds the volcano's circles.
 * A seism spreads a magnitude to the elements, the volcano, the destructible assets and the
 * nearest inactive hole. Asset collapses are queued in BufferEboulement, and BufferRes runs one
 * per 20-unit repeat, so a large quake spreads its collapses over time. All heat map work goes
 * through the HeatManager on the same GameObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using EasyButtons;
using UnityEngine;


public class SistemicManager : InstanceManager<SistemicElement, SistemicManager>
{
    public List<SistemicElement> SistemicElements;
    public List<DestructibleAssetController> DestructibleAsset = new List<DestructibleAssetController>();
    public List<HoleController> ListHoles = new();
    public List<Action> BufferEboulement = new List<Action>();
    public Transform DecalTransform;
    private HeatManager _refHeatMapManager;
    float deltaTimeRefreshHeatMap = .01f;
    private Vector2 _epicentre;
    public VolcanoController RefVolcan;

    public void BufferRes()
    {
        // Runs the oldest queued action first and then removes it. An empty queue does nothing.
        if (BufferEboulement.Count > 0)
        {
            BufferEboulement[0]();
            BufferEboulement.RemoveAt(0);
        }
    }

    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame, dataManager);
        // HeatManager must be on the same GameObject, because the refresh methods use this
        // reference without a null check.
        _refHeatMapManager = GetComponent<HeatManager>();
        float roundRate = .1f;
        this.InstructionWithDelayRepeating(roundRate, () => { RefreshSismicElement(.1f); }, true);
        this.InstructionWithDelayRepeating(20, () => { BufferRes(); });
    }
    
    

    [Button()]
    public void DebugRefreshRate(float delta)
    {
        // Stops every coroutine on this component, and only the refresh loop is restarted at the
        // new rate.
        StopAllCoroutines();
        this.InstructionWithDelayRepeating(delta, () => { RefreshSismicElement(delta); });
    }

    public void RefreshSismicElement(float delta)
    {
        

        List<SistemicElement> sistList =
            SistemicElements.Where(s => s.gameObject.activeInHierarchy).ToList();
        for (int i=0;i< sistList.Count();i++)
        {
           sistList[i].Refresh(delta);
        }
        // Order matters here: Initialize rewrites the map from the global temperature before this
        // tick's circles and the volcano are drawn onto it.
        _refHeatMapManager.ResetTexture();
        RefreshHeatMap();
        if (RefVolcan.CurrentTemperature.Value != 0) RefVolcan.RefreshVolcanoHeatMap();
    }

    public void RegisterSistemicElement(SistemicElement element)
    {
        if (SistemicElements.Contains(element) == false)
        {
            SistemicElements.Add(element);
        }
    }

    public void RegisterDestructibleAsset(DestructibleAssetController element)
    {
        if (DestructibleAsset.Contains(element) == false)
        {
            DestructibleAsset.Add(element);
        }
    }

    [Button()]
    public void RefreshHeatMap()
    {
        float globalTemp = _refHeatMapManager.GlobalTemperature;
        
        // Each tuple is (x/z position, range, temperature) from an active element with a positive
        // temperature. One element may yield several tuples.
        List<Tuple<Vector2, int, float>> produceHeatList = SistemicElements
             .Where(s => s.gameObject.activeInHierarchy).Where(s => s.CurrentTemperature.Value > 0).SelectMany(s => s.GetCenterHeat).ToList();

        var dataCircle =
            new List<HeatManager.GaussianCircle>();

        for (int a = 0; a < produceHeatList.Count(); a++)
        {
            int posX = Mathf.RoundToInt(produceHeatList[a].Item1.x - DecalTransform.position.x + 512);
            int posY = Mathf.RoundToInt(produceHeatList[a].Item1.y - DecalTransform.position.z + 512);
            // Splits the span posX - range to posX + range into tenths and emits nine
            // instructions. For example, posX 600 and range 50 give 550..560 for i = 1 and
            // 560..570 for i = 2.
            int startPos = (posX - produceHeatList[a].Item2);
            int endPos = (posX + produceHeatList[a].Item2);
            for (int i = 1; i < 10; i++)
            {
                HeatManager.GaussianCircle instruction = new HeatManager.GaussianCircle()
                {
                    centerX = posX,
                    centerY = posY,
                    range = produceHeatList[a].Item2,
                    temperature = produceHeatList[a].Item3 + globalTemp,
                    istart = startPos + (i - 1) * (endPos - startPos) / 10,
                    iend = startPos + (i) * (endPos - startPos) / 10
                };
                dataCircle.Add(instruction);
            }
        }

        _refHeatMapManager.DrawCircleGPU(dataCircle.ToArray());
    }

    [Button()]
    public void TriggerSeism(int magnitude)
    {
        
        List<SistemicElement> sistList = SistemicElements.Where(s => s.gameObject.activeInHierarchy).ToList();
        // Random.Range with int arguments excludes the maximum, so each coordinate lies in
        // -512..511 and is compared directly with world x/z.
        _epicentre = new Vector2(UnityEngine.Random.Range(-512, 512), UnityEngine.Random.Range(-512, 512));
        for (int i = 0; i < sistList.Count(); i++)
        {
            float distance = Mathf.Abs(Vector2.Distance(_epicentre,
                new Vector2(sistList[i].transform.position.x, sistList[i].transform.position.z)));
            // Local magnitude drops by one for each started 150 units of distance: magnitude 5 at
            // distance 320 gives 5 + 1 - 3 = 3.
            int localMag = magnitude + 1 - Mathf.CeilToInt(distance / 150);

            sistList[i].OnSeism(localMag, magnitude);
        }

        RefVolcan.OnSeism(magnitude, magnitude);

        foreach (DestructibleAssetController destAsset in DestructibleAsset)
        {
            if (destAsset.IsIntact)
            {
                float distance = Mathf.Abs(Vector2.Distance(_epicentre,
                    new Vector2(destAsset.transform.position.x, destAsset.transform.position.z)));
                int localMag = magnitude + 1 - Mathf.CeilToInt(distance / 150);
                // Only a localMag above 3 can collapse an asset, with a 2.5% chance per step above
                // 3 (localMag 5 gives 7.5%). The unbraced if governs the Add below, and the split
                // then waits in the queue.
                if (localMag > 3 && UnityEngine.Random.Range(0f, 100f) < 2.5f + (localMag - 3f) * 2.5f)
                    
                BufferEboulement.Add(() => { destAsset.Split(true); });
            }
        }
        // Picks the inactive hole closest to the epicentre. DefaultIfEmpty makes the result null
        // when no hole is inactive, and the check below handles that.
        var listHoles = ListHoles.Where(h => h.Activated.Value == false).DefaultIfEmpty()
            .Aggregate((h1, h2) => Vector2.Distance(new Vector2(h1.transform.position.x, h1.transform.position.z), _epicentre) < Vector2.Distance(new Vector2(h2.transform.position.x, h2.transform.position.z), _epicentre) ? h1 : h2);
        if (listHoles != null && magnitude >= EquilibrageManager.Value<int>(BalancingKey.SYSTEMIC_FAULT_MAGNITUDE_START))
        {
            
            listHoles.Activate();
        }
    }


    [Button()]
    public void RefreshChemineyList()
    {
        SistemicElements.Clear();
        // Collects from the whole subtree of the third child, including that child itself.
        foreach (Transform childs in transform.GetChild(2).GetComponentsInChildren<Transform>())
        {
            if (childs.GetComponent<SistemicElement>() != null)
            {
                SistemicElements.Add(childs.GetComponent<SistemicElement>());
            }
        }
    }
}
