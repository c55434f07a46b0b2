/*
 * Turns the ClockController hour into a 0–1 fraction of the day. Day fills the first DayPortion,
 * with a fade in over the first LerpDayNightLength and a fade out after DayPortion. Each frame the
 * resulting DayRatio sets the blend materials' fade factor. The hour also sets the directional
 * light's yaw, spins Jupiter, and copies the light's rotation into the physically based sky.
 */
using MimeRia;
using MimeRia.Clock;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;

public class SkyboxManager : Singleton<SkyboxManager>
{
    public Volume postProcessVolume;
    public Transform Jupiter;
    public Transform DirectionalLight;
    public Material[] MaterialBlendis;

    private PhysicallyBasedSky _pbs;
    private float DayPortion = 0.65f;
    
    public float DayRatio;

    public float DirectionnalTheta1;
    public float DirectionnalTheta2;

    public float JupiterRotationSpeed = 1;
    
    public float LerpDayNightLength = 0.1f;

    public float GetHours => Singleton<ClockController>.Access.Hour.Value/24f;

    public bool IsDay => GetHours < DayPortion;

    public float DayAmount => GetHours / DayPortion;
    public float NightAmount => (GetHours - DayPortion)/(1 - DayPortion);
    

    void RefreshNightRatio()
    {
        
        float x = GetHours;
        
        // With LerpDayNightLength 0.1: hour 1.2 gives 0.05 and DayRatio 0.5. Hour 16.8 gives 0.7,
        // so (0.7−0.65)/0.1 gives DayRatio 0.5 on the fade out.
        if (x < LerpDayNightLength)
            DayRatio = Mathf.Lerp(0, 1, GetHours / LerpDayNightLength);  
        else if (x < DayPortion)
            DayRatio = 1;
        else if (x < DayPortion + LerpDayNightLength)
            DayRatio = Mathf.Lerp(1, 0, (GetHours - DayPortion) / LerpDayNightLength);
        else
            DayRatio = 0;
    }


    protected override void Start()
    {
        base.Start();
        
        // Update reads _pbs every frame, so the profile must contain a PhysicallyBasedSky
        // override.
        postProcessVolume.profile.TryGet(out _pbs);
    }

    public void Update()
    {
        RefreshNightRatio();
        
        foreach (var t in MaterialBlendis)
            t.SetFloat("_GlobalFadeFactor", Mathf.Lerp(1, 0, DayRatio));


        // The light moves from Theta1 to Theta2 up to the end of the fade out, about 0.75 of the
        // day. It then goes on to 360 + Theta1, completing one full turn and matching Theta1 again
        // at hour 0.
        float x = Mathf.Lerp(DirectionnalTheta1, DirectionnalTheta2, GetHours / (DayPortion+LerpDayNightLength));
        
        if (GetHours >= DayPortion+LerpDayNightLength)
            x = Mathf.Lerp(DirectionnalTheta2, 360f + DirectionnalTheta1, (GetHours - DayPortion-LerpDayNightLength) / (1-DayPortion-LerpDayNightLength));
        
        DirectionalLight.transform.localRotation = Quaternion.Euler(0, x, 0);

        // Jupiter gains JupiterRotationSpeed degrees of yaw per second.
        Jupiter.localRotation = Quaternion.Euler(0, Jupiter.localEulerAngles.y + (JupiterRotationSpeed * Time.deltaTime), 0);
        
        _pbs.spaceRotation.value = DirectionalLight.transform.eulerAngles;
    }

    private void OnApplicationQuit()
    {
        foreach (var t in MaterialBlendis)
            t.SetFloat("_GlobalFadeFactor", 0);
    }

}
