/*
 * Drives a seismograph reading by easing RichterValue toward a new target every randomEveryPixel
 * seconds. The target is random, or lies near the upcoming seism's magnitude when the seism
 * manager raises its alert.
 */
using System;
using UnityEngine;

public class SismographManager : Singleton<SismographManager>
{
    public CustomFloat RichterValue;
    public float LerpFrom;
    public float LerpTo;
    public float LerpTimer;
    public float PixelDuration;
    public float randomEveryPixel;
    MimeRia.Seism.SeismManager _refSeismManager;

	public override void Initialization(bool newGame, DataManager dataManager)
	{
		base.Initialization(newGame, dataManager);
        _refSeismManager = Singleton<MimeRia.Seism.SeismManager>.Access;

        NewRandomNoise();
	}

    private void Update() 
    {
        LerpTimer += Time.deltaTime;
        // Mathf.Lerp clamps its factor, so the value rests on LerpTo once the timer passes the
        // period.
        RichterValue.Value = Mathf.Lerp(LerpFrom, LerpTo, LerpTimer / randomEveryPixel);

        if (LerpTimer > randomEveryPixel)
        {
            NewRandomNoise();
        }
    }

    void NewRandomNoise(float target = -1)
    {
        LerpFrom = RichterValue.Value;
        // A target of -1 means none was given, which yields a random value from 0.2 to 3.8.
        LerpTo = target != -1 ? target : UnityEngine.Random.Range(.2f, 3.8f);
        LerpTimer = 0f;
        
        if (_refSeismManager.AlertNextSeism) 
        {
            // This replaces any earlier target; for example, a magnitude of 6 gives a range of 2
            // to 8.
            LerpTo = UnityEngine.Random.Range(_refSeismManager.GameSimulation[0].Magnitude - 4f, _refSeismManager.GameSimulation[0].Magnitude + 2f);
        }
    }
}
