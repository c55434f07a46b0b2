/*
 * Picks one of several chimney model variants and then drives that model's interior light and
 * smoke from the element's temperature and activity timer. Initialization has to run before
 * Refresh, because it activates the chosen model, gets its smoke and light, and stores the light's
 * authored intensity as the maximum that Refresh scales.
 */
using System.Collections.Generic;
using EasyButtons;
using UnityEngine;
using UnityEngine.VFX;

public class ChimneyController : SistemicElement
{
    [SerializeField] public Light InteriorLight;
    [SerializeField] public VisualEffect Smoke;
    [SerializeField] public List<GameObject> ModelChimney;
    private float lightMaxIntensity;
    public CustomInt ChimneyModelIndex;

    
    public override float ProbaActivation(float magnitude)
    {
        // This is linear in magnitude: 5 gives 50, 7 gives 60 and 15 gives 100, and below 5 it
        // falls under 50, with no clamp here.
        return  50 + (magnitude - 5) * 5;
    }
    
    [Button]
    public float Heat()
    {
        return Singleton<HeatManager>.Access.GetHeat(transform.position);
    }
    
    public override void Refresh(float tickTime)
    {
        base.Refresh(tickTime);
        if (InteriorLight != null)
        {
            // The stored intensity is scaled by the temperature value, so 0.5 gives half the
            // authored brightness.
            InteriorLight.intensity = CurrentTemperature.Value * lightMaxIntensity;
        }
        // Smoke shows whenever the timer holds any value other than -1.
        Smoke?.gameObject.SetActive(ActivityTimer.Value != -1);
    }
   
    
    public override void Initialization(bool newGame, DataManager dataManager)
    {
        base.Initialization(newGame,  dataManager);
        // Only new games roll a model; loaded games reuse the saved index. Random.Range with ints
        // excludes the upper bound, so the index runs from 0 to Count-1.
        if (newGame)
            ChimneyModelIndex.Value = Random.Range(0, ModelChimney.Count);
       
        for (int i = 0; i < ModelChimney.Count; i++)
        {
            ModelChimney[i].SetActive(ChimneyModelIndex.Value  == i);
        }
        // The search finds the model the loop above just activated.
        Smoke =  ModelChimney.Find((c) => c.activeInHierarchy).GetComponentInChildren<VisualEffect>();
        InteriorLight =  ModelChimney.Find((c) => c.activeInHierarchy).GetComponentInChildren<Light>();
        if (InteriorLight != null)
        {
            // The intensity is read before any Refresh overwrites it, so it keeps the authored
            // value and serves as the maximum.
            lightMaxIntensity = InteriorLight.intensity;
        }

    }
}
